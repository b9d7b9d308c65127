// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
namespace Android.Preferences
{
    /// <summary>
    /// The namespace the first commit's SplashForm and PageRepository import; they call nothing of
    /// it, so its one type holds no members.
    /// </summary>
    public static class PreferenceManager
    {
    }
}
