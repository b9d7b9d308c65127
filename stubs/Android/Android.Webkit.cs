// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
using System;
using System.Collections.Generic;
using Android.Content;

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

    /// <summary>Marks a method that a web page's script may call.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }

    public class WebSettings : Java.Lang.Object
    {
        bool supportZoom = true;

        public bool JavaScriptEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; } = true;

        public void SetSupportZoom(bool support) => supportZoom = support;
    }

    public class WebViewClient : Java.Lang.Object
    {
    }

    /// <summary>A web page's view: it keeps what it was asked to show and the objects handed to the page's script; nothing is rendered.</summary>
    public class WebView : Android.Widget.FrameLayout
    {
        readonly Dictionary<string, Java.Lang.Object> interfaces = new Dictionary<string, Java.Lang.Object>();
        WebViewClient client;

        public WebView(Context context) : base(context)
        {
        }

        string url;
        string data;

        public WebSettings Settings { get; } = new WebSettings();

        public void SetWebViewClient(WebViewClient client) => this.client = client;

        public void LoadUrl(string url)
        {
            this.url = url;
            data = null;
        }

        public void LoadData(string data, string mimeType, string encoding)
        {
            url = null;
            this.data = data;
        }

        public void AddJavascriptInterface(Java.Lang.Object @object, string name) => interfaces[name] = @object;
    }
}
