namespace App
{
    /// <summary>
    /// Where an imported or saved document comes from: the whole stored record, the saved form
    /// data, or the form itself.
    /// </summary>
    public enum ImportSource
    {
        Full,
        Saved,
        Form,
    }
}
