/*
 * Builds value editors from the configuration entries for one id and raises one Changed event
 * whenever any editor's value changes. It also writes checked editors to XML and restores them
 * from it. The constructor subscribes each editor to OnItemValueChanged, which forwards to
 * Changed. ApplyView and ClearAll attach and detach one shared container view. SaveToXml and
 * LoadFromXml pair elements with editors by an item id attribute.
 */
namespace App {
	using System;
	using Storage;

	public abstract class ViewItemCollection : System.Collections.ObjectModel.Collection<ValueEditor2> {
		private System.EventHandler changedHandler;
		public ViewItemCollection(int configId, bool autoSelectSingle, ChoiceNugget nugget) {
			foreach (ConfigEntry entry in nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetEntries(configId)) {
				ValueEditor2 item = new ValueEditor2(entry, nugget);
				Add(item);
				item.ValueChanged += OnItemValueChanged;
			}
			// With autoSelectSingle set and exactly one entry, that entry is toggled once and then
			// disabled. With zero or several entries, nothing is preselected.
			if (autoSelectSingle) {
				if (Items.Count == 1) {
					Items[0].Toggle();
					Items[0].IsEnabled = false;
				}
			}
		}
		public event System.EventHandler Changed {
			// Combines the handler into a snapshot and stores it only if the field still holds
			// that snapshot. Otherwise it retries with the newer value, so a concurrent add or
			// remove is not lost.
			add {
				System.EventHandler original;
				System.EventHandler current = changedHandler;
				do {
					original = current;
					System.EventHandler combined = (System.EventHandler) System.Delegate.Combine(original, value);
					current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref changedHandler, combined, original);
				} while (current != original);
			}
			remove {
				System.EventHandler original;
				System.EventHandler current = changedHandler;
				do {
					original = current;
					System.EventHandler combined = (System.EventHandler) System.Delegate.Remove(original, value);
					current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref changedHandler, combined, original);
				} while (current != original);
			}
		}
		private void OnItemValueChanged(object sender, EventArgs e) {
			if (changedHandler != null) {
				// Handlers receive null as their EventArgs.
				changedHandler(this, null);
			}
		}
		/// <summary>
		/// Every item gets the same view, and position is returned unchanged.
		/// </summary>
		public virtual int ApplyView(Android.Views.View view, int position, int count) {
			foreach (ValueEditor2 item in Items) {
				item.ContainerView = view;
			}
			return position;
		}
		public virtual void ClearAll() {
			// Views are detached before the items are removed.
			foreach (ValueEditor2 item in Items) {
				item.ContainerView = null;
			}
			Clear();
		}
		public virtual int CheckedCount {
			get {
				int count = 0;
				foreach (ValueEditor2 item in Items) {
					if (item.IsChecked) {
						count++;
					}
				}
				return count;
			}
		}
		public virtual void SaveToXml(System.Xml.XmlDocument document, System.Xml.XmlElement parent, string elementName) {
			// Only checked items are written, one element each. Text is written only when
			// modified, and the secondary fields only when present.
			foreach (ValueEditor2 item in this) {
				if (item.IsChecked) {
					System.Xml.XmlElement element = document.CreateElement(elementName);
					element.SetAttribute(StringDecoder.DecodeString(74677), item.ItemId.ToString());
					if (item.IsModified) {
						element.SetAttribute(StringDecoder.DecodeString(68316), item.Text);
					}
					if (item.HasSecondaryText) {
						element.SetAttribute(StringDecoder.DecodeString(131086), item.SecondaryText);
						element.SetAttribute(StringDecoder.DecodeString(93364), item.SelectedItemId.ToString());
						if (item.ChildViews != null) {
							foreach (System.Collections.Generic.KeyValuePair<string, Android.Views.View> child in item.ChildViews) {
								// Each child key becomes an attribute name, so it must be a valid
								// XML name.
								element.SetAttribute(child.Key, item.GetViewValue(child.Value));
							}
						}
					}
					// Adds a fresh Guid, so two saves of the same state never produce identical
					// XML.
					element.SetAttribute(StringDecoder.DecodeString(131099), System.Guid.NewGuid().ToString());
					parent.AppendChild(element);
				}
			}
		}
		public virtual void LoadFromXml(System.Xml.XmlNodeList nodes) {
			foreach (ValueEditor2 item in this) {
				// The break means that only the first element matching an item's id is applied.
				// Empty or missing attributes leave the item's values as they were.
				foreach (System.Xml.XmlElement element in nodes) {
					if (element.GetAttribute(StringDecoder.DecodeString(74677)) == item.ItemId.ToString()) {
						item.SelectAndRefresh();
						string text = element.GetAttribute(StringDecoder.DecodeString(68316));
						if (!string.IsNullOrEmpty(text)) {
							item.Text = text;
						}
						string secondaryText = element.GetAttribute(StringDecoder.DecodeString(131086));
						if (!string.IsNullOrEmpty(secondaryText)) {
							item.SecondaryText = secondaryText;
							string selectedId = element.GetAttribute(StringDecoder.DecodeString(93364));
							if (!string.IsNullOrEmpty(selectedId)) {
								// One decoded value is skipped. Any other non-numeric text makes
								// int.Parse throw FormatException.
								if (selectedId != StringDecoder.DecodeString(2701)) {
									item.SelectedItemId = int.Parse(selectedId);
								}
							}
						}
						// Each selected node is cast to XmlAttribute, so a non-attribute node
						// would throw InvalidCastException.
						System.Collections.IEnumerator attributes = element.SelectNodes(StringDecoder.DecodeString(131114)).GetEnumerator();
						try {
							while (attributes.MoveNext()) {
								System.Xml.XmlAttribute attribute = (System.Xml.XmlAttribute) attributes.Current;
								item.ApplyAttribute(attribute);
							}
						} finally {
							System.IDisposable disposable = attributes as System.IDisposable;
							if (disposable != null) {
								disposable.Dispose();
							}
						}
						break;
					}
				}
			}
		}
	}
}
