/*
 * Launches, shares and views files on Android, writes a two-line pipe-separated report file, and
 * filters integer ids read from XML. FileActions builds Android view intents, using a FileProvider
 * content URI when the path exists locally and a parsed URI otherwise. ReportWriter fills a header
 * row and a value row in parallel and writes both to assembly.info only when SaveAndClose runs.
 * Its FileList records that path so it can later be merged with other lists or deleted. IdFilter
 * builds an id table from TileMapping children or from a single id, then either tests ids against
 * it or renders it as a regex-style alternation.
 */
using System;
using System.Collections;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Text;
using System.Collections.ObjectModel;

using Android.OS;
using Android.App;
using Android.Net;
using Android.Webkit;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;


namespace App.Files
{
    public class FileActions
    {
        static object contextCompat;
        static object activityCompat;
        public FileActions() { }
        public static object ContextCompat { get { return contextCompat; } private set { contextCompat = value; } }
        public static object ActivityCompat { get { return activityCompat; } private set { activityCompat = value; } }
        /// <summary>
        /// Runs only when the registry lookup returns 0 and the entry has a non-empty Path; in
        /// every other case it returns without doing anything.
        /// </summary>
        public static void LaunchFile(FileEntry entry, string arguments)
        {
            string installPath = "";
            if (NativeRegistry.GetStringValue(NativeRegistry.HKeyLocalMachine, StringTable.GetString(721) + entry.FileName, StringTable.GetString(750), ref installPath) == 0)
            {
                if (!string.IsNullOrEmpty(entry.Path))
                {
                    string executable = "";
                    if (entry.FileName == "Utilities.exe")
                    {
                        executable = entry.Path;
                    }
                    else
                    {
                        // The last character of installPath is dropped, then a space and
                        // entry.Path are added. For example, "C:\App\" and "run.dat" give "C:\App
                        // run.dat". installPath must hold at least one character, because this
                        // runs outside the try below.
                        executable = installPath.Substring(0, installPath.Length - 1) + " " + entry.Path;
                    }
                    // Any exception from starting the process is swallowed, so the caller gets no
                    // signal that the launch failed.
                    try { System.Diagnostics.Process process = System.Diagnostics.Process.Start(executable, arguments); }
                    catch (Exception) { }
                }
            }
        }
        public static bool ShareFile(Context context, string path)
        {
            // Passes flag as false and mimeType as null, so the type is looked up from the file
            // extension.
            return ShareFile(context, path, false);
        }
        public static bool ShareFile(Context context, string path, bool flag)
        {
            return ShareFile(context, path, flag, null);
        }
        /// <summary>
        /// Returns true when StartActivity does not throw and false when it does. A local file gets
        /// a content URI from the provider authority "&lt;package&gt;.lighttpd.provider"; any other
        /// path is parsed as a URI string.
        /// </summary>
        public static bool ShareFile(Context context, string path, bool flag, string mimeType)
        {
            var intent = new Intent("android.intent.action.VIEW");
            intent.SetFlags(ActivityFlags.ClearTop);
            Android.Util.Log.Info("AppSettings", "Attempting to open " + path);
            if (File.Exists(path))
            {
                Android.Util.Log.Info("AppSettings", "FileExists " + path);

                string provider = context.PackageName + ".lighttpd.provider";
                // GetUriForFile throws if the file is outside the roots the provider shares. That
                // happens before the try below, so the exception reaches the caller instead of
                // producing false.
                Android.Net.Uri contentUri = Android.Support.V4.Content.FileProvider.GetUriForFile(context, provider, new Java.IO.File(path));
                Android.Util.Log.Info("AppSettings", "Uri is" + contentUri.ToString());

                // For example, "/sdcard/Report.PDF" gives "pdf". A path with no extension gives an
                // empty string here.
                string extension = System.IO.Path.GetExtension(path).ToLower().Replace(".", "");
                // An explicit mimeType always wins over the extension lookup.
                var resolvedMimeType = !string.IsNullOrEmpty(mimeType) ? mimeType : MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);
                Android.Util.Log.Info("AppSettings", "Extension is" + extension + " Mime Type is" + resolvedMimeType);

                if (extension == "apk")
                {
                    Android.Util.Log.Info("AppSettings", "Handling APK");
                    // The APK branch sets the package-archive type on the content URI and grants
                    // read permission on it, keeping the ClearTop flag set above.
                    intent.SetDataAndType(contentUri, "application/vnd.android.package-archive");
                    intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                    Android.Util.Log.Info("AppSettings", "Android package is" + contentUri.ToString());
                    // SetPackage limits resolution to that installer package. If it cannot handle
                    // the intent, StartActivity throws and the method returns false.
                    intent.SetPackage("com.android.packageinstaller");
                }
                else if (!string.IsNullOrEmpty(resolvedMimeType))
                {
                    intent.SetDataAndType(contentUri, resolvedMimeType);
                    intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                    // Each activity that matches with MatchDefaultOnly is granted read and prefix
                    // permission on the URI directly, on top of the flag set on the intent.
                    var activities = context.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
                    foreach (var activity in activities)
                    {
                        String packageName = activity.ActivityInfo.PackageName;
                        context.GrantUriPermission(packageName, contentUri, ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantPrefixUriPermission);
                    }
                }
                else
                {
                    // No type is set, so the receiving app has to work out the content from the
                    // URI alone.
                    intent.SetData(contentUri);
                }
            }
            else
            {
                // A path that is not an existing file is treated as a URI string as-is, and no
                // read permission is granted for it.
                Android.Net.Uri uri = Android.Net.Uri.Parse(path);
                intent.SetData(uri);
            }

            try
            {
                var tryLog = Android.Util.Log.Info("AppSettings", "Try");
                if (intent != null)
                {
                    Android.Util.Log.Info("AppSettings", "Start activity");
                    context.StartActivity(intent);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Failures are written to the app log through WriteLog and to logcat before false
                // is returned.
                nornedex.General.Utilities.Misc.WriteLog("UTILITIES ERROR", "DroidUtilities.OnMenuItemClicked: " + path + " Error: " + ex.ToString());
                Android.Util.Log.Info("AppSettings", "Error: " + ex.ToString());
            }
            return false;
        }
        /// <summary>
        /// On API level 24 and above, it uses a content URI from the given authority with a read
        /// grant; below that, it uses a file URI with NewTask. In both branches it starts the
        /// activity only if ResolveActivity finds a handler, so with no handler nothing happens and
        /// nothing is reported.
        /// </summary>
        public static void ViewFile(Context context, string filePath, string authority)
        {
            var file = new Java.IO.File(filePath);
            if ((int)Android.OS.Build.VERSION.SdkInt >= 24)
            {
                Android.Net.Uri contentUri = Android.Support.V4.Content.FileProvider.GetUriForFile(context, authority, file);
                var viewIntent = new Intent(StringTable.GetString(1531));
                viewIntent.SetData(contentUri);
                viewIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
                // SetDataAndType sets the same URI again together with the package-archive type;
                // data and type both end up set.
                viewIntent.SetDataAndType(contentUri, "application/vnd.android.package-archive");
                Android.Content.PM.PackageManager packageManager = context.PackageManager;
                if (viewIntent.ResolveActivity(packageManager) != null)
                {
                    context.StartActivity(viewIntent);
                }
            }
            else
            {
                Android.Net.Uri fileUri = Android.Net.Uri.FromFile(file);
                var installIntent = new Intent(Intent.ActionView);
                installIntent.SetDataAndType(fileUri, "application/vnd.android.package-archive");
                // NewTask lets the activity start when the context passed in is not an Activity.
                installIntent.AddFlags(ActivityFlags.NewTask);
                Android.Content.PM.PackageManager packageManager = context.PackageManager;
                if (installIntent.ResolveActivity(packageManager) != null)
                {
                    context.StartActivity(installIntent);
                }
            }
        }

    }

    /// <summary>
    /// Dispose does nothing, so SaveAndClose must be called to write the rows and close the stream;
    /// otherwise the file stays empty.
    /// </summary>
    public class ReportWriter : IDisposable
    {
        FileStream stream;
        StreamWriter writer;
        /// <summary>
        /// Holds InfoFilePath so callers can merge it into another FileList or delete the report
        /// later.
        /// </summary>
        global::App.Files.FileList files;
        string directory;
        StringBuilder headerLine;
        StringBuilder valueLine;

        public ReportWriter(string directory) { Initialize(directory); }
        public global::App.Files.FileList Files => files;
        /// <summary>
        /// Built by plain concatenation: "/data/out" gives "/data/out/assembly.info".
        /// </summary>
        string InfoFilePath => directory + "/assembly.info";

        void Initialize(string directory)
        {
            this.directory = directory;
            // FileMode.Create truncates any existing report as soon as the writer is constructed.
            // The ASCII encoding writes non-ASCII characters as '?'.
            stream = new FileStream(InfoFilePath, FileMode.Create, FileAccess.Write);
            writer = new StreamWriter(stream, Encoding.ASCII);
            files = new global::App.Files.FileList(InfoFilePath);
            headerLine = new StringBuilder();
            valueLine = new StringBuilder();
        }
        public void SaveAndClose()
        {
            // Each row ends with a trailing "|" added by AppendField. With no entries, both rows
            // are empty lines.
            writer.WriteLine(headerLine.ToString());
            writer.WriteLine(valueLine.ToString());
            writer.Flush();
            writer.Close();
        }
        public Stream Stream { get { return stream; } }
        /// <summary>
        /// Each call adds exactly one field to each row, which keeps headers and values in matching
        /// column order.
        /// </summary>
        public void AppendEntry(string header, string value)
        {
            AppendField(headerLine, header);
            AppendField(valueLine, value);
        }
        void AppendField(StringBuilder line, string field)
        {
            // "a|b" is written as "a|b" wrapped in double quotes, followed by "|", while "x"
            // becomes "x|". Quotes inside a field are not escaped, and a null field throws here.
            if (field.IndexOf("|") != -1)
            {
                line.Append("\"").Append(field).Append("\"");
            }
            else
            {
                line.Append(field);
            }
            line.Append("|");
        }
        public void Dispose() { }
    }
    public class PathHelper
    {
        public const string NewLine = "\n";
        public const string LineSeparator = "\n";
        public PathHelper() { }
        /// <summary>
        /// GetBaseDirectory, GetWorkingDirectory and GetDirectory all return the same value from
        /// Misc.GetCurrentDirectory.
        /// </summary>
        public static string GetBaseDirectory()
        {
            return nornedex.General.Utilities.Misc.GetCurrentDirectory();
        }
        public static string GetWorkingDirectory()
        {
            return nornedex.General.Utilities.Misc.GetCurrentDirectory();
        }
        public static string GetDirectory(string name)
        {
            return nornedex.General.Utilities.Misc.GetCurrentDirectory();
        }
    }
    /// <summary>
    /// Name and path are fixed at construction, while the other properties are freely settable.
    /// LaunchFile uses FileName to build the registry key and Path as the program argument.
    /// </summary>
    public class FileEntry
    {
        string name;
        string path;
        public FileEntry(string name, string path)
        {
            this.name = name;
            this.path = path;
        }
        public string FileName { get { return name; } }
        public string Path { get { return path; } }
        public Guid Id { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string Kind { get; set; }
        public string FieldName { get; set; }
        public int SortOrder { get; set; }
        public int Index { get; set; }
        public int SourceId { get; set; }
        public int RecordId { get; set; }
    }
    public class IdFilter
    {
        SwitchState mode;
        Hashtable entries;
        public IdFilter(XmlNode node)
        {
            // The "include" attribute must exist, or this throws; FromElement checks for it first.
            // "exclusive" maps to Off, and any other value maps to On.
            mode = node.Attributes["include"].Value == "exclusive" ? SwitchState.Off : SwitchState.On;
            entries = new Hashtable();
            foreach (XmlElement mapping in node.SelectNodes("TileMapping"))
            {
                string idText = mapping.GetAttribute("id");
                if (!string.IsNullOrEmpty(idText))
                {
                    // int.Parse throws on non-numeric text. When an id repeats, the first text
                    // stored for it is kept.
                    int id = int.Parse(idText);
                    if (!entries.ContainsKey(id))
                    {
                        entries.Add(id, idText);
                    }
                }
            }
            // With no usable ids, -1 is added, so Serialize still has one alternative and
            // the table is never empty.
            if (entries.Count == 0)
            {
                entries.Add(-1, "");
            }
        }
        /// <summary>
        /// FromElement uses this constructor with Off for a single EmptyTileId.
        /// </summary>
        public IdFilter(int id, SwitchState mode)
        {
            this.mode = mode;
            entries = new Hashtable();
            entries.Add(id, id.ToString());
        }
        /// <summary>
        /// This constructor leaves Entries null. Matches then returns true for On and false for
        /// Off, and Serialize throws unless Entries is assigned first.
        /// </summary>
        public IdFilter(SwitchState mode)
        {
            this.mode = mode;
        }
        public SwitchState Mode
        {
            get { return mode; }
            set { mode = value; }
        }
        public Hashtable Entries
        {
            get { return entries; }
            set { entries = value; }
        }
        /// <summary>
        /// On with ids 3 and 7 gives "^(?:3|7)", with the ids in Hashtable order, which is
        /// unspecified. Off omits the "^".
        /// </summary>
        public string Serialize()
        {
            StringBuilder builder = new StringBuilder();
            if (mode == SwitchState.On)
            {
                builder.Append("^");
            }
            builder.Append("(?:");
            bool separate = false;
            foreach (DictionaryEntry entry in entries)
            {
                if (separate)
                {
                    builder.Append("|");
                }
                else
                {
                    separate = true;
                }
                builder.Append(entry.Key);
            }
            builder.Append(")");
            return builder.ToString();
        }
        public bool Matches(int id)
        {
            // On passes ids that are absent from the table; Off passes only ids that are present.
            // An Off filter built for id 5 matches 5 and rejects 6.
            if (mode == SwitchState.On)
            {
                return entries != null ? (entries[id] == null) : true;
            }
            else
            {
                return entries != null ? (entries[id] != null) : false;
            }
        }
        /// <summary>
        /// A filterNode carrying an include attribute takes precedence. Otherwise an EmptyTileId
        /// other than -1 gives a single-id Off filter, and failing both it returns null.
        /// </summary>
        public static IdFilter FromElement(XmlElement element, XmlNode filterNode)
        {
            IdFilter result = null;
            if (filterNode != null && filterNode.Attributes["include"] != null)
            {
                result = new IdFilter(filterNode);
            }
            else
            {
                int emptyTileId = ReadIntValue(element, "EmptyTileId");
                if (emptyTileId != -1)
                {
                    result = new IdFilter(emptyTileId, SwitchState.Off);
                }
                else
                {
                    result = null;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns -1 when the child is missing, when it has an "Attribute" child, or when its text
        /// is not an integer, so a stored "-1" looks the same as missing. node must be an
        /// XmlElement or the cast throws.
        /// </summary>
        public static int ReadIntValue(XmlNode node, string name)
        {
            int value = -1;
            XmlElement child = (XmlElement)((XmlElement)node).SelectSingleNode(name);
            if (child != null)
            {
                if (child.SelectSingleNode("Attribute") == null)
                {
                    if (int.TryParse(child.InnerText, out value))
                    {
                        return value;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            return value;
        }
    }
    public class FileList : Collection<string>
    {
        public FileList(string file)
        {
            Add(file);
        }
        public FileList() { }
        /// <summary>
        /// Appends paths from other that are not already present, keeping their order; a null list
        /// is ignored. Matching uses case-sensitive string equality.
        /// </summary>
        public void MergeFrom(FileList other)
        {
            if (other != null)
            {
                foreach (string file in other.Items)
                {
                    if (IndexOf(file) == -1)
                    {
                        Add(file);
                    }
                }
            }
        }
        /// <summary>
        /// Deletes each listed path through FileHelper.DeleteFile but leaves the list itself
        /// unchanged.
        /// </summary>
        public void DeleteFiles()
        {
            foreach (string file in Items)
            {
                nornedex.General.Utilities.FileHelper.DeleteFile(file);
            }
        }
    }
}
