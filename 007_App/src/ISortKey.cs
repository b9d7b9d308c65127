namespace App
{
    /// <summary>
    /// The base of the key sources that order lists of ids.
    /// </summary>
    public class ISortKey
    {
    }
}
