using System;
using System.Collections;
using App;

namespace nornedex.General.Forms
{
    /// <summary>
    /// The values and page results a screen holds until it is flushed or released, the pages it
    /// acquires by name, and the check run when a page opens. Nothing in the tree did these jobs
    /// (PageRepository, GenericCache and LayeredAnnotationCache keep nothing per owner), so they
    /// are written from their callers. Entries live in the nuggetCache and pageCache tables and
    /// belong to the document of the screen that is active when they are written, or to
    /// Guid.Empty for a screen without one (ResultDialogActivity, which flushes those).
    /// </summary>
    public partial class ConfiguredApplication
    {
        private class HeldEntry
        {
            public Guid Owner;
            public string Value;
            public DateTime Written;
            public int ExpiryHours;
            public bool IsBackup;
            public int Index = -1;
        }

        private Guid CurrentOwner
        {
            get
            {
                XmlDocumentActivity document = Context as XmlDocumentActivity;
                return document != null && document.HandlerContext != null ? document.HandlerContext.ContextId : Guid.Empty;
            }
        }

        /// <summary>
        /// Keeps a value; hours below 0 never expire. A persisted value is also written to the
        /// store's values under the prefix its readers (UserPageFilter, UserAccessFilter) use.
        /// </summary>
        public void WriteCache(string key, string value, int expiryHours, bool persist, bool isBackup)
        {
            if (nuggetCache == null)
            {
                nuggetCache = new Hashtable();
            }
            HeldEntry entry = new HeldEntry();
            entry.Owner = CurrentOwner;
            entry.Value = value;
            entry.Written = DateTime.Now;
            entry.ExpiryHours = expiryHours;
            entry.IsBackup = isBackup;
            nuggetCache[key] = entry;
            if (persist)
            {
                Store.SetValue(StringDecoder.DecodeString(60289) + key, value);
            }
        }

        /// <summary>
        /// The value kept under the key, or null when there is none or it is older than its own
        /// expiry or than maxAgeHours (below 0: any age).
        /// </summary>
        public string ReadCache(string key, int maxAgeHours)
        {
            HeldEntry entry = nuggetCache == null ? null : nuggetCache[key] as HeldEntry;
            if (entry == null)
            {
                return null;
            }
            double age = (DateTime.Now - entry.Written).TotalHours;
            if ((entry.ExpiryHours >= 0 && age > entry.ExpiryHours) || (maxAgeHours >= 0 && age > maxAgeHours))
            {
                return null;
            }
            return entry.Value;
        }

        /// <summary>
        /// Keeps a form's merged page result until its owner flushes it.
        /// </summary>
        public void StorePageResult(int pageId, int index, string xml)
        {
            if (pageCache == null)
            {
                pageCache = new Hashtable();
            }
            HeldEntry entry = new HeldEntry();
            entry.Owner = CurrentOwner;
            entry.Value = xml;
            entry.Index = index;
            pageCache[pageId] = entry;
        }

        /// <summary>
        /// Writes the owner's page results where a form without a context keeps its merged page
        /// (KeyHelp and the index, which BaseDocument reads back) and forgets them.
        /// </summary>
        public void FlushByOwner(Guid owner)
        {
            foreach (object key in HeldKeys(pageCache, owner))
            {
                HeldEntry entry = (HeldEntry)pageCache[key];
                if (key is int)
                {
                    Store.SetValue(KeyHelp + entry.Index.ToString(), entry.Value);
                    pageCache.Remove(key);
                }
            }
        }

        /// <summary>
        /// Forgets the owner's page results, held pages and values, keeping backup values.
        /// </summary>
        public void ReleaseByOwner(Guid owner)
        {
            foreach (object key in HeldKeys(pageCache, owner))
            {
                pageCache.Remove(key);
            }
            foreach (object key in HeldKeys(nuggetCache, owner))
            {
                if (!((HeldEntry)nuggetCache[key]).IsBackup)
                {
                    nuggetCache.Remove(key);
                }
            }
        }

        private static ArrayList HeldKeys(Hashtable table, Guid owner)
        {
            ArrayList keys = new ArrayList();
            if (table != null)
            {
                foreach (DictionaryEntry item in table)
                {
                    if (((HeldEntry)item.Value).Owner == owner)
                    {
                        keys.Add(item.Key);
                    }
                }
            }
            return keys;
        }

        /// <summary>
        /// Holds the named page for the owner and gives the index it was last released at, or -1.
        /// </summary>
        public int AcquirePage(string pageName, Guid owner)
        {
            if (pageCache == null)
            {
                pageCache = new Hashtable();
            }
            HeldEntry entry = pageCache[pageName] as HeldEntry;
            if (entry == null)
            {
                entry = new HeldEntry();
                pageCache[pageName] = entry;
            }
            entry.Owner = owner;
            return entry.Index;
        }

        /// <summary>
        /// Lets the named page go at the index, which the next AcquirePage gives.
        /// </summary>
        public void ReleasePage(string pageName, int index)
        {
            if (pageCache == null)
            {
                pageCache = new Hashtable();
            }
            HeldEntry entry = new HeldEntry();
            entry.Owner = Guid.Empty;
            entry.Index = index;
            pageCache[pageName] = entry;
        }

        /// <summary>
        /// Run when a page opens: counts it for today, as WorkOrderActivity lets a list open only
        /// once its page has been counted (GetPageCount). The page may open when the store holds it.
        /// </summary>
        public bool ValidatePages(LocationActivity activity, int pageId, ScribbleElement source)
        {
            if (pageId > 0)
            {
                IncrementPageCount(pageId);
            }
            return pageId > 0 && Store.HasSetting(pageId);
        }

        /// <summary>
        /// Whether lists keep a record count per form: nothing in the app stores the flag, so
        /// they do not.
        /// </summary>
        public bool IsRecordsCountPerFormEnabled
        {
            get
            {
                return false;
            }
        }
    }
}
