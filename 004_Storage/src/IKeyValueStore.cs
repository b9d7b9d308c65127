namespace Storage
{
    /// <summary>
    /// Stores string values under string keys, one Read and one Write.
    /// </summary>
    public interface IKeyValueStore
    {
        string Read(string key);
        void Write(string key, string value);
    }

}
