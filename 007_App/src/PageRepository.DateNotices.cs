/*
 * Reads and writes page records through the class's database: page ids are pulled from XML stored
 * under a key, a page map and page Guids are queried, and logging, change and registration
 * statements are built by appending numbers to decoded text. DescribeDate turns a date into a
 * label for today, tomorrow or yesterday taken from an XML element, or into a formatted date
 * otherwise. DateNotice is a private holder for either a date or a set of texts.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Xml;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Support.V4.View;
using Android.App;
using Android.Preferences;
using Storage;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using App.Configuration;
using App.Files;


namespace App
{
    public partial class PageRepository : IDocumentStore, IDocumentCache
    {
        /// <summary>
        /// Returns an empty collection when nothing is stored under the key; otherwise each
        /// attribute the formatted query selects is parsed as an int, and non-numeric or repeated
        /// values are skipped, so attribute values 3, 7, 3 and x give the list 3, 7 in order of
        /// first appearance.
        /// </summary>
        public Collection<int> SelectPageIds(string key, string name)
        {
            Collection<int> e = new Collection<int>();
            string h = database.Lookup(key);
            if (!string.IsNullOrEmpty(h))
            {
                XmlDocument ar = new XmlDocument();
                // With no resolver set, the XmlDocument does not fetch external entities or DTDs
                // while loading.
                ar.XmlResolver = null;
                ar.LoadXml(h);
                foreach (XmlAttribute v in ar.SelectNodes(string.Format(StringDecoder.DecodeString(89187), name)))
                {
                    string w = v.Value;
                    if (!string.IsNullOrEmpty(w))
                    {
                        int ao = -1;
                        if (int.TryParse(w, out ao) && e.IndexOf(ao) == (-1))
                        {
                            e.Add(ao);
                        }
                    }
                }
            }
            return e;
        }

        internal Collection<int> SelectPageIdsFor(int id, string name)
        {
            // The key is a decoded prefix followed by the id's decimal digits.
            return SelectPageIds(StringDecoder.DecodeString(89252) + id.ToString(), name);
        }

        public Dictionary<int, int> GetPageMap()
        {
            return database.QueryIntMap(StringDecoder.DecodeString(89371));
        }

        public string DescribeDate(DateTime date, XmlElement element)
        {
            // Only the calendar day is compared, so any time of day today matches.
            if (date.Date == DateTime.Today.Date)
            {
                return XmlHelper.GetAttributeText(element, StringDecoder.DecodeString(89549), StringDecoder.DecodeString(68253), nornedex.General.Forms.ConfiguredApplication.Instance.AppSettingValue);
            }
            else if (date.Date == DateTime.Today.Date.AddDays(1))
            {
                return XmlHelper.GetAttributeText(element, StringDecoder.DecodeString(89560), StringDecoder.DecodeString(68276), nornedex.General.Forms.ConfiguredApplication.Instance.AppSettingValue);
            }
            else if (date.Date == DateTime.Today.Date.AddDays(-1))
            {
                return XmlHelper.GetAttributeText(element, StringDecoder.DecodeString(89577), StringDecoder.DecodeString(89596), nornedex.General.Forms.ConfiguredApplication.Instance.AppSettingValue);
            }
            // Dates more than one day from today fall back to the general formatted date.
            return nornedex.General.Utilities.Misc.FormatDate(date);
        }

        internal void LogPage(int pageId)
        {
            database.RunNonQuery(StringDecoder.DecodeString(89615) + pageId.ToString());
        }

        internal void RegisterPages()
        {
            foreach (int page in QueryIntList(StringDecoder.DecodeString(89690)))
            {
                database.RunNonQuery(StringDecoder.DecodeString(89807) + page.ToString());
                // ApplyKey runs between the first and second statement for each page, and the last
                // statement is the same one LogPage issues.
                database.ApplyKey(cryptoKey, page);
                database.RunNonQuery(StringDecoder.DecodeString(67428) + page.ToString());
                database.RunNonQuery(StringDecoder.DecodeString(89615) + page.ToString());
            }
        }

        public Guid GetPageGuid(int pageId)
        {
            // Ids of zero or below return Guid.Empty without querying; otherwise the first
            // matching entry's Id is used, or Guid.Empty when none matches.
            if (pageId > 0)
            {
                Collection<FileEntry> records = database.QueryEntriesByName(StringDecoder.DecodeString(63949), pageId);
                if ((records != null) && (records.Count > 0))
                {
                    return records[0].Id;
                }
            }
            return Guid.Empty;
        }

        public void LogPageChange(int pageId, int value)
        {
            // The statement places the value and then the page id each after a decoded fragment.
            database.RunNonQuery(StringDecoder.DecodeString(89908) + value.ToString() + StringDecoder.DecodeString(89987) + pageId.ToString());
        }

        /// <summary>
        /// Holds either a date or title, subtitle, label and footer texts; the members of the other
        /// kind stay at their defaults, null strings or DateTime.MinValue, and only Label can
        /// change after construction.
        /// </summary>
        private class DateNotice
        {
            public bool IsDateBased
            {
                get
                {
                    return isDateBased;
                }
            }

            public DateTime Date
            {
                get
                {
                    return date;
                }
            }

            public string Title
            {
                get
                {
                    return title;
                }
            }

            public string Subtitle
            {
                get
                {
                    return subtitle;
                }
            }

            public string Label
            {
                get
                {
                    return label;
                }
                set
                {
                    label = value;
                }
            }

            private DateTime date;
            private string title;
            private string subtitle;
            private string label;
            public string Footer
            {
                get
                {
                    return footer;
                }
            }

            private string footer;
            private bool isDateBased = true;
            public DateNotice(DateTime date)
            {
                this.isDateBased = true;
                this.date = date;
            }

            public DateNotice(string title, string subtitle, string label, string footer)
            {
                this.isDateBased = false;
                this.title = title;
                this.subtitle = subtitle;
                this.label = label;
                this.footer = footer;
            }
        }
    }
}
