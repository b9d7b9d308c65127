// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
namespace Android.OS
{
    public interface IInterface : Android.Runtime.IJavaObject
    {
    }

    public class ParcelFileDescriptor : Java.Lang.Object
    {
    }

    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The level the stand-in runs as.</summary>
            public static BuildVersionCodes SdkInt = BuildVersionCodes.P;
        }
    }
}
