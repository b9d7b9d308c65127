/*
 * Holds plain data for history entries, detail lines and source settings, plus two readers that
 * pull values out of XML elements. A HistoryEntry carries a DetailList of DetailItem entries, and
 * SourceSettingList is a collection of SourceSetting that can be searched by name. KindParser maps
 * one attribute's text to a CacheMode. ParsedSource reads path and query from a child header
 * element and value and limit from the element itself, and can return the value with its hyphens
 * removed.
 */
using System.Collections.ObjectModel;
using System.Xml;

using UtilitiesMD;

#nullable enable

namespace Storage
{
    public class HistoryEntry
    {
        /// <summary>
        /// Stays null until Details is assigned, because the constructor does not create a list.
        /// </summary>
        private DetailList details;
        public HistoryEntry(int index, string label, System.DateTime created)
        {
            this.index = index;
            this.label = label;
            this.created = created;
        }
        public DetailList Details { get => details; set => details = value; }
        private int index = -1;
        public int Index { get => index; set => index = value; }
        private string label;
        public string Label { get => label; set => label = value; }
        private System.DateTime created;
        public System.DateTime Created { get => created; set => created = value; }
    }
    public class HistoryEntryList
    : System.Collections.ObjectModel.Collection<HistoryEntry>
    {
        public HistoryEntryList() : base()
        {
        }
    }
    public class DetailItem
    {
        private string text;
        private int count;

        private int position = -1;
        public DetailItem(int position, int count, string text)
        {
            this.position = position;
            this.text = text;
            this.count = count;
        }
        public int Position { get => position; set => position = value; }
        public string Text { get => text; set => text = value; }
        public int Count { get => count; set => count = value; }
    }
    public class DetailList
    : System.Collections.ObjectModel.Collection<DetailItem>
    {
        public DetailList() : base()
        {
        }
    }
    public class SourceSetting
    {
        /// <summary>
        /// Only the name is set here: Kind keeps default(CacheMode), and Path, Query and Format
        /// stay null.
        /// </summary>
        public SourceSetting(string name)
        {
            this.name = name;
        }
        public SourceSetting(string name, CacheMode kind, string path, string query, string format)
        {
            this.name = name;
            this.kind = kind;
            this.path = path;
            this.query = query;
            this.format = format;
        }
        private string name;
        public string Name { get => name; set => name = value; }
        private CacheMode kind;
        public CacheMode Kind { get => kind; set => kind = value; }
        private string path;
        public string Path { get => path; set => path = value; }
        private string query;
        public string Query { get => query; set => query = value; }
        private string format;
        public string Format { get => format; set => format = value; }
    }
    public class SourceSettingList
    : System.Collections.ObjectModel.Collection<SourceSetting>
    {
        public SourceSettingList() : base()
        {
        }
        /// <summary>
        /// Wraps one name-only SourceSetting, so the list has Count 1 and IndexOfName(name) returns
        /// 0.
        /// </summary>
        public static SourceSettingList CreateFromName(string name)
        {
            var list = new SourceSettingList();
            list.Add(new SourceSetting(name));
            return list;
        }
        /// <summary>
        /// A linear scan with ordinal, case-sensitive string equality. The first match wins, so
        /// when names repeat the later entries are never found. It returns -1 when the name is
        /// absent, including on an empty list.
        /// </summary>
        public int IndexOfName(string name)
        {
            for (var i = 0; i < this.Count; i++)
            {
                if (Items[i].Name == name)
                {
                    return i;
                }
            }
            return -1;
        }
    }
    public class KindParser
    {
        public KindParser()
        {
        }

        /// <summary>
        /// Only the exact text "xhtml" gives Shared and only "xsvg" gives Exclusive. Any other
        /// result, including different casing or null, leaves CacheMode.Default.
        /// </summary>
        public static CacheMode ParseKind(XmlElement element)
        {
            var kind = CacheMode.Default;
            var text = element.XmlAttributeText("c3cb1ca3c268c3bc3732f6236b1db711d");
            if (text == "xhtml")
            {
                kind = CacheMode.Shared;
            }
            else if (text == "xsvg")
            {
                kind = CacheMode.Exclusive;
            }
            return kind;
        }
    }
    /// <summary>
    /// A container for element header information.
    /// </summary>
    public class ParsedSource
    {
        public ParsedSource(XmlElement element)
        {
            // The header is a child found by a relative XPath. Without it, Path and Query stay
            // null while Value and Limit are still read from the element itself.
            var header = element.SelectSingleNode("cd92e098f959ed066969eb516e33b1591") as XmlElement;
            if (null != header)
            {
                path = header.XmlAttributeValue("c8d59c0bacf21c1a0231c0352ee2370ea");
                query = header.XmlAttributeValue("ca1c0ca8com25f5cbeebaab20eb05af0f");
            }
            value = element.XmlAttributeValue("c37406584f758dee59a95ba824138ca76");
            limit = element.IntegerAttribute("ccc81feee8ab535c8e53198e3f4af5d4b", -1);
        }
        private string path;
        public string Path { get => path; set => path = value; }
        private string query;
        public string Query { get => query; set => query = value; }
        private string value;
        public string Value { get => value; set => this.value = value; }
        /// <summary>
        /// Limit has no setter, so the value read in the constructor stays fixed for the life of
        /// the object.
        /// </summary>
        private int limit;
        public int Limit { get => limit; }
        /// <summary>
        /// Removes every hyphen, so "ab-cd-ef" becomes "abcdef"; null or empty input returns ""
        /// rather than null.
        /// </summary>
        internal string GetNormalizedValue()
        {
            if (!string.IsNullOrEmpty(value))
            {
                return value.Replace("-", "");
            }
            else
            {
                return "";
            }
        }
    }
}
