/*
 * Holds app-wide state in a singleton, `theApp`, which is created while the type's static fields
 * initialize. The constructor fills key names and endpoint strings from `StringDecoder`, hooks the
 * Android unhandled-exception event and starts a background bind of the cache service. Later
 * members read and write persisted values through `Store`. Scale and integer settings are cached
 * with zero meaning "not yet loaded", and `ConfigDocument` is loaded lazily and can be reset. A
 * downloaded install package is moved into a fixed runtime path and offered through a dialog, and
 * XPath lookups run against the invoking popup's document.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Mono.Data.Sqlite;
using App;
using nornedex.General.Utilities;
using App.Configuration;
using App.Files;
using Storage;
using Annotation;
using Transfers;

namespace nornedex.General.Forms
{
    public partial class ConfiguredApplication
    {
        /// <summary>
        /// Cached settings document returned by `ConfigDocument`. It is dropped and rebuilt from
        /// `databaseFileName` when `databaseResetRequested` is set.
        /// </summary>
        private XmlSettings database;

        /// <summary>
        /// Null until `AppSettingValue` is first read. After that read, even an empty result stays
        /// cached, and the attribute is not read again.
        /// </summary>
        private string cachedConfigValue;

        /// <summary>
        /// Zero marks "not loaded yet", so a stored value of 0 (or an unparseable one) is fetched
        /// from `Store` again on every get.
        /// </summary>
        private int cachedIntSetting;

        /// <summary>
        /// Kept only so `GetCommand` and `SetCommand` can hand the same command object between
        /// callers; nothing in this class runs it.
        /// </summary>
        private SqliteCommand sqliteCommand;

        /// <summary>
        /// Same zero-as-unloaded rule as `cachedIntSetting`, used by `ScaleFactor`.
        /// </summary>
        private float cachedFloatSetting;

        private LoginOptions serviceClient;

        /// <summary>
        /// Set by `ResetDatabase`; consumed and cleared by the next `ConfigDocument` get.
        /// </summary>
        private bool databaseResetRequested;

        private LocationActivity activeForm;

        private LocationActivity pendingForm;

        private PageRepository dataStore;

        private UserInfo currentUser;

        private bool isSyncing;

        private Hashtable nuggetCache;

        private Hashtable pageCache;

        private string updateUrl;

        private TransferController authSession;

        /// <summary>
        /// Leading part of the `Store` key for each `MatrixTransformState` saved by
        /// `SaveSettingsDocument` and read by `LoadSettingsDocument`.
        /// </summary>
        private string settingsKeyPrefix;

        private LoginOptions secondaryServiceClient;

        private Mutex singleInstanceMutex;

        private Mutex secondaryMutex;

        /// <summary>
        /// Created unsignaled; any waiter blocks until something calls `Set` on it.
        /// </summary>
        private AutoResetEvent initializedEvent = new AutoResetEvent(false);

        private Result2 syncController;

        public string EndpointBase;

        public string EndpointVersion;

        public string EndpointPath;

        private string rootDirectoryName;

        private InvokingNuggetDetails lastInvokingNugget;

        private string sessionKeyName;

        private InvokingNuggetDetails pendingInvokingNugget;

        private string deviceKeyName;

        private string messageTitle;

        private TabNode appOptions;

        private FileLocation networkMonitor;

        private bool hasPendingUpdate;

        private MessageKind updateChecker;

        private string loadingMessage;

        private Hashtable resourceMap;

        public Collection<LocationActivity> NuggetList;

        public LocationActivity SelectedNugget;

        public string StatusKey;

        private bool isRefreshing;

        private bool isLoaded;

        private Collection<int> pendingIds;

        private Resources resources;

        private AuditWorkMultiplicityHandler auditHandler;

        private bool isBackgrounded;

        private bool readyFlag;

        /// <summary>
        /// Set in the constructor to `HandlerCache.instance.OnHandled`.
        /// </summary>
        private EventHandler<ServiceConnectedEventArgs> connectedHandler;

        protected BindingConnection serviceConnection;

        private string sessionToken;

        private EntryList contentLoader;

        private Dictionary<int, bool> visibilityMap;

        private bool isSilent;

        private Guid deviceGuid;

        private StatusNotifier popupManager;

        private Guid currentGuid;

        private Hashtable cachedValues;

        private string titleKey;

        public string KeyLogin;

        public string KeyLogout;

        public string KeyRegister;

        public string KeyProfile;

        public string KeySettings;

        public string KeyHelp;

        public string KeyAbout;

        public string KeyFeedback;

        public string KeyPrivacy;

        public string KeyTerms;

        public string ApplicationName;

        public string KeySearch;

        public string KeyExport;

        public string KeyImport;

        public string KeyLanguage;

        private string auditPath;

        private string keyRestore;

        private string layeredCachePath;

        private string genericCachePath;

        private LayeredAnnotationCache layeredCache;

        private GenericCache genericCache;

        private Collection<PackageManifest> pendingRequests;

        private Collection<PackageManifest> completedRequests;

        /// <summary>
        /// Native sqlite entry points bound from `libsqlite3_xamarin.so`; each returns the
        /// library's integer result code unchanged.
        /// </summary>
        [DllImport("libsqlite3_xamarin.so", EntryPoint = "sqlite3_enable_load_extension")]
        internal static extern int EnableLoadExtension(IntPtr db, int onoff);

        [DllImport("libsqlite3_xamarin.so", EntryPoint = "sqlite3_shutdown")]
        internal static extern int Shutdown();

        [DllImport("libsqlite3_xamarin.so", EntryPoint = "sqlite3_initialize")]
        internal static extern int Initialize();

        [DllImport("libsqlite3_xamarin.so", EntryPoint = "sqlite3_config")]
        internal static extern int Configure(int option);

        /// <summary>
        /// Runs once for `theApp` during static initialization, and again for any other instance
        /// created with `new`.
        /// </summary>
        public ConfiguredApplication()
        {
            settingsKeyPrefix = StringDecoder.DecodeString(60408);
            EndpointBase = StringDecoder.DecodeString(60433);
            EndpointVersion = StringDecoder.DecodeString(60466);
            EndpointPath = StringDecoder.DecodeString(60495);
            rootDirectoryName = StringDecoder.DecodeString(59698);
            sessionKeyName = StringDecoder.DecodeString(60536);
            loadingMessage = StringDecoder.DecodeString(60585);
            NuggetList = new Collection<LocationActivity>();
            connectedHandler = HandlerCache.instance.OnHandled;
            titleKey = StringDecoder.DecodeString(60598);
            KeyLogin = StringDecoder.DecodeString(60611);
            KeyLogout = StringDecoder.DecodeString(60632);
            KeyRegister = StringDecoder.DecodeString(60653);
            KeyProfile = StringDecoder.DecodeString(60674);
            KeySettings = StringDecoder.DecodeString(60707);
            KeyHelp = StringDecoder.DecodeString(60744);
            KeyAbout = StringDecoder.DecodeString(60775);
            KeyFeedback = StringDecoder.DecodeString(60812);
            KeyPrivacy = StringDecoder.DecodeString(60843);
            KeyTerms = StringDecoder.DecodeString(60862);
            ApplicationName = StringDecoder.DecodeString(60899);
            KeySearch = StringDecoder.DecodeString(60936);
            KeyExport = StringDecoder.DecodeString(60947);
            KeyImport = StringDecoder.DecodeString(60978);
            KeyLanguage = StringDecoder.DecodeString(61019);
            auditPath = StringDecoder.DecodeString(61072);
            keyRestore = StringDecoder.DecodeString(61081);
            layeredCachePath = StringDecoder.DecodeString(61092);
            genericCachePath = StringDecoder.DecodeString(61107);

            // Each constructed instance adds its own subscription, so a second instance would
            // receive every raised throwable as well.
            AndroidEnvironment.UnhandledExceptionRaiser += new EventHandler<RaiseThrowableEventArgs>(HandleRaiseThrowable);
            // The task is neither stored nor awaited, so the constructor returns before
            // `BindCacheService` finishes and does not see its exceptions.
            new Task(new Action(BindCacheService)).Start();
        }

        private static string
            databaseFileName = StringDecoder.DecodeString(61122);

        private static string
            configPath = StringDecoder.DecodeString(61153);

        /// <summary>
        /// Static fields in this file initialize in declaration order. `databaseFileName` and
        /// `configPath` are ready when this constructor runs, but `AppName`, `FileStem`,
        /// `emptyValue` and `configKey` are still null until after it returns.
        /// </summary>
        public static ConfiguredApplication
            theApp = new ConfiguredApplication();

        public static string
            AppName = StringDecoder.DecodeString(61186);

        private static string
            FileStem = StringDecoder.DecodeString(3908);

        private static string
            emptyValue = "";

        private static string
            configKey = StringDecoder.DecodeString(61233);

        /// <summary>
        /// Persists right after setting the id, so later `LookupXmlValue` calls and saved state use
        /// the new popup's document.
        /// </summary>
        public void SetInvokingPopupGuid(Guid theId)
        {
            InvokingNugget.GuidInvokingPopup = theId;
            SaveInvokingNugget();
        }

        /// <summary>
        /// An XPath query relay station that yields 
        /// the value of a node matching the query in the document 
        /// of the invoking popup...
        /// </summary>
        /// <param name="queriedString"></param>
        /// <returns></returns>
        public string LookupXmlValue(string queriedString)
        {
            // `Guid.Empty` means no invoking popup is recorded; the method then returns null
            // without touching `Store`.
            if (InvokingNugget.GuidInvokingPopup != Guid.Empty)
            {
                XmlDocument doc = theApp.Store.LoadDocument(InvokingNugget.GuidInvokingPopup);
                if (doc != null)
                {
                    // The query splits on ':'. With exactly two parts, for example "a:b", the
                    // element is "a" and the value "b". With "a" or "a:b:c" only `split[0]` is
                    // used and the value falls back to a fixed default. A null query throws here.
                    string[] split = queriedString.Split(new Char[] { ':' });
                    string filterElement = split[0];
                    string filterByThisAttributeValue = split.Length == 2 ? split[1] : StringDecoder.DecodeString(3100);

                    // The element and value are concatenated straight into the XPath between fixed
                    // fragments; only the first matching node is taken.
                    XmlNode node = doc.SelectSingleNode(StringDecoder.DecodeString(3107) + filterElement + StringDecoder.DecodeString(3112) + filterByThisAttributeValue);
                    if (node != null)
                    {
                        // `XmlNode.Value` is the text for attribute and text nodes but null for
                        // element nodes, so a match can still return null.
                        return node.Value;
                    }
                }
            }
            return null;
        }

        public string AppVersion
        {
            get
            {
                System.Reflection.Assembly assembly =
                    System.Reflection.Assembly.GetExecutingAssembly();
                if (assembly != null)
                {
                    System.Reflection.AssemblyName name = assembly.GetName();
                    if (name != null)
                    {
                        var version = name.Version;
                        if (version != null)
                        {
                            return version.ToString();
                        }
                    }
                }
                return "";
            }
        }

        public string ReleaseChannel
        {
            get
            {
                return StringDecoder.DecodeString(3117);
            }
        }

        public string BuildConfiguration
        {
            get
            {
                // Reads the build configuration string recorded in
                // `AssemblyConfigurationAttribute`; empty when the attribute is absent.
                System.Reflection.Assembly assembly =
                    System.Reflection.Assembly.GetExecutingAssembly();
                if (assembly != null)
                {
                    System.Reflection.AssemblyConfigurationAttribute attribute =
                        (System.Reflection.AssemblyConfigurationAttribute)System.Attribute.GetCustomAttribute(
                        assembly, typeof(System.Reflection.AssemblyConfigurationAttribute));
                    if (attribute != null)
                    {
                        return attribute.Configuration;
                    }
                }
                return "";
            }
        }

        public string AppSettingValue
        {
            get
            {
                // Only the first get queries `ConfigDocument`; a missing node or attribute leaves
                // the "" default, which is then cached.
                if (cachedConfigValue == null)
                {
                    XmlElement appSettingsNode_CN = ConfigDocument.Document.SelectSingleNode(StringDecoder.DecodeString(3120)) as XmlElement;
                    cachedConfigValue = XmlHelper.ReadAttribute(appSettingsNode_CN, StringDecoder.DecodeString(3147), "");
                }
                return cachedConfigValue;
            }
        }

        public string GetApkPath()
        {
            // Both the package path and the backup path are rebuilt on each call from the current
            // storage path of `DataDirectory`.
            return Path.Combine(Misc.GetStoragePath(DataDirectory),
                StringDecoder.DecodeString(3176));
        }

        public string GetBackupPath()
        {
            return Path.Combine(Misc.GetStoragePath(DataDirectory),
                StringDecoder.DecodeString(3199));
        }

        /// <summary>
        /// Copies a downloaded installation package to the runtime 
        /// package location. If the package turns out to carry the 
        /// version already running, it is deleted again and no 
        /// installation is reported...
        /// </summary>
        public bool InstallDownloadedUpdate()
        {
            // Fetches the config-store entries under a fixed name. Each entry whose file exists is
            // copied over the same runtime path, so the last existing one wins. Its store record
            // is deleted once it has been copied.
            Collection<FileEntry> theApps = Store.ConfigStore.MergeEntriesByName(StringDecoder.DecodeString(3212), -1);
            bool detected = false;
            string fileContainer = null;
            string runtimeFile = GetApkPath();
            if (theApps != null)
            {
                foreach (FileEntry entry in theApps)
                {
                    fileContainer = Misc.CombinePath(DataDirectory, entry.FileName);
                    if (System.IO.File.Exists(fileContainer))
                    {
                        System.IO.File.Copy(fileContainer, runtimeFile, true);
                        Store.ConfigStore.DeleteFile(Misc.GetStoragePath(DataDirectory), entry.Id);
                        detected = true;
                    }
                }
            }
            // The name check below uses the path left in `fileContainer` by the final loop pass.
            // It is non-null whenever `detected` is true.
            if (detected)
            {
                // A package named with the running version, or with the second fixed marker, is
                // deleted again. False is then returned, so no install prompt follows.
                if (fileContainer.Contains(AppVersion)
                    || fileContainer.Contains(StringDecoder.DecodeString(3217)))
                {
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(3253) + fileContainer
                         + StringDecoder.DecodeString(3419) + AppVersion);
                    FileHelper.DeleteFile(runtimeFile);
                    detected = false;
                }
            }
            return detected;
        }

        public void ShowUpdateDialog()
        {
            // The click handler decides whether the package at `GetApkPath` gets opened.
            ShowMessage(StringDecoder.DecodeString(3438), StringDecoder.DecodeString(3644), new EventHandler<DialogClickEventArgs>(OnUpdateDialogClick));
        }

        private void OnUpdateDialogClick(object sender, DialogClickEventArgs e)
        {
            if (e.Which == -1)//affirmative response...
            {
                // The sender is tried first as a `View`, then as an `AlertDialog`, to find a
                // `Context`. Either way `ViewFile` gets the package path and a string built from
                // the package name plus a fixed suffix. Any other button, or another sender type,
                // does nothing.
                View viewOwner = sender as View;
                if (viewOwner != null)
                {
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(3659) + GetApkPath());
                    //try to force a resolution of how to open the given media...
                    FileActions.ViewFile(viewOwner.Context, GetApkPath(),
                        theApp.Context.PackageName + StringDecoder.DecodeString(3698));
                    return;
                }
                else
                {
                    if (sender != null)
                    {
                        AlertDialog alertDialog = sender as AlertDialog;
                        if (alertDialog != null)
                        {
                            FileActions.ViewFile(alertDialog.Context, GetApkPath(),
                                theApp.Context.PackageName + StringDecoder.DecodeString(3698));
                        }
                    }
                }
            }
        }

        public SqliteCommand GetCommand()
        {
            return sqliteCommand;
        }

        public void SetCommand(SqliteCommand sqlitecommand)
        {
            sqliteCommand = sqlitecommand;
        }

        public void RefreshUserSession()
        {
            if (CurrentUser != null)//only call when we have a session...
                EnsureSession();
        }

        public float ScaleFactor
        {
            get
            {
                // On the first get, a stored "1.5" is parsed into the cache and later gets return
                // 1.5 directly. While the cache holds 0, `Store` is queried again.
                if (cachedFloatSetting == 0f)
                {
                    String ucsw = theApp.Store.GetValue(StringDecoder.DecodeString(3727));
                    if (!string.IsNullOrEmpty(ucsw))
                    {
                        ViewHelpers.TryParseFloat(ucsw, out cachedFloatSetting, null);
                    }
                }
                return cachedFloatSetting;
            }
            set
            {
                // The value is written back with `float.ToString()`, which formats using the
                // current culture.
                cachedFloatSetting = value;
                theApp.Store.SetValue(StringDecoder.DecodeString(3727), cachedFloatSetting.ToString());
            }
        }

        public int StoredIntSetting
        {
            get
            {
                // `int.TryParse` leaves 0 on failure, so a bad stored value keeps the sentinel and
                // is re-read next time. For example, "abc" yields 0 on every get.
                if (cachedIntSetting == 0)
                {
                    String ucwb = theApp.Store.GetValue(StringDecoder.DecodeString(3748));
                    if (!string.IsNullOrEmpty(ucwb))
                    {
                        int.TryParse(ucwb, out cachedIntSetting);
                    }
                }
                return cachedIntSetting;
            }
            set
            {
                cachedIntSetting = value;
                theApp.Store.SetValue(StringDecoder.DecodeString(3748), cachedIntSetting.ToString());
            }
        }

        public bool IsReady
        {
            get
            {
                return readyFlag;
            }
            set
            {
                readyFlag = value;
            }
        }

        public XmlSettings ConfigDocument
        {
            get
            {
                // The reset takes effect lazily. The old instance is dropped and the next line
                // builds a fresh one from `databaseFileName`.
                if (databaseResetRequested)
                {
                    database = null;
                    databaseResetRequested = false;
                }
                if (database == null)
                {
                    database = new XmlSettings(databaseFileName);
                }
                return database;
            }
        }

        /// <summary>
        /// Only raises the flag; the reload happens on the next `ConfigDocument` access.
        /// `cachedConfigValue` is not cleared, so `AppSettingValue` keeps the value read before the
        /// reset.
        /// </summary>
        public void ResetDatabase()
        {
            databaseResetRequested = true;
        }

        private void LogInfo(string message)
        {
            // Writes to the Android log at info level under a fixed tag.
            global::Android.Util.Log.Info(StringDecoder.DecodeString(3775), message);
        }

        public void SaveXmlDocument(Guid documentId, int version, XmlDocument document)
        {
            // A null document is silently ignored and nothing is written.
            if (document != null)
            {
                Store.SaveDocument(documentId, version, document);
            }
        }

        internal MatrixTransformState LoadSettingsDocument(int id)
        {
            // The key is `settingsKeyPrefix`, a fixed separator and the id. For id 7 it ends in
            // "7", and it must match the key `SaveSettingsDocument` builds.
            string xml = Store.GetValue(settingsKeyPrefix + StringDecoder.DecodeString(3782) + id.ToString());
            if (!string.IsNullOrEmpty(xml))
            {
                return (MatrixTransformState)new XmlSerializer(typeof(MatrixTransformState)).Deserialize(new StringReader(xml));
            }
            // A missing or empty value yields a new default `MatrixTransformState`, never null.
            // Malformed XML makes `XmlSerializer` throw `InvalidOperationException`.
            return new MatrixTransformState();
        }

        internal void SaveSettingsDocument(int id, MatrixTransformState document)
        {
            // Serializes the whole object to an XML string and stores it under the same key that
            // `LoadSettingsDocument` reads for this id.
            StringWriter writer = new StringWriter();
            new XmlSerializer(typeof(MatrixTransformState)).Serialize(writer, document);
            Store.SetValue(settingsKeyPrefix + StringDecoder.DecodeString(3782) + id.ToString(), writer.ToString());
        }

        public void ClearDisplayState()
        {
            // Writes -1 under the key named by `KeyAbout` and clears `SelectedIds`, both through
            // the shared `theApp` instance.
            theApp.Store.SetIntValue(theApp.KeyAbout, -1);
            theApp.SelectedIds = null;
        }
    }
}
