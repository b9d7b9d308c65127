// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
    }
}
