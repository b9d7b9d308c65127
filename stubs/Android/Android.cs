// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
namespace Android
{
    /// <summary>The platform's own resources, with the ids Android gives them.</summary>
    public static class Resource
    {
        public static class Animation
        {
            public const int SlideInLeft = 17432578;
            public const int SlideOutRight = 17432579;
        }
    }

    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
        }
    }
}
