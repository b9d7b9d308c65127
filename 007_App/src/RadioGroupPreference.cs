/*
 * Keeps one selected index for a group of choice items (radio buttons, radio rows or tab pages)
 * held in the inherited item list. Values from XML or an attribute go through ApplyValue, which
 * marks the matching item and then calls UpdateSavedValue to map the requested index through the
 * config store into SavedValue. Clicks reach OnItemSelected, which records the previous request,
 * recomputes the saved value and, on change, notifies the owner form, reloads the items and calls
 * the optional change listener. BuildXml writes SavedValue back out when one is set.
 */
using System;
using System.Collections;
using System.Xml;
using Android.Views;
using Android.Widget;

namespace App
{
	public class RadioGroupPreference : ChoiceField2, IIndexed, IValidatable
	{
		protected EventHandler ChangeListener;

		public RadioGroupPreference(ControlNode node, XmlElement element)
			: this(node, element, ToggleMode.On)
		{
		}

		/// <summary>
		/// -1 marks "no value" for both SavedValue and RequestedValue.
		/// </summary>
		protected int SavedValue = -1;

		protected int RequestedValue = -1;

		/// <summary>
		/// Starts at -2, which differs from the -1 "none" marker, so the first UpdateSavedValue
		/// after ApplyValue reports a change unless RequestedValue is also -2.
		/// </summary>
		protected int PreviousValue = -2;

		public RadioGroupPreference(ControlNode node, XmlElement element, ToggleMode mode)
			: base(node, element, mode, false)
		{
			// Item clicks are routed here from construction on, so every selection goes through
			// OnItemSelected.
			itemList.Clicked = new EventHandler(OnItemSelected);
		}

		public int Index
		{
			get
			{
				return SavedValue;
			}
		}

		public void SetChangeListener(EventHandler listener)
		{
			ChangeListener = listener;
		}

		public override void SetValue(XmlElement valueElement)
		{
			base.SetValue(valueElement);
			string value = valueElement.GetAttribute(StringDecoder.DecodeString(3100));
			ApplyValue(value);
		}

		private void ApplyValue(string value)
		{
			PreviousValue = -2;
			RequestedValue = -1;
			if (value != "")
			{
				// On a non-numeric value, TryParse sets RequestedValue to 0, so index 0 is matched
				// rather than -1.
				int.TryParse(value, out RequestedValue);
			}
			IEnumerator items = itemList.GetEnumerator();
			try
			{
				while (items.MoveNext())
				{
					object item = items.Current;
					if (item is RadioButton)
					{
						RadioButton radioButton = (RadioButton)item;
						object tag = GetViewTag(radioButton);
						// Radio buttons are only checked here, never unchecked, unlike rows and
						// pages below.
						if (tag != null && tag is int && (int)tag == RequestedValue)
						{
							radioButton.Checked = true;
						}
					}
					else if (item is RadioRow)
					{
						RadioRow row = (RadioRow)item;
						if (row.Index == RequestedValue)
						{
							row.Checked = true;
						}
						else if (row.Checked)
						{
							row.Checked = false;
						}
					}
					else if (item is TabPageItem)
					{
						TabPageItem page = (TabPageItem)item;
						if (page.TabIndex == RequestedValue)
						{
							page.IsEnabled = true;
						}
						else if (page.IsEnabled)
						{
							page.IsEnabled = false;
						}
					}
				}
			}
			finally
			{
				IDisposable disposable = items as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			UpdateSavedValue();
		}

		private bool UpdateSavedValue()
		{
			int oldValue = SavedValue;
			if (RequestedValue != -1)
			{
				// When the request is -1, SavedValue keeps its old value.
				SavedValue = nornedex.General.Forms.ConfiguredApplication.Instance.Store.ConfigStore.Identity(RequestedValue);
			}
			// Returns true if the saved value moved or the request differs from the previous one.
			// For example, with previous 3, request 3 and SavedValue unchanged, it returns false.
			return oldValue != SavedValue || !(PreviousValue == RequestedValue);
		}

		private void OnItemSelected(object sender, EventArgs args)
		{
			View view = sender as View;
			// Captured before RequestedValue is overwritten, so UpdateSavedValue can compare the
			// old request with the new one.
			PreviousValue = RequestedValue;
			RequestedValue = IndexOfView(view);
			int oldValue = SavedValue;
			bool changed = UpdateSavedValue();
			PageLayout layout;
			if (Activity is XmlDocumentActivity)
			{
				((XmlDocumentActivity)(object)Activity).AddEntry(this);
				// For action-button senders, only the tab page whose handle is the sender is
				// reloaded.
				if (sender is ActionButton)
				{
					IEnumerator items = itemList.GetEnumerator();
					try
					{
						while (items.MoveNext())
						{
							TabPageItem page = items.Current as TabPageItem;
							if (page != null)
							{
								if (page.Handle == sender)
								{
									page.Reload();
								}
							}
						}
					}
					finally
					{
						IDisposable disposable = items as IDisposable;
						if (disposable != null)
						{
							disposable.Dispose();
						}
					}
				}
			}
			layout = OwnerForm;
			if (changed)
			{
				layout.NotifyChanged(this, oldValue);
				RefreshItems();
				if (ChangeListener != null)
				{
					ChangeListener(sender, args);
				}
				Activity.UpdateRowsForNode(this, true);
				layout.ApplyBindings(this);
			}
			else if (isValidated)
			{
				layout.ForwardSourceChange(this, RequestedValue);
			}
		}

		private void RefreshItems()
		{
			if (HasItems)
			{
				// When items exist and the configuration asks first, loading is deferred to
				// OnReloadDialogClick after the yes/no answer.
				if (Layout.Configuration.AskBeforeReload())
				{
					nornedex.General.Forms.ConfiguredApplication.ShowMessage(nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427421), Activity.Title, DialogTheme.YesNo, DialogKind.Question, DialogOptions.Button2, new EventHandler<Android.Content.DialogClickEventArgs>(OnReloadDialogClick), new EventHandler<Android.Content.DialogClickEventArgs>(OnReloadDialogClick));
					return;
				}
			}
			ClearItems();
			LoadItems();
			if (isValidated)
			{
				// Forwards only if the request differs from the first item's value or the store
				// flag is set, and then only when a page name exists and the stored item value
				// does not match the decoded string.
				if (RequestedValue != GetItemValue(0) || nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetEntryBool(RequestedValue, StringDecoder.DecodeString(166778), false))
				{
					if (string.IsNullOrEmpty(nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetPageNameById(RequestedValue)))
					{
						return;
					}
					if (nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetItemValue(RequestedValue, StringDecoder.DecodeString(166709)) == StringDecoder.DecodeString(2359))
					{
						return;
					}
					OwnerForm.ForwardSourceChange(this, RequestedValue);
				}
			}
		}

		public void SelectValue(string value)
		{
			object item = FindItem(value);
			object source = item;
			if (item is TabPageItem)
			{
				((TabPageItem)item).OnPageSelected(null, null);
				// For tab pages, the page handle is passed as sender, so OnItemSelected's view
				// lookup and action-button check see that handle.
				source = ((TabPageItem)item).Handle;
			}
			OnItemSelected(source, null);
		}

		private void LoadItems()
		{
			XmlElement selfNode = FindSelfNode();
			LoadItems(selfNode, RequestedValue);
		}

		private void OnReloadDialogClick(object sender, Android.Content.DialogClickEventArgs args)
		{
			// -1 is Android's positive button: "Yes" clears the items before reloading, while the
			// other button reloads without clearing.
			if (args.Which == -1)
			{
				ClearItems();
			}
			LoadItems();
			if (isValidated)
			{
				if (RequestedValue != GetItemValue(0))
				{
					OwnerForm.ForwardSourceChange(this, RequestedValue);
				}
			}
		}

		public override XmlElement FindSelfNode()
		{
			return xmlElement.SelectSingleNode(StringDecoder.DecodeString(166924)) as XmlElement;
		}

		public override XmlElement BuildXml(XmlDocument document)
		{
			XmlElement element = base.BuildXml(document);
			// With no saved value, the attribute is left off entirely.
			string value = SavedValue != -1 ? SavedValue.ToString() : "";
			if (!string.IsNullOrEmpty(value))
			{
				element.SetAttribute(StringDecoder.DecodeString(67932), value);
			}
			return element;
		}

		public bool Validate()
		{
			string value = ReadAttribute(StringDecoder.DecodeString(65227), "");
			if (!string.IsNullOrEmpty(value))
			{
				ApplyValue(value);
			}
			// Always returns false, whether or not a value was applied.
			return false;
		}
	}
}
