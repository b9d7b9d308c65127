namespace Annotation
{
    public enum ItemStyle
    {
        Default,
    }
}
