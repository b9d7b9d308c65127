/*
 * Edits one tab's title, a list of rows (each a text box paired with a combo selection) and a set
 * of attribute fields, and turns them into a PackageManifest. AddRow builds rows through Host and
 * wires them to OnEntrySelected. The menu handlers look up nodes in Document by key and either
 * fill a row (AddFieldFromNode) or apply a node to the title, fields and rows (ApplyNode).
 * CollectEntries reads everything back and returns null with a message in the TextPair when input
 * is incomplete. InstanceId is created lazily and shared with ReportInstanceId. Host, Document,
 * Key and Tree must be set before the members that use them run.
 */
using System;
using System.Xml;
using System.Text;
using System.Collections.ObjectModel;
using Android.Views;
using Android.Widget;
using nornedex.General.Forms;
using TextBox = nornedex.Android.UI.TextBox;
using App.Configuration;
using Storage;
namespace App
{
    
    /// <summary>
    /// Keeps the identifiers passed at construction; AddRow passes the window id, parent id and
    /// role to each row it creates, and derives each row's control key from the control id.
    /// </summary>
    public class TabFieldPage : TabPageBase
    {
        /// <summary>
        /// Searched by the menu handlers with a key-formatted XPath, so it must be assigned before
        /// OnEntrySelected or OnNodeActivated runs; AddRow also hands it to each row's handler.
        /// </summary>
        public XmlNode Document;
        /// <summary>
        /// Title box: an empty value makes CollectEntries return null, and ApplyNode inserts node
        /// text into it at the caret.
        /// </summary>
        public IdentityTextBox Key;
        public IdentityTextBox Name;
        public IdentityTextBox Hint;
        public IdentityTextBox DefaultValue;
        public IdentityTextBox Header;
        public IdentityTextBox Footer;
        public IdentityTextBox Prefix;
        public ComboPreference Summary;
        /// <summary>
        /// Receives a node's count in ApplyNode; when null that step is skipped.
        /// </summary>
        public ComboPreference CountLabel;
        public ComboPreference ErrorLabel;
        public IdentityTextBox Suffix;
        public ComboPreference HintLabel;
        public ComboPreference StatusLabel;
        public CheckBoxPreference Formatter;
        public CheckBoxPreference Validator;
        public CheckBoxPreference Transformer;
        public ComboPreference TitleLabel;
        private ConfirmEditor _tree;
        private int _uniqueWindowInstanceID;
        private int _uniqueControlID;
        /// <summary>
        /// Only compared with zero: when positive, CollectEntries copies and checks the Attributes
        /// fields.
        /// </summary>
        private int _attributeCount;
        private string _xid;
        private string _parent_id;
        private string _role;
        /// <summary>
        /// Empty until InstanceId is read or set.
        /// </summary>
        private Guid _instanceId;
    
        /// <summary>
        /// Rows in the order added, which is the order CollectEntries writes them to the manifest.
        /// </summary>
        public Collection<TextComboControl> Entries = new Collection<TextComboControl>();
        
        /// <summary>
        /// Items must be UploadFieldBase: CollectEntries casts every item, which throws for any
        /// other TabNode type, while ApplyNode skips them.
        /// </summary>
        public Collection<TabNode> Attributes = new Collection<TabNode>();
        
        /// <summary>
        /// Only stores the ids; no views are built, so Host must be set before rows are added.
        /// </summary>
        public TabFieldPage(TabHost.TabSpec tab, int uniqueWindowInstanceID, int uniqueControlID, int attributeCount, string xid, string parent_id, string role) : base(tab)
        {
            _uniqueWindowInstanceID = uniqueWindowInstanceID;
            _uniqueControlID = uniqueControlID;
            _attributeCount = attributeCount;
            _xid = xid;
            _parent_id = parent_id;
            _role = role;
        }
        /// <summary>
        /// Updated by ReportInstanceId and scanned by ExportSettings; ReportInstanceId needs it
        /// set, ExportSettings tolerates null.
        /// </summary>
        public ConfirmEditor Tree
        {
            get
            {
                return _tree;
            }
            set
            {
                _tree = value;
            }
        }
    
        /// <summary>
        /// Builds a row from the named panel element, records it in Entries and fills it from
        /// entry; callers adding after layout must call Arrange on the parent, as OnAddClicked and
        /// AddFieldFromNode do.
        /// </summary>
        public void AddRow(PropertyEntry entry)
        {
            XmlElement element = FindElement(StringDecoder.DecodeString(92895));
            TextComboControl row = Host.AddPanelElement(element, _uniqueWindowInstanceID, _parent_id, _role);
            Entries.Add(row);
            row.ApplyState(entry);
            ((Android.App.Activity)Host.Activity).RegisterForContextMenu((View)row.TextInput);
            // OnEntrySelected is the handler that later maps a menu choice back to this row.
            row.AttachHandler(Document, TabbedActivity2.GetControlKey(_uniqueControlID, false), new EventHandler(OnEntrySelected));
        }
    
        /// <summary>
        /// An empty title always yields null: a row with text then sets messages.Name, and a row
        /// with only a selection sets messages.Value.
        /// </summary>
        public PackageManifest CollectEntries(TextPair messages)
        {
            PackageManifest manifest = null;
            string title = Key.GetValue();
            if (title != "")
            {
                manifest = new PackageManifest();
                manifest.Title = title;
                StringBuilder missing = new StringBuilder();
                // Keywords and Dependencies stay parallel, so index i holds field i's name and
                // value.
                if (_attributeCount > 0)
                {
                    manifest.Keywords = new Collection<string>();
                    manifest.Dependencies = new Collection<string>();
                    foreach (TabNode node in Attributes)
                    {
                        UploadFieldBase field = (UploadFieldBase)node;
                        manifest.Keywords.Add(field.Name);
                        string value = field.GetValue();
                        manifest.Dependencies.Add(value);
                        // Only flagged fields are checked; a value counts as missing when empty,
                        // when a primary-kind field holds the string compared below, or when a
                        // primary-kind value, parsed as a record id (-1 if unparsable), names a
                        // record whose name is blank.
                        if (field.GetBoolAttribute(StringDecoder.DecodeString(92910), false))
                        {
                            bool isPrimary = SchemaConstants.IsPrimaryKind(field.Element.Name);
                            if (string.IsNullOrEmpty(value)
                                || (value == StringDecoder.DecodeString(2701) && isPrimary)
                                || (isPrimary && string.IsNullOrEmpty(ConfiguredApplication.theApp.Store.GetRecordName(ViewHelpers.ParseIntOrDefault(value, -1)).Trim())))
                            {
                                // The heading line is written once, before the first missing
                                // field; each missing field then adds one line with its attribute
                                // text.
                                if (missing.Length == 0)
                                {
                                    missing.AppendLine(StringDecoder.DecodeString(92929));
                                }
                                missing.AppendLine(StringDecoder.DecodeString(92974) + field.ReadAttribute(StringDecoder.DecodeString(68316), ""));
                            }
                        }
                    }
                }
                // Uses the field, not InstanceId, so a generated id is not stored and a later call
                // with an empty id produces a different one.
                manifest.Id = _instanceId == Guid.Empty ? Guid.NewGuid() : _instanceId;
                // A row with an empty key sets messages.Value and is skipped; a keyed row needs a
                // selection, otherwise messages.Name is set and null returned.
                foreach (TextComboControl entry in Entries)
                {
                    PropertyEntry property = new PropertyEntry();
                    property.Key = ViewHelpers.GetViewText((View)entry.TextInput);
                    if (!string.IsNullOrEmpty(property.Key))
                    {
                        ConfigEntry selected = ViewHelpers.GetSelectedEntry(entry.ComboInput);
                        if (selected != null)
                        {
                            // The missing-field list is checked only here, when the first row with
                            // both key and selection is reached.
                            if (missing.Length > 0)
                            {
                                messages.Name = missing.ToString();
                                return null;
                            }
                            // Label and Description keep their defaults when the row's texts are
                            // empty, while Notes is copied as it is.
                            property.Value = selected.Name.ToString();
                            if (!string.IsNullOrEmpty(entry.errorMessage))
                            {
                                property.Label = entry.errorMessage;
                            }
                            if (!string.IsNullOrEmpty(entry.hintText))
                            {
                                property.Description = entry.hintText;
                            }
                            property.Notes = entry.warningText;
                            manifest.Properties.Add(property);
                            continue;
                        }
                        messages.Name = ConfiguredApplication.Instance.GetResourceString(2131427568);
                        return null;
                    }
                    messages.Value = ConfiguredApplication.Instance.GetResourceString(2131427567);
                }
            }
            else if (Entries.Count > 0)
            {
                foreach (TextComboControl entry in Entries)
                {
                    if (!string.IsNullOrEmpty(ViewHelpers.GetViewText((View)entry.TextInput)))
                    {
                        messages.Name = ConfiguredApplication.Instance.GetResourceString(2131427437);
                        return null;
                    }
                    if (entry.ComboInput.SelectedIndex != -1)
                    {
                        messages.Value = ConfiguredApplication.Instance.GetResourceString(2131427588);
                    }
                }
            }
            return manifest;
        }
    
        /// <summary>
        /// Formats a file name from InstanceId, creating the id if it is still empty, and pushes
        /// that same name to the application and to Tree, which must be set.
        /// </summary>
        public void ReportInstanceId()
        {
            string fileName = string.Format(StringDecoder.DecodeString(93031), InstanceId);
            ConfiguredApplication.Instance.SetInvokingShortFileName(fileName);
            _tree.SetValue(fileName);
        }
    
        /// <summary>
        /// Finds the row whose text box is the sender's view and applies only the first node
        /// matching the menu key to it; with no matching row or node nothing changes.
        /// </summary>
        public void OnEntrySelected(object sender, EventArgs e)
        {
            TextBox source = (TextBox)ViewHolder.GetViewOf(sender);
            foreach (TextComboControl entry in Entries)
            {
                if (entry.TextInput == source)
                {
                    string key = ((MenuItem)sender).Key;
                    foreach (XmlElement node in Document.SelectNodes(string.Format(StringDecoder.DecodeString(93056), key)))
                    {
                        AddFieldFromNode(key, node, entry);
                        return;
                    }
                    return;
                }
            }
        }
    
        /// <summary>
        /// Unlike OnEntrySelected, applies every matching node, so each can insert text and add a
        /// row.
        /// </summary>
        public void OnNodeActivated(object sender, EventArgs e)
        {
            string key = ((MenuItem)sender).Key;
            foreach (XmlElement node in Document.SelectNodes(string.Format(StringDecoder.DecodeString(93181), key)))
            {
                ApplyNode(node);
            }
        }
    
        /// <summary>
        /// Returning right after Remove keeps the foreach from advancing over the modified
        /// collection, which would throw.
        /// </summary>
        public void OnRemoveClicked(object sender, EventArgs e)
        {
            View view = ViewHolder.GetViewOf(sender);
            foreach (TextComboControl entry in Entries)
            {
                if (entry.Container == view)
                {
                    Entries.Remove(entry);
                    ((FormSection)Host.Parent).Arrange();
                    return;
                }
            }
        }
    
        /// <summary>
        /// Adds a blank row, then calls Arrange on the parent section.
        /// </summary>
        public void OnAddClicked(object sender, EventArgs e)
        {
            AddRow(new PropertyEntry());
            ((FormSection)Host.Parent).Arrange();
        }
    
        /// <summary>
        /// The first read fixes the id for later CollectEntries and ReportInstanceId calls; setting
        /// Guid.Empty makes the next read create a new one.
        /// </summary>
        public Guid InstanceId
        {
            get
            {
                if (_instanceId == Guid.Empty)
                {
                    _instanceId = Guid.NewGuid();
                }
                return _instanceId;
            }
            set
            {
                _instanceId = value;
            }
        }
    
        /// <summary>
        /// Inserts node text at the Key caret, copies the count and prefixed attributes into
        /// controls, then adds a row for the key unless a row already contains it.
        /// </summary>
        internal void ApplyNode(XmlElement node)
        {
            string text = XmlHelper.GetAttributeText(node, StringDecoder.DecodeString(93304), null, ConfiguredApplication.Instance.AppSettingValue);
            string key = XmlHelper.GetAttributeText(node, StringDecoder.DecodeString(93319), null, ConfiguredApplication.Instance.AppSettingValue);
            TextBox input = Key.MainView as TextBox;
            string current = ViewHelpers.GetViewText(input);
            int position = input.SelectionStart;
            // A separator is prepended unless the caret is at position 0, where the text is
            // inserted alone.
            string insert = input.SelectionStart != 0 ? StringDecoder.DecodeString(5396) + text : text;
            ViewHelpers.SetViewText(input, current.Insert(position, insert));
            // A missing count attribute gives -1, which is still written to CountLabel.
            int count = XmlHelper.GetIntAttribute(node, StringDecoder.DecodeString(93336), -1);
            if (CountLabel != null)
            {
                CountLabel.SetValue(count.ToString());
            }
            if (Attributes != null)
            {
                // Only attributes whose names start with the prefix below are copied, each into
                // every field with exactly that name.
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    if (attribute.Name.StartsWith(StringDecoder.DecodeString(93355)))
                    {
                        foreach (TabNode item in Attributes)
                        {
                            UploadFieldBase field = item as UploadFieldBase;
                            if (field != null && field.Name == attribute.Name)
                            {
                                field.SetValue(attribute.Value);
                            }
                        }
                    }
                }
            }
            // With an empty key, IndexOf returns 0 for every row, so any existing row counts as
            // present; a new row is added only when Entries is empty.
            if (!string.IsNullOrEmpty(key) || count > 0)
            {
                bool notPresent = true;
                TextComboControl emptyEntry = null;
                foreach (TextComboControl entry in Entries)
                {
                    if (ViewHelpers.GetViewText((View)entry.TextInput).IndexOf(key) != -1)
                    {
                        notPresent = false;
                        break;
                    }
                    // The last empty row seen is remembered so AddFieldFromNode fills it instead
                    // of adding a new row.
                    if (string.IsNullOrEmpty(entry.TextInput.Text))
                    {
                        emptyEntry = entry;
                    }
                }
                if (notPresent)
                {
                    AddFieldFromNode(key, node, emptyEntry);
                }
            }
        }
    
        /// <summary>
        /// Value is the node's integer attribute as text, "-1" when absent; a target row gets the
        /// key at its caret (separator unless the caret is at 0) and that combo item, otherwise a
        /// new row is added and the parent rearranged.
        /// </summary>
        public void AddFieldFromNode(string key, XmlElement node, TextComboControl target)
        {
            PropertyEntry entry = new PropertyEntry();
            entry.Key = key;
            entry.Value = XmlHelper.GetIntAttribute(node, StringDecoder.DecodeString(93364), -1).ToString();
            if (target != null)
            {
                TextBox input = target.TextInput;
                ViewHelpers.SetViewText(input, ViewHelpers.GetViewText(input).Insert(input.SelectionStart, input.SelectionStart == 0 ? key : StringDecoder.DecodeString(5396) + key));
                target.SelectComboItem(entry.Value);
                return;
            }
            AddRow(entry);
            ((FormSection)Host.Parent).Arrange();
        }
    
        /// <summary>
        /// Saves the config record for each tagged button in Tree; a tag must be a boxed long,
        /// since unboxing any other type to long throws, and it is narrowed to int for the store.
        /// </summary>
        internal void ExportSettings()
        {
            if (_tree != null && _tree.Items2 != null)
            {
                foreach (ActionButton button in _tree.Items2)
                {
                    if (_tree.GetTag(button) != null)
                    {
                        long id = (long)_tree.GetTag(button);
                        ConfiguredApplication.Instance.Store.ConfigStore.SaveRecord((int)id);
                    }
                }
            }
        }
    }

}
