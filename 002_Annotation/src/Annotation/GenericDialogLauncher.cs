namespace Annotation
{
    /// <summary>Shows a dialog with the given HTML.</summary>
    public delegate void GenericDialogLauncher(string html);
}
