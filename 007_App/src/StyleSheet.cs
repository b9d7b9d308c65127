namespace App
{
    /// <summary>
    /// A set of text styles. Only the two ViewHelpers.ApplyStyle overloads that take one name it,
    /// and nothing calls them.
    /// </summary>
    public class StyleSheet
    {
    }
}
