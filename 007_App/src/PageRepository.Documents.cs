namespace App
{
    using System;
    using System.Xml;
    using Storage;

    /// <summary>
    /// Documents and pages: the values, names and ids of stored records, and the states documents
    /// are left in.
    /// </summary>
    public partial class PageRepository : IDocumentStore, IDocumentCache
    {
        /// <summary>
        /// A value of a record: the attribute of that name on its stored XML, or the empty string.
        /// </summary>
        public string GetRecordValue(int recordId, string key)
        {
            return ReadRootAttribute(GetCacheItem(recordId).Document, key);
        }

        public string GetRecordValue(Guid recordGuid, string key)
        {
            return ReadRootAttribute(LoadDocument(recordGuid), key);
        }

        public int GetRecordInt(int recordId, string key, int defaultValue)
        {
            return ViewHelpers.ParseIntOrDefault(GetRecordValue(recordId, key), defaultValue);
        }

        private static string ReadRootAttribute(XmlDocument document, string key)
        {
            if (document == null || document.DocumentElement == null)
            {
                return "";
            }
            return document.DocumentElement.GetAttribute(key);
        }

        /// <summary>
        /// The name of the record with the id, or the empty string when there is none.
        /// </summary>
        public string GetRecordName(int recordId)
        {
            ItemRecord2 record = FindRecordById(recordId);
            return record == null ? "" : record.Name;
        }

        public string GetRecordName(Guid recordGuid)
        {
            ItemRecord2 record = FindRecordByGuid(recordGuid);
            return record == null ? "" : record.Name;
        }

        /// <summary>
        /// The text the record's stored XML holds.
        /// </summary>
        public string GetRecordDescription(int recordId)
        {
            ItemRecord2 record = FindRecordById(recordId);
            return record == null || record.Document == null ? "" : record.Document.InnerText;
        }

        /// <summary>
        /// The id of the record with the Guid, or -1 when there is none.
        /// </summary>
        public int GetIdByGuid(Guid recordGuid)
        {
            ItemRecord2 record = FindRecordByGuid(recordGuid);
            return record == null ? -1 : record.RecordId;
        }

        /// <summary>
        /// The Guid of the page at the index, as text.
        /// </summary>
        public string GetValueByIndex(int index)
        {
            return GetPageGuid(index).ToString();
        }

        /// <summary>
        /// Stores the working document of the record and keeps the previous one beside it.
        /// </summary>
        public bool SaveDocuments(Guid documentGuid, XmlDocument document, XmlDocument previousDocument)
        {
            return database.UpdateDocument(documentGuid, document, previousDocument);
        }

        /// <summary>
        /// Sets the state a document is left in; a document that is not kept loses its stored
        /// copy.
        /// </summary>
        public void UpdateDocumentState(Guid documentGuid, bool keep, DisplayMode2 mode)
        {
            ResolveRecord(documentGuid, mode);
            if (!keep)
            {
                database.DropDocument(documentGuid);
            }
        }

        /// <summary>
        /// Stores the text as the document of the record; false when the store kept nothing.
        /// </summary>
        public bool ImportDocument(Guid documentGuid, string xml, string source)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(xml);
            return SaveDocuments(documentGuid, document, null);
        }

        /// <summary>
        /// Takes the document of the record from the source named (the stored record, its saved
        /// copy or its form) as its working document. A document that is not kept loses its
        /// stored copy afterwards.
        /// </summary>
        public bool ImportDocument(Guid documentGuid, ImportSource source, bool keep, int index)
        {
            XmlDocument document;
            switch (source)
            {
                case ImportSource.Saved:
                    document = LoadSavedDocument(documentGuid);
                    break;
                case ImportSource.Form:
                    document = LoadWorkingDocument(documentGuid);
                    break;
                default:
                    document = LoadDocument(documentGuid);
                    break;
            }
            if (document == null)
            {
                return false;
            }
            bool saved = SaveDocuments(documentGuid, document, null);
            if (!keep)
            {
                database.DropDocument(documentGuid);
            }
            return saved;
        }

        public bool ImportDocument(Guid documentGuid, ImportSource source, bool keep, int index, bool refresh)
        {
            bool imported = ImportDocument(documentGuid, source, keep, index);
            if (refresh)
            {
                ResolveRecord(documentGuid, DisplayMode2.Focused);
            }
            return imported;
        }

        /// <summary>
        /// Brings the saved state of the document back; 1 when there was one, else 0.
        /// </summary>
        public int LoadSession(Guid documentGuid)
        {
            return ImportDocument(documentGuid, ImportSource.Saved, true, -1) ? 1 : 0;
        }

        /// <summary>
        /// Keeps the version data of a session as the XML of its record, as a work order's XML is
        /// saved (SaveText); CacheItem.StoredVersion reads it back from the record.
        /// </summary>
        public void SaveSession(int sessionNo, string xml)
        {
            SaveText(sessionNo, xml);
        }

        /// <summary>
        /// Writes the page's row again from what is stored, so its list item shows the current
        /// state.
        /// </summary>
        public void RefreshListItem(Guid pageGuid)
        {
            ResolveRecord(pageGuid, DisplayMode2.Focused);
        }

        /// <summary>
        /// The repository keeps nothing between calls; the app's configuration document is read
        /// again when next used.
        /// </summary>
        public void Reload()
        {
            nornedex.General.Forms.ConfiguredApplication.Instance.ResetDatabase();
        }

        /// <summary>
        /// Opens the form of the entry, sets the values given and processes the element on it.
        /// </summary>
        public FormXmlProcessor LoadProcessor(Guid entryGuid, XmlElement element, FormXmlProcessor parent, string displayValue, bool force, System.Collections.Hashtable values, LocationActivity activity)
        {
            if (entryGuid == Guid.Empty)
            {
                return null;
            }
            FormXmlProcessor processor = new FormXmlProcessor(entryGuid);
            if (values != null)
            {
                foreach (System.Collections.DictionaryEntry value in values)
                {
                    processor.SetChildValue(value.Key.ToString(), value.Value == null ? "" : value.Value.ToString());
                }
            }
            processor.ProcessElement(element, force, activity, false);
            return processor;
        }

        /// <summary>
        /// Sets a value of the record the list item stands for.
        /// </summary>
        public void SetValue(ListItemRecord record, string key, string value)
        {
            SetRecordValue(record.PrimaryKey, key, value);
        }

        /// <summary>
        /// Whether the flowchart is among the pages the context's dataflow lists.
        /// </summary>
        public bool IsInDataflow(int contextId, int flowchartId)
        {
            return SelectPageIdsFor(contextId, "flowchartid").Contains(flowchartId);
        }

        /// <summary>
        /// Whether the linked page has been acknowledged past the number its embedding started at.
        /// </summary>
        public bool CheckEmbedForReady(int linkedPageId, int startAcknowledgementNumber)
        {
            return GetItemInt(linkedPageId, "currackno", -1) > startAcknowledgementNumber;
        }

        /// <summary>
        /// Whether the stored entry is at the version the form is at.
        /// </summary>
        public bool IsEntryCurrent(CacheItem entry, int version)
        {
            return entry != null && entry.Version == version;
        }
    }
}
