using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using Mono.Data.Sqlite;
using App.Configuration;
using App.Files;
using Storage;

namespace App
{
    public partial class PageRepository : IDocumentStore, IDocumentCache
    {
        /// <summary>
        /// Adds the entries linked to the group's record to the group, as the view configuration asks.
        /// </summary>
        /// <param name="config">The xml configuration of the view.</param>
        /// <param name="group">The item group of the view.</param>
        public void ApplyPageRules(System.Xml.XmlElement config,
            ItemGroup group)
        {
            if (config != null)
            {
                if (group.Tag != null)
                {
                    // Only positive ids count. A tag that fails to parse gives -1, and zero is
                    // also skipped.
                    if (ViewHelpers.ParseIntOrDefault(group.Tag.ToString(), -1) > 0)
                    {
                        int recordId
                            = ViewHelpers.ParseIntOrDefault(
                            group.Tag.ToString(), -1);

                        CacheItem record =
                            nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetCacheItem(recordId);

                        if (record != null)
                        {
                            group.IsSelected = true;

                            // Each source is read with a default of true. A view configuration
                            // that omits the attribute still gets those entries.
                            if (XmlHelper.GetBoolAttribute(config, StringDecoder.DecodeString(74262), true))
                            {
                                System.Collections.ObjectModel.Collection<FileEntry> entries
                                    = nornedex.General.Forms.ConfiguredApplication.Instance.Store.database.MergeEntriesByName(StringDecoder.DecodeString(74293), record.ParentIndex);
                                if (entries != null)
                                {
                                    foreach (FileEntry entry in entries)
                                    {
                                        group.AddAttribute(entry);
                                    }
                                }
                            }

                            if (XmlHelper.GetBoolAttribute(config, StringDecoder.DecodeString(74298), true))
                            {
                                System.Collections.ObjectModel.Collection<FileEntry> entries
                                    = nornedex.General.Forms.ConfiguredApplication.Instance.Store.database.MergeEntriesByName(StringDecoder.DecodeString(74329), record.TemplateId);
                                if (entries != null)
                                {
                                    foreach (FileEntry entry in entries)
                                    {
                                        group.AddAttribute(entry);
                                    }
                                }
                            }

                            // The outer test ORs the two flags so the record's entries are fetched
                            // once if either kind is wanted. The loop below then decides per
                            // entry: entries outside the one category follow the first flag
                            // (default true), and entries in that category follow the second flag
                            // (default false).
                            if (XmlHelper.GetBoolAttribute(config, StringDecoder.DecodeString(74334), true)
                                || XmlHelper.GetBoolAttribute(config, StringDecoder.DecodeString(74373), false))
                            {
                                System.Collections.ObjectModel.Collection<FileEntry> entries
                                    = nornedex.General.Forms.ConfiguredApplication.Instance.Store.database.GetChildEntries(recordId);

                                if (entries != null)
                                {
                                    foreach (FileEntry entry in entries)
                                    {
                                        // The two category tests are exact opposites, so each
                                        // entry is added at most once by this loop.
                                        if (entry.Category != StringDecoder.DecodeString(74404))
                                        {
                                            if (XmlHelper.GetBoolAttribute(config, StringDecoder.DecodeString(74334), true))
                                            {
                                                group.AddAttribute(entry);
                                            }
                                        }

                                        if (entry.Category == StringDecoder.DecodeString(74404))
                                        {
                                            if (XmlHelper.GetBoolAttribute(config, StringDecoder.DecodeString(74373), false))
                                            {
                                                group.AddAttribute(entry);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The group is marked selected on every path, including a null config, a missing or
            // non-positive tag, or an unknown record, so callers always get a selected group
            // whether or not any entries were added.
            group.IsSelected = true;
        }

        /// <summary>
        /// Tests whether the item's date lies further back than the configured number of days
        /// </summary>
        /// <param name="itemDate">The date on the item</param>
        /// <param name="viewElement">The XmlElement describing the item in the current view</param>
        /// <returns>Whether or not the item should be excluded</returns>
        private bool IsOlderThanMaxDays(System.DateTime itemDate, System.Xml.XmlElement viewElement)
        {
            int days = 
                XmlHelper.GetIntAttribute(viewElement, StringDecoder.DecodeString(74419), -1);

            if (days >= 0)
            {
                // A missing attribute gives -1, which turns the filter off. Both the item and the
                // cutoff are cut to midnight, so with days = 7 an item dated exactly seven days
                // back is kept. With days = 0, any item dated before today is excluded.
                if (itemDate.Date < System.DateTime.Today.AddDays(-1 * days))
                {   //then the item is too old, so exclude it from the list
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tests whether the item's date lies further back than the configured number of days
        /// </summary>
        /// <param name="itemDate">The date on the item</param>
        /// <param name="viewElement">The XmlElement describing the item in the current view</param>
        /// <returns>Whether or not the item should be excluded</returns>
        private bool IsOlderThanLimitDays(System.DateTime itemDate, System.Xml.XmlElement viewElement)
        {
            int days = 
                XmlHelper.GetIntAttribute(viewElement, StringDecoder.DecodeString(74470), -1);
            if (days >= 0)
            {
                // This is the same test as IsOlderThanMaxDays, reading a different attribute. A
                // value of -1 or a missing attribute disables it.
                if (itemDate.Date < System.DateTime.Today.AddDays(-1 * days))
                {   //then the item is too old, so exclude it from the list
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tests whether the item's date lies further ahead than the configured number of days
        /// </summary>
        /// <param name="itemDate">The date on the item</param>
        /// <param name="viewElement">The XmlElement describing the item in the current view</param>
        /// <returns>Whether or not the item should be excluded</returns>
        private bool IsNewerThanMaxDays(System.DateTime itemDate, System.Xml.XmlElement viewElement)
        {
            int days = 
                XmlHelper.GetIntAttribute(viewElement, StringDecoder.DecodeString(74513), -1);
            if (days >= 0)
            {
                // Here the item is cut to midnight but the bound keeps the time of day. An item
                // dated exactly `days` ahead sits at midnight, which is not after the bound, so it
                // is kept. Only items at least one day further ahead are excluded. With days = 0,
                // tomorrow's items are excluded.
                if (itemDate.Date > System.DateTime.Now.AddDays(days))
                {   //then the item is too far ahead, so exclude it from the list
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tests whether the item's date lies further ahead than the configured number of days
        /// </summary>
        /// <param name="itemDate">The date on the item</param>
        /// <param name="viewElement">The XmlElement describing the item in the current view</param>
        /// <returns>Whether or not the item should be excluded</returns>
        private bool IsNewerThanLimitDays(System.DateTime itemDate, System.Xml.XmlElement viewElement)
        {
            int days = 
                XmlHelper.GetIntAttribute(viewElement, StringDecoder.DecodeString(74556), -1);
            if (days >= 0)
            {
                // This is the same test as IsNewerThanMaxDays, reading a different attribute.
                if (itemDate.Date > System.DateTime.Now.AddDays(days))
                {   //then the item is too far ahead, so exclude it from the list
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the key for a view item, depending on the arguments used to create it.  Usually returns the first key
        /// that is found in the select list, else it returns the caption key.
        /// </summary>
        /// <param name="reader">An SqliteDataReader containing the current row</param>
        /// <param name="selectList">An XmlNodeList of select fields the keys are matched against.</param>
        /// <param name="captionIndex">Index of caption in the data reader</param>
        /// <param name="useIndex">If true, return the index item</param>
        /// <param name="useAdditionalInfo">If true, return the additional info</param>
        /// <param name="indexIndex">Index of the index item in the reader</param>
        /// <param name="additionalInfoIndex">Index of the additional info in the reader</param>
        /// <returns>The appropriate string for the grid item</returns>
        private string BuildCacheKey(Mono.Data.Sqlite.SqliteDataReader reader,
            System.Xml.XmlNodeList selectList, int captionIndex, bool useIndex,
            bool useAdditionalInfo, int indexIndex, int additionalInfoIndex)
        {
            // Keys are tried in a fixed order: the index key, then the key from the
            // additional-info xml, then the caption key. The first one present in the select list
            // wins. If none match, the bare caption prefix is returned so there is always a key.
            if (useIndex)
            {   //then, first search the item itself
                string key 
                    = StringDecoder.DecodeString(73209) + reader[indexIndex].ToString();
                if (IndexOfAttributeNamed(selectList, key) != -1)
                {   //then a match has been found for the parent
                    return key;
                }
            }
            if (useAdditionalInfo && additionalInfoIndex != -1 && reader[additionalInfoIndex] != System.DBNull.Value)
            {   //then search for the optional item
                string additionalXml = (string)reader[additionalInfoIndex];

                // LoadXml throws on malformed xml, and that exception is not caught here. A DBNull
                // value is screened out above, but an empty string is not.
                System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                // With no resolver, external entities and DTDs named in the stored xml are not
                // fetched while parsing.
                document.XmlResolver = null;
                document.LoadXml(additionalXml);

                string key = StringDecoder.DecodeString(73230)
                    + XmlHelper.GetNodeText(document, StringDecoder.DecodeString(74615));

                if (IndexOfAttributeNamed(selectList, key) != -1)
                {   //then a match has been found for the parent
                    return key;
                }
            }
            // With captionIndex = -1 only the prefix is used. Otherwise the two substrings are
            // stripped from the caption so it can match an attribute name.
            string caption = StringDecoder.DecodeString(73249) + (captionIndex == -1 ? ""
                : StringDecoder.DecodeString(3782) 
                + reader[captionIndex].ToString().Replace
                (StringDecoder.DecodeString(5396), "").Replace(StringDecoder.DecodeString(3964), ""));

            if (IndexOfAttributeNamed(selectList, caption) != -1)
            {   //then a match has been found for the parent
                return caption;
            }
            // This fallback is the same prefix the caption key starts with when captionIndex is
            // -1.
            return StringDecoder.DecodeString(73249);
        }

        /// <summary>
        /// Returns true if one exists in the select list that starts with the prefix passed in
        /// </summary>
        /// <param name="selectList">the select list</param>
        /// <param name="prefix">the start of the attribute name</param>
        /// <returns>Whether a matching attribute was found</returns>
        private bool HasAttributeStartingWith(System.Xml.XmlNodeList selectList, string prefix)
        {
            if (selectList != null)
            {
                foreach (XmlElement element in selectList)
                {
                    // StartsWith without a comparison argument uses the current culture, so the
                    // result can differ between device locales.
                    foreach (XmlAttribute attribute in element.SelectNodes(StringDecoder.DecodeString(74640)))
                    {
                        if (attribute.Name.StartsWith(
                                    prefix))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the index of the xmlnodelist of nodes that contains an attribute that's name
        /// matches the matchString.
        /// </summary>
        /// <param name="selectList">An xml node list of select fields</param>
        /// <param name="matchString">The value to match the attributes against</param>
        /// <returns>-1 of no match found, else the index of the node</returns>
        private int IndexOfAttributeNamed(System.Xml.XmlNodeList selectList, string matchString)
        {
            if (selectList != null)
            {
                for (int i = 0; i < selectList.Count; i++)
                {
                    // Each node is cast to XmlElement. A non-element node in the list throws
                    // InvalidCastException. The name test is exact and case-sensitive, and the
                    // index of the first matching element is returned.
                    foreach (XmlAttribute attribute in ((XmlElement)selectList[i]).SelectNodes(StringDecoder.DecodeString(74640)))
                    {
                        if (attribute.Name == matchString)
                        {
                            return i;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the text value for a view item, built from each '+'-separated part of the expression.
        /// </summary>
        /// <param name="reader">An SqliteDataReader containing the current row</param>
        /// <param name="builder">An XmlDocument containing the builder used to construct the current view</param>
        /// <param name="lookups">An XmlDocument containing the lookups used to construct the builder</param>
        /// <param name="isKey">Whether or not we need the isKey data</param>
        /// <param name="lookupTable">A Hashtable containing dictionary-style lookups for quick retrieval of data</param>
        /// <param name="group">The item group that represents the current screen</param>
        /// <param name="thirdArgument">The third optional argument of the isKey statement</param>
        /// <param name="fourthArgument">The fourth optional argument of the isKey statement</param>
        /// <param name="matchString">The expression to build the text from</param>
        /// <returns>The appropriate string for the grid item</returns>
        private string BuildPageContent(Mono.Data.Sqlite.SqliteDataReader reader,
            System.Xml.XmlDocument builder, System.Xml.XmlDocument lookups, bool isKey,
            System.Collections.Hashtable lookupTable, ItemGroup group, string thirdArgument,
            string fourthArgument, string matchString)
        {
            string result = "";

            // Each '+'-separated part is either a literal or a field. Parts that produce null or
            // empty text add nothing at all, not even a separator.
            foreach (string part in matchString.Split('+'))
            {
                string text = null;
                bool isLiteral = false;
                //see if it's a string
                if (part.StartsWith(StringDecoder.DecodeString(74645)))
                {
                    // This drops the first five characters, so the literal prefix is taken to be
                    // five characters long. Changing the prefix means changing this count.
                    text = part.Substring(5);
                    isLiteral = true;
                }
                else
                {
                    string wildCard = fourthArgument;
                    // The wildcard passed down is swapped only for parts with these prefixes and
                    // only when fourthArgument holds the matching value. Every other part gets
                    // fourthArgument unchanged.
                    if (part.StartsWith(StringDecoder.DecodeString(73305)))
                    {
                        if (fourthArgument == StringDecoder.DecodeString(3100))
                            wildCard = StringDecoder.DecodeString(68316);
                    }
                    if (part.StartsWith(StringDecoder.DecodeString(74656)))
                    {
                        if (fourthArgument == StringDecoder.DecodeString(68316))
                            wildCard = StringDecoder.DecodeString(74677);
                    }

                    text = ResolveFieldText(reader, builder,
                        lookups, part, isKey,
                        wildCard, lookupTable, group, thirdArgument);

                }

                if (!String.IsNullOrEmpty(text))
                {
                    result += text;

                    if (!isLiteral)
                    {
                        // A separator follows every non-literal part, so the result ends with a
                        // separator whenever its last non-empty part is a field. Literals are
                        // joined with no separator.
                        result += StringDecoder.DecodeString(59);
                    }
                }
            }

            return result;
        }

        private string ReplaceTokens(string source, string startToken, string endToken)
        {
            string sout = source;

            bool added = false;
            if (startToken == StringDecoder.DecodeString(74150) || startToken == StringDecoder.DecodeString(74160) 
                || startToken == StringDecoder.DecodeString(74229))
            {
                added = true;
            }

            // Each pass rebuilds the string and searches again from the start, so tokens are
            // replaced left to right until none remain.
            for (int ndxStartDate = sout.IndexOf(startToken); ndxStartDate != -1; ndxStartDate = sout.IndexOf(startToken))
            {
                string strScrap = sout.Substring(0, ndxStartDate);
                int ndxEndDate = sout.IndexOf(endToken, ndxStartDate + startToken.Length);
                // If any start token has no end token, the untouched source is returned and every
                // substitution made so far is discarded.
                if (ndxEndDate == -1)
                    return source;   //pathological case

                string strSubstitution = "";

                string subValue = null;
                string subValue2 = sout.Substring(ndxStartDate + startToken.Length, ndxEndDate - (ndxStartDate + startToken.Length));
                // Only three token kinds take a ':'-separated second value. Any pieces after the
                // second are ignored.
                if (added)
                {
                    if(subValue2.IndexOf(':') != -1)
                    {
                        string[] bits = subValue2.Split(':');
                        subValue2 = bits[0];
                        subValue = bits[1];
                    }
                }

                if (startToken == StringDecoder.DecodeString(74150))
                {   //then it's a field in the current record

                    if (string.IsNullOrEmpty(subValue))
                    {
                        strSubstitution = ResolvePage(subValue2);
                    }
                    else
                    {
                        //need to check for an index into the import
                        int ndxValue = -1;
                        Guid gndxValue = Guid.Empty;

                        if (subValue.StartsWith(StringDecoder.DecodeString(74700)))
                        {
                            // The value is tried as an integer index before a Guid. An unparseable
                            // value, or -1, leaves the substitution empty, so the token is
                            // removed.
                            if (int.TryParse(subValue2, out ndxValue) && ndxValue != -1)
                            {
                                string strValue = GetSettingText(ndxValue, subValue.Replace(StringDecoder.DecodeString(74700), ""));
                                if (!String.IsNullOrEmpty(strValue))
                                {
                                    strSubstitution = ResolvePage(strValue);
                                }
                            }
                            else if (ViewHelpers.ParseGuidOrEmpty(subValue2) != Guid.Empty)
                            {
                                gndxValue = ViewHelpers.ParseGuidOrEmpty(subValue2);

                                string strValue = GetString(gndxValue, subValue.Replace(StringDecoder.DecodeString(74700), ""));
                                if (!String.IsNullOrEmpty(strValue))
                                {
                                    strSubstitution = ResolvePage(strValue);
                                }
                            }
                        }
                        else if (int.TryParse(subValue2, out ndxValue) && ndxValue != -1)
                        {
                            strSubstitution = GetSettingText(ndxValue, subValue);
                        }
                        else if (ViewHelpers.ParseGuidOrEmpty(subValue2) != Guid.Empty)
                        {
                            gndxValue = ViewHelpers.ParseGuidOrEmpty(subValue2);

                            strSubstitution = GetString(gndxValue, subValue);
                        }
                    }
                }
                else if (startToken == StringDecoder.DecodeString(74160))
                {
                    int ndxTemp = -1;
                    if (int.TryParse(subValue2, out ndxTemp) && ndxTemp != -1)
                    {
                        if (string.IsNullOrEmpty(subValue))
                        {
                            strSubstitution = GetValueByIndex(ndxTemp);
                        }
                        else
                        {
                            strSubstitution = GetSettingText(ndxTemp, subValue);
                        }
                    }
                }
                else if (startToken == StringDecoder.DecodeString(3107))
                {
                    //then it is a special value of the form <code>:id:[22].  
                    string[] splits = subValue2.Split(':');
                    // This needs exactly three ':'-separated parts: mask, name and a record id
                    // that is not -1. Anything else replaces the token with nothing.
                    if (splits.Length == 3)
                    {
                        string indexMask = splits[0];
                        int cIndex = -1;
                        if (int.TryParse(splits[2], out cIndex) && cIndex != -1)
                        {
                            if (indexMask == StringDecoder.DecodeString(74329))
                            {
                                CacheItem settingRecord = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetCacheItem(cIndex);
                                strSubstitution = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetSetting(settingRecord.TemplateId, splits[1]);
                            }
                            else if (indexMask == StringDecoder.DecodeString(74293))
                            {
                                CacheItem displayRecord = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetCacheItem(cIndex);
                                strSubstitution = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetDisplayName(displayRecord.ParentIndex, splits[1]);
                            }
                        }
                    }
                }
                else if (startToken == StringDecoder.DecodeString(74204))
                {
                    //then it's a referenced view
                    int ndxTemp = -1;
                    if (int.TryParse(subValue2, out ndxTemp) && ndxTemp != -1)
                    {
                        Collection<int> refValues = nornedex.General.Forms.ConfiguredApplication.Instance.GetLocationIds(nornedex.General.Forms.ConfiguredApplication.Instance.CurrentUser.UserId);

                        // The command and reader are disposed by the using blocks even if parsing
                        // a row's xml throws.
                        using (SqliteCommand cmdReferenceView = database.CreateInCommand(ndxTemp, refValues))
                        {
                            string captionValue = StringDecoder.DecodeString(74733);
                            string captionAttribute = StringDecoder.DecodeString(68714);

                            using (SqliteDataReader readerChildren = cmdReferenceView.ExecuteReader())
                            {
                                while (readerChildren.Read())
                                {
                                    if (readerChildren[StringDecoder.DecodeString(64615)] != System.DBNull.Value)
                                    {
                                        System.Xml.XmlTextReader xreader = new System.Xml.XmlTextReader(new System.IO.StringReader((string)readerChildren[StringDecoder.DecodeString(64615)]));
                                        xreader.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
                                        // With no resolver, stored xml cannot pull in external
                                        // resources while being read.
                                        xreader.XmlResolver = null;

                                        while (xreader.Read())
                                        {
                                            if (xreader.NodeType == System.Xml.XmlNodeType.Element)
                                            {
                                                if (xreader.Name == captionValue)
                                                {
                                                    string xvalue = xreader.GetAttribute(captionAttribute);
                                                    if (!string.IsNullOrEmpty(xvalue))
                                                    {
                                                        xvalue = xvalue.Replace(StringDecoder.DecodeString(3888), StringDecoder.DecodeString(74750));
                                                        if (!string.IsNullOrEmpty(xvalue))
                                                        {
                                                            // Values after the first are preceded by two
                                                            // separators, so the captions from all rows are
                                                            // joined with a double separator.
                                                            if (!string.IsNullOrEmpty(strSubstitution))
                                                            {
                                                                strSubstitution += StringDecoder.DecodeString(3888);
                                                                strSubstitution += StringDecoder.DecodeString(3888);
                                                            }
                                                            strSubstitution += xvalue;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (startToken == StringDecoder.DecodeString(74229))
                {
                    //then it's a substituion request
                    int ndxTemp = -1;
                    if (int.TryParse(subValue2, out ndxTemp) && ndxTemp != -1)
                    {
                        ContextInfo csi = GetItem(ndxTemp);
                        if (csi != null)
                        {
                            if (string.IsNullOrEmpty(subValue))
                            {
                                strSubstitution = csi.FirstValue;
                                if (!string.IsNullOrEmpty(csi.SecondValue))
                                {
                                    // Subtitle and details are appended only when non-empty, each
                                    // after one separator.
                                    strSubstitution = strSubstitution + StringDecoder.DecodeString(59) + csi.SecondValue;
                                }
                                if (!string.IsNullOrEmpty(csi.FourthValue))
                                {
                                    strSubstitution = strSubstitution + StringDecoder.DecodeString(59) + csi.FourthValue;
                                }
                            }
                            else
                            {
                                strSubstitution = GetItemValue(ndxTemp, subValue);
                            }
                        }
                    }
                }
                else if (startToken == StringDecoder.DecodeString(74219))
                {
                    //then then it's a reference to a different unique instance of a form

                    //the value sent in is in the format ^GUID:mask^, where GUID is the guid of the unique form,
                    //and the mask is the mask to fill in with the data in the unique form's report
                    string[] insFldInfo = subValue2.Split(':');
                    if (insFldInfo.Length > 1)
                    {
                        string insGuid = insFldInfo[0];
                        // The mask is everything after the first ':', so the mask itself may
                        // contain colons. `new Guid` throws on a first part that is not a valid
                        // Guid.
                        string insMask = subValue2.Substring(insGuid.Length + 1);

                        FormXmlProcessor processor = new FormXmlProcessor(new Guid(insGuid));
                        strSubstitution = processor.ExpandTemplate(insMask, null, null, null);
                    }
                }

                // The text before the token, the substitution and the text after the end token are
                // joined. An empty substitution simply deletes the token.
                sout = strScrap + strSubstitution + sout.Substring(ndxEndDate + endToken.Length);
            }

            return sout;
        }
    }
}
