namespace App
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using Storage;

    /// <summary>
    /// Audit work: the listing an audit keeps of its work (a document stored per audit), the
    /// properties of a listing and the rules on repeating documents within an audit.
    /// </summary>
    public partial class PageRepository : IDocumentStore, IDocumentCache
    {
        private static string AuditWorkListingKey(int auditId)
        {
            return "AuditWorkListing" + auditId.ToString();
        }

        /// <summary>
        /// The audit's listing, or null when none is stored.
        /// </summary>
        public XmlDocument LoadAuditWorkListing(int auditId)
        {
            string xml = GetValue(AuditWorkListingKey(auditId));
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(xml);
            return document;
        }

        public void StoreAuditWorkListing(int auditId, string xml)
        {
            SetValue(AuditWorkListingKey(auditId), xml);
        }

        /// <summary>
        /// The Guids of the audit's work: the records made in the audit (ConfiguredApplication's
        /// GetNewGuid with the audit id, as CreatePage and CreatePageInSite store them), listed as
        /// WorkOrderActivity lists the records it makes for a work order.
        /// </summary>
        public List<Guid> GetAuditWorkListingWorkGuids(int auditId)
        {
            return ListChildIds(auditId) ?? new List<Guid>();
        }

        /// <summary>
        /// The Guid of the audit's work made from the template that is still open, or Guid.Empty.
        /// </summary>
        public Guid DoesActiveWorkExistInAudit(int templateId, int auditId)
        {
            foreach (Guid work in GetAuditWorkListingWorkGuids(auditId))
            {
                if (GetRowCount(work) == templateId && GetVersion(work) == -1)
                {
                    return work;
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// A property of an audit work listing, named by the property's enum value.
        /// </summary>
        public string GetAuditWorkListingPropertyValue(int listingId, Enum property)
        {
            return GetRecordValue(listingId, property.ToString());
        }

        public int GetPropertyValueInt(int listingId, Enum property, int defaultValue)
        {
            return GetRecordInt(listingId, property.ToString(), defaultValue);
        }

        /// <summary>
        /// Whether the template limits how often its document may be made within an audit.
        /// </summary>
        public bool HasDocMultiplicityRestriction(int templateId)
        {
            return GetBool(templateId, "MultiplicityRestriction", false);
        }

        /// <summary>
        /// Whether the work order's template allows more than one sub-document for the completion
        /// code.
        /// </summary>
        public bool IsSubDocMultipleAllowed(CacheItem workOrder, int completionCode)
        {
            return !HasDocMultiplicityRestriction(workOrder.TemplateId) || completionCode != 0;
        }
    }
}
