namespace Storage
{
    /// <summary>
    /// Stores string values under string keys, one getter and one setter.
    /// </summary>
    public interface IDocumentStore
    {
        string GetValue(string key);
        void SetValue(string key, string value);
    }

}
