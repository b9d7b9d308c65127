/*
 * Fills a combo box from a store list chosen by two boolean attributes. The list is scoped by a
 * header list id taken from the work order cache or from the template. The combo is exposed
 * through IComboHost. Values pass in and out as strings through the selector, and BuildXml adds an
 * attribute when an existing one starts with a given prefix.
 */
using System;
using System.Xml;
using Storage;
#pragma warning disable
namespace App {
    
    public class ListComboEditor : PickerFieldBase, IComboHost {
        
        public ListComboEditor(ControlNode node, XmlElement element) : 
                base(node, element, ViewHelpers.CreateCheckableLabel(node, false, element), true) {
            FieldPanel.Bind(this, true, null);
            // -1 means no list. With both attributes set the id is -9, with the first only it is
            // -8, and with the second only it is -7. With neither set it stays -1 and loading is
            // skipped.
            int listId = -1;
            if (GetBoolAttribute(StringDecoder.DecodeString(132727), false)) {
                if (GetBoolAttribute(StringDecoder.DecodeString(132762), false)) {
                    listId = -9;
                } else {
                    listId = -8;
                }
            } else if (GetBoolAttribute(StringDecoder.DecodeString(132762), false)) {
                listId = -7;
            }
            if (listId != -1) {
                // Stays -1 when the work order id is not positive or has no cache entry.
                int headerListId = -1;
                if (this.Activity is WorkOrderActivity2) {
                    int workOrderId = ((WorkOrderActivity2)this.Activity).WorkOrderId;
                    if (workOrderId > 0) {
                        CacheItem entry = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetCacheItem(workOrderId);
                        if (entry != null) {
                            headerListId = entry.ListId;
                        }
                    }
                } else {
                    headerListId = Template.ListId;
                }
                nornedex.General.Forms.ConfiguredApplication.Instance.Store.LoadItems(FieldPanel.Selector, listId, null, null, false, -1, true, headerListId, null, Source);
                // Optionally adds the header list's items, plus a create-new entry keyed by the
                // template's list id.
                if (GetBoolAttribute(StringDecoder.DecodeString(94958), false)) {
                    Application.Store.FillComboBox(FieldPanel.Selector, headerListId);
                    FieldPanel.Selector.AddCreateNewOption(Template.ListId, -103);
                }
            }
            // Recorded even when it is -1.
            FieldPanel.Selector.ListIdInUse = listId;
        }
        
        public override void SetValue(string value) {
            FieldPanel.Selector.SetResult(value, ReadAttribute(StringDecoder.DecodeString(92910), StringDecoder.DecodeString(67916)) == StringDecoder.DecodeString(2359));
        }
        
        /// <summary>
        /// Direct cast: throws InvalidCastException if MainView is not a FieldLayout, but yields
        /// null when MainView is null, which the check in OnBindComplete relies on.
        /// </summary>
        private FieldLayout FieldPanel {
            get {
                return ((FieldLayout)((object)this.MainView));
            }
        }
        
        public override string GetValue() {
            return FieldPanel.Selector.GetStringResult();
        }
        
        public override void LayoutItem(int position, int width) {
            // Leaves a margin on each side, so a width of 300 with a margin of 8 gives 284.
            FieldPanel.SetContentWidth(width - 2 * App.Layout.Margin);
            arrangeCaptionedWidget(position, this.PrefixView, this.MainView, width, true);
        }
        
        internal void Rebind() {
            Rebind(((TabNode)(this)));
        }
        
        public override XmlElement BuildXml(System.Xml.XmlDocument document) {
            XmlElement result = base.BuildXml(document);
            if (result.GetAttribute(StringDecoder.DecodeString(3100), "").StartsWith(StringDecoder.DecodeString(69831))) {
                result.SetAttribute(StringDecoder.DecodeString(96518), StringDecoder.DecodeString(2359));
            }
            return result;
        }
        
        public override void OnBindComplete() {
            // Frees the panel's resources before the base completes the bind.
            if (FieldPanel != null) {
                FieldPanel.ReleaseResources();
            }
            base.OnBindComplete();
        }
        
        /// <summary>
        /// Returns the same selector the constructor loads, for IComboHost callers.
        /// </summary>
        public nornedex.General.Forms.ComboBoxEx GetComboBox() {
            return FieldPanel.Selector;
        }
        
        public void Reset() {
            PopulateOptions(this);
        }
    }
}
