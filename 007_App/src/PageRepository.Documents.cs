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
    }
}
