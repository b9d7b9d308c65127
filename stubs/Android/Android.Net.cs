// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
namespace Android.Net
{
    public class Uri : Java.Lang.Object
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

        public override string ToString() => text;
    }
}

namespace Android.Net.Wifi
{
    public class WifiConfiguration : Java.Lang.Object
    {
    }
}
