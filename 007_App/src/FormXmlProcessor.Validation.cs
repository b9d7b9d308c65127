/*
 * Checks form entries described in XML against the form's data document and reports the outcome
 * through a DelimitedList whose IsQuoted flag this code only ever sets to false, on a failure.
 * BuildValidationResult works out how many repeated occurrences each entry has, then checks each
 * qualifying field of each occurrence using ReadNodeValue, HasExclusion and an annotation
 * validator. ValidateAll and GetStatus loop over the root node's sections and treat IsQuoted on
 * the returned list as the pass or fail verdict. CountNodes, HasExclusion and GetErrorMessage all
 * query the shared document field, and they return a fallback when it is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using nornedex.General.Forms;
using App.Configuration;

namespace App
{
    public partial class FormXmlProcessor : IPageProvider
    {
        /// <summary>
        /// With collectMessages false, the method returns at the first failure with IsQuoted false
        /// and no message added. With it true, the method keeps going and adds one formatted
        /// message per failure, so the caller gets the full list. When nothing fails, IsQuoted
        /// keeps whatever value the constructor gave it.
        /// </summary>
        public DelimitedList BuildValidationResult(XmlElement element, bool excludePageValues, TabNode tab, bool collectMessages, string caption, int index)
        {
            DelimitedList result = new DelimitedList(true);
            // Each selected entry is a group of fields, and its occurrence count decides how many
            // times those fields are checked.
            IEnumerator enumerator = element.SelectNodes(StringDecoder.DecodeString(117974)).GetEnumerator();
            while (enumerator.MoveNext())
            {
                XmlElement entry = (XmlElement)enumerator.Current;
                string pageName = XmlHelper.ReadAttribute(entry, StringDecoder.DecodeString(105747));
                bool repeatable = XmlHelper.GetBoolAttribute(entry, StringDecoder.DecodeString(63583), false);
                bool hasCount = false;
                int count = 1;
                // The page lookup runs first, then the control item list, then the option group.
                // The last of these that applies sets count. A -1 from either lookup skips the
                // whole entry instead of failing it.
                if (!string.IsNullOrEmpty(pageName) && pageName != StringDecoder.DecodeString(2701))
                {
                    hasCount = true;
                    // For example, a return of 3 makes the loop below check occurrences 0, 1 and
                    // 2.
                    count = PageCache.FindElementIndex(this, pageName, 1);
                    if (count == -1)
                    {
                        continue;
                    }
                }
                int nodeHandle = ControlNode.ParseAttributeInt(entry, Context.SecondaryId);
                if (nodeHandle > 0)
                {
                    hasCount = true;
                    // An item list count of 0 means the loop below runs no times, so the entry's
                    // fields are not checked at all.
                    count = ControlNode.CreateItemList(nodeHandle, entry).Count;
                }
                string groupName = XmlHelper.ReadAttribute(entry, StringDecoder.DecodeString(160446));
                if (!string.IsNullOrEmpty(groupName))
                {
                    hasCount = true;
                    count = OptionGroupControl.FindElementIndex(this, groupName, 1);
                    if (count == -1)
                    {
                        continue;
                    }
                }
                // The counted path in the document is used only for repeatable entries with no
                // other count source, and only when it matches more than one node. A -1, 0 or 1
                // from CountNodes, or an empty path, leaves count at 1.
                if (repeatable && !hasCount)
                {
                    XmlNode countNode = entry.SelectSingleNode(StringDecoder.DecodeString(160419));
                    if (countNode != null)
                    {
                        string path = countNode.Value;
                        if (path != string.Empty)
                        {
                            int nodeCount = CountNodes(index, path);
                            if (nodeCount > 1)
                            {
                                count = nodeCount;
                            }
                        }
                    }
                }
                for (int i = 0; i < count; i++)
                {
                    // Fields are selected again for each occurrence, and i is passed as the
                    // 0-based occurrence to the exclusion checks and to ReadNodeValue.
                    XmlNodeList fields = entry.SelectNodes(StringDecoder.DecodeString(109557));
                    List<string> pageValues = rootNode.PageValues;
                    IEnumerator fieldEnumerator = fields.GetEnumerator();
                    while (fieldEnumerator.MoveNext())
                    {
                        XmlElement field = (XmlElement)fieldEnumerator.Current;
                        string fieldName = field.GetAttribute(StringDecoder.DecodeString(63451));
                        // A field is skipped when it is a page value that the caller asked to
                        // exclude, when it is the tab's own field, or when it is neither flagged
                        // by its attribute nor of the one element kind that is always checked.
                        if (excludePageValues && pageValues.IndexOf(fieldName) != -1)
                        {
                            continue;
                        }
                        if (tab != null && fieldName == tab.Name)
                        {
                            continue;
                        }
                        if (field.GetAttribute(StringDecoder.DecodeString(92910)).ToLower() != StringDecoder.DecodeString(2359) && field.Name != StringDecoder.DecodeString(163044))
                        {
                            continue;
                        }
                        if (HasExclusion(field, i))
                        {
                            continue;
                        }
                        XmlNode parentNode = field.ParentNode;
                        // An exclusion on the parent node applies to every field under it for this
                        // occurrence.
                        if (HasExclusion(parentNode, i))
                        {
                            continue;
                        }
                        object value = ReadNodeValue(index, fieldName, i);
                        // The suffix is empty for the first occurrence. For i equal to 2 it wraps
                        // the 1-based number 3 in two fixed strings, which marks the repeated
                        // occurrence in the message.
                        string suffix = ((i != 0) ? (StringDecoder.DecodeString(66374) + (i + 1) + StringDecoder.DecodeString(66379)) : String.Empty);
                        // A null value means the field has no data for this occurrence, which
                        // counts as a failure.
                        if (value == null)
                        {
                            result.IsQuoted = false;
                            if (collectMessages)
                            {
                                result.Add(string.Format(StringDecoder.DecodeString(176738), caption, XmlHelper.GetAttributeText(entry, StringDecoder.DecodeString(2305), String.Empty, ConfiguredApplication.Instance.AppSettingValue), XmlHelper.GetAttributeText(field, StringDecoder.DecodeString(68316), String.Empty, ConfiguredApplication.Instance.AppSettingValue), suffix));
                                continue;
                            }
                            return result;
                        }
                        else if (field.Name == StringDecoder.DecodeString(162990))
                        {
                            // For this field kind the value must be an element. It is reloaded
                            // through OuterXml into a new XmlDocument so the validator gets a
                            // standalone document, and a null result from the validator means the
                            // content passed.
                            XmlElement valueElement = value as XmlElement;
                            if (valueElement != null)
                            {
                                XmlDocument valueDocument = new XmlDocument();
                                valueDocument.LoadXml(valueElement.OuterXml);
                                TextPair validationError = AnnotationPanel.ValidateDocument(valueDocument, XmlHelper.ReadAttribute(field, StringDecoder.DecodeString(68316)), ContextId);
                                if (validationError == null)
                                {
                                    continue;
                                }
                                // The validator's own text is used as the message here instead of
                                // the formatted one.
                                result.IsQuoted = false;
                                if (collectMessages)
                                {
                                    result.Add(validationError.Name);
                                    continue;
                                }
                                return result;
                            }
                            // A value that is not an element is reported with the same message as
                            // a missing value.
                            result.IsQuoted = false;
                            if (collectMessages)
                            {
                                result.Add(string.Format(StringDecoder.DecodeString(176738), caption, XmlHelper.GetAttributeText(entry, StringDecoder.DecodeString(2305), String.Empty, ConfiguredApplication.Instance.AppSettingValue), XmlHelper.GetAttributeText(field, StringDecoder.DecodeString(68316), String.Empty, ConfiguredApplication.Instance.AppSettingValue), suffix));
                                continue;
                            }
                            return result;
                        }
                        else if (field.Name == StringDecoder.DecodeString(404) && HasFlaggedAttribute(field))
                        {
                            // Each attribute whose name contains the marker and whose value equals
                            // the flag names a column through a text replacement on the attribute
                            // name. Every child row of the field's value element that lacks that
                            // column, or has it empty, is a failure, and each such row adds its
                            // own message.
                            foreach (object attributeItem in field.Attributes)
                            {
                                if (!((XmlAttribute)attributeItem).Name.Contains(StringDecoder.DecodeString(169335)) || ((XmlAttribute)attributeItem).Value != StringDecoder.DecodeString(2359))
                                {
                                    continue;
                                }
                                string columnName = field.GetAttribute(((XmlAttribute)attributeItem).Name.Replace(StringDecoder.DecodeString(92910), StringDecoder.DecodeString(63451)));
                                // If the value is not an element, the column check is skipped
                                // silently and nothing is reported for it.
                                XmlElement rowsElement = ReadNodeValue(index, fieldName, i) as XmlElement;
                                if (rowsElement == null)
                                {
                                    continue;
                                }
                                foreach (XmlNode rowNode in rowsElement.ChildNodes)
                                {
                                    XmlElement row = rowNode as XmlElement;
                                    if (row == null || !string.IsNullOrEmpty(row.GetAttribute(columnName)))
                                    {
                                        continue;
                                    }
                                    result.IsQuoted = false;
                                    if (!collectMessages)
                                    {
                                        return result;
                                    }
                                    result.Add(string.Format(StringDecoder.DecodeString(176738), caption, XmlHelper.GetAttributeText(entry, StringDecoder.DecodeString(2305), String.Empty, ConfiguredApplication.Instance.AppSettingValue), XmlHelper.GetAttributeText(field, StringDecoder.DecodeString(68316), String.Empty, ConfiguredApplication.Instance.AppSettingValue), suffix));
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Returns true for the table-like element kind when any attribute name, lowercased,
        /// contains the marker and that attribute's value equals the flag. This gates the row check
        /// in BuildValidationResult.
        /// </summary>
        private bool HasFlaggedAttribute(XmlElement element)
        {
            if (element.Name == StringDecoder.DecodeString(404))
            {
                foreach (XmlAttribute attribute in element.Attributes)
                {
                    if (attribute.Name.ToLower().Contains(StringDecoder.DecodeString(169335)) && attribute.Value == StringDecoder.DecodeString(2359))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns false when the node has no name attribute or no document is loaded. Otherwise it
        /// builds an XPath from the name plus an occurrence predicate and reports whether anything
        /// in the document matches. Occurrence 0 uses a fixed text, while occurrence 2, for
        /// example, uses a fixed prefix followed by 2.
        /// </summary>
        private bool HasExclusion(XmlNode node, int occurrence)
        {
            XmlAttribute xmlAttribute = node.Attributes[StringDecoder.DecodeString(63451)];
            if (xmlAttribute != null)
            {
                string value = xmlAttribute.Value;
                if (document != null)
                {
                    string text = ((occurrence == 0) ? StringDecoder.DecodeString(176792) : (StringDecoder.DecodeString(176773) + occurrence));
                    // The attribute value is concatenated into the format string before
                    // string.Format fills in the occurrence predicate.
                    string xpath = string.Format(StringDecoder.DecodeString(3107) + value + StringDecoder.DecodeString(176843), StringDecoder.DecodeString(176880) + text + StringDecoder.DecodeString(66379));
                    if (document.SelectSingleNode(xpath) != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public DelimitedList ValidateNode(string name)
        {
            return SelectEntries(name, false, false);
        }
        /// <summary>
        /// True only when a matching element under the root node carries the flag attribute set to
        /// true. The default passed for a missing attribute is false.
        /// </summary>
        public bool HasNode(string name)
        {
            return XmlHelper.GetBoolAttribute(rootNode.SelectSingleNode(StringDecoder.DecodeString(176653) + name + StringDecoder.DecodeString(2861)) as XmlElement, StringDecoder.DecodeString(92910), false);
        }
        /// <summary>
        /// Chooses among three resource strings. One is used when there is no document or no node
        /// for the name. The other two depend on whether ValidateNode returns a list with IsQuoted
        /// set.
        /// </summary>
        public string GetErrorMessage(string name)
        {
            if (document != null && document.SelectSingleNode(StringDecoder.DecodeString(114888) + name) != null)
            {
                if (ValidateNode(name).IsQuoted)
                {
                    return ConfiguredApplication.Instance.GetResourceString(2131427408);
                }
                return ConfiguredApplication.Instance.GetResourceString(2131427447);
            }
            return ConfiguredApplication.Instance.GetResourceString(2131427462);
        }
        /// <summary>
        /// A section is validated when HasNode is true or when it is the only section. The first
        /// failing section returns false, and an empty section list returns true.
        /// </summary>
        public bool ValidateAll(bool excludePageValues, TabNode tab)
        {
            XmlNodeList xmlNodeList = rootNode.SelectNodes(SchemaConstants.SettingText01);
            int count = xmlNodeList.Count;
            foreach (object item in xmlNodeList)
            {
                string attribute = ((XmlElement)item).GetAttribute(StringDecoder.DecodeString(63451));
                ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(176893) + attribute);
                if (HasNode(attribute) || count == 1)
                {
                    if (!SelectEntries(attribute, excludePageValues, tab, false).IsQuoted)
                    {
                        ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(177031));
                        return false;
                    }
                }
                ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(177171));
            }
            return true;
        }
        /// <summary>
        /// These overloads default to including page values and having no tab.
        /// </summary>
        public bool ValidateAll(bool excludePageValues)
        {
            return ValidateAll(excludePageValues, null);
        }
        public bool ValidateAll()
        {
            return ValidateAll(false);
        }
        /// <summary>
        /// Each property below returns the result of the rootNode predicate it calls, computed on
        /// every read.
        /// </summary>
        public bool HasChildren
        {
            get
            {
                return rootNode.IsEnabled();
            }
        }
        public bool IsEmpty
        {
            get
            {
                return rootNode.IsVisible();
            }
        }
        public bool HasSettingsNode
        {
            get
            {
                return rootNode.IsIndexable();
            }
        }
        public bool IsEnabled3
        {
            get
            {
                return rootNode.IsSecure();
            }
        }
        public bool IsHidden2
        {
            get
            {
                return rootNode.IsCached();
            }
        }
        public bool IsLocked
        {
            get
            {
                return rootNode.IsAllowed();
            }
        }
        public bool IsDefault
        {
            get
            {
                return rootNode.IsPrimary();
            }
        }
        public bool IsVisible
        {
            get
            {
                return rootNode.IsMirror();
            }
        }
        /// <summary>
        /// Only sections where HasNode is false and HasChild is true are validated, which is the
        /// opposite HasNode condition from ValidateAll. The first failure returns Invalid. If no
        /// section qualified, the result is Empty; otherwise it is Valid.
        /// </summary>
        public FormXmlProcessor.SectionStatus GetStatus()
        {
            XmlNodeList xmlNodeList = rootNode.SelectNodes(SchemaConstants.SettingText01);
            bool flag = false;
            foreach (XmlNode item in xmlNodeList)
            {
                string attribute = ((XmlElement)item).GetAttribute(StringDecoder.DecodeString(63451));
                if (!HasNode(attribute) && HasChild(attribute))
                {
                    if (!ValidateNode(attribute).IsQuoted)
                    {
                        return FormXmlProcessor.SectionStatus.Invalid;
                    }
                    flag = true;
                }
            }
            if (!flag)
            {
                return FormXmlProcessor.SectionStatus.Empty;
            }
            return FormXmlProcessor.SectionStatus.Valid;
        }
        /// <summary>
        /// The path is appended to a fixed prefix. When index is not -1, the query is first scoped
        /// to that indexed item under SchemaConstants.SettingText03. The method returns -1 without
        /// a document or query result, and otherwise a count that can be 0.
        /// </summary>
        public int CountNodes(int index, string path)
        {
            if (document != null)
            {
                string text = StringDecoder.DecodeString(3107) + path;
                if (index != -1)
                {
                    text = string.Format(StringDecoder.DecodeString(177309), index, SchemaConstants.SettingText03) + text;
                }
                XmlNodeList xmlNodeList = document.SelectNodes(text);
                if (xmlNodeList == null)
                {
                    return -1;
                }
                return xmlNodeList.Count;
            }
            return -1;
        }
        /// <summary>
        /// An element value yields its integer attribute, with -1 as the default. A string value is
        /// parsed. A null or any other value gives -1, so -1 also covers a stored value of -1.
        /// </summary>
        public int GetIntValue(int index, string path, int occurrence)
        {
            object obj = ReadNodeValue(index, path, occurrence);
            if (obj is XmlElement)
            {
                return XmlHelper.GetIntAttribute((XmlElement)obj, StringDecoder.DecodeString(3100), -1);
            }
            int result = -1;
            if (int.TryParse(obj as string, out result))
            {
                return result;
            }
            return -1;
        }
    }
}
