/*
 * Declares an item that exposes a name and an untyped value.
 */
namespace Storage
{
    public interface IRecord
    {
        object GetValue();
        string GetName();
    }

}
