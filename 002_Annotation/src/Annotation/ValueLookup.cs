namespace Annotation
{
    /// <summary>The text of a column of a combo box item, shown as an extra line of its drop-down row.</summary>
    public delegate string ValueLookup(object item, string column);
}
