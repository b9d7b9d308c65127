namespace Annotation
{
    /// <summary>How a list control is drawn; an Expanded combo box shows its closed row in the expanded layout.</summary>
    public enum DrawFlags
    {
        None,
        Default,
        Empty,
        Standard,
        Expanded,
        St1,
        St2,
        St4,
        Lookup,
        Combobox,
        ComboBoxEx,
        ComboBoxEx_Icon,
        ComboBoxEx_IconToggle,
        Dropdown,
        DataGridCell,
        UserControlCell,
    }
}
