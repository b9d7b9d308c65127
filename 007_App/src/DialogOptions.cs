namespace App
{
    /// <summary>
    /// Default button and display options of a message dialog.
    /// </summary>
    public enum DialogOptions : int
    {
        Button1 = 0,
        Button2 = 1,
        DefaultButton2 = 2,
        Modal = 3,
        MoreInfo = 4,
        Scrollable = 5,
        Question = 6,
    }
}
