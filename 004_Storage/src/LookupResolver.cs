/*
 * Maps configuration records to Guids keyed by a string attribute and resolves a Guid for a
 * requested type or address, falling back to a default entry. BuildResolution walks the entries,
 * reads each record's XML root attributes and fills an insertion-ordered dictionary. It always
 * adds the fallback key under string-table entry 94. ResolveCachedGuid and ResolveByIndex then
 * read from that dictionary, and ResolveByIndex lazily fills a caller-owned cache of type id to
 * label. The remaining types are small helpers: text-to-number parsing with a -1 sentinel,
 * relation and error-code constants, id/text value holders, and a context holder that exports
 * three of its strings into a Hashtable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Text;
using UtilitiesMD;
using Android.Database;
using App.Configuration;
using Android.Util;
using Android.Net;

namespace Storage
{
    public class AnnotationImages
    {
        /// <summary>
        /// These three tags are read from the string table once, when the class is first
        /// initialized.
        /// </summary>
        public static string PrimaryTag = StringTable.ReadString(135);
        public static string SecondaryTag = StringTable.ReadString(146);
        public static string TertiaryTag = StringTable.ReadString(171);
				///<summary>
        /// Traverses the doc children, return a hashtable of their guids
        ///</summary>
        public static  OrderedSection BuildResolution(EntryList  entries,string keyName,IDocumentCache identitySource)
        {
            // The dictionary keeps insertion order, and a key is never overwritten, so the first
            // record that supplies a given label keeps it.
            OrderedDictionary guidsByKey = new OrderedDictionary();
            // This ends up holding the Guid of the first record whose Guid is non-empty, and stays
            // Guid.Empty if there is none.
            Guid defaultGuid = Guid.Empty;
            foreach (ConfigEntry rowData in entries)
            {
                // A record whose page Guid is Guid.Empty is skipped entirely and contributes
                // neither a label nor the default.
                Guid guidResult = identitySource.GetPageGuid(rowData.Id);
                if (guidResult != Guid.Empty)
                {
                    // The record is rebuilt as an XML document so that its root element's
                    // attributes can be read.
                    XmlDocument doc = ConfigXmlBuilder.BuildXmlDocument(identitySource.FindRecordById(rowData.Id));
                    // A missing or empty attribute adds no key for this record.
                    string label = XmlHelper.ReadAttribute(doc.DocumentElement, keyName, "");
                    if (!string.IsNullOrEmpty(label))
                    {
                        if (!guidsByKey.Contains(label))
                        {
                            guidsByKey.Add(label, guidResult);
                        }
                    }
                    // A record whose boolean attribute 94 is set claims the reserved key of the
                    // same name. Only the first such record keeps it.
                    if(XmlHelper.GetBoolAttribute(doc.DocumentElement,StringTable.ReadString(94),false))
                    {
                        if (!guidsByKey.Contains(StringTable.ReadString(94)))
                        {
                            guidsByKey.Add(StringTable.ReadString(94), guidResult);
                        }

                    }
                    // The same applies to attribute 109, whose entry ResolveCachedGuid returns
                    // when the type or Guid matches its target.
                    if (XmlHelper.GetBoolAttribute(doc.DocumentElement, StringTable.ReadString(109), false))
                    {
                        if (!guidsByKey.Contains(StringTable.ReadString(109)))
                        {
                            guidsByKey.Add(StringTable.ReadString(109), guidResult);
                        }

                    }
                    // For example, with records A (no Guid), B (g1) and C (g2), the default
                    // becomes g1.
                    if (defaultGuid == Guid.Empty)
                    {
                        defaultGuid = guidResult;
                    }
                }
            }
            // This guarantees that the fallback key exists for the resolvers. If no record had a
            // Guid, it maps to Guid.Empty.
            if (!guidsByKey.Contains(StringTable.ReadString(94)))
            {
                guidsByKey.Add(StringTable.ReadString(94), defaultGuid);
            }

            return new OrderedSection(guidsByKey, defaultGuid);
        }

        /// <summary>Return a guid for Address Type in the <see cref="OrderedDictionary"/> or
        /// if not found, default to type 1 then default to billing</summary>
        public static Guid ResolveCachedGuid(ItemRecord2 section, int addressType,
            Guid addressGuid, int targetType, Guid targetGuid, OrderedDictionary guidsByKey,string typeKey,
            Dictionary<int, string> keysByType,string keyName,IDocumentCache identitySource)
        {
            // If address type passed, try to find key, then just guid

            if (targetType > 0)
            {
                // A type match is only checked when targetType is positive. If the 109 entry is
                // absent, resolution falls through to the Guid check.
                if (addressType == targetType)
                {
                    if (guidsByKey.Contains(StringTable.ReadString(109)))
                    {
                        return (Guid)guidsByKey[StringTable.ReadString(109)];
                    }
                }
            }
            // The same shortcut applies by Guid: a matching address Guid returns the 109 entry
            // when it is present.
            if (targetGuid != Guid.Empty)
            {
                if (addressGuid == targetGuid)
                {
                    if (guidsByKey.Contains(StringTable.ReadString(109)))
                    {
                        return (Guid)guidsByKey[StringTable.ReadString(109)];
                    }
                }
            }
            // With a type key, the type id is read from the section's properties. Without one, the
            // fallback entry is returned directly.
            if (!string.IsNullOrEmpty(typeKey))
            {
                // When the key is not present, the properties are scanned for a key whose
                // lowercase form ends with suffix 124. The loop does not break, so the last match
                // in enumeration order wins.
                if (!section.Properties.ContainsKey(typeKey))
                {
                    foreach (DictionaryEntry entry in section.Properties)
                    {
                        if ((entry.Key.ToString().ToLower().EndsWith(StringTable.ReadString(124))))
                        {
                            typeKey = entry.Key.ToString();
                        }

                    }
                }

                // A missing value yields -1, which ResolveByIndex treats as "no type" and answers
                // with the fallback.
                int newAddressTypeid = section.GetInt(typeKey, -1);

                return ResolveByIndex(guidsByKey, keysByType, keyName, identitySource, newAddressTypeid);
            }
            else
            {
                // The unboxing cast relies on the fallback key being present, which
                // BuildResolution guarantees.
                return (Guid)guidsByKey[StringTable.ReadString(94)];
            }


        }

        public static Guid ResolveByIndex(OrderedDictionary guidsByKey,
            Dictionary<int, string> keysByType,string keyName,IDocumentCache identitySource, int typeId)
        {
            // Zero or negative ids skip the lookup and go straight to the fallback.
            if (typeId > 0)
            {
                // keysByType is a caller-owned cache. The first request for an id loads that
                // record and reads its keyName attribute, and the result is stored even when it is
                // an empty string, so the record is not loaded again on later calls.
                if (!keysByType.ContainsKey(typeId))
                {
                    string key = XmlHelper.ReadAttribute(ConfigXmlBuilder.BuildXmlDocument(identitySource.FindRecordById(typeId)).DocumentElement, keyName, "");
                    keysByType.Add(typeId, key);
                }
                if (keysByType.ContainsKey(typeId))
                {
                    // For example, if type 7's record has the label "North" and guidsByKey holds
                    // "North", that Guid is returned; otherwise the fallback is used.
                    if (guidsByKey.Contains(keysByType[typeId]))
                    {
                        return (Guid)guidsByKey[keysByType[typeId]];
                    }

                }

            }

            return (Guid)guidsByKey[StringTable.ReadString(94)];
        }

    }
	public class ValueParser
    {
        /// <summary>
        /// An empty string or a null literal returns -1. A null string passes both checks, and
        /// Convert.ToInt32 returns 0 for it; non-numeric text throws FormatException.
        /// </summary>
        public static int ParseInt(string value)
        {
            if (value != "")
            {
                if (!IsNullLiteral(value))
                {
                    return Convert.ToInt32(value);
                }
            }
            return -1;
        }
        /// <summary>
        /// Mirrors ParseInt with decimal.MinusOne as the sentinel, but decimal.Parse throws for
        /// null input instead of returning zero.
        /// </summary>
        public static decimal ParseDecimal(string value)
        {
            if (value != "")
            {
                if (!IsNullLiteral(value))
                {
                    return decimal.Parse(value);
                }
            }
            return decimal.MinusOne;
        }

        /// <summary>
        /// Compares the lowercased value against two string-table entries. Null or empty input
        /// returns false.
        /// </summary>
        public static bool IsNullLiteral(string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;

            if (value.ToLower() == StringTable.ReadString(182) || value.ToLower() == StringTable.ReadString(189))
                return true;

            return false;
        }       
        /// <summary>
        /// Returns the text between the first and second '/' of attribute 216: "a/b/c" gives "b",
        /// "a/" gives "", and no slash gives "".
        /// </summary>
        public static string ExtractSecondSegment(XmlElement element)
        {
            string label = XmlHelper.ReadAttribute(element, StringTable.ReadString(216), "");
            if (!string.IsNullOrEmpty(label))
            {
                if (!string.IsNullOrEmpty(label))
                {
                    if (label.IndexOf('/') != -1)
                    {
                        return label.Split('/')[1];
                    }
                }
            }
            return "";
        }

    }

    #region validation tables
    /// <summary>
    /// Being const, these strings and the negative codes from -2 to -17 are compiled directly into
    /// any caller that uses them.
    /// </summary>
    public class RelationKeys
    {
        public const string AuditCustomerRelation = "AuditForCustomer";
        public const string LocationCustomerRelation = "LocationForCustomer";
        public const string AddressCustomerRelation = "AddressForCustomer";
        public const string CustomerUserRelation = "CustomerForUser";
        public const string AuditLocationRelation = "AuditForLocation";
        public const string SharedSecretKey = "SharedSecret";
        public const string LocationUserRelation = "LocationForUser";
        public const int ErrorCodeTwo = -2;
        public const int ErrorCodeThree = -3;
        public const int ErrorCodeFour = -4;
        public const int ErrorCodeFive = -5;
        public const int ErrorCodeSix = -6;
        public const int ErrorCodeSeven = -7;
        public const int ErrorCodeEight = -8;
        public const int ErrorCodeNine = -9;
        public const int ErrorCodeTen = -10;
        public const int ErrorCodeEleven = -11;
        public const int ErrorCodeTwelve = -12;
        public const int ErrorCodeThirteen = -13;
        public const int ErrorCodeFourteen = -14;
        public const int ErrorCodeFifteen = -15;
        public const int ErrorCodeSixteen = -16;
        public const int ErrorCodeSeventeen = -17;
    }
    #endregion

    /// <summary>
	/// A pair of Results returned from a query or querypreferred
	/// </summary>
   public class IdentifiedValue
    {
        /// <summary>
        /// The id and text pair is mutable through its properties. Index is only set by the
        /// three-argument constructor and otherwise stays 0.
        /// </summary>
        private Guid id;
        private string text;
        private int index;

        public IdentifiedValue(Guid id, string text)
        {
            this.id = id;
            this.text = text;
        }

        public IdentifiedValue(Guid id, string text, int index)
        {
            this.id = id;
            this.text = text;
            this.index = index;
        }
		public Guid Id
		{
			get{ return id;}
			set{ id = value;}
		}
		public string Text
		{
			get{ return text;}
			set{ text = value;}
		}

        /// <summary>
        /// Removes the separator followed by the guid from the serialized value.
        /// </summary>
        public string TextWithoutId
        {
            get
            {
                // Removes every occurrence of separator 235 followed by the Guid in its default
                // lowercase hyphenated form. For example, "Name" + separator + id becomes "Name".
                // A null text throws here.
                return text.Replace(StringTable.ReadString(235) + id.ToString(), "");
            }
        }


        public int Index
		{
            get { return index; }
            set { index = value; }
		}

    }
    /// <summary>
    /// Adds a read-only label and priority. The base two-argument constructor is used, so Index
    /// stays 0.
    /// </summary>
    public class ExtendedValue : IdentifiedValue
    {
        private int priority;
        private string label;
        public ExtendedValue(Guid id, string text,
            string label, int priority)
            : base(id, text)
        {
            this.label = label;
            this.priority = priority;
        }
        public string Label
        {
            get { return label; }
        }
        public int Priority
        {
            get { return priority; }
        }
    }
    class ReservedMarker
    {
    }
    #region Login Stuff

	/// <summary>
	/// Constructors leave any unset string as null, and none of them assigns Entries.
	/// </summary>
	public class ContextInfo
    {
        private string firstValue;
        private string secondValue;
        private string thirdValue;
        private string fourthValue;
        private Hashtable entries;
        public ContextInfo(string firstValue, string secondValue,
            string thirdValue, string fourthValue)
        {
            this.firstValue = firstValue;
            this.secondValue = secondValue;
            this.thirdValue = thirdValue;
            this.fourthValue = fourthValue;
        }

        public ContextInfo(string firstValue)
        {
            this.firstValue = firstValue;
        }

        public ContextInfo()
        {
        }
        #region Property Definitions

        public string FirstValue
        {
            get
            {
                return this.firstValue;
            }
            set
            {
                this.firstValue = value;
            }
        }

        public string SecondValue
        {
            get
            {
                return this.secondValue;
            }
            set
            {
                this.secondValue = value;
            }
        }

        public string ThirdValue
        {
            get
            {
                return this.thirdValue;
            }
            set
            {
                this.thirdValue = value;
            }
        }

        public string FourthValue
        {
            get
            {
                return this.fourthValue;
            }
            set
            {
                this.fourthValue = value;
            }
        }

        public Hashtable Entries
        {
            get
            {
                return this.entries;
            }
            set
            {
                this.entries = value;
            }
        }
        #endregion
        /// <summary>
        /// Each call builds a new table holding only the second, third and fourth values under
        /// three string-table keys. FirstValue and Entries are not exported, and null values are
        /// stored as they are.
        /// </summary>
        public Hashtable ToHashtable()
        {
            Hashtable good = new Hashtable();
            good.Add(StringTable.ReadString(238), secondValue);
            good.Add(StringTable.ReadString(249), thirdValue);
            good.Add(StringTable.ReadString(272), fourthValue);
            return good;
        }
    }
    #endregion
}
