namespace Annotation
{
    /// <summary>Whatever an ItemModel's owner tags it with.</summary>
    public class ItemTag
    {
    }
}
