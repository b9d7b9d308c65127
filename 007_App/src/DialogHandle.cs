namespace App
{
    /// <summary>
    /// What ShowMessage and BuildDialog return: Android dialogs are not modal, so the answer comes
    /// later through the click handler and the call only reports that the dialog is shown.
    /// </summary>
    public enum DialogHandle : int
    {
        Shown = 0,
    }
}
