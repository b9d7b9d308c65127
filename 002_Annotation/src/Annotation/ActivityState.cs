namespace Annotation
{
    /// <summary>The state a cached activity keeps for its owner; nothing here gives it values.</summary>
    public enum ActivityState
    {
    }
}
