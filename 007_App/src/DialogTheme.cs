namespace App
{
    /// <summary>
    /// The buttons a message dialog offers.
    /// </summary>
    public enum DialogTheme : int
    {
        Information = 0,
        OkCancel = 1,
        YesNo = 2,
    }
}
