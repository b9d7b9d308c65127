/*
 * Builds form controls from one XML element and gives each new control a starting value.
 * CreateControls first decides how many copies to make, creates each with CreateView and adds it
 * to children2, either at the end or at insertIndex. Each value comes from stored document data, a
 * binding, a source node, or a default-value attribute whose prefix picks the lookup. When
 * inserting in front of a ButtonGrid, the views that creation appended to the container are moved
 * to sit just before the grid's first button. Returns the control made by the last iteration.
 */
using System;
using System.Collections;
using System.Xml;
using Android.Views;
using nornedex.General.Forms;
using App.Configuration;
using Storage;

namespace App
{
    public partial class ControlNode : DefaultLimits
    {
        /// <summary>
        /// An insertIndex of -1 appends, and any other value inserts into children2 at that
        /// position. startIndex offsets the data row read for each copy, so copy number count reads
        /// row count + startIndex. The loop overwrites e on every pass, so the result is the last
        /// CreateView result, which can be null even when earlier copies were created.
        /// </summary>
        public TabNode CreateControls(XmlElement element, int insertIndex, bool repeat, int startIndex)
        {
            TabNode e = null;
            // Copy count. It stays 1 unless the counted nodes exceed one, so a count of zero or
            // one still builds a single control.
            int h = 1;
            LocationActivity v = Activity;
            // Repetition is only possible for an XmlDocumentActivity, because the node count comes
            // from its HandlerContext.
            if (v is XmlDocumentActivity)
            {
                if (repeat)
                {
                    if (element.GetAttribute(StringDecoder.DecodeString(63583)).ToLower() == StringDecoder.DecodeString(2359))
                    {
                        // An empty count path means no count is taken, and the element is built
                        // once.
                        string countPath = element.GetAttribute(StringDecoder.DecodeString(63451));
                        if (countPath != "")
                        {
                            // Example: CountNodes returns 3, so h becomes 3 and three controls are
                            // built, reading rows startIndex, startIndex+1 and startIndex+2.
                            int nodeCount = ((XmlDocumentActivity)v).HandlerContext.CountNodes(Configuration.Level, countPath);
                            if (nodeCount > 1)
                            {
                                h = nodeCount;
                            }
                        }
                    }
                }
            }
            // buttonIndex also serves as the flag for the reordering step at the end of the
            // method, which only runs when it has been set to a real position.
            int buttonIndex = -1;
            // originalCount is only meaningful when buttonIndex is set, and it is then the
            // container's child count before any new views exist.
            int originalCount = -1;
            if (insertIndex != -1)
            {
                // Any child at insertIndex that is not a ButtonGrid leaves buttonIndex at -1, so
                // the new views keep the position the container gave them.
                ButtonGrid grid = Children[insertIndex] as ButtonGrid;
                if (grid != null)
                {
                    // Requires the grid to hold at least one button, because its first button
                    // marks where the new views must go.
                    nornedex.Android.UI.ButtonEx firstButton = grid.Buttons[0];
                    ViewGroup container = (ViewGroup)Configuration.ContainerView;
                    // Taken before the creation loop, so the later difference in ChildCount counts
                    // exactly the views added while the controls were built.
                    originalCount = container.ChildCount;
                    // This is a search by reference. If the button is not a direct child of the
                    // container, buttonIndex stays -1 and no reordering happens.
                    for (int i = 0; i < originalCount; i++)
                    {
                        if (container.GetChildAt(i) == firstButton)
                        {
                            buttonIndex = i;
                            break;
                        }
                    }
                }
            }
            // Each pass builds one copy, and the copy's position in the loop picks its data row.
            for (int count = 0; count < h; count++)
            {
                // CreateView can return null, and such a pass adds nothing and sets no value.
                e = CreateView(element);
                if (e != null)
                {
                    if (insertIndex == -1)
                    {
                        // Appending keeps the copies in creation order.
                        children2.Add(e);
                    }
                    else
                    {
                        // Every copy is inserted at the same index, so later copies land in front
                        // of earlier ones. With h = 2, the second copy ends up at insertIndex and
                        // the first at insertIndex + 1.
                        children2.Insert(insertIndex, e);
                    }
                    // Only UploadFieldBase controls other than TextPreference2 get a value here.
                    // TextPreference2 is only cleared, in the branch near the end of the loop.
                    if (e is UploadFieldBase && !(e is TextPreference2))
                    {
                        if (v is XmlDocumentActivity)
                        {
                            // A local copy of Documents used for the row-based reads and lookups
                            // below.
                            FormXmlProcessor documents = Documents;
                            // Data row for this copy. For example, startIndex 2 and count 1 read
                            // row 3.
                            int index = count + startIndex;
                            // These three control types always start empty and never read stored
                            // data.
                            if (e is PageCache)
                            {
                                ((PageCache)e).SetValue("");
                            }
                            else if (e is ButtonGroupSetting)
                            {
                                ((ButtonGroupSetting)e).SetValue("");
                            }
                            else if (e is ItemPickerView)
                            {
                                ((ItemPickerView)e).SetValue("");
                            }
                            else
                            {
                                // A stored value for this control's name at the current level and
                                // row. A null result falls back to a binding, then to the
                                // defaults. A string is set directly, and any other result is
                                // treated as an XmlElement.
                                object value = documents.ReadNodeValue(Configuration.Level, e.Name, index);
                                if (value == null)
                                {
                                    // The binding fallback only applies when the owning Element
                                    // carries this attribute. position is the element's index
                                    // among the child nodes, and it stays -1 when the element is
                                    // not found.
                                    if (Element.HasAttribute(StringDecoder.DecodeString(160491)))
                                    {
                                        int position = -1;
                                        for (int i = 0; i < Element.ChildNodes.Count; i++)
                                        {
                                            if (xmlElement.ChildNodes[i] == element)
                                            {
                                                position = i;
                                                break;
                                            }
                                        }
                                        // The binding receives startIndex rather than the per-copy
                                        // index, along with the control name and the element's
                                        // position.
                                        value = ResolveBindingValue(Element.GetAttribute(StringDecoder.DecodeString(160491)), startIndex, e.Name, position);
                                    }
                                }
                                // Still no value, so the control's own attributes decide. An
                                // IValidatable skips all defaults and is registered for cleanup
                                // instead.
                                if (value == null)
                                {
                                    if (!(e is IValidatable))
                                    {
                                        // A non-empty source attribute takes priority over the
                                        // default-value attribute.
                                        string source = element.GetAttribute(StringDecoder.DecodeString(105747));
                                        if (!string.IsNullOrEmpty(source))
                                        {
                                            // One particular source value, and the PageCache and
                                            // DelimitedListPreference types, skip the source
                                            // lookup and fall through to the default-value
                                            // handling.
                                            if (source != StringDecoder.DecodeString(2701) && !(e is PageCache) && !(e is DelimitedListPreference))
                                            {
                                                // If the separator is missing, IndexOf returns -1
                                                // and Substring(0) keeps the whole source string as
                                                // the path.
                                                int separator = source.IndexOf(StringDecoder.DecodeString(91903));
                                                string path = source.Substring(separator + 1);
                                                XmlElement node = null;
                                                // One particular source value does not use the path.
                                                // It looks up an element by a name attribute in the
                                                // base document instead (the else branch).
                                                if (source != StringDecoder.DecodeString(164869))
                                                {
                                                    node = documents.FindNode(path);
                                                    // For option groups, the found node's rows are
                                                    // enriched in place before the node is handed to
                                                    // SetValue. These changes are made to the document
                                                    // node itself.
                                                    if (e is OptionGroupControl && node != null)
                                                    {
                                                        foreach (XmlElement row in node.SelectNodes(StringDecoder.DecodeString(63472)))
                                                        {
                                                            // Rows with a positive id attribute are treated as
                                                            // store records, and a missing attribute reads as
                                                            // -1.
                                                            int rowId = XmlHelper.GetIntAttribute(row, StringDecoder.DecodeString(136034), -1);
                                                            if (rowId > 0)
                                                            {
                                                                // The row's display name comes from the store record
                                                                // with that id.
                                                                row.SetAttribute(StringDecoder.DecodeString(7156), ConfiguredApplication.Instance.Store.GetRecordName(rowId));
                                                                // Record rows fill columns 1 through MaxColumns - 1.
                                                                // A column with no configured name is skipped, and
                                                                // an empty formatted value leaves the attribute as
                                                                // it was.
                                                                for (int column = 1; column < OptionGroupControl.MaxColumns; column++)
                                                                {
                                                                    string attributeName = OptionGroupControl.GetColumnName(element, column);
                                                                    if (!string.IsNullOrEmpty(attributeName))
                                                                    {
                                                                        string cellValue = FieldRowPanel.FormatCellValue((OptionGroupControl)e, column, rowId);
                                                                        if (!string.IsNullOrEmpty(cellValue))
                                                                        {
                                                                            row.SetAttribute(attributeName, cellValue);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Rows without a record id use their own attributes
                                                                // as the value table for template expansion.
                                                                Hashtable attributes = new Hashtable();
                                                                for (int i = 0; i < row.Attributes.Count; i++)
                                                                {
                                                                    XmlAttribute attribute = row.Attributes[i];
                                                                    attributes.Add(attribute.Name, attribute.Value);
                                                                }
                                                                // Unlike record rows, these rows go over ColumnCount
                                                                // columns starting at column 0, and each column has
                                                                // its own template attribute.
                                                                for (int column = 0; column < ((OptionGroupControl)e).ColumnCount; column++)
                                                                {
                                                                    if (e.ReadAttribute(StringDecoder.DecodeString(164902) + column.ToString(), "") != "")
                                                                    {
                                                                        // The template is split on '+', and each part is
                                                                        // expanded separately and then joined. For example,
                                                                        // "a+b" becomes ExpandTemplate("a") followed by
                                                                        // ExpandTemplate("b").
                                                                        string[] parts = e.ReadAttribute(StringDecoder.DecodeString(164902) + column.ToString(), "").Split('+', StringSplitOptions.None);
                                                                        string combined = "";
                                                                        for (int k = 0; k < parts.Length; k++)
                                                                        {
                                                                            combined += Documents.ExpandTemplate(parts[k], attributes, Activity, null);
                                                                        }
                                                                        string attributeName = OptionGroupControl.GetColumnName(element, column);
                                                                        // An expansion that comes out empty leaves the row's
                                                                        // existing attribute untouched.
                                                                        if (!string.IsNullOrEmpty(combined))
                                                                        {
                                                                            row.SetAttribute(attributeName, combined);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // The element is found by name in the base document.
                                                    // It is then discarded when it has no child nodes
                                                    // matching the selector, so an empty list counts as
                                                    // no value.
                                                    string nodeName = XmlHelper.ReadAttribute(element, StringDecoder.DecodeString(164933), "");
                                                    node = FormXmlProcessor.FindElement(documents.BaseDocument, nodeName);
                                                    if (node != null)
                                                    {
                                                        if (node.SelectNodes(StringDecoder.DecodeString(109557)).Count == 0)
                                                        {
                                                            node = null;
                                                        }
                                                    }
                                                }
                                                // No node means the control keeps whatever
                                                // CreateView gave it. continue moves straight to the
                                                // next copy.
                                                if (node == null)
                                                {
                                                    continue;
                                                }
                                                ((UploadFieldBase)e).SetValue(node);
                                                // A node value was applied, so continue skips the
                                                // default-value handling below.
                                                continue;
                                            }
                                        }
                                        // The two-argument GetAttribute reads the attribute with
                                        // no namespace. Its prefix picks one of the lookups below,
                                        // tested in order, so an earlier matching prefix wins.
                                        string defaultValue = element.GetAttribute(StringDecoder.DecodeString(65227), "");
                                        // The marker here is the same string used as the separator
                                        // for the source path. Everything after the first
                                        // character is the reference.
                                        if (defaultValue.StartsWith(StringDecoder.DecodeString(91903)))
                                        {
                                            // The branches below match on the start of the
                                            // reference and pass on the remainder after a fixed
                                            // number of leading characters.
                                            string reference = defaultValue.Substring(1);
                                            if (reference.StartsWith(StringDecoder.DecodeString(164968)))
                                            {
                                                ((UploadFieldBase)e).SetValue(ConfiguredApplication.theApp.LookupXmlValue(reference.Substring(7)));
                                            }
                                            else if (reference.StartsWith(StringDecoder.DecodeString(164983)))
                                            {
                                                // Needs both Documents and a parent document.
                                                // Without either, the control gets no value.
                                                if (Documents != null)
                                                {
                                                    // The remainder is expanded as a template against
                                                    // the parent document, with no value table.
                                                    FormXmlProcessor parent = Documents.ParentDocument;
                                                    if (parent != null)
                                                    {
                                                        ((UploadFieldBase)e).SetValue(parent.ExpandTemplate(reference.Substring(10), null, Activity, null));
                                                    }
                                                }
                                            }
                                            else if (reference.StartsWith(StringDecoder.DecodeString(165004)))
                                            {
                                                // Reads an attribute of the layout document node
                                                // selected by the remainder of the reference. With
                                                // no layout document, nothing is set.
                                                XmlDocument layout = documents.LayoutDocument;
                                                if (layout != null)
                                                {
                                                    // The `as XmlElement` cast gives null when the
                                                    // selection is missing or is not an element, and the
                                                    // attribute is read with a default of "".
                                                    string entered = XmlHelper.ReadAttribute(layout.SelectSingleNode(StringDecoder.DecodeString(3107) + reference.Substring(10)) as XmlElement, StringDecoder.DecodeString(3100), "");
                                                    ((UploadFieldBase)e).SetValue(entered);
                                                }
                                            }
                                            else if (reference == StringDecoder.DecodeString(165025))
                                            {
                                                ((UploadFieldBase)e).SetValue(ConfiguredApplication.theApp.Store.GetValue(ConfiguredApplication.theApp.EndpointBase));
                                            }
                                            else if (reference.StartsWith(StringDecoder.DecodeString(165052)))
                                            {
                                                // A date reference carries its offset after the
                                                // first ':'. A reference with no ':' leaves the
                                                // control unset.
                                                string[] tokens = reference.Split(':', StringSplitOptions.None);
                                                if (tokens.Length > 1)
                                                {
                                                    // The offset is lowercased before matching, and its
                                                    // ending picks the unit: years, months or days.
                                                    string offset = tokens[1].ToLower();
                                                    if (!string.IsNullOrEmpty(offset))
                                                    {
                                                        // The base is the device's local current time.
                                                        DateTime date = DateTime.Now;
                                                        bool matched = false;
                                                        if (offset.EndsWith(StringDecoder.DecodeString(102741)))
                                                        {
                                                            // Splitting on the unit letter keeps the number
                                                            // before it. For example, "-2y" gives "-2", which
                                                            // TryParse reads as -2, so the date moves back two
                                                            // years.
                                                            string[] amount = offset.Split('y', StringSplitOptions.None);
                                                            if (amount.Length > 1)
                                                            {
                                                                string years = amount[0];
                                                                if (!string.IsNullOrEmpty(years))
                                                                {
                                                                    int yearsToAdd = 0;
                                                                    // A non-numeric amount fails TryParse, matched stays
                                                                    // false, and the control is left without a value.
                                                                    if (int.TryParse(years, out yearsToAdd))
                                                                    {
                                                                        date = date.AddYears(yearsToAdd);
                                                                        matched = true;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (offset.EndsWith(StringDecoder.DecodeString(165069)))
                                                        {
                                                            // Same pattern for months. For example, "3m" adds
                                                            // three months through AddMonths.
                                                            string[] amount = offset.Split('m', StringSplitOptions.None);
                                                            if (amount.Length > 1)
                                                            {
                                                                string months = amount[0];
                                                                if (!string.IsNullOrEmpty(months))
                                                                {
                                                                    int monthsToAdd = 0;
                                                                    if (int.TryParse(months, out monthsToAdd))
                                                                    {
                                                                        date = date.AddMonths(monthsToAdd);
                                                                        matched = true;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (offset.EndsWith(StringDecoder.DecodeString(165072)))
                                                        {
                                                            // Same pattern for days. For example, "10d" adds ten
                                                            // days.
                                                            string[] amount = offset.Split('d', StringSplitOptions.None);
                                                            if (amount.Length > 1)
                                                            {
                                                                string days = amount[0];
                                                                if (!string.IsNullOrEmpty(days))
                                                                {
                                                                    int daysToAdd = 0;
                                                                    if (int.TryParse(days, out daysToAdd))
                                                                    {
                                                                        date = date.AddDays(daysToAdd);
                                                                        matched = true;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        // Only a successfully parsed offset produces a
                                                        // value, formatted through Misc.FormatDate.
                                                        if (matched)
                                                        {
                                                            ((UploadFieldBase)e).SetValue(nornedex.General.Utilities.Misc.FormatDate(date));
                                                        }
                                                    }
                                                }
                                            }
                                            else if (reference == StringDecoder.DecodeString(165075))
                                            {
                                                ((UploadFieldBase)e).SetValue(ConfiguredApplication.Instance.CurrentUser.UserId.ToString());
                                            }
                                            else if (reference.StartsWith(StringDecoder.DecodeString(91903)))
                                            {
                                                // A doubled marker names a value looked up in three
                                                // places in order: an attribute in the base
                                                // document, then a stored setting, then node text.
                                                string name = reference.Substring(1);
                                                string attributeValue = FormXmlProcessor.GetAttributeValue(documents.BaseDocument, name);
                                                if (!string.IsNullOrEmpty(attributeValue))
                                                {
                                                    ((UploadFieldBase)e).SetValue(attributeValue);
                                                }
                                                else
                                                {
                                                    // Used only when the base-document attribute is
                                                    // missing or empty.
                                                    string setting = FormXmlProcessor.ReadSetting(name);
                                                    if (!string.IsNullOrEmpty(setting))
                                                    {
                                                        ((UploadFieldBase)e).SetValue(setting);
                                                    }
                                                    else
                                                    {
                                                        // Last resort. ApplyElementText receives the node
                                                        // from the main documents and its counterpart from
                                                        // the working document, together with the row index.
                                                        XmlElement sourceNode = documents.FindNode(name);
                                                        // Without a working document, the working node
                                                        // passed on is null.
                                                        XmlElement workingNode = documents.WorkingDocument != null ? (XmlElement)documents.WorkingDocument.SelectSingleNode(StringDecoder.DecodeString(3107) + name) : null;
                                                        ApplyElementText(e, sourceNode, workingNode, index, name);
                                                    }
                                                }
                                            }
                                            else if (reference.StartsWith(StringDecoder.DecodeString(165092)))
                                            {
                                                // The item list is built from the Element's id
                                                // attribute, defaulting to the template's
                                                // SecondaryId, or to -1 when there is no template.
                                                int defaultId = Template != null ? Template.SecondaryId : -1;
                                                EntryList entries = CreateItemList(ParseAttributeInt(Element, defaultId), Element);
                                                // The copy's row index picks the entry. An index
                                                // past the end of the list leaves the control unset.
                                                ConfigEntry entry = index < entries.Count ? entries[index] : null;
                                                if (entry != null)
                                                {
                                                    // With a ':' field, that field of the entry is read
                                                    // from the store. Without one, the entry's name is
                                                    // used. An empty field after the ':' sets nothing.
                                                    string[] tokens = reference.Split(':', StringSplitOptions.None);
                                                    if (tokens.Length > 1)
                                                    {
                                                        string field = tokens[1];
                                                        if (!string.IsNullOrEmpty(field))
                                                        {
                                                            string fieldValue = ConfiguredApplication.Instance.Store.GetItemValue(entry.Id, field);
                                                            ((UploadFieldBase)e).SetValue(fieldValue);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        ((UploadFieldBase)e).SetValue(entry.Name);
                                                    }
                                                }
                                            }
                                            else if (reference.StartsWith(StringDecoder.DecodeString(165113)) || reference.StartsWith(StringDecoder.DecodeString(165128)) || reference.StartsWith(StringDecoder.DecodeString(165141)) || reference.StartsWith(StringDecoder.DecodeString(165156)))
                                            {
                                                // Four prefixes share the ':' field syntax, and each
                                                // one reads the field from a different store source.
                                                string[] tokens = reference.Split(':', StringSplitOptions.None);
                                                if (tokens.Length > 1)
                                                {
                                                    string field = tokens[1];
                                                    if (!string.IsNullOrEmpty(field))
                                                    {
                                                        // When the field exists, the value is always set,
                                                        // even when the lookup returns an empty string.
                                                        string lookup = "";
                                                        if (reference.StartsWith(StringDecoder.DecodeString(165113)))
                                                        {
                                                            // Settings keyed by the template's SourceId.
                                                            lookup = ConfiguredApplication.Instance.Store.GetSettingValue(Template.SourceId, field);
                                                        }
                                                        else if (reference.StartsWith(StringDecoder.DecodeString(165128)))
                                                        {
                                                            // Record values keyed by the template's SecondaryId.
                                                            lookup = ConfiguredApplication.Instance.Store.GetRecordValue(Template.SecondaryId, field);
                                                        }
                                                        else if (reference.StartsWith(StringDecoder.DecodeString(165141)))
                                                        {
                                                            // Settings of the current user.
                                                            lookup = ConfiguredApplication.Instance.Store.GetSetting(ConfiguredApplication.Instance.CurrentUser.UserId, field);
                                                        }
                                                        else if (reference.StartsWith(StringDecoder.DecodeString(165156)))
                                                        {
                                                            // A global store value, keyed by the field alone.
                                                            lookup = ConfiguredApplication.Instance.Store.GetValue(field);
                                                        }
                                                        ((UploadFieldBase)e).SetValue(lookup);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Any other reference is resolved by the documents
                                                // as a whole, and the result replaces defaultValue
                                                // before it is set.
                                                defaultValue = documents.ResolveValue(reference);
                                                ((UploadFieldBase)e).SetValue(defaultValue);
                                            }
                                        }
                                        else if (defaultValue.StartsWith(StringDecoder.DecodeString(75074)))
                                        {
                                            // This marker names another field. A live field on the
                                            // current activity wins over stored data.
                                            string fieldName = defaultValue.Substring(1);
                                            bool readStored = true;
                                            string fieldValue = null;
                                            // FindField finding the field means its current text
                                            // is read, and the stored lookup is skipped.
                                            if ((UploadFieldBase)Activity.FindField(fieldName) != null)
                                            {
                                                fieldValue = Activity.ReadString(fieldName);
                                                readStored = false;
                                            }
                                            if (readStored)
                                            {
                                                if (Documents != null)
                                                {
                                                    // Reads the stored value at level -1, row 0. If
                                                    // neither source has a value, SetValue receives
                                                    // null.
                                                    object stored = Documents.ReadNodeValue(-1, fieldName, 0);
                                                    if (stored != null)
                                                    {
                                                        fieldValue = stored.ToString();
                                                    }
                                                }
                                            }
                                            ((UploadFieldBase)e).SetValue(fieldValue);
                                        }
                                        else if (!(e is OptionGroupControl))
                                        {
                                            // If the store holds a value under the EndpointVersion
                                            // key, it is parsed as XML. The attribute named after
                                            // the control then replaces the default-value
                                            // attribute completely.
                                            string settings = ConfiguredApplication.theApp.Store.GetValue(ConfiguredApplication.theApp.EndpointVersion);
                                            if (!string.IsNullOrEmpty(settings))
                                            {
                                                XmlDocument settingsDocument = new XmlDocument();
                                                // Clearing the resolver stops LoadXml from fetching
                                                // external DTDs or entities while parsing the stored
                                                // text.
                                                settingsDocument.XmlResolver = null;
                                                settingsDocument.LoadXml(settings);
                                                defaultValue = XmlHelper.ReadAttribute(settingsDocument.DocumentElement, e.Name);
                                            }
                                            else if (defaultValue.IndexOf('%') != -1)
                                            {
                                                // Expands only when there are at least two '%'
                                                // characters. For example, "%name%" is expanded,
                                                // while "50%" is kept as it is.
                                                if (defaultValue.IndexOf('%') != defaultValue.LastIndexOf('%'))
                                                {
                                                    defaultValue = Documents.ExpandTemplate(defaultValue, null, Activity, null);
                                                }
                                            }
                                            // A non-empty default is added to a combo control as
                                            // an entry rather than set as its value.
                                            if (defaultValue != "" && e is ComboOptionControl)
                                            {
                                                ((ComboOptionControl)e).AddEntry(defaultValue);
                                            }
                                            else
                                            {
                                                ((UploadFieldBase)e).SetValue(defaultValue);
                                            }
                                        }
                                        else
                                        {
                                            // An option group with no source loads its rows from a
                                            // string attribute instead. An empty attribute leaves
                                            // it unchanged.
                                            string rows = element.GetAttribute(StringDecoder.DecodeString(165175), "");
                                            if (!string.IsNullOrEmpty(rows))
                                            {
                                                ((OptionGroupControl)e).LoadRowsFromString(rows);
                                            }
                                        }
                                    }
                                    else if (e is IValidatable)
                                    {
                                        // A validatable control with no stored value is handed to
                                        // the owning form's cleanup list instead of getting a
                                        // default.
                                        OwnerForm.RegisterCleanup((IValidatable)e);
                                    }
                                }
                                else if (value is string)
                                {
                                    ((UploadFieldBase)e).SetValue((string)value);
                                }
                                else
                                {
                                    ((UploadFieldBase)e).SetValue((XmlElement)value);
                                }
                            }
                        }
                        else if (v is WorkOrderActivity2)
                        {
                            // Work-order controls are bound through the work order id and the same
                            // per-copy row index. The final argument is passed as true.
                            var workOrder = (WorkOrderActivity2)v;
                            ApplyXmlBinding(e, workOrder.WorkOrderId, count + startIndex, true);
                            // A picker is cleared after binding, so any value the binding gave it
                            // does not remain.
                            if (e is ItemPickerView)
                            {
                                ((UploadFieldBase)e).SetValue("");
                            }
                        }
                        else if (v is ResultDialogActivity && e is PageLinkItem)
                        {
                            ((PageLinkItem)e).SetValue("");
                        }
                    }
                    else if (e is TextPreference2)
                    {
                        // TextPreference2 controls start empty in document and work-order
                        // activities, and are left untouched in any other activity.
                        if (v is XmlDocumentActivity || v is WorkOrderActivity2)
                        {
                            ((UploadFieldBase)e).SetValue("");
                        }
                    }
                }
            }
            // The views that creation appended at the end of the container are moved one at a
            // time, in creation order, to start at the grid's first button.
            if (buttonIndex != -1)
            {
                ViewGroup container = (ViewGroup)Configuration.ContainerView;
                // Example: 10 children before creation, the button at 4, and 2 views added at 10
                // and 11. The first moves to 4 and pushes the button to 5. The second is still at
                // 11 and moves to 5, so both end up in order ahead of the button.
                int added = container.ChildCount - originalCount;
                for (int i = 0; i < added; i++)
                {
                    View child = container.GetChildAt(originalCount + i);
                    container.RemoveView(child);
                    container.AddView(child, buttonIndex + i);
                }
                // Layout is requested again because the children were reordered after they were
                // added.
                container.RequestLayout();
            }
            // The last iteration's control, or null if that iteration's CreateView returned null.
            return e;
        }
    }
}
