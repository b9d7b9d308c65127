using Android.Graphics;

namespace Annotation
{
    /// <summary>Draws the highlights or the key of the damage overlay into target and returns the bitmap to show.</summary>
    public delegate Bitmap OverlayRenderer(Canvas canvas, Bitmap target, Bitmap overlay);
}
