/*
 * Builds the controls for one XML-defined form section and lays their views out vertically inside
 * a container view. The constructor only stores the parent node, the section element and the
 * container; Load must then walk the section's child elements and turn each kept one into one or
 * more ControlNode children through CreateChild. Those children live in children2, which every
 * AddChild overload appends to or inserts into. Arrange, Reposition and Redistribute walk the
 * children in order and carry a running offset from one control to the next, retrying with the
 * scroll-bar width removed when the content overflows. The add and remove button handlers grow or
 * shrink repeatable groups, and Refresh fills scribble elements and applies a background colour.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Android.App;
using Android.Database;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using nornedex.General.Forms;
using Android.Content.Res;
using nornedex.General;

using nornedex.Android.UI;
using Android.Runtime;
using nornedex.General.Utilities;
using System.IO.IsolatedStorage;
using Android.Content.PM;
using System.Linq;
using nam = nornedex.General.Forms.ConfiguredApplication;
using App.Configuration;
using Storage;
using Annotation;

namespace App
{
    /// <summary>
    /// Members used here without a declaration, such as Children, Activity, Layout, Width, Context,
    /// OwnerForm, FindElement and GetIntAttribute, come from DefaultLimits or its bases, so their
    /// behaviour is fixed there.
    /// </summary>
    public class FormSection : DefaultLimits
    {

        /// <summary>
        /// Creates no views and reads no children, so Load must be called before the section shows
        /// anything.
        /// </summary>
        public FormSection(ConfigurableNode parentNode, XmlElement xmlUIElement, View parent, string initiateProperty, bool addDataDependableControlItem)
        {
            // The View parameter named parent goes into container, and this.parent holds the
            // ConfigurableNode, so the two must not be swapped.
            this.parent = parentNode;
            xmlElement = xmlUIElement;
            container = parent;

            // Runs after xmlElement is set, and passes the parent's ResolvedGravity as the
            // default, so a section without the fixed attribute inherits its parent's gravity.
            gravity = (MenuItem2)GetIntAttribute(StringDecoder.DecodeString(117989), (int)this.parent.ResolvedGravity);

            // Must exist before Load or any AddChild call, because all three AddChild overloads
            // write into it.
            children2 = new Collection<ConfigurableNode>();
            // Stored only to be passed on to every RenderElement call made by CreateChild.
            this.addDataDependableControlItem = addDataDependableControlItem;
        }


        /// <summary>
        /// Written only by the four-argument ArrangeItems: true when every child was placed, false
        /// when the pass stopped early because the content ran past the visible height.
        /// </summary>
        bool layoutFits;

        bool addDataDependableControlItem;

        /// <summary>
        /// Stays -1 until a caller sets Level; CreateChild passes it to CountNodes and OnAddItem
        /// passes it to FindField.
        /// </summary>
        private int level = -1;

        public int Level
        {
            set
            {
                level = value;
            }
            get
            {
                return level;
            }
        }
        private View pageView;
        public View PageView
        {
            get
            {
                return pageView;
            }
            set
            {
                pageView = value;
            }
        }

        protected View container;
        public View ContainerView
        {
            get
            {
                return container;
            }
        }
        /// <summary>
        /// Pre-incremented from -1, so the first call returns 0, then 1, 2 and so on; nothing in
        /// this class resets it.
        /// </summary>
        int sequence = -1;
        public int NextSequence()
        {
            sequence++;
            return sequence;
        }

        private ConfigurableNode owner;
        public ConfigurableNode Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner = value;
            }
        }
        /// <summary>
        /// Applies the filter to the child controls.
        /// </summary>
        /// <param name="filter"></param>
        public void Apply(ItemFilter filter)
        {
            // Each child is cast to ControlNode, so a child of any other type throws
            // InvalidCastException here.
            foreach (var child in Children)
            {
                ((ControlNode)child).RefreshChildren(filter);
            }
        }
        public XmlNodeList XmlChildren
        {
            get
            {
                // Runs the XPath query again on each access; the result is not cached.
                return xmlElement.SelectNodes(StringDecoder.DecodeString(160125));
            }
        }
        private bool ShouldSkip(XmlNode node)
        {
            // node.Attributes is indexed by a fixed attribute name and yields null when the
            // attribute is missing, which the next check handles.
            XmlAttribute attribute = node.Attributes[StringDecoder.DecodeString(160180)];
            if (attribute != null)
            {
                // A node whose attribute holds this fixed value is skipped at once, whatever it
                // contains.
                if (attribute.Value == StringDecoder.DecodeString(2359))
                    return true;
            }
            // Otherwise a node is kept only when this second query finds at least one match inside
            // it; a node with no matches is skipped.
            if (node.SelectNodes(StringDecoder.DecodeString(160203)).Count != 0)
                return false;
            return true;
        }
        /// <summary>
        /// True only while Load runs, so code called during loading can tell that the children are
        /// still being built.
        /// </summary>
        bool isProcessing = false;
        public bool IsProcessing
        {
            set
            {
                isProcessing = value;
            }
            get
            {
                return isProcessing;
            }
        }
        public void Load(bool deferUpdate)
        {
            Load(xmlElement, deferUpdate);
        }
        /// <summary>
        /// Order matters: all children are created first, then groups are registered, and only then
        /// is the root refreshed, so the refresh sees a complete section.
        /// </summary>
        public void Load(XmlElement element, bool deferUpdate)
        {
            isProcessing = true;
            foreach (XmlNode node in element.SelectNodes(StringDecoder.DecodeString(117974)))
            {
                // Each selected node is cast to XmlElement, so the query must yield element nodes.
                if (ShouldSkip(node))
                    continue;
                // CreateChild returns null when a count lookup yields -1 or when no item is
                // created, and the null check below covers that.
                ControlNode control = CreateChild((XmlElement)node);
                var documentActivity = Activity as XmlDocumentActivity;
                // Children are filtered against the document activity's State only when it is
                // enabled; other activities leave them unfiltered.
                if (documentActivity != null && documentActivity.State.IsEnabled && control != null)
                    control.RefreshChildren(documentActivity.State);
            }

            foreach (var child in children2)
            {
                var control = (ControlNode)child;
                // A child is registered as a group when it has a label other than one fixed value,
                // or when a fixed integer attribute is above zero; the default of -1 means the
                // attribute alone never qualifies it.
                if ((!string.IsNullOrEmpty(control.Label) && control.Label != StringDecoder.DecodeString(2701)) ||
                    control.GetIntAttribute(StringDecoder.DecodeString(160298), -1) > 0)
                    Activity.Root.RegisterGroup(control);
            }
            isProcessing = false;
            // Passing deferUpdate as true lets a caller load several sections and refresh the root
            // once; IsLoaded still becomes true either way.
            if (!deferUpdate)
                Activity.Root.RefreshAll(this);
            isLoaded = true;
        }
        /// <summary>        
        ///The uiItem value can represent a number two forms: 1. A number, 2. A number-Constraint.
        ///If the value is just a number then it represent the number of the UIItems are needed to represent the UIItem value.
        ///Otherwise the value has a constraint that determines how many UIItems should be created.
        ///Also in the case that value has the form of number-Constraint the valid values of each control can be defined
        /// </summary>
        /// <param name="uiItem">The definition of the UIItem</param>
        /// <returns>The number of UIItems that should be created</returns>
        private int CountUiItems(string uiItem)
        {
            // With three or more parts the value reads as source, container path and item path.
            // For example, parts ["src", "list", "entry;id;limit"] give source "src",
            // containerPath "list", itemPath "entry", checkerProperty "id" and constraint "limit".
            var parts = uiItem.Split(new string[] { StringDecoder.DecodeString(4050) }, StringSplitOptions.None);
            string source = "";
            string containerPath = "";
            string itemPath = "";
            string checkerProperty = "";
            string constraint = "";
            if (parts.Length > 2)
            {
                source = parts[0];
                containerPath = parts[1];
                itemPath = parts[2];
                var itemParts = itemPath.Split(';');
                // The item path is split only when it has three or more ';' pieces; with two
                // pieces it stays whole and constraint stays empty.
                if (itemParts.Length > 2)
                {
                    itemPath = itemParts[0];
                    checkerProperty = itemParts[1];
                    constraint = itemParts[2];
                }
            }
            else
            {
                // A value with fewer than three parts is a plain count: it is template-expanded
                // when a Layout exists and parsed with 1 as the default, so "3" gives 3.
                if (Layout != null)
                    return ViewHelpers.ParseIntOrDefault(Layout.ExpandTemplate(uiItem, null, Activity, null), 1);
                return ViewHelpers.ParseIntOrDefault(uiItem, 1);
            }

            object sourceValue = null;
            // One fixed source value means "use Layout.Document" and skips the lookup. Any other
            // source is read as a node value when it lacks a fixed marker, and is expanded as a
            // template when it has one.
            if (source != StringDecoder.DecodeString(160351))
            {
                if (string.IsNullOrEmpty(source) || source.IndexOf(StringDecoder.DecodeString(96932)) == -1)
                    sourceValue = Layout.ReadNodeValue(-1, source, 0);
                else
                    sourceValue = Layout.ExpandTemplate(source, null, Activity, null);
            }

            // A source that resolves to nothing counts as one item.
            if (sourceValue == null && source != StringDecoder.DecodeString(160351))
                return 1;


            XmlDocument document = null;
            if (source == StringDecoder.DecodeString(160351))
                document = Layout.Document;
            else
            {
                int recordId = -1;
                Guid recordGuid = Guid.Empty;
                ItemRecord2 record = null;
                // The resolved text is tried as an integer record id first and then as a Guid;
                // text that is neither leaves record null and document unset.
                if (!string.IsNullOrEmpty(sourceValue.ToString()))
                {
                    if (int.TryParse(sourceValue.ToString(), out recordId))
                        record = ConfiguredApplication.Instance.Store.FindRecordById(recordId);
                    else if (!string.IsNullOrEmpty(sourceValue.ToString()))
                    {
                        if (Guid.TryParse(sourceValue.ToString(), out recordGuid))
                            record = ConfiguredApplication.Instance.Store.FindRecordByGuid(recordGuid);
                    }
                }

                if (record != null)
                    document = record.Document;
            }


            // First attempt: containerPath names an element in the document. Without a constraint
            // the result is the number of matching items, which can be 0; with a constraint only
            // the items that pass the date rule are counted.
            if (document != null)
            {
                if (document.SelectSingleNode(StringDecoder.DecodeString(3107) + containerPath) != null)
                {
                    var containerElement = document.SelectSingleNode(StringDecoder.DecodeString(3107) + containerPath) as XmlElement;
                    if (containerElement != null)
                    {
                        if (string.IsNullOrEmpty(constraint))
                            return containerElement.SelectNodes(StringDecoder.DecodeString(3107) + itemPath).Count;
                        else
                        {
                            // In the constrained path, items without a positive checkerProperty
                            // value (the default is -1) are not counted at all.
                            int count = 0;
                            foreach (XmlElement item in containerElement.SelectNodes(StringDecoder.DecodeString(3107) + itemPath))
                            {
                                //If the item does not have the checker property (is a placeholder or a lookup definition) then continue.
                                int itemId = XmlHelper.GetIntAttribute(item, checkerProperty, -1);
                                if (itemId <= 0)
                                    continue;

                                // Starts at DateTime.MinValue, so an item with no dated updates is
                                // checked as if it had never been updated.
                                DateTime lastUpdate = DateTime.MinValue;
                                //Collect all bible item updates so as the items that they define to be updated.
                                foreach (XmlElement update in containerElement.SelectNodes(StringDecoder.DecodeString(160360) + itemId.ToString() + StringDecoder.DecodeString(2861)))
                                {
                                    string dateText = XmlHelper.ReadAttribute(update, StringDecoder.DecodeString(138346), StringDecoder.DecodeString(2702));
                                    if (!string.IsNullOrEmpty(dateText))
                                    {
                                        DateTime updateDate = nornedex.General.Utilities.Misc.ParseDate(dateText);
                                        if (updateDate > lastUpdate)
                                            lastUpdate = updateDate;
                                    }
                                }

                                // The minimum, step and rule are read from attributes whose names
                                // start with the constraint text, with defaults -1, 1 and empty.
                                int minimum = XmlHelper.GetIntAttribute(item, constraint + StringDecoder.DecodeString(63519), -1);
                                int step = XmlHelper.GetIntAttribute(item, constraint + StringDecoder.DecodeString(63532), 1);
                                string rule = XmlHelper.ReadAttribute(item, constraint + StringDecoder.DecodeString(63551), "");
                                // Only the items that DateRules.IsAllowed accepts are counted; for
                                // example, three items with one refused give 2.
                                if (DateRules.IsAllowed(itemId, StringDecoder.DecodeString(160393) + constraint, lastUpdate, true, minimum, step, rule))
                                    count++;
                            }

                            return count;
                        }
                    }
                }
            }

            // Second attempt: containerPath names an attribute, and an itemPath holding a fixed
            // marker gives the separator once the marker is removed and the rest trimmed.
            // Splitting with StringSplitOptions.None keeps empty pieces, so "a,b,,c" split on ","
            // counts 4.
            if (document != null)
            {
                if (document.SelectSingleNode(StringDecoder.DecodeString(62265) + containerPath) != null)
                {
                    var attribute = document.SelectSingleNode(StringDecoder.DecodeString(62265) + containerPath) as XmlAttribute;
                    if (itemPath.Contains(StringDecoder.DecodeString(160406)))
                    {
                        string separator = itemPath.Replace(StringDecoder.DecodeString(160406), "").Trim();
                        return attribute.Value.Split(new string[] { separator }, StringSplitOptions.None).Length;
                    }
                }
            }
            // Any definition that matches neither form counts as one item.
            return 1;
        }
        public ControlNode CreateChild(XmlElement element)
        {
            // Position -1 appends at the end, and startIndex 0 marks a first creation, which is
            // what allows the lookup and add buttons to be built.
            return CreateChild(element, -1, 0);
        }
        /// <summary>
        /// Copy the ui element and insert it in the specific position of the parent ui element.
        /// This method support creation of controls as many as the ui definition of the control specify.     
        /// </summary>
        /// <param name="element">The element that define the UI</param>
        /// <param name="position">The position where the control should be inserted</param>
        /// <param name="startIndex">The index of the first created item</param>
        /// <returns>The control</returns>
        private ControlNode CreateChild(XmlElement element, int position, int startIndex)
        {
            // Stays null when the computed count is 0, and otherwise ends as the last control
            // created, which is what the method returns.
            ControlNode control = null;
            var count = 1;
            var isMultiple = false;
            LocationActivity activity = Activity;
            // The style attribute is parsed into key/value pairs here, and the column-layout step
            // below reads them.
            var styles = new Dictionary<string, string>();
            var style = XmlHelper.ReadAttribute(element, StringDecoder.DecodeString(694));
            if (!string.IsNullOrEmpty(style))
                StyleParser.AddStyles(styles, style);

            // The item list is built only for a positive list id; later, its Count can raise the
            // repeat count and a non-empty list stops the lookup row from being created.
            var listId = GetItemListId(element);
            EntryList items = null;
            if (listId > 0)
                items = ControlNode.CreateItemList(listId, element);


            // All count logic applies only to an XmlDocumentActivity; under any other activity the
            // element produces exactly one control.
            if (activity is XmlDocumentActivity)
            {
                string source = XmlHelper.ReadAttribute(element, StringDecoder.DecodeString(105747), "");
                // A repeatable element works out its count only on first creation (position -1);
                // when OnAddItem inserts a new instance at a position, count stays 1.
                if (element.GetAttribute(StringDecoder.DecodeString(63583)).ToLower() == StringDecoder.DecodeString(2359))
                {
                    isMultiple = true;
                    if (position == -1)
                    {
                        XmlNode countNode = element.SelectSingleNode(StringDecoder.DecodeString(160419));
                        if (countNode != null)
                        {
                            string countPath = countNode.Value;
                            if (countPath != "")
                            {
                                // The count node raises the count only when it finds more than one
                                // node, so 0 or 1 leaves it at 1.
                                int nodeCount = ((XmlDocumentActivity)activity).HandlerContext.CountNodes(level, countPath);
                                if (nodeCount > 1)
                                    count = nodeCount;
                            }
                        }
                        string sourcePath = element.GetAttribute(StringDecoder.DecodeString(105747));
                        string optionsPath = element.GetAttribute(StringDecoder.DecodeString(160446));
                        // The source path, the item list and the options path are tried in that
                        // order, and only the first one present is used; it can only raise the
                        // count. For example, a count node giving 2 and a source index of 5 give
                        // 5.
                        if (!string.IsNullOrEmpty(sourcePath) && sourcePath != StringDecoder.DecodeString(2701))
                        {
                            var sourceCount = PageCache.FindElementIndex((XmlDocumentActivity)activity, sourcePath, 1);
                            if (sourceCount > count)
                                count = sourceCount;
                        }
                        else if (listId > 0)
                        {
                            int itemsCount = items.Count;
                            if (itemsCount > count)
                                count = itemsCount;
                        }
                        else if (!string.IsNullOrEmpty(optionsPath))
                        {
                            var optionsCount = OptionGroupControl.FindElementIndex((XmlDocumentActivity)activity, optionsPath, 1);
                            if (optionsCount > count)
                                count = optionsCount;
                        }
                    }
                }
                else
                {
                    // A non-repeatable element takes its count from the source, then the options
                    // path, then the count definition. A result of -1 from any of them returns
                    // null before anything is added, and with none present the count stays 1.
                    if (!string.IsNullOrEmpty(source) && source != StringDecoder.DecodeString(2701))
                    {
                        count = PageCache.FindElementIndex((XmlDocumentActivity)activity, source, 1);
                        if (count == -1)
                            return null;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(XmlHelper.ReadAttribute(element, StringDecoder.DecodeString(160446))))
                        {
                            var optionsPath = element.GetAttribute(StringDecoder.DecodeString(160446));
                            count = OptionGroupControl.FindElementIndex((XmlDocumentActivity)activity, optionsPath, 1);
                            if (count == -1)
                                return null;
                        }
                        else
                        {
                            var countDefinition = element.GetAttribute(StringDecoder.DecodeString(160491));
                            if (!string.IsNullOrEmpty(countDefinition))
                            {
                                count = CountUiItems(countDefinition);
                                if (count == -1)
                                    return null;
                            }
                        }
                    }
                }
            }
            int insertIndex = -1;
            int childCount = -1;
            // When inserting, the new views must go where the button of the control currently at
            // position sits, so Children[position] must have a ButtonGrid as its first child or no
            // insert index is found.
            if (position != -1)
            {
                ButtonGrid buttonGrid = this.Children[position].Children[0] as ButtonGrid;
                if (buttonGrid != null)
                {
                    ButtonEx button = buttonGrid.Buttons[0];
                    ViewGroup containerGroup = (ViewGroup)ContainerView;
                    //Find the position that the menu button item will be inserted
                    childCount = containerGroup.ChildCount;
                    for (int i = 0; i < childCount; i++)
                    {
                        if (containerGroup.GetChildAt(i) == button || ViewHelpers.ContainsView(containerGroup.GetChildAt(i), button))
                        {
                            insertIndex = i;
                            break;
                        }

                    }
                }
            }
            bool manyItems = false;
            // The computed count is written back onto the element itself, so anything later
            // reading the same XmlElement, such as OnAddItem through previous.Element, sees it.
            element.SetAttribute(StringDecoder.DecodeString(160536), count.ToString());
            // More than 20 items sets the flag passed to RenderElement: 21 gives true, 20 gives
            // false.
            if (count > 20)
            {
                manyItems = true;

            }
            for (int itemIndex = 0; itemIndex < count; itemIndex++)
            {

                // With a position set, every iteration inserts at that same index, so each new
                // control lands before the one added just before it.
                control = AddChild(element, position);
                // The first argument is true only for non-repeatable elements, and each item's
                // index is startIndex plus its loop index.
                control.RenderElement(!isMultiple, startIndex + itemIndex, addDataDependableControlItem, items, manyItems);

                // When the style defines column weights, the list is split on a fixed separator
                // and an empty entry ends a row. For example, ["1", "2", "", "1"] gives a first
                // row of two columns weighted 1 and 2 and a second row with one column weighted 1,
                // and allColumns holds all three in order.
                if (styles.ContainsKey(StringDecoder.DecodeString(160555)))
                {
                    string[] weights = styles[StringDecoder.DecodeString(160555)].Split(new string[] { StringDecoder.DecodeString(74750) }, StringSplitOptions.None);
                    List<View> columns = null;
                    List<View> allColumns = new List<View>();
                    List<float> columnWeights = null;
                    LinearLayout row = null;
                    LinearLayout previousRow = null;
                    // The control's record of added views is cleared first, so only the rows built
                    // here are recorded on it.
                    control.ResetAddedViews();
                    for (int weightIndex = 0; weightIndex < weights.Length; weightIndex++)
                    {
                        string weight = weights[weightIndex];
                        if (string.IsNullOrEmpty(weight))
                        {
                            previousRow = row;
                            row = null;
                        }
                        else
                        {
                            if (row == null)
                            {
                                // A finished row is stacked only when the next row starts, using
                                // previousRow, and the last row is stacked after the loop.
                                if (columns != null)
                                    CreateHorizontalStack(columns.ToArray(), columnWeights.ToArray(), previousRow);
                                row = ViewHelpers.CreateLinearLayout(this, Android.Widget.Orientation.Horizontal);
                                control.AddChildView(row);

                                ViewGroup containerGroup = (ViewGroup)ContainerView;
                                // Without an insert index the row is appended to the container;
                                // otherwise it goes to insertIndex.
                                if (insertIndex == -1)
                                    containerGroup.AddView(row);
                                else
                                    containerGroup.AddView(row, insertIndex);
                                columns = new List<View>();
                                columnWeights = new List<float>();
                            }
                            LinearLayout column = ViewHelpers.CreateLinearLayout(this, Android.Widget.Orientation.Vertical);
                            columns.Add(column);
                            // A weight that cannot be parsed falls back to 1.0.
                            columnWeights.Add(ViewHelpers.ParseFloatInCulture(weight, 1.0f, null));
                            allColumns.Add(column);
                        }
                    }
                    if (columns != null)
                        CreateHorizontalStack(columns.ToArray(), columnWeights.ToArray(), row);

                    int columnIndex = 0;
                    // Reading this second key with the indexer throws KeyNotFoundException if it
                    // is missing, so any style that defines column weights must also define column
                    // starts.
                    string[] columnStarts = styles[StringDecoder.DecodeString(160580)].Split(new string[] { StringDecoder.DecodeString(74750) }, StringSplitOptions.RemoveEmptyEntries);
                    int itemNumber = 1;
                    foreach (var child in control.Children)
                    {
                        TabNode item = (TabNode)child;
                        string itemName = item.Name;
                        // Children go into the current column until an item's name or 1-based
                        // number matches the next start entry, and the column never moves past the
                        // last one. For example, starts ["3"] with two columns put items 1 and 2
                        // in column 0 and items 3 onward in column 1.
                        if (columnIndex < columnStarts.Length && (itemName == columnStarts[columnIndex] || itemNumber.ToString() == columnStarts[columnIndex]))
                        {
                            if (columnIndex + 1 < allColumns.Count)
                                columnIndex++;
                        }
                        item.SetChildVisibility(allColumns[columnIndex] as LinearLayout);
                        itemNumber++;
                    }
                }
            }
            {
                //Create extra control that represent a lookup element definition
                string lookupText = XmlHelper.GetAttributeText(element, StringDecoder.DecodeString(160599), StringDecoder.DecodeString(160632), nam.Instance.AppSettingValue);

                // The lookup row and its buttons are built only for a repeatable element on its
                // first creation; OnAddItem always passes a startIndex of 1 or more, so inserted
                // copies never add another set.
                if (isMultiple && startIndex == 0)
                {
                    // Skipped when the element already has item-list entries or when a fixed
                    // boolean attribute is set.
                    if ((items == null || items.Count == 0) && !XmlHelper.GetBoolAttribute(element, StringDecoder.DecodeString(160667), false))
                    {
                        XmlElement lookupElement = FindElement(StringDecoder.DecodeString(117974));
                        // The new element gets the same attribute the constructor reads for
                        // gravity, set to a fixed value, and copies every source attribute whose
                        // name starts with a fixed prefix.
                        lookupElement.SetAttribute(StringDecoder.DecodeString(117989), StringDecoder.DecodeString(118004));
                        foreach (XmlAttribute attr in element.Attributes)
                            if (attr.Name.StartsWith(StringDecoder.DecodeString(63596)))
                                lookupElement.SetAttribute(attr.Name, attr.Value);

                        // Appended after the repeated items, so in children2 the item just before
                        // this lookup control is the last instance, which OnAddItem and
                        // OnRemoveItem depend on.
                        var lookupControl = AddChild(lookupElement);

                        var buttonsElement = FindElement(StringDecoder.DecodeString(160702));
                        var addButtonElement = FindElement(StringDecoder.DecodeString(90966));
                        buttonsElement.AppendChild(addButtonElement);
                        addButtonElement.SetAttribute(StringDecoder.DecodeString(68316), lookupText);
                        addButtonElement.SetAttribute(StringDecoder.DecodeString(117808), StringDecoder.DecodeString(117829));
                        EventHandler[] handlers;
                        //Add control item for managed archetype
                        if (XmlHelper.GetBoolAttribute(element, StringDecoder.DecodeString(160729), false))
                        {
                            var removeButtonElement = FindElement(StringDecoder.DecodeString(90966));
                            buttonsElement.AppendChild(removeButtonElement);
                            removeButtonElement.SetAttribute(StringDecoder.DecodeString(68316), XmlHelper.ReadAttribute(element, StringDecoder.DecodeString(160770), StringDecoder.DecodeString(160823)));
                            removeButtonElement.SetAttribute(StringDecoder.DecodeString(117808), StringDecoder.DecodeString(117829));
                            handlers = new EventHandler[] { new EventHandler(OnAddItem), new EventHandler(OnRemoveItem) };
                        }
                        else
                            handlers = new EventHandler[] { new EventHandler(OnAddItem) };

                        lookupControl.AddButtonElement(buttonsElement, handlers);
                    }
                }

            }
            // Views that were appended beyond the recorded child count are moved, in order, to
            // start at insertIndex. For example, with childCount 10, insertIndex 4 and 12 children
            // now, the views at 10 and 11 move to 4 and 5.
            if (insertIndex != -1)
            {
                //Fix the position of the element that are defined in the UI xml
                ViewGroup containerGroup = (ViewGroup)ContainerView;
                var addedCount = containerGroup.ChildCount - childCount;
                for (int i = 0; i < addedCount; i++)
                {
                    var view = containerGroup.GetChildAt(childCount + i);
                    containerGroup.RemoveView(view);
                    containerGroup.AddView(view, insertIndex + i);
                }
                containerGroup.RequestLayout();
            }

            return control;
        }

        private int GetItemListId(XmlElement element)
        {
            // An XmlDocumentActivity supplies its context's DefaultListId as the default, other
            // activities use -1, and ParseAttributeInt reads the element with that default.
            int listId = -1;
            if (Activity is XmlDocumentActivity)
                listId = ((XmlDocumentActivity)Activity).HandlerContext.Context.DefaultListId;
            return ControlNode.ParseAttributeInt(element, listId);
        }
        private void OnAddItem(object sender, EventArgs e)
        {
            // The clicked view is mapped back to its ButtonGrid, whose Item is the lookup control
            // built by CreateChild.
            var buttonGrid = (ButtonGrid)Context.FindNodeForView((View)sender);
            int position = children2.IndexOf(buttonGrid.Item);
            // A position above 0 is required because the instance to copy is the one just before
            // the lookup control.
            if (position > 0)
            {
                var previous = (ControlNode)children2[position - 1];
                // The index counts how many earlier children share the previous instance's name
                // attribute, starting at 1. For example, [A, A, A, lookup] gives position 3 and
                // index 3, so the copy becomes the fourth instance and is inserted before the
                // lookup.
                int index = 1;
                for (int i = position - 2; i >= 0; i--)
                {
                    if (XmlHelper.ReadAttribute(children2[i].Element, StringDecoder.DecodeString(63451)) == XmlHelper.ReadAttribute(previous.Element, StringDecoder.DecodeString(63451)))
                    {
                        index++;
                        // Unless a fixed boolean attribute is set on the previous instance, each
                        // earlier instance is told that it is no longer the first child.
                        if (!XmlHelper.GetBoolAttribute(previous.Element, StringDecoder.DecodeString(108560), false))
                            (children2[i] as ControlNode).NotifyFirstChildBefore();
                    }
                }

                ControlNode newControl = CreateChild(previous.Element, position, index);
                newControl.NotifyFirstChildAfter();

                // Each line of the initial-values attribute reads "target;template", where target
                // is either "field" or "field:property". Three or more pieces keep everything
                // after the first ';' as the template, so "Qty;{x};y" gives template "{x};y", and
                // a bare "Qty" gives an empty template.
                string initialValues = XmlHelper.ReadAttribute(previous.Element, StringDecoder.DecodeString(160852), "");
                if (!string.IsNullOrEmpty(initialValues))
                {
                    var parameters = nornedex.General.Utilities.Misc.SplitLines(initialValues);
                    if (parameters != null)
                    {
                        char valueSeparator = ';';
                        char propertySeparator = ':';
                        foreach (string parameter in parameters)
                        {
                            string[] parts = parameter.Split(valueSeparator);
                            if (parts == null || parts.Length < 1)
                                continue;

                            string target = parts[0];
                            if (string.IsNullOrEmpty(target))
                                continue;

                            string template = "";
                            if (parts.Length == 2)
                                template = parts[1];
                            else if (parts.Length > 2)
                            {
                                if (parameter != target + valueSeparator)
                                    template = parameter.Substring(parameter.IndexOf(valueSeparator) + 1);
                            }


                            string[] targetParts = target.Split(propertySeparator);
                            string fieldName = targetParts[0];
                            string propertyName = targetParts.Length > 1 ? targetParts[1] : "";
                            // The field is looked up by name at the new instance's index and the
                            // section's Level, and only UploadFieldBase fields are filled.
                            UploadFieldBase field = Activity.FindField(fieldName, index, Level) as UploadFieldBase;
                            if (field != null)
                            {
                                var documentActivity = Activity as XmlDocumentActivity;

                                if (string.IsNullOrEmpty(propertyName))
                                {
                                    // Without a property, the template is expanded with position
                                    // -1 when the activity is a document activity and used as
                                    // literal text otherwise, then the field's rows are updated.
                                    string value = documentActivity != null ? documentActivity.HandlerContext.ExpandTemplate(template, FormXmlProcessor.BuildPositionInfo(field, -1), documentActivity, null) : template;
                                    field.SetValue(value);
                                    Activity.UpdateRowsForNode(field, true);
                                }
                                else
                                {
                                    var optionGroup = field as OptionGroupControl;
                                    if (optionGroup != null)
                                    {
                                        // With a property, only OptionGroupControl fields are
                                        // filled, cell by cell from row 0, stopping at the first
                                        // empty expanded value and after at most 100 cells.
                                        for (int i = 0; i < 100; i++)
                                        {
                                            Hashtable positionInfo = FormXmlProcessor.BuildPositionInfo(field, i);
                                            string value = documentActivity != null ? documentActivity.HandlerContext.ExpandTemplate(template, positionInfo, documentActivity, null) : template;
                                            if (string.IsNullOrEmpty(value))
                                                break;
                                            optionGroup.SetCellValue(i, propertyName, value);
                                        }
                                    }
                                }

                            }

                        }
                    }
                }

                // After the whole form is refreshed, the layout restarts at top 0 from the new
                // instance's position, leaving the first position children where they are.
                OwnerForm.RefreshAll(null);
                Arrange(position);
                newControl.HasVisibleDescendant();
            }
        }

        /// <summary>
        /// Asks for confirmation to remove the control item.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        int removePosition = -1;
        private void OnRemoveItem(object sender, EventArgs e)
        {
            var buttonGrid = (ButtonGrid)Context.FindNodeForView((View)sender);
            // This is the index of the lookup control; the instance that will be removed is the
            // one just before it.
            removePosition = children2.IndexOf(buttonGrid.Item);
            if (removePosition > 0)
            {
                // The prompt text comes from an attribute of the lookup element, with a fixed
                // default, and is shown as a Yes/No dialog.
                ConfiguredApplication.ShowMessage(XmlHelper.ReadAttribute(buttonGrid.Item.Element, StringDecoder.DecodeString(160899), StringDecoder.DecodeString(160970)),
                    Activity.Caption, (DialogTheme)AlertDialog.ThemeDeviceDefaultDark, DialogKind.YesNo, DialogOptions.Scrollable,
                    new System.EventHandler<Android.Content.DialogClickEventArgs>(OnRemoveConfirmed));
            }
        }

        private void OnRemoveConfirmed(object sender, Android.Content.DialogClickEventArgs e)
        {

            // Only the positive button removes anything; any other answer leaves the section
            // unchanged.
            if (e.Which == (int)DialogButtonType.Positive)
            {
                if (removePosition > 0)
                {
                    var control = (ControlNode)children2[removePosition - 1];

                    var controlName = XmlHelper.ReadAttribute(control.Element, StringDecoder.DecodeString(63451), "");
                    // Counts the earlier instances that share the name. For example, [A, A,
                    // lookup] gives 1, so the second A is removed, while [A, lookup] gives 0 and
                    // the last remaining instance is kept with a message.
                    int count = 0;
                    for (int i = removePosition - 2; i >= 0; i--)
                        if (XmlHelper.ReadAttribute(children2[i].Element, StringDecoder.DecodeString(63451), "") == controlName)
                            count++;


                    if (count == 0)
                    {
                        ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(161184));
                        return;
                    }
                    // The control is reset and taken out of children2 before its data is removed,
                    // and the count passed on equals the removed instance's zero-based index.
                    control.ResetAll();
                    children2.Remove(control);
                    var documentActivity = Activity as XmlDocumentActivity;
                    if (documentActivity != null)
                        documentActivity.HandlerContext.RemoveElements(controlName, count);
                    Arrange();

                }

            }
        }
     
        public ControlNode AddChild(XmlElement element)
        {
            return AddChild(element, -1);
        }
        /// <summary>
        /// Create a control for the element and add it to the children
        /// </summary>
        /// <param name="element"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public ControlNode AddChild(XmlElement element, int position)
        {
            // Position -1 appends; any other value goes to Collection.Insert, which throws
            // ArgumentOutOfRangeException outside 0 to Count.
            ControlNode control = new ControlNode(this, element);
            if (position == -1)
                children2.Add(control);
            else
                children2.Insert(position, control);
            return control;
        }
        public ControlNode AddChild(MenuItem2 menuItem)
        {
            // Menu-item controls are always appended at the end.
            ControlNode control = new ControlNode(this, menuItem);
            children2.Add(control);
            return control;
        }
        /// <summary>
        /// Set by Load and by Refresh; nothing in this class sets it back to false.
        /// </summary>
        bool isLoaded = false;
        public bool IsLoaded
        {
            get
            {
                return isLoaded;
            }
        }
        public void Refresh(bool refreshValues)
        {
            // The visibility check runs only when values are being refreshed, but the section is
            // marked as loaded either way.
            if (refreshValues)
                HasVisibleDescendant();

            isLoaded = true;
            // Scribbles are collected across the whole activity, and only those whose Root is this
            // section are handled.
            Collection<TabNode> scribbles = Activity.FindItemsOfType(typeof(ScribbleElement));
            if (scribbles != null)
            {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(161275) + refreshValues.ToString());
                foreach (var item in scribbles)
                {
                    var scribble = (ScribbleElement)item;
                    if (scribble.Root == this && refreshValues)
                    {
                        //The footprint change only from the object creator
                        if (!scribble.HasBaseImage())
                        {
                            object value = null;
                            int orderIndex = -1;
                            if (Activity is TabbedActivity2)
                            {
                                TabbedActivity2 tabbedActivity = (TabbedActivity2)Activity;
                                // The section's index among the root's children must also be a
                                // TabSpecPage index in Tabs, or the cast throws.
                                int sectionIndex = Activity.Root.Children.IndexOf(this);
                                TabSpecPage page = (TabSpecPage)tabbedActivity.Tabs[sectionIndex];
                                //Find the instance that refer to object datasource
                                Collection<PackageManifest> documents = ConfiguredApplication.Instance.GetSecondaryDocuments();
                                int fieldPageIndex = -1;
                                // fieldPageIndex is the nearest TabFieldPage before this section,
                                // or -1 if there is none, in which case the scan below starts at
                                // tab 0.
                                for (int i = sectionIndex - 1; i >= 0; i--)
                                {
                                    if (tabbedActivity.Tabs[i] is TabFieldPage)
                                    {
                                        fieldPageIndex = i;
                                        break;
                                    }
                                }
                                for (int i = 0; i < tabbedActivity.TabCount; i++)
                                {
                                    var tabPage = tabbedActivity.Tabs[fieldPageIndex + 1 + i] as TabSpecPage;
                                    if (tabPage != null)
                                    {
                                        // Find the index of the instance
                                        XmlDocument pageDocument = new XmlDocument();
                                        // If any other page's cached XML carries a non-negative
                                        // value in a fixed attribute, a message is shown and the
                                        // refresh stops.
                                        if (XmlHelper.GetIntAttribute(tabPage.contentCache.BuildXml(pageDocument), StringDecoder.DecodeString(100420), -1) >= 0 && fieldPageIndex + 1 + i != sectionIndex)
                                        {
                                            Android.Widget.Toast.MakeText((Android.Content.Context)Activity, StringDecoder.DecodeString(118355), Android.Widget.ToastLength.Long).Show();
                                            return;
                                        }
                                    }
                                }
                                // page.width picks an entry from the secondary documents; an entry
                                // with no title shows a message and stops the refresh.
                                if (page.width < documents.Count)
                                {
                                    var manifest = documents[page.width];
                                    if (manifest == null || string.IsNullOrEmpty(manifest.Title))
                                    {
                                        Android.Widget.Toast.MakeText((Android.Content.Context)Activity, StringDecoder.DecodeString(161350), Android.Widget.ToastLength.Long).Show();
                                        return;
                                    }
                                    XmlElement manifestElement = null;
                                    if (manifest != null && manifest.Node != null)
                                    {
                                        // When the manifest node has a fixed name, one fixed child
                                        // element is used instead of the node itself.
                                        if (manifest.Node.Name == StringDecoder.DecodeString(98128))
                                            manifestElement = manifest.Node.SelectSingleNode(StringDecoder.DecodeString(92874)) as XmlElement;
                                        else
                                            manifestElement = manifest.Node;
                                    }
                                    // The manifest node becomes the value only when page.order
                                    // equals that element's order attribute, which defaults to -1.
                                    if (page.order == XmlHelper.GetIntAttribute(manifestElement, StringDecoder.DecodeString(98149), -1))
                                        value = manifest.Node;
                                }
                                if (value == null)
                                    ViewHelpers.LogInfo(StringDecoder.DecodeString(161453));
                                else
                                    ViewHelpers.LogInfo(StringDecoder.DecodeString(161546) + ((XmlElement)value).OuterXml);

                                orderIndex = page.order;
                            }
                            else
                            {
                                // Outside a tabbed activity the value is built from the scribble
                                // itself, and its order attribute gives orderIndex, or -1 when it
                                // is absent.
                                value = scribble.BuildXml(Layout.WorkingDocument);

                                XmlElement valueElement = value as XmlElement;
                                XmlElement recordElement = null;
                                if (value != null)
                                {
                                    if (valueElement.Name == StringDecoder.DecodeString(98128))
                                        recordElement = valueElement.SelectSingleNode(StringDecoder.DecodeString(92874)) as XmlElement;
                                    else
                                        recordElement = valueElement;
                                }
                                orderIndex = XmlHelper.GetIntAttribute(recordElement, StringDecoder.DecodeString(98149), -1);
                                ViewHelpers.LogInfo(StringDecoder.DecodeString(161631));
                            }
                            ViewHelpers.LogInfo(StringDecoder.DecodeString(161670));
                            var document = new XmlDocument();

                            // A missing value becomes a new element named after the scribble, with
                            // an empty fixed attribute and an order attribute when orderIndex is
                            // known. For example, orderIndex 2 gives the order attribute "2".
                            if (value == null)
                            {
                                ViewHelpers.LogInfo(StringDecoder.DecodeString(161761));
                                value = document.CreateElement(scribble.Name);
                                ((XmlElement)value).SetAttribute(StringDecoder.DecodeString(3100), "");
                                if (orderIndex != -1)
                                    ((XmlElement)value).SetAttribute(StringDecoder.DecodeString(98149), orderIndex.ToString());
                            }
                            else if (value is string)
                            {
                                ViewHelpers.LogInfo(StringDecoder.DecodeString(161802) + value);
                                string text = value as string;
                                value = document.CreateElement(scribble.Name);
                                ((XmlElement)value).SetAttribute(StringDecoder.DecodeString(3100), text);
                                if (orderIndex != -1)
                                    ((XmlElement)value).SetAttribute(StringDecoder.DecodeString(98149), orderIndex.ToString());
                            }

                            // Only an XmlElement is passed to SetValue; any other value type is
                            // left unset.
                            if (value is XmlElement)
                            {
                                ViewHelpers.LogInfo(StringDecoder.DecodeString(161835) + ((XmlElement)value).OuterXml);
                                scribble.SetValue((XmlElement)value);
                                ViewHelpers.LogInfo(StringDecoder.DecodeString(161934));
                            }
                        }
                        else if (scribble.HasEditableImage())
                        {//We have to manage the case the a big element change footprint from creator element to receiver element
                            ViewHelpers.LogInfo(StringDecoder.DecodeString(162021));
                            // Returns before NotifyTargetChanged, Arrange and the background step,
                            // so none of them run in this case.
                            ShowPersistenceWarning();
                            return;
                        }
                        ViewHelpers.LogInfo(StringDecoder.DecodeString(162042));
                    }
                }
            }
            // The root is notified and the section rearranged before the background colour is
            // applied.
            Activity.Root.NotifyTargetChanged(this);

            Arrange();
            string stylePath = Activity.ResolveAssetPath(SchemaConstants.SettingText05);
            var styles = new Dictionary<string, string>();
            StyleParser.AddStyles(styles, stylePath);
            if (styles.ContainsKey(StringDecoder.DecodeString(114922)))
            {
                string background = styles[StringDecoder.DecodeString(114922)];
                if (!string.IsNullOrEmpty(background))
                {
                    // Color.ParseColor throws for text it cannot parse, so the style's background
                    // entry must be a valid colour string.
                    int background_ = Android.Graphics.Color.ParseColor(background);
                    ViewHelpers.SetViewTreeColor(ContainerView, new Android.Graphics.Color(background_));
                }
            }

        }
        private void ShowPersistenceWarning()
        {
            // The message is shown only while SelectionMode is off, and SelectionMode is then
            // turned on, so later calls show nothing while it stays on.
            if (!Activity.SelectionMode)
            {
                Android.Widget.Toast.MakeText((Android.Content.Context)Activity,
                    nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427469),
                    Android.Widget.ToastLength.Long).Show();
                Activity.SelectionMode = true;
            }
        }
        public void Refresh()
        {
            Refresh(true);
        }

        private bool ArrangeItems(bool showAll, int width)
        {
            // Starts at top 0 and skips no items.
            return ArrangeItems(showAll, width, 0, -1);
        }

        /// <summary>
        /// This method re-dispose the position of the items that represent the ui
        /// </summary>
        /// <param name="showAll">Make visible the whole UI, in the case that no visible items can be located.</param>
        /// <param name="width">The width available to the children controls</param>
        /// <param name="top">The position where the first children control should be positioned</param>
        /// <param name="skipItemsNumber">The number of items that are left in place</param>
        private bool ArrangeItems(bool showAll, int width, int top, int skipItemsNumber)
        {
            // The visible height is measured once and used as the overflow limit for the whole
            // pass.
            int visibleHeight = ViewHelpers.GetHeight(container);
            int skip_ = 0;
            foreach (var child in children2)
            {
                var control = (ControlNode)child;
                // With skipItemsNumber other than -1, that many leading children are left
                // untouched.
                if (skipItemsNumber != -1)
                {
                    if (skip_ < skipItemsNumber)
                    {
                        skip_++;
                        continue;
                    }
                }
                //If not visible items then replace the control
                if (!control.IsConditionMet)
                    control.RefreshLayout();
                //If has visible items then create and move
                else if (control.IsFirstChildActive)
                {
                    // An active or selected first child is laid out at the current top, and that
                    // child's Width value becomes the next top.
                    control.UpdateFollowingChildren();
                    ((TabNode)control.Children[0]).LayoutItem(top, width);
                    top = control.Children[0].Width;
                }
                else if (control.IsFirstChildSelected)
                {
                    control.UpdateFollowingChildren();
                    ((TabNode)control.Children[0]).LayoutItem(top, width);
                    top = control.Children[0].Width;
                }
                else
                {
                    // ManagedLinked controls are forced to refresh before their layout is updated.
                    if (control.State == NodeState.ManagedLinked)
                        control.ForceRefresh();

                    if (control.Children.Count > 0)
                    {
                        // Spacing is added only before controls that have children; the control's
                        // Width value becomes the next top.
                        top += App.Layout.ItemSpacing;
                        control.UpdateLayout(top, width);
                        top = control.Width;
                        // The pass stops once the next top passes the visible height plus 1 and
                        // showAll is false. For example, with a visible height of 800, 802 stops
                        // while 801 goes on.
                        if (top > visibleHeight + 1 && !showAll)
                        {
                            layoutFits = false;
                            return false;
                        }
                    }
                }
            }
            layoutFits = true;
            return true;
        }

        /// <summary>
        /// Rearrange the items so as the data dependable items to be set up first
        /// </summary>
        private void PrioritizeDataDependentItems()
        {

        }
        /// <summary>
        /// Create the associated controls with this one so as to connect the with the control head
        /// </summary>
        private void ConnectAssociatedControls()
        {

        }
        /// <summary>
        /// This method update the active set
        /// </summary>
        /// <param name="control"></param>
        public void MoveBefore(ControlNode control)
        {
            // A control with children is repositioned from its first child; an empty control hands
            // the work to the control before it in its own Configuration section.
            if (control.Children.Count > 0)
            {
                Reposition((TabNode)control.Children[0]);
                return;
            }
            FormSection section = control.Configuration;
            int position = section.Children.IndexOf(control);
            // The walk back ends at index 0, or at -1 when the control is not found, and the whole
            // section is then arranged.
            if (position > 0)
            {
                MoveBefore((ControlNode)section.Children[position - 1]);
                return;
            }
            Arrange();
        }

        public void OnItemMoved(TabNode node)
        {
            var control = node.Item;
            int index = control.Children.IndexOf(node);
            // When the moved node is the last child of its control, layout continues from the next
            // control in the section, if there is one.
            if (index == control.Children.Count - 1)
            {
                int position = Children.IndexOf(control);
                if (position != Children.Count - 1)
                {
                    // showAll is true whenever the width reported by ViewHelpers differs from the
                    // container's own Width.
                    bool showAll = ViewHelpers.GetWidth(container) != container.Width;
                    int width = ViewHelpers.GetWidth(container);

                    Redistribute((ControlNode)Children[position + 1], null, showAll, width, 0);
                }
            }
            else
            {
                var next = (TabNode)control.Children[index + 1];
                // Otherwise the next sibling is placed below the moved node, at its Width value
                // plus the item spacing.
                Reposition(next, node.Width + App.Layout.ItemSpacing);
            }
        }

        /// <summary>
        /// In the case that the set is in active state, then this state distribute the control positions.
        /// The active set is the one that the last time generate a redistribution.
        /// </summary>
        /// <param name="changedItem">The control that points to the element that as last time was changed</param>
        public void Reposition(TabNode changedItem)
        {
            // The changed item's Height is used as the starting offset.
            Reposition(changedItem, changedItem.Height);
        }

        public void Reposition(TabNode changedItem, int top)
        {
            bool showAll = ViewHelpers.GetWidth(container) != container.Width;
            int width = ViewHelpers.GetWidth(container);
            ControlNode control = (ControlNode)changedItem.Parent;
            bool rearrange = false;
            // If the content overflows, the redistribution is repeated with the scroll-bar width
            // taken off and every item forced visible.
            if (!Redistribute(control, changedItem, showAll, width, top))
            {
                rearrange = true;
                width -= App.Layout.ScrollBarWidth;
                Redistribute(control, changedItem, true, width, top);
            }

            ConnectAssociatedControls();
            ViewHelpers.AttachView(container);
            //When the element tha change disappear means that the control change from visible to not visible and 
            //the seconde time the second element defines how the items will be set up
            if (rearrange)
                Arrange();
        }
        /// <summary>
        /// Redistribution of the positions of the items that set off from the item defined by start.
        /// </summary>
        /// <param name="start">The item that initiate the redistribution set off</param>
        /// <param name="showAll">Object will be available always whethe it is out of scrollable area</param>
        private bool Redistribute(ControlNode start, TabNode changedItem, bool showAll, int width, int top)
        {
            int startIndex = Children.IndexOf(start);
            int bottom = 0;
            // With a changed item the offset starts at the given top; otherwise it starts at the
            // previous control's Width value, or 0 for the first control.
            if (changedItem != null)
            {
                bottom = top;
            }
            else
            {
                // A start control that is not among the children is treated as a successful pass
                // with nothing to do.
                if (startIndex == -1)
                    return true;
                bottom = startIndex == 0 ? 0 : Children[startIndex - 1].Width;
            }
            int visibleHeight = ViewHelpers.GetHeight(container);
            for (int i = startIndex; i < Children.Count; i++)
            {
                var control = (ControlNode)Children[i];
                if (!control.IsConditionMet)
                    control.RefreshLayout();
                else if (control.IsFirstChildActive)
                {
                    control.UpdateFollowingChildren();

                    ((TabNode)control.Children[0]).LayoutItem(bottom, width);
                    bottom = control.Children[0].Width;
                }
                else if (control.IsFirstChildSelected)
                {
                    control.UpdateFollowingChildren();
                    ((TabNode)control.Children[0]).LayoutItem(bottom, width);
                    bottom = control.Children[0].Width;
                }
                else
                {
                    if (control.State == NodeState.ManagedLinked)
                        control.ForceRefresh();

                    if (control.Children.Count > 0)
                    {
                        // The start control is updated from the changed item's index onward, or
                        // from index 0 when it is ManagedLinked, and with no spacing added.
                        if (i == startIndex && changedItem != null)
                        {
                            int firstIndex = control.State == NodeState.ManagedLinked ? 0 : control.Children.IndexOf(changedItem);
                            control.UpdateLayout(bottom, width, firstIndex);
                        }
                        else
                        {
                            bottom += App.Layout.ItemSpacing;
                            control.UpdateLayout(bottom, width);
                        }
                        bottom = control.Width;
                        // Returns false on overflow like ArrangeItems, but does not set
                        // layoutFits.
                        if (bottom > visibleHeight + 1 && !showAll)
                            return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Redistribution of the positions of the items
        /// </summary>
        public void Arrange()
        {
            Arrange(-1);
        }
        /// <summary>
        /// Redistribution of the positions of the items
        /// </summary>
        public void Arrange(int skipItemsNumber)
        {
            Arrange(null, skipItemsNumber);
        }
        public void Arrange(BannerLayout banner)
        {
            Arrange(banner, -1);
        }
        public void Arrange(BannerLayout banner, int skipItemsNumber)
        {
            Arrange(banner, (View)null, skipItemsNumber);

        }
        /// <summary>
        /// Redistribution of the positions of the items due to the fact that an item has changed.
        /// </summary>
        /// <param name="banner"></param>
        /// <param name="holder"></param>
        public void Arrange(BannerLayout banner, ItemHolder holder)
        {
            // The holder's TabHostView serves as the anchor, so layout starts just below it.
            Arrange(banner, (View)holder.TabHostView, -1);
        }
        public void Arrange(BannerLayout banner, Android.Views.View anchor, int skipItemsNumber)
        {
            PrioritizeDataDependentItems();
            int width = ViewHelpers.GetWidth(container);
            bool showAll = width != container.Width;
            // Layout starts one item spacing below the anchor's bottom edge, or at 0 without an
            // anchor.
            int up = anchor != null ? anchor.Bottom + App.Layout.ItemSpacing : 0;
            // The first pass uses the full width; on overflow a second pass takes off the
            // scroll-bar width and forces every item visible.
            if (!ArrangeItems(showAll, width, up, skipItemsNumber))
                ArrangeItems(true, width - App.Layout.ScrollBarWidth, up, skipItemsNumber);
            ArrangeChildren();
            ConnectAssociatedControls();
            ViewHelpers.AttachView(container);
            if (banner != null)
            {
                bool rearrange = false;
                int visibleHeight = ViewHelpers.GetHeight(container);
                // When the content is shorter than the view, the banner is asked to scroll by the
                // gap left over. For example, a height of 1000, Width 700 and spacing 10 give
                // CanScrollTo(290); Width 1100 with a content height of 200 gives
                // CanScrollTo(-100).
                if (Width < visibleHeight)
                    rearrange = banner.CanScrollTo(visibleHeight - (Width + App.Layout.ItemSpacing));
                else if (Width - visibleHeight < banner.ContentHeight)
                    rearrange = banner.CanScrollTo(visibleHeight - Width);

                if (rearrange)
                    Arrange();
            }
        }

        public void ArrangeChildren()
        {
            foreach (var child in children2)
            {
                ((ControlNode)child).AlignRows();
            }
        }

        public void UnloadChildren()
        {
            // Each child is cast to ControlNode and its ComputeHalfHeight is called; nothing else
            // happens here.
            foreach (var child in children2)
            {
                ((ControlNode)child).ComputeHalfHeight();
            }
        }
        public bool HasContent()
        {
            // Each selected node is cast to XmlElement, and the first element that matches any of
            // the checks below makes the section count as having content.
            foreach (XmlElement element in xmlElement.SelectNodes(StringDecoder.DecodeString(162087)))
            {
                if (element.Name == StringDecoder.DecodeString(162106))
                    return true;
                if (element.Name == StringDecoder.DecodeString(162125) ||
                    element.Name == StringDecoder.DecodeString(440) ||
                    element.Name == StringDecoder.DecodeString(415) ||
                    element.Name == StringDecoder.DecodeString(162136))
                    return true;
                if (element.Name == StringDecoder.DecodeString(162171))
                {
                    return true;
                }
                else if (element.Name == StringDecoder.DecodeString(415))
                {
                    var attribute = element.Attributes[StringDecoder.DecodeString(136178)];
                    if (attribute != null && attribute.Value.ToLower() != StringDecoder.DecodeString(155946))
                        return true;
                }
                else if (element.Name == StringDecoder.DecodeString(162210))
                {
                    var attribute = element.Attributes[StringDecoder.DecodeString(130764)];
                    if (attribute != null && attribute.Value.ToLower() == StringDecoder.DecodeString(2359))
                        return true;
                }
                else if (element.Name == StringDecoder.DecodeString(162237) || element.Name == StringDecoder.DecodeString(162292))
                    return true;
                else if (XmlHelper.GetBoolAttribute(element, StringDecoder.DecodeString(92910), false))//If entry have a add child element see to the control header as well
                {
                    if (!string.IsNullOrEmpty(XmlHelper.ReadAttribute(element, StringDecoder.DecodeString(124042), ""))
                    || !string.IsNullOrEmpty(XmlHelper.ReadAttribute((XmlElement)element.ParentNode, StringDecoder.DecodeString(124042), "")))
                        return true;
                }

            }
            // When no element matches, the section still counts as having content unless the
            // layout's configuration is hidden.
            if (Layout.Configuration.IsHidden() == true)
            {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(162347));
                return false;
            }
            return true;
        }
        public bool HasNodes()
        {
            // True when the fixed query finds at least one node.
            if (xmlElement.SelectNodes(StringDecoder.DecodeString(162392)).Count > 0)
                return true;
            return false;
        }
        internal bool HasSelectedPage()
        {
            var nodes = xmlElement.SelectNodes(StringDecoder.DecodeString(162427));
            if (nodes.Count > 0)
            {
                // Only the first match is checked: its name attribute picks the field, and the
                // result is true only for a ScribbleElement that needs redrawing.
                var scribble = Activity.FindField(((XmlElement)nodes[0]).GetAttribute(StringDecoder.DecodeString(63451))) as ScribbleElement;
                if (scribble != null && scribble.NeedsRedraw == true)
                    return true;
            }
            return false;
        }
    }
}
