/*
 * Provides the template-related data access for PageRepository. Many members pass straight through
 * to the database helper. Others build SQL, run it and map the rows into FileList, ContextInfo or
 * ItemRecord2 results. Stored template images are decompressed with the shared cryptoKey and
 * written out as numbered files. The part and item savers first insert a row through
 * database.ExecuteInsert, then save a small TxDocument XML holding the same values to the
 * configured application's store under the current user id.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Mono.Data.Sqlite;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using System.Collections;
using System.IO;
using App.Configuration;
using Storage;

namespace App
{
    public partial class PageRepository : IDocumentStore, IDocumentCache
    {

        #region Document Templates

        /// <summary>
        /// Returns null rather than an empty list when the query yields no rows, because the list
        /// is created only when the first row is read. Each row becomes one file in the current
        /// working directory.
        /// </summary>
        public Files.FileList ExportPages(Guid guid)
        {
            Files.FileList oDocumentTemplate = null;
            using (SqliteCommand oSqliteCommand = database.CreateTemplateFilesCommand(guid))
            {
                using (SqliteDataReader oSqliteDataReader = oSqliteCommand.ExecuteReader())
                {
                    while (oSqliteDataReader.Read())
                    {
                        // Creating the list lazily is what produces the null-on-empty result, so
                        // callers must check for null before using the list.
                        if (oDocumentTemplate == null)
                            oDocumentTemplate = new Files.FileList();

                        // The stored blob is decompressed using the row's extension value and the
                        // repository's cryptoKey before it is written.
                        byte[] data = Misc.Decompress((byte[])oSqliteDataReader["data"], oSqliteDataReader["extension"].ToString(), cryptoKey);

                        // Names are numbered from the list's current count: the first row gives
                        // pgd_template1.gif and the second gives pgd_template2.gif.
                        // FileMode.Create overwrites any file that already has that name.
                        string ao = "pgd_template" + (oDocumentTemplate.Count + 1).ToString() + ".gif";
                        FileStream oFileStream = new FileStream(ao, FileMode.Create);
                        // For a one-dimensional array, GetLength(0) is its length, so the whole
                        // decompressed buffer is written.
                        oFileStream.Write(data, 0, data.GetLength(0));
                        oFileStream.Close();
                        // Only the relative file name is added to the list, not a full path.
                        oDocumentTemplate.Add(ao);
                    }
                }
            }
            return oDocumentTemplate;
        }

        public Guid SaveEntry(int dataSource, string schemaName, Hashtable documentOptions, Dictionary<string, string> namespacePrefixes, NuggetFlags flags)
        {
            return database.InsertEntry(dataSource, schemaName, documentOptions, namespacePrefixes, flags);
        }

        public Guid SaveItem(string schemaGuid, int pillarId, string userGuid, ContextInfo templateRecord, Hashtable documentOptions)
        {
            return database.AddPage(schemaGuid, pillarId, userGuid, templateRecord, documentOptions);
        }

        /// <summary>
        /// The namespace id is an int, so it is inlined as decimal text. The result is whatever
        /// database.Lookup yields for the matching prefix row.
        /// </summary>
        public string GetSettingValue(int namespaceId)
        {
            return database.Lookup("SELECT * FROM pgd_document_template_namespace_prefix WHERE pgd_namespace_prefix_id = " + namespaceId.ToString());
        }

        public List<Guid> ListChildIds(int templateId)
        {
            return database.SelectIds(templateId);
        }

        public Guid SaveVersion(int pillarId, Guid partGuid, string schemaGuid, string userGuid, ContextInfo parentTemplateRecord, Hashtable documentOptions)
        {
            return database.InsertObject(pillarId, partGuid, schemaGuid, userGuid, parentTemplateRecord, documentOptions);
        }

        public CacheItem GetDocument(int templateId)
        {
            return database.GetPageRecord(templateId);
        }

        /// <summary>
        /// Inserts a new XML document row. UpdateDocument below goes through AppendXmlDocument
        /// instead, and both return the Guid produced by the database helper.
        /// </summary>
        public Guid SaveDocument(System.Xml.XmlDocument xmlDocument, int pillarId)
        {
            return database.InsertXmlDocument(xmlDocument, pillarId);
        }
        public Guid UpdateDocument(System.Xml.XmlDocument xmlDocument, int pillarId)
        {
            return database.AppendXmlDocument(xmlDocument, pillarId);
        }

        /// <summary>
        /// Reads the pillar_id of the pgd_document row whose guid matches, rather than a count.
        /// ReadCommandInt receives -1 as its second argument.
        /// </summary>
        public int GetRowCount(Guid documentGuid)
        {
            SqliteCommand sqliteCommand = database.CreateCommand("SELECT pillar_id FROM pgd_document WHERE guid = :guid");
            database.AddGuidParameter(sqliteCommand, "guid", documentGuid);
            return database.ReadCommandInt(sqliteCommand, -1);
        }

        #endregion

        #region Part Templates

        /// <summary>
        /// BuildInsertSql receives the opening INSERT text ending in the templateId value, followed
        /// by the remaining column values. ExecuteInsert is given the insert SQL, a lookup by
        /// schema_id and Guid.Empty.
        /// </summary>
        internal void SaveFileRecord(int templateId, string creator_guid, string schema_guid)
        {
            string sql = database.BuildInsertSql("INSERT INTO pgd_composite_document_template (schema_id, guid, creator_guid, creation_unixtimestamp, schema_guid) VALUES (" + templateId.ToString(), creator_guid, schema_guid, "creation_unixtimestamp");
            string sqlFetchId = "SELECT key_value FROM pgd_composite_document_template WHERE schema_id = " + templateId.ToString();

            database.ExecuteInsert(sqlFetchId, sql, Guid.Empty);
        }

        /// <summary>
        /// Chooses between two insert shapes depending on SourceId. A value of -1 means there is no
        /// pillar id, so the row is built from the pillar_schema row whose guid is PrimaryKey.
        /// </summary>
        internal void SavePageXml(ListItemRecord xmlDocument, string creatorGuid, string schemaGuid)
        {
            string sql = "";
            string sqlFetchId = "";
            // With a SourceId of, say, 42, the insert text starts "VALUES (42" and the lookup
            // filters on pillar_id = 42.
            if (xmlDocument.SourceId != -1)
            {
                sql = database.BuildInsertSql("INSERT INTO pgd_template_part (pillar_id, guid, creator_guid, creation_unixtimestamp, schema_guid) VALUES (" + xmlDocument.SourceId.ToString(), creatorGuid, schemaGuid, "creation_unixtimestamp");
                sqlFetchId = "SELECT key_value FROM pgd_template_part WHERE pillar_id =" + xmlDocument.SourceId.ToString();
            }
            else
            {
                SqliteCommand oSqliteCommand = database.CreateCommand("SELECT * FROM pillar_schema WHERE guid = :guid");
                database.AddGuidParameter(oSqliteCommand, "guid", xmlDocument.PrimaryKey);
                sql = database.BuildInsertSqlFromCommand(oSqliteCommand, creatorGuid, schemaGuid, "creation_unixtimestamp");
                // This lookup selects pillar_id by a :guid parameter instead of an inlined value,
                // and it is the only branch that does so.
                sqlFetchId = "SELECT pillar_id FROM pgd_template_part WHERE guid = :guid";
            }

            // Both branches pass PrimaryKey as the guid argument, so the database row is written
            // before the XML document below is built.
            database.ExecuteInsert(sqlFetchId, sql, xmlDocument.PrimaryKey);

            XmlDocument oXmlDocument = new XmlDocument();
            XmlElement oXmlElement = oXmlDocument.CreateElement("TxDocument");
            oXmlDocument.AppendChild(oXmlElement);

            // pillar_id is written as -1 when SourceId is -1, so the XML mirrors the sentinel
            // rather than any real id.
            XmlHelper.AppendElement(oXmlDocument, oXmlElement, "pillar_id", xmlDocument.SourceId);
            XmlHelper.AppendElement(oXmlDocument, oXmlElement, "guid", xmlDocument.PrimaryKey.ToString());
            XmlHelper.AppendElement(oXmlDocument, oXmlElement, "creator_guid", creatorGuid);
            XmlHelper.AppendElement(oXmlDocument, oXmlElement, "schema_guid", schemaGuid);
            // The document is saved through ConfiguredApplication.Instance.Store rather than this
            // repository, with the current UserId as the second argument.
            ConfiguredApplication.Instance.Store.SaveDocument(oXmlDocument, ConfiguredApplication.Instance.UserId);
        }
        /// <summary>
        /// Mirrors SavePageXml for pgd_template_item, keyed by pillarId and partGuid instead of by
        /// a ListItemRecord.
        /// </summary>
        internal void SaveItemXml(int pillarId, Guid partGuid, string creatorGuid, string schemaGuid)
        {
            string sql = "";
            string sqlFetchId = "";
            if (pillarId != -1)
            {
                sql = database.BuildInsertSql("INSERT INTO pgd_template_item (pillar_id, part_guid, creator_guid, creation_unixtimestamp, schema_guid) VALUES (" + pillarId.ToString(), creatorGuid, schemaGuid, "creation_unixtimestamp");
                // Aliasing pillar_id to key_value gives this lookup the same column name that the
                // other fetch-id queries select.
                sqlFetchId = "SELECT pillar_id AS key_value FROM pgd_template_item WHERE pillar_id = " + pillarId.ToString();
            }
            else
            {
                SqliteCommand oDBCommand = database.CreateCommand("SELECT * FROM pillar_schema WHERE guid = :guid");
                database.AddGuidParameter(oDBCommand, "guid", partGuid);
                sql = database.BuildInsertSqlFromCommand(oDBCommand, creatorGuid, schemaGuid, "creation_unixtimestamp");
                sqlFetchId = "SELECT pillar_id AS key_value FROM pgd_template_item WHERE part_guid =:partGuid";
            }

            database.ExecuteInsert(sqlFetchId, sql, partGuid);

            XmlDocument oXmlDocument = new XmlDocument();
            XmlElement oXmlElement = oXmlDocument.CreateElement("TxDocument");
            oXmlDocument.AppendChild(oXmlElement);

            // As in SavePageXml, pillar_id is written even when it is the -1 sentinel.
            XmlHelper.AppendElement(oXmlDocument, oXmlElement, "pillar_id", pillarId);
            XmlHelper.AppendElement(oXmlDocument, oXmlElement, "part_guid", partGuid.ToString());
            XmlHelper.AppendElement(oXmlDocument, oXmlElement, "creator_guid", creatorGuid);
            XmlHelper.AppendElement(oXmlDocument, oXmlElement, "schema_guid", schemaGuid);
            ConfiguredApplication.Instance.Store.SaveDocument(oXmlDocument, ConfiguredApplication.Instance.UserId);
        }

        /// <summary>
        /// Looks up a template part by its integer key_value and returns null when no row matches.
        /// </summary>
        internal ContextInfo GetItem(int templateId)
        {
            return ReadItem("SELECT T.* FROM pgd_template_part T WHERE T.key_value = " + templateId.ToString());
        }

        /// <summary>
        /// Only the first row is read. The guid column is cast directly, so it must hold a non-null
        /// string.
        /// </summary>
        private ContextInfo ReadItem(string sql)
        {
            ContextInfo oTemplateRecord = null;
            using (SqliteCommand oSqliteCommand = database.CreateCommand(sql))
            {
                using (SqliteDataReader oSqliteDataReader = oSqliteCommand.ExecuteReader())
                {
                    if (oSqliteDataReader.Read())
                    {
                        string guid = (string)oSqliteDataReader["guid"];
                        oTemplateRecord = new ContextInfo(guid);

                        string schema;
                        // A NULL schema column becomes null, so the XML parse below is skipped.
                        if (oSqliteDataReader["schema"] != DBNull.Value)
                            schema = (string)oSqliteDataReader["schema"];
                        else
                            schema = null;

                        // With an empty or missing schema, the record carries only its guid and
                        // the four values keep whatever ContextInfo gives them.
                        if (!string.IsNullOrEmpty(schema))
                        {
                            XmlDocument oSchemaDocument = new XmlDocument();
                            // LoadXml throws on malformed text. The exception leaves through the
                            // using blocks, which still dispose the reader and command.
                            oSchemaDocument.LoadXml(schema);
                            // Each of the first three values comes from one child of an
                            // Identification element in the schema XML.
                            oTemplateRecord.FirstValue = XmlHelper.GetNodeText(oSchemaDocument, "./Identification/SchemaNamespace");
                            oTemplateRecord.SecondValue = XmlHelper.GetNodeText(oSchemaDocument, "./Identification/SchemaName");
                            oTemplateRecord.ThirdValue = XmlHelper.GetNodeText(oSchemaDocument, "./Identification/PartPrefix");
                            // FourthValue uses the row's guid string itself as the node path.
                            oTemplateRecord.FourthValue = XmlHelper.GetNodeText(oSchemaDocument, guid);
                        }
                    }
                }
            }

            return oTemplateRecord;
        }

        /// <summary>
        /// Applies the same row mapping as ReadItem to a prepared command. The command is disposed
        /// by the using block, so the caller must not reuse it afterwards.
        /// </summary>
        private ContextInfo ReadItemFromCommand(SqliteCommand sqliteCommand)
        {
            ContextInfo oTemplateRecord = null;
            using (sqliteCommand)
            {
                using (SqliteDataReader oSqliteDataReader = sqliteCommand.ExecuteReader())
                {
                    if (oSqliteDataReader.Read())
                    {
                        string guid = (string)oSqliteDataReader["guid"];
                        oTemplateRecord = new ContextInfo(guid);

                        string schema = oSqliteDataReader["schema"] == DBNull.Value ? null : (string)oSqliteDataReader["schema"];
                        if (!string.IsNullOrEmpty(schema))
                        {
                            XmlDocument oSchemaDocument = new XmlDocument();
                            oSchemaDocument.LoadXml(schema);
                            oTemplateRecord.FirstValue = XmlHelper.GetNodeText(oSchemaDocument, "./Identification/SchemaNamespace");
                            oTemplateRecord.SecondValue = XmlHelper.GetNodeText(oSchemaDocument, "./Identification/SchemaName");
                            oTemplateRecord.ThirdValue = XmlHelper.GetNodeText(oSchemaDocument, "./Identification/PartPrefix");
                            oTemplateRecord.FourthValue = XmlHelper.GetNodeText(oSchemaDocument, guid);
                        }
                    }
                }
            }
            return oTemplateRecord;
        }
        /// <summary>
        /// Builds a parameterised lookup by guid and hands ownership of the command to
        /// ReadItemFromCommand, which disposes it.
        /// </summary>
        internal ContextInfo GetItem(Guid guid)
        {
            SqliteCommand oSqliteCommand = database.CreateCommand("SELECT T.* FROM pgd_template_part T WHERE T.guid = :guid");
            database.AddGuidParameter(oSqliteCommand, "guid", guid);
            return ReadItemFromCommand(oSqliteCommand);
        }

        /// <summary>
        /// Loads the property rows whose attribute schema has key_value equal to templateId,
        /// ordered by code, into the combo box through FillItems. The command is disposed after
        /// FillItems returns.
        /// </summary>
        internal void FillComboBox(nornedex.General.Forms.ComboBoxEx comboBoxEx, int templateId)
        {
            using (SqliteCommand oSqliteCommand = database.CreateCommand("SELECT P.* FROM pgd_template_part_property P, pgd_template_part_attribute_schema S WHERE S.key_value = " + templateId.ToString() + " AND P.attribute_schema_guid = S.guid ORDER BY P.code"))
            {
                FillItems(oSqliteCommand, comboBoxEx, null);
            }
        }

        /// <summary>
        /// Calls the two-argument InsertEntry overload, not the five-argument one that SaveEntry
        /// uses.
        /// </summary>
        internal Guid StoreItem(int templateId, ContextInfo templateRecord)
        {
            return database.InsertEntry(templateId, templateRecord);
        }

        #endregion

        /// <summary>
        /// Registers that the specified creating dataset references a part.
        /// </summary>
        internal void LinkCachedPage(Guid datasetGuid, Guid partGuid)
        {
            // The INSERT ... SELECT ... WHERE NOT EXISTS form inserts only when the dataset/part
            // pair is absent, so two calls with the same pair leave one row. The guid column
            // receives datasetGuid, the same value as creating_dataset_guid.
            SqliteCommand effectiveMetadataCommand = database.CreateCommand("INSERT INTO pgd_creating_dataset_reference (guid, creating_dataset_guid, linked_part_guid) SELECT :guid, :creating_dataset_guid, :linked_part_guid WHERE NOT EXISTS (SELECT guid FROM pgd_creating_dataset_reference WHERE creating_dataset_guid = :creating_dataset_guid AND linked_part_guid = :linked_part_guid)");
            database.AddGuidParameter(effectiveMetadataCommand, "guid", datasetGuid);
            database.AddGuidParameter(effectiveMetadataCommand, "creating_dataset_guid", datasetGuid);
            database.AddGuidParameter(effectiveMetadataCommand, "linked_part_guid", partGuid);
            database.RunCommand(effectiveMetadataCommand);
        }

        internal void LinkParent(Guid creatingDatasetGuid, Guid guidDocumentedPart)
        {
            // Uses the same insert-if-absent pattern, keyed by documented part and dataset. No
            // value is supplied for the guid column here.
            SqliteCommand effectiveMetadataCommand = database.CreateCommand("INSERT INTO pgd_creating_dataset_reference (documented_part_guid, creating_dataset_guid) SELECT :documented_part_guid, :creating_dataset_guid WHERE NOT EXISTS (SELECT guid FROM pgd_creating_dataset_reference WHERE documented_part_guid = :documented_part_guid AND creating_dataset_guid = :creating_dataset_guid)");
            database.AddGuidParameter(effectiveMetadataCommand, "documented_part_guid", guidDocumentedPart);
            database.AddGuidParameter(effectiveMetadataCommand, "creating_dataset_guid", creatingDatasetGuid);
            database.RunCommand(effectiveMetadataCommand);
        }

        internal byte[] ReadFileBytes(long attributeValue)
        {
            // Fetches the extension and data columns for the binary attribute with that guid and
            // decompresses them with cryptoKey. The attribute value's decimal text is passed in
            // the position where ExportPages passes the extension.
            return Misc.Decompress(database.ExecuteBytes(string.Format("SELECT extension, data FROM pgd_template_part_binary_attribute_value WHERE guid = {0}", attributeValue)), attributeValue.ToString(), cryptoKey);
        }

        internal ItemRecord2 FindPageNode(int documentId)
        {
            // The three Find methods differ only in their filter. This one matches the owning
            // pgd_document by key_value through EXISTS, and all three pass false as QueryRecord's
            // second argument.
            return QueryRecord("SELECT * FROM pgd_document_part_map WHERE EXISTS (SELECT * FROM pgd_document WHERE guid = pgd_document_part_map.document_guid AND key_value = " + documentId.ToString() + ")", false);
        }

        internal ItemRecord2 FindItemNode(int pillarId)
        {
            // Uses the same EXISTS shape as FindPageNode but matches the document by pillar_id
            // instead of key_value.
            return QueryRecord("SELECT * FROM pgd_document_part_map WHERE EXISTS (SELECT * FROM pgd_document WHERE guid = pgd_document_part_map.document_guid AND pillar_id = " + pillarId.ToString() + ")", false);
        }

        internal ItemRecord2 FindDocumentNode(int pillarId)
        {
            // Matches by pillar_id like FindItemNode, but filters with an IN subquery over
            // document guids instead of a correlated EXISTS.
            return QueryRecord("SELECT * FROM pgd_document_part_map WHERE document_guid IN (SELECT guid FROM pgd_document WHERE pillar_id = " + pillarId.ToString() + ")", false);
        }
    }
}
