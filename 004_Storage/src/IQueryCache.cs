/*
 * Declares a keyed contract: Lookup returns a string, Measure an int.
 */
namespace Storage
{
    public interface IQueryCache
    {
        string Lookup(string key);
        int Measure(string key);
    }

}
