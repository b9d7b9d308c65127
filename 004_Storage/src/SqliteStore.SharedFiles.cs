/*
 * Builds and runs SQLite commands against SharedFiles, its link tables SharedFilesVirtualSets and
 * SharedFilesCFGUIDs, Compilations and CompilationVirtualSets. Some methods run their command at
 * once and dispose it. Others return a command that has not been run, and the caller must execute
 * and dispose it. GetPageRecord maps one SharedFiles row into a CacheItem and then hands it to
 * ReadRecordValues for the values kept in the row's XML; SaveRecord reuses GetPageRecord. The
 * finder methods build SQL text from their arguments and return the first randomly ordered row
 * that passes their filters, or null.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Xml;
using nornedex.General.Utilities;
using App.Configuration;
using App.Files;

namespace Storage
{
    public partial class SqliteStore : IDisposable, IQueryCache
    {
        /// <summary>
        /// Returns a prepared but unexecuted command that deletes every SharedFiles row whose year
        /// column equals lookupId, which is bound as a Guid parameter; the caller runs and disposes
        /// it.
        /// </summary>
        public Mono.Data.Sqlite.SqliteCommand BuildLookupCommand(Guid lookupId)
        {
            var sql = string.Format("DELETE FROM SharedFiles WHERE year=@year;");
            Mono.Data.Sqlite.SqliteCommand command = CreateCommand(sql);
            AddGuidParameter(command, "@year", lookupId);
            command.Prepare();
            return command;
        }

        /// <summary>
        /// The new Guid is returned even when CreateUpsertCommand gives null and nothing is
        /// executed, so the result alone does not show whether a row was written.
        /// </summary>
        public Guid InsertObject(int parentId, Guid ownerId, string name, string value, ContextInfo context, Hashtable attributes)
        {
            var id = Guid.NewGuid();
            using (var command = CreateUpsertCommand(id, parentId, ownerId, name, value, context, attributes))
            {
                if (command != null)
                {
                    int affected = command.ExecuteNonQuery();
                }
            }

            return id;
        }

        /// <summary>
        /// Fills the CacheItem only from the first row with this id; with no matching row the item
        /// keeps whatever its constructor set, and ReadRecordValues is not called.
        /// </summary>
        public CacheItem GetPageRecord(int pageId)
        {
            var page = new CacheItem(pageId);
            using (var command = CreatePageQueryCommand(pageId))
            using (var reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    // Columns map to members under other names: Width to ParentIndex, Height to
                    // LastPage, LostClips to FirstPage, Colours to Modified and Images to
                    // Document.
                    page.ParentIndex = ToInt32(reader["Width"]);
                    page.LastPage = ToInt32(reader["Height"]);
                    page.FirstPage = ToInt32(reader["LostClips"]);
                    page.Modified = ToDateTime(reader["Colours"]);
                    page.Document = ToXmlDocument(reader["Images"]);
                    // ClipHeight and ClipAdjustment may be NULL, and a NULL becomes -1, the same
                    // missing marker that ReadRecordInt uses.
                    page.Version = reader["ClipHeight"] == DBNull.Value ? -1 : ToInt32(reader["ClipHeight"]);
                    page.Revision = reader["ClipAdjustment"] == DBNull.Value ? -1 : ToInt32(reader["ClipAdjustment"]);
                    // Must come after Document is set, since ReadRecordValues takes its root
                    // element from it.
                    ReadRecordValues(page);
                }
            }

            return page;
        }

        /// <summary>
        /// The record's own values are attributes of the root of its XML, as the repository reads
        /// and writes a record's values (GetRecordValue, SetRecordValue), each under the name of
        /// its member; one the XML lacks is -1, Guid.Empty or the empty string.
        /// </summary>
        private static void ReadRecordValues(CacheItem page)
        {
            // Element is stored on the page as well as read here; when Document is null, every
            // member below gets its missing value.
            page.Element = page.Document == null ? null : page.Document.DocumentElement;
            page.AccountId = ReadRecordInt(page.Element, "AccountId");
            page.AuditId = ReadRecordInt(page.Element, "AuditId");
            page.AuditWorkListingId = ReadRecordInt(page.Element, "AuditWorkListingId");
            page.CategoryId = ReadRecordInt(page.Element, "CategoryId");
            // Text members use GetAttribute directly, which yields an empty string for an absent
            // attribute.
            page.Code = page.Element == null ? "" : page.Element.GetAttribute("Code");
            page.ConditionListId = ReadRecordInt(page.Element, "ConditionListId");
            page.Description = page.Element == null ? "" : page.Element.GetAttribute("Description");
            page.Key = ReadRecordInt(page.Element, "Key");
            page.ListId = ReadRecordInt(page.Element, "ListId");
            page.OwnerId = ReadRecordInt(page.Element, "OwnerId");
            page.PageId = ReadRecordInt(page.Element, "PageId");
            page.PageXmlId = ReadRecordInt(page.Element, "PageXmlId");
            // Only a null Element gives Guid.Empty directly here; otherwise the attribute text,
            // possibly empty, goes through ToGuid.
            page.PrimaryKey = page.Element == null ? Guid.Empty : ToGuid(page.Element.GetAttribute("PrimaryKey"));
            page.SecondaryId = ReadRecordInt(page.Element, "SecondaryId");
            page.SecondaryKey = page.Element == null ? Guid.Empty : ToGuid(page.Element.GetAttribute("SecondaryKey"));
            page.Sequence = ReadRecordInt(page.Element, "Sequence");
            page.SourceId = ReadRecordInt(page.Element, "SourceId");
            page.StatusId = ReadRecordInt(page.Element, "StatusId");
            page.Tag = ReadRecordInt(page.Element, "Tag");
            page.TemplateId = ReadRecordInt(page.Element, "TemplateId");
            page.TertiaryKey = page.Element == null ? Guid.Empty : ToGuid(page.Element.GetAttribute("TertiaryKey"));
        }

        /// <summary>
        /// Gives -1 when root is null or lacks the attribute; an attribute that is present but
        /// empty still goes to ToInt32.
        /// </summary>
        private static int ReadRecordInt(XmlElement root, string name)
        {
            return root == null || !root.HasAttribute(name) ? -1 : ToInt32(root.GetAttribute(name));
        }

        /// <summary>
        /// Prepared select of the whole SharedFiles row for one integer id, with the id bound as a
        /// parameter; GetPageRecord disposes it after reading.
        /// </summary>
        private Mono.Data.Sqlite.SqliteCommand CreatePageQueryCommand(int pageId)
        {
            var command = CreateCommand("SELECT * FROM SharedFiles WHERE id=@id;");
            AddInt32Parameter(command, "@id", pageId);
            command.Prepare();
            return command;
        }

        /// <summary>
        /// Returns an unprepared command deleting every SharedFiles row with FileExists=0; the
        /// caller executes and disposes it.
        /// </summary>
        public Mono.Data.Sqlite.SqliteCommand CreateRootCommand()
        {
            var sql = "DELETE FROM SharedFiles WHERE FileExists=0;";
            return CreateCommand(sql);
        }

        public void RunMaintenanceScript()
        {
            // The UPDATE has no WHERE clause, so LastPlayed is cleared on every row.
            var sql = "UPDATE SharedFiles SET LastPlayed=null;";
            using (var command = CreateCommand(sql))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Differs from AppendXmlDocument only in the last argument to CreateInsertPageCommand: -1
        /// here, 1 there. Both return the Guid generated for the new row.
        /// </summary>
        public Guid InsertXmlDocument(XmlDocument document, int parentId)
        {
            var id = Guid.NewGuid();
            using (var command = CreateInsertPageCommand(document, parentId, id, -1))
            {
                command.ExecuteNonQuery();
            }

            return id;
        }

        public Guid AppendXmlDocument(XmlDocument document, int parentId)
        {
            var id = Guid.NewGuid();
            using (var command = CreateInsertPageCommand(document, parentId, id, 1))
            {
                var affected = command.ExecuteNonQuery();
            }

            return id;
        }

        public Mono.Data.Sqlite.SqliteCommand CreateNodeByIdCommand(int nodeId)
        {
            // nodeId is an int formatted into the text, so the command deletes exactly the row
            // with that id; it is returned unexecuted.
            var sql = string.Format("DELETE FROM SharedFiles WHERE id={0};", nodeId);
            return CreateCommand(sql);
        }

        /// <summary>
        /// The flags choose the clauses. With both flags false the result is "WHERE compilation_id
        /// = 5" for id 5. With only replacementsOnly set it is "WHERE enable_replacements = 1",
        /// with no compilation filter. With ftpOnly set, whatever replacementsOnly is, the
        /// compilation_id, FtpSource = 1 and enable_replacements = 1 clauses all apply.
        /// </summary>
        public Mono.Data.Sqlite.SqliteCommand BuildFilteredCommand(int compilationId, bool replacementsOnly, bool ftpOnly)
        {
            string filter = "";
            if (ftpOnly || !replacementsOnly)
            {
                filter += string.Format("WHERE compilation_id = {0}\n", compilationId);
            }

            if (ftpOnly)
            {
                filter += "AND FtpSource = 1\n";
            }

            if (ftpOnly || replacementsOnly)
            {
                // filter is still empty here only when replacementsOnly is true and ftpOnly is
                // false, so that is the one case that starts with WHERE.
                filter += (filter.Length == 0 ? "WHERE" : "AND") + " enable_replacements = 1\n";
            }

            // Each clause ends in a newline, so the parts stack under FROM; path comes back
            // aliased as FileReplacementPath.
            var sql =
$@"SELECT path AS [FileReplacementPath]
FROM Compilations
{filter}";
            return CreateCommand(sql);
        }

        public void ExecuteSettingUpdate(string sql, string fileName, Guid lastPlayed)
        {
            using (var command = CreateCommand(sql))
            {
                AddTextParameter(command, "@file_name", fileName);
                if (lastPlayed != Guid.Empty)
                {
                    AddGuidParameter(command, "@lastPlayed", lastPlayed);
                }

                command.Prepare();
                var affected = command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads the row through GetPageRecord and writes its Modified value back to Colours, the
        /// column Modified was read from, so an existing row's value makes a round trip through
        /// ToDateTime and the date-time parameter.
        /// </summary>
        public void SaveRecord(int recordId)
        {
            var page = GetPageRecord(recordId);
            var sql = "UPDATE SharedFiles SET Colours=@colours WHERE id=@id;";
            using (var command = CreateCommand(sql))
            {
                AddDateTimeParameter(command, "@colours", page.Modified);
                AddInt32Parameter(command, "@id", recordId);
                command.Prepare();
                var affected = command.ExecuteNonQuery();
            }
        }

        public void SetPageVisibility(Guid pageId, bool exclude)
        {
            // Visibility and status share ApplyPageStatus and differ only in the Favourite value
            // written: 0 here, 1 in SetPageStatus.
            ApplyPageStatus(pageId, exclude, 0);
        }

        public void SetPageStatus(Guid pageId, bool exclude)
        {
            ApplyPageStatus(pageId, exclude, 1);
        }

        public void ApplyPageStatus(Guid pageId, bool exclude, int status)
        {
            var negation = exclude ? "NOT " : "";
            using (var command = CreateCommand(string.Format("UPDATE SharedFiles SET Favourite={1} WHERE id {0}IN (SELECT id FROM SharedFiles WHERE id {0}IN (SELECT SharedFiles_id FROM SharedFilesVirtualSets WHERE VirtualSets_id=@id) AND Favourite {2} {1});", negation, status, exclude ? "!=" : "=")))
            {
                AddGuidParameter(command, "@id", pageId);
                command.Prepare();
                var affected = command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads every CompilationVirtualSets row. Rows named "VirtualSet" are dropped, and
        /// "Compilation" rows get "-" plus their id appended to name_code. The string and int casts
        /// throw if a column holds NULL.
        /// </summary>
        public Collection<ExtendedValue> GetCatalogEntries()
        {
            var entries = new Collection<ExtendedValue>();
            using (var command = CreateCommand("SELECT * FROM CompilationVirtualSets;"))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var id = ToGuid(reader["id"]);
                    var name = (string)reader["name"];
                    var containerType = (int)reader["containerType"];
                    var nameCode = (string)reader["name_code"];
                    if (name == "Compilation")
                    {
                        nameCode = Misc.AppendSuffix(nameCode, "-" + id.ToString());
                    }

                    if (name != "VirtualSet")
                    {
                        entries.Add(new ExtendedValue(id, nameCode, name, containerType));
                    }
                }
            }

            return entries;
        }

        public IdentifiedValue FindNamedEntry(XmlElement element, string columnName, int value, SqlLogCallback log, bool excludeSquare)
        {
            // columnName and value are written into the text. Only rows with enable_replacements =
            // 1 and FtpSource = 0 qualify, and at most 100 of them are read in random order.
            var sql = string.Format("SELECT SharedFiles.* FROM Compilations INNER JOIN SharedFiles ON id = compilation_id WHERE {0} = {1} AND enable_replacements = 1 AND FtpSource = 0", columnName, value);
            if (excludeSquare)
            {
                // Skips rows whose CFGUID is linked to any 100 by 100 file with FtpSource 0.
                sql += " AND CFGUID NOT IN (SELECT SharedFilesCFGUIDs.CFGUID FROM SharedFilesCFGUIDs INNER JOIN SharedFiles ON SharedFiles.id = SharedFilesCFGUIDs.SharedFiles_id INNER JOIN Compilations ON Compilations.id = compilation_id WHERE width = 100 AND height = 100 AND FtpSource = 0)";
            }
            else
            {
                // Drops any row whose width or height is 100, not only the square ones.
                sql += " AND width != 100 AND height != 100";
            }

            sql += " ORDER BY RANDOM() LIMIT 100";
            using (var command = CreateCommand(sql))
            {
                // The callback receives the full SQL text before it runs.
                if (log != null)
                {
                    log(command.CommandText);
                }

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var id = ToGuid(reader["id"]);
                        var nameCode = (string)reader["name_code"];
                        // These tests compare columnName rather than a row value, so the suffix,
                        // or the skip below, applies to every row or to none.
                        if (columnName == "Compilation")
                        {
                            nameCode = Misc.AppendSuffix(nameCode, "-" + id.ToString());
                        }

                        if (columnName == "VirtualSet")
                        {
                            // Reads Compilation_id from the element's Attributes child. A row
                            // whose name_code contains it is skipped, and a missing or empty value
                            // skips nothing.
                            var compilationId = XmlHelper.ReadAttribute(element == null ? null : (XmlElement)element.SelectSingleNode("Attributes"), "Compilation_id", "");
                            if (!string.IsNullOrEmpty(compilationId) && nameCode.Contains(compilationId))
                            {
                                continue;
                            }
                        }

                        return new IdentifiedValue(id, nameCode);
                    }
                }
            }

            // Reached when no row was read or every row read was skipped.
            return null;
        }

        /// <summary>
        /// exclude turns on everything optional: NOT before FtpSource = 1, the criteria.Summary
        /// condition with a NULL fallback on columnName, and width, height and flag filters.
        /// Without it the query is just FtpSource = 1 rows.
        /// </summary>
        public IdentifiedValue FindFilteredEntry(bool exclude, XmlElement element, string columnName, SqliteStore.EntryCriteria criteria, SqlLogCallback log)
        {
            var negation = exclude ? "NOT " : "";
            var condition = exclude ? string.Format(" AND (SharedFiles." + columnName + " IS NULL OR {0})", criteria.Summary) : "";
            if (exclude)
            {
                condition += " AND width != 100 AND height != 100";
            }

            // In SQLite, "LIMIT 1, 10" means offset 1 and count 10, so the first randomly ordered
            // row is passed over and at most ten are read.
            using (var command = CreateCommand(string.Format(@"
SELECT SharedFiles.* FROM Compilations INNER JOIN SharedFiles ON id = compilation_id WHERE {0}FtpSource = 1
{1} {2}
ORDER BY RANDOM() LIMIT 1, 10
", negation, condition, exclude ? " AND (width IS NULL OR width = 0) AND (SharedFiles.height IS NULL OR SharedFiles.height = 0) AND rhythmOn = 0 AND melodyOn = 0 AND logOn = 0 AND polyOn = 0" : "")))
            {
                if (exclude)
                {
                    // The date parameters are bound only when Summary has text and the date is not
                    // its sentinel (MaxValue for ValidFrom, MinValue for ValidTo), so the Summary
                    // text must match what gets bound.
                    if (!string.IsNullOrEmpty(criteria.Summary))
                    {
                        if (criteria.ValidFrom != DateTime.MaxValue)
                        {
                            AddDateTimeParameter(command, "@plusDate", criteria.ValidFrom);
                        }

                        if (criteria.ValidTo != DateTime.MinValue)
                        {
                            AddDateTimeParameter(command, "@minusDate", criteria.ValidTo);
                        }
                    }
                }

                if (log != null)
                {
                    log(command.CommandText);
                }

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var id = ToGuid(reader["id"]);
                        var nameCode = (string)reader["name_code"];
                        // The name checks and the Compilation_id skip, which work as in
                        // FindNamedEntry, apply only when exclude is set; otherwise the first row
                        // read is returned.
                        if (exclude)
                        {
                            var name = (string)reader["name"];
                            if (name == "Compilation")
                            {
                                nameCode = Misc.AppendSuffix(nameCode, "-" + id.ToString());
                            }

                            if (name == "VirtualSet")
                            {
                                var compilationId = XmlHelper.ReadAttribute(element == null ? null : (XmlElement)element.SelectSingleNode("Attributes"), "Compilation_id", "");
                                if (!string.IsNullOrEmpty(compilationId) && nameCode.Contains(compilationId))
                                {
                                    continue;
                                }
                            }
                        }

                        return new IdentifiedValue(id, nameCode);
                    }
                }
            }

            return null;
        }

        public Collection<FileEntry> GetChildEntries(int setId)
        {
            // Every link row for this virtual set; setId is an int written into the text.
            return QueryEntries("SELECT * FROM SharedFilesVirtualSets WHERE VirtualSets_id=" + setId.ToString());
        }

        public Collection<FileEntry> GetChildEntriesForOwner(Guid ownerId, int setId)
        {
            // Keeps only the set's links whose SharedFiles_id is not an id in
            // CompilationVirtualSets.
            return QueryEntries("SELECT * FROM SharedFilesVirtualSets WHERE VirtualSets_id=" + setId.ToString() + " AND SharedFiles_id NOT IN (SELECT id FROM CompilationVirtualSets)");
        }

        /// <summary>
        /// columnName is a whole condition placed after WHERE in the VirtualSets subquery. A value
        /// of -1 means no SharedFiles_id is left out.
        /// </summary>
        public Collection<FileEntry> GetEntriesByName(string columnName, int value)
        {
            var sql = string.Format("SELECT * FROM SharedFilesVirtualSets WHERE VirtualSets_id IN (select id FROM VirtualSets WHERE {0} AND enable_replacements = 1)", columnName);
            if (value != -1)
            {
                sql = sql + " and SharedFiles_id != " + value.ToString();
            }

            return QueryEntries(sql);
        }

        public Collection<FileEntry> QueryEntriesByName(string columnName, int value)
        {
            // Selects link rows that share a CFGUID with any row meeting the columnName condition,
            // with -1 again meaning no exclusion.
            var sql = string.Format("SELECT * FROM SharedFilesCFGUIDs WHERE CFGUID IN (select CFGUID FROM SharedFilesCFGUIDs WHERE {0})", columnName);
            if (value != -1)
            {
                sql = sql + " and SharedFiles_id != " + value.ToString();
            }

            return QueryEntries(sql);
        }

        /// <summary>
        /// Appends the CFGUID matches to the virtual set matches in order, into the first query's
        /// collection; an entry found by both queries appears twice.
        /// </summary>
        public Collection<FileEntry> MergeEntriesByName(string columnName, int value)
        {
            var entries = GetEntriesByName(columnName, value);
            foreach (var entry in QueryEntriesByName(columnName, value))
            {
                entries.Add(entry);
            }
            return entries;
        }
    }
}
