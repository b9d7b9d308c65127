/*
 * Collects storage helpers built around a cached XML section. CacheItem holds an XmlDocument
 * together with a page range, version counters and many id fields. Its StoredVersion reads a
 * number back from the first viveprjvers element, while the static BuildPageXml appends such an
 * element to a caller's document, so both depend on that element name. StyleParser merges
 * "key:value;" text into a dictionary the caller owns. GuidStringComparer puts empty guids first
 * and orders the rest by their normalized text, using the transformer given at construction.
 */
using System.Xml;

using UtilitiesMD;

#nullable enable

namespace Storage
{
    public class AppConstants
    {
        public AppConstants()
        {
        }
        /// <summary>
        /// These are static fields that are not readonly, so any code can reassign them, and the
        /// change holds for the whole process.
        /// </summary>
        public static string SettingKeyOne = "test";
        public static string SettingKeyTwo = "prydbuser";
        public static string SettingKeyThree = "prydb";
        public static string SettingKeyFour = "Data Source=cr0prd0acpdb1.database.windows.net;Initial Catalog=prydb;Persist Security Info=True;User ID=prydbuser";
    }
    /// <summary>
    /// Some additional generic mutator methods for dictionarys
    /// </summary>
    public class StyleParser
    {
        public StyleParser()
        {
        }
        /// <summary>
        /// Applies a format string as would come from an SVG element's style attribute to the values.
        /// </summary>
        /// <param name="values"></param>
        /// <param name="text"></param>
        public static void AddStyles(System.Collections.Generic.Dictionary<string, string> values, string text)
        {
            // Null or empty text leaves the dictionary untouched.
            if (!string.IsNullOrEmpty(text))
            {
                // Splitting "fill:red;stroke:" gives "fill:red" and "stroke:". A trailing ';'
                // gives an empty segment, which the key check below skips.
                var pairs = text.Split(";", System.StringSplitOptions.None);
                foreach (var pair in pairs)
                {
                    // Only the first two colon parts are used, so "font:a:b" stores "a" and drops
                    // the rest. Keys and values are not trimmed, so " fill" and "fill" count as
                    // different keys.
                    var parts = pair.Split(":", System.StringSplitOptions.None);
                    var key = parts[0];
                    if (!string.IsNullOrEmpty(key))
                    {
                        // A segment with no colon, such as "bold", is stored with an empty value.
                        var value = parts.Length < 2 ? "" : parts[1];
                        // Existing keys are overwritten rather than added twice, so
                        // "fill:red;fill:blue" ends with fill=blue instead of Add throwing on the
                        // duplicate key.
                        if (values.ContainsKey(key))
                        {
                            values[key] = value;
                        }
                        else
                        {
                            values.Add(key, value);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A mutable record for one cached section, holding the XML document plus page, version and id
    /// values that callers may set freely.
    /// </summary>
    public class CacheItem
    {
        private int firstPage;
        private int lastPage;
        private System.DateTime modified;
        private System.Xml.XmlDocument document;

        private int version;

        private int revision;

        /// <summary>
        /// -1 marks "no index" until the constructor assigns the caller's value.
        /// </summary>
        private int index = -1;

        /// <summary>
        /// -1 marks "no parent" until ParentIndex is set; the constructor leaves it unchanged.
        /// </summary>
        private int parentIndex = -1;
        public CacheItem(int index)
        {
            this.index = index;
        }
        public int Index { get => index; set => index = value; }
        public int ParentIndex { get => parentIndex; set => parentIndex = value; }
        public int FirstPage { get => firstPage; set => firstPage = value; }
        public int LastPage { get => lastPage; set => lastPage = value; }
        public System.DateTime Modified { get => modified; set => modified = value; }
        public System.Xml.XmlDocument Document { get => document; set => document = value; }
        public int Version { get => version; set => version = value; }
        public int Revision { get => revision; set => revision = value; }
        public int AccountId { get; set; }
        public int AuditId { get; set; }
        public int AuditWorkListingId { get; set; }
        public int CategoryId { get; set; }
        public string Code { get; set; } = "";
        public int ConditionListId { get; set; }
        public string Description { get; set; } = "";
        public System.Xml.XmlElement? Element { get; set; }
        public int Key { get; set; }
        public int ListId { get; set; }
        public int OwnerId { get; set; }
        public int PageId { get; set; }
        public int PageXmlId { get; set; }
        public System.Guid PrimaryKey { get; set; }
        public int SecondaryId { get; set; }
        public System.Guid SecondaryKey { get; set; }
        public int Sequence { get; set; }
        public int SourceId { get; set; }
        public int StatusId { get; set; }
        public int Tag { get; set; }
        public int TemplateId { get; set; }
        public System.Guid TertiaryKey { get; set; }
        /// <summary>
        /// Retrieves the stored version from the document, if defined; otherwise -1.
        /// </summary>
        public int StoredVersion
        {
            get
            {
                // With no document, or with no viveprjvers element anywhere in it, the result is
                // -1. The text is parsed again on each read, and int.Parse throws FormatException
                // when that text is not an integer.
                if (null != document)
                {
                    var versionNode = document.SelectSingleNode("//viveprjvers");
                    if (null != versionNode)
                    {
                        return int.Parse(versionNode.InnerText);
                    }
                }
                return -1;
            }
        }
        /// <summary>
        /// Provides a method to generate a section's version data for persistence.
        /// </summary>
        /// <param name="index">The identifier for a section whose version is to be persisted.</param>
        /// <param name="document">A dom which serves as the receptacle for version data.</param>
        /// <param name="transactionId">The argument field for the persistence action</param>
        /// <param name="processId">The guid for the associated project</param>
        /// <param name="value"></param>
        /// <returns>The outer xml of the document.</returns>
        public static string BuildPageXml(int index, System.Xml.XmlDocument document, int transactionId, System.Guid processId, string value)
        {
            // This changes the caller's document: a viveprj element goes under its document
            // element and a viveprjvers child goes under that. The returned string is the outer
            // XML of the whole document, not only of the new elements.
            var root = document.AddElement(document.DocumentElement, "viveprj", "", "", null);
            // StoredVersion searches for an element with this same name, so the two must keep the
            // name in step.
            var versionElement = document.AddChildElement(root, "viveprjvers", "prysys", value);
            versionElement.SetAttribute("vertranid", transactionId.ToString());
            versionElement.SetAttribute("procid", processId.ToString());
            // verdate records local DateTime.Now at the moment of the call, formatted by the
            // ToTimeString extension.
            versionElement.SetAttribute("verdate", System.DateTime.Now.ToTimeString());
            var outerXml = document.OuterXml;
            return outerXml;
        }
    }

    /// <summary>
    /// A value type pairing a LoadState with a guid. Assigning it copies both fields, and
    /// default(SourceReference) holds the zero LoadState and Guid.Empty.
    /// </summary>
    public struct SourceReference
    {
        public LoadState Source;
        public System.Guid Identifier;
        public SourceReference(LoadState source, System.Guid identifier)
        {
            Source = source;
            Identifier = identifier;
        }
    }
    public class GuidStringComparer : System.Collections.Generic.IComparer<System.Guid>
    {
        private ITextTransformer transformer;
        public GuidStringComparer(ITextTransformer transformer)
        {
            this.transformer = transformer;
        }
        /// <summary>
        /// A null or non-Guid argument is treated as Guid.Empty, so it sorts before any real guid;
        /// for example, (null, some non-empty guid) returns -1.
        /// </summary>
        public int CompareObjects(object left, object right)
        {
            var first = System.Guid.Empty;
            if (left is System.Guid)
            {
                first = (System.Guid)left;
            }
            var second = System.Guid.Empty;
            if (right is System.Guid)
            {
                second = (System.Guid)right;
            }
            return ((System.Collections.Generic.IComparer<System.Guid>)this).Compare(first, second);
        }
        /// <summary>
        /// Empty guids sort first: (Empty, Empty) gives 0, (x, Empty) gives 1 and (Empty, x) gives
        /// -1. Two non-empty guids are compared as their default "D"-format strings after
        /// transformer.Normalize, so the order follows that transformer rather than Guid's own
        /// ordering.
        /// </summary>
        int System.Collections.Generic.IComparer<System.Guid>.Compare(System.Guid first, System.Guid second)
        {
            if (second == System.Guid.Empty)
            {
                if (first == System.Guid.Empty)
                {
                    return 0;
                }
                return 1;
            }
            if (first == System.Guid.Empty)
            {
                return -1;
            }
            else
            {
                return transformer.Normalize(first.ToString()).CompareTo(transformer.Normalize(second.ToString()));
            }
        }
    }
}
