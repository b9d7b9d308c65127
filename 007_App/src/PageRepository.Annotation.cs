namespace App
{
    using System;
    using System.Xml;
    using Storage;

    /// <summary>
    /// Annotation: the values of the annotated entities and the state flags of the templates and
    /// items they come from.
    /// </summary>
    public partial class PageRepository : IDocumentStore, IDocumentCache
    {
        /// <summary>
        /// Sets a value of an entity, found by its Guid when it has one and by its id otherwise.
        /// </summary>
        public void SetAttributeValue(int entityId, Guid entityGuid, string key, string value)
        {
            SetRecordValue(entityGuid != Guid.Empty ? entityGuid : GetPageGuid(entityId), key, value);
        }

        /// <summary>
        /// Sets the named flag of the record a template source or list item stands for.
        /// </summary>
        public void SetTemplateFlag(object source, int flag, string name)
        {
            object key = source is ItemGroup ? ((ItemGroup)source).Tag : source;
            Guid recordGuid = key is Guid ? (Guid)key : key is ChildEntry ? ((ChildEntry)key).Id : Guid.Empty;
            if (recordGuid == Guid.Empty)
            {
                int recordId = key is ConfigEntry ? ((ConfigEntry)key).Id : key is int ? (int)key : -1;
                recordGuid = GetPageGuid(recordId);
            }
            if (recordGuid != Guid.Empty)
            {
                SetRecordValue(recordGuid, name, flag.ToString());
            }
        }

        /// <summary>
        /// Adds the stored files of the item's record to the item's attributes.
        /// </summary>
        public void LoadItemAttributes(XmlElement settings, ItemGroup item)
        {
            int recordId;
            if (item.Tag != null && int.TryParse(item.Tag.ToString(), out recordId))
            {
                foreach (App.Files.FileEntry entry in database.GetChildEntries(recordId))
                {
                    item.AddAttribute(entry);
                }
            }
        }

        /// <summary>
        /// The names of the collected data properties, joined by the list separator.
        /// </summary>
        public object T_CDPValues(int propertyId)
        {
            return GetRecordName(propertyId);
        }

        public object T_CDPValues(System.Collections.Generic.List<int> propertyIds)
        {
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
            foreach (int propertyId in propertyIds)
            {
                names.Add(GetRecordName(propertyId));
            }
            return string.Join(";", names);
        }

        /// <summary>
        /// The Guid a filter code stands for as text; a code that is not set gets a new Guid.
        /// </summary>
        public string GenerateGuid(Guid code)
        {
            return (code == Guid.Empty ? Guid.NewGuid() : code).ToString();
        }
    }
}
