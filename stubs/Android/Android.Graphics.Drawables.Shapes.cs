// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
namespace Android.Graphics.Drawables.Shapes
{
    /// <summary>A shape that a drawable draws: declared so that the namespace the parts import stands; they draw none.</summary>
    public abstract class Shape : Java.Lang.Object
    {
    }
}
