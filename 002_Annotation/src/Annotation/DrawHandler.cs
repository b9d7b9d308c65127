using Android.Graphics;

namespace Annotation
{
    /// <summary>Draws over a view: its size and its position in the window.</summary>
    public delegate void DrawHandler(Canvas canvas, int width, int height, int windowX, int windowY);
}
