/*
 * Shows HTML in an embedded WebView inside a form field, shown either behind a plain button or
 * inside a tab page. A click either builds the page locally from an XML template in the field's
 * definition, filled from a record picked in a linked combo field, or saves a request document and
 * sends it to the server. The server answer comes back through OnStatusChanged, which is also
 * handed to the page's JavaScript bridge so that requests started by the page report to the same
 * place. The content field holds the last loaded page, and GetValue turns it into plain text. The
 * requestPending flag stops a second server request while one is still running.
 */
using System;
using System.Xml;
using Android.Widget;
using Android.App;
using Android.Webkit;
using Android.Content;
using nornedex.General.Utilities;
using Storage;
using Transfers;

namespace App
{
    public class WebNugget : UploadFieldBase
    {
        /// <summary>
        /// Null unless a tab position attribute was given, so every later use checks it before
        /// touching its handle.
        /// </summary>
        private TabPageItem tabPage;
        /// <summary>
        /// Starts false and is flipped by ToggleBrowser together with the browser's visibility.
        /// </summary>
        private bool browserExpanded;
        private WebView webView;
        private ProgressBar progressBar;
        private TextView statusText;
        private LinearLayout loadingPanel;
        /// <summary>
        /// The last page loaded into the browser, whether built locally, received from the server
        /// or set by SetValue.
        /// </summary>
        private string content = "";
        /// <summary>
        /// Set when a request is sent and cleared by OnStatusChanged on a final status or an
        /// exception, so repeated clicks meanwhile are ignored.
        /// </summary>
        private bool requestPending = false;

        public WebNugget(ControlNode parent, XmlElement element) :
            base(parent, element)
        {
            // Holds the button or tab handle, then the browser, then the loading panel, stacked
            // vertically in that order.
            LinearLayout containerLayout = new LinearLayout(parent.Context) { Orientation = Orientation.Vertical };
            // A missing attribute gives -1, which selects a plain button instead of a tab page.
            int tabPosition = GetIntAttribute(StringDecoder.DecodeString(92727), -1);

            string controlName = StringDecoder.DecodeString(107159);

            // The local template is used only when no custom code attribute is set and a template
            // attribute is present; with custom code, or with neither, a click asks the server.
            EventHandler clickHandler = null;
            if (string.IsNullOrEmpty(ReadAttribute(StringDecoder.DecodeString(88990), "")))
            {
                if (!string.IsNullOrEmpty(ReadAttribute(StringDecoder.DecodeString(106566), "")))
                {
                    clickHandler = new System.EventHandler(OnLoadContentClick);
                }
                else
                {
                    clickHandler = new System.EventHandler(OnRequestClick);
                }
            }
            else
            {
                clickHandler = new System.EventHandler(OnRequestClick);
            }

            if (tabPosition == -1)
            {
                nornedex.Android.UI.ButtonEx button = CreateButton(
                    ReadAttribute(StringDecoder.DecodeString(68316), ""),
                    clickHandler, View, true);

                button.Name = controlName;
                ViewHelpers.ConfigureTab(button, containerLayout);
            }
            else
            {
                // The tab always asks the server through OnTabClick, even when a local template
                // exists.
                tabPage = new TabPageItem(Activity, View, null, controlName,
                    tabPosition, new EventHandler(OnTabClick));

                tabPage.SetName(controlName); //name it
                if (tabPage != null)
                    if (tabPage.Handle != null)
                        ViewHelpers.ConfigureTab(tabPage.Handle, containerLayout);
            }

            webView = new WebView(Context);
            // The page needs JavaScript to call the bridge object registered next, which posts its
            // own requests and reports back through OnStatusChanged.
            webView.Settings.JavaScriptEnabled = true;

            //Add JavaScript interface
            webView.AddJavascriptInterface(new nornedex.General.Forms.MyJSInterface(parent.Context, this, 
                OnStatusChanged), StringDecoder.DecodeString(107182));

            loadingPanel = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            progressBar = new ProgressBar(Context) { Indeterminate = true };

            statusText = new TextView(Context);
            ViewHelpers.ConfigureTab(progressBar, loadingPanel);
            ViewHelpers.ConfigureTab(statusText, loadingPanel);
            // Starts hidden and is shown by ShowLoading while a request runs.
            ViewHelpers.SetViewVisible(loadingPanel, false);

            ViewHelpers.ConfigureTab(webView, containerLayout);
            ViewHelpers.ConfigureTab(loadingPanel, containerLayout);
            ViewHelpers.ConfigureTab(containerLayout, View);
        }

        public WebView Browser
        {
            get { return webView; }
        }

        public string Content
        {
            get { return content; }
            set { content = value; }
        }

        public override int Width
        {
            get { return ViewHelpers.GetViewBottom(Browser); }
        }

        public override int Height
        {
            get { return ViewHelpers.GetViewTop(Browser); }
        }

        private void ToggleBrowser()
        {
            browserExpanded = !browserExpanded;
            ViewHelpers.SetViewVisible(Browser, browserExpanded);
        }

        /// <summary>
        /// Called before a server request, and by the JavaScript bridge when the page sends one, to
        /// show the spinner and a waiting message.
        /// </summary>
        public void ShowLoading()
        {
            ViewHelpers.SetViewVisible(loadingPanel, true);
            ViewHelpers.SetViewVisible(progressBar, true);
            statusText.Text = StringDecoder.DecodeString(106525);
        }

        /// <summary>
        /// Builds the page locally from the template attribute and shows it at once, with no server
        /// call.
        /// </summary>
        public void LoadContent()
        {
            ItemRecord2 record = null;
            // Only in this mode is a record looked up, from the combo field named by the lookup
            // table and found by the number of earlier siblings.
            if (ReadAttribute(StringDecoder.DecodeString(106365), "") == StringDecoder.DecodeString(63949))
            {

                string controlName = getLookupTable();
                IComboHost comboHost = Activity.FindField(controlName, CountPreviousSiblings(), -1) as IComboHost;
                // A missing combo gives -1 as the selected id, but the record is only fetched when
                // both the name and the combo exist.
                object selectedId = comboHost == null ? -1 : comboHost.GetComboBox().SelectedIdOrGuid();
                if (!string.IsNullOrEmpty(controlName) && comboHost != null)
                {
#pragma warning disable 612
                    // Registers this field as depending on the combo field in the store.
                    nornedex.General.Forms.ConfiguredApplication.Instance.Store.RegisterDependency((UploadFieldBase)comboHost, this);
#pragma warning restore 612
                    record = getLookupItem(selectedId);
                }
            }

            // When no record was found, record stays null and BuildContent falls back to the
            // default value attribute or the raw template.
            content = BuildContent(
                ReadAttribute(StringDecoder.DecodeString(106566), ""), record);

            webView.LoadData(content, StringDecoder.DecodeString(106587), null);
            ViewHelpers.SetViewVisible(loadingPanel, false);

            if (tabPage != null)
                if (tabPage.Handle != null)
                    ViewHelpers.SetViewVisible(tabPage.Handle, false);
            ViewHelpers.SetViewVisible(webView, true);
        }

        /// <summary>
        /// Saves a request document built from the layout, this element and the optional custom
        /// code, then sends it with OnStatusChanged as the callback.
        /// </summary>
        private void RequestContent()
        {
            if (requestPending)
            {
                return;
            }
            // Set before anything else so that a click during the send is dropped.
            requestPending = true;

            ShowLoading();

            string customCode = null;
            if (Element.HasAttribute(StringDecoder.DecodeString(88990)))
            {
                customCode = Element.GetAttribute(StringDecoder.DecodeString(88990));
            }
            XmlDocument xmlReq = nornedex.General.Forms.ConfiguredApplication.Instance.Store.BuildRequest(
                Layout, Element, customCode);

            if (xmlReq != null)
            {
                Guid callId = nornedex.General.Forms.ConfiguredApplication.Instance.Store.SaveDocument(
                    xmlReq, nornedex.General.Forms.ConfiguredApplication.Instance.UserId);
                Navigator.SendRequest(
                    nornedex.General.Forms.ConfiguredApplication.Instance.AppState,
                    (Android.App.Activity)Context, OnStatusChanged);
            }
        }

        public override void LayoutItem(int width, int height)
        {
        }

        /// <summary>
        /// Occurs when server responds to the WebView native app
        /// </summary>
        /// <param name="response"></param>
        /// <param name="args"></param>
        public void OnStatusChanged(string response, UiCallbackDispatcher args)
        {
            // Exceptions are caught and logged, and the pending flag is cleared so that another
            // request can be made.
            try
            {
                if (args.Status == ColumnKind.Exited)
                {
                    if (!string.IsNullOrEmpty(response))
                    {
                        // Only an Exited response starting with the decoded prefix is shown.
                        if (response.StartsWith(StringDecoder.DecodeString(106606)))
                        {
                            requestPending = false;

                            // Keeps everything after the first five characters as the page
                            // content.
                            content = response.Substring(5);
                            webView.LoadData(content, StringDecoder.DecodeString(106587), null);
                            ViewHelpers.SetViewVisible(loadingPanel, false);

                            if (tabPage != null && tabPage.Handle != null)
                                ViewHelpers.SetViewVisible(tabPage.Handle, false);

                            ViewHelpers.SetViewVisible(webView, true);
                        }
                    }
                }
                else if (args.IsFailed || args.IsPending)
                {
                    //Report error
                    requestPending = false;

                    ViewHelpers.SetViewVisible(progressBar, false);
                    statusText.Text = StringDecoder.DecodeString(106617);
                }
                else
                if (args.Status == ColumnKind.Deleted)
                {
                    //Report error
                    requestPending = false;

                    ViewHelpers.SetViewVisible(progressBar, false);
                    statusText.Text = StringDecoder.DecodeString(106753);
                }
            }
            catch (Exception e)
            {
                requestPending = false;
                Misc.WriteLog(nornedex.General.Forms.ConfiguredApplication.Instance.DataDirectory,
                    StringDecoder.DecodeString(106897) + e.ToString());
            }
        }

        public override void ResetValue()
        {
            ViewHelpers.DisableViewTree2(Browser);
        }

        public override void SetValue(string value)
        {
            // A null or empty value leaves the current page as it is.
            if (!string.IsNullOrEmpty(value))
            {
                //Get html URL from Details section if present
                if (Layout != null)
                    if (Layout.BaseDocument != null)
                        if (Layout.BaseDocument.SelectSingleNode(StringDecoder.DecodeString(3107) + Name + StringDecoder.DecodeString(106996)) != null)
                            value = Layout.BaseDocument.SelectSingleNode(StringDecoder.DecodeString(3107) + Name + StringDecoder.DecodeString(106996)).Value;

                content = value;
                webView.LoadData(content, StringDecoder.DecodeString(106587), null);
                ViewHelpers.SetViewVisible(loadingPanel, false);

                if (tabPage != null && tabPage.Handle != null)
                    ViewHelpers.SetViewVisible(tabPage.Handle, false);
            }
        }

        /// <summary>
        /// Returns the page as plain text when it parses as XML: "&lt;p&gt;Hi
        /// &lt;b&gt;there&lt;/b&gt;&lt;/p&gt;" gives "Hi there". Text that does not parse, or an
        /// empty value, is returned unchanged.
        /// </summary>
        public override string GetValue()
        {
            if (content != null)
            {
                if (!string.IsNullOrEmpty(content))
                {
                    try
                    {
                        XmlDocument xmlOut = new XmlDocument();
                        // With no resolver, external DTDs and entities are not fetched while
                        // parsing.
                        xmlOut.XmlResolver = null;
                        xmlOut.LoadXml(content);
                        return xmlOut.InnerText;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return content;
        }

        public string GetContent()
        {
            return content;
        }

        /// <summary>
        /// The parameter controls visibility: false hides the tab and the browser, while true shows
        /// only the tab. Without a tab page nothing changes.
        /// </summary>
        public override void SetEnabledState(bool visible)
        {
            if (tabPage != null)
                if (tabPage.Handle != null)
                {
                    ViewHelpers.SetViewVisible(tabPage.Handle, visible);

                    if (!visible)
                        ViewHelpers.SetViewVisible(Browser, visible);
                }
        }

        /// <summary>
        /// Parses the template as XML (malformed text throws) and replaces each placeholder node
        /// with XML produced by expanding that placeholder's attribute against the record's
        /// properties and document.
        /// </summary>
        private string BuildContent(string template, ItemRecord2 record)
        {
            XmlDocument root = new XmlDocument();
            root.LoadXml(template);

            // With no placeholder or no record, the default value attribute is returned as plain
            // text if set, otherwise the template is returned unchanged.
            if (root.SelectSingleNode(StringDecoder.DecodeString(107015)) == null || record == null)
            {
                //Replace with default value
                if (!string.IsNullOrEmpty(ReadAttribute(StringDecoder.DecodeString(107066), "")))
                {
                    return ReadAttribute(StringDecoder.DecodeString(107066), "");
                }
                return template;
            }

            bool replaced = false;
            // The node list is queried again on every pass, so placeholders already replaced no
            // longer appear in it.
            for (int index = 0; index < root.SelectNodes(StringDecoder.DecodeString(107015)).Count; index++)
            {
                XmlElement placeholder = root.SelectNodes(StringDecoder.DecodeString(107015))[index] as XmlElement;
                XmlElement parentElement = placeholder.ParentNode as XmlElement;

                // The expansion is read as a fragment, so it may hold several top-level nodes or
                // text with no single root.
                using (XmlReader treeReader = XmlReader.Create(new System.IO.StringReader(
                    Layout.ExpandTemplate(placeholder.GetAttribute(StringDecoder.DecodeString(107101)),
                    record.Properties, Activity, record.Document)), new XmlReaderSettings()
                    {
                        ConformanceLevel = ConformanceLevel.Fragment
                    }))
                {
                    while (treeReader.Read())
                    {
                        if (treeReader.NodeType == XmlNodeType.Element)
                        {
                            // The first element read while the placeholder is still attached
                            // replaces it. Later elements find it detached and are appended to the
                            // end of the same parent, for example a single "<span>42</span>"
                            // simply takes the placeholder's place.
                            if (placeholder.ParentNode == parentElement)
                            {
                                XmlElement childElement = root.ReadNode(treeReader) as XmlElement;
                                XmlNode tmpn = parentElement.ReplaceChild(childElement, placeholder);
                            }
                            else
                            {
                                XmlElement childElement = root.ReadNode(treeReader) as XmlElement;
                                parentElement.AppendChild(childElement);
                            }
                        }

                        // Any node read counts, text included, so the default is used only when
                        // every expansion read nothing.
                        replaced = true;
                    }
                }
            }

            if (!replaced)
            {
                //Use default value if there is any
                if (!string.IsNullOrEmpty(ReadAttribute(StringDecoder.DecodeString(107066), "")))
                {
                    // Wraps the default value as the inner text of a new document, which escapes
                    // any markup in it.
                    root.LoadXml(StringDecoder.DecodeString(107140));
                    root.DocumentElement.InnerText = ReadAttribute(StringDecoder.DecodeString(107066), "");
                }
            }

            return root.OuterXml;
        }

        private void OnLoadContentClick(object sender, System.EventArgs e)
        {
            LoadContent();
        }

        private void OnRequestClick(object sender, System.EventArgs e)
        {
            RequestContent();
        }

        private void OnTabClick(object sender, System.EventArgs e)
        {
            RequestContent();
        }
    }
}
