namespace App
{
    /// <summary>
    /// Receives a result value under the name of its field.
    /// </summary>
    public interface ResultWriter
    {
        void SetValue(string name, string value);
    }
}
