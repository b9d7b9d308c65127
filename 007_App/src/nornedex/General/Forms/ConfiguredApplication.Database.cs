/*
 * Prepares and upgrades the per-account SQLite database on Android, and holds the application's
 * lazily loaded caches, request lists and locale switching. CreateDatabase reconfigures SQLite,
 * may import a database file from external storage when none exists yet, then runs a fixed series
 * of statements followed by blocks chosen by comparing a stored integer, read under configKey,
 * against ascending thresholds. It ends with statements formatted from configKey and version. Each
 * statement goes through ExecuteCommand on one shared command object. The cache properties
 * deserialize XML from Store on first read and keep the result in fields.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using nornedex.General.Utilities;
using nornedex.General.DataTransfer;
using Android.App;
using Android.Content;
using Mono.Data.Sqlite;
using App;
using App.Configuration;

namespace nornedex.General.Forms
{
	public partial class ConfiguredApplication
	{
		/// <summary>
		/// Android specific database creation</summary>
		/// <param name="pContext">
		/// Android context to use</param>
		static void CreateDatabase (Activity pContext, string pAccount)
		{
			// The holder carries the activity into the Action delegates below, so each prompt
			// method can reach it when it later runs on the UI thread.
			ActivityHolder holder = new ActivityHolder ();
			holder.activity = pContext;

			// SQLite accepts configuration changes only while the library is shut down, so the
			// order must stay shutdown, configure, then initialize.
			int iSqlite3_shutdown = ConfiguredApplication.Shutdown ();
			int configRet = ConfiguredApplication.Configure (3 /*SQLITE_CONFIG_MULTITHREAD*/);
			int initializeReturn = ConfiguredApplication.Initialize ();
			// The connection string and databasePath (below) are built from the same three values:
			// current directory, FileStem and pAccount. Only their format strings differ.
			string connectionString = string.Format (StringDecoder.DecodeString (9409), General.Utilities.Misc.GetCurrentDirectory (), FileStem, pAccount);
			string importSource = theApp.ConfigDocument.GetSetting (StringDecoder.DecodeString (8968));
			string databasePath = string.Format (StringDecoder.DecodeString (9470), General.Utilities.Misc.GetCurrentDirectory (), FileStem, pAccount);

			// An import is attempted only when no database file exists yet, an import source is
			// configured and external storage reports a non-empty path. Otherwise the connection
			// below creates or opens the file as it is.
			if (!File.Exists (databasePath)) {
				if (!string.IsNullOrEmpty (importSource)) {
					string externalPath = global::Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
					if (!string.IsNullOrEmpty (externalPath)) {
						try {
							bool overwrite = false;
							// overwrite becomes true only when this setting equals the decoded
							// comparison string exactly.
							if (theApp.ConfigDocument.GetSetting (StringDecoder.DecodeString (9227)) == StringDecoder.DecodeString (9280)) {
								overwrite = true;
							}
							// A false result from TryImportDatabase posts ShowSavedPrompt and a
							// true result posts ShowRetryPrompt. Both run on the UI thread.
							if (!TryImportDatabase (holder.activity, externalPath, importSource, databasePath, overwrite)) {
								holder.activity.RunOnUiThread (new Action (holder.ShowSavedPrompt));
							} else {
								holder.activity.RunOnUiThread (new Action (holder.ShowRetryPrompt));
							}
						} catch (Exception ex) {
							// Any exception from the import or the setting lookup is wrapped with
							// the holder and shown through ShowErrorDetail on the UI thread.
							// Database setup then continues.
							ExceptionHolder errorHolder = new ExceptionHolder ();
							errorHolder.closure = holder;
							errorHolder.error = ex;
							errorHolder.closure.activity.RunOnUiThread (new Action (errorHolder.ShowErrorDetail));
						}
					}
				}
			}

			using (var conn = new SqliteConnection (connectionString)) {
				conn.Open ();
				using (var cmd = conn.CreateCommand ()) {
					// These statements run unconditionally and in this order on every call, using
					// the same command object with its CommandText replaced each time.
					ExecuteCommand (cmd, StringDecoder.DecodeString (9491));
					ExecuteCommand (cmd, StringDecoder.DecodeString (10837));
					ExecuteCommand (cmd, StringDecoder.DecodeString (13167));
					ExecuteCommand (cmd, StringDecoder.DecodeString (13899));
					ExecuteCommand (cmd, StringDecoder.DecodeString (14609));
					ExecuteCommand (cmd, StringDecoder.DecodeString (18047));
					ExecuteCommand (cmd, StringDecoder.DecodeString (19135));
					ExecuteCommand (cmd, StringDecoder.DecodeString (19865));
					ExecuteCommand (cmd, StringDecoder.DecodeString (20575));
					ExecuteCommand (cmd, StringDecoder.DecodeString (21117));
					ExecuteCommand (cmd, StringDecoder.DecodeString (22431));
					ExecuteCommand (cmd, StringDecoder.DecodeString (23125));
					ExecuteCommand (cmd, StringDecoder.DecodeString (24499));
					ExecuteCommand (cmd, StringDecoder.DecodeString (26309));
					ExecuteCommand (cmd, StringDecoder.DecodeString (27687));
					ExecuteCommand (cmd, StringDecoder.DecodeString (29661));
					ExecuteCommand (cmd, StringDecoder.DecodeString (30801));
					ExecuteCommand (cmd, StringDecoder.DecodeString (31957));
					ExecuteCommand (cmd, StringDecoder.DecodeString (33045));
					ExecuteCommand (cmd, StringDecoder.DecodeString (33977));
					ExecuteCommand (cmd, StringDecoder.DecodeString (35303));
					ExecuteCommand (cmd, StringDecoder.DecodeString (36477));
					ExecuteCommand (cmd, StringDecoder.DecodeString (37201));
					ExecuteCommand (cmd, StringDecoder.DecodeString (39297));
					ExecuteCommand (cmd, StringDecoder.DecodeString (40463));
					ExecuteCommand (cmd, StringDecoder.DecodeString (41571));
					ExecuteCommand (cmd, StringDecoder.DecodeString (42681));

					// version is formatted into a statement near the end together with configKey.
					// 660 equals the highest threshold tested below.
					int	version	=	660;

					// Each block below runs when the stored value is below its threshold, so a
					// lower stored value runs more blocks. For example, 500 runs every block from
					// 505 up to 660, while 660 or more runs none.
					int osVersionSQLliteCase = theApp.Store.GetIntValue (configKey);
					
					if (osVersionSQLliteCase < 350) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (45891));
						ExecuteCommand (cmd, StringDecoder.DecodeString (46037));
					}
					if (osVersionSQLliteCase < 355) {
						// make sure files end up in lowercase
						#pragma warning disable CA1416 // This call site is reachable on all platforms. 'DirectoryInfo.EnumerateFiles()' is unsupported on: 'ios'
						var downloadDirectory = new DirectoryInfo (Misc.GetStoragePath (Instance.DataDirectory));
						// Names are collected first and renamed afterwards, so the directory is
						// not changed while EnumerateFiles is still walking it.
						if (downloadDirectory != null) {
							Collection<string> files = new Collection<string>();
							foreach (FileInfo file in downloadDirectory.EnumerateFiles ()) {
								// The comparison is case-sensitive. A name such as "Photo.JPG"
								// differs from "photo.jpg" and is queued, while an all-lowercase
								// name is skipped.
								if (string.Compare (file.Name, file.Name.ToLower (), ignoreCase: false) != 0) {
									files.Add (file.FullName);
								}
							}
							foreach (var filePath in files) {
								var fileInfo = new FileInfo (filePath);
								// The existence check skips any file that disappeared between
								// collection and renaming.
								if (fileInfo.Exists) {
									fileInfo.MoveTo (Path.Combine (fileInfo.DirectoryName, fileInfo.Name.ToLower ()));
								}
							}
						}
						#pragma warning restore CA1416
					}
					if (osVersionSQLliteCase < 360) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (46162));
					}
					if (osVersionSQLliteCase < 365) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (46336));
					}
					if (osVersionSQLliteCase < 370) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (46463));
					}
					if (osVersionSQLliteCase < 375) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (47589));
					}
					if (osVersionSQLliteCase < 380) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (47688));
					}
					if (osVersionSQLliteCase < 400) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (48398));
					}
					if (osVersionSQLliteCase < 410) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (50718));
						ExecuteCommand (cmd, StringDecoder.DecodeString (50850));
					}
					if (osVersionSQLliteCase < 420) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (50990));
						ExecuteCommand (cmd, StringDecoder.DecodeString (51101));
					}
					if (osVersionSQLliteCase < 440) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (51190));
					}
					if (osVersionSQLliteCase < 450) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (51322));
					}
					if (osVersionSQLliteCase < 470) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (51437));
					}
					if (osVersionSQLliteCase < 475) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (51560));
					}
					if (osVersionSQLliteCase < 480) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (51657));
						ExecuteCommand (cmd, StringDecoder.DecodeString (51859));
					}
					if (osVersionSQLliteCase < 485) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (52085));
					}
					if (osVersionSQLliteCase < 490) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (52215));
					}
					if (osVersionSQLliteCase < 495) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (52371));
					}
					if (osVersionSQLliteCase < 500) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (53077));
					}
					if (osVersionSQLliteCase < 505) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (53190));
						ExecuteCommand (cmd, StringDecoder.DecodeString (53338));
						ExecuteCommand (cmd, StringDecoder.DecodeString (53484));
						ExecuteCommand (cmd, StringDecoder.DecodeString (53609));
						ExecuteCommand (cmd, StringDecoder.DecodeString (53722));
						ExecuteCommand (cmd, StringDecoder.DecodeString (53833));
						ExecuteCommand (cmd, StringDecoder.DecodeString (53958));
						ExecuteCommand (cmd, StringDecoder.DecodeString (54085));
						ExecuteCommand (cmd, StringDecoder.DecodeString (54221));
						ExecuteCommand (cmd, StringDecoder.DecodeString (54375));
						ExecuteCommand (cmd, StringDecoder.DecodeString (54507));
						ExecuteCommand (cmd, StringDecoder.DecodeString (54616));
						ExecuteCommand (cmd, StringDecoder.DecodeString (54760));
						ExecuteCommand (cmd, StringDecoder.DecodeString (54900));
					}
					if (osVersionSQLliteCase < 510) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (55034));
					}
					if (osVersionSQLliteCase < 520) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (55139));
					}
					if (osVersionSQLliteCase < 530) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (55234));
					}
					if (osVersionSQLliteCase < 550) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (55345));
					}
					if (osVersionSQLliteCase < 560) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (55485));
					}
					if (osVersionSQLliteCase < 600) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (55608));
					}
					if (osVersionSQLliteCase < 600) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (57822));
					}
					if (osVersionSQLliteCase < 620) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (58964));
					}
					if (osVersionSQLliteCase < 640) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (59089));
					}
					if (osVersionSQLliteCase < 650) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (59219));
					}
					if (osVersionSQLliteCase < 660) {
						ExecuteCommand (cmd, StringDecoder.DecodeString (59357));
					}

					// These closing statements run on every call, after the gated blocks.
					ExecuteCommand (cmd, string.Format (StringDecoder.DecodeString (59484), configKey));
					ExecuteCommand (cmd, string.Format (StringDecoder.DecodeString (59575), configKey, version));
					ExecuteCommand (cmd, string.Format (StringDecoder.DecodeString (59484), StringDecoder.DecodeString (59698)));
					ExecuteCommand (cmd, string.Format (StringDecoder.DecodeString (59729), StringDecoder.DecodeString (7201)));
					ExecuteCommand (cmd, StringDecoder.DecodeString (59828));
					ExecuteCommand (cmd, StringDecoder.DecodeString (59933));
					ExecuteCommand (cmd, StringDecoder.DecodeString (60083));
				}
				// The using block disposes the connection as well, so this explicit Close only
				// ends the session earlier.
				conn.Close ();
			}
		}

		public static void AndroidCreateDatabase (Activity context)
		{
			// Creates or upgrades the database with an empty account value passed as the third
			// format argument for the file path.
			CreateDatabase (context, "");
		}

		/// <summary>
		/// The command text is replaced and executed. Any exception is caught and discarded, so one
		/// failing statement does not stop the ones after it.
		/// </summary>
		static void ExecuteCommand (SqliteCommand cmd, string text)
		{
			try {
				cmd.CommandText = text;
				cmd.ExecuteNonQuery ();
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Loaded lazily: the first read deserializes the XML held in Store under layeredCachePath.
		/// If that text is null or empty, or deserializes to null, a fresh instance is used.
		/// Malformed XML lets the serializer's exception propagate. The setter only replaces the
		/// field and writes nothing back to Store.
		/// </summary>
		public LayeredAnnotationCache LayeredResults
		{
			get {
				if (null == layeredCache) {
					string cache = Store.GetValue (layeredCachePath);
					if (!string.IsNullOrEmpty (cache)) {
						XmlSerializer reader = new XmlSerializer (typeof (LayeredAnnotationCache));
						layeredCache = (LayeredAnnotationCache)reader.Deserialize (new StringReader (cache));
					}
					if (null == layeredCache) {
						layeredCache = new LayeredAnnotationCache ();
					}
				}
				return layeredCache;
			}
			set {
				layeredCache = value;
			}
		}

		/// <summary>
		/// Follows the same lazy pattern as LayeredResults, reading genericCachePath instead. The
		/// setter only replaces the in-memory field.
		/// </summary>
		public GenericCache GenericCache
		{
			get {
				if (null == genericCache) {
					string cache = Store.GetValue (genericCachePath);
					if (!string.IsNullOrEmpty (cache)) {
						XmlSerializer reader = new XmlSerializer (typeof (GenericCache));
						genericCache = (GenericCache)reader.Deserialize (new StringReader (cache));
					}
					if (null == genericCache) {
						genericCache = new GenericCache ();
					}
				}
				return genericCache;
			}
			set {
				genericCache = value;
			}
		}

		/// <summary>
		/// Delegates to dataStore, which updates the entry identified by pUniqueId with
		/// pCacheLocation.
		/// </summary>
		internal void StoreDeviceSetting (Guid pUniqueId, string pCacheLocation)
		{
			dataStore.UpdateNameByGuid (pUniqueId, pCacheLocation);
		}

		/// <summary>
		/// Stores the caller's collection reference itself, so later changes to that collection are
		/// seen through GetPrimaryDocuments.
		/// </summary>
		internal void SetPrimaryDocuments (Collection<PackageManifest> pols)
		{
			pendingRequests = pols;
		}

		internal Collection<PackageManifest> GetPrimaryDocuments()
		{
			return pendingRequests;
		}

		/// <summary>
		/// Each call installs a fresh ActivationFlow as the sub-document handler before starting
		/// it.
		/// </summary>
		internal void UpdateMultiplicity (LocationActivity pActivity, Guid pCacheId, bool pFetchCase, bool pDeep, bool pStopAfterFirst)
		{
			bool hasntUsedCache = true;
			theApp.MultiplicityHandler.SubDocMultiplicityHandler = new ActivationFlow ();
			while (hasntUsedCache) {
				// The flag is cleared before Start and not set again here, so Start is invoked
				// once per call. pStopAfterFirst only returns from inside the loop instead of
				// after it.
				hasntUsedCache = false;
				// Start always receives false as its third argument. pDeep selects Tier.Tier4 and
				// otherwise Tier.Tier0.
				theApp.MultiplicityHandler.SubDocMultiplicityHandler.Start (pCacheId, pFetchCase, false, pActivity, pDeep ? Tier.Tier4 : Tier.Tier0);
				if (pStopAfterFirst) {
					return;
				}
			}
		}

		public string DisplayName
		{
			get {
				// SelectSingleNode gives null when no node matches, and the "as" cast gives null
				// when the node is not an element. Either result, with the resource string and
				// AppSettingValue, goes straight to XmlHelper.GetAttributeText.
				return XmlHelper.GetAttributeText (ConfigDocument.Document.SelectSingleNode (StringDecoder.DecodeString (6815)) as XmlElement, StringDecoder.DecodeString (60241), Instance.GetResourceString (2131427513), Instance.AppSettingValue);
			}
		}

		/// <summary>
		/// Holds the caller's collection reference. ClearSecondaryDocuments passes null through
		/// this same setter.
		/// </summary>
		internal void SetSecondaryDocuments (Collection<PackageManifest> pRecentFormData)
		{
			completedRequests = pRecentFormData;
		}

		internal void ClearSecondaryDocuments ()
		{
			SetSecondaryDocuments (null);
		}

		internal Collection<PackageManifest> GetSecondaryDocuments()
		{
			return completedRequests;
		}

		/// <summary>
		/// Does nothing when AppSettingValue is null or empty. Otherwise it applies the locale to
		/// both the given context and its application context, so resources resolved through either
		/// one use the same locale.
		/// </summary>
		public void UpdateLocale (Context pContext)
		{
            if (!string.IsNullOrEmpty(AppSettingValue))
            {
                ApplyLocale(pContext);
                ApplyLocale(pContext.ApplicationContext);
            }
		}

		void ApplyLocale (Context pContext)
		{
			// Android uses a Java locale 
			global::Android.Content.Res.Configuration culture = pContext.Resources.Configuration;
			// The Java Locale is built from AppSettingValue alone, passed as its single
			// constructor argument. The updated configuration is pushed back with the current
			// display metrics so those stay unchanged.
			culture.Locale = new Java.Util.Locale (AppSettingValue);
			pContext.Resources.UpdateConfiguration (culture, pContext.Resources.DisplayMetrics);
		}
	}
}
