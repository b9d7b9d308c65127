// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
namespace Android.Net
{
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        public string Scheme
        {
            get
            {
                int colon = text.IndexOf(':');
                return colon < 0 ? null : text.Substring(0, colon);
            }
        }

        /// <summary>The path: what follows the scheme and the authority, up to a query or fragment.</summary>
        public string Path
        {
            get
            {
                string rest = Scheme == null ? text : text.Substring(Scheme.Length + 1);
                if (rest.StartsWith("//"))
                {
                    int slash = rest.IndexOf('/', 2);
                    rest = slash < 0 ? "" : rest.Substring(slash);
                }
                int end = rest.IndexOfAny(new[] { '?', '#' });
                return end < 0 ? rest : rest.Substring(0, end);
            }
        }

        public override string ToString() => text;
    }
}

namespace Android.Net.Wifi
{
    public class WifiConfiguration : Java.Lang.Object
    {
    }
}
