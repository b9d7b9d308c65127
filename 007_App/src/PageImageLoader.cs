/*
 * Turns an XML element, a form host or a file name into a PageImage. Load tries one source in a
 * fixed priority: the host's selected id, then a non-empty file name, then a file attribute on the
 * element. The first two sources go through Resolve. Resolve either picks one of the file entries
 * merged for a connection whose built path exists on disk, or queries the SQLite config store by
 * owner and file name and takes the first row. Any branch that finds nothing returns null.
 */
using System;
using System.Xml;
using App.Configuration;
using App.Files;
using Storage;

namespace App {
    public class PageImageLoader {
        public PageImageLoader() {
        }
        /// <summary>
        /// With no host and no file name, only the element's attribute can produce an image.
        /// </summary>
        public static App.PageImage Load(System.Xml.XmlElement element) {
            return Load(element, null, null);
        }
        public static App.PageImage Load(System.Xml.XmlElement element, IFormHost host, string fileName) {
            string category = StringDecoder.DecodeString(3232);
            string message = StringDecoder.DecodeString(63630);
            bool hasHost = (host != null);
            ViewHelpers.LogInfo(category, message + hasHost.ToString());
            // A host takes priority even when a file name is also given.
            if (host != null) {
                int connectionId = host.SelectedId();
                ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(63711) + connectionId.ToString());
                // Resolve ignores the owner id on its connection branch, so a default Guid is
                // passed.
                return Resolve(connectionId, null, (new Guid()));
            }
            else if (!string.IsNullOrEmpty(fileName)) {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(63774) + fileName);
                // Passing -1 makes Resolve skip the connection lookup and search by file name
                // instead.
                return Resolve(-1, fileName, (new Guid()));
            }
            else {
                // If the attribute is missing or empty, the method falls through to return null.
                string file = XmlHelper.ReadAttribute(element, StringDecoder.DecodeString(63837), null);
                if (!string.IsNullOrEmpty(file)) {
                    // The attribute value is joined to the images directory with the platform
                    // separator, giving Index -1 and no key.
                    return new PageImage(nornedex.General.Utilities.Misc.GetImagesDirectory() + System.IO.Path.DirectorySeparatorChar.ToString() + file);
                }
            }
            return null;
        }
        /// <summary>
        /// A connectionId of -1 selects the file-name branch; any other value takes the connection
        /// branch and ignores fileName.
        /// </summary>
        public static App.PageImage Resolve(int connectionId, string fileName, System.Guid ownerId) {
            if (connectionId != -1) {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(63866) + connectionId.ToString());
                System.Collections.ObjectModel.Collection<FileEntry> entries = nornedex.General.Forms.ConfiguredApplication.Instance.Store.ConfigStore.MergeEntriesByName(StringDecoder.DecodeString(63949), connectionId);
                System.Text.StringBuilder log = new System.Text.StringBuilder();
                // A null or empty entry collection falls through to the final return null.
                if (entries != null) {
                    if (entries.Count > 0) {
                        // A single entry is returned without checking that its file exists on
                        // disk.
                        if (entries.Count == 1) {
                            FileEntry entry = entries[0];
                            string entryName = entry.FileName;
                            string entryPrefix = StringDecoder.DecodeString(3782);
                            System.Guid entryId = entry.Id;
                            // A stored file is named from the entry's file name plus a fixed
                            // prefix and its Guid, under the data directory. The same derivation
                            // is repeated below for each candidate and for the winner.
                            string builtName = nornedex.General.Utilities.Misc.BuildFileName(entryName, entryPrefix + entryId.ToString());
                            string fullPath = nornedex.General.Utilities.Misc.CombinePath(nornedex.General.Forms.ConfiguredApplication.Instance.DataDirectory, builtName);
                            return new PageImage(fullPath, entry.Id, connectionId);
                        }
                        else {
                            // Two per-connection settings steer the choice: one preferred file
                            // name, and a semicolon-separated list of names that are excluded
                            // below.
                            string defaultFile = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetSetting(connectionId, StringDecoder.DecodeString(63954));
                            string defaultFiles = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetSetting(connectionId, StringDecoder.DecodeString(63991));
                            System.Collections.Generic.List<string> defaultFileList = null;
                            if (defaultFiles != null) {
                                // Split always returns at least one element, so any non-null
                                // setting builds the list.
                                if (defaultFiles.Split(';').Length > 0) {
                                    defaultFileList = new System.Collections.Generic.List<string>(defaultFiles.Split(';'));
                                    log.AppendLine(StringDecoder.DecodeString(64028) + defaultFiles);
                                }
                            }
                            if (defaultFile != null) { log.AppendLine(StringDecoder.DecodeString(64047) + defaultFile);}
                            log.AppendLine(StringDecoder.DecodeString(64066) + entries.Count.ToString());
                            FileEntry best = null;
                            for (int i = 0; i < entries.Count; i++) {

                                FileEntry current = entries[i];
                                string currentName = current.FileName;
                                string currentPrefix = StringDecoder.DecodeString(3782);
                                System.Guid currentId = current.Id;
                                string currentBuiltName = nornedex.General.Utilities.Misc.BuildFileName(currentName, currentPrefix + currentId.ToString());
                                string currentPath = nornedex.General.Utilities.Misc.CombinePath(nornedex.General.Forms.ConfiguredApplication.Instance.DataDirectory, currentBuiltName);
                                log.AppendLine(StringDecoder.DecodeString(64079) + current.FileName);
                                // An entry with the preferred name wins at once, but only if its
                                // file exists. Otherwise it still competes below.
                                if(defaultFile != null) { 
                                    if (!string.IsNullOrEmpty(defaultFile)) { 
                                        if (current.FileName == defaultFile) {
                                            if (System.IO.File.Exists(currentPath)) {
                                                return new PageImage(currentPath, current.Id, connectionId);
                                            }
                                        }
                                    }
                                }
                                // An entry is skipped if its file is missing, its lower-cased name
                                // contains a fixed marker, or its name is in the exclusion list.
                                if (!System.IO.File.Exists(currentPath) || (current.FileName.ToLower().Contains(StringDecoder.DecodeString(64096)) || ((defaultFileList != null) && (defaultFileList.Contains(current.FileName))))) {
                                    log.AppendLine(StringDecoder.DecodeString(64107) + entries[i].FileName + StringDecoder.DecodeString(5076));
                                }
                                else {
                                    // Among the remaining entries the longest file name wins, and
                                    // a tie keeps the earlier entry. For example, with usable
                                    // names of 8 and 12 characters, the 12-character entry is
                                    // kept.
                                    if ((best == null) || (current.FileName.Length > best.FileName.Length)) {
                                        best = current;
                                    }
                                }
                            }
                            // When no entry is usable, the method returns null and the accumulated
                            // log is never written.
                            if (best == null) {
                                return null;
                            }
                            string bestName = best.FileName;
                            string bestPrefix = StringDecoder.DecodeString(3782);
                            System.Guid bestId = best.Id;
                            string bestBuiltName = nornedex.General.Utilities.Misc.BuildFileName(bestName, bestPrefix + bestId.ToString());
                            string bestPath = nornedex.General.Utilities.Misc.CombinePath(nornedex.General.Forms.ConfiguredApplication.Instance.DataDirectory, bestBuiltName);
                            // The selection log is emitted only on this success path.
                            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(64128) + log);
                            return new PageImage(bestPath, best.Id, connectionId);
                        }
                    }
                }
            }
            else {
                if (!string.IsNullOrEmpty(fileName)) {
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(64157) + fileName);
                    // The command is built from the owner id and file name with fixed 0 and -1
                    // arguments. The using blocks dispose both the command and the reader even on
                    // the early return inside the loop.
                    using (Mono.Data.Sqlite.SqliteCommand command = nornedex.General.Forms.ConfiguredApplication.Instance.Store.ConfigStore.CreateSaveCommand(ownerId, fileName, 0, -1)) {
                        using (Mono.Data.Sqlite.SqliteDataReader reader = command.ExecuteReader()) {
                            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(64244));
                            // Only the first row is used. Its id column, read as a long, becomes
                            // the file name under the storage path of the data directory.
                            while (reader.Read()) {
                                long recordId = SqliteStore.ToInt64(reader[StringDecoder.DecodeString(3934)]);
                                string imagePath = nornedex.General.Utilities.Misc.BuildFilePath(nornedex.General.Utilities.Misc.GetStoragePath(nornedex.General.Forms.ConfiguredApplication.theApp.DataDirectory), recordId.ToString());
                                ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(64321) + imagePath);
                                // The result carries the searched file name as Key and has Index
                                // -1.
                                return new PageImage(imagePath, fileName);
                            }
                            // A query with no rows yields no image.
                            return null;
                        }
                    }
                }
                // Reached when connectionId is -1 and fileName is null or empty; it logs and then
                // returns null.
                ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(64412));
                
            }          
            // The connection branch also ends here when its entry lookup returned null or nothing.
            return null;
        }
    }
}
