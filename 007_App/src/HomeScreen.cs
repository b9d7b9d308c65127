using Android.Content;
using Android.Views;
using Android.Widget;
using nornedex.General.Forms;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Xml;
using App.Configuration;
using App.Files;
using Storage;

namespace App
{
    public class HomeScreen : MenuModel
    {
        private const String SEPERATOR_STRING = "-";
        private MenuItem additionalQrcodeScan;
        private MenuItem additionalLogsMenuItem;
        private MenuItem memoryMenuItem;
        private MenuItem configOpenMenuItem;
        private LocationActivity m_activity;
        private System.String transfConfigurationStr = ConfiguredApplication.Instance.GetResourceString(2131427441);
        private System.String backupConfigurationStr = ConfiguredApplication.Instance.GetResourceString(2131427432);
        private System.String additionalFileStr = ConfiguredApplication.Instance.GetResourceString(2131427468);
        private System.String additionalQrcodeStr = ConfiguredApplication.Instance.GetResourceString(2131427385);
        private System.String additionalQrcodeScanStr = ConfiguredApplication.Instance.GetResourceString(2131427417);
        private System.String IRConfigConfigOperStr = ConfiguredApplication.Instance.GetResourceString(2131427509);
        private System.String IRConfigConfigExitStr = ConfiguredApplication.Instance.GetResourceString(2131427516);
        private System.String IRConfigConfigSaveStr = ConfiguredApplication.Instance.GetResourceString(2131427515);
        private System.String IRConfigAdditionalLogsStr = ConfiguredApplication.Instance.GetResourceString(2131427499);
        private System.String IRConfigExitStr = ConfiguredApplication.Instance.GetResourceString(2131427458);
        private System.String IRConfigMemoryStr = ConfiguredApplication.Instance.GetResourceString(2131427406);
        public System.String DetailsLabel = ConfiguredApplication.Instance.GetResourceString(2131427405);
        public MenuModel Menu = new MenuModel();
        public MenuItem UserItem = new MenuItem();
        private MenuItem additionalFilePanel = new MenuItem();
        private MenuItem additionalQrcodePanel = new MenuItem();
        private MenuItem configExitPanel = new MenuItem();
        private MenuItem configSavePanel = new MenuItem();
        private MenuItem loadFilesPanel = new MenuItem();
        /// <summary>
        /// Each ColorScheme gives a different set of menu entries in a fixed order. A scheme not
        /// listed in the switch leaves the menu empty.
        /// </summary>
        public HomeScreen(LocationActivity activity, ColorScheme scheme)
        {
            this.m_activity = activity;
            switch (scheme)
            {
                case (ColorScheme.Dark):
                    InitUserItem();
                    InitAdditionalFile();
                    // The scan entry is added only when the app reports it can close, and it sits
                    // right after the file panel.
                    if (activity.App.CanClose())
                    {
                        InitAdditionalQrcodeScan();
                    }
                    InitAdditionalQrcode();
                    InitConfigExit();
                    InitConfigSave();
                    InitLoadFiles();
                    break;
                case (ColorScheme.Default):
                    AddAdditionalLogsItem();
                    InitCommonItems(true, activity);
                    break;
                case (ColorScheme.Light):
                    AddAdditionalLogsItem();
                    AddMemoryItem();
                    break;
                case (ColorScheme.Blue):
                    AddDetailsItem();
                    InitCommonItems(true, activity);
                    break;
                case (ColorScheme.Custom):
                    AddDetailsItem();
                    break;
                case (ColorScheme.Green):
                    AddBackupItem();
                    InitCommonItems(false, activity);
                    break;
                case (ColorScheme.Amber):
                    AddConfigOpenItem();
                    AddMemoryItem();
                    break;
            }
        }
        void AddAdditionalLogsItem()
        {
            AddItem(additionalLogsMenuItem, IRConfigAdditionalLogsStr, new System.EventHandler(cancel_Click));
        }
        void AddConfigOpenItem()
        {
            AddItem(configOpenMenuItem, IRConfigConfigOperStr, new System.EventHandler(complete_Click));
        }
        void AddBackupItem()
        {
            AddItem(UserItem, backupConfigurationStr, new System.EventHandler(EnableSaving));
        }
        void AddDetailsItem()
        {
            AddItem(UserItem, DetailsLabel, new System.EventHandler(details_Click));
        }
        void AddMemoryItem()
        {
            AddItem(memoryMenuItem, IRConfigMemoryStr, new System.EventHandler(exit_Click));
        }
        void AddItem(MenuItem menuItem, System.String menuItemString, System.EventHandler handler)
        {
            AddItem(menuItem, menuItemString, handler, SwitchState.Off);
        }
        /// <summary>
        /// The menuItem argument is replaced by a new item, so the field passed in by the caller is
        /// never assigned. The state argument is not used.
        /// </summary>
        void AddItem(MenuItem menuItem, System.String menuItemString, System.EventHandler handler, SwitchState state)
        {
            menuItem = new MenuItem();
            menuItem.Text = menuItemString;
            menuItem.Click += handler;
            Menu.m_menuItems.Add(menuItem);
        }
        void InitCommonItems(bool includeBackup, LocationActivity activity)
        {
            CheckForUpdate(activity);
            InitAdditionalQrcode();
            if (includeBackup)
            {
                // Passing null is allowed here only because AddItem overwrites the parameter
                // before it is used.
                AddItem(null, backupConfigurationStr, new System.EventHandler(EnableSaving));
            }
            InitConfigExit();
            InitConfigSave();
            InitLoadFiles();
        }
        /// <summary>
        /// Adds an extra entry only when the element exists and its boolean attribute is true. A
        /// missing element or attribute adds nothing.
        /// </summary>
        protected void CheckForUpdate(LocationActivity activity)
        {
            if (activity != null)
            {
                XmlElement element = activity.SelectElement(StringDecoder.DecodeString(138590));
                if (element != null)
                {
                    if (XmlHelper.GetBoolAttribute(element, StringDecoder.DecodeString(138607), false))
                    {
                        AddMenuItem(StringDecoder.DecodeString(114602), null);
                    }
                }
            }
        }
        /// <summary>
        /// UserItem acts as a parent: its two child entries are appended before it is added to the
        /// top-level menu. The second child has no click handler.
        /// </summary>
        void InitUserItem()
        {
            UserItem.Text = transfConfigurationStr;
            AppendItem(UserItem, backupConfigurationStr, new System.EventHandler(EnableSaving));
            AppendItem(UserItem, StringDecoder.DecodeString(3964), null);
            Menu.m_menuItems.Add(UserItem);
        }
        void InitAdditionalFile()
        {
            additionalFilePanel.Text = additionalFileStr;
            Menu.m_menuItems.Add(additionalFilePanel);
        }
        void InitAdditionalQrcode()
        {
            additionalQrcodePanel.Text = additionalQrcodeStr;
            additionalQrcodePanel.Click += new System.EventHandler(additionalQrcodePanel_Click);
            Menu.m_menuItems.Add(additionalQrcodePanel);
        }
        void InitConfigExit()
        {
            configExitPanel.Text = IRConfigConfigExitStr;
            configExitPanel.Click += new System.EventHandler(configExitPanel_Click);
            Menu.m_menuItems.Add(configExitPanel);
        }
        void InitConfigSave()
        {
            configSavePanel.Text = IRConfigConfigSaveStr;
            configSavePanel.Click += new System.EventHandler(configSavePanel_Click);
            Menu.m_menuItems.Add(configSavePanel);
        }
        void InitLoadFiles()
        {
            loadFilesPanel.Text = StringDecoder.DecodeString(138620);
            loadFilesPanel.Click += new System.EventHandler(loadFilesPanel_Click);
            Menu.m_menuItems.Add(loadFilesPanel);
        }
        void InitAdditionalQrcodeScan()
        {
            additionalQrcodeScan = new MenuItem();
            additionalQrcodeScan.Text = additionalQrcodeScanStr;
            Menu.m_menuItems.Add(additionalQrcodeScan);
        }
        /// <summary>
        /// If the menu or its item list is null, nothing is added. A null handler gives an entry
        /// that does nothing when clicked.
        /// </summary>
        public void AddMenuItem(System.String menuItemString, System.EventHandler handler)
        {
            if (Menu != null)
            {
                if (Menu.m_menuItems != null)
                {
                    MenuItem menuItemInfo = new MenuItem();
                    menuItemInfo.Text = menuItemString;
                    if (handler != null)
                    {
                        menuItemInfo.Click += handler;
                    }
                    Menu.m_menuItems.Add(menuItemInfo);
                }
            }
        }
        /// <summary>
        /// Appends to UserItem's children, not to the top-level menu.
        /// </summary>
        public void AddLabeledItem(System.String menuItemString, System.EventHandler handler)
        {
            AppendItem(UserItem, menuItemString, handler);
        }
        /// <summary>
        /// parentMenuItemInfo and its m_menuItems must not be null.
        /// </summary>
        public static void AppendItem(MenuItem parentMenuItemInfo, System.String menuItemString, System.EventHandler handler)
        {
            MenuItem menuItemInfo = new MenuItem();
            menuItemInfo.Text = menuItemString;
            if (handler != null)
            {
                menuItemInfo.Click += handler;
            }
            parentMenuItemInfo.Items.Add(menuItemInfo);
        }
        void cancel_Click(System.Object sender, System.EventArgs e)
        {
            m_activity.OnCancelled(sender, e);
        }
        void complete_Click(System.Object sender, System.EventArgs e)
        {
            m_activity.OnCompleted(sender, e);
        }
        void exit_Click(System.Object sender, System.EventArgs e)
        {
            m_activity.ConfirmExit(sender, e, null);
        }
        void details_Click(System.Object sender, System.EventArgs e)
        {
            m_activity.OnDialogDismissed(sender, e);
        }
        /// <summary>
        /// Builds the text for the info dialog. Optional parts become empty strings when their
        /// source value is empty, so the format string always receives all three arguments.
        /// </summary>
        void additionalQrcodePanel_Click(System.Object sender, System.EventArgs e)
        {
            System.String memoryInfoLocMsg = "";
            if (!String.IsNullOrEmpty(ConfiguredApplication.theApp.AppSettingValue))
            {
                memoryInfoLocMsg = StringDecoder.DecodeString(138688) + ConfiguredApplication.theApp.AppSettingValue;
            }
            System.String memoryInfoLocAddMsg = ConfiguredApplication.Instance.BuildConfiguration;
            if (!String.IsNullOrEmpty(memoryInfoLocAddMsg))
            {
                memoryInfoLocAddMsg = StringDecoder.DecodeString(138705) + memoryInfoLocAddMsg;
            }
            System.String memoryInfoMobileStr = System.String.Format(StringDecoder.DecodeString(138730), ConfiguredApplication.theApp.AppVersion, memoryInfoLocMsg, memoryInfoLocAddMsg);
            System.Collections.ArrayList db = ConfiguredApplication.Instance.Addresses;
            if ((db != null))
            {
                // Only the first address is shown, and it is shown only when the list is not
                // empty.
                if (db.Count > 0)
                {
                    memoryInfoMobileStr = memoryInfoMobileStr + StringDecoder.DecodeString(138884) + db[0].ToString();
                }
            }
            // Adds the installed package's version code, read from the package manager with no
            // flags.
            memoryInfoMobileStr = memoryInfoMobileStr + StringDecoder.DecodeString(138905) + ((Context)ConfiguredApplication.theApp.Context).PackageManager.GetPackageInfo(((Context)ConfiguredApplication.theApp.Context).PackageName, 0).VersionCode.ToString();
            ConfiguredApplication.ShowMessage(memoryInfoMobileStr);
        }
        void configExitPanel_Click(System.Object sender, System.EventArgs e)
        {
            ConfiguredApplication.Instance.SendDirectoryEmails(StringDecoder.DecodeString(135093), StringDecoder.DecodeString(135150), StringDecoder.DecodeString(135165));
        }
        void configSavePanel_Click(System.Object sender, System.EventArgs e)
        {
            ConfiguredApplication.Instance.SendDatabaseEmails(StringDecoder.DecodeString(135093), StringDecoder.DecodeString(135150), StringDecoder.DecodeString(135165));
        }
        void loadFilesPanel_Click(System.Object sender, System.EventArgs e)
        {
            if (m_activity != null)
            {
                HostViewBase content = m_activity.Content;
                if (content != null)
                {
                    // The progress container is added at index 0 of the content, and SetStatusText
                    // expects its first child to be a TextView.
                    LinearLayout container = ViewHelpers.InflateLinearLayout(m_activity.Root, content);
                    ViewHelpers.AddViewToParent(container, content, 0);
                    // The delete loop runs on a pool thread so the UI thread stays free to run the
                    // queued status updates. Running it on the UI thread would block those
                    // updates.
                    ThreadPool.QueueUserWorkItem(state => LoadFiles(container));
                }
            }
        }
        void LoadFiles(LinearLayout container)
        {
            // Each queued UI action sets this event and the worker waits on it, so only one file
            // is handled at a time and the next delete only starts after the status text for the
            // previous one is shown.
            AutoResetEvent loadedSignal = new AutoResetEvent(false);
            System.String storagePath = nornedex.General.Utilities.Misc.GetStoragePath(ConfiguredApplication.Instance.DataDirectory);
            Collection<FileEntry> images = ConfiguredApplication.Instance.Store.ConfigStore.GetEntries(ConfiguredApplication.theApp.Store.GetBool(ConfiguredApplication.theApp.CurrentUser.UserId, StringDecoder.DecodeString(6351), false), ConfiguredApplication.theApp.Store.GetBool(ConfiguredApplication.theApp.CurrentUser.UserId, StringDecoder.DecodeString(6412), false));
            SqliteStore.EntryCriteria session = new SqliteStore.EntryCriteria(ConfiguredApplication.Instance.ConfigDocument.Document.SelectSingleNode(StringDecoder.DecodeString(6303)) as XmlElement, ConfiguredApplication.Instance.CurrentUser.UserId);
            Collection<FileEntry> icons = ConfiguredApplication.Instance.Store.ConfigStore.GetEntriesByCriteria(session);
            if (images != null)
            {
                foreach (FileEntry attachment in images)
                {
                    // The file check, delete, store update and status text all run on the UI
                    // thread. This worker thread only queues the work and then blocks until that
                    // work has run.
                    m_activity.RunOnUiThread(() =>
                    {
                        System.String filePath = nornedex.General.Utilities.Misc.CombinePath(ConfiguredApplication.Instance.DataDirectory, attachment.FileName);
                        System.String statusText = attachment.FileName;
                        if (!File.Exists(filePath))
                        {
                            // A missing file is reported by putting a prefix before its name, not
                            // by stopping. The loop goes on with the remaining entries.
                            statusText = System.String.Concat(StringDecoder.DecodeString(109557), statusText);
                        }
                        else
                        {
                            nornedex.General.Utilities.FileHelper.DeleteFile(filePath);
                        }
                        // The entry is marked deleted even when the file was already missing, so
                        // an entry with no file on disk is still cleared from the pending list.
                        ConfiguredApplication.Instance.Store.ConfigStore.DeleteRecord(attachment.Id);
                        SetStatusText(container, statusText);
                        loadedSignal.Set();
                    });
                    // Blocks the pool thread until the UI action above signals. If this method
                    // were ever called on the UI thread, the wait would deadlock, because
                    // RunOnUiThread could not run the queued action.
                    loadedSignal.WaitOne();
                }
            }
            // This is a separate event for the icon pass. It starts unsignalled, so a Set left
            // over from the image loop cannot let the first icon wait through early.
            AutoResetEvent iconSignal = new AutoResetEvent(false);
            if (icons != null)
            {
                foreach (FileEntry attachment in icons)
                {
                    m_activity.RunOnUiThread(() =>
                    {
                        // Icons are stored under a name built from the entry's file name plus its
                        // Id, so the path here differs from the plain FileName used for images
                        // above.
                        System.String fileName = nornedex.General.Utilities.Misc.BuildFileName(attachment.FileName, System.String.Concat(StringDecoder.DecodeString(3782), attachment.Id.ToString()));
                        System.String filePath = nornedex.General.Utilities.Misc.CombinePath(ConfiguredApplication.Instance.DataDirectory, fileName);
                        System.String statusText = attachment.FileName;
                        if (!File.Exists(filePath))
                        {
                            statusText = System.String.Concat(StringDecoder.DecodeString(109557), statusText);
                        }
                        else
                        {
                            nornedex.General.Utilities.FileHelper.DeleteFile(filePath);
                        }
                        ConfiguredApplication.Instance.Store.ConfigStore.DeleteRecord(attachment.Id);
                        SetStatusText(container, statusText);
                        iconSignal.Set();
                    });
                    iconSignal.WaitOne();
                }
            }
            // The closing message and hiding the progress view run only after both loops have
            // finished. They go through the UI thread because view changes must happen there.
            m_activity.RunOnUiThread(() =>
            {
                ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(207796));
                if (container != null)
                {
                    container.Visibility = ViewStates.Gone;
                }
            });
        }
        void SetStatusText(LinearLayout container, System.String text)
        {
            if (container != null)
            {
                // If the first child is not a TextView, the update is skipped without any error.
                TextView label = container.GetChildAt(0) as TextView;
                if (label != null)
                {
                    ViewHelpers.SetViewText(label, text);
                }
            }
        }
        /// <summary>
        /// Turns IsEnabled off before the warnings are shown, so the flag is already false while
        /// the warnings are displayed.
        /// </summary>
        void EnableSaving(System.Object sender, System.EventArgs e)
        {
            ConfiguredApplication.Instance.IsEnabled = false;
            m_activity.ShowStartupWarnings(sender, e);
        }
        public delegate void ScreenEventHandler(object sender, System.EventArgs e);
    }
}
