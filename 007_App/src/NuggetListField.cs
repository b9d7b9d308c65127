/*
 * Holds one item, either a button or a tab page, whose XML payload is stored against it and
 * serialized when the form XML is built. Populate clears the items and rebuilds that item each
 * time a value is set. UpdateFirstItem and AddStatusNode later replace the stored payload.
 * LoadOptions expands a title and message from the layout, a record processor or store records,
 * and shows them in an alert.
 */
using System.Xml;
using Android.Views;
using Android.Content;
using System;
using nornedex.General.Utilities;
using nornedex.Android.UI;
using Storage;
namespace App
{
    public class NuggetListField : ButtonPanel
    {
        private System.Collections.ObjectModel.Collection<string> serializedNames;
        public NuggetListField (ControlNode parent, System.Xml.XmlElement element) : base (parent, element)
        {
        }
        public override void SetValue(string value)
        {
            // A plain string carries no XML, so the item is rebuilt with no payload; a tab page
            // built this way is disabled.
            this.Populate(null);
        }
        public override void SetValue(System.Xml.XmlElement valueElement)
        {
            this.Populate(valueElement);
        }
        private void Populate(System.Xml.XmlElement valueElement)
        {
            this.RemoveAllItems();
            // A missing attribute gives -1, which selects the button branch below.
            int tabIndex = this.GetIntAttribute(StringDecoder.DecodeString(92727), - 1);
            string itemName = StringDecoder.DecodeString(106132);
            // The item name is also written into this field's own XML element before the item is
            // built.
            this.xmlElement.SetAttribute(StringDecoder.DecodeString(95807), itemName);
            if (tabIndex == - 1)
            {
                nornedex.Android.UI.ButtonEx button = this.CreateButton(this.ReadAttribute(StringDecoder.DecodeString(68316), ""), this.OnItemClicked, this.View, true);
                button.Name = itemName;
                this.Items.Add(button);
            }
            else
            {
                TabPageItem tabItem = new TabPageItem(this.Activity, this.View, null, itemName, tabIndex, this.OnItemClicked);
                // The tab is enabled only when a value element exists and has either child nodes
                // or a non-empty attribute, so a null value element gives a disabled tab.
                tabItem.IsEnabled = ((valueElement != null) && (valueElement.HasChildNodes || (!string.IsNullOrEmpty(valueElement.GetAttribute(StringDecoder.DecodeString(3100))))));
                tabItem.SetName(itemName);
                this.Items.Add(tabItem);
            }
            System.Xml.XmlElement itemElement = null;
            if (valueElement != null)
            {
                // The payload is the child element named after the item; if there is none, or the
                // node is not an element, null is stored.
                itemElement = valueElement.SelectSingleNode(itemName) as XmlElement;
            }
            // Both branches above add exactly one item, so Items[0] is the item just built.
            this.StoreObject(this.Items[0], itemElement);
        }
        public override string GetValue()
        {
            // Always returns null; the field's data is written out only through BuildXml.
            return null;
        }
        public override System.Xml.XmlElement BuildXml(System.Xml.XmlDocument document)
        {
            return this.SerializeItems(document, true, this.serializedNames);
        }
        protected override Rank GetActionKind(int index)
        {
            // Every index maps to the same rank.
            return Rank.Rank20;
        }
        internal void UpdateFirstItem(System.Xml.XmlElement itemElement)
        {
            // Does nothing before any item exists. Otherwise it replaces the payload and enables a
            // tab page, matching the rule in Populate that a tab with content is enabled.
            if ((this.Items != null) && (this.Items.Count > 0))
            {
                this.StoreObject(this.Items[0], itemElement);
                if (this.Items[0] is TabPageItem)
                {
                    ((TabPageItem) this.Items[0]).IsEnabled = true;
                }
            }
        }
        public void LoadOptions()
        {
            string title = this.ReadAttribute(StringDecoder.DecodeString(74832), "");
            string message = this.ReadAttribute(StringDecoder.DecodeString(106147), "");
            // Guid.Empty when there is no binding, which leaves the layout as the processor.
            System.Guid bindingId = (this.Binding != null) ? this.Binding.RecordId : System.Guid.Empty;
            FormXmlProcessor processor = this.Layout;
            if (bindingId != System.Guid.Empty)
            {
                processor = new FormXmlProcessor(bindingId);
            }
            // The layout wins whenever it exists. Without one, processor can be non-null only if a
            // binding gave a record id, and it is used when SourceKind is empty. Otherwise store
            // records supply the template values.
            if (this.Layout != null)
            {
                title = this.Layout.ExpandTemplate(title, null, this.Context, null);
                message = this.Layout.ExpandTemplate(message, null, this.Context, null);
            }
            else if ((processor != null) && string.IsNullOrEmpty(this.Binding.SourceKind))
            {
                title = processor.ExpandTemplate(title, null, this.Context, null);
                message = processor.ExpandTemplate(message, null, this.Context, null);
            }
            else if (this.Binding != null)
            {
                System.Collections.Hashtable values = new System.Collections.Hashtable();
                // ConfigId is turned into an int through its string form to find the page record.
                // If no record is found, the title and message stay unexpanded.
                CacheItem entry = nornedex.General.Forms.ConfiguredApplication.Instance.Store.ConfigStore.GetPageRecord(int.Parse(this.Binding.ConfigId.ToString()));
                if (entry != null)
                {
                    string sourceType = this.Binding.SourceKind;
                    // The source kind selects which key of the page record names the record whose
                    // properties fill the templates, or reads the entry's attributes directly. An
                    // unmatched kind leaves the hashtable empty.
                    if (sourceType == StringDecoder.DecodeString(106168))
                    {
                        values = nornedex.General.Forms.ConfiguredApplication.theApp.Store.FindRecordByGuid(entry.PrimaryKey).Properties;
                    }
                    else if (sourceType == StringDecoder.DecodeString(106203))
                    {
                        values = nornedex.General.Forms.ConfiguredApplication.theApp.Store.FindRecordByGuid(entry.SecondaryKey).Properties;
                    }
                    else if (sourceType == StringDecoder.DecodeString(106238))
                    {
                        values = nornedex.General.Forms.ConfiguredApplication.theApp.Store.FindRecordByGuid(entry.TertiaryKey).Properties;
                    }
                    else if (sourceType == StringDecoder.DecodeString(88913))
                    {
                        values = nornedex.General.Forms.ConfiguredApplication.theApp.Store.ReadAttributes(entry);
                    }
                    title = ComboBoxRow.ExpandTemplate(title, values, null);
                    message = ComboBoxRow.ExpandTemplate(message, values, null);
                }
            }
            // The alert is shown in every case, with whatever expansion was applied.
            Annotation.Dialogs.ShowAlert(this.Activity, message, title);
        }
        public void AddStatusNode(bool completed)
        {
            // Builds a standalone status element holding a lowercase true or false flag and the
            // current local time, then stores it as the first item's payload.
            System.Xml.XmlElement statusElement = new System.Xml.XmlDocument().CreateElement(StringDecoder.DecodeString(106265));
            statusElement.SetAttribute(StringDecoder.DecodeString(106278), completed.ToString().ToLower());
            statusElement.SetAttribute(StringDecoder.DecodeString(73634), nornedex.General.Utilities.Misc.FormatDateTime(System.DateTime.Now));
            this.StoreObject(this.Items[0], statusElement);
        }
        public override void Refresh(bool redraw)
        {
            base.Refresh(redraw);
        }
    }
}
