/*
 * Binds form nodes to XML held in the store's cached items and records, resolves values from
 * delimited path expressions, builds condition-filtered entry lists and appends child controls to
 * this node. ApplyXmlBinding finds a row in a cache item's document from the field named on the
 * node and hands it to ApplyElementText. ApplyElementText fills the node from row attributes, a
 * numbered cell or a stored setting. ResolveBindingValue picks a target document, either the
 * current one or a record found by integer id or Guid, and reads a value from its element children
 * or from a split attribute value. The Add methods and OnItemViewClick all work on children2, the
 * list that CountMatchingSiblings indexes by position.
 */
using System;
using System.Xml;
using Android.Text;
using Android.Views;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using App.Configuration;
using Storage;

namespace App
{
    public partial class ControlNode : DefaultLimits
    {
        /// <summary>
        /// records the data of the cached record in the specified node
        /// </summary>
        /// <param name="pNode"></param>
        /// <param name="pDataRepeaterIndex"></param>
        /// <param name="pRowRepeaterIndex"></param>
        /// <param name="pOverwriteExisting"></param>
        public void ApplyXmlBinding(TabNode pNode, int pDataRepeaterIndex, int pRowRepeaterIndex, bool pOverwriteExisting)
        {
            // The cache item is chosen by pDataRepeaterIndex, and nothing is bound when its
            // Document is null.
            CacheItem targetItem = ConfiguredApplication.Instance.Store.GetCacheItem(pDataRepeaterIndex);

            if (targetItem.Document != null)
            {
                // The field name comes from a decoded attribute of the node's element, and an
                // empty or missing value means no binding happens.
                string fieldName = pNode.Element.GetAttribute(StringDecoder.DecodeString(105747));

                if (!string.IsNullOrEmpty(fieldName))
                {
                    // When the decoded marker is absent, IndexOf gives -1, so iPos + 1 is 0 and
                    // the whole name becomes the field.
                    int iPos = fieldName.IndexOf(StringDecoder.DecodeString(91903));
                    string field = fieldName.Substring(iPos + 1);

                    // A remainder that still starts with the marker takes the else branch, which
                    // reacts to exactly one decoded name and ignores all others.
                    if (!field.StartsWith(StringDecoder.DecodeString(91903)))
                    {
                        // The row is the first node found by the decoded prefix followed by the
                        // field, and a missing row leaves the node untouched.
                        XmlElement foundTableRow = (XmlElement)targetItem.Document.SelectSingleNode(StringDecoder.DecodeString(164082) + field);
                        if (foundTableRow != null)
                        {
                            // After RemoveAll, the three attribute reads in ApplyElementText come
                            // back empty, so the value can only come from the row's numbered child
                            // cell.
                            if (pOverwriteExisting)
                            {
                                foundTableRow.Attributes.RemoveAll();
                            }
                            // pRow is non-null here, so ApplyElementText only runs its row branch
                            // and never reads the null alternative row or key.
                            ApplyElementText(pNode, foundTableRow, null, pRowRepeaterIndex, null);
                            return;
                        }
                    }
                    else
                    {
                        // This exact name writes the cache item's sequence as an integer string,
                        // and the cast requires the node to be an UploadFieldBase.
                        if (fieldName == StringDecoder.DecodeString(165200))
                        {
                            ((UploadFieldBase)pNode).SetValue(Misc.ToIntegerString(targetItem.Sequence));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// resolves a value from a path expression
        /// </summary>
        /// <param name="pXPath"></param>
        /// <param name="pDataRepeaterIndex"></param>
        /// <param name="pDialogControlReference"></param>
        /// <param name="pRowRepeaterIndex"></param>
        private object ResolveBindingValue(string pXPath, int pDataRepeaterIndex, string pDialogControlReference, int pRowRepeaterIndex)
        {
            // The expression needs at least three separated parts: record path, node set and
            // attribute. An optional fourth part holds suffix names, and fewer than three parts
            // return null.
            string[] xPathTest = pXPath.Split(new string[] { StringDecoder.DecodeString(4050) }, StringSplitOptions.None);

            string xPath = "";
            string nodeSet = "";
            string attribute = "";
            string suffix = "";
            string subNodeSet = "";

            string[] suffixTest = null;
            if (xPathTest.Length > 3)
            {
                // suffixTest is indexed later by pRowRepeaterIndex to choose which attribute name
                // to read for a given row.
                suffixTest = xPathTest[3].Split(new string[] { StringDecoder.DecodeString(165213) }, StringSplitOptions.None);
            }

            if (xPathTest.Length > 2)
            {
                xPath = xPathTest[0];
                nodeSet = xPathTest[1];
                attribute = xPathTest[2];

                // The attribute part may carry three semicolon pieces: attribute, subNodeSet and
                // suffix. For example, "a;b;c" gives "a", "b" and "c", but "a;b" has only two
                // pieces, so attribute stays "a;b" and suffix stays empty.
                string[] subNodeSetTest = attribute.Split(';');
                if (subNodeSetTest.Length > 2)
                {
                    attribute = subNodeSetTest[0];
                    subNodeSet = subNodeSetTest[1];
                    suffix = subNodeSetTest[2];
                }

            }
            else
            {
                return null;
            }

            object targetRecordId = null;

            // One decoded record path means the current Documents.Document is used, and the
            // record-id lookup is skipped.
            if (xPath != StringDecoder.DecodeString(160351))
            {
                object tryTargetRecordId;
                // Paths that are empty or lack a decoded marker are read as node values, while
                // paths containing it are expanded as templates against Activity.
                if (string.IsNullOrEmpty(xPath) || xPath.IndexOf(StringDecoder.DecodeString(96932)) == -1)
                {
                    tryTargetRecordId = Documents.ReadNodeValue(-1, xPath, 0);
                }
                else
                {
                    tryTargetRecordId = Documents.ExpandTemplate(
                        xPath,
                        null,
                        Activity,
                        null
                        );
                }

                targetRecordId = tryTargetRecordId;
            }

            // For any record path other than the current-document one, a null id ends the lookup
            // with null.
            if (targetRecordId == null && xPath != StringDecoder.DecodeString(160351))
            {
                return null;
            }

            XmlDocument target = null;

            if (xPath == StringDecoder.DecodeString(160351))
            {
                target = Documents.Document;
            }
            else
            {
                int targetId = -1;
                Guid targetGuid = Guid.Empty;
                ItemRecord2 targetDataModel = null;
                // The id text is tried first as an int and then as a Guid. If neither parses or
                // the store finds no record, target stays null and both branches below are
                // skipped.
                if (int.TryParse(targetRecordId.ToString(), out targetId))
                {
                    targetDataModel = ConfiguredApplication.Instance.Store.FindRecordById(targetId);
                }
                else if (Guid.TryParse(targetRecordId.ToString(), out targetGuid))
                {
                    targetDataModel = ConfiguredApplication.Instance.Store.FindRecordByGuid(targetGuid);
                }
                if (targetDataModel != null)
                {
                    target = targetDataModel.Document;
                }
            }

            if (target != null)
            {
                // When this element lookup succeeds, this branch decides the result and returns
                // null at its end even if nothing matched. The attribute branch below is reached
                // only when this lookup finds nothing.
                if (target.SelectSingleNode(StringDecoder.DecodeString(3107) + nodeSet) != null)
                {

                    XmlElement destNode = target.SelectSingleNode(StringDecoder.DecodeString(3107) + nodeSet) as XmlElement;
                    if (destNode != null)
                    {
                        // With a suffix, children are filtered by a date rule, and
                        // pDataRepeaterIndex counts only the children that pass it.
                        if (!string.IsNullOrEmpty(suffix))
                        {

                            int foundIndex = 0;
                            foreach (XmlElement subNodeItem in destNode.SelectNodes(StringDecoder.DecodeString(3107) + attribute))
                            {
                                // Children without a positive integer in the subNodeSet attribute
                                // are skipped and do not advance foundIndex.
                                int historyNumber = XmlHelper.GetIntAttribute(subNodeItem, subNodeSet, -1);
                                if (historyNumber > 0)
                                {
                                    DateTime latestDate = DateTime.MinValue;
                                    // The latest parseable date is taken from the decoded
                                    // attribute of nodes selected by the history number. It stays
                                    // DateTime.MinValue when none are found.
                                    foreach (XmlElement lookForLatestDate in destNode.SelectNodes(StringDecoder.DecodeString(160360) + historyNumber.ToString() + StringDecoder.DecodeString(2861)))
                                    {
                                        string s = XmlHelper.ReadAttribute(lookForLatestDate, StringDecoder.DecodeString(138346), "");
                                        if (!string.IsNullOrEmpty(s))
                                        {
                                            DateTime d = Misc.ParseDate(s);
                                            if (d > latestDate)
                                            {
                                                latestDate = d;
                                            }
                                        }
                                    }

                                    // Per-child rule settings are read from attributes named by
                                    // suffix plus decoded endings. They default to -1 for the date
                                    // number, 1 for the time number and an empty format.
                                    int datenumber = XmlHelper.GetIntAttribute(subNodeItem, suffix + StringDecoder.DecodeString(63519), -1);
                                    int timenumber = XmlHelper.GetIntAttribute(subNodeItem, suffix + StringDecoder.DecodeString(63532), 1);
                                    string dateformat = XmlHelper.ReadAttribute(subNodeItem, suffix + StringDecoder.DecodeString(63551), "");

                                    // Only allowed children advance foundIndex. For example, if
                                    // the first and third children pass and pDataRepeaterIndex is
                                    // 1, the third child is used.
                                    if (DateRules.IsAllowed(historyNumber, StringDecoder.DecodeString(160393) + suffix, latestDate, true, datenumber, timenumber, dateformat))
                                    {

                                        if (foundIndex == pDataRepeaterIndex)
                                        {
                                            // The result is chosen in this order: the attribute
                                            // named by pDialogControlReference, then the history
                                            // number when pRowRepeaterIndex is 0, then the
                                            // attribute named by that row's suffixTest entry, else
                                            // null.
                                            if (subNodeItem.HasAttribute(pDialogControlReference))
                                            {
                                                return subNodeItem.GetAttribute(pDialogControlReference);
                                            }
                                            else if (pRowRepeaterIndex == 0)
                                            {
                                                return historyNumber.ToString();
                                            }
                                            else if (suffixTest != null && suffixTest.Length > pRowRepeaterIndex)
                                            {
                                                return subNodeItem.GetAttribute(suffixTest[pRowRepeaterIndex]);
                                            }
                                            else
                                            {
                                                return null;
                                            }
                                        }
                                        else
                                        {
                                            ++foundIndex;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without a suffix, pDataRepeaterIndex picks the nth matching child
                            // directly. An index at or past the count, or a child with neither
                            // usable attribute, falls through to null.
                            if (destNode.SelectSingleNode(StringDecoder.DecodeString(3107) + attribute) != null && destNode.SelectNodes(StringDecoder.DecodeString(3107) + attribute).Count > pDataRepeaterIndex)
                            {
                                XmlElement destAttribute = destNode.SelectNodes(StringDecoder.DecodeString(3107) + attribute)[pDataRepeaterIndex] as XmlElement;
                                if (destAttribute.HasAttribute(pDialogControlReference))
                                {
                                    return destAttribute.GetAttribute(pDialogControlReference);
                                }
                                else if (suffixTest != null && suffixTest.Length > pRowRepeaterIndex)
                                {
                                    return destAttribute.GetAttribute(suffixTest[pRowRepeaterIndex]);
                                }
                            }
                        }
                    }

                    return null;
                }
            }

            if (target != null)
            {
                // The attribute branch finds nodeSet with a different decoded prefix and treats
                // the result as an XmlAttribute.
                if (target.SelectSingleNode(StringDecoder.DecodeString(62265) + nodeSet) != null)
                {
                    XmlAttribute destAttribute = target.SelectSingleNode(StringDecoder.DecodeString(62265) + nodeSet) as XmlAttribute;

                    // The attribute part must contain a decoded marker, and removing it and
                    // trimming leaves the separator used to split the attribute's value. If that
                    // split yields three pieces, pDataRepeaterIndex 0 to 2 selects one, and 3
                    // returns null.
                    if (attribute.Contains(StringDecoder.DecodeString(160406)))
                    {
                        string replaceCaptureBit = attribute.Replace(StringDecoder.DecodeString(160406), "").Trim();

                        string[] foundAttributeValueBits = destAttribute.Value.Split(new string[] { replaceCaptureBit }, StringSplitOptions.None);

                        if (pDataRepeaterIndex >= foundAttributeValueBits.Length)
                        {
                            return null;
                        }

                        string valueAsString = foundAttributeValueBits[pDataRepeaterIndex];

                        int valueAsInt = -1;

                        // A piece that is not an integer reaches the final return and yields null.
                        if (int.TryParse(valueAsString, out valueAsInt))
                        {
                            if (suffixTest != null && suffixTest.Length > pRowRepeaterIndex)
                            {

                                // A suffix entry matching the decoded keyword after ToLower
                                // returns the id itself. Any other entry names a value read from
                                // the record with that id.
                                if (suffixTest[pRowRepeaterIndex].ToLower() == StringDecoder.DecodeString(6761))
                                {
                                    return valueAsInt.ToString();
                                }
                                else
                                {
                                    return ConfiguredApplication.Instance.Store.GetRecordValue(valueAsInt, suffixTest[pRowRepeaterIndex]);
                                }
                            }
                            else
                            {
                                // Without a suffix entry for this row, the value named by
                                // pDialogControlReference is read from the record.
                                return ConfiguredApplication.Instance.Store.GetRecordValue(valueAsInt, pDialogControlReference);
                            }
                        }
                    }
                }
            }

            return null;

        }

        /// <summary>
        /// builds the item list, keeping only the items that meet the conditions of the element
        /// </summary>
        /// <param name="pListId"></param>
        /// <param name="pElement"></param>
        /// <returns></returns>
        public static EntryList CreateItemList(int pListId, XmlElement pElement)
        {
            // The default overload filters with a decoded condition name and keeps the items that
            // satisfy it.
            return CreateItemList(pListId, pElement, StringDecoder.DecodeString(165216), false);
        }

        public static EntryList CreateItemList(int pListId, XmlElement pElement, string pConditionName)
        {
            return CreateItemList(pListId, pElement, pConditionName, false);
        }

        /// <summary>
        /// The exclusion variant only changes which decoded format string selects the condition
        /// nodes.
        /// </summary>
        public static EntryList BuildExcludedItemList(int pListId, XmlElement pElement, string pConditionName)
        {
            return CreateItemList(pListId, pElement, pConditionName, true);
        }

        public static EntryList CreateItemList(int pListId, XmlElement pElement, string pConditionName, bool pExclude)
        {
            // The format string receives pConditionName, and each selected node's Value is used as
            // condition text together with an item's Id.
            XmlNodeList conditionNodes = pExclude
                ? pElement.SelectNodes(string.Format(StringDecoder.DecodeString(165312), pConditionName))
                : pElement.SelectNodes(string.Format(StringDecoder.DecodeString(165251), pConditionName));

            EntryList items = ConfiguredApplication.Instance.Store.GetEntries(pListId);
            EntryList removeItems = new EntryList();

            // With no condition nodes, the store's list is returned without filtering.
            if (conditionNodes.Count > 0)
            {
                foreach (ConfigEntry item in items)
                {
                    // An item is dropped when any condition evaluates false, and break keeps it
                    // from being added to removeItems twice.
                    foreach (XmlNode conditionNode in conditionNodes)
                    {
                        TokenResolver condition = new TokenResolver(conditionNode.Value, item.Id);
                        if (!condition.Evaluate())
                        {
                            removeItems.Add(item);
                            break;
                        }
                    }
                }

                // Removal runs in a second pass, so items is not changed while it is being
                // enumerated.
                foreach (ConfigEntry item in removeItems)
                {
                    items.Remove(item);
                }
            }

            return items;
        }

        /// <summary>
        /// sets the text of the node from the row, the alternative row or the stored value
        /// </summary>
        private void ApplyElementText(TabNode pNode, XmlElement pRow, XmlElement pAlternativeRow, int pRowRepeaterIndex, string pKey)
        {
            // The row path sets the node to the first non-empty of three decoded attributes. If
            // all are empty, it falls back to the cell numbered pRowRepeaterIndex + 1, read by the
            // node's Name.
            if (pRow != null)
            {
                string value = pRow.GetAttribute(StringDecoder.DecodeString(68316));
                if (string.IsNullOrEmpty(value))
                {
                    value = pRow.GetAttribute(StringDecoder.DecodeString(74798));
                    if (string.IsNullOrEmpty(value))
                    {
                        value = pRow.GetAttribute(StringDecoder.DecodeString(74677));
                        if (string.IsNullOrEmpty(value))
                        {
                            // The cell number is one-based, so row index 0 asks for cell 1.
                            XmlElement cell = pRow.SelectSingleNode(StringDecoder.DecodeString(165349) + (pRowRepeaterIndex + 1).ToString() + StringDecoder.DecodeString(107664)) as XmlElement;
                            if (cell != null)
                            {
                                value = XmlHelper.ReadAttribute(cell, pNode.Name, "");
                            }
                        }
                    }
                }
                ((UploadFieldBase)pNode).SetValue(value);
                // Returning here means the alternative row and the stored setting are ignored
                // whenever pRow is given, even when the value set was empty.
                return;
            }

            // The alternative row is used only when pRow is null. If its cell is missing, nothing
            // is set, and the stored setting is not consulted, because that lookup sits in the
            // else branch.
            if (pAlternativeRow != null)
            {
                XmlElement cell = pAlternativeRow.SelectSingleNode(StringDecoder.DecodeString(165349) + (pRowRepeaterIndex + 1).ToString() + StringDecoder.DecodeString(107664)) as XmlElement;
                if (cell != null)
                {
                    string value = XmlHelper.ReadAttribute(cell, pNode.Name, "");
                    ((UploadFieldBase)pNode).SetValue(value);
                    return;
                }
            }
            else
            {
                // The stored setting is keyed by Template.SourceId and pKey and is used only when
                // both rows are null. An empty stored value leaves the node unchanged.
                string storedValue = ConfiguredApplication.Instance.Store.GetSettingValue(Template.SourceId, pKey);
                if (!string.IsNullOrEmpty(storedValue))
                {
                    ((UploadFieldBase)pNode).SetValue(storedValue);
                }
            }
        }

        /// <summary>
        /// counts the children up to the index that share the type of the element
        /// </summary>
        public int CountMatchingSiblings(int pIndex, XmlElement pElement)
        {
            int count = 0;
            // The loop walks from pIndex down to 0 inclusive, so the child at pIndex counts itself
            // when it matches. For example, with pIndex 2 and children 0 and 2 matching, the count
            // is 2.
            for (int i = pIndex; i >= 0; i--)
            {
                if (children2[i].Element != null)
                {
                    // Children are compared on one decoded attribute, and those with a null
                    // Element are skipped.
                    if (children2[i].Element.GetAttribute(StringDecoder.DecodeString(63451)) == pElement.GetAttribute(StringDecoder.DecodeString(63451)))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        private void OnItemViewClick(object sender, EventArgs e)
        {
            // The clicked view is mapped back to its node, which must be a ButtonGrid, and its
            // position in children2 becomes the insertion index.
            ButtonGrid source = (ButtonGrid)Context.FindNodeForView((View)sender);
            int index = children2.IndexOf(source);
            // The template child's type is compared with earlier siblings, and that count is
            // passed to CreateControls.
            XmlElement template = (XmlElement)source.Element.SelectSingleNode(StringDecoder.DecodeString(165384));
            int count = CountMatchingSiblings(index, template);
            // The parent FormSection is rearranged after the new controls exist, and then
            // HasVisibleDescendant runs on the created node.
            TabNode createdNode = CreateControls(template, index, false, count);
            ((FormSection)Parent).Arrange();
            createdNode.HasVisibleDescendant();
        }

        /// <summary>
        /// Every Add method appends to children2, so the order of calls sets the indexes used by
        /// CountMatchingSiblings and OnItemViewClick.
        /// </summary>
        public BannerLayout AddTextItem(XmlElement pElement)
        {
            BannerLayout item = new BannerLayout(this, pElement);
            children2.Add(item);
            return item;
        }

        public FormRowView AddButton(XmlElement pElement)
        {
            return AddButton(pElement, null);
        }

        public FormRowView AddButton(XmlElement pElement, EventHandler pHandler)
        {
            return AddButton(pElement, pHandler, null);
        }

        public FormRowView AddButton(XmlElement pElement, EventHandler pHandler, object pTag)
        {
            // The field type passed to the button is parsed from the element's name.
            FormRowView button = new FormRowView(this, pElement, FormRowView.ParseFieldType(pElement.Name), pHandler, pTag);
            children2.Add(button);
            return button;
        }

        public FormRowView AddButton(XmlElement pElement, EventHandler pHandler, object pTag, View pView)
        {
            // This overload also passes pView to the row view it creates.
            FormRowView button = new FormRowView(this, pElement, FormRowView.ParseFieldType(pElement.Name), pHandler, pTag, pView);
            children2.Add(button);
            return button;
        }

        public IdentityTextBox AddTextField(XmlElement pElement)
        {
            // Text fields are created with InputTypes.ClassText and both flags set to false.
            IdentityTextBox field = new IdentityTextBox(this, pElement, false, false, InputTypes.ClassText);
            children2.Add(field);
            return field;
        }

        public ScribbleElement AddNumericField(XmlElement pElement, int pMinimum, int pMaximum, int pDecimals, bool pAllowNegative)
        {
            // The minimum, maximum, decimal places and sign flag are passed straight to the
            // ScribbleElement.
            ScribbleElement field = new ScribbleElement(this, pElement, pMinimum, pMaximum, pDecimals, pAllowNegative);
            children2.Add(field);
            return field;
        }

        public CheckBoxPreference AddDateField(XmlElement pElement)
        {
            // A date field is created as a CheckBoxPreference bound to the element.
            CheckBoxPreference field = new CheckBoxPreference(this, pElement);
            children2.Add(field);
            return field;
        }
    }
}
