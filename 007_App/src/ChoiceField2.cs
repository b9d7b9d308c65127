/*
 * Shows a single-choice field whose options are plain RadioButtons, RadioRow wrappers or
 * TabPageItem entries, and turns the selection into a string value and back. The constructor
 * builds a ChoiceItemList, may fill it from the activity, and wires click handlers. Each click
 * notifies the owner form, refreshes rows and may run form-wide validation. SetValue and selection
 * changes also update a linked option group named by an attribute. LoadItems reads XML item
 * elements into PackageManifest objects, which are either added as options or copied into the
 * sibling fields that follow this one, and LayoutItem stacks rows vertically or spreads options
 * across one weighted row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Xsl;
using Android.Text;
using nornedex.General;
using nornedex.General.Forms;
using App.Configuration;
using Storage;

namespace App
{
	/// <summary>
	/// The kind of each option is found by runtime type checks, so most methods branch over
	/// RadioButton, RadioRow and TabPageItem.
	/// </summary>
	public class ChoiceField2 : PickerFieldBase
	{
		/// <summary>
		/// Options in display order. OnItemClicked reads itemList[0], so it needs at least one
		/// option to exist.
		/// </summary>
		protected ChoiceItemList itemList;
		/// <summary>
		/// When set, the clear button is bound at construction, and a click can end in
		/// OwnerForm.ValidateAll.
		/// </summary>
		protected bool isValidated;
		/// <summary>
		/// When set, LoadItems copies loaded items into following sibling fields instead of adding
		/// them as options.
		/// </summary>
		protected bool isDynamic;

		/// <summary>
		/// Same as the main constructor, with the click handler always attached.
		/// </summary>
		public ChoiceField2 (ControlNode parent, XmlElement element, ToggleMode orientation)
			: this(parent, element, orientation, true)
		{
		}

		/// <summary>
		/// The same decoded boolean attribute picks the base layout and, below, whether the list
		/// builds TabPageItem entries.
		/// </summary>
		public ChoiceField2 (ControlNode parent, XmlElement element, ToggleMode orientation, bool attachClickHandler)
			: base(parent, element, ViewHelpers.CreateOrientedLayout(parent, orientation, XmlHelper.GetBoolAttribute(element, StringDecoder.DecodeString(125185), false)), false)
		{
			// The list must exist before the source lookup below, because AppendPageItems fills
			// it.
			itemList = new ChoiceItemList(this, orientation, GetBoolAttribute(StringDecoder.DecodeString(125185), false));

			// A value of -1 means the attribute is absent, and no options are appended here.
			int sourceId = GetIntAttribute(StringDecoder.DecodeString(96558), -1);
			if (sourceId != -1)
			{
				// The main view layout is cleared first, so appended items start from an empty
				// view.
				RefreshLayout();
				Activity.AppendPageItems(itemList, sourceId);
			}

			if (attachClickHandler)
			{
				// The Clicked setter subscribes the handler to every item already in the list,
				// including those appended above. AddOption does not subscribe items added later.
				itemList.Clicked = new EventHandler(OnItemClicked);
			}

			// The flag is read after the handler is wired, but it is only consulted when a click
			// arrives.
			isValidated = GetBoolAttribute(StringDecoder.DecodeString(166862), false);
			if (isValidated)
			{
				BindClearButton();
			}

			// Consulted only by LoadItems.
			isDynamic = GetBoolAttribute(StringDecoder.DecodeString(166885), false);

			// A non-empty linked-group attribute chains OnSelectionChanged onto the click
			// delegate, so clicks also refresh that group.
			if (GetAttributeText(StringDecoder.DecodeString(166657), "") != "")
			{
				itemList.Clicked += new EventHandler(OnSelectionChanged);
			}
		}

		/// <summary>
		/// Creates the tags table on first use and stores the tag for the view through
		/// ReplaceEntry. AddOption uses it to keep each plain button's entry id.
		/// </summary>
		private void SetViewTag (Android.Views.View view, object tag)
		{
			if (tags == null)
			{
				tags = new Hashtable();
			}
			ConfiguredApplication.Instance.ReplaceEntry(tags, view, tag);
		}

		/// <summary>
		/// Returns null if no table exists yet or the button has no stored tag.
		/// </summary>
		protected object GetViewTag (Android.Widget.RadioButton button)
		{
			if (tags != null)
			{
				return tags[button];
			}
			return null;
		}

		/// <summary>
		/// Only the part of the attribute before the first ':' names the field. For example,
		/// "Group1:x" looks up "Group1". If that field is not an OptionGroupControl, nothing
		/// changes.
		/// </summary>
		private void UpdateLinkedGroup ()
		{
			string[] parts = GetAttributeText(StringDecoder.DecodeString(166657), "").Split(':');
			object node = Activity.FindField(parts[0]);
			OptionGroupControl group = node as OptionGroupControl;

			if (group == null)
			{
				return;
			}

			// If the selected text matches the configured text, the group becomes read-only and
			// locked rows hide their children. Otherwise every row is shown and editable.
			if (GetSelectedText2() == GetAttributeText(StringDecoder.DecodeString(166678), StringDecoder.DecodeString(67921)))
			{
				group.IsReadOnly = true;
				foreach (FieldRowPanel row in group.Rows)
				{
					ViewHelpers.SetChildrenVisible(row, !row.IsLocked);
				}
			}
			else
			{
				group.IsReadOnly = false;
				foreach (FieldRowPanel row in group.Rows)
				{
					ViewHelpers.SetChildrenVisible(row, true);
				}
			}
		}

		/// <summary>
		/// Returns the text of the first checked button or enabled page, or "" when nothing is
		/// selected. For pages, IsEnabled acts as the selected flag.
		/// </summary>
		public string GetSelectedText2 ()
		{
			for (int index = 0; index < itemList.Count; index++)
			{
				object item = itemList[index];
				if (item is Android.Widget.RadioButton)
				{
					Android.Widget.RadioButton button = (Android.Widget.RadioButton)item;
					if (button.Checked)
					{
						return button.Text;
					}
				}
				else if (item is RadioRow)
				{
					RadioRow row = (RadioRow)item;
					if (row.Button.Checked)
					{
						return row.Button.Text;
					}
				}
				else if (item is TabPageItem)
				{
					TabPageItem page = (TabPageItem)item;
					if (page.IsEnabled)
					{
						return page.Text;
					}
				}
			}
			return "";
		}

		/// <summary>
		/// Maps a list position to the option's value: a RadioRow's Index, a TabPageItem's
		/// TabIndex, or a RadioButton's int tag. The unboxing cast needs a tag stored by
		/// SetViewTag.
		/// </summary>
		protected int GetItemValue (int index)
		{
			if (itemList[index] is RadioRow)
			{
				return ((RadioRow)itemList[index]).Index;
			}
			if (itemList[index] is TabPageItem)
			{
				return ((TabPageItem)itemList[index]).TabIndex;
			}
			Android.Widget.RadioButton button = (Android.Widget.RadioButton)itemList[index];
			return (int)GetViewTag(button);
		}

		/// <summary>
		/// Searches by view identity and returns the matching option's value, not its position. It
		/// returns -1 when nothing matches, which is also the value of buttons added through
		/// AddOption(string).
		/// </summary>
		protected int IndexOfView (Android.Views.View view)
		{
			for (int index = 0; index < itemList.Count; index++)
			{
				bool found = false;
				if (itemList[index] is RadioRow)
				{
					if (((RadioRow)itemList[index]).Button == view)
					{
						found = true;
					}
				}
				else if (itemList[index] is TabPageItem)
				{
					if (((TabPageItem)itemList[index]).Handle == view)
					{
						found = true;
					}
				}
				else if ((Android.Widget.RadioButton)itemList[index] == view)
				{
					found = true;
				}

				if (found)
				{
					return GetItemValue(index);
				}
			}
			return -1;
		}

		/// <summary>
		/// Decides whether the clicked option is the first one, or one whose lowercased text equals
		/// a decoded string. That decision then controls whether validation runs after the change
		/// has been reported.
		/// </summary>
		private void OnItemClicked (object sender, EventArgs e)
		{
			bool skipCheck = false;
			bool isFirstItem = false;

			// The kind of option is judged from the first element only, so the list is expected to
			// hold a single kind.
			if (itemList[0] is RadioRow)
			{
				// The Clicked setter subscribes row.Button, so clicks arrive with the RadioButton
				// as sender. The else branch handles a RadioRow passed in directly.
				if (sender is Android.Widget.RadioButton)
				{
					Android.Widget.RadioButton button = sender as Android.Widget.RadioButton;
					if (button == itemList[0])
					{
						isFirstItem = true;
					}
					else if (ViewHelpers.GetViewText(button).ToLower() == StringDecoder.DecodeString(4820))
					{
						skipCheck = true;
					}
				}
				else
				{
					RadioRow row = sender as RadioRow;
					if (row == itemList[0])
					{
						isFirstItem = true;
					}
					else if (ViewHelpers.GetViewText(row.Label).ToLower() == StringDecoder.DecodeString(4820))
					{
						skipCheck = true;
					}
				}
			}
			else if (itemList[0] is TabPageItem)
			{
				// Page clicks arrive from the page's Handle. The loop finds the page that owns it
				// so that page's text can be checked.
				ActionButton clickedButton = sender as ActionButton;
				if (clickedButton == ((TabPageItem)itemList[0]).Handle)
				{
					isFirstItem = true;
				}
				else
				{
					for (int index = 0; index < itemList.Count; index++)
					{
						TabPageItem page = (TabPageItem)itemList[index];
						if (clickedButton == page.Handle)
						{
							if (page.Text.ToLower() == StringDecoder.DecodeString(4820))
							{
								skipCheck = true;
							}
						}
					}
				}
			}
			else if (itemList[0] is Android.Widget.RadioButton)
			{
				Android.Widget.RadioButton button = sender as Android.Widget.RadioButton;
				if (button == itemList[0])
				{
					isFirstItem = true;
				}
				else if (ViewHelpers.GetViewText(button).ToLower() == StringDecoder.DecodeString(4820))
				{
					skipCheck = true;
				}
			}

			// These run before any validation check, so every click reports the change even when
			// validation is skipped.
			OwnerForm.NotifyChanged(this, 0);
			Activity.UpdateRowsForNode(this, true);

			if (isValidated)
			{
				// The click on the option with the matching text never triggers validation.
				if (skipCheck)
				{
					return;
				}

				// The option's value, such as an entry id or tab index, serves as the key for the
				// store lookups below.
				int value = IndexOfView(sender as Android.Views.View);
				if (ConfiguredApplication.Instance.Store.GetItemValue(value, StringDecoder.DecodeString(166709)) == StringDecoder.DecodeString(2359))
				{
					return;
				}

				// The first option validates only when the store flag for its value is true. The
				// flag defaults to false.
				if (isFirstItem)
				{
					if (!ConfiguredApplication.Instance.Store.GetEntryBool(value, StringDecoder.DecodeString(166778), false))
					{
						return;
					}
				}

				OwnerForm.ValidateAll();
			}
		}

		/// <summary>
		/// Appends each entry as an option in enumeration order. When skipEntry is true, the entry
		/// whose Id equals skippedId is left out.
		/// </summary>
		public void AddItems (EntryList entries, bool skipEntry, int skippedId)
		{
			foreach (ConfigEntry entry in entries)
			{
				if (skipEntry && entry.Id == skippedId)
				{
					continue;
				}
				itemList.AddOption(entry);
			}
		}

		public void AddItems (EntryList entries, int skippedId)
		{
			AddItems(entries, true, skippedId);
		}

		/// <summary>
		/// The -1 is ignored because skipEntry is false.
		/// </summary>
		public void AddItems (EntryList entries)
		{
			AddItems(entries, false, -1);
		}

		public void RefreshLayout ()
		{
			ViewHelpers.ClearViewLayout(MainView);
		}

		/// <summary>
		/// Returns the first selected option as a string. A button's int tag is used unless it is
		/// missing or -1, in which case the button's text is used. For example, a tag of 7 gives
		/// "7", while a button added by text gives its label. Returns null when nothing is
		/// selected.
		/// </summary>
		public override string GetValue ()
		{
			for (int index = 0; index < itemList.Count; index++)
			{
				object item = itemList[index];
				if (item is Android.Widget.RadioButton)
				{
					Android.Widget.RadioButton button = (Android.Widget.RadioButton)item;
					if (button.Checked)
					{
						object tag = GetViewTag(button);
						if (tag != null && tag is int)
						{
							int tagValue = (int)tag;
							if (tagValue != -1)
							{
								return tagValue.ToString();
							}
						}
						return ViewHelpers.GetViewText(button);
					}
				}
				else if (item is RadioRow)
				{
					RadioRow row = (RadioRow)item;
					if (row.Button.Checked)
					{
						return row.Index.ToString();
					}
				}
				else if (item is TabPageItem)
				{
					TabPageItem page = (TabPageItem)item;
					if (page.IsEnabled)
					{
						return page.TabIndex.ToString();
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Selects options whose value or text equals the given string. A null or empty value
		/// changes no option, but the linked group is still refreshed.
		/// </summary>
		public override void SetValue (string value)
		{
			foreach (object item in itemList)
			{
				if (!string.IsNullOrEmpty(value))
				{
					if (item is Android.Widget.RadioButton)
					{
						Android.Widget.RadioButton button = (Android.Widget.RadioButton)item;
						if (IndexOfView(button).ToString() == value || ViewHelpers.GetViewText(button) == value)
						{
							button.Checked = true;
							// The loop stops at the first matching button, so later items are not
							// visited.
							break;
						}
					}
					else if (item is RadioRow)
					{
						RadioRow row = (RadioRow)item;
						if (row.Index.ToString() == value || ViewHelpers.GetViewText(row.Button) == value)
						{
							// Rows are checked or unchecked individually, so every row is visited
							// and non-matching ones are cleared.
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
						bool selected = false;
						if (page.TabIndex.ToString() == value || page.Text == value)
						{
							page.IsEnabled = true;
							selected = true;
						}
						else if (page.TabIndex > 0)
						{
							int entryId = -1;
							if (int.TryParse(value, out entryId) && entryId > 0)
							{
								if (page.Text == ConfiguredApplication.Instance.Store.GetPageNameById(entryId))
								{
									page.IsEnabled = true;
									selected = true;
								}
							}
						}

						// Pages that did not match are disabled, which leaves at most the matched
						// pages enabled.
						if (!selected)
						{
							if (page.IsEnabled)
							{
								page.IsEnabled = false;
							}
						}
					}
				}
			}

			UpdateLinkedGroup();
		}

		/// <summary>
		/// Uses the same matching as SetValue, minus the page-name lookup. Returns the item itself,
		/// or a boxed -1 when the value is empty or nothing matches.
		/// </summary>
		public object FindItem (string value)
		{
			foreach (object item in itemList)
			{
				if (!string.IsNullOrEmpty(value))
				{
					if (item is Android.Widget.RadioButton)
					{
						Android.Widget.RadioButton button = (Android.Widget.RadioButton)item;
						if (IndexOfView(button).ToString() == value || ViewHelpers.GetViewText(button) == value)
						{
							return button;
						}
					}
					else if (item is RadioRow)
					{
						RadioRow row = (RadioRow)item;
						if (row.Index.ToString() == value || ViewHelpers.GetViewText(row.Button) == value)
						{
							return row;
						}
					}
					else if (item is TabPageItem)
					{
						TabPageItem page = (TabPageItem)item;
						if (page.TabIndex.ToString() == value || page.Text == value)
						{
							return page;
						}
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Acts like a user click: a page is selected first, and its Handle becomes the sender,
		/// since OnItemClicked compares page clicks against Handle.
		/// </summary>
		public void SelectItem (string value)
		{
			object item = FindItem(value);
			object sender = item;
			if (item is TabPageItem)
			{
				((TabPageItem)item).OnPageSelected(null, null);
				sender = ((TabPageItem)item).Handle;
			}
			OnItemClicked(sender, null);
		}

		public override void SetValue (XmlElement element)
		{
			base.SetValue(element);
		}

		/// <summary>
		/// Reads each XML node chosen by BuildItemXPath(sourceId, true). A node is skipped unless
		/// its title or key resolves to a non-empty string through AppSettingValue.
		/// </summary>
		protected void LoadItems (XmlElement element, int sourceId)
		{
			if (element != null)
			{
				bool filled = false;

				foreach (XmlElement item in element.SelectNodes(TabbedActivity2.BuildItemXPath(sourceId, true)))
				{
					string title = XmlHelper.GetAttributeText(item, StringDecoder.DecodeString(93304), null, ConfiguredApplication.Instance.AppSettingValue);
					string key = XmlHelper.GetAttributeText(item, StringDecoder.DecodeString(93319), null, ConfiguredApplication.Instance.AppSettingValue);

					if (!string.IsNullOrEmpty(title) || !string.IsNullOrEmpty(key))
					{
						PackageManifest manifest = new PackageManifest();
						manifest.Title = title;
						manifest.Owner = XmlHelper.GetAttributeText(item, StringDecoder.DecodeString(93336), null, ConfiguredApplication.Instance.AppSettingValue);

						// Attributes with the decoded prefix feed Keywords (their names) and
						// Dependencies (their values). Both lists are created together, so they
						// stay index-aligned. They remain null when no attribute has the prefix.
						foreach (XmlAttribute attribute in item.Attributes)
						{
							if (attribute.Name.StartsWith(StringDecoder.DecodeString(93355)))
							{
								if (manifest.Keywords == null)
								{
									manifest.Keywords = new Collection<string>();
									manifest.Dependencies = new Collection<string>();
								}
								manifest.Keywords.Add(attribute.Name);
								manifest.Dependencies.Add(attribute.Value);
							}
						}

						manifest.Id = Guid.NewGuid();

						string value = XmlHelper.ReadAttribute(item, StringDecoder.DecodeString(93364));
						// The owner attribute is read twice: as text for manifest.Owner, and as an
						// int that, when positive, alone justifies a property entry.
						int ownerId = XmlHelper.GetIntAttribute(item, StringDecoder.DecodeString(93336), -1);

						if (!string.IsNullOrEmpty(key) || !string.IsNullOrEmpty(value) || ownerId > 0)
						{
							PropertyEntry entry = new PropertyEntry();
							entry.Key = key;
							entry.Value = value;
							manifest.Properties.Add(entry);
						}

						// Non-dynamic fields add each manifest as an option. Dynamic fields only
						// record whether any manifest filled a sibling field.
						if (!isDynamic)
						{
							AddItem(manifest);
						}
						else if (FillDependentFields(manifest, false))
						{
							filled = true;
						}
					}
				}

				// When dynamic loading filled nothing and the store has no page name for sourceId,
				// the dependent fields are cleared.
				if (isDynamic && !filled && string.IsNullOrEmpty(ConfiguredApplication.theApp.Store.GetPageNameById(sourceId)))
				{
					FillDependentFields(null, true);
				}
			}
		}

		/// <summary>
		/// Scans the siblings after this field in Item.Children. The first IdentityTextBox gets the
		/// title, the second gets the first property's key, and the first ComboPreference bound to
		/// the current source gets that property's value. A null manifest with clearIfMissing set
		/// clears them instead. Returns true if anything was written from a manifest.
		/// </summary>
		private bool FillDependentFields (PackageManifest manifest, bool clearIfMissing)
		{
			int start = Item.Children.IndexOf(this);
			IdentityTextBox firstBox = null;
			IdentityTextBox secondBox = null;
			ComboPreference combo = null;
			bool filled = false;

			for (int index = start + 1; index < Item.Children.Count; index++)
			{
				// Children that are not TabNode become null and match no branch. Text boxes after
				// the second are ignored.
				object node = Item.Children[index] as TabNode;

				if (node is IdentityTextBox)
				{
					if (firstBox == null)
					{
						firstBox = (IdentityTextBox)node;
						if (manifest == null && clearIfMissing)
						{
							firstBox.SetValue("");
						}
						else if (manifest != null)
						{
							firstBox.SetValue(manifest.Title);
							// Counts as filled even when the title is null.
							filled = true;
						}
					}
					else if (secondBox == null)
					{
						secondBox = (IdentityTextBox)node;
						if (manifest == null && clearIfMissing)
						{
							secondBox.SetValue("");
						}
						else if (manifest != null && manifest.Properties != null)
						{
							if (manifest.Properties.Count > 0)
							{
								secondBox.SetValue(manifest.Properties[0].Key);
								filled = true;
							}
						}
					}
				}
				else if (node is ComboPreference && combo == null)
				{
					int comboSource = ((ComboPreference)node).GetIntAttribute(StringDecoder.DecodeString(96558), -1);
					// A configured source of -1 falls back to a count looked up by a decoded name
					// in the config store.
					int currentSource = ((XmlDocumentActivity)Activity).HandlerContext.Configuration.ReadInt(StringDecoder.DecodeString(130937));
					if (currentSource == -1)
					{
						currentSource = Application.Store.ConfigStore.GetCountByName(StringDecoder.DecodeString(166841));
					}

					if (comboSource == currentSource)
					{
						combo = (ComboPreference)node;
						if (manifest == null && clearIfMissing)
						{
							combo.SetValue(StringDecoder.DecodeString(2701));
						}
						else if (manifest != null && manifest.Properties != null && manifest.Properties.Count > 0)
						{
							combo.SetValue(manifest.Properties[0].Value);
							filled = true;
						}
					}
				}
			}

			return filled;
		}

		/// <summary>
		/// In On orientation, RadioRows stack vertically. For example, with Indent 10, Margin 5 and
		/// width 300, innerWidth is 290, labels sit at x=50, and each row adds max(label, button)
		/// height plus Spacing. Otherwise the list arranges a single row, and the height comes from
		/// its last item.
		/// </summary>
		public override void LayoutItem (int top, int width)
		{
			if (itemList.Orientation == ToggleMode.On)
			{
				int height = 0;
				int innerWidth = width - 2 * App.Layout.Margin;

				foreach (object item in itemList)
				{
					RadioRow row = item as RadioRow;
					if (row != null)
					{
						ViewHelpers.SetPosition(row.Button, App.Layout.Indent, height);
						ViewHelpers.SetPosition(row.Label, App.Layout.Indent + 40, height);
						// Receives the width left beside the button: innerWidth minus Indent minus
						// 40.
						row.Label.AnimateToHeight(innerWidth - App.Layout.Indent - 40);
						height += Math.Max(row.Label.Height, row.Button.Height);
						height += App.Layout.Spacing;
					}

					if (item is TabPageItem)
					{
						((TabPageItem)item).Handle.SetPadding(0, 10, 0, 10);
					}
				}

				ViewHelpers.SetSize(MainView, innerWidth, height + App.Layout.Spacing);
			}
			else
			{
				itemList.ArrangeControls(width);
				// LastBottom must reflect the arrangement just made, so this call follows
				// ArrangeControls.
				ViewHelpers.SetSize(MainView, width - 2 * App.Layout.Margin, itemList.LastBottom + App.Layout.Spacing);
			}

			arrangeCaptionedWidget(top, PrefixView, MainView, width, true);
		}

		private void OnSelectionChanged (object sender, EventArgs e)
		{
			UpdateLinkedGroup();
		}

		/// <summary>
		/// ArrayList of options that also builds new options, wires the click delegate, and reports
		/// the right and bottom edges of the last item.
		/// </summary>
		public class ChoiceItemList : System.Collections.ArrayList
		{
			public ChoiceField2 owner;
			private EventHandler clickHandler;
			private ToggleMode orientation;
			/// <summary>
			/// Chooses whether AddOption builds a TabPageItem or a plain RadioButton.
			/// </summary>
			private bool usePageItems;
			private Hashtable viewTags;


			/// <summary>
			/// The setter replaces the stored delegate and subscribes it to each current item.
			/// Subscriptions made by earlier assignments stay on the items.
			/// </summary>
			public EventHandler Clicked
			{
				get
				{
					return clickHandler;
				}
				set
				{
					clickHandler = value;

					for (int index = 0; index < this.Count; index++)
					{

						object obj = this[index];
						if (obj is Android.Widget.RadioButton)
						{


							((Android.Widget.RadioButton)obj).Click += clickHandler;
						}
						else if (obj is RadioRow)
						{

							((RadioRow)obj).Button.Click += clickHandler;
						}
						else if (obj is TabPageItem)
						{
							TabPageItem theCheckBox = (TabPageItem)obj;

							// Pages without a Handle receive no click subscription.
							if (theCheckBox.Handle != null)
							{
								theCheckBox.Handle.Click += clickHandler;
							}
						}
					}
				}
			}

			public ToggleMode Orientation
			{
				get
				{
					return orientation;
				}
			}

			public ChoiceItemList (ChoiceField2 choiceField, ToggleMode mode, bool pageItems)
			{
				owner = choiceField;
				orientation = mode;
				usePageItems = pageItems;
			}

			/// <summary>
			/// Gives page options mutual exclusion by enabling the clicked page and disabling every
			/// other one. The foreach cast needs every element to be a TabPageItem.
			/// </summary>
			public void OnOptionClicked (System.Object sender, EventArgs e)
			{
				TabPageItem theCheckBoxClicked = sender as TabPageItem;

				if (theCheckBoxClicked != null)
				{
					theCheckBoxClicked.IsEnabled = true;
				}

				foreach (TabPageItem theCheckBox in this)
				{
					if (theCheckBox != theCheckBoxClicked)
					{
						theCheckBox.IsEnabled = false;
					}
				}
			}

			public void AddOption (ConfigEntry entry)
			{
				Android.Widget.RadioButton theRB = null;
				object _theButton;

				if (usePageItems)
				{
					_theButton = new TabPageItem(owner, entry.Name, entry.Id, new EventHandler(OnOptionClicked), owner.GetBoolAttribute(StringDecoder.DecodeString(163853), false), false);
				}
				else
				{
					// The entry id goes into the owner's tag table, which is what GetValue and
					// GetItemValue read back for buttons.
					theRB = ViewHelpers.CreateRadioButton(owner);
					ViewHelpers.SetViewText(theRB, entry.Name);
					owner.SetViewTag(theRB, entry.Id);
					ViewHelpers.ConfigureTab(theRB, owner.MainView);
					_theButton = theRB;
				}

				// In Off orientation, buttons are placed left to right. For example, a previous
				// right edge of 100 plus Spacing plus the scaled OptionGap gives the new x, always
				// at y 0.
				if (orientation == ToggleMode.Off)
				{
					if (usePageItems == false)
					{
						ViewHelpers.SetSize(theRB, owner.ScaleWidth(App.Layout.OptionWidth), owner.ScaleHeight(App.Layout.OptionHeight));
						ViewHelpers.SetPosition(theRB, this.LastRight + App.Layout.Spacing + owner.ScaleHeight(App.Layout.OptionGap), 0);
					}
				}

				// Adding after placement keeps LastRight pointing at the previous option during
				// the position step above.
				int intIndex = Add(_theButton);
			}

			public void AddOption (string text)
			{
				// Id -1 marks a text-only option, so GetValue returns its text.
				this.AddOption(new ConfigEntry(-1, text));
			}

			/// <summary>
			/// Right edge of the last option, or 0 for an empty list, which starts the first button
			/// at the left.
			/// </summary>
			public int LastRight
			{
				get
				{
					if (this.Count > 0)
					{
						if (this[this.Count - 1] is Android.Widget.RadioButton)
						{
							return ((Android.Widget.RadioButton)this[this.Count - 1]).Right;
						}
						else if (this[this.Count - 1] is RadioRow)
						{
							return ((RadioRow)this[this.Count - 1]).Label.Right;
						}
						else if (this[this.Count - 1] is TabPageItem)
						{
							return ((TabPageItem)this[this.Count - 1]).Handle.Right;
						}
					}
					return 0;
				}
			}

			/// <summary>
			/// Bottom edge of the last option, or 0 when the list is empty or the last page has no
			/// Handle.
			/// </summary>
			public int LastBottom
			{
				get
				{
					if (this.Count > 0)
					{
						if (this[this.Count - 1] is Android.Widget.RadioButton)
						{
							return ((Android.Widget.RadioButton)this[this.Count - 1]).Bottom;
						}
						else if (this[this.Count - 1] is RadioRow)
						{
							return ((RadioRow)this[this.Count - 1]).Label.Bottom;
						}
						else if (this[this.Count - 1] is TabPageItem && ((TabPageItem)this[this.Count - 1]).Handle != null)
						{
							return ((TabPageItem)this[this.Count - 1]).Handle.Bottom;
						}
					}
					return 0;
				}
			}

			/// <summary>
			/// Hands either the list itself or the handles of its pages to ArrangeInGrid. It then
			/// gives every view weight 1 with zero width and 10px side padding. With WeightSum set
			/// to count, four options each take a quarter of the row.
			/// </summary>
			public void ArrangeControls (int width, int count)
			{
				ICollection controls = null;

				if (usePageItems == false)
				{
					controls = this;
				}
				else
				{
					Collection<Android.Views.View> _controls = new Collection<Android.Views.View>();

					foreach (TabPageItem theCheckBox in this)
					{
						if (theCheckBox.Handle != null)
						{
							_controls.Add(theCheckBox.Handle);
						}
					}
					controls = _controls;
				}

				owner.ArrangeInGrid(controls, width, count, 0, false);

				foreach (object theObj in this)
				{
					Android.Views.View v = theObj as Android.Views.View;

					if (v == null)
					{
						TabPageItem theCheckBox = theObj as TabPageItem;

						if (theCheckBox != null)
						{
							v = theCheckBox.Handle;
						}
					}

					v.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(0, Android.Views.ViewGroup.LayoutParams.WrapContent, 1.0f);
					v.SetPadding(10, 0, 10, 0);
				}

				if (owner.MainView is Android.Widget.LinearLayout)
				{
					((Android.Widget.LinearLayout)(owner.MainView)).WeightSum = count;
				}
			}

			internal void ArrangeControls (int width)
			{
				// Using the item count as WeightSum gives every option an equal share of the
				// width.
				ArrangeControls(width, this.Count);
			}
		}
	}
}
