namespace Annotation
{
    /// <summary>The answer to a message box.</summary>
    public enum MessageResult
    {
        Ok,
    }
}
