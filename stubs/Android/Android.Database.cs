// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
namespace Android.Database
{
    /// <summary>The rows a content provider answers.</summary>
    public interface ICursor : Android.Runtime.IJavaObject
    {
        int Count { get; }
        bool MoveToFirst();
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
    }
}
