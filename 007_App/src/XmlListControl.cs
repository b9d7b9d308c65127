using System;
using System.Collections.ObjectModel;
using System.Xml;
using Android.Views;
using Android.Widget;
using Mono.Data.Sqlite;
using nornedex.General.Forms;
using Storage;

namespace App
{
	/// <summary>
	/// Searchable list whose entries are built from an XML template
	/// filled with the values of the stored records.
	/// </summary>
	public class XmlListControl : SearchableListElement, IDisposable
	{
		EntryList itemSource;

		string defaultTemplate = StringDecoder.DecodeString (106440);

		public XmlListControl (ControlNode parent, XmlElement element, Collection<object> items, EventHandler<AdapterView.ItemClickEventArgs> itemClick, string template, bool showCount, EntryList source, bool searchable) : base (parent, element, itemClick, showCount, searchable)
		{
			itemSource = source;
			LoadItems (items, template);
			if (showCount) {
				// Right after loading, the shown and total counts are the same number, such as "5"
				// and "5" for five items.
				ViewHelpers.SetViewText ((View)CountLabel, listView.Items.Count.ToString () + StringDecoder.DecodeString (3961) + listView.Items.Count.ToString ());
			}
		}

		public XmlListControl (ControlNode parent, XmlElement element, EntryList entries, EventHandler<AdapterView.ItemClickEventArgs> itemClick, string template, bool showCount) : base (parent, element, itemClick, showCount, false)
		{
			// Entries are copied into an object collection so both constructors share LoadItems.
			Collection<object> items = new Collection<object> ();
			foreach (ConfigEntry entry in entries) {
				items.Add (entry);
			}
			LoadItems (items, template);
		}

		public EntryList ItemSource {
			get {
				return itemSource;
			}
		}

		/// <summary>
		/// Fills the list with one entry per item.
		/// </summary>
		/// <param name="items">The items.</param>
		/// <param name="template">The XML template of an entry.</param>
		public void LoadItems (Collection<object> items, string template)
		{
			listView.Items.Clear ();
			foreach (object entry in items) {
				IRecord named = (IRecord)entry;
				ItemGroup group = new ItemGroup ();
				group.Tag = named.GetValue ();
				XmlDocument doc = new XmlDocument ();
				// Clearing the resolver keeps template loading from fetching external DTDs or
				// entities.
				doc.XmlResolver = null;
				try {
					// An unparsable template falls back to the default template for this entry
					// only; an invalid default template throws.
					doc.LoadXml (template);
				} catch (Exception) {
					doc.LoadXml (defaultTemplate);
				}
				// Config entries are looked up by Tag and all other entries by Key; any other
				// IRecord type throws on the cast.
				ItemRecord2 record = named is ConfigEntry ? ConfiguredApplication.Instance.Store.FindRecordById (((ConfigEntry)named).Id) : ConfiguredApplication.Instance.Store.FindRecordByGuid (((ChildEntry)named).Id);
				foreach (XmlAttribute attribute in doc.SelectNodes (StringDecoder.DecodeString (106431))) {
					// Only attribute values containing the placeholder marker are expanded, so
					// static attributes are left as written.
					if (attribute.Value.IndexOf (StringDecoder.DecodeString (96932)) != -1) {
						attribute.Value = ComboBoxRow.ExpandTemplate (attribute.Value, record.Properties, record.Document);
					}
				}
				group.AddXml (doc);
				listView.Items.Add (group);
			}
			// The adapter is refreshed and reloaded once after all groups are added, not per
			// entry.
			RefreshAdapter ();
			ReloadAdapter ();
		}

		public void SetSelection (int index)
		{
			listView.SelectedPosition = index;
		}

		public Collection<ItemGroup> Items {
			get {
				return listView.Items;
			}
		}

		public void Dispose ()
		{
		}

		internal void ConfigureCommand (SqliteCommand command)
		{
		}
	}
}
