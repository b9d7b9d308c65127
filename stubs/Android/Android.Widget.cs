// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }
}
