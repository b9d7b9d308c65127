// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
using System.Collections.Generic;

namespace Android.Webkit
{
    public class MimeTypeMap : Java.Lang.Object
    {
        static readonly Dictionary<string, string> types = new Dictionary<string, string>
        {
            { "pdf", "application/pdf" }, { "apk", "application/vnd.android.package-archive" },
            { "jpg", "image/jpeg" }, { "jpeg", "image/jpeg" }, { "png", "image/png" }, { "bmp", "image/bmp" },
            { "txt", "text/plain" }, { "xml", "text/xml" }, { "html", "text/html" }, { "htm", "text/html" },
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public string GetMimeTypeFromExtension(string extension)
        {
            return extension != null && types.TryGetValue(extension, out string type) ? type : null;
        }
    }
}
