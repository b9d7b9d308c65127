/*
 * Turns sections of the form XML into page output and answers lookups against rootNode.
 * WriteElement writes a table header for a section, then one header row per data_element child,
 * and for scripts sections three padded trailer fields. FindSection and FindSectionDeep query by
 * attribute, and GetSectionName builds on FindSectionDeep. BuildPositionInfo places a tab's
 * control among its same-named siblings, and the last members set shared depth and marker fields.
 */
using System;
using System.Collections;
using System.Xml;

namespace App
{
    public partial class FormXmlProcessor : IPageProvider
    {
        private void WriteElement(string sectionName, XmlElement section, bool embedded)
        {
            // The comparison ignores case, so "Scripts" also turns on the row ids and trailer
            // fields.
            bool isScripts = sectionName.ToLower() == "scripts";
            // A null section writes nothing, not even the blank lines.
            if ((section != null))
            {
                WriteBlankLine();
                WriteBlankLine();
                WriteLine("addEditTable");
                WriteBlankLine();
                string tableId = "";
                if (isScripts)
                    tableId = "addEditScriptsTable";
                // Only the third argument differs: embedded tables pass an empty value, others
                // "editFloat".
                if (embedded)
                    WritePageHeader("tableTag", "id", "", "contentData", tableId);
                else
                    WritePageHeader("tableTag", "id", "editFloat", "contentData", tableId);
                XmlNodeList dataElements = section.SelectNodes("data_element");
                for (int i = 0; i < dataElements.Count; i++)
                {
                    XmlElement dataElement = (XmlElement)dataElements[i];
                    string tableRowId = "";
                    // Outside scripts sections every row id stays empty.
                    if (isScripts)
                        tableRowId = dataElement.GetAttribute("property_id");
                    WritePageHeader(dataElement.GetAttribute("name"), dataElement.GetAttribute("label"), dataElement.GetAttribute("type"), dataElement.GetAttribute("exclude_type"), tableRowId);
                }
                if (isScripts)
                {
                    // All three trailer fields share the width cacheLimit + 6 and read attributes
                    // of the section itself, not of its rows.
                    WritePaddedField(cacheLimit + 6, StringDecoder.DecodeString(187092) + section.GetAttribute(StringDecoder.DecodeString(185204)));
                    WritePaddedField(cacheLimit + 6, StringDecoder.DecodeString(187133) + section.GetAttribute(StringDecoder.DecodeString(133329)) + StringDecoder.DecodeString(187144) + section.GetAttribute(StringDecoder.DecodeString(185225)));
                    WritePaddedField(cacheLimit + 6, StringDecoder.DecodeString(187165) + section.GetAttribute(StringDecoder.DecodeString(185244)));
                }
            }
        }

        private void EmitPair(string key, string value)
        {
        }

        public XmlElement FindSection(string name)
        {
            // The name goes into the XPath quotes as given; the first matching script is returned,
            // or null.
            return rootNode.SelectSingleNode("scripts_available/script[@name='" + name + "']") as XmlElement;
        }

        public XmlElement FindSectionDeep(string name)
        {
            return rootNode.SelectSingleNode("inputs/input[@method='" + name + "']") as XmlElement;
        }

        public string GetSectionName(string name)
        {
            // Any match is an element named "input", so the result is that name or null.
            XmlNode inputElement = FindSectionDeep(name);
            if (inputElement != null)
                return inputElement.Name;
            else
                return null;
        }

        public static Hashtable BuildPositionInfo(TabNode tab, int featureId)
        {
            Hashtable positionInfo = new Hashtable();
            if (tab != null)
            {
                ControlNode control = tab.Item;
                string tableName = control.Name;
                int index = 0, j = -1;
                // Every child must be a ControlNode or the cast throws. j counts same-named
                // children from -1, and index takes j when the control itself is met; with no
                // match totalInstances is 0, lastInstanceIndex -1 and instanceIndex 0.
                foreach (ConfigurableNode child in control.Configuration.Children)
                {
                    ControlNode tableRow = (ControlNode)child;
                    if (tableRow.Name == tableName)
                    {
                        j++;
                        if (tableRow == control)
                            index = j;
                    }
                }
                positionInfo.Add("instanceIndex", index);
                positionInfo.Add("coOwnerIndex", 0);
                // totalInstances gets the count, j + 1; three matches give 3, and
                // lastInstanceIndex gets 2.
                positionInfo.Add("totalInstances", j + 1);
                positionInfo.Add("lastInstanceIndex", j);
                // A featureId of -1 leaves the key out.
                if (featureId != -1)
                    positionInfo.Add("featureId", featureId);
            }
            return positionInfo;
        }

        public void SetDepth(int value)
        {
            depth = value;
        }

        public int Depth
        {
            get { return depth; }
        }

        public void SetMarkers(string placeholder, string end)
        {
            placeholderText = placeholder;
            endMarker = end;
        }
    }
}
