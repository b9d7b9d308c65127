/*
 * Connects page JavaScript in the web field to the app, with methods for a short toast and for
 * sending a server request. The request is built from the parent field's layout and element plus a
 * custom code from the page, and can carry an XML result from the page. It is saved, then sent
 * with the callback given at construction, so the server's answer reaches the same handler the
 * field uses for its own requests. When the parent is a WebNugget, its browser is hidden and its
 * loading panel shown. The view changes are posted to the UI thread, because WebView runs bridge
 * calls on a background thread.
 */
using System;
using Android.Webkit;
using Android.App;
using Java.Interop;
using System.Xml;

namespace nornedex.General.Forms
{
    class MyJSInterface : Java.Lang.Object
    {
        global::Android.App.Activity m_context = null;
        global::App.TabNode m_parentNugget = null;
        global::Transfers.SyncUpdateHandler m_callback = null;
        public MyJSInterface(global::Android.App.Activity context, global::App.TabNode parentNugget,
            global::Transfers.SyncUpdateHandler callback)
        {
            m_context = context;
            m_parentNugget = parentNugget;
            m_callback = callback;
        }

        /// <summary>
        /// Show a toast from the web page
        /// </summary>
        [JavascriptInterface]
        [Export]
        public void ShowToast(string result)
        {
            global::Android.Widget.Toast.MakeText(m_context, result, global::Android.Widget.ToastLength.Short).Show();
        }

        /// <summary>
        /// Java Script entry point
        /// </summary>
        /// <param name="customCode"></param>
        /// <param name="xmlRes"></param>
        [JavascriptInterface]
        [Export]
        public void CustomMessageResponseHandler(string customCode, string xmlRes)
        {
            //Perform Client action
            XmlDocument xmlReq = nornedex.General.Forms.ConfiguredApplication.Instance.Store.BuildRequest(
                m_parentNugget.Layout, m_parentNugget.Element, customCode);

            // The page's result is appended as a child element of the request root. InnerXml
            // throws if xmlRes is not well-formed XML, so nothing is sent then.
            if (xmlRes != null && xmlReq != null)
            {
                //Append result
                XmlNode resultNode = xmlReq.CreateNode(XmlNodeType.Element, global::App.StringDecoder.DecodeString(107195), "");
                resultNode.InnerXml = xmlRes;
                xmlReq.DocumentElement.AppendChild(resultNode);
            }
            if (xmlReq != null)
            {
                Guid callId = nornedex.General.Forms.ConfiguredApplication.Instance.Store.SaveDocument(
                    xmlReq, nornedex.General.Forms.ConfiguredApplication.Instance.UserId);

#pragma warning disable 612
                // The answer goes to the callback passed in, which for a WebNugget is its
                // OnStatusChanged, and that method reloads the browser.
                global::Transfers.Navigator.SendRequest(nornedex.General.Forms.ConfiguredApplication.Instance.AppState,
                    (global::Android.App.Activity)m_parentNugget.Context, m_callback);
#pragma warning restore 612
            }

            if (m_parentNugget is global::App.WebNugget)
            {
                m_context.RunOnUiThread(() =>
                {
#pragma warning disable 612
                    global::App.ViewHelpers.SetViewVisible(((global::App.WebNugget)m_parentNugget).Browser, false);
                    ((global::App.WebNugget)m_parentNugget).ShowLoading();
#pragma warning restore 612
                });
            }
        }
    }
}
