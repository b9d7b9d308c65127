/*
 * Panel controls built from XML elements. PromptControl binds a file location made from resource
 * strings and the receiving folder name. ButtonGroupControl rebuilds its single item whenever a
 * value is set: a button or a tab page, chosen by an integer attribute, with the matching child of
 * the value element stored against it. SingleButtonControl adds one button only when an attribute
 * is positive. Both button panels return null from GetValue and serialise through SerializeItems.
 */
using System;
using System.Collections.ObjectModel;
using Android.Views;
using Android.Content;
using System.Xml;

using nornedex.General.Utilities;

using nornedex.General.Forms;

using nornedex.Android.UI;

namespace App
{
    public class PromptControl : SelectableItemPanel
{
        public PromptControl(ControlNode parent, XmlElement element, EventHandler acceptHandler, EventHandler cancelHandler) : base(parent, element) {
	 string caption = ItemNames.GetReceivingFolder();
	 FileLocation location = new FileLocation(ConfiguredApplication.Instance.GetResourceString(2131427505), caption, ConfiguredApplication.Instance.GetResourceString(2131427525));
	 BindSourceReverse(StringDecoder.DecodeString(95838), location);
	 ConfigureLayout();
 }
        /// <summary>
        /// The chained constructor's body, including its ConfigureLayout call, runs before this
        /// body.
        /// </summary>
        public PromptControl(ControlNode parent, XmlElement element) : this(parent, element, null, null) {
	 ConfigureLayout();
 }
}

    public class ButtonGroupControl : ButtonPanel
{
        private Collection<string> itemNames;
        public ButtonGroupControl(ControlNode parent, XmlElement element) : base(parent, element) {
 }

        /// <summary>
        /// String values carry no data here; the items are rebuilt as if no XML value were given.
        /// </summary>
        public override void SetValue(string value) {
	 ReAssignValue(null);
 }

        public override void SetValue(XmlElement valueElement) {
	 ReAssignValue(valueElement);
 }

        /// <summary>
        /// All items are removed and exactly one is added, so Items[0] below always exists.
        /// </summary>
        private void ReAssignValue(XmlElement valueElement) {
	 RemoveAllItems();
	 int index = GetIntAttribute(StringDecoder.DecodeString(92727), -1);
	 string name = StringDecoder.DecodeString(95788);
	 xmlElement.SetAttribute(StringDecoder.DecodeString(95807), name);
	 // -1 is the default for a missing attribute and picks a plain button. Any other value,
	 // negatives included, creates a tab page with that index.
	 if (index == -1) {
		 ButtonEx button = CreateButton(ReadAttribute(StringDecoder.DecodeString(68316), ""), new EventHandler(OnItemClicked), View, true);
		 button.Name = name;
		 Items.Add(button);
	 } else {
		 TabPageItem tabItem = new TabPageItem(Activity, View, null, name, index, new EventHandler(OnItemClicked));
		 // The tab starts enabled only when a value element exists and has child nodes or a
		 // non-empty attribute.
		 tabItem.IsEnabled = valueElement != null && (valueElement.HasChildNodes || !string.IsNullOrEmpty(valueElement.GetAttribute(StringDecoder.DecodeString(3100))));
		 tabItem.SetName(name);
		 Items.Add(tabItem);
	 }

	 // With no value element, null is stored against the item.
	 XmlElement selected = null;
	 if (valueElement != null) {
		 selected = valueElement.SelectSingleNode(name) as XmlElement;
	 }
	 StoreObject(Items[0], selected);
 }

        public override string GetValue() {
	 return null;
 }

        /// <summary>
        /// Passes true where SingleButtonControl passes false.
        /// </summary>
        public override XmlElement BuildXml(XmlDocument document) {
	 return SerializeItems(document, true, itemNames);
 }

        protected override Rank GetActionKind(int index) {
	 return Rank.Rank19;
 }

        /// <summary>
        /// Does nothing on null or empty Items. A tab item is enabled here whatever element is
        /// passed.
        /// </summary>
        internal void RefreshSelection(XmlElement selected) {
	 if (Items != null) {
		 if (Items.Count > 0) {
			 StoreObject(Items[0], selected);
			 if (Items[0] is TabPageItem) {
				 ((TabPageItem)(Items[0])).IsEnabled = true;
			 }
		 }
	 }
 }
}

    public class SingleButtonControl : ButtonPanel
{
        private Collection<string> itemNames;
        public SingleButtonControl(ControlNode parent, XmlElement element) : base(parent, element) {
 }

        public override void SetValue(string value) {
	 ReAssignValue(null);
 }

        public override void SetValue(XmlElement valueElement) {
	 ReAssignValue(valueElement);
 }

        private void ReAssignValue(XmlElement valueElement) {
	 RemoveAllItems();
	 // A missing attribute defaults to -1, so the button appears only for values above 0.
	 // Otherwise Items stays empty.
	 if (GetIntAttribute(StringDecoder.DecodeString(95869), -1) > 0) {
		 ButtonEx button = CreateButton(StringDecoder.DecodeString(95904), new EventHandler(OnItemClicked), View, true);
		 string name = StringDecoder.DecodeString(95915);
		 button.Name = name;
		 Items.Add(button);
	 }
 }

        public override string GetValue() {
	 return null;
 }

        public override XmlElement BuildXml(XmlDocument document) {
	 return SerializeItems(document, false, itemNames);
 }

        protected override Rank GetActionKind(int index) {
	 return Rank.Rank18;
 }
}
}
