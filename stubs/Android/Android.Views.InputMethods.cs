// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
namespace Android.Views.InputMethods
{
    [System.Flags]
    public enum ImeFlags
    {
        NoExtractUi = 0x10000000,
    }

    [System.Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
    }

    public class EditorInfo : Java.Lang.Object
    {
        public ImeFlags ImeOptions;
    }

    public interface IInputConnection : Android.Runtime.IJavaObject
    {
    }

    /// <summary>The soft keyboard: the stand-in device shows none, so hiding it finds nothing to hide.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}
