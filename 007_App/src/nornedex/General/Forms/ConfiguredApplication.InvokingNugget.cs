using System;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Android.App;
using Android.Views;
using Mono.Data.Sqlite;
using nornedex.General.Utilities;
using App;
using Transfers;

namespace nornedex.General.Forms {
    public partial class ConfiguredApplication {
        #region Public Properties
        public TransferController AppState
        {
            get
            {
                // EnsureSession runs on every read, before authSession is returned.
                EnsureSession();
                return authSession;
            }
        }
        public LoginOptions LoginOptions
        {
            get { return secondaryServiceClient; }
        }

        public Mutex InstanceMutex
        {
            get
            {
                // Created on first use without ownership. Because this check is not locked, two
                // threads reaching it at once could each create a mutex.
                if (singleInstanceMutex == null)
                    singleInstanceMutex = new Mutex(false);
                return singleInstanceMutex;
            }
            set { singleInstanceMutex = value; }
        }
        public Mutex ConfigMutex
        {
            get
            {
                if (secondaryMutex == null)
                    secondaryMutex = new Mutex(false);
                return secondaryMutex;
            }
            set { secondaryMutex = value; }
        }
        public AutoResetEvent ResponseSignal
        {
            get { return initializedEvent; }
            set { initializedEvent = value; }
        }

        public string DataDirectory
        {
            get
            {
                // Falls back to loadingMessage only while no value has been set. Assigning null
                // brings the fallback back on the next read.
                if (updateUrl == null)
                    updateUrl = loadingMessage;
                return updateUrl;
            }
            set { updateUrl = value; }
        }
        public Result2 Callback
        {
            get { return syncController; }
            set { syncController = value; }
        }

        public InvokingNuggetDetails InvokingNugget
        {
            // Loaded lazily from the store on first access. If nothing is stored, or
            // deserialization gives null, an empty instance is used, so callers never see null.
            // Malformed XML throws from here.
            get
            {
                if (lastInvokingNugget == null)
                {
                    // Stored under rootDirectoryName, which is the same key SaveInvokingNugget
                    // writes.
                    string details = Store.GetValue(rootDirectoryName);
                    if (!String.IsNullOrEmpty(details))
                    {
                        XmlSerializer xs = new XmlSerializer(typeof(InvokingNuggetDetails));
                        lastInvokingNugget = (InvokingNuggetDetails)xs.Deserialize(new StringReader(details));
                    }
                    if (lastInvokingNugget == null)
                        lastInvokingNugget = new InvokingNuggetDetails();
                }
                return lastInvokingNugget;
            }
            set { lastInvokingNugget = value; }
        }
        public InvokingNuggetDetails PreviousInvokingNugget
        {
            get
            {
                if (pendingInvokingNugget == null)
                {
                    // Reads from sessionKeyName, which is the key SavePreviousInvokingNugget
                    // writes.
                    string details = Store.GetValue(sessionKeyName);
                    if (!String.IsNullOrEmpty(details))
                    {
                        XmlSerializer xs = new XmlSerializer(typeof(InvokingNuggetDetails));
                        pendingInvokingNugget = (InvokingNuggetDetails)xs.Deserialize(new StringReader(details));
                    }
                    if (pendingInvokingNugget == null)
                        pendingInvokingNugget = new InvokingNuggetDetails();
                }
                return pendingInvokingNugget;
            }
            set { pendingInvokingNugget = value; }
        }

        /// <summary>
        /// Save the invoking nugget details to persistent storage.
        /// </summary>
        private void SaveInvokingNugget() {
            // Nothing is written until the details have been created, either by a getter or by the
            // setter.
            if (lastInvokingNugget != null) {
                StoreNuggetXml(lastInvokingNugget, rootDirectoryName);
            }
        }
        /// <summary>
        /// Save the current invoking nugget details to persistent storage as the previous invoking nugget.
        /// </summary>
        private void SavePreviousInvokingNugget() {
            // Writes the current details, not PreviousInvokingNugget, to the previous key. Callers
            // must call this before changing the current details.
            if (lastInvokingNugget != null) {
                StoreNuggetXml(lastInvokingNugget, sessionKeyName);
            }
        }
        /// <summary>
        /// Save an indicated InvokingNuggetDetails instance to persistent storage at the indicated key.
        /// </summary>
        /// <param name="invokingNuggetDetails"></param>
        /// <param name="detailsKey"></param>
        private void StoreNuggetXml(InvokingNuggetDetails invokingNuggetDetails, string detailsKey) {
            StringWriter sw = new StringWriter();
            XmlSerializer xs = new XmlSerializer(typeof(InvokingNuggetDetails));
            xs.Serialize(sw, invokingNuggetDetails);
            Store.SetValue(detailsKey, sw.ToString());
        }

        /// <summary>
        /// Save the status text.
        /// </summary>
        /// <param name="statusText"></param>
        internal void SetStatusText(string statusText) {
            deviceKeyName = statusText;
        }
        /// <summary>
        /// Get the status text.
        /// </summary>
        /// <returns></returns>
        public string GetStatusText() {
            return deviceKeyName;
        }
        /// <summary>
        /// Save the secondary text.
        /// </summary>
        /// <param name="secondaryText"></param>
        internal void SetSecondaryText(string secondaryText) {
            messageTitle = secondaryText;
        }
        /// <summary>
        /// Get the secondary text.
        /// </summary>
        /// <returns></returns>
        internal string GetSecondaryText() {
            return messageTitle;
        }
        /// <summary>
        /// Save the list context values.
        /// </summary>
        /// <param name="tabNode"></param>
        /// <param name="fileLocation"></param>
        /// <param name="flag"></param>
        internal void SetListContext(TabNode tabNode, FileLocation fileLocation, bool flag) {
            appOptions = tabNode;
            networkMonitor = fileLocation;
            hasPendingUpdate = flag;
        }
        /// <summary>
        /// Get the saved tab node.
        /// </summary>
        /// <returns></returns>
        internal TabNode GetListContext() {
            return appOptions;
        }
        /// <summary>
        /// Get the saved file location.
        /// </summary>
        /// <returns></returns>
        internal FileLocation GetListSelection() {
            return networkMonitor;
        }
        /// <summary>
        /// Get the saved list flag.
        /// </summary>
        /// <returns></returns>
        internal bool GetListFlag() {
            return hasPendingUpdate;
        }
        /// <summary>
        /// Save the report context.
        /// </summary>
        /// <param name="messageKind"></param>
        internal void SetReportContext(MessageKind messageKind) {
            updateChecker = messageKind;
        }
        /// <summary>
        /// Get the saved report context.
        /// </summary>
        /// <returns></returns>
        internal MessageKind GetReportContext() {
            return updateChecker;
        }

        /// <summary>
        /// Save the short file name of the invoking page.
        /// </summary>
        /// <param name="shortFileName"></param>
        internal void SetInvokingShortFileName(string shortFileName) {
            // Unlike the other setters here, this only updates memory. It reaches storage only on
            // the next Save call.
            InvokingNugget.InvokingShortFileName = shortFileName;
        }
        /// <summary>
        /// Fetch the short file name of the invoking page.
        /// </summary>
        /// <returns></returns>
        internal string GetInvokingShortFileName() {
            return InvokingNugget.InvokingShortFileName;
        }
        /// <summary>
        /// Save the tapped owner drawn list item of the invoking page.
        /// </summary>
        /// <param name="ownerDrawnListItem"></param>
        internal void SetInvokingOwnerDrawnListItem(ItemGroup ownerDrawnListItem) {
            InvokingNugget.InvokingOwnerDrawnListItem = ownerDrawnListItem;
        }
        /// <summary>
        /// Save information on the invoking nugget just before we invoke a new page.  This information can then be used to support a "back invoke" should that be requested.
        /// </summary>
        /// <param name="invokedResultGuid"></param>
        /// <param name="invokingNuggetUniqueName"></param>
        /// <param name="invokingNuggetInstanceNum"></param>
        /// <param name="invokingPageRepeatListItemId"></param>
        internal void SetInvokingResult(Guid invokedResultGuid, String invokingNuggetUniqueName, int invokingNuggetInstanceNum, int invokingPageRepeatListItemId) {
            // The properties are only changed in memory, and SaveInvokingNugget persists all of
            // them in a single write at the end. The shorter overload leaves the template and
            // asset values from any earlier invoke in place.
            InvokingNugget.InvokingResultGuid = invokedResultGuid;
            InvokingNugget.InvokingNuggetUniqueName = invokingNuggetUniqueName;
            InvokingNugget.InvokingNuggetInstanceNum = invokingNuggetInstanceNum;
            InvokingNugget.InvokingPageRepeatListItemId = invokingPageRepeatListItemId;
            SaveInvokingNugget();
        }
        /// <summary>
        /// Save information on the invoking nugget just before we invoke a new page and page asset.  This information can then be used to support a "back invoke" should that be requested.
        /// </summary>
        /// <param name="invokedResultGuid"></param>
        /// <param name="invokingNuggetUniqueName"></param>
        /// <param name="invokingNuggetInstanceNum"></param>
        /// <param name="invokingPageRepeatListItemId"></param>
        /// <param name="invokingTemplateId"></param>
        /// <param name="invokingAssetId"></param>
        /// <param name="invokingAssetGuid"></param>
        internal void SetInvokingResult(Guid invokedResultGuid, String invokingNuggetUniqueName, int invokingNuggetInstanceNum, int invokingPageRepeatListItemId, int invokingTemplateId, int invokingAssetId, Guid invokingAssetGuid) {
            InvokingNugget.InvokingResultGuid = invokedResultGuid;
            InvokingNugget.InvokingNuggetUniqueName = invokingNuggetUniqueName;
            InvokingNugget.InvokingNuggetInstanceNum = invokingNuggetInstanceNum;
            InvokingNugget.InvokingPageRepeatListItemId = invokingPageRepeatListItemId;
            InvokingNugget.InvokingTemplateId = invokingTemplateId;
            InvokingNugget.InvokingAssetId = invokingAssetId;
            InvokingNugget.InvokingAssetGuid = invokingAssetGuid;
            SaveInvokingNugget();
        }
        /// <summary>
        /// Fetch the invoked result guid.
        /// </summary>
        /// <returns></returns>
        internal Guid GetInvokingResultGuid() {
            return InvokingNugget.InvokingResultGuid;
        }
        /// <summary>
        /// Fetch the invoking nugget's unique name.
        /// </summary>
        /// <returns></returns>
        internal string GetInvokingNuggetUniqueName() {
            return InvokingNugget.InvokingNuggetUniqueName;
        }
        /// <summary>
        /// Fetch the invoking nugget's instance number.
        /// </summary>
        /// <returns></returns>
        internal int GetInvokingNuggetInstanceNum() {
            return InvokingNugget.InvokingNuggetInstanceNum;
        }
        /// <summary>
        /// Fetch the invoking nugget's pageRepeatListItemId.
        /// </summary>
        /// <returns></returns>
        internal int GetInvokingPageRepeatListItemId() {
            return InvokingNugget.InvokingPageRepeatListItemId;
        }

        /// <summary>
        /// Save information on the field that initiated an invoke.  This information can then be used in a "back invoke" should that be requested.
        /// </summary>
        /// <param name="sourceField"></param>
        internal void SetInvokingNuggetSource(UploadFieldBase sourceField) {
            SetInvokingNuggetSource(sourceField, null, null);
        }
        /// <summary>
        /// Save information on the item in a comboBoxEx that initiated an invoke.  This information can then be used in a "back invoke" should that be requested.
        /// </summary>
        /// <param name="sourceField"></param>
        /// <param name="sourceComboBoxEx"></param>
        internal void SetInvokingNuggetSource(UploadFieldBase sourceField, ComboBoxEx sourceComboBoxEx) {
            SetInvokingNuggetSource(sourceField, sourceComboBoxEx, null);
        }
        /// <summary>
        /// Save information on the button that initiated an invoke.  This information can then be used in a "back invoke" should that be requested.
        /// </summary>
        /// <param name="sourceField"></param>
        /// <param name="sourceButton"></param>
        internal void SetInvokingNuggetSource(UploadFieldBase sourceField, ActionButton sourceButton) {
            SetInvokingNuggetSource(sourceField, null, sourceButton);
        }
        /// <summary>
        /// Save information on the item in the indicated combobox and/or indicated button that initiated an invoke.  This information can then be used in a "back invoke" should that be requested.
        /// </summary>
        /// <param name="sourceField"></param>
        /// <param name="sourceComboBoxEx"></param>
        /// <param name="sourceButton"></param>
        internal void SetInvokingNuggetSource(UploadFieldBase sourceField, ComboBoxEx sourceComboBoxEx, ActionButton sourceButton) {
            // Before overwriting, the stored details are copied to the previous-nugget key, but
            // only when the new source is a different field, instance or list row. Re-invoking
            // from the same field keeps the earlier "previous" entry instead of replacing it with
            // itself.
            if (InvokingNugget != null) {
                if (InvokingNugget.InvokingNuggetUniqueName != sourceField.Name
                        || InvokingNugget.InvokingNuggetInstanceNum != sourceField.CountPreviousSiblings()
                        || InvokingNugget.InvokingPageRepeatListItemId != sourceField.Root.Level) {
                    SavePreviousInvokingNugget();
                }
            }
            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(3785) + sourceField.Name);
            InvokingNugget.InvokingNuggetUniqueName = sourceField.Name;
            InvokingNugget.InvokingNuggetInstanceNum = sourceField.CountPreviousSiblings();
            InvokingNugget.InvokingPageRepeatListItemId = sourceField.Root.Level;
            // Combo values are set only when a combo is passed, so an invoke from a button keeps
            // the combo values from earlier.
            if (sourceComboBoxEx != null) {
                InvokingNugget.InvokingComboSelectedId = sourceComboBoxEx.SelectedId();
                InvokingNugget.InvokingComboSelectedGuid = sourceComboBoxEx.SelectedGuid();
                InvokingNugget.SetInvokingComboGenericTag(sourceComboBoxEx.GenericTag);
            }
            // The row and column are recorded only for OptionGroupControl sources. Otherwise,
            // InvokingTableRow and InvokingTableColumn keep whatever values they had before.
            OptionGroupControl sourceGroupControl = sourceField as OptionGroupControl;
            //The source combo or button may also be found nested inside a view of a row.
            if (sourceGroupControl != null) {
                bool isFound = false;
                for (int i = 0; i < sourceGroupControl.Rows.Count; i++) {
                    View[] rowViews = sourceGroupControl.Rows[i].Cells;
                    for (int j = 0; j < rowViews.Length; j++) {
                        View innerView = rowViews[j];
                        // Matches either the view itself or a view nested inside it. The first
                        // match in row order, then column order, wins, and both loops stop there.
                        if ((sourceComboBoxEx != null && (innerView == sourceComboBoxEx || ViewHelpers.ContainsView(innerView, sourceComboBoxEx)))
                                || (sourceButton != null && (innerView == sourceButton || ViewHelpers.ContainsView(innerView, sourceButton)))) {
                            InvokingNugget.InvokingTableRow = i;
                            InvokingNugget.InvokingTableColumn = j;
                            isFound = true;
                            break;
                        }
                    }
                    if (isFound)
                        break;
                }
            }
            SaveInvokingNugget();
        }
        #endregion

        public void SendDirectoryEmails(String server, String userName, String password) {
            // One key is shared by every file in this run, so all of its uploads carry the same
            // prefix.
            String managerUniqueKey = Guid.NewGuid().ToString();
            String[] fileNames = Directory.GetFiles(Misc.GetAppDataDirectoryChecked(Instance.DataDirectory, true) + System.IO.Path.DirectorySeparatorChar.ToString());
            Array.Sort(fileNames);
            string fileName = "";
            try {
                // Walks the sorted names from the end, so at most the last 100 names in sort order
                // are sent. A directory with more files silently leaves out the first ones.
                for (int i = 0; i < fileNames.Length && i < 100; i++) {
                    fileName = fileNames[fileNames.Length - 1 - i];
                    string temp = SendFileEmail(server, userName, password, fileName, false, managerUniqueKey, "", "", 0, "");
                    if (!String.IsNullOrEmpty(temp))
                        throw new Exception(temp);
                }
                ShowMessage(Instance.GetResourceString(2131427455));
            }
            catch (Exception ex) {
                ShowMessage(StringDecoder.DecodeString(3824) + fileNames.Length.ToString() + StringDecoder.DecodeString(3881) + ex.ToString() + StringDecoder.DecodeString(3888) + fileName);
            }
        }

        public void SendDatabaseEmails(String server, String userName, String password) {
            String managerUniqueKey = Guid.NewGuid().ToString();
            string path = String.Format(StringDecoder.DecodeString(3893), Environment.GetFolderPath(Environment.SpecialFolder.Personal), StringDecoder.DecodeString(3908));
            // The database file is sent first with an explicit name and no extension stripping, so
            // it takes the "name" branch of SendFileEmail rather than the file-name branch.
            String temp = SendFileEmail(server, userName, password, path, false, managerUniqueKey, StringDecoder.DecodeString(3927), "", 0, "");
            using (SqliteCommand findUploadableFilesCommand = Instance.Store.ConfigStore.CreateSelectAllCommand()) {
                using (SqliteDataReader findUploadableFilesCommandReader = findUploadableFilesCommand.ExecuteReader()) {
                    // Each pending row is resolved against the data directory and uploaded under
                    // the same managerUniqueKey, so the server can group this batch with the
                    // database file above. Per-file results are ignored, and any failure before
                    // the loop throws to the caller.
                    while (findUploadableFilesCommandReader.Read()) {
                        String filename = Misc.BuildFilePath(Misc.GetStoragePath(theApp.DataDirectory), findUploadableFilesCommandReader[StringDecoder.DecodeString(3934)].ToString());
                        String result = SendFileEmail(server, userName, password, filename, true, managerUniqueKey, "", "", 0, "");
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty string on success and when the source file does not exist, so callers
        /// cannot tell a skipped file from a sent one. Other failures are returned as text rather
        /// than thrown.
        /// </summary>
        public String SendFileEmail(String server, String userName, String password, String sourceFile, bool stripExtension, String managerUniqueKey, String name, String description, int fileSize, String checksum) {
            if (!File.Exists(sourceFile)) {
                return "";
            }
            try {
                Console.WriteLine(StringDecoder.DecodeString(3939) + sourceFile);
                byte[] sourceBytes = FileHelper.ReadAllBytes(sourceFile);
                String tableName = managerUniqueKey;
                // With stripExtension the remote name drops the extension and name is replaced by
                // a fixed value. Without it, a caller-supplied name is used as given. Only when
                // name is empty is the full file name appended, with the "checksum" suffix removed
                // from it.
                if (stripExtension) {
                    tableName += StringDecoder.DecodeString(3950) + Path.GetFileNameWithoutExtension(sourceFile).Replace(StringDecoder.DecodeString(3961), StringDecoder.DecodeString(3964)).Replace(StringDecoder.DecodeString(3967), StringDecoder.DecodeString(3964));
                    name = StringDecoder.DecodeString(3970);
                }
                else if (String.IsNullOrEmpty(name)) {
                    tableName += StringDecoder.DecodeString(3782) + Path.GetFileName(sourceFile).Replace(StringDecoder.DecodeString(3961), StringDecoder.DecodeString(3964)).Replace(StringDecoder.DecodeString(3967), StringDecoder.DecodeString(3964)).Replace(StringDecoder.DecodeString(3782) + checksum, "");
                    name = "";
                }
                // Builds the project segment of the remote path from the first configured address.
                // This throws if Addresses is empty, and the catch turns that into the returned
                // error text.
                String projectName = theApp.Addresses[0].ToString().Replace(StringDecoder.DecodeString(3979), "").Replace(StringDecoder.DecodeString(4018), "").Replace(StringDecoder.DecodeString(4033), "").Replace(StringDecoder.DecodeString(3961), StringDecoder.DecodeString(3964)).Replace(StringDecoder.DecodeString(3967), StringDecoder.DecodeString(3964)).Replace(StringDecoder.DecodeString(4050), "");
                String payloadSource = Instance.Store.GetPayloadSource();
                if (String.IsNullOrEmpty(payloadSource))
                    payloadSource = "";
                // Appends the separator only when it is missing, so the formatted remote path
                // never gets a doubled separator at the join.
                if (!server.EndsWith(StringDecoder.DecodeString(3961))) {
                    server += StringDecoder.DecodeString(3961);
                }
                // The remote path carries metadata as well as the name: the byte length actually
                // read, plus the caller's description, fileSize and checksum. fileSize is passed
                // through as given and is not derived from the file.
                String remotePath = String.Format(StringDecoder.DecodeString(4116), server, projectName, payloadSource, sourceBytes.Length, description, fileSize, checksum, tableName + name);
                FtpLogin login = new FtpLogin(server, userName, password);
                FtpUploader uploader = new FtpUploader();
                uploader.Upload(login, remotePath, sourceFile);
                return "";
            }
            catch (Exception ex) {
                return String.Format(StringDecoder.DecodeString(4163), sourceFile, ex.ToString());
            }
        }

        public void StartWithLogin(string configFile, string databaseName, string databasePassword, string appName, Activity startActivity) {
            StartWithLogin(configFile, databaseName, databasePassword, appName, null, -1, -1, startActivity);
        }

        public static void CollectGarbage() {
            // Collects only generation 0.
            System.GC.Collect(0);
        }

        internal void SetLogText(string logText) {
            StatusKey = logText;
        }
        internal string GetLogText() {
            return StatusKey;
        }
        internal void SetLoggingEnabled(bool enabled) {
            isRefreshing = enabled;
        }
        internal bool GetLoggingEnabled() {
            return isRefreshing;
        }
        internal void SetDebugMode(bool debugMode) {
            isLoaded = debugMode;
        }
        internal bool GetDebugMode() {
            return isLoaded;
        }

        /// <summary>
        /// Save the custom mapping of the invoking nugget.
        /// </summary>
        /// <param name="customMapping"></param>
        internal void SetInvokingCustomMapping(XmlElement customMapping) {
            // Like SetInvokingResult, this persists straight away, so the mapping survives a
            // restart.
            InvokingNugget.InvokingCustomMapping = customMapping;
            SaveInvokingNugget();
        }
        /// <summary>
        /// Fetch the custom mapping of the invoking nugget.
        /// </summary>
        /// <returns></returns>
        internal XmlElement GetInvokingCustomMapping() {
            return InvokingNugget.InvokingCustomMapping;
        }
    }
}
