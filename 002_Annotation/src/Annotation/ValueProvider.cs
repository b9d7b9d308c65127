namespace Annotation
{
    /// <summary>The source of the value an EditorModel edits.</summary>
    public class ValueProvider
    {
    }
}
