/*
 * Holds application-wide state and startup logic: a lazily created PageRepository store, Android
 * resources, an audit multiplicity handler restored from XML in that store, and a record of which
 * nugget, table cell or combo value triggered the current action. StartWithLogin sets the data
 * directory before building the store, because InitializeLogging passes DataDirectory to the
 * PageRepository constructor. On a version change it then deletes two files, records the new
 * version and launches the home activity. Event accessors use lock-free compare-and-swap, and the
 * GUID and save methods delegate to Store, which builds the repository on first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Android.Views;
using App;
using nornedex.General.Utilities;
using Intent = Android.Content.Intent;
using Storage;

namespace nornedex.General.Forms
{
	public partial class ConfiguredApplication
	{
		//Variables ===============================================================

		public Collection<int> SelectedIds
		{
			// Returns the stored collection object itself, so callers that add or remove ids
			// change the state held here.
			get { return pendingIds; }
			set { pendingIds = value; }
		}

		public global::Android.Content.Res.Resources AppResources
		{
			get 
            {
                // Fills the cache from Context only while it is null; if Context is also null this
                // returns null and tries again on the next call.
                if ((resources == null) && (Context != null))
                    resources = Context.Resources;
                return resources; 
            }
			set { resources = value; }
		}

        public AuditWorkMultiplicityHandler MultiplicityHandler
        {
            get
            {
                // Built once and then cached: the XML kept in Store under auditPath is
                // deserialized, and a null or empty value gives a fresh handler. A deserialization
                // exception is not caught here.
                if (auditHandler == null)
                {
                    string multiplicityXML = Store.GetValue(auditPath);
                    if (!string.IsNullOrEmpty(multiplicityXML))
                    {
                        var handlerSerializer = new XmlSerializer(typeof(AuditWorkMultiplicityHandler));
                        auditHandler = (AuditWorkMultiplicityHandler)handlerSerializer.Deserialize(new StringReader(multiplicityXML));
                    }

                    if (auditHandler == null)
                        auditHandler = new AuditWorkMultiplicityHandler();
                }
                return auditHandler;
            }
        }

		public bool IsEnabled
		{
			get { return isBackgrounded; }
			set { isBackgrounded = value; }
		}

		public string GetResourceString(int resourceId)
		{
			if (AppResources != null)
				return AppResources.GetString(resourceId);
			// Gives an empty string, not null, when no resources are available yet.
			return "";
		}

		//Methods =================================================================
		internal void ResetInvokingState()
		{
			//Clear out the info about which entry was invoked
			this.InvokingNugget.InvokingNuggetUniqueName = null;
			// -1 marks no list item, row or column, so GetInvokingTableCell's non-negative checks
			// fail after a reset.
			this.InvokingNugget.InvokingNuggetInstanceNum = 0;
			this.InvokingNugget.InvokingPageRepeatListItemId = -1;
			this.InvokingNugget.InvokingTableRow = -1;
			this.InvokingNugget.InvokingTableColumn = -1;
			this.InvokingNugget.SetInvokingComboGenericTag(null);
			this.InvokingNugget.InvokingCustomMapping = null;

			// Persists the cleared state before the previous/pending swap below.
			SaveInvokingNugget();
			if (PreviousInvokingNugget != null)
			{
				lastInvokingNugget = PreviousInvokingNugget;
				pendingInvokingNugget = null;
				StoreNuggetXml(lastInvokingNugget, rootDirectoryName);
				// pendingInvokingNugget was just set to null, so null is what gets stored under
				// sessionKeyName.
				StoreNuggetXml(pendingInvokingNugget, sessionKeyName);
			}
		}

		/// <summary>
		/// Returns a nugget (or null) based upon the properties that have last been set for the pressed nugg or list item
		/// </summary>
		/// <param name="activity"></param>
		internal UploadFieldBase FindInvokingNugget(LocationActivity activity)
		{
			// An empty name means nothing has been invoked since the last reset. Otherwise the
			// field is found by name, instance number and repeat list item id; a found field that
			// is not an UploadFieldBase makes the cast throw.
			if (!string.IsNullOrEmpty(this.InvokingNugget.InvokingNuggetUniqueName))
			{
                ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(4232) + this.InvokingNugget.InvokingNuggetUniqueName);
				return (UploadFieldBase)activity.FindField(InvokingNugget.InvokingNuggetUniqueName, InvokingNugget.InvokingNuggetInstanceNum, this.InvokingNugget.InvokingPageRepeatListItemId);
			}

			ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(4329));
			return null;
		}

		/// <summary>
		/// Returns the table cell that the invoking entry came from.
		/// </summary>
		internal View GetInvokingTableCell(OptionGroupControl table)
		{
			// Each index is checked against its range before use. For example, row 2 in a table
			// with 2 rows fails 2 < 2 and returns null.
			if (table != null)
			{
				if (this.InvokingNugget.InvokingTableRow >= 0)
				{
					if (this.InvokingNugget.InvokingTableRow < table.Rows.Count)
					{
						if (this.InvokingNugget.InvokingTableColumn >= 0)
						{
							if (this.InvokingNugget.InvokingTableColumn < table.Rows[this.InvokingNugget.InvokingTableRow].Cells.Length)
							{
								return table.Rows[this.InvokingNugget.InvokingTableRow].Cells[this.InvokingNugget.InvokingTableColumn];
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the array index of the selected combo drop-down
		/// </summary>
		internal int GetInvokingComboSelectedId()
		{
			return this.InvokingNugget.InvokingComboSelectedId;
		}

		internal Guid GetInvokingComboSelectedGuid()
		{
			return this.InvokingNugget.InvokingComboSelectedGuid;
		}

		internal System.Object GetInvokingComboGenericTag()
		{
			// A non-empty Guid tag wins over the int tag; an empty Guid together with an int of -1
			// means no tag, giving null.
			if (this.InvokingNugget.InvokingComboGenericTagGuid != System.Guid.Empty)
				return this.InvokingNugget.InvokingComboGenericTagGuid;
			else if (this.InvokingNugget.InvokingComboGenericTagInt != -1)
				return this.InvokingNugget.InvokingComboGenericTagInt;
			else return null;
		}

		public void StartWithLogin(string configFile, string databaseName, string databasePassword, string appName, LoginOptions notificationIcon, int tabsId, int contentId, global::Android.App.Activity startActivity)
		{
			try
			{
                ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(4434));

                // The notificationIcon argument is stored in secondaryServiceClient;
                // GetNotificationIcon reads serviceClient instead.
                secondaryServiceClient = notificationIcon;
                Instance.DataDirectory = appName;
                AppResources = startActivity.Resources;
                // Called with reconfigure false, so no session is closed or reopened here; this
                // creates the store that the version lookup below reads.
                Instance.InitializeLogging(FileStem, emptyValue, false);

                string appVersion = Instance.AppVersion;
                string storedVersion = Instance.Store.GetValue(titleKey);
                                
                ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), string.Format(StringDecoder.DecodeString(4463), appVersion, storedVersion));

                // A missing stored version or any difference from the running version triggers
                // cleanup. If stored is A and the app is B, both files are deleted and B is saved,
                // so later starts with B skip this block.
                if (string.IsNullOrEmpty(storedVersion) || appVersion != storedVersion)
                {
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), string.Format(StringDecoder.DecodeString(4550), GetApkPath()));                        
                    FileHelper.DeleteFile(GetApkPath());
                    FileHelper.DeleteFile(GetBackupPath());
                    // Saved only after both deletes; if either delete throws, the catch below runs
                    // first and the check repeats on the next start.
                    Instance.Store.SetValue(titleKey, appVersion);
                }

                Instance.LogAccess();

				//Switch to the configured activity
				Intent intent = ViewHelpers.CreateHomeIntent(startActivity, configFile);
                // Request code 1 identifies this launch when the result comes back.
                startActivity.StartActivityForResult(intent, 1);
			}
			catch (System.AppDomainUnloadedException e)
			{
				// Both handlers show the same message and swallow the exception, so StartWithLogin
				// never throws to its caller.
				DialogHandle confirmError = ShowMessage(string.Format(StringDecoder.DecodeString(4601), e.ToString()));
			}
			catch (System.Exception al)
			{
				DialogHandle confirmError = ShowMessage(string.Format(StringDecoder.DecodeString(4601), al.ToString()));
			}
		}

        private void ReleaseHandles()
        {
            // Releases in order: session, then instance mutex, then popup manager; each field is
            // checked so repeated calls skip what is already gone.
            if (this.authSession != null)
                this.CloseSession();

            if (this.InstanceMutex != null)
            {
                // WaitOne blocks until the mutex can be acquired before the reference is dropped.
                this.InstanceMutex.WaitOne();
                this.InstanceMutex = null;
            }

            if (this.popupManager != null)
            {
                this.popupManager.Dispose();
                this.popupManager = null;
            }
        }

		public event EventHandler<ServiceConnectedEventArgs> StateChanged
		{
			add
			{
				EventHandler<ServiceConnectedEventArgs> current;
				EventHandler<ServiceConnectedEventArgs> combined;
				// Compare-and-swap loop: the combined delegate is installed only if
				// connectedHandler still equals the snapshot; a concurrent change forces a retry
				// with the new value.
				do
				{
					current = connectedHandler;
					combined = (EventHandler<ServiceConnectedEventArgs>)Delegate.Combine(current, value);
				}
				while (Interlocked.CompareExchange(ref connectedHandler, combined, current) != current);
			}
			remove
			{
				EventHandler<ServiceConnectedEventArgs> current;
				EventHandler<ServiceConnectedEventArgs> reduced;
				do
				{
					current = connectedHandler;
					// Removing a handler that is not subscribed leaves the list unchanged, so the
					// loop still ends after one successful swap.
					reduced = (EventHandler<ServiceConnectedEventArgs>)Delegate.Remove(current, value);
				}
				while (Interlocked.CompareExchange(ref connectedHandler, reduced, current) != current);
			}
		}

		public ReminderService CurrentSession
		{
			get
			{
				// Throws until the service connection has a binder, so callers must wait for
				// binding before using this.
				if (this.serviceConnection.Binder == null)
				{
					throw new System.Exception(StringDecoder.DecodeString(4745));
				}
				return this.serviceConnection.Binder.BoundService;
			}
		}

		private void HandleRaiseThrowable(object sender, global::Android.Runtime.RaiseThrowableEventArgs e)
		{
			// Appends the unhandled exception's text to the log under the current data directory.
			Misc.WriteLog(Instance.DataDirectory, e.Exception.ToString());
		}

		private void InitializeLogging(string dbName, string dbPassword, bool reconfigure)
		{
            try
            {
                // When reconfiguring, the open session is closed before the store is replaced and
                // a new one is ensured after it is created.
                if (reconfigure)
                {
                    if (this.authSession != null)
                        this.CloseSession();
                }

                dataStore = new PageRepository(dbName, dbPassword, DataDirectory, Misc.GetStoragePath(DataDirectory), Misc.GetImagesDirectory());
                if (reconfigure)
                {
                    EnsureSession();
                }
            }
            catch (System.Exception ex)
            {
                // Failures only show a message; dataStore keeps its earlier value, which may still
                // be null.
                ShowMessage(ex.Message);
            }
		}

		public LocationActivity Context
		{
			get { return activeForm; }
			set { activeForm = value; }
		}

		public LoginOptions GetNotificationIcon()
		{
			return serviceClient;
		}

		public string ProfileName
		{
			get
			{
				if (string.IsNullOrEmpty(sessionToken))
				{
					// Worked out once from AppSettingValue and cached; later changes to that
					// setting do not affect it.
					if (!string.IsNullOrEmpty(AppSettingValue) && AppSettingValue == StringDecoder.DecodeString(4788))
						sessionToken = StringDecoder.DecodeString(4793);
					else
						sessionToken = StringDecoder.DecodeString(4820);
				}
				return sessionToken;
			}
		}

		public EntryList StartArguments
		{
			get
			{
				// Built on first access, with ProfileName as the first entry followed by three
				// fixed decoded strings.
				if (contentLoader == null)
					contentLoader = new EntryList(new string[] { ProfileName, StringDecoder.DecodeString(4827), StringDecoder.DecodeString(4830), StringDecoder.DecodeString(4833) });

				return contentLoader;
			}
		}

		public Dictionary<int, bool> ItemStates
		{
			get
			{
				// Assigning null through the setter makes the next get create a new empty map.
				if (this.visibilityMap == null)
					this.visibilityMap = new Dictionary<int, bool>();

				return this.visibilityMap;
			}

			set { this.visibilityMap = value; }
		}

		public PageRepository Store
		{
			get
			{
				if (this.dataStore == null)
				{
					// Built on first access; if InitializeLogging fails, this returns null.
					this.LogInfo(StringDecoder.DecodeString(4836));
					InitializeLogging(FileStem, emptyValue, false);
				}

				return this.dataStore;
			}
		}

		public void SetNuggetState(System.Guid nuggetGuid, DisplayMode2 state)
		{
			Store.ResolveRecord(nuggetGuid, state);
		}

		/// <summary>
		/// Get a new GUID for the specified nugget and return it...
		/// </summary>
		public Guid GetNewGuid(LocationActivity activity, int pageId, int nuggetId, int newTypeSpecified, DateTime dateTime, Guid referencedGuid, Guid parentGuid)
		{
			// -1 is passed as the submission number when none is given.
			return GetNewGuid(activity, pageId, nuggetId, newTypeSpecified, dateTime, referencedGuid, parentGuid, -1);
		}

		/// <summary>
		/// Get a new GUID for the specified nugget and return it...
		/// </summary>
		public Guid GetNewGuid(LocationActivity activity, int pageId, int nuggetId, int newTypeSpecified, DateTime dateTime, Guid referencedGuid, Guid parentGuid, int passedSubmissionNum)
		{
			// Get a new GUID
			Guid newGuid = this.Store.CreatePageVersion(pageId, nuggetId, newTypeSpecified, dateTime, referencedGuid, parentGuid, passedSubmissionNum);

			// Each newly created version is marked Focused in the store before its GUID is
			// returned.
			SetNuggetState(newGuid, DisplayMode2.Focused);

			// Return it :)
			return newGuid;
		}

		public Guid GetNewGuid(int pageId, List<Guid> existingGuids)
		{
			// A page is created only if no existing GUID maps to this page record's Index. A match
			// returns Guid.Empty, and a null list always creates a page.
			CacheItem pageItem = Store.ConfigStore.GetPageRecord(pageId);
			bool createPage = true;
			Guid newGuid = Guid.Empty;
			if (existingGuids != null)
			{
				foreach (Guid existingGuid in existingGuids)
				{
					if (Store.GetIdByGuid(existingGuid) == pageItem.Index)
					{
						createPage = false;
						break;
					}
				}
			}

			if (createPage)
				newGuid = Store.CreatePage(pageId);

			// The page's setting is removed whether or not a page was created.
			Store.RemoveSetting(pageId);
			return newGuid;
		}

		public Guid GetNewGuid(int pageId, int siteId)
		{
			return Store.CreatePageInSite(pageId, siteId);
		}

		public Guid NewFormView(int tableDetailId, string viewTitle)
		{
			// Forwards with no extra filters or sender form info.
			return NewFormView(tableDetailId, viewTitle, null, null);
		}

		public void NotifyNewGuidSysVarTopic(int sysvarIndex, Guid newTopicGuid, string viewTitle)
		{
			// Forwards with null filters and info, so the full overload stores nothing.
			this.NotifyNewGuidSysVarTopic(sysvarIndex, newTopicGuid, viewTitle, null, null);
		}

		public Guid NewFormView(int tableDetailId, string viewTitle, Hashtable extraFilters, Dictionary<string, string> additionalSenderSFormInfo)
		{
			return Store.SaveEntry(tableDetailId, viewTitle, extraFilters, additionalSenderSFormInfo, NuggetFlags.None);
		}

		public void NotifyNewGuidSysVarTopic(int sysvarIndex, Guid newTopicGuid, string viewTitle, Hashtable extraFilters, Dictionary<string, string> additionalSenderSFormInfo)
		{
			// Each filter pair is saved as strings against the sysvar index and topic GUID; a null
			// value throws on ToString.
			if (extraFilters != null)
			{
				// Need to save extra extra filters we are sending like topic guid or type
				IDictionaryEnumerator extraFiltersEnumerator = extraFilters.GetEnumerator();
				while (extraFiltersEnumerator.MoveNext())
				{
					DictionaryEntry oneExtraFilter = (DictionaryEntry)extraFiltersEnumerator.Current;
					this.Store.SaveItemXml(sysvarIndex, newTopicGuid, oneExtraFilter.Key.ToString(), oneExtraFilter.Value.ToString());
				}
			}
		}

		public Guid CreateNuggetFromSource(string uniqueName, int pageId, string nuggetXml, ContextInfo contextInfo, Hashtable extraFilters)
		{
			return Store.SaveItem(uniqueName, pageId, nuggetXml, contextInfo, extraFilters);
		}

		public Guid SaveNuggetVersion(int pageId, string uniqueName, string nuggetXml, ContextInfo contextInfo, Hashtable extraFilters)
		{
			// Identifies the target by page id, with Guid.Empty marking that no nugget GUID is
			// given.
			return Store.SaveVersion(pageId, Guid.Empty, uniqueName, nuggetXml, contextInfo, extraFilters);
		}

		public Guid SaveNuggetVersion(Guid nuggetGuid, string uniqueName, string nuggetXml, ContextInfo contextInfo, Hashtable extraFilters)
		{
			// Identifies the target by nugget GUID, with -1 marking that no page id is given.
			return Store.SaveVersion(-1, nuggetGuid, uniqueName, nuggetXml, contextInfo, extraFilters);
		}
	}
}
