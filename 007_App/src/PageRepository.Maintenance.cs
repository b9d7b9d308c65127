/*
 * Maintenance, query and XML-building helpers for a repository that works through a SQLite
 * connection held in the shared `database` field. Most methods pass decoded command text,
 * sometimes with an id appended or formatted in, to that field's helpers: Measure returns one
 * integer, Lookup returns one string, and RunNonQuery or RunCommand execute a statement. Other
 * methods read rows directly through a SqliteCommand and SqliteDataReader. The import walks files
 * under external storage and stores each selected element with a new Guid. The builders assemble
 * request, location, upload and assignment documents from fixed templates, and BackupDatabase
 * leaves the shared connection closed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Xml;
using Mono.Data.Sqlite;
using App.Configuration;
using Storage;

namespace App
{
    public partial class PageRepository : IDocumentStore, IDocumentCache
    {
        /// <summary>
        /// The id is appended as decimal text to the decoded text, so id 42 appends "42", and
        /// Measure's integer is returned unchanged.
        /// </summary>
        internal int GetScalarById(int id)
        {
            return this.database.Measure(StringDecoder.DecodeString(85354) + id);
        }

        /// <summary>
        /// ResolveDefaultText must return well-formed XML; LoadXml throws XmlException on malformed
        /// text, and no partial document is returned.
        /// </summary>
        internal XmlDocument LoadPopupTemplate(int id)
        {
            string xml = this.ResolveDefaultText(id);
            var document = new XmlDocument();
            document.LoadXml(xml);
            return document;
        }

        /// <summary>
        /// The id-specific command is disposed as soon as it has run. The second fixed statement
        /// runs only if ExecuteNonQuery did not throw, because an exception leaves the method
        /// before it.
        /// </summary>
        internal void DeleteById(int id)
        {
            using (SqliteCommand command = this.database.CreateNodeByIdCommand(id))
            {
                command.ExecuteNonQuery();
            }
            this.database.RunNonQuery(StringDecoder.DecodeString(85449));
        }

        internal void UpdateField(string fieldName, string fieldValue)
        {
            // fieldName and fieldValue are substituted verbatim into placeholders {0} and {1} of
            // the decoded format text.
            string sql = string.Format(StringDecoder.DecodeString(85627), fieldName, fieldValue);
            this.database.RunNonQuery(sql);
        }

        internal void ResetData()
        {
            this.database.RunNonQuery(StringDecoder.DecodeString(85789));
        }

        internal void DropTables()
        {
            this.database.RunNonQuery(StringDecoder.DecodeString(85802));
        }

        /// <summary>
        /// Appends each row's first column on its own line, so three rows give three lines each
        /// ending in Environment.NewLine. No rows gives an empty string, and a DBNull column gives
        /// an empty line.
        /// </summary>
        internal string ReadLinesJoined()
        {
            StringBuilder builder = new StringBuilder();
            using (SqliteCommand command = this.database.CreateCommand(StringDecoder.DecodeString(85817)))
            {
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        builder.AppendLine(reader[0].ToString());
                    }
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns false when the external storage path is null or empty, or when any exception
        /// escapes the outer try, such as a settings read, the clear step, directory enumeration or
        /// a file failing to load. Failures storing a single element are logged and skipped, so
        /// true means every file was read, not that every element was stored.
        /// </summary>
        internal bool ImportXmlFiles(XmlElement settings)
        {
            string storagePath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
            if (!string.IsNullOrEmpty(storagePath))
            {
                try
                {
                    // The second decoded string is the default pattern used when the settings
                    // attribute is absent; both flags default to false.
                    string searchPattern = XmlHelper.ReadAttribute(settings, StringDecoder.DecodeString(85862), StringDecoder.DecodeString(85893));
                    bool importFlag = XmlHelper.GetBoolAttribute(settings, StringDecoder.DecodeString(85916), false);
                    bool clearExisting = XmlHelper.GetBoolAttribute(settings, StringDecoder.DecodeString(85951), false);
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(85974) + storagePath);
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(86059) + searchPattern);
                    if (clearExisting)
                    {
                        ViewHelpers.LogInfo(StringDecoder.DecodeString(86104));
                        // The clear statement runs before any file is read, so a later failure
                        // returns false after it has already executed.
                        this.database.RunNonQuery(StringDecoder.DecodeString(86205));
                    }
                    // AllDirectories makes the search recurse through the entire storage root, not
                    // just its top level.
                    foreach (FileInfo file in new DirectoryInfo(storagePath).GetFiles(searchPattern, SearchOption.AllDirectories))
                    {
                        ViewHelpers.LogInfo(StringDecoder.DecodeString(86264) + file.FullName);
                        XmlDocument fileDocument = new XmlDocument();
                        // With a null resolver, Load does not fetch external resources such as
                        // DTDs or entities that a file refers to.
                        fileDocument.XmlResolver = null;
                        fileDocument.Load(file.FullName);
                        foreach (XmlElement element in fileDocument.SelectNodes(StringDecoder.DecodeString(86321)))
                        {
                            // Each selected element gets a fresh Guid and its own XmlDocument
                            // rebuilt from OuterXml, so the stored copy is separate from the
                            // file's document. importFlag is passed through unchanged for every
                            // element.
                            Guid documentGuid = Guid.NewGuid();
                            var document = new XmlDocument();
                            document.LoadXml(element.OuterXml);
                            ViewHelpers.LogInfo(StringDecoder.DecodeString(86340) + element.OuterXml);
                            using (SqliteCommand command = this.database.CreateUpdateReceivedDocumentCommand(documentGuid, document, importFlag))
                            {
                                // This inner catch keeps one failed insert from aborting the
                                // remaining elements and files.
                                try
                                {
                                    ViewHelpers.LogInfo(StringDecoder.DecodeString(86411));
                                    command.ExecuteNonQuery();
                                }
                                catch (Exception exc)
                                {
                                    ViewHelpers.LogInfo(StringDecoder.DecodeString(86476) + exc.Message);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        internal XmlDocument LoadLayoutDocument(int id)
        {
            // The text that Lookup returns for the decoded prefix plus id is handed to ParseXml.
            return ParseXml(this.database.Lookup(StringDecoder.DecodeString(86543) + id));
        }

        internal void BackupDatabase()
        {
            // The shared connection is closed first and is not reopened here. If Copy throws, the
            // delete step is skipped and the original file stays in place.
            this.database.Connection.Close();
            string databasePath = Path.Combine(nornedex.General.Utilities.Misc.GetCurrentDirectory(), StringDecoder.DecodeString(3908));
            string sourcePath = databasePath;
            // The copy goes to the path that BuildTimestampedPath derives from the source, and
            // only then is the original deleted.
            System.IO.File.Copy(sourcePath, nornedex.General.Utilities.Misc.BuildTimestampedPath(sourcePath));
            nornedex.General.Utilities.FileHelper.DeleteFile(databasePath);
        }

        /// <summary>
        /// The caller supplies the full command text. Each row's first column is converted with
        /// SqliteStore.ToInt32, and a query with no rows yields an empty list rather than null.
        /// </summary>
        internal List<int> QueryIntList(string sql)
        {
            List<int> values = new List<int>();
            using (SqliteCommand command = this.database.CreateCommand(sql))
            {
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        values.Add(SqliteStore.ToInt32(reader[0]));
                    }
                }
            }
            return values;
        }

        internal List<int> GetAllIds()
        {
            return this.QueryIntList(StringDecoder.DecodeString(86662));
        }

        internal List<int> GetPendingIds()
        {
            return this.QueryIntList(StringDecoder.DecodeString(86739));
        }

        internal void SetCounter(int value)
        {
            // The value is written under counterKey, the same key GetCounter reads, so the two
            // stay paired through SetIntValue and GetIntValue.
            this.SetIntValue(PageRepository.counterKey, value);
        }

        internal int GetCounter()
        {
            return this.GetIntValue(PageRepository.counterKey);
        }

        internal int CountRows()
        {
            return this.database.Measure(StringDecoder.DecodeString(86788));
        }

        internal bool HasEntry(int id)
        {
            // A count of 1 or more gives true, and 0 gives false.
            return (this.CountById(id) > 0);
        }

        internal int CountById(int id)
        {
            // The id is concatenated between two decoded fragments, and that combined text fills
            // placeholder {0} of a third decoded format string.
            return this.database.Measure(string.Format(StringDecoder.DecodeString(86865), StringDecoder.DecodeString(86976) + id + StringDecoder.DecodeString(3782)));
        }

        internal int GetTotalCount()
        {
            return this.database.Measure(StringDecoder.DecodeString(86993));
        }

        internal int GetMaxId()
        {
            return this.database.Measure(StringDecoder.DecodeString(87094));
        }

        internal int GetMinId()
        {
            return this.database.Measure(StringDecoder.DecodeString(87203));
        }

        internal int CountUnique()
        {
            return this.database.Measure(StringDecoder.DecodeString(87294));
        }

        internal int GetLastId()
        {
            return this.database.Measure(StringDecoder.DecodeString(87375));
        }

        internal void RemoveEntry(int id)
        {
            // The command is built for the id and handed straight to RunCommand.
            this.database.RunCommand(this.database.CreateDeleteByIdCommand(id));
        }

        internal string ResolveCodeName(string code)
        {
            string tableName = null;
            // ToLower uses the current culture. A null code throws NullReferenceException before
            // any comparison.
            string key = code.ToLower();
            if (key == StringDecoder.DecodeString(2305))
            {
                tableName = StringDecoder.DecodeString(87589);
            }
            else if (key == StringDecoder.DecodeString(87456))
            {
                tableName = StringDecoder.DecodeString(87598);
            }
            else if (key == StringDecoder.DecodeString(87465))
            {
                tableName = StringDecoder.DecodeString(87607);
            }
            else if (key == StringDecoder.DecodeString(87474))
            {
                tableName = StringDecoder.DecodeString(87616);
            }
            else if (key == StringDecoder.DecodeString(87483))
            {
                // These two keys resolve to the same table text.
                tableName = StringDecoder.DecodeString(87616);
            }
            else if (key == StringDecoder.DecodeString(87492))
            {
                tableName = StringDecoder.DecodeString(87625);
            }
            else if (key == StringDecoder.DecodeString(87499))
            {
                tableName = StringDecoder.DecodeString(87632);
            }
            else if (key == StringDecoder.DecodeString(87546))
            {
                tableName = StringDecoder.DecodeString(87679);
            }

            // A code matching none of the keys leaves tableName null, so the method returns ""
            // without querying.
            if (!string.IsNullOrEmpty(tableName))
            {
                string sql = string.Format(StringDecoder.DecodeString(87722), tableName);
                return this.database.Lookup(sql);
            }
            return "";
        }

        internal bool IsRadioGroup(int id)
        {
            // Only a result of exactly 1 counts; 0, 2 or any other value gives false.
            return (this.database.Measure(StringDecoder.DecodeString(78380) + id) == 1);
        }

        internal void UpdateRecord(int id, string text, int first, int second, int third)
        {
            // The five values fill placeholders {0} to {4} in the order id, text, first, second,
            // third.
            string sql = string.Format(StringDecoder.DecodeString(87795), new object[] { id, text, first, second, third });
            this.database.RunNonQuery(sql);
        }

        internal void SaveGuid(Guid guid)
        {
            SqliteCommand command = this.database.CreateCommand(StringDecoder.DecodeString(88013));
            // The Guid is bound as a command parameter rather than concatenated into the text.
            this.database.AddGuidParameter(command, StringDecoder.DecodeString(65035), guid);
            this.database.RunCommand(command);
        }

        internal void SaveText(int id, string text)
        {
            this.database.SetLabel(id, text);
        }

        internal void RebuildIndex()
        {
            this.database.RunNonQuery(StringDecoder.DecodeString(88151));
        }

        internal void PurgeCache()
        {
            this.database.RunNonQuery(StringDecoder.DecodeString(88337));
        }

        internal XmlDocument LoadSavedDocument(Guid guid)
        {
            SqliteCommand command = this.database.CreateCommand(StringDecoder.DecodeString(88531));
            // The Guid is bound as a parameter, and ReadXmlDocument runs the command and produces
            // the document.
            this.database.AddGuidParameter(command, StringDecoder.DecodeString(7309), guid);
            return ReadXmlDocument(command);
        }

        internal XmlDocument GetUploadDocument(string name)
        {
            // This stays null when the query returns no rows, so callers receive null rather than
            // an empty document.
            XmlDocument document = null;
            using (SqliteCommand command = this.database.CreateCommand(StringDecoder.DecodeString(88699)))
            {
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The root and its name attribute are created lazily on the first row.
                        // Each row then adds one child holding the first column as an integer
                        // string and the second as text, so three rows give three children.
                        if (document == null)
                        {
                            document = new XmlDocument();
                            var root = document.CreateElement(StringDecoder.DecodeString(88843));
                            root.SetAttribute(StringDecoder.DecodeString(88874), name);
                            document.AppendChild(root);
                        }
                        XmlElement element = XmlHelper.AppendElement(document, document.DocumentElement, StringDecoder.DecodeString(88913));
                        element.SetAttribute(StringDecoder.DecodeString(6761), SqliteStore.ToInt32(reader[0]).ToString());
                        element.SetAttribute(StringDecoder.DecodeString(88932), reader[1].ToString());
                    }
                }
            }
            return document;
        }

        internal XmlDocument BuildRequest(FormXmlProcessor processor, XmlElement content, string name)
        {
            var document = new XmlDocument();
            // Every request starts from the same decoded template root, then gets the name and the
            // processor's three identifiers as attributes.
            document.LoadXml(StringDecoder.DecodeString(88953));
            document.DocumentElement.SetAttribute(StringDecoder.DecodeString(88990), name);
            document.DocumentElement.SetAttribute(StringDecoder.DecodeString(89043), processor.ContextId2.ToString());
            document.DocumentElement.SetAttribute(StringDecoder.DecodeString(69216), processor.Context.SourceId.ToString());
            document.DocumentElement.SetAttribute(StringDecoder.DecodeString(69237), processor.Context.SecondaryId.ToString());
            XmlNode contentNode = document.CreateNode(XmlNodeType.Element, StringDecoder.DecodeString(89066), "");
            // Assigning InnerXml from OuterXml re-parses the whole passed element as a child of
            // the new node inside this document. It does not move or import the original node.
            contentNode.InnerXml = content.OuterXml;
            XmlNode workingNode = document.CreateNode(XmlNodeType.Element, StringDecoder.DecodeString(89087), "");
            // The working node receives the children of the processor's working document, not that
            // document itself.
            workingNode.InnerXml = processor.WorkingDocument.InnerXml;
            // Content is appended before the working node, and BuildRequest and
            // CreateLocationDocument keep the same two-child order.
            document.DocumentElement.AppendChild(contentNode);
            document.DocumentElement.AppendChild(workingNode);
            return document;
        }

        internal XmlDocument CreateLocationDocument(XmlElement content, string name)
        {
            var document = new XmlDocument();
            document.LoadXml(StringDecoder.DecodeString(88953));
            document.DocumentElement.SetAttribute(StringDecoder.DecodeString(88990), name);
            XmlNode contentNode = document.CreateNode(XmlNodeType.Element, StringDecoder.DecodeString(89066), "");
            contentNode.InnerXml = content.OuterXml;
            // Unlike BuildRequest, the working node here is left empty and no processor attributes
            // are set, but both children are still appended.
            XmlNode workingNode = document.CreateNode(XmlNodeType.Element, StringDecoder.DecodeString(89087), "");
            document.DocumentElement.AppendChild(contentNode);
            document.DocumentElement.AppendChild(workingNode);
            return document;
        }

        internal XmlDocument CreateAssignmentDocument(Collection<int> ids, int parentId, Collection<TabNode> nodes)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement(StringDecoder.DecodeString(89116));
            document.AppendChild(root);
            // parentId goes on the root, and each id then becomes its own child element.
            root.SetAttribute(StringDecoder.DecodeString(89153), parentId.ToString());
            foreach (int id in ids)
            {
                XmlElement element = XmlHelper.AppendElement(document, document.DocumentElement, StringDecoder.DecodeString(88913));
                element.SetAttribute(StringDecoder.DecodeString(6761), id.ToString());
                if (nodes != null)
                {
                    // For every id, each UploadFieldBase node with a non-empty Name adds an
                    // attribute of prefix plus name, so 2 ids and 3 named fields give 2 children
                    // with 3 such attributes each. A duplicate name overwrites the earlier value,
                    // and when nodes is null the children carry only the id.
                    foreach (var node in nodes)
                    {
                        if (node is UploadFieldBase)
                        {
                            if (!string.IsNullOrEmpty(node.Name))
                            {
                                element.SetAttribute(StringDecoder.DecodeString(89178) + node.Name, ((UploadFieldBase)node).GetValue());
                            }
                        }
                    }
                }
            }
            return document;
        }
    }
}
