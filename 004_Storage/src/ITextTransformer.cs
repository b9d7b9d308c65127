/*
 * Declares one method, Normalize, that maps one string to another.
 */
namespace Storage
{
    public interface ITextTransformer
    {
        string Normalize(string text);
    }

}
