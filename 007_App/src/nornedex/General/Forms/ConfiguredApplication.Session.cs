using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using Android.App;
using Android.Content;
using App;

namespace nornedex.General.Forms
{
	public partial class ConfiguredApplication
	{
		/// <summary>
		/// Off the device, the Xamarin build of SQLite the imports name is the machine's own
		/// libsqlite3.
		/// </summary>
		static ConfiguredApplication()
		{
			NativeLibrary.SetDllImportResolver(typeof(ConfiguredApplication).Assembly, (name, assembly, path) =>
				name == "libsqlite3_xamarin.so" ? NativeLibrary.Load("libsqlite3.so.0") : IntPtr.Zero);
		}

		/// <summary>
		/// Opens the sync session with the signed-in user's credentials when none is open.
		/// </summary>
		public void EnsureSession()
		{
			if (authSession == null)
			{
				UserInfo user = CurrentUser;
				BeginSession(user != null ? user.Username : null, user != null ? user.ClearTextPassword : null);
			}
		}

		/// <summary>
		/// Closes any open sync session and opens one for the given credentials. It posts to the
		/// first configured address and falls back to the second; -1 asks the server for all rows
		/// in one batch. The rows are bound by the settings the login reads its sync options from
		/// (6303), and written while neither mutex is held elsewhere (ConfigMutex: a document is
		/// open). The status notifier (Handlers) hears each page row the sync applies and the end
		/// of each sync.
		/// </summary>
		public void BeginSession(string userName, string password)
		{
			CloseSession();
			ArrayList addresses = Addresses;
			string primary = addresses.Count > 0 ? (string)addresses[0] : null;
			string secondary = addresses.Count > 1 ? (string)addresses[1] : null;
			XmlElement settings = ConfigDocument.Document.SelectSingleNode(StringDecoder.DecodeString(6303)) as XmlElement;
			authSession = new Transfers.TransferController(primary, secondary, Store.ConfigStore, Store.ConfigStore, false, null, null, InstanceMutex, ConfigMutex, settings, ResponseSignal,
				Handlers.OnPageChanged, Handlers.OnVisibilityChanged, userName, password, null, AppVersion, AppResources, DataDirectory, null, null, null, -1);
		}

		/// <summary>
		/// Stops the sync session's worker; the next EnsureSession opens a new one.
		/// </summary>
		public void CloseSession()
		{
			if (authSession != null)
			{
				authSession.Stop();
				authSession = null;
			}
		}

		/// <summary>
		/// Binds the reminder service; StateChanged subscribers hear when it is connected.
		/// </summary>
		private void BindCacheService()
		{
			serviceConnection = new BindingConnection(null);
			serviceConnection.Connected += OnCacheServiceConnected;
			Context appContext = Application.Context;
			appContext.BindService(new Intent(appContext, typeof(ReminderService)), serviceConnection, Bind.AutoCreate);
		}

		private void OnCacheServiceConnected(object sender, ServiceConnectedEventArgs e)
		{
			connectedHandler(sender, e);
		}

		/// <summary>
		/// Copies the database named by importSource from external storage to databasePath.
		/// Returns false once it is copied, and true when nothing was copied: there is no such
		/// file, or a database exists there and overwrite is false. Its caller shows the saved
		/// prompt on false and the retry prompt on true.
		/// </summary>
		static bool TryImportDatabase(Activity activity, string externalPath, string importSource, string databasePath, bool overwrite)
		{
			string sourcePath = Path.Combine(externalPath, importSource);
			if (!File.Exists(sourcePath) || (File.Exists(databasePath) && !overwrite))
			{
				return true;
			}
			File.Copy(sourcePath, databasePath, overwrite);
			return false;
		}

		/// <summary>
		/// Opens the options screen (request 13) for a page link; its two numbers come back to
		/// UpdateSelection with the page name and the direct flag kept here. With proceedOnCancel a
		/// cancel also leaves the calling screen.
		/// </summary>
		public void StartPageActivity(LocationActivity activity, string pageName, string title, bool isDirect, UploadFieldBase source, bool proceedOnCancel)
		{
			SetLogText(pageName);
			SetLoggingEnabled(isDirect);
			SetDebugMode(proceedOnCancel);
			SetInvokingNuggetSource(source);
			Intent intent = ViewHelpers.CreateEditIntent(activity, StringDecoder.DecodeString(6224), pageName, title, isDirect, ViewHelpers.GetWidth(activity), ViewHelpers.GetHeight(activity));
			activity.StartActivityForResult(intent, 13);
		}

		/// <summary>
		/// Opens the popup form (request 25) of a scribble element; ResultDialogActivity leaves its
		/// result in GenericCache, which HandleGenericResult hands to the element found from the
		/// invoking details stored here.
		/// </summary>
		public void StartEditActivity(LocationActivity activity, string name, Guid resultGuid, string nuggetName, int instanceNum, int listItemId, string popupXml, int templateId, int assetId, Guid assetGuid, int pageIndex, int collectedDataId, int linkedDataId)
		{
			SetInvokingResult(resultGuid, nuggetName, instanceNum, listItemId, templateId, assetId, assetGuid);
			Intent intent = ViewHelpers.CreateSelectIntent(activity, name, null, ViewHelpers.GetWidth(activity), ViewHelpers.GetHeight(activity), popupXml, -1, pageIndex, collectedDataId, linkedDataId);
			activity.StartActivityForResult(intent, 25);
		}

		/// <summary>
		/// Opens the damage diagram (request 14) for a job of an annotation panel; the diagram
		/// leaves its data in LayeredResults, which ShowAnnotationResult hands to the panel.
		/// </summary>
		public void StartDetailActivity(LocationActivity activity, string name, int jobNumber, string key, string nuggetName, int instanceNum, int level, bool withDeliveryRecords)
		{
			SetInvokingResult(Guid.Empty, nuggetName, instanceNum, level);
			Intent intent = ViewHelpers.CreateEditIntent(activity, name, key, nuggetName, ViewHelpers.GetWidth(activity), ViewHelpers.GetHeight(activity), null, jobNumber, withDeliveryRecords);
			activity.StartActivityForResult(intent, 14);
		}
	}
}
