/*
 * Handles XML-driven form actions and the export of a shared report. Several handlers read an
 * attribute from an element and then update the application store, keyed on ContextId2, or resolve
 * an item through LocationActivity.ResolveResultByType using negative result-type codes.
 * WriteElementValues sends either path-driven values or name-selected attribute values to an
 * IAttributeWriter. ShareFiles gets its report text either from ParseExportSpec or from
 * BuildReport, writes it to the storage path, and sends it with two fixed-name attachment files.
 * ParseExportSpec writes those same two files, so it has to run before the intent is built for the
 * attachments to be current.
 */
using System;
using System.Collections;
using System.Xml;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using Path = System.IO.Path;
using App.Configuration;
using App.Files;

namespace App
{
    public partial class FormXmlProcessor : IPageProvider
    {
        /// <summary>
        /// When ContextId2 is positive and the attribute is non-empty, stores ContextId2 under
        /// KeySearch plus the attribute value. It returns true even when nothing is written, for
        /// example when ContextId2 is zero or the attribute is missing (the default is the empty
        /// string).
        /// </summary>
        private bool ImportAttachment(XmlElement element)
        {
            if (ContextId2 > 0)
            {
                string key = XmlHelper.ReadAttribute(
                    element, StringDecoder.DecodeString(157647), "");
                if (!string.IsNullOrEmpty(key))
                {
                    ConfiguredApplication.Instance.Store.SetIntValue(
                        ConfiguredApplication.Instance.KeySearch + key,
                        ContextId2);
                }
            }
            return true;
        }

        /// <summary>
        /// Clears an entry written by ImportAttachment by setting it to -1, but only while it still
        /// holds this ContextId2. With ContextId2 7, a stored 7 becomes -1 and a stored 9 is left
        /// alone, so an entry claimed by another context survives.
        /// </summary>
        private bool RemoveAttachment(XmlElement element)
        {
            if (ContextId2 > 0)
            {
                string key = XmlHelper.ReadAttribute(
                    element, StringDecoder.DecodeString(157647), "");
                if (!string.IsNullOrEmpty(key))
                {
                    if (ConfiguredApplication.Instance.Store.GetIntValue(
                            ConfiguredApplication.Instance.KeySearch + key) == ContextId2)
                    {
                        ConfiguredApplication.Instance.Store.SetIntValue(
                            ConfiguredApplication.Instance.KeySearch + key, -1);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A value that cannot be parsed defaults to -1, and only positive indices are resolved.
        /// For example, "3" leads to EvaluateScript with result type -100 and value 3, while "0",
        /// an empty string or "abc" returns false without any lookup.
        /// </summary>
        public bool ValidatePageRange(XmlElement element, LocationActivity activity)
        {
            int pageIndex = ViewHelpers.ParseIntOrDefault(
                ReadValue(StringDecoder.DecodeString(158156), 0, -1),
                -1);
            if (pageIndex > 0)
            {
                return EvaluateScript(element, activity, -100, pageIndex) != null;
            }
            return false;
        }

        /// <summary>
        /// Uses the scalar of the store's last row as the value for result type -101. The returned
        /// flag depends only on that first lookup; the optional second lookup with -102 and the
        /// item's Identifier2 does not change it.
        /// </summary>
        public bool BindPageIndex(XmlElement element, LocationActivity activity)
        {
            int value = -1;
            int functionalRowId = ConfiguredApplication.Instance.Store.GetLastId();
            if (functionalRowId > 0)
            {
                value = ConfiguredApplication.Instance.Store.GetScalarById(functionalRowId);
                ItemBase item = EvaluateScript(element, activity, -101, value);
                if (XmlHelper.GetBoolAttribute(element, StringDecoder.DecodeString(180408), false))
                {
                    ItemBase linkedItem = 
                        EvaluateScript(element, activity, -102, item.Identifier2);
                }
                return item != null;
            }
            return false;
        }

        /// <summary>
        /// Prefers a positive integer field. An integer of zero or less falls through to reading
        /// the same field as a Guid, and an empty Guid means there is nothing to resolve. Either
        /// value is boxed and resolved with result type -102, the same code BindPageIndex uses for
        /// its linked lookup.
        /// </summary>
        public bool BindKeyValue(XmlElement element, LocationActivity activity)
        {
            string fieldName = StringDecoder.DecodeString(75099);
            object value = null;
            int intValue = activity.ParseInt(fieldName);
            if (intValue > 0)
            {
                value = intValue;
            }
            else
            {
                Guid guidValue = activity.ReadGuid(fieldName);
                if (guidValue != Guid.Empty)
                {
                    value = guidValue;
                }
            }
            if (value != null)
            {
                return EvaluateScript(element, activity, -102, value) != null;
            }
            return false;
        }

        /// <summary>
        /// Ignores element and forwards resultType and value to the activity, passing null as the
        /// third argument and this instance as the last one. A null result is what the Bind and
        /// Validate handlers report as failure.
        /// </summary>
        public ItemBase EvaluateScript(XmlElement element, LocationActivity activity, int resultType, object value)
        {
            return activity.ResolveResultByType(resultType, value, null, this);
        }

        /// <summary>
        /// Resets the export flags: not running, but initialized. isActive comes from a boolean
        /// attribute that defaults to false. The method always returns true.
        /// </summary>
        private bool ResetExportState(XmlElement element, LocationActivity activity)
        {
            exportRunning = false;
            exportInitialized = true;
            isActive = XmlHelper.GetBoolAttribute(element, StringDecoder.DecodeString(180445), false);
            return true;
        }

        /// <summary>
        /// -1 is the default for a missing attribute, so it means "no index". Any other value,
        /// including 0 or other negative numbers, is passed to RemoveFileAt for ContextId2.
        /// </summary>
        private bool DetachFileAt(XmlElement element, LocationActivity activity)
        {
            if (ContextId2 > 0)
            {
                int value = XmlHelper.GetIntAttribute(element, StringDecoder.DecodeString(113560), -1);
                if (value != -1)
                {
                    ConfiguredApplication.Instance.Store.RemoveFileAt(ContextId2, value);
                }
            }
            return true;
        }
    
        private bool CanExportFile(string fileName, ArrayList files, string sourcePath, string targetPath, Files.FileList builder, bool overwrite)
        {
            return false;
        }

        /// <summary>
        /// Has two modes. If the path attribute is present, values are read from that path and the
        /// method returns without looking at the node name. Otherwise the node name decides which
        /// attribute supplies the value. Names that match none of the checks write a null value.
        /// </summary>
        private void WriteElementValues(IAttributeWriter writer, XmlNode node, bool isAttribute, string prefix, int index)
        {
            XmlElement element = (XmlElement)node;
            string path = element.GetAttribute(StringDecoder.DecodeString(63451));
            string name = node.Name;
            object value = null;
            if (!string.IsNullOrEmpty(path))
            {
                int num = 1;
                // GetAttribute returns an empty string for a missing attribute, so this comparison
                // is safe without a null check. Lowercasing makes the attribute side of the match
                // case-insensitive.
                if (element.GetAttribute(StringDecoder.DecodeString(63583)).ToLower() == StringDecoder.DecodeString(2359))
                {
                    int num2 = CountNodes(index, path);
                    // A count of 0 or 1 keeps num at 1, so one value is still written for an empty
                    // match. With a count of 3, the calls are value 0, separator, value 1,
                    // separator, value 2, and there is no trailing separator.
                    if (num2 > 1)
                    {
                        num = num2;
                    }
                }
                for (int i = 0; i < num; i++)
                {
                    value = ReadNodeValue(index, path, i);
                    writer.WriteValue(node, isAttribute, prefix, value);
                    if (num > 1 && i != num - 1)
                    {
                        writer.AddSeparator();
                    }
                }
                return;
            }
            if (name == StringDecoder.DecodeString(124998)
                || name == StringDecoder.DecodeString(114774)
                || name == StringDecoder.DecodeString(163044))
            {
                value = element.GetAttribute(StringDecoder.DecodeString(154654));
            }
            else if (name == StringDecoder.DecodeString(163067))
            {
                // This node name takes its value from a template attribute resolved through
                // Context, not from the raw attribute text.
                value = Context.ResolveTemplate(element.GetAttribute(StringDecoder.DecodeString(165866)));
            }
            writer.WriteValue(node, isAttribute, prefix, value);
        }

        public Files.FileList FindSharedFile(string fileName)
        {
            return null;
        }

        /// <summary>
        /// A spec with the recognised prefix is parsed as an export specification; null, empty or
        /// other specs go to BuildReport. Nothing is sent when the storage path is empty, and any
        /// exception is swallowed, so a failure shows nothing to the user.
        /// </summary>
        public void ShareFiles(string spec, LocationActivity activity)
        {
            string e = (!string.IsNullOrEmpty(spec) && spec.StartsWith(StringDecoder.DecodeString(129933))) ?
                             ParseExportSpec(spec, activity) :
                             BuildReport(spec);
            try
            {
                string storagePath = Misc.GetStoragePath(ConfiguredApplication.Instance.DataDirectory);
                if (!string.IsNullOrEmpty(storagePath))
                {
                    string reportPath = Path.Combine(storagePath, StringDecoder.DecodeString(180484));
                    nornedex.General.Utilities.FileHelper.DeleteFile(reportPath);
                    nornedex.General.Utilities.FileHelper.WriteAllText(reportPath, e);
                    // FileProvider resolves URIs only for the authority a provider is registered
                    // under, so this package-name-plus-suffix string has to match that
                    // registration.
                    string packageName = ConfiguredApplication.theApp.Context.PackageName + StringDecoder.DecodeString(3698);
                    Android.Net.Uri reportUri = FileProvider.GetUriForFile(activity, packageName, new Java.IO.File(reportPath));
                    Intent intent = new Intent(StringDecoder.DecodeString(130056));
                    intent.SetPackage(StringDecoder.DecodeString(180505));
                    intent.SetDataAndType(reportUri, StringDecoder.DecodeString(106587));
                    // The receiving app can open the content URI only because of this read grant.
                    intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                    global::System.Collections.Generic.IList<IParcelable> attachments = new global::System.Collections.Generic.List<IParcelable>();
                    // These are the same fixed file names that ParseExportSpec writes the decoded
                    // bitmap and the copied entry to. On the BuildReport path, whatever files
                    // already exist under those names are attached.
                    attachments.Add(FileProvider.GetUriForFile(activity, packageName, new Java.IO.File(Path.Combine(storagePath, StringDecoder.DecodeString(180570)))));
                    attachments.Add(FileProvider.GetUriForFile(activity, packageName, new Java.IO.File(Path.Combine(storagePath, StringDecoder.DecodeString(180587)))));
                    intent.PutParcelableArrayListExtra(StringDecoder.DecodeString(180614), attachments);
                    activity.StartActivity(intent);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The spec is colon-separated: a prefix, a primary id and a secondary id. For example,
        /// "X:12:5" gives result 12 and result2 5. With "X:12:abc", result2 parses to 0 and the
        /// secondary step is skipped. Fewer than three parts, an unparsable primary id or a primary
        /// id of -1 returns an empty string.
        /// </summary>
        public string ParseExportSpec(string spec, LocationActivity activity)
        {
            string[] array = spec.Split(':');
            if (array.GetLength(0) < 3)
            {
                return "";
            }
            int result = -1;
            bool intValue = int.TryParse(array[1], out result);
            if (!intValue || result == -1)
            {
                return "";
            }
            int result2 = -1;
            int.TryParse(array[2], out result2);
            string text = null;
            string text2 = null;
            // Up to three values are tried in order, and the first non-empty one is used as the
            // image source.
            string imageData = ReadValue(StringDecoder.DecodeString(180669), 0, -1);
            if (string.IsNullOrEmpty(imageData))
            {
                imageData = ReadValue(StringDecoder.DecodeString(180696), 0, -1);
            }
            if (string.IsNullOrEmpty(imageData))
            {
                imageData = ReadValue(StringDecoder.DecodeString(180727), 0, -1);
            }
            if (!string.IsNullOrEmpty(imageData))
            {
                try
                {
                    // If decoding yields no bitmap or throws, text stays null and the template
                    // later gets no image entry.
                    Bitmap bitmap = DecodeBitmap(imageData, Color.Firebrick, Color.Black);
                    if (bitmap != null)
                    {
                        text = Path.Combine(Misc.GetStoragePath(ConfiguredApplication.Instance.DataDirectory), StringDecoder.DecodeString(180587));
                        nornedex.General.Utilities.FileHelper.DeleteFile(text);
                        ViewHelpers.SaveBitmap(bitmap, text);
                    }
                }
                catch (System.Exception)
                {
                }
            }
            global::System.Collections.ObjectModel.Collection<FileEntry> entries = null;
            // Only a positive secondary id copies files. Every entry is copied to the same target
            // after deleting it, so the last entry copied is the one that remains.
            if (result2 > 0)
            {
                entries = ConfiguredApplication.Instance.Store.ConfigStore.MergeEntriesByName(StringDecoder.DecodeString(63949), result2);
                if (entries != null)
                {
                    global::System.Collections.Generic.IEnumerator<FileEntry> enumerator = entries.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            FileEntry current = enumerator.Current;
                            string name = Misc.BuildFileName(current.FileName, StringDecoder.DecodeString(3782) + current.Id.ToString());
                            string text4 = Misc.CombinePath(ConfiguredApplication.Instance.DataDirectory, name);
                            string text5 = Misc.GetStoragePath(ConfiguredApplication.Instance.DataDirectory);
                            try
                            {
                                if (!string.IsNullOrEmpty(text5))
                                {
                                    text2 = Path.Combine(text5, StringDecoder.DecodeString(180570));
                                    nornedex.General.Utilities.FileHelper.DeleteFile(text2);
                                    System.IO.File.Copy(text4, text2);
                                }
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            enumerator.Dispose();
                        }
                    }
                }
            }
            // Only the first entry of the primary merge is expanded, because the loop returns on
            // its first pass. A null or empty result gives an empty string.
            entries = ConfiguredApplication.Instance.Store.ConfigStore.MergeEntriesByName(StringDecoder.DecodeString(63949), result);
            if (entries != null)
            {
                foreach (FileEntry current in entries)
                {
                    string name = Misc.BuildFileName(current.FileName, StringDecoder.DecodeString(3782) + current.Id.ToString());
                    byte[] buffer = nornedex.General.Utilities.FileHelper.ReadAllBytes(Misc.CombinePath(ConfiguredApplication.Instance.DataDirectory, name));
                    // The entry's bytes are read as ASCII template text, so any byte above 127
                    // becomes '?'.
                    string text7 = System.Text.Encoding.ASCII.GetString(buffer);
                    // The markers are set before ExpandTemplate, so expansion uses this pair. The
                    // call after expansion puts the other pair back.
                    SetMarkers(StringDecoder.DecodeString(180740), StringDecoder.DecodeString(180745));
                    // The table carries the saved image and the copied secondary file as Base64,
                    // each under its own key. A key is added only when its file path was set
                    // earlier in this method.
                    global::System.Collections.Hashtable hashtable = new global::System.Collections.Hashtable();
                    if (!string.IsNullOrEmpty(text))
                    {
                        byte[] value = nornedex.General.Utilities.FileHelper.ReadAllBytes(text);
                        hashtable.Add(StringDecoder.DecodeString(180750), System.Convert.ToBase64String(value));
                    }
                    if (!string.IsNullOrEmpty(text2))
                    {
                        byte[] value2 = nornedex.General.Utilities.FileHelper.ReadAllBytes(text2);
                        hashtable.Add(StringDecoder.DecodeString(180765), System.Convert.ToBase64String(value2));
                    }
                    string text8 = ExpandTemplate(text7, hashtable, activity, null);
                    SetMarkers(StringDecoder.DecodeString(96932), StringDecoder.DecodeString(96932));
                    return text8;
                }
            }
            return "";
        }

        public Files.FileList OpenSharedFile(string fileName, string mode)
        {
            return null;
        }
    }
}
