/*
 * Gathers the application object's helpers for saving and creating documents, showing message
 * dialogs, running a child activity as the active form, loading density-scaled images, and
 * managing the signed-in user and values read from the configuration document. Message calls
 * funnel through BuildDialog, which either hands settings to the current activity's managed dialog
 * or builds an AlertDialog. RunOperation swaps the shared activeForm field for the length of one
 * activity run and restores it afterwards. The current user is cached in a field, restored lazily
 * from the store, and kept in step with the authentication session whenever it is replaced.
 */
using System;
using System.IO;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using nornedex.General.Utilities;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.ObjectModel;
using Android.Graphics;
using System.Runtime.CompilerServices;
using Android.Content.PM;
using Android.Locations;
using Android.Provider;
using Storage;
using App;
using App.Configuration;

namespace nornedex.General.Forms
{
	public partial class ConfiguredApplication
	{
		public void SaveDocument(Guid documentGuid, LocationActivity activity, bool isSubDoc)
		{
			// An unknown guid makes the save a silent no-op, and so does a sub-document handler
			// that is not ready.
			if (theApp.Store.GetIdByGuid(documentGuid) == -1)
			{
				return;
			}
			if (theApp.MultiplicityHandler.SubDocMultiplicityHandler.IsReady)
			{
				ViewHelpers.LogInfo(StringDecoder.DecodeString(4893));
				theApp.MultiplicityHandler.SubDocMultiplicityHandler.Start(documentGuid, isSubDoc, false, activity);
			}
		}

		public void SaveDocument(Guid documentGuid, LocationActivity activity)
		{
			// Saves as a top-level document.
			SaveDocument(documentGuid, activity, false);
		}

		public bool CanClose()
		{
			// Always reports that the application cannot close.
			return false;
		}

		public LocationActivity PendingForm
		{
			set
			{
				pendingForm = value;
			}
		}

		public static DialogHandle ShowMessage(string exceptionMessage)
		{
			return ConfiguredApplication.ShowMessage(exceptionMessage, (EventHandler<DialogClickEventArgs>)null);
		}

		public static DialogHandle ShowMessage(string exceptionMessage, EventHandler<DialogClickEventArgs> dialogClick)
		{
			// Uses the configured localized title as the caption.
			return ConfiguredApplication.ShowMessage(exceptionMessage, ConfiguredApplication.Instance.LocalizedTitle, dialogClick);
		}

		public static DialogHandle ShowMessage(string exceptionMessage, string messageboxTitle)
		{
			return ConfiguredApplication.ShowMessage(exceptionMessage, messageboxTitle, null);
		}

		public static DialogHandle ShowMessage(string exceptionMessage, string messageboxTitle, EventHandler<DialogClickEventArgs> dialogClick)
		{
			return ConfiguredApplication.BuildDialog(exceptionMessage, messageboxTitle, ConfiguredApplication.Instance.GetResourceString(2131427464), dialogClick);
		}

		public static DialogHandle ShowMessage(string exceptionMessage, string messageboxTitle, DialogTheme theme, DialogKind kind, DialogOptions options, EventHandler<DialogClickEventArgs> dialogClick, EventHandler<DialogClickEventArgs> neutralButtonClicked)
		{
			// Theme, kind and options are not forwarded; the positive and neutral buttons get
			// their text from string resources.
			return ConfiguredApplication.BuildDialog(exceptionMessage, messageboxTitle, ConfiguredApplication.Instance.GetResourceString(2131427551), dialogClick, ConfiguredApplication.Instance.GetResourceString(2131427461), neutralButtonClicked);
		}

		public static DialogHandle ShowMessage(string exceptionMessage, string messageboxTitle, DialogTheme theme, DialogKind kind, DialogOptions options, EventHandler<DialogClickEventArgs> dialogClick)
		{
			return ConfiguredApplication.BuildDialog(exceptionMessage, messageboxTitle, ConfiguredApplication.Instance.GetResourceString(2131427551), dialogClick, ConfiguredApplication.Instance.GetResourceString(2131427461), null);
		}

		public static DialogHandle BuildDialog(string exceptionMessage, string messageboxTitle, string okButtonText, EventHandler<DialogClickEventArgs> dialogClick)
		{
			return ConfiguredApplication.BuildDialog(exceptionMessage, messageboxTitle, okButtonText, dialogClick, null, null);
		}

		/// <summary>
		/// Always returns Shown, whichever path is taken.
		/// </summary>
		public static DialogHandle BuildDialog(string exceptionMessage, string messageboxTitle, string okButtonText, EventHandler<DialogClickEventArgs> dialogClick, string cancelButtonText, EventHandler<DialogClickEventArgs> neutralButtonClicked)
		{
			Activity currentActivity = ConfiguredApplication.Instance.Context;
			// Only a plain notice (no click handler, no neutral button) on an existing activity
			// goes through that activity's managed dialog with id 1, with the text stored in
			// DialogInfo first. The cast assumes the current activity is a LocationActivity.
			if (currentActivity != null && dialogClick == null && string.IsNullOrEmpty(cancelButtonText))
			{
				((LocationActivity)currentActivity).DialogInfo = new LocationActivity.DialogSettings(messageboxTitle, exceptionMessage, okButtonText);
				currentActivity.ShowDialog(1);
				return DialogHandle.Shown;
			}
			AlertDialog.Builder builder = new AlertDialog.Builder(currentActivity).SetTitle(messageboxTitle).SetMessage(exceptionMessage);
			if (string.IsNullOrEmpty(okButtonText))
			{
				// An empty or null button label falls back to a decoded default so the positive
				// button always has text.
				okButtonText = StringDecoder.DecodeString(4936);
			}
			builder = builder.SetPositiveButton(okButtonText, dialogClick);
			if (!string.IsNullOrEmpty(cancelButtonText))
			{
				builder = builder.SetNeutralButton(cancelButtonText, neutralButtonClicked);
			}
			builder.Show();
			return DialogHandle.Shown;
		}

		public Result2 RunOperation(LocationActivity activity)
		{
			Result2 result = null;
			// The previous form's operation name is blanked during the run and restored
			// afterwards, so both names can be appended to an error log.
			LocationActivity previousForm = activeForm;
			string previousName = "";
			if (previousForm != null)
			{
				previousName = previousForm.OperationName;
				previousForm.OperationName = "";
			}
			activeForm = activity;
			ViewHelpers.DoNothingSecond();
			try
			{
				// Exceptions are not rethrown: they are logged together with both operation names
				// and wrapped in a Result2, so restoring the previous form below always runs.
				result = activity.RunIntent(previousForm);
			}
			catch (Exception ex)
			{
				string logText = Misc.GetExceptionDetails(ex);
				if (previousForm != null)
				{
					logText = logText + StringDecoder.DecodeString(4941) + previousForm.OperationName;
				}
				if (activity != null)
				{
					logText = logText + StringDecoder.DecodeString(4964) + activity.OperationName;
				}
				Misc.WriteLog(ConfiguredApplication.Instance.DataDirectory, logText);
				result = new Result2(ex);
			}
			if (previousForm != null)
			{
				previousForm.OperationName = previousName;
				previousForm.IsActive = true;
			}
			// Restores the previous form as active, or null if there was none, before the finished
			// activity is disposed.
			activeForm = previousForm;
			activeForm?.Refresh();
			activity.IsActive = false;
			activity.Dispose();
			// Stage3 and Stage4 results show the startup warnings and return before the resize.
			// Stage7 shows a message with the result value and still resizes.
			if (result != null && (result.Kind == ScoringStage.Stage3 || result.Kind == ScoringStage.Stage4))
			{
				activeForm?.ShowStartupWarnings(null, null);
				return result;
			}
			if (result != null && result.Kind == ScoringStage.Stage7)
			{
				ShowMessage(StringDecoder.DecodeString(4987) + result.Value.ToString());
			}
			activeForm?.OnResize();
			return result;
		}

        public Bitmap LoadImage(LocationActivity afp, string sImageName)
        {
            return LoadCachedImage(afp, true, sImageName);
        }

        public Bitmap LoadImage(LocationActivity afp, string sImageName, bool incrementSuffix)
        {
            return LoadCachedImage(afp, true, sImageName, incrementSuffix);
        }

        public Bitmap LoadCachedImage(LocationActivity afp, bool getPictureFromSDCard, string sImageName)
        {
            return LoadCachedImage(afp, getPictureFromSDCard, sImageName, false);
        }

        public Bitmap LoadCachedImage(LocationActivity afp, bool getPictureFromSDCard, string sImageName, bool incrementSuffix)
        {
            // Without SD card lookup the folder is empty and no density suffix is added, so only
            // the bare name is used.
            string imagesFolder = getPictureFromSDCard ? Misc.GetImagesDirectory() : "";
            string suffix = "";
            if (incrementSuffix && getPictureFromSDCard)
            {
                // A density scale of 1 adds no suffix. For example, scale 2 turns "logo.png" into
                // "logo2" plus a decoded separator plus "png".
                int number = ViewHelpers.GetDensityScale(ConfiguredApplication.Instance.Context);
                suffix = number == 1 ? "" : number.ToString();
            }
            int dot = string.IsNullOrEmpty(sImageName) ? -1 : sImageName.LastIndexOf('.');
            // The name is split at its last dot, so only the final extension is kept apart. An
            // empty name yields an empty file name, and the path is then just the folder.
            string inputFileName = string.IsNullOrEmpty(sImageName) ? "" : sImageName.Substring(0, dot) + suffix + StringDecoder.DecodeString(5076) + sImageName.Substring(dot+1);
            string imageFileName;
            imageFileName = System.IO.Path.Combine(imagesFolder,  inputFileName);
            // The whole path is lowercased before the cache lookup, so names differing only in
            // case share a cache entry.
            return ViewHelpers.LoadBitmapCached(afp, imageFileName.ToLower());
        }

        public int UserId
        {
            get
            {
                return this.CurrentUser.UserId;
            }
        }

        public bool IsDefaultUser
        {
            get
            {
                // The default user is the one whose id equals the store's smallest id.
                return UserId == Store.GetMinId();
            }
        }

        ~ConfiguredApplication(){
            LogInfo(StringDecoder.DecodeString(5079));
            // The finalizer logs and releases handles when the object is collected.
            ReleaseHandles();
		}

		public UserInfo CurrentUser
		{
			get
			{
				// Lazily restores the user from the XML stored under keyRestore. If nothing is
				// stored the field stays null and null is returned, so the next access retries.
				if (currentUser == null)
				{
					string serializedUser = this.Store.GetValue(keyRestore);
					if (!string.IsNullOrEmpty(serializedUser))
					{
						XmlSerializer deserializer = new XmlSerializer(typeof(UserInfo));
						// DTD processing is ignored and no resolver is set, so the stored XML
						// cannot pull in external entities or documents.
						XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
						using (XmlReader reader = XmlReader.Create(new StringReader(serializedUser), readerSettings))
						{
							currentUser = (UserInfo)deserializer.Deserialize(reader);
						}
					}
				}
				return currentUser;
			}
			set
			{
				currentUser = value;
				// An existing session gets the new credentials; otherwise EnsureSession is called
				// to set one up.
				if (authSession != null)
				{
					authSession.SetCredentials(currentUser.Username, currentUser.ClearTextPassword);
				}
				else
				{
					EnsureSession();
				}
			}
		}

		/// <summary>
		/// The NeedOnlineCheck flag of the previous user carries over to the new user. An online
		/// sign-in also deletes the setting stored under the username, and keeps the user as the
		/// last one.
		/// </summary>
		public void SignIn(int userId, string username, string plainPassword)
		{
			bool needOnlineCheck = false;
			if (currentUser != null)
			{
				needOnlineCheck = this.currentUser.NeedOnlineCheck;
			}
			// Assigning through the property pushes the credentials into the session before the
			// carried-over flag is set on the new object.
			CurrentUser = new UserInfo(userId, username, plainPassword, true);
			CurrentUser.NeedOnlineCheck = needOnlineCheck;
			Store.DeleteSetting(username);
			// Records the username under a decoded key in the store.
			Store.SetValue(StringDecoder.DecodeString(6601), username);
		}

		public void SignInOffline(string username, string plainPassword)
		{
			bool needOnlineCheck = false;
			if (currentUser != null)
			{
				needOnlineCheck = this.currentUser.NeedOnlineCheck;
			}
			// An offline user gets id -1 and leaves the store untouched, unlike SignIn.
			CurrentUser = new UserInfo(-1, username, plainPassword, false);
			CurrentUser.NeedOnlineCheck = needOnlineCheck;
		}

		public string GetString(string sNameAttrib)
		{
			return this.ConfigDocument.GetSetting(sNameAttrib);
		}

		public string LocalizedTitle
		{
			get
			{
                return this.ConfigDocument.GetSetting(StringDecoder.DecodeString(5158));
			}
		}

		public ArrayList Addresses
		{
			get
			{
				return LoadRecentDocuments(this.ConfigDocument);
			}
		}

		private ArrayList LoadRecentDocuments(XmlSettings rootFolders)
		{
			ArrayList arrayList = new ArrayList();
			// Reads up to five settings whose keys are built as a decoded prefix, the position 1
			// to 5, and a decoded suffix. Empty values are skipped, so the list keeps the order of
			// the non-empty ones.
			for (int i = 0; i < 5; i++)
			{
				string folder = rootFolders.GetSetting(StringDecoder.DecodeString(5167) + (i + 1).ToString() + StringDecoder.DecodeString(5212));
				if (folder != "")
				{
					arrayList.Add(folder);
				}
			}
			return arrayList;
		}

		public ServerEndpoint Endpoint
		{
			get
			{
				string endpointText = this.ConfigDocument.GetSetting(StringDecoder.DecodeString(5225));
				ServerEndpoint result;
				// Endpoint text takes priority and is parsed. If the parsed object is not a
				// ServerEndpoint, the `as` cast yields null.
				if (!string.IsNullOrEmpty(endpointText))
				{
					result = (XmlParser.Parse(endpointText) as ServerEndpoint);
				}
				else
				{
					// Without text, a configuration element is wrapped as an XmlProfile. With
					// neither, the result is null.
					XmlElement endpointElement = this.ConfigDocument.SelectElement(StringDecoder.DecodeString(5262));
					if (endpointElement != null)
					{
						result = new XmlProfile(endpointElement);
					}
					else
					{
						result = null;
					}
				}
				return result;
			}
		}

		public static ConfiguredApplication Instance
		{
			get
			{
				return theApp;
			}
		}

		public FormXmlProcessor CreateRecord(LocationActivity activity, int formId, Tier tier, Guid linkedGuid)
		{
			return CreateRecord(activity, formId, false, null, Guid.Empty, tier, linkedGuid);
		}

		public FormXmlProcessor CreateRecord(LocationActivity activity, int formId, Tier tier)
		{
			return CreateRecord(activity, formId, false, null, Guid.Empty, tier, Guid.Empty);
		}

		public FormXmlProcessor CreateRecord(LocationActivity activity, int formId, bool isSubDoc, XmlElement workElement, Guid parentGuid, Tier tier, Guid linkedGuid)
		{
			// These fields are overwritten on every call and are also passed to the handler below.
			isSilent = isSubDoc;
			deviceGuid = parentGuid;
			Guid documentGuid = ConfiguredApplication.Instance.GetNewGuid(activity, -1, formId, -1, DateTime.Now, Guid.Empty, Guid.Empty);
			// An empty guid from GetNewGuid means nothing is linked or started. The method always
			// returns null, so callers get no processor back.
			if (documentGuid != Guid.Empty)
			{
				if (isSubDoc && parentGuid != Guid.Empty)
				{
					// A parent link is made only for sub-documents with a real parent guid.
					ConfiguredApplication.Instance.Store.LinkParent(parentGuid, documentGuid);
				}
				theApp.MultiplicityHandler.SubDocMultiplicityHandler.Start(documentGuid, true, true, activity, workElement, tier, isSilent, deviceGuid, linkedGuid);
			}
			return null;
		}

		public int ConvertId(int id)
		{
			// Scales the value through the active form's root, so an active form must be set.
			return activeForm.Root.ScaleWidth(id);
		}

		public void DisableLocationFilter()
		{
			theApp.CurrentUser.UserLocationFilterEnabled = false;
		}

		public void EnableLocationFilter()
		{
			theApp.CurrentUser.UserLocationFilterEnabled = true;
		}

		public Collection<int> GetLocationIds(int userId)
		{
			// Returns null rather than an empty collection when the filter is off or no positive
			// id is found, so callers must handle null.
			Collection<int> locationIds = null;
			if (theApp.CurrentUser.UserLocationFilterEnabled)
			{
				// The user's own location is added first without a duplicate check, since the
				// collection is still empty at that point.
				int locationId = Store.ConfigStore.GetSetting(userId);
				if (locationId > 0)
				{
					if (locationIds == null)
					{
						locationIds = new Collection<int>();
					}
					locationIds.Add(locationId);
				}
				int groupId = Store.GetSettingInt(userId, StringDecoder.DecodeString(5287), -1);
				if (groupId > 0)
				{
					EntryList entries = Store.GetEntries(groupId);
					if (entries != null)
					{
						foreach (ConfigEntry entry in entries)
						{
							// Entries without a positive location are skipped, and repeats are
							// dropped by IndexOf. For example, a user location 7 and group entries
							// 7, 9 and -1 give {7, 9}.
							int entryLocationId = Store.GetInt(entry.Id, StringDecoder.DecodeString(5326), -1);
							if (entryLocationId > 0)
							{
								if (locationIds == null)
								{
									locationIds = new Collection<int>();
								}
								if (locationIds.IndexOf(entryLocationId) == -1)
								{
									locationIds.Add(entryLocationId);
								}
							}
						}
					}
				}
			}
			return locationIds;
		}
	}
}
