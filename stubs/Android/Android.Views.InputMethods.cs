// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
namespace Android.Views.InputMethods
{
    [System.Flags]
    public enum ImeFlags
    {
        NoExtractUi = 0x10000000,
    }

    public class EditorInfo : Java.Lang.Object
    {
        public ImeFlags ImeOptions;
    }

    public interface IInputConnection : Android.Runtime.IJavaObject
    {
    }
}
