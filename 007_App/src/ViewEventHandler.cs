namespace App
{
    /// <summary>
    /// Handles a touch on a view at the given point (ImageViewFactory's nudge handlers).
    /// </summary>
    public delegate void ViewEventHandler(object sender, Annotation.IntPoint point);
}
