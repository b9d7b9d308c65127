namespace Annotation
{
    /// <summary>
    /// Flags of a text style: bold, and a size given in density-independent pixels.
    /// </summary>
    [System.Flags]
    public enum ItemStyle
    {
        Default,
        Bold = 1,
        Dip = 2,
    }
}
