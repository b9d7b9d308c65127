namespace App
{
    /// <summary>
    /// How a form node decides whether it shows: always, never, by its conditions (Conditional,
    /// Dependent), or by the state its field was last set to (Focus when shown, Form when hidden).
    /// ManagedLinked controls are refreshed from their linked field before each layout.
    /// </summary>
    public enum NodeState
    {
        Visible,
        Hidden,
        Conditional,
        Dependent,
        AlwaysVisible,
        ManagedLinked,
        Focus,
        Form
    }
}
