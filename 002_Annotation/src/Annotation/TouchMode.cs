namespace Annotation
{
    /// <summary>What a finger on the image view is doing.</summary>
    public enum TouchMode
    {
        None,
        Drag,
        ZOOM,
    }
}
