namespace App
{
    /// <summary>
    /// Handles a gesture on a view, with the point where it happened.
    /// </summary>
    public delegate void ViewEventHandler(object sender, Annotation.IntPoint point);
}
