namespace App
{
    /// <summary>
    /// The kind of question or notice a message dialog shows.
    /// </summary>
    public enum DialogKind : int
    {
        Question = 0,
        Warning = 1,
        YesNo = 2,
        ButtonYesNo = 3,
    }
}
