namespace App
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using Mono.Data.Sqlite;
    using nornedex.General.Forms;
    using Storage;

    /// <summary>
    /// Work orders: the records picked in a work order list, the current record that remove,
    /// cancel and info act on, their values and the commands that list them.
    /// </summary>
    public partial class PageRepository : IDocumentStore, IDocumentCache
    {
        private List<Guid> selection = new List<Guid>();

        private const string SelectionKey = "Selection";

        /// <summary>
        /// The record the work order list opened last: its OpenRecord hands the record to the
        /// sub-document flow, whose Start keeps it as the flow's page until a remove deletes it.
        /// </summary>
        private Guid CurrentRecord
        {
            get
            {
                return ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler.PageId;
            }
        }

        /// <summary>
        /// Adds the record to the picked records, or takes it out when it is already picked.
        /// </summary>
        public void ToggleSelection(Guid recordGuid)
        {
            if (!selection.Remove(recordGuid))
            {
                selection.Add(recordGuid);
            }
        }

        /// <summary>
        /// Keeps the picked records, so a later start sees the same selection.
        /// </summary>
        public void SaveSelection()
        {
            SetValue(SelectionKey, string.Join(";", selection));
        }

        /// <summary>
        /// Deletes every picked record and empties the selection.
        /// </summary>
        public void DeleteAll()
        {
            foreach (Guid recordGuid in selection)
            {
                DeleteRecord(recordGuid);
            }
            selection.Clear();
            SetValue(SelectionKey, "");
        }

        public void RemoveCurrent()
        {
            Guid current = CurrentRecord;
            if (current != Guid.Empty)
            {
                DeleteRecord(current);
                selection.Remove(current);
                ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler.PageId = Guid.Empty;
            }
        }

        public void CancelCurrent()
        {
            if (CurrentRecord != Guid.Empty)
            {
                UpdateDocumentState(CurrentRecord, true, DisplayMode2.Cancelled);
            }
        }

        /// <summary>
        /// Shows the name of the current record.
        /// </summary>
        public void ShowInfo()
        {
            if (CurrentRecord != Guid.Empty)
            {
                ConfiguredApplication.ShowMessage(GetRecordName(CurrentRecord));
            }
        }

        /// <summary>
        /// Sets one value (an attribute of its stored XML) of the record.
        /// </summary>
        public void SetRecordValue(Guid recordGuid, string key, string value)
        {
            XmlDocument document = LoadDocument(recordGuid);
            if (document != null && document.DocumentElement != null)
            {
                XmlDocument previous = (XmlDocument)document.Clone();
                document.DocumentElement.SetAttribute(key, value);
                SaveDocuments(recordGuid, document, previous);
            }
        }

        /// <summary>
        /// A stored description in the app's language.
        /// </summary>
        public string GetDescription(string description, XmlElement element)
        {
            return Translate(description ?? "");
        }

        /// <summary>
        /// The current user's records in the order given.
        /// </summary>
        public SqliteCommand GetListCommand(string sortOrder)
        {
            return database.CreateLookupCommand(ConfiguredApplication.Instance.UserId, sortOrder);
        }
    }
}
