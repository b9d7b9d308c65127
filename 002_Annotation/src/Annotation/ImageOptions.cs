namespace Annotation
{
    /// <summary>What an image button does to the pins.</summary>
    public enum ImageOptions
    {
        Select,
        ZoomIn,
        ZoomOut,
        RotateClockwise,
        RotateCounterClockwise,
    }
}
