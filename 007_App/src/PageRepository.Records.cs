/*
 * Reads and maintains records, settings, documents and categories held in a SQLite store reached
 * through the shared database field, taking every SQL text, column name and parameter name from
 * StringDecoder.DecodeString. Record lookups turn the first result row into an ItemRecord2: they
 * read its name and XML columns, parse the XML, and convert it into a property table.
 * PrepareStorage chains several members together: it checks a row count and whether the record
 * exists, then restores each child file entry from a folder into the store and marks that entry.
 * The counting, purging and resetting methods run fixed statements in sequence, and most remaining
 * members forward straight to the database object.
 */
namespace App
{
    using System;
    using Mono.Data.Sqlite;
    using System.Collections;
    using System.Collections.ObjectModel;
    using nornedex.General.Forms;
    using nornedex.General.Utilities;
    using System.IO;
    using System.Xml;
    using App.Configuration;
    using App.Files;
    using Storage;

    public partial class PageRepository : IDocumentStore, IDocumentCache
    {
        // Methods
        internal Hashtable ReadAttributes(CacheItem item)
        {
            // A null item yields an empty table. For each element matched by the decoded XPath,
            // only the first of the two attributes that is present is stored, and an element with
            // neither attribute is skipped. Hashtable.Add throws ArgumentException if two matched
            // elements share a name.
            Hashtable hashtable = new Hashtable();
            if (item != null)
            {
                foreach (XmlElement element in item.Document.SelectNodes(StringDecoder.DecodeString(0x1402b)))
                {
                    if (element.HasAttribute(StringDecoder.DecodeString(0x10adc)))
                    {
                        hashtable.Add(element.Name, element.GetAttribute(StringDecoder.DecodeString(0x10adc)));
                        continue;
                    }
                    if (element.HasAttribute(StringDecoder.DecodeString(0x123b5)))
                    {
                        hashtable.Add(element.Name, element.GetAttribute(StringDecoder.DecodeString(0x123b5)));
                    }
                }
            }
            return hashtable;
        }
        public ItemRecord2 FindRecordById(int recordId)
        {
            // The id is appended directly to a decoded SQL prefix, and readId is true, so the
            // returned record has its RecordId filled from the row.
            ItemRecord2 record = QueryRecord(StringDecoder.DecodeString(0x14050)+recordId.ToString(), true);
            if (record != null && record.Properties != null)
            {
                // The id goes into Properties under the decoded key only when that key is absent,
                // so a value already read from the XML is kept.
                if (!record.Properties.ContainsKey(StringDecoder.DecodeString(0x1a69)))
                {
                    record.Properties.Add(StringDecoder.DecodeString(0x1a69), recordId.ToString());
                }
            }
            // FilePath is set only when the application setting is non-empty and BuildPath returns
            // a non-empty path. A null record is returned as null either way.
            if (!string.IsNullOrEmpty(ConfiguredApplication.theApp.AppSettingValue))
            {
                string text1 = BuildPath(StringDecoder.DecodeString(0xf9cd), recordId);
                if (record != null && !string.IsNullOrEmpty(text1))
                {
                    record.FilePath = text1;
                }
            }
            return record;
        }
        internal ItemRecord2 FindRecordByGuid(Guid recordGuid)
        {
            // The GUID is bound as a parameter. ReadRecord takes over the command and disposes it.
            SqliteCommand sqliteCommand1 = database.CreateCommand(StringDecoder.DecodeString(0x140e2));
            database.AddGuidParameter(sqliteCommand1, StringDecoder.DecodeString(0xfe0b), recordGuid);
            return ReadRecord(sqliteCommand1, true);
        }
        private ItemRecord2 ReadRecord(SqliteCommand command, bool readId)
        {
            // Only the first row is read, and null is returned when there are none. A DBNull name
            // becomes "". A DBNull or empty XML column leaves Document unset and passes a null
            // document to GetChildValueTable.
            using (command)
            {
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        XmlDocument document = null;
                        string text1 = reader[StringDecoder.DecodeString(0x111ba)].Equals(DBNull.Value) ? "" : reader[StringDecoder.DecodeString(0x111ba)].ToString();
                        ItemRecord2 record = new ItemRecord2(text1);
                        if (!reader[StringDecoder.DecodeString(0xfc67)].Equals(DBNull.Value))
                        {
                            string text2 = (string)reader[StringDecoder.DecodeString(0xfc67)];
                            if (!string.IsNullOrEmpty(text2))
                            {
                                document = new XmlDocument();
                                // LoadXml throws XmlException on malformed text, and that
                                // exception reaches the caller unhandled.
                                document.LoadXml(text2);
                                record.Document = document;
                            }
                        }
                        record.Properties = XmlHelper.GetChildValueTable(document, text1);
                        if (readId)
                        {
                            record.RecordId = SqliteStore.ToInt32(reader[StringDecoder.DecodeString(0x14192)]);
                        }
                        return record;
                    }
                }
            }
            return null;
        }
        private ItemRecord2 QueryRecord(string sql, bool readId)
        {
            // Same row-to-record mapping as ReadRecord, but the command is built here from raw SQL
            // text. A change to the columns must be made in both methods.
            using (SqliteCommand command = database.CreateCommand(sql))
            {
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        string text1 = !reader[StringDecoder.DecodeString(0x111ba)].Equals(DBNull.Value) ? reader[StringDecoder.DecodeString(0x111ba)].ToString() : "";
                        ItemRecord2 record = new ItemRecord2(text1);
                        XmlDocument document = null;
                        if (!reader[StringDecoder.DecodeString(0xfc67)].Equals(DBNull.Value))
                        {
                            string text2 = (string)reader[StringDecoder.DecodeString(0xfc67)];
                            if (!string.IsNullOrEmpty(text2))
                            {
                                document = new XmlDocument();
                                document.LoadXml(text2);
                                record.Document = document;
                            }
                        }
                        record.Properties = XmlHelper.GetChildValueTable(document, text1);
                        if (readId)
                        {
                            record.RecordId = SqliteStore.ToInt32(reader[StringDecoder.DecodeString(0x14192)]);
                        }
                        return record;
                    }
                }
            }
            return null;
        }
        public bool RecordExists(Guid recordGuid)
        {
            // The GUID's string form is placed between a decoded prefix and suffix. The result
            // comes from one column through ToBoolean, and false is returned when no row is read.
            string text1 = StringDecoder.DecodeString(0x1419f) + recordGuid.ToString() + StringDecoder.DecodeString(0xff45);
            using (SqliteCommand command = database.CreateCommand(text1))
            {
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        return SqliteStore.ToBoolean(reader[StringDecoder.DecodeString(0x10ee7)]);
                    }
                }
            }
            return false;
        }

        internal void PrepareStorage(string folder, Guid formGuid)
        {
            try
            {
                // A count of -1 skips all work. Otherwise the count is passed on to
                // GetChildEntriesForOwner.
                int rowCount = GetRowCount(formGuid);
                if (rowCount != -1)
                {
                    if (this.RecordExists(formGuid))
                    {
                        Collection<FileEntry> collection1 = database.GetChildEntriesForOwner(formGuid, rowCount);
                        if (collection1 != null)
                        {
                            foreach (FileEntry entry in collection1)
                            {
                                // RestoreFile runs before MarkFileExported for each entry. The
                                // entry is marked whether or not RestoreFile saved anything.
                                this.RestoreFile(folder, entry);
                                this.MarkFileExported(entry);
                            }
                        }
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                // Any exception ends the loop, leaving later entries untouched. It is logged with
                // its message only and is not rethrown.
                ViewHelpers.LogInfo(StringDecoder.DecodeString(0xca0), StringDecoder.DecodeString(0x1421a) + ex.Message);
            }
        }
        private void MarkFileExported(FileEntry entry)
        {
            // The entry is matched by its Id, bound as a GUID parameter.
            SqliteCommand sqliteCommand1 = database.CreateCommand(StringDecoder.DecodeString(0x14261));
            database.AddGuidParameter(sqliteCommand1, StringDecoder.DecodeString(0xfe0b), entry.Id);
            database.RunCommand(sqliteCommand1);
        }

        private void RestoreFile(string folder, FileEntry entry)
        {
            string text1 = folder + System.IO.Path.DirectorySeparatorChar.ToString() + entry.FileName;
            // The whole path, folder included, is lower-cased only when the path as given does not
            // exist on disk.
            if (!System.IO.File.Exists(text1))
            {
                text1 = text1.ToLower();
            }
            if (System.IO.File.Exists(text1))
            {
                // The file name is split on '$' and needs at least six parts, with part 0 ignored.
                // For example, "x$n$3$t$<guid>$" gives six parts. Part 2 ("3") is parsed to an
                // int, part 4 to a Guid, and the empty part 5 becomes Guid.Empty. A malformed
                // number or GUID throws FormatException, which PrepareStorage catches.
                string[] text2 = entry.FileName.Split(new char[] { '$' }, StringSplitOptions.None);
                if (text2.GetLength(0) > 5)
                {
                    string text3 = text2[1];
                    string text4 = text2[2];
                    string text5 = text2[3];
                    string text6 = text2[4];
                    string text7 = text2[5];
                    int value = int.Parse(text4);
                    if (SaveBlob(new Guid(text6), text3, FileHelper.ReadAllBytes(text1), value, text5, string.IsNullOrEmpty(text7) ? Guid.Empty : new Guid(text7), true))
                    {
                        // The source file is deleted only when SaveBlob reports success, so a
                        // failed save leaves it on disk.
                        FileHelper.DeleteFile(text1);
                    }
                }
            }
        }

        internal bool HasSetting(int settingId)
        {
            // True only when the measured value is exactly 1. Both 0 and 2 or more give false.
            return database.Measure(StringDecoder.DecodeString(0x14301) + settingId.ToString()) == 1;
        }
        internal void RemoveSetting(int settingId)
        {
            // The id is appended directly to the decoded statement text.
            database.RunNonQuery(StringDecoder.DecodeString(0x14368) + settingId.ToString());
        }
        internal string GetSettingValue(int formId, string key)
        {
            // Passes straight through to the database object, as do the next three methods.
            return database.GetPageField(formId, key);
        }
        internal XmlNodeList GetSettingNodes(int formId, string path)
        {
            return database.GetPageNodes(formId, path);
        }

        internal XmlNodeList GetNodesByGroup(int groupId, string path)
        {
            return database.GetPageNodesByNumber(groupId, path);
        }
        internal CacheItem GetCacheItem(int settingId)
        {
            return database.GetPageRecord(settingId);
        }
        internal int GetPendingCount()
        {
            // The three counts are summed. CountPrimaryRecords calls PurgeStale first, so getting
            // this total also changes stored data.
            int num1 = CountPrimaryRecords();
            int num2 = CountSecondaryRecords();
            int num3 = CountRows();
            return ((num1 + num2) + num3);
        }
        internal int CountPrimaryRecords()
        {
            database.PurgeStale();
            // PurgeStale runs before the measure, so stale rows are excluded from the count.
            return database.Measure(StringDecoder.DecodeString(0x143d5));
        }
        internal int CountSecondaryRecords()
        {
            // The constant 2 is inserted as text between two decoded fragments.
            return database.Measure(StringDecoder.DecodeString(0x14422)+2.ToString()+StringDecoder.DecodeString(0x14489));
        }
        internal int CountDeletedRecords()
        {
            return database.Measure(StringDecoder.DecodeString(0x144f4));
        }
        internal void ResetTables()
        {
            // Four statements run in a fixed order with no enclosing transaction here. A failure
            // partway leaves the earlier statements applied.
            database.RunNonQuery(StringDecoder.DecodeString(0x14539));
            database.RunNonQuery(StringDecoder.DecodeString(0x145a0));
            database.RunNonQuery(StringDecoder.DecodeString(0x145e7));
            database.RunNonQuery(StringDecoder.DecodeString(0x14673));
        }
        internal void PurgeExpiredRecords()
        {
            // Five statements run one after another, and an exception stops the remaining ones.
            database.RunNonQuery(StringDecoder.DecodeString(0x14713));
            database.RunNonQuery(StringDecoder.DecodeString(0x1473c));
            database.RunNonQuery(StringDecoder.DecodeString(0x14787));
            database.RunNonQuery(StringDecoder.DecodeString(0x147d2));
            database.RunNonQuery(StringDecoder.DecodeString(0x14809));
        }
        internal XmlDocument LoadDocument(Guid formGuid)
        {
            SqliteCommand sqliteCommand1 = database.CreateCommand(StringDecoder.DecodeString(0x1484c));
            // This method binds its parameter under a different decoded name from the one used by
            // the other GUID lookups.
            database.AddGuidParameter(sqliteCommand1, StringDecoder.DecodeString(0x1c8d), formGuid);
            return ReadXmlDocument(sqliteCommand1);
        }
        internal bool HasDocument(Guid formGuid)
        {
            // Relies on GetVersion returning its -1 default when no value is read, so a stored
            // version of -1 would also read as absent.
            return GetVersion(formGuid) != -1;
        }
        public int GetVersion(Guid formGuid)
        {
            SqliteCommand sqliteCommand1 = database.CreateCommand(StringDecoder.DecodeString(0x148da));
            database.AddGuidParameter(sqliteCommand1, StringDecoder.DecodeString(0xfe0b), formGuid);
            // -1 is the fallback value when the command yields nothing usable.
            return database.ReadCommandInt(sqliteCommand1, -1);
        }
        internal void DeleteRecord(Guid formGuid)
        {
            SqliteCommand sqliteCommand1 = database.CreateCommand(StringDecoder.DecodeString(0x1495e));
            database.AddGuidParameter(sqliteCommand1, StringDecoder.DecodeString(0xfe0b), formGuid);
            database.RunCommand(sqliteCommand1);
        }
        public void SaveDocument(Guid formGuid, int version, XmlDocument document)
        {
            // The builder may return null, in which case nothing executes. The affected-row count
            // is read but not used.
            using (SqliteCommand sqliteCommand1 = database.CreateUpdateSentDocumentCommand(formGuid, document, version))
            {
                if (sqliteCommand1 != null)
                {
                    int num1 = sqliteCommand1.ExecuteNonQuery();
                }
            }
        }
        internal string ResolveText(int formId, string fieldName)
        {
            // A null name becomes empty, and single quotes are doubled before the name is embedded
            // in SQL text, so O'Neil becomes O''Neil.
            string safeName = (fieldName ?? string.Empty).Replace("'", "''");
            string text1 = database.Lookup(StringDecoder.DecodeString(0x14a24)+formId.ToString()+StringDecoder.DecodeString(0x14aa8)+safeName+StringDecoder.DecodeString(0x14add));
            // The same id and name fragments go into a second lookup with a different prefix. The
            // two results are joined through Misc.BuildFileName, with a decoded string placed
            // before the second one.
            string text2 = database.Lookup(StringDecoder.DecodeString(0x14aea)+formId.ToString()+StringDecoder.DecodeString(0x14aa8)+safeName+StringDecoder.DecodeString(0x14add));
            return Misc.BuildFileName(text1, StringDecoder.DecodeString(0xec6)+text2);
        }
        private string ResolveDefaultText(int recordId)
        {
            // Supplies a decoded default to ResolveTextValue.
            return ResolveTextValue(recordId, StringDecoder.DecodeString(0x14b5f));
        }
        internal string ResolveTextValue(int recordId, string defaultValue)
        {
            // The default is returned when the scalar query produces no value.
            return database.ExecuteScalarOrDefault(StringDecoder.DecodeString(0x10b1d)+recordId.ToString(), defaultValue);
        }
        internal CategoryList LoadCategoryList(int formId)
        {
            // Categories are loaded in two phases. All category rows are read and the reader is
            // closed, then one query per category fills its fields. A category list of n entries
            // therefore costs n + 1 queries.
            CategoryList categories = new CategoryList();
            using (SqliteCommand command = database.CreateCommand(string.Format(StringDecoder.DecodeString(0x14b7c), formId)))
            {
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The direct (string) casts throw InvalidCastException when a column holds
                        // DBNull. ConvertValue handles the third column instead.
                        Category newCategory = new Category(SqliteStore.ToInt32(reader[StringDecoder.DecodeString(0xf5e)]), (string)reader[StringDecoder.DecodeString(0x111ba)], SqliteStore.ConvertValue(reader[StringDecoder.DecodeString(0x14c7c)]));
                        categories.Add(newCategory);
                    }
                }
            }
            foreach (Category category in categories)
            {
                // Each category's Fields is replaced by a new set, so any fields it already had
                // are discarded.
                category.Fields = new CategoryFieldSet();
                using (SqliteCommand command = database.CreateCommand(string.Format(StringDecoder.DecodeString(0x14c97), category.Id)))
                {
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            CategoryField field = new CategoryField(SqliteStore.ToInt32(reader[StringDecoder.DecodeString(0x13069)]), SqliteStore.ToInt32(reader[StringDecoder.DecodeString(0x13080)]), (string)reader[StringDecoder.DecodeString(0x14d51)]);
                            category.Fields.Add(field);
                        }
                    }
                }
            }
            return categories;
        }
    }
}
