/*
 * Wraps one form's working XML document and its settings node, both tied to a Guid key, and loads
 * related documents (resolved, backup, base, resource, layout) and the page record from the
 * application store on first read, caching each in a field. Some getters fall back when the store
 * returns null: Document tries the sub-document handler's original Guid, BackupDocument parses a
 * built-in string, and BaseDocument parses XML held as a store value. BaseDocument and
 * ResourceDocument share one cache field. SelectEntries walks the entries under a named settings
 * node and either merges every per-entry result or stops at the first one whose IsQuoted is false.
 */
namespace App {
    using System;
    using System.Xml;
    using System.Collections;
    using System.Linq;
    using System.Collections.Generic;
    using Android.Content;
    using Android.Views;
    using Android.OS;
    using Android.Widget;
    using Android.App;
    using Java.Lang;
    using App.Configuration;
    using Storage;
    
    
    public partial class FormXmlProcessor : IPageProvider {
        
        /// <summary>
        /// Settings node read by Configuration, ChildCount and SelectEntries; when null, ChildCount
        /// returns -1.
        /// </summary>
        private SettingsDocument2 rootNode;
        
        private System.Xml.XmlDocument document;
        
        private System.Xml.XmlDocument resolvedDocument;
        
        /// <summary>
        /// Shared by BaseDocument and ResourceDocument: once either getter fills it, the other
        /// returns that same object and skips its own load.
        /// </summary>
        private System.Xml.XmlDocument cachedDocument;
        
        /// <summary>
        /// Cache for BackupDocument; once its getter has run, this is never null.
        /// </summary>
        private System.Xml.XmlDocument defaultDocument;
        
        private ListItemRecord validationState;
        
        private bool exportRunning;
        
        private bool exportInitialized;
        
        private bool isActive;
        
        private bool isHidden;
        
        private string defaultTitle;
        
        private System.Xml.XmlDocument layoutDocument;
        
        private bool isCached;
        
        private System.Guid documentKey;
        
        private string documentPath;
        
        private int lineCount;
        
        private int cachedIndex;
        
        private int depth;
        
        private System.Guid entryId = System.Guid.Empty;
        
        /// <summary>
        /// HasRecord treats -1 as "no record".
        /// </summary>
        private int recordIndex = -1;
        
        private string placeholderText = StringDecoder.DecodeString(96932);
        
        private string endMarker = StringDecoder.DecodeString(96932);
        
        /// <summary>
        /// Takes a settings node and a working document that are already loaded; all lazy fields
        /// start null and fill on first read.
        /// </summary>
        public FormXmlProcessor(SettingsDocument2 settings, System.Xml.XmlDocument workingDocument, System.Guid key) {
            rootNode = settings;
            document = workingDocument;
            documentKey = key;
        }
        
        /// <summary>
        /// Loads the working document from the store by key, then builds the settings node from the
        /// store's row count for the same key.
        /// </summary>
        public FormXmlProcessor(System.Guid key) {
            documentKey = key;
            document = nornedex.General.Forms.ConfiguredApplication.Instance.Store.LoadWorkingDocument(key);
            rootNode = SettingsDocument2.FromId(nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetRowCount(key));
        }
        
        public static char[] Delimiters = new char[] {
                'A',
                'N',
                'D',
                'Y'};
        
        private static int DefaultValue = 5;
        
        private static string queryTemplate = StringDecoder.DecodeString(189592);
        
        private static int defaultLimit = 5;
        
        private static int cacheLimit = 77;
        
        public System.Guid EntryId {
            get {
                return this.entryId;
            }
            set {
                this.entryId = value;
            }
        }
        
        public bool IsEnabled {
            get {
                return this.isCached;
            }
            set {
                this.isCached = value;
            }
        }
        
        /// <summary>
        /// A null or empty value is replaced by the built-in default on the next read, so assigning
        /// "" does not keep an empty title.
        /// </summary>
        public string DefaultTitle {
            get {
                if ((string.IsNullOrEmpty(this.defaultTitle) == true)) {
                    this.defaultTitle = StringDecoder.DecodeString(176453);
                }
                return this.defaultTitle;
            }
            set {
                this.defaultTitle = value;
            }
        }
        
        public bool IsHidden {
            get {
                return this.isHidden;
            }
            set {
                this.isHidden = value;
            }
        }
        
        public bool HasRecord {
            get {
                return (this.recordIndex != -1);
            }
        }
        
        public System.Xml.XmlDocument Document {
            get {
                // A null result is not remembered, so each read that still finds nothing queries
                // the store again.
                if ((this.resolvedDocument == null)) {
                    this.resolvedDocument = nornedex.General.Forms.ConfiguredApplication.Instance.Store.LoadDocument(this.documentKey);
                    if ((this.resolvedDocument == null)) {
                        // Fallback for a sub-document: load the document saved under the handler's
                        // original Guid, but only if a handler exists and that Guid is not empty.
                        ActivationFlow theSMH = nornedex.General.Forms.ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler;
                        if ((theSMH != null)) {
                            if ((theSMH.OriginalGuid != System.Guid.Empty)) {
                                this.resolvedDocument = nornedex.General.Forms.ConfiguredApplication.Instance.Store.LoadDocument(theSMH.OriginalGuid);
                            }
                        }
                    }
                }
                return this.resolvedDocument;
            }
        }
        
        /// <summary>
        /// Builds a new instance on every read through the Guid constructor, so each read loads
        /// from the store again; returns null when there is no handler or its original Guid is
        /// empty.
        /// </summary>
        public FormXmlProcessor ParentDocument {
            get {
                ActivationFlow theSMH = nornedex.General.Forms.ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler;
                if ((theSMH != null)) {
                    if ((theSMH.OriginalGuid != System.Guid.Empty)) {
                        return new FormXmlProcessor(theSMH.OriginalGuid);
                    }
                }
                return null;
            }
        }
        
        /// <summary>
        /// Asks the store on every read and caches nothing; BaseDocument and LayoutDocument take -1
        /// to mean that no id exists for this key.
        /// </summary>
        public int ContextId2 {
            get {
                return nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetIdByGuid(this.ContextId);
            }
        }
        
        public System.Xml.XmlDocument BackupDocument {
            get {
                if ((this.defaultDocument == null)) {
                    this.defaultDocument = nornedex.General.Forms.ConfiguredApplication.Instance.Store.LoadBackupDocument(this.documentKey);
                    if ((this.defaultDocument == null)) {
                        // Built-in fallback document; because it is cached, it is parsed at most
                        // once per instance.
                        this.defaultDocument = new XmlDocument();
                        this.defaultDocument.LoadXml(StringDecoder.DecodeString(176516));
                    }
                }
                return this.defaultDocument;
            }
        }
        
        public System.Xml.XmlDocument BaseDocument {
            get {
                if ((this.cachedDocument == null)) {
                    // With a context id, the base document comes from the context store; otherwise
                    // the resource document is used, and failing that, XML saved as a store value.
                    if ((this.ContextId2 != -1)) {
                        this.cachedDocument = nornedex.General.Forms.ConfiguredApplication.Instance.Store.LoadContextBaseDocument(this.documentKey);
                    }
                    else {
                        this.cachedDocument = nornedex.General.Forms.ConfiguredApplication.Instance.Store.LoadResourceDocument(this.documentKey);
                        if ((this.cachedDocument == null)) {
                            // The key is KeyHelp followed by the configuration index as text; for
                            // example, index 3 appends "3". Configuration must be non-null on this
                            // path.
                            string xml = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetValue((nornedex.General.Forms.ConfiguredApplication.Instance.KeyHelp + this.Configuration.Index.ToString()));
                            if ((string.IsNullOrEmpty(xml) == false)) {
                                this.cachedDocument = new XmlDocument();
                                // With no resolver, external DTDs and entities named in the stored
                                // text are not fetched while parsing.
                                this.cachedDocument.XmlResolver = null;
                                this.cachedDocument.LoadXml(xml);
                            }
                        }
                    }
                }
                // Can still be null if every source was empty; the next read then tries all of
                // them again.
                return this.cachedDocument;
            }
        }
        
        public System.Xml.XmlDocument ResourceDocument {
            get {
                if ((this.cachedDocument == null)) {
                    this.cachedDocument = nornedex.General.Forms.ConfiguredApplication.Instance.Store.LoadResourceDocument(this.documentKey);
                }
                return this.cachedDocument;
            }
        }
        
        public System.Xml.XmlDocument LayoutDocument {
            get {
                if ((this.layoutDocument == null)) {
                    // ContextId2 is read twice here, which queries the store twice.
                    if ((this.ContextId2 != -1)) {
                        this.layoutDocument = nornedex.General.Forms.ConfiguredApplication.Instance.Store.LoadLayoutDocument(this.ContextId2);
                    }
                }
                return this.layoutDocument;
            }
        }
        
        public SettingsDocument2 Configuration {
            get {
                return this.rootNode;
            }
        }
        
        public System.Xml.XmlDocument WorkingDocument {
            get {
                return this.document;
            }
            set {
                this.document = value;
            }
        }
        
        public System.Guid ContextId {
            get {
                return this.documentKey;
            }
        }
        
        public ListItemRecord Context {
            get {
                // Loaded once from the store; the setter replaces the cached record, and assigning
                // null forces a reload on the next read.
                if ((this.validationState == null)) {
                    this.validationState = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetPageRecord(this.documentKey);
                }
                return this.validationState;
            }
            set {
                this.validationState = value;
            }
        }
        
        public int ChildCount {
            get {
                // Returns -1 without settings, which keeps "no settings" apart from "zero
                // matches".
                if ((this.rootNode != null)) {
                    return this.rootNode.SelectNodes(StringDecoder.DecodeString(532)).Count;
                }
                return -1;
            }
        }
        
        public bool HasChild(string name) {
            // The name is appended to the XPath as written, so it must form a valid expression; a
            // missing document means false.
            if ((this.document == null)) {
                return false;
            }
            return (this.document.SelectSingleNode((StringDecoder.DecodeString(114888) 
                            + name)) != null);
        }
        
        public SimpleList ReadChildren() {
            if ((this.document == null)) {
                // With no working document, returns a list built from a built-in string rather
                // than an empty list.
                return new SimpleList(StringDecoder.DecodeString(176533));
            }
            SimpleList retVal = new SimpleList();
            System.Collections.IEnumerator myEnum = this.document.SelectNodes(StringDecoder.DecodeString(176556)).GetEnumerator();
            try {
                while (myEnum.MoveNext()) {
                    // The cast requires every node the query matches to be an element.
                    XmlElement myElem = ((XmlElement)(myEnum.Current));
                    retVal.Add(XmlHelper.ReadAttribute(myElem, StringDecoder.DecodeString(68316)));
                }
            }
            finally {
                // Disposes the enumerator if it supports it, just as foreach would.
                System.IDisposable disposer = (myEnum as System.IDisposable);
                if ((disposer != null)) {
                    disposer.Dispose();
                }
            }
            return retVal;
        }
        
        public DelimitedList SelectEntries(string name, bool checkRequired, bool collectAll) {
            // Same search with no tab.
            return this.SelectEntries(name, checkRequired, null, collectAll);
        }
        
        /// <summary>
        /// The result starts as DelimitedList(true); each entry result whose IsQuoted is false
        /// clears IsQuoted on the result. With collectAll false it returns at the first such entry:
        /// given three entries where only the second gives false, the third is never checked. With
        /// collectAll true, every such result is merged.
        /// </summary>
        public DelimitedList SelectEntries(string name, bool checkRequired, TabNode tab, bool collectAll) {
            if ((this.document == null)) {
                return new DelimitedList(StringDecoder.DecodeString(176533));
            }
            DelimitedList retVal = new DelimitedList(true);
            // Only the working document is null-checked; the entries are read from the settings
            // node, found by the given name.
            System.Collections.IEnumerator myEnum = this.rootNode.SelectSingleNode((StringDecoder.DecodeString(176653) 
                            + (name + StringDecoder.DecodeString(2861)))).SelectNodes(StringDecoder.DecodeString(159410)).GetEnumerator();
            try {
                while (myEnum.MoveNext()) {
                    XmlElement myElem = ((XmlElement)(myEnum.Current));
                    // A record number attribute (default -1) chooses the path: a store lookup for
                    // entries, or a single entry read from the element.
                    int recNum = XmlHelper.GetIntAttribute(myElem, SchemaConstants.SettingText02, -1);
                    if ((recNum != -1)) {
                        // One result is built for each config entry the store returns for that
                        // record, each passing that entry's name and id.
                        foreach (ConfigEntry ac in nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetEntries(recNum)) {
                            DelimitedList tempRetVal2 = this.BuildValidationResult(myElem, checkRequired, tab, collectAll, ac.Name, ac.Id);
                            if ((tempRetVal2.IsQuoted == false)) {
                                retVal.IsQuoted = false;
                                if ((collectAll == true)) {
                                    retVal.Merge(tempRetVal2);
                                }
                                else {
                                    return retVal;
                                }
                            }
                        }
                    }
                    else {
                        // With no record number, the name comes from an attribute (default "",
                        // with the app setting value passed in), and the id is -1.
                        DelimitedList tempRetVal = this.BuildValidationResult(myElem, checkRequired, tab, collectAll, XmlHelper.GetAttributeText(myElem, StringDecoder.DecodeString(73249), "", nornedex.General.Forms.ConfiguredApplication.Instance.AppSettingValue), -1);
                        if ((tempRetVal.IsQuoted == false)) {
                            retVal.IsQuoted = false;
                            if ((collectAll == true)) {
                                retVal.Merge(tempRetVal);
                            }
                            else {
                                return retVal;
                            }
                        }
                    }
                }
            }
            finally {
                System.IDisposable disposer = (myEnum as System.IDisposable);
                if ((disposer != null)) {
                    disposer.Dispose();
                }
            }
            return retVal;
        }
    }
}
