using System.Xml;
using nornedex.Android.UI;
using Android.Webkit;

namespace App
{
    public class WebViewControl : DocumentField
    {
        private WebView webView;
        private ControlNode ownerNode;
        public WebViewControl(ControlNode context, XmlElement element) : 
            base(context, element)
        {
            ownerNode = context;
            // Scripts run, and the plain client keeps link navigation inside this view rather than
            // an outside browser.
            webView = new WebView(context.Activity);
            webView.Settings.JavaScriptEnabled = true;
            webView.SetWebViewClient(new WebViewClient());
            webView.Settings.SetSupportZoom(true);
            webView.Settings.BuiltInZoomControls = true;
            // Pinch zoom works but the on-screen zoom buttons stay hidden.
            webView.Settings.DisplayZoomControls = false;
            // A configured address is loaded, with a fixed default when none is set.
            webView.LoadUrl(ReadAttribute(StringDecoder.DecodeString(107282), StringDecoder.DecodeString(107289)));

            ViewHelpers.ConfigureTab(webView, View);
        }
        public override void LayoutItem(int top, int availableWidth)
        {
            if (webView != null)
            {
                ViewHelpers.SetPosition(webView,
                    ScaleWidth(global::App.Layout.Margin), top);
            }
        }

        public override int Width
        {
            get
            {
                return webView.Bottom;
            }
        }

        public override int Height
        {
            get
            {
                return webView.Top;
            }
        }
    }
}
