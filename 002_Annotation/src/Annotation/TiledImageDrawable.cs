using Android.Graphics.Drawables;

namespace Annotation
{
    /// <summary>A drawable that stands in for the base image of the image view when there is no bitmap.</summary>
    public class TiledImageDrawable : Drawable
    {
    }
}
