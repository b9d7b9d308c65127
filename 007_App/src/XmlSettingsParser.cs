/*
 * Fills an ItemBase from XML in one of two ways, chosen by whether an element is passed. With an
 * element, its selected children are read one at a time through ReadValue and routed by name into
 * the key, the label, the four Owner values or the Attributes map. Without one, nodes of the
 * processor's WorkingDocument are read instead. Properties that the processor's Configuration
 * assigns to a task are grouped into per-task XML strings, which are stored in Options. The Parse
 * methods create a specific item subtype, set its rank, number, identifier or index, and pass a
 * fixed path.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using static App.StringDecoder;
using App.Configuration;
using Storage;
namespace App
{
    public class XmlSettingsParser
    {
        /// <summary>
        /// In the element branch, fields that already hold a value are not overwritten, so the
        /// first matching child wins. For example, two key children leave Key set from the first
        /// one. The path argument is used only in this branch.
        /// </summary>
        public static void PopulateFromXml(ItemBase item, XmlElement element,
            FormXmlProcessor processor, string path, bool includeAll)
        {
            if (element != null)
            {
                foreach (XmlElement child in element.SelectNodes(path + DecodeString(109368)))
                {
                    string value = ReadValue(child, processor);
                    string childName = child.Name;
                    if (childName == DecodeString(73249))
                    {
                        if (string.IsNullOrEmpty(item.Key))
                            item.Key = value;
                    }
                    else if (childName == DecodeString(68714))
                    {
                        if (string.IsNullOrEmpty(item.Label))
                            item.Label = value;
                    }
                    else if (childName == DecodeString(109373))
                    {
                        // A missing Owner is created from the value itself. The next three cases
                        // instead create an empty Owner and then fill their own slot.
                        if (item.Owner == null)
                            item.Owner =
                                new ContextInfo(value);
                        else if (string.IsNullOrEmpty(item.Owner.FirstValue))
                            item.Owner.
                                FirstValue = value;
                    }
                    else if (childName == DecodeString(109396))
                    {
                        if (item.Owner == null)
                            item.Owner =
                                new ContextInfo();
                        if (string.IsNullOrEmpty(item.Owner.SecondValue))
                            item.Owner.
                                SecondValue = value;
                    }
                    else if (childName == DecodeString(109421))
                    {
                        if (item.Owner == null)
                            item.Owner =
                                new ContextInfo();
                        if (string.IsNullOrEmpty(item.Owner.ThirdValue))
                            item.Owner.
                                ThirdValue = value;
                    }
                    else if (childName == DecodeString(109446))
                    {
                        if (item.Owner == null)
                            item.Owner =
                                new ContextInfo();
                        if (string.IsNullOrEmpty(item.Owner.FourthValue))
                            item.Owner.
                                FourthValue = value;
                    }
                    else
                    {
                        // Children that carry one specific attribute value are skipped. Every
                        // other unmatched child lands in Attributes under its element name.
                        if (child.GetAttribute(DecodeString(109473)) != DecodeString(67916))
                            item.Attributes.
                                Add(child.Name, value);
                    }
                }
            }
            else
            {
                // The first map links each property name to the name of the task that declares it.
                // The second links each task name to the XML text collected for that task so far.
                Dictionary<string, string> paramsByProperty = new Dictionary<string, string>();
                Dictionary<string, string> taskXmlByName = new Dictionary<string, string>();
                if (processor.Configuration != null)
                    foreach (XmlElement taskNode in processor.Configuration.SelectNodes(DecodeString(109504)))
                    {
                        string paramName = XmlHelper.ReadAttribute(taskNode, DecodeString(63451), "");
                        if (!string.IsNullOrEmpty(paramName))
                        {
                            foreach (XmlElement propNode in taskNode.SelectNodes(DecodeString(109557)))
                            {
                                string propName = XmlHelper.ReadAttribute(propNode, DecodeString(63451), "");
                                // Because this is a Dictionary, a property name declared under two
                                // tasks makes Add throw.
                                if (!string.IsNullOrEmpty(propName))
                                    paramsByProperty.Add(propName, paramName);
                            }
                        }
                    }
                // includeAll selects a different node set here, and below it also lets through
                // nodes whose value is empty.
                string xpath = !includeAll
                    ? DecodeString(109567)
                    : DecodeString(109560);

                foreach (XmlElement node in processor.WorkingDocument
                    .SelectNodes(xpath))
                {
                    string nodeValue =
                        node.GetAttribute(DecodeString(3100), "");
                    if (!string.IsNullOrEmpty(nodeValue) || includeAll)
                    {
                        // Unlike the element branch, every matching node overwrites the key, so
                        // the last one wins.
                        if (node.Name == DecodeString(73249))
                            item.Key =
                                nodeValue;
                        else if (paramsByProperty.ContainsKey(node.Name))
                        {
                            // A node without the position attribute counts as position 0.
                            int position = XmlHelper.
                                GetIntAttribute(node,
                                    DecodeString(109598), 0);
                            string taskName = paramsByProperty[node.Name];
                            if (!string.IsNullOrEmpty(taskName))
                            {
                                // The first property seen for a task seeds that task's XML text,
                                // and later properties extend it.
                                if (!taskXmlByName.ContainsKey(taskName))
                                {
                                    taskXmlByName.Add(taskName,
                                        DecodeString(109609) + taskName +
                                        DecodeString(109612));
                                }

                                string taskXml = taskXmlByName[taskName];

                                // The text is parsed again for each property and serialized back
                                // below. The string in the dictionary is therefore the only task
                                // state carried from one node to the next.
                                XmlDocument taskNodeXmlDoc = new XmlDocument();
                                taskNodeXmlDoc.LoadXml(taskXml);
                                // The lookup uses position + 1, so position 0 asks for 1 and
                                // position 2 asks for 3.
                                XmlElement taskNode = taskNodeXmlDoc.SelectSingleNode(DecodeString(3107) +
                                                                                      taskName +
                                                                                      DecodeString(109625) +
                                                                                      (position + 1) +
                                                                                      DecodeString(2861)) as XmlElement;
                                // When no element matches, a new one named after the task is
                                // appended under the root, and the property is set on that new
                                // element instead.
                                if (taskNode == null)
                                {
                                    taskNode = XmlHelper.AppendElement(
                                        taskNodeXmlDoc, taskNodeXmlDoc.DocumentElement, taskName);
                                }

                                taskNode.SetAttribute(node.Name,
                                    nodeValue);
                                taskXmlByName[taskName] =
                                    taskNodeXmlDoc.OuterXml;
                            }
                        }
                        else if (!item.Attributes.ContainsKey(node.Name))
                        {
                            item.Attributes.Add(
                                node.Name,
                                nodeValue);
                        }
                    }
                }

                // Options is replaced only when at least one task property was found; otherwise
                // any earlier Options value survives.
                if (taskXmlByName.Count > 0)
                    item.Options = taskXmlByName;
            }
        }

        public static ItemBase ParseIndexed(XmlElement element, int rank,
            FormXmlProcessor processor, bool includeAll)
        {
            // A SourceItem is created with the given rank before its other fields are filled from
            // the XML.
            ItemBase item = new SourceItem { Rank = rank };
            PopulateFromXml(item, element,
                processor, DecodeString(75099), includeAll);
            return item;
        }

        public static ItemBase ParseByIndex(XmlElement element, int count,
            FormXmlProcessor processor, bool includeAll)
        {
            // ParseByIndex and ParseByGuid share the same path and differ only in whether Number
            // or Identifier is set.
            ItemBase item = new ConditionalItem() { Number = count };
            PopulateFromXml(item, element,
                processor, DecodeString(74733), includeAll);
            return item;
        }

        public static ItemBase ParseByGuid(XmlElement element, Guid token,
            FormXmlProcessor processor, bool includeAll)
        {
            ItemBase item = new ConditionalItem() { Identifier = token };
            PopulateFromXml(item, element,
                processor, DecodeString(74733), includeAll);
            return item;
        }

        public static string ReadValue(XmlElement element, FormXmlProcessor processor)
        {
            // When the element names a reference in this attribute, the value comes from the
            // processor. Otherwise it is read directly from a second attribute, which yields an
            // empty string if that attribute is absent.
            string reference = element.GetAttribute(DecodeString(63451));
            return !string.IsNullOrEmpty(reference) ? processor.ReadValue(reference, 0, -1) : element.GetAttribute(DecodeString(109656));
        }

        internal static IndexedItem ParseNumbered(int index, FormXmlProcessor processor, bool includeAll)
        {
            IndexedItem item = new IndexedItem () { Index = index };
            // Passing a null element sends PopulateFromXml into its WorkingDocument branch, where
            // the path argument is not used.
            PopulateFromXml(item , null , processor , DecodeString(80085) , includeAll);
            return item;
        }
    }
}
