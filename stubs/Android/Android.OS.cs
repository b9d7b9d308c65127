// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
using System.Collections.Generic;

namespace Android.OS
{
    public interface IInterface : Android.Runtime.IJavaObject
    {
    }

    public interface IParcelable : Android.Runtime.IJavaObject
    {
    }

    public interface IBinder : Android.Runtime.IJavaObject
    {
    }

    /// <summary>The channel through which a bound service is reached; in one process it is the object itself.</summary>
    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public class ParcelFileDescriptor : Java.Lang.Object
    {
        internal ParcelFileDescriptor(Java.IO.FileDescriptor fileDescriptor)
        {
            FileDescriptor = fileDescriptor;
        }

        public Java.IO.FileDescriptor FileDescriptor { get; }
    }

    /// <summary>Values by key, as an intent's extras or a saved state hold them.</summary>
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal void Put(string key, object value) => values[key] = value;

        internal void PutAll(Bundle bundle)
        {
            foreach (KeyValuePair<string, object> pair in bundle.values)
            {
                values[pair.Key] = pair.Value;
            }
        }

        public void PutString(string key, string value) => values[key] = value;

        public void PutBoolean(string key, bool value) => values[key] = value;

        public string GetString(string key) => values.TryGetValue(key, out object value) ? value as string : null;

        public bool GetBoolean(string key) => values.TryGetValue(key, out object value) && value is bool b && b;
    }

    public enum BuildVersionCodes
    {
        Froyo = 8,
        Gingerbread = 9,
        Honeycomb = 11,
        M = 23,
        N = 24,
        P = 28,
        R = 30,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The level the stand-in runs as.</summary>
            public static BuildVersionCodes SdkInt = BuildVersionCodes.P;
            public static string Sdk => ((int)SdkInt).ToString();
            public static string Release = "9";
            public static string Codename = "REL";
        }
    }

    /// <summary>The device's storage: here folders under this machine's temporary folder.</summary>
    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
        public const string DirectoryDocuments = "Documents";
        public const string DirectoryPictures = "Pictures";
        public const string DirectoryMovies = "Movies";
        public const string DirectoryScreenshots = "Screenshots";

        static readonly string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "android-stand-in");

        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.IO.Path.Combine(root, "sdcard"));

        public static Java.IO.File DataDirectory => new Java.IO.File(System.IO.Path.Combine(root, "data"));

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(ExternalStorageDirectory, type);
    }

    public static class SystemClock
    {
        static readonly System.Diagnostics.Stopwatch sinceBoot = System.Diagnostics.Stopwatch.StartNew();

        /// <summary>Milliseconds since the device started (here: since the stand-in was loaded).</summary>
        public static long ElapsedRealtime() => sinceBoot.ElapsedMilliseconds;
    }
}
