/*
 * Turns a field expression into text for one item group, drawing on XPath queries over page or
 * data XML, small markup fragments tied to the group, or a column of the current database row.
 * ResolveFieldText branches on the field's prefix. The XPath prefixes set a source document, some
 * flags and a start position for the query step; several other prefixes return at once; anything
 * else falls through to the column lookup. Markup it builds is stored in the caller's groupMarkup
 * table, at most once per group. IsFlaggedNode feeds the delimiter rule by inspecting a page's
 * XML, and the BindItems overloads fill in defaults before calling LoadItems.
 */
using System;
using System.Collections;
using System.Xml;
using Mono.Data.Sqlite;

using nornedex.Android.UI;
using Storage;

namespace App
{
    public partial class PageRepository : IDocumentStore, IDocumentCache
    {
        /// <summary>
        /// The result is empty when nothing matches. When replaceEscapes is set, every backslash-u
        /// pair in the result is replaced by escapeReplacement before it is returned. groupMarkup
        /// is changed in place and keeps only the first fragment recorded for a group.
        /// </summary>
        private string ResolveFieldText(SqliteDataReader reader, XmlDocument pageDocument, XmlDocument dataDocument, string field, bool replaceEscapes, string attributeName, Hashtable groupMarkup, ItemGroup group, string escapeReplacement)
        {
            string result = "";
            XmlDocument sourceDocument = null;
            bool allAttributes = false;
            bool anyAttribute = false;
            bool attributeType = false;

            string delimiter = null;
            // Starts as the caller's attribute name. It is swapped for a fixed name only when the
            // caller asked for "value" and a marker below names a different attribute.
            string selectedAttribute = attributeName;

            // Stays -1 unless an XPath prefix is matched; the step after the prefix checks uses -1
            // to choose the column lookup instead of a query.
            int position = -1;
            if (field.StartsWith("p3P{"))
            {
                sourceDocument = pageDocument;
                position = 4;
                if (field.Substring(position).StartsWith("allattr{"))
                {
                    position += 6;
                    allAttributes = true;
                    // The wildcard makes the query below end in "/@*", so it matches every
                    // attribute of the named element rather than one.
                    if (attributeName == "value")
                        selectedAttribute = "*";
                }
                else if (field.Substring(position).StartsWith("anyattr{"))
                {
                    position += 6;
                    anyAttribute = true;
                    if (attributeName == "value")
                        selectedAttribute = "*";
                }
                else if (field.Substring(position).StartsWith("at{"))
                {
                    position += 9;
                    attributeType = true;
                    if (attributeName == "value")
                        selectedAttribute = "attrtype";
                }
                else if (field.Substring(position).StartsWith("xpathlocator{"))
                {
                    position += 7;
                    if (attributeName == "value")
                        selectedAttribute = "xpathlocator";
                }
                // An optional delimiter segment may follow the marker. The text before the first
                // colon becomes the delimiter, and position moves past it and the colon so the
                // query starts after them.
                if (field.Substring(position).StartsWith("delim{"))
                {
                    position += 5;
                    // With no colon there is only one part, so the delimiter stays null and
                    // position is left where the segment check put it.
                    string[] parts = field.Substring(position).Split(':');
                    if (parts.Length > 1)
                    {
                        delimiter = parts[0];
                        position += delimiter.Length + 1;
                    }
                }
            }
            else if (field.StartsWith("p3PD{"))
            {
                // Takes the same markers as the page branch but queries the data document, and
                // never changes selectedAttribute.
                sourceDocument = dataDocument;
                position = 8;
                if (field.Substring(position).StartsWith("allattr{"))
                {
                    position += 6;
                    allAttributes = true;
                }
                else if (field.Substring(position).StartsWith("anyattr{"))
                {
                    position += 6;
                    anyAttribute = true;
                }
                else if (field.Substring(position).StartsWith("at{"))
                {
                    position += 9;
                    attributeType = true;
                }
                if (field.Substring(position).StartsWith("delim{"))
                {
                    position += 5;
                    string[] parts = field.Substring(position).Split(':');
                    if (parts.Length > 1)
                    {
                        delimiter = parts[0];
                        position += delimiter.Length + 1;
                    }
                }
            }
            else if (field.StartsWith("F4{"))
            {
                // If the code matches neither constant, nothing is returned and, with position
                // still -1, the field goes on to the column lookup.
                string code = field.Substring(4);
                if (code == "0S")
                    return StringDecoder.DecodeString(59);
                if (code == "DS")
                    return StringDecoder.DecodeString(5396);
            }
            else
            {
                // Returns the literal text after the prefix; for example "qval{abc" gives "abc".
                if (field.StartsWith("qval{"))
                    return field.Substring(5);
                // Only the exact "#rowid#" form returns here; any other rowid field falls through
                // to the column lookup.
                if (field.StartsWith("rowid{"))
                {
                    if (field.Substring(5) == "#rowid#")
                    {
                        // The group's Tag becomes the id attribute of the fragment.
                        string rowMarkup = "<Email FolderId=\"\" id=\"" + group.Tag.ToString() + "\"/>";
                        // A Hashtable indexer returns null for a missing key, so this check stops
                        // Add from throwing when the group already has a fragment.
                        if (groupMarkup[group] == null)
                            groupMarkup.Add(group, rowMarkup);
                        return rowMarkup;
                    }
                }
                else if (field.StartsWith("xpathlocator{"))
                {
                    string locator = field.Substring(8);
                    string locatorMarkup = "<Email xpathlocator=\"" + locator + StringDecoder.DecodeString(4050) + group.Tag.ToString() + "\"/>";
                    if (groupMarkup[group] == null)
                        groupMarkup.Add(group, locatorMarkup);
                    return locatorMarkup;
                }
                else if (field.StartsWith("at{"))
                {
                    string typeName = field.Substring(7);
                    string typeMarkup = "<Email at=\"" + typeName + StringDecoder.DecodeString(4050) + group.Tag.ToString() + "\"/>";
                    if (groupMarkup[group] == null)
                        groupMarkup.Add(group, typeMarkup);
                    return typeMarkup;
                }
                else if (field.StartsWith(StringDecoder.DecodeString(74989)))
                {
                    string text = field.Substring(3);
                    string textMarkup = StringDecoder.DecodeString(74219) + group.Tag.ToString() + StringDecoder.DecodeString(4050) + text + StringDecoder.DecodeString(74224);
                    if (groupMarkup[group] == null)
                        groupMarkup.Add(group, textMarkup);
                    return textMarkup;
                }
                else if (field.StartsWith("delim{"))
                {
                    // The field is split on every colon; for example "delim{x:drid" gives parts
                    // "delim{x" and "drid".
                    string[] parts = field.Split(':');
                    int pageId = -1;
                    int.TryParse(group.Tag.ToString(), out pageId);
                    if (parts.Length > 1)
                    {
                        if (parts[1] == "drid")
                        {
                            // A setting for the page takes priority over the flagged-node check.
                            // With a third part, such as "delim{x:drid:custom", that part
                            // ("custom") is returned instead of the fixed fragment.
                            if (pageId != -1 && HasSetting(pageId))
                            {
                                if (parts.Length <= 2)
                                    return "<Email drid=\"true\"/>";
                                else
                                    return parts[2];
                            }
                            else if (pageId != -1 && IsFlaggedNode(pageId))
                            {
                                return "<Email drfd=\"true\"/>";
                            }
                        }
                    }
                    // Any delimiter field that matches no rule above resolves to empty text, not
                    // to a column value.
                    return "";
                }
            }

            if (position >= 0)
            {
                if (sourceDocument != null)
                {
                    result = ""; bool markupBuilt = false; XmlNodeList nodes = null;
                    // A remainder that starts with or contains a slash is used as a path under
                    // "//". A bare name gets "/@" plus the selected attribute, so "Field" with
                    // attribute "value" becomes "//Field/@value".
                    if (field.Substring(position, 1) == "/")
                        nodes = sourceDocument.SelectNodes("//" + field.Substring(position));
                    else if (field.Substring(position).IndexOf("/") != -1)
                        nodes = sourceDocument.SelectNodes("//" + field.Substring(position));
                    else
                        nodes = sourceDocument.SelectNodes("//" + field.Substring(position) + "/@" + selectedAttribute);
                    foreach (XmlNode node in nodes)
                    {
                        string entry = "";
                        string nodeValue = node.Value;
                        // Values found under a marker are wrapped in a tagged fragment. Without a
                        // marker the raw node value is used as it is.
                        if (allAttributes || anyAttribute || attributeType)
                        {
                            if (nodeValue != "")
                            {
                                string openTag = ""; string closeTag = "";
                                if (allAttributes)
                                {
                                    openTag = "<allattr>"; closeTag = "</allattr>";
                                }
                                else if (anyAttribute)
                                {
                                    openTag = "<anyattr>"; closeTag = "</anyattr>";
                                }
                                else if (attributeType)
                                {
                                    openTag = "<attrtype>"; closeTag = "</attrtype>";
                                }
                                // The delimiter is appended inside c_value, after the node value,
                                // joined by a decoded separator.
                                if (!string.IsNullOrEmpty(delimiter))
                                    nodeValue += StringDecoder.DecodeString(4050) + delimiter;
                                entry = string.Format("<c_delim>{0}<c_value>{1}</c_value>{2}</c_delim>", openTag, nodeValue, closeTag);
                                markupBuilt = true;
                            }
                        }
                        else
                        {
                            entry = nodeValue;
                        }
                        // Entries are joined with "|" and empty ones are skipped. For example,
                        // values "a", "" and "b" give "a|b", and leading empty entries leave the
                        // result empty until the first non-empty one.
                        if (string.IsNullOrEmpty(result))
                            result = entry;
                        else if (!string.IsNullOrEmpty(entry))
                            result += "|" + entry;
                    }
                    // The whole joined result is recorded for the group only when at least one
                    // wrapped fragment was built.
                    if (markupBuilt && groupMarkup[group] == null)
                        groupMarkup.Add(group, result);
                }
            }
            else if (!string.IsNullOrEmpty(field))
            {
                // The field with every "#" and a decoded token removed is used as the column name;
                // for example "#Name#" reads column "Name". A field that reduces to nothing reads
                // no column.
                if (!string.IsNullOrEmpty(field.Replace("#", "").Replace(StringDecoder.DecodeString(59), "")))
                {
                    string columnName = field.Replace("#", "").Replace(StringDecoder.DecodeString(59), "");
                    // HasColumn guards the indexer, so a missing column leaves the result empty
                    // instead of failing.
                    if (HasColumn(reader, columnName))
                        result = reader[columnName].ToString();
                    if (string.IsNullOrEmpty(result))
                    {
                        // For the two names "z" and "flddata", an empty value falls back to the
                        // same name prefixed with "fld", such as column "fldz".
                        if (field == "z" || field == "flddata")
                        {
                            if (HasColumn(reader, "fld" + field))
                                result = reader["fld" + field].ToString();
                        }
                    }
                }
            }

            if (!replaceEscapes)
                return result;
            return (result ?? "").Replace("\\u", escapeReplacement);
        }

        /// <summary>
        /// True only when the page's XML exists, has an I1 element directly under a Form element,
        /// and that element carries a srcbind attribute.
        /// </summary>
        private bool IsFlaggedNode(int pageId)
        {
            XmlDocument pageXml = GetPageXmlById(pageId);
            if (pageXml != null)
            {
                if (pageXml.SelectSingleNode("//Form/I1") != null)
                {
                    if (((XmlElement)pageXml.SelectSingleNode("//Form/I1")).HasAttribute("srcbind"))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses no host; the next overload then fills in enabled as true.
        /// </summary>
        public void BindItems(ComboBox comboBox, int fieldId, ParameterResolver resolver, string source, bool sorted, int selectedIndex, ComboChangeHandler changeHandler)
        {
            BindItems(comboBox, fieldId, resolver, source, sorted, selectedIndex, null, changeHandler);
        }

        public void BindItems(ComboBox comboBox, int fieldId, ParameterResolver resolver, string source, bool sorted, int selectedIndex, IComboHost host, ComboChangeHandler changeHandler)
        {
            BindItems(comboBox, fieldId, resolver, source, sorted, selectedIndex, true, host, changeHandler);
        }
        public void BindItems(ComboBox comboBox, int fieldId, ParameterResolver resolver, string source, bool sorted, int selectedIndex, bool enabled, IComboHost host, ComboChangeHandler changeHandler)
        {
            // All the overloads end here, passing -1 to LoadItems for the parameter the callers do
            // not supply.
            LoadItems(comboBox, fieldId, resolver, source, sorted, selectedIndex, enabled, -1, host, changeHandler);
        }
    }
}
