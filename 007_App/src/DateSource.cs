namespace App
{
    /// <summary>
    /// A source of date changes. Only ViewHelpers.AttachDateChanged(DateSource, EventHandler)
    /// names it, and nothing calls that overload.
    /// </summary>
    public class DateSource
    {
    }
}
