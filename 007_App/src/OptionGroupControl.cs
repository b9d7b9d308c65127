/*
 * Builds and drives a table-like form field of rows with up to MaxColumns columns. The constructor
 * reads headers, widths and flags from the field's XML element, then creates the header labels, a
 * first FieldRowPanel, an optional search bar, an optional default check box and up to three
 * buttons. Layout runs LayoutItem, LayoutColumns, LayoutRows/ApplyColumnWidth, PositionRows and
 * ArrangeLabels/LayoutButtons in turn, stacking rows below the tallest header. SetValue fills rows
 * from row child elements, BuildXml writes them back, and the totals and the IReportSource report
 * read cell values. The expandable option list loads on a thread-pool thread that hands each row
 * to the UI thread and waits on an AutoResetEvent, with the nested state classes carrying the data
 * across.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using nornedex.Android.UI;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Xml;
using View = Android.Views.View;
using App.Configuration;
using Storage;


namespace App
{
	public class OptionGroupControl : PickerFieldBase, IReportSource
	{
		/// <summary>
		/// OnMoreClicked compares the button's current text with these two captions to decide
		/// whether to expand or collapse, so the button text must always be one of them.
		/// </summary>
		private static string MoreText = StringDecoder.DecodeString(170855);
		private static string FewerText = StringDecoder.DecodeString(170896);

		/// <summary>
		/// Upper bound for columns: CountColumns stops scanning here, and GetColumnHeaders and
		/// ReadRowValues size their arrays by it. Because it is public and static, changing it
		/// affects every instance.
		/// </summary>
		public static int MaxColumns = 6;

		/// <summary>
		/// Fixed by CountColumns in the constructor and used as the bound of every per-column loop,
		/// as well as the divisor for the default column width.
		/// </summary>
		protected int columnCount;
		/// <summary>
		/// Holds one label per column with non-empty header text, added in column order.
		/// ApplyColumnWidth indexes it by column number.
		/// </summary>
		protected Collection<SecondaryNuggetLabel> headerLabels = new Collection<SecondaryNuggetLabel>();
		/// <summary>
		/// Rows in display order. The constructor always adds one, and rows[0] serves as the size
		/// template in AddRow.
		/// </summary>
		protected ItemCollection rows = new ItemCollection();
		protected ButtonEx firstButton;
		protected ButtonEx secondButton;
		protected ButtonEx thirdButton;
		protected CheckBox defaultCheckBox;
		/// <summary>
		/// When true, row ValueChanged events and the add button's Click are routed to
		/// OnRowValueChanged. The constructor can switch it on but never off.
		/// </summary>
		protected bool hasMarkedRows;
		/// <summary>
		/// Created lazily by the constructor when a column name passes IsMarkedColumn, so it stays
		/// null when no column does; HasMarkedColumns and SetValue check for null.
		/// </summary>
		protected Collection<int> markedColumns;
		public bool IsReadOnly;
		/// <summary>
		/// Set by SetValue and cleared only in the one-argument SelectRow overload; while it is
		/// true, OnRowValueChanged does not notify the page.
		/// </summary>
		private bool isLoading;
		protected ButtonEx ActionButton;
		/// <summary>
		/// Set in LoadOptions from a store setting and passed to each option row layout.
		/// </summary>
		private bool showDetails;
		private bool isActive;
		/// <summary>
		/// Set by LoadOptionsState once defaults have been applied from an option tap; afterwards
		/// IsDefaultChecked reports true whatever the check box shows.
		/// </summary>
		private bool defaultApplied;
		private Hashtable tags;
		private EntryList optionEntries;
		private LinearLayout headerLayout;
		/// <summary>
		/// Child 0 is the more/fewer button, the container inflated on first expansion comes next,
		/// and option rows follow. This is why OnMoreClicked treats more than one child as already
		/// loaded and SetOptionsVisibility starts at index 2.
		/// </summary>
		private LinearLayout optionsLayout;
		private LinearLayout searchLayout;
		/// <summary>
		/// Exists only when the search bar is enabled; OnSearchTextChanged writes the match count
		/// into it.
		/// </summary>
		private SecondaryNuggetLabel matchCountLabel;
		/// <summary>
		/// Zero means not fetched yet; DefaultSpacing fills it on first read.
		/// </summary>
		private int defaultSpacing;
		private bool hasPermission;
		/// <summary>
		/// Together with hasPermission, this caches the store lookup so HasPermission queries the
		/// store at most once per control.
		/// </summary>
		private bool permissionChecked;

		/// <summary>
		/// -1 means no check-box column. When SetSelectedColumn sets a column, removal acts on
		/// every row whose cell in that column is a checked CheckBox instead of the highlighted
		/// row.
		/// </summary>
		public int selectedColumn = -1;


		/// <summary>
		/// The constructor works in a fixed order: attach MainView, count columns, then build the
		/// search bar, the option list, the headers with the marked-column scan, the initial rows,
		/// the default check box and the buttons, and finally wire change events. Wiring comes
		/// after every flag that decides hasMarkedRows, so it sees the final value.
		/// </summary>
		public OptionGroupControl(ControlNode node, XmlElement element, bool markRows) 
		: base(node, element, ViewHelpers.CreateRadioLayout(node), false)
		{
			hasMarkedRows = markRows;

			AddToParent();

			// Counting uses the raw element, so columnCount is fixed before any header or row is
			// built.
			columnCount = CountColumns(xmlElement);

			// -1 when the attribute is missing; this id gates both the option list and the default
			// check box.
			int lookupId = GetIntAttribute(StringDecoder.DecodeString(169446), -1);

			// The search row has WeightSum 4: the SearchView takes weight 2 and the match label
			// weight 1, so a quarter of the row stays empty.
			if (GetBoolAttribute(StringDecoder.DecodeString(170497), false))
			{
				searchLayout = new LinearLayout(Activity);
				ViewHelpers.ConfigureTab(searchLayout, MainView as HostViewBase);
				searchLayout.Orientation = Orientation.Horizontal;
				searchLayout.SetGravity(GravityFlags.CenterVertical);

				SearchView searchView = new SearchView(Activity);
				ViewHelpers.ConfigureTab(searchView, searchLayout);
				// Width 0 with weight 2 lets the weight decide the width; the height comes from an
				// application setting.
				searchView.LayoutParameters = new LinearLayout.LayoutParams(0, ConfiguredApplication.theApp.StoredIntSetting, 2);
				searchView.SubmitButtonEnabled = false;
				searchView.Iconified = false;
				searchView.SetIconifiedByDefault(false);
				searchView.QueryTextChange += OnSearchTextChanged;
				searchView.SetQueryHint(StringDecoder.DecodeString(114602));

				ViewHelpers.ApplyBackgroundKeepPadding(searchView, 2131099745);

				matchCountLabel = ViewHelpers.CreateSecondaryLabel(this, AlertLevel.Severe);
				ViewHelpers.ConfigureTab(matchCountLabel, searchLayout);
				matchCountLabel.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);
				searchLayout.WeightSum = 4f;
			}

			// The option list exists only when a lookup id is set, the field has one specific name
			// and the store holds Items entries; otherwise optionsLayout stays null.
			if (lookupId != -1)
			{
				if (Name == StringDecoder.DecodeString(96999))
				{
					if (ConfiguredApplication.theApp.Store.HasEntry(ComboBoxOptions.Items) == true)
					{
						optionsLayout = new LinearLayout(Activity);
						ViewHelpers.ConfigureTab(optionsLayout, MainView as HostViewBase);
						optionsLayout.Orientation = Orientation.Vertical;

						View moreButton = ViewHelpers.InflateButton(Activity, SwitchState.Off);
						ViewGroup.LayoutParams layoutParams = moreButton.LayoutParameters;
						// Keeps the inflated button's height but makes its width wrap its caption.
						moreButton.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, layoutParams.Height);

						ViewHelpers.ConfigureTab(moreButton, optionsLayout);
						ViewHelpers.SetViewText(moreButton, MoreText);

						moreButton.Click += OnMoreClicked;
					}
				}
			}

			headerLayout = new LinearLayout(Activity);
			headerLayout.Orientation = Orientation.Horizontal;
			ViewHelpers.ConfigureTab(headerLayout, MainView);

			// Column widths are percentages and are used directly as weights, so a WeightSum of
			// 100 turns them into shares. With three default columns of 33, one unit stays unused.
			headerLayout.WeightSum = 100;

			for (int i = 0; i < columnCount; i++)
			{
				string hColumnHeaderText = ViewHelpers.ConvertLineBreaks(GetAttributeText(StringDecoder.DecodeString(130747) + i.ToString(), ""));

				if (!string.IsNullOrEmpty(hColumnHeaderText))
				{
					// Header text that contains a marker substring is expanded as a template
					// through the activity's HandlerContext, but only inside an
					// XmlDocumentActivity.
					if (hColumnHeaderText.IndexOf(StringDecoder.DecodeString(96932)) != -1)
					{
						if (Activity is XmlDocumentActivity documentActivity)
						{
							hColumnHeaderText = documentActivity.HandlerContext.ExpandTemplate(hColumnHeaderText, null, documentActivity, null);
						}
					}

					SecondaryNuggetLabel headerLabel = createSecondaryNuggetLabel(AlertLevel.Info);
					headerLabel.Text = hColumnHeaderText;
					headerLabel.OriginalText = ViewHelpers.GetViewText(headerLabel);

					// A column width of zero or less gives the header height 0 and weight 0, which
					// hides it; positive widths wrap their content.
					int columnWidth = GetColumnWidth(i);

					int height;
					if (columnWidth > 0)
					{
						height = ViewGroup.LayoutParams.WrapContent;
					}
					else
					{
						height = 0;
					}

					ViewHelpers.ConfigureTab(headerLabel, headerLayout);

					float weight = columnWidth;

					// If the column name, lowercased, ends with a given suffix, a flag attribute
					// is on and HasPermission passes, an extra label goes before the header. It
					// takes 0.3 of the column weight and the header keeps 0.6, so a column of 50
					// becomes 15 plus 30, leaving 5 unassigned.
					if (GetColumnName(i).ToLower().EndsWith(StringDecoder.DecodeString(136287)) && GetBoolAttribute(StringDecoder.DecodeString(136298), false))
					{
						if (HasPermission())
						{
							SecondaryNuggetLabel extraLabel = createSecondaryNuggetLabel(AlertLevel.Info);
							extraLabel.Text = StringDecoder.DecodeString(170532);
							extraLabel.OriginalText = ViewHelpers.GetViewText(extraLabel);

							ViewHelpers.ConfigureTab(extraLabel, headerLayout);
							extraLabel.LayoutParameters = new LinearLayout.LayoutParams(0, height, 0.3f * weight);

							weight = 0.6f * weight;
						}
					}

					headerLabel.LayoutParameters = new LinearLayout.LayoutParams(0, height, weight);

					headerLabels.Add(headerLabel);
				}


				// Marked columns are collected in column order. Finding one also turns on
				// hasMarkedRows.
				if (IsMarkedColumn(i))
				{
					if (markedColumns == null)
					{
						markedColumns = new Collection<int>();
					}

					markedColumns.Add(i);
					hasMarkedRows = true;
				}


				// At the second column only, a boolean attribute causes another attribute to be
				// written into the passed XmlElement. Later attribute reads of that element will
				// see it.
				if (i == 1)
				{
					if (GetBoolAttribute(StringDecoder.DecodeString(136538), false))
					{
						element.SetAttribute(StringDecoder.DecodeString(170559), StringDecoder.DecodeString(170582));
					}
				}
			}

			// Marked-row handling can also be enabled by one specific field name or by a boolean
			// attribute; these are checked only when no marked column was found.
			if (hasMarkedRows == false)
			{
				if (Name == StringDecoder.DecodeString(136370))
				{
					hasMarkedRows = true;
				}

				if (hasMarkedRows == false)
				{
					hasMarkedRows = GetBoolAttribute(StringDecoder.DecodeString(170603), false);
				}
			}


			// Every control starts with one row, which later code relies on as rows[0].
			rows.Add(new FieldRowPanel(this));


			// The default is 1. A value of 3 adds two rows without relayout and then explicitly
			// un-highlights rows 1 and 2.
			int initialRowCount = GetIntAttribute(StringDecoder.DecodeString(170636), 1);

			if (initialRowCount > 1)
			{
				View firstNewView = AddRows(initialRowCount - 1, false);

				for (int i = 1; i < initialRowCount; i++)
				{
					rows[i].IsHighlighted = false;
				}
			}


			// The default check box needs both a lookup id and non-empty caption text.
			if (lookupId != -1)
			{
				string checkBoxText = ReadAttribute(StringDecoder.DecodeString(170659), "");

				if (!string.IsNullOrEmpty(checkBoxText))
				{
					CreateDefaultCheckBox(checkBoxText);
				}
			}

			// The add button is created unless a boolean attribute suppresses it. Its caption
			// comes from an attribute, with a resource string as fallback.
			if (!GetBoolAttribute(StringDecoder.DecodeString(170696), false))
			{
				string addText = GetAttributeText(StringDecoder.DecodeString(160599), ConfiguredApplication.Instance.GetResourceString(2131427388));
				firstButton = CreateButton(addText, OnAddRowClicked, MainView);
			}

			// CreateReport reads this same flag to append an extra hint about removing rows.
			if (GetBoolAttribute(StringDecoder.DecodeString(170058), false))
			{
				secondButton = CreateButton(ConfiguredApplication.Instance.GetResourceString(2131427418), OnRemoveRowClicked, MainView);
			}

			int applyRowCount = GetIntAttribute(StringDecoder.DecodeString(170424), -1);

			// A positive count enables the apply button. Its default caption is a fixed prefix
			// followed by the count. ApplyEnteredValue later uses this value minus one as a column
			// index.
			if (applyRowCount >= 1)
			{
				thirdButton = CreateButton(ReadAttribute(StringDecoder.DecodeString(170739), StringDecoder.DecodeString(170794) + applyRowCount.ToString()), OnApplyClicked, MainView);
			}

			if (hasMarkedRows)
			{
				// Subscribes every row created so far, including the extra initial rows.
				foreach (FieldRowPanel row in rows)
				{
					row.ValueChanged += OnRowValueChanged;
				}

				if (firstButton != null)
				{
					firstButton.Click += OnRowValueChanged;
				}
			}



			// Groups whichever of the add and remove buttons exist, together with the apply
			// button, into a horizontal stack. An apply button on its own is never stacked.
			if ((firstButton != null) && (secondButton != null))
			{
				CreateHorizontalStack(new View[] { firstButton, secondButton, thirdButton });
			}
			else if (firstButton != null)
			{
				CreateHorizontalStack(new View[] { firstButton, thirdButton });
			}
			else if (secondButton != null)
			{
				CreateHorizontalStack(new View[] { secondButton, thirdButton });
			}
		}


		/// <summary>
		/// May be null when no column is marked.
		/// </summary>
		public Collection<int> MarkedColumns
		{
			get
			{
				return markedColumns;
			}
		}


		public bool IsActive
		{
			get
			{
				return isActive;
			}
			set
			{
				isActive = value;
			}
		}


		/// <summary>
		/// Returns the position of the header row within MainView, or -1 when it is not a direct
		/// child (ViewGroup.IndexOfChild).
		/// </summary>
		public int OptionsLayoutIndex
		{
			get
			{
				return ((ViewGroup)MainView).IndexOfChild(headerLayout);
			}
		}


		public ItemCollection Rows
		{
			get
			{
				return rows;
			}
		}


		internal static int FindElementIndex(XmlDocumentActivity documentActivity, string elementName, int defaultIndex)
		{
			return FindElementIndex(documentActivity.HandlerContext, elementName, defaultIndex);
		}


		/// <summary>
		/// Returns -1 when there is no processor or working document. With an empty elementName it
		/// returns defaultIndex. Otherwise it returns the child-value count of the node found by an
		/// XPath prefix plus the name, or -1 when nothing matches.
		/// </summary>
		internal static int FindElementIndex(FormXmlProcessor processor, string elementName, int defaultIndex)
		{
			if ((processor == null) || (processor.WorkingDocument == null))
			{
				return -1;
			}
			else if (!string.IsNullOrEmpty(elementName))
			{
				XmlElement element = processor.WorkingDocument.SelectSingleNode(StringDecoder.DecodeString(3107) + elementName) as XmlElement;

				if (element != null)
				{
					return PageCache.CountChildValues(element);
				}
				else
				{
					return -1;
				}
			}
			else
			{
				return defaultIndex;
			}
		}


		/// <summary>
		/// Accepts either a TextBox or the SearchView built in the constructor as sender. Each row
		/// filters its own cells and reports whether it matched, and the label shows the match
		/// count, a separator and the total, for example 2 of 5 rows.
		/// </summary>
		private void OnSearchTextChanged(object sender, EventArgs e)
		{
			View searchInput = sender as TextBox;

			if (searchInput == null)
			{
				searchInput = sender as SearchView;
			}

			string filter = ViewHelpers.GetViewText(searchInput);

			int matchCount = 0;

			foreach (FieldRowPanel row in rows)
			{
				if (row.FilterCells(filter))
				{
					matchCount++;
				}
			}

			ViewHelpers.SetViewText(matchCountLabel, matchCount + StringDecoder.DecodeString(3961) + rows.Count);
		}


		/// <summary>
		/// Exact, case-sensitive comparison of cell text in one column. columnIndex must be valid
		/// for every row's Cells.
		/// </summary>
		public List<FieldRowPanel> FindRowsByValue(string value, int columnIndex)
		{
			List<FieldRowPanel> result = new List<FieldRowPanel>();

			foreach (FieldRowPanel row in Rows)
			{
				if (ViewHelpers.GetViewText(row.Cells[columnIndex]) == value)
				{
					result.Add(row);
				}
			}

			return result;
		}


		/// <summary>
		/// Resetting does not clear rows; it disables MainView and its whole view tree.
		/// </summary>
		public override void ResetValue()
		{
			MainView.Enabled = false;

			ViewHelpers.DisableViewTree2(MainView);
		}


		/// <summary>
		/// A column counts as marked when its column-name attribute starts with a fixed prefix.
		/// </summary>
		private bool IsMarkedColumn(int columnIndex)
		{
			if (ReadAttribute(StringDecoder.DecodeString(64757) + columnIndex.ToString(), "").StartsWith(StringDecoder.DecodeString(119669)) == true)
			{
				return true;
			}
			else
			{
				return false;
			}
		}


		/// <summary>
		/// A per-column boolean attribute, false when absent; CreateReport uses it to decide which
		/// cells must save.
		/// </summary>
		private bool IsRequiredColumn(int columnIndex)
		{
			return (GetBoolAttribute(StringDecoder.DecodeString(169335) + columnIndex.ToString(), false));
		}


		private bool HasMarkedColumns()
		{
			if (markedColumns == null)
			{
				return false;
			}
			else if (markedColumns.Count > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}


		/// <summary>
		/// Sized by scaled layout constants, added into MainView, with its change handler bound to
		/// OnDefaultCheckedChanged.
		/// </summary>
		private void CreateDefaultCheckBox(string text)
		{
			defaultCheckBox = ViewHelpers.CreateCheckBox(OwnerForm.Host);
			ViewHelpers.SetSize(defaultCheckBox, ScaleWidth(App.Layout.CheckBoxWidth), ScaleHeight(App.Layout.CheckBoxHeight));
			ViewHelpers.ConfigureTab(defaultCheckBox, MainView);
			defaultCheckBox.Text = text;
			ViewHelpers.BindCheckedChange(defaultCheckBox, OnDefaultCheckedChanged);
		}


		/// <summary>
		/// Called on a worker thread from CheckBoxClickState.RunSelection. It posts the work to the
		/// UI thread and blocks until LoadOptionsState signals. Calling it on the UI thread would
		/// block the very thread that has to run the posted work.
		/// </summary>
		private void ApplyOption(LinearLayout container, string selectedValue, CheckBox checkBox)
		{
			OptionGroupControl.LoadOptionsState state = new OptionGroupControl.LoadOptionsState();
			state.Owner = this;
			state.selectedValue = selectedValue;
			state.container = container;
			state.checkBox = checkBox;
			state.selectedIndex = -1;
			state.waitHandle = new AutoResetEvent(false);
			((Activity)Activity).RunOnUiThread(state.UpdateOnUiThread);
			state.waitHandle.WaitOne();
		}


		/// <summary>
		/// Looks up the tapped option's text, ignoring case, in the first row's combo items. If it
		/// is missing and defaults are not applied yet, a loading container is inserted at position
		/// 1, a toast is shown and the rest runs on a thread-pool thread. Otherwise the option is
		/// assigned directly; an index of -1 only re-enables the list.
		/// </summary>
		private void OnOptionChecked(object sender, EventArgs e)
		{
			OptionGroupControl.CheckBoxClickState state = new OptionGroupControl.CheckBoxClickState();
			state.Owner = this;
			state.checkBox = sender as CheckBox;

			if (state.checkBox != null)
			{
				state.selectedValue = ViewHelpers.GetViewText(state.checkBox);

				if (string.IsNullOrEmpty(state.selectedValue) == false)
				{
					if (Rows.Count > 0)
					{
						// The list stays disabled until AssignOption re-enables it at its end.
						optionsLayout.Enabled = false;

						// Assumes the first cell of the first row is a ComboBoxWithButtons.
						int index = ConfigEntry.IndexOfNameIgnoreCase(ViewHelpers.GetItems(((ComboBoxWithButtons)Rows[0].Cells[0]).ComboBox), state.selectedValue);

						if (index == -1)
						{
							if (IsDefaultChecked == false)
							{
								state.container = ViewHelpers.InflateLinearLayout(this, optionsLayout);
								ViewHelpers.AddViewToParent(state.container, optionsLayout, 1);
								Toast.MakeText(Activity, StringDecoder.DecodeString(169362), ToastLength.Short).Show();
								ThreadPool.QueueUserWorkItem(state.RunSelection);
								return;
							}
						}

						AssignOption(state.checkBox, index);
					}
				}
			}
		}


		/// <summary>
		/// Puts the option into the first row whose SaveToXml on a scratch element returns false,
		/// which is treated as empty. If every row saves, a new row is appended. The option's row
		/// layout, the check box's parent, is then removed from the list. The list is re-enabled in
		/// every case.
		/// </summary>
		private void AssignOption(CheckBox checkBox, int selectedIndex)
		{
			if (selectedIndex != -1)
			{
				bool found = false;

				for (int i = 0; i < Rows.Count; i++)
				{
					FieldRowPanel row = Rows[i];

					// The scratch element comes from the Layout.Configuration document; only the
					// boolean result is used.
					if (row.SaveToXml(Layout.Configuration.CreateElement(StringDecoder.DecodeString(152409))) == false)
					{
						SetRowSelection(row, selectedIndex);
						found = true;
						break;
					}
				}

				if (found == false)
				{
					// AddRow does not position the new row; only its combo selection is set here.
					AddRow();
					FieldRowPanel lastRow = Rows[Rows.Count - 1];
					SetRowSelection(lastRow, selectedIndex);
					found = true;
				}

				if (found == true)
				{
					ViewHelpers.RemoveFromParent(checkBox.Parent as LinearLayout);
				}
			}

			optionsLayout.Enabled = true;
		}


		/// <summary>
		/// Requires cell 0 of the row to be a ComboBoxWithButtons.
		/// </summary>
		private void SetRowSelection(FieldRowPanel row, int selectedIndex)
		{
			((ComboBoxWithButtons)row.Cells[0]).ComboBox.SelectedIndex = selectedIndex;
		}


		/// <summary>
		/// Toggles based on the button text. The first expansion, when only the button is present,
		/// inflates a container and loads rows on a thread-pool thread; later expansions only show
		/// the rows that already exist.
		/// </summary>
		private void OnMoreClicked(object sender, EventArgs e)
		{
			OptionGroupControl.RowAddState state = new OptionGroupControl.RowAddState();
			state.Owner = this;
			ButtonEx button = sender as ButtonEx;

			if (button != null)
			{
				if (ViewHelpers.GetViewText(button) == MoreText)
				{
					ViewHelpers.SetViewText(button, FewerText);

					if (optionsLayout.ChildCount > 1)
					{
						SetOptionsVisibility(ViewStates.Visible);
					}
					else
					{
						state.container = ViewHelpers.InflateLinearLayout(this, optionsLayout);
						ViewHelpers.ConfigureTab(state.container, optionsLayout);
						ThreadPool.QueueUserWorkItem(state.RunLoadRows);
					}
				}
				else if (ViewHelpers.GetViewText(button) == FewerText)
				{
					ViewHelpers.SetViewText(button, MoreText);
					SetOptionsVisibility(ViewStates.Gone);
				}
			}
		}


		/// <summary>
		/// Runs on a thread-pool thread. For each entry it posts AddRowOnUiThread and waits on the
		/// shared AutoResetEvent, so rows are added one at a time in entry order and the worker
		/// never runs ahead of the UI. After the loop the loading container is hidden.
		/// </summary>
		private void LoadOptions(LinearLayout container)
		{
			OptionGroupControl.LoadRowsState state = new OptionGroupControl.LoadRowsState();
			state.Owner = this;
			state.container = container;
			optionEntries = ConfiguredApplication.theApp.Store.GetEntries(ComboBoxOptions.Items);
			state.waitHandle = new AutoResetEvent(false);

			string detailSetting = ConfiguredApplication.theApp.Store.GetSetting(ComboBoxOptions.Items, StringDecoder.DecodeString(106299));
			// Details are shown when the setting equals either of two accepted values.
			showDetails = (detailSetting == StringDecoder.DecodeString(4833) || detailSetting == StringDecoder.DecodeString(106314));

			foreach (ConfigEntry entry in optionEntries)
			{
				OptionGroupControl.RowViewState rowState = new OptionGroupControl.RowViewState();
				rowState.loadState = state;
				rowState.entry = entry;
				((Activity)Activity).RunOnUiThread(rowState.AddRowOnUiThread);
				rowState.loadState.waitHandle.WaitOne();
			}

			((Activity)Activity).RunOnUiThread(state.HideContainer);
		}


		/// <summary>
		/// Must run on the UI thread, which is why RowViewState calls it. It builds a row from the
		/// entry's page name, an item value and the entry name, with OnOptionChecked as the tap
		/// handler.
		/// </summary>
		private void AddOptionRow(ConfigEntry entry)
		{
			ViewHelpers.ConfigureTab(ViewHelpers.CreateRowLayout(this, showDetails, ConfiguredApplication.theApp.Store.GetPageNameById(entry.Id), ConfiguredApplication.theApp.Store.GetItemValue(entry.Id, StringDecoder.DecodeString(106344)), entry.Name, null, OnOptionChecked), optionsLayout);
		}


		/// <summary>
		/// Index 2 skips the toggle button and the loading container.
		/// </summary>
		private void SetOptionsVisibility(ViewStates visibility)
		{
			for (int i = 2; i < optionsLayout.ChildCount; i++)
			{
				optionsLayout.GetChildAt(i).Visibility = visibility;
			}
		}


		/// <summary>
		/// Defaults are re-applied with notification whatever the new checked state is.
		/// </summary>
		private void OnDefaultCheckedChanged(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			ApplyDefaults(true);
		}


		/// <summary>
		/// Requires defaultCheckBox to exist, and disables it so defaults apply once. It first
		/// captures each row's first-cell text, taken from a plain ComboBox or the combo inside a
		/// ComboBoxWithButtons, or null otherwise. Then LoadCell runs per row with isFirst true
		/// only for row 0. Capturing beforehand means every row receives its value from before any
		/// reload.
		/// </summary>
		private void ApplyDefaults(bool notify)
		{
			ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(169409));

			defaultCheckBox.Enabled = false;

			bool isFirst = true;

			int lookupId = GetIntAttribute(StringDecoder.DecodeString(169446), -1);

			Collection<string> currentValues = new Collection<string>();

			foreach (FieldRowPanel row in rows)
			{
				nornedex.Android.UI.ComboBox comboBox = row.Cells[0] as nornedex.Android.UI.ComboBox;

				if (comboBox == null)
				{
					if (row.Cells[0] is ComboBoxWithButtons comboWithButtons)
					{
						comboBox = comboWithButtons.ComboBox;
					}
				}

				string currentValue = null;

				if (comboBox != null)
				{
					currentValue = ViewHelpers.GetViewText(comboBox);
				}

				currentValues.Add(currentValue);
			}

			for (int i = 0; i < rows.Count; i++)
			{
				rows[i].LoadCell(isFirst, lookupId, notify, currentValues[i]);
				isFirst = false;
			}

			ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(169483));
		}


		/// <summary>
		/// defaultApplied overrides the check box; without either, the result is false.
		/// </summary>
		public bool IsDefaultChecked
		{
			get
			{
				if (defaultApplied)
				{
					return true;
				}
				else if (defaultCheckBox != null)
				{
					return defaultCheckBox.Checked;
				}
				else
				{
					return false;
				}
			}
		}


		/// <summary>
		/// Ignored while isLoading is set. Otherwise it walks parent, FormSection and PageLayout to
		/// report the change with index -1, then reports a click on MainView. RemoveRow calls it
		/// with null arguments.
		/// </summary>
		internal void OnRowValueChanged(object sender, EventArgs e)
		{
			if (isLoading == false)
			{
				((PageLayout)((FormSection)parent.Parent).Parent).NotifyChanged(this, -1);
				Activity.OnViewClicked(MainView, null);
			}
		}

		/// <summary>
		/// Subtracts the gaps between columns before sharing out the width. Width 620 with 3
		/// columns and spacing 10 leaves 600, so a 33 percent column gets 198.
		/// </summary>
		protected virtual void LayoutRows(int width)
		{
			int availableWidth = width - (columnCount - 1) * App.Layout.ColumnSpacing;

			for (int i = 0; i < columnCount; i++)
			{
				int columnWidth = GetColumnWidth(i);
				ApplyColumnWidth(i, columnWidth, availableWidth);
			}
		}


		/// <summary>
		/// The default uses integer division, so 3 columns give 33 each and 6 columns give 16.
		/// </summary>
		public virtual int GetColumnWidth(int columnIndex)
		{
			return GetIntAttribute(StringDecoder.DecodeString(169530) + columnIndex.ToString(), (100 / columnCount));
		}


		/// <summary>
		/// Sets the header and every row cell of the column to the same pixel width, rounded by
		/// DivideAndRound.
		/// </summary>
		protected void ApplyColumnWidth(int columnIndex, int percent, int availableWidth)
		{
			int width = nornedex.General.Utilities.Misc.DivideAndRound(percent * availableWidth, 100);
			SetViewWidth(headerLabels[columnIndex], width);

			foreach (FieldRowPanel row in rows)
			{
				SetViewWidth(row.Cells[columnIndex], width);
			}
		}


		/// <summary>
		/// Acts only when the width changes. For a SecondaryNuggetLabel with a positive width it
		/// also restyles and animates the label, passing whether its text is shorter than five
		/// characters.
		/// </summary>
		public void SetViewWidth(View view, int width)
		{
			if (view.Width != width)
			{
				if ((view is SecondaryNuggetLabel) && width > 0)
				{
					HostView label = (HostView)(object)view;
					Annotation.ItemInfo style = ViewHelpers.GetStyleValue(label);
					ViewHelpers.ApplyStyle(label, style.Label, ViewHelpers.GetStyleValue(Activity).Weight, style.Style);
					bool isShort = ViewHelpers.GetViewText(label).Length < 5;

					label.AnimateToHeight(width, isShort, 3);
				}

				ViewHelpers.SetSize(view, width, view.Height);
			}
		}


		public int ColumnCount
		{
			get
			{
				return columnCount;
			}
		}


		/// <summary>
		/// Returns 0 when there are no header labels.
		/// </summary>
		private int GetMaxHeaderHeight()
		{
			int maxHeight = 0;

			foreach (SecondaryNuggetLabel label in headerLabels)
			{
				if (label.Height > maxHeight)
				{
					maxHeight = label.Height;
				}
			}

			return maxHeight;
		}


		/// <summary>
		/// Scans from column 0 and returns the first column whose name exactly equals the name
		/// value, or -1. The match here is case-sensitive, unlike the lowercased suffix test in the
		/// constructor.
		/// </summary>
		public int NameColumnIndex
		{
			get
			{
				for (int i = 0; i < columnCount; i++)
				{
					if (GetColumnName(i) == StringDecoder.DecodeString(136287))
					{
						return i;
					}
				}

				return -1;
			}
		}


		/// <summary>
		/// Same exact-name scan with a different column name; it is recomputed on every read.
		/// </summary>
		public int KeyColumnIndex
		{
			get
			{
				for (int i = 0; i < columnCount; i++)
				{
					if (GetColumnName(i) == StringDecoder.DecodeString(128964))
					{
						return i;
					}
				}

				return -1;
			}
		}


		public int SortColumnIndex
		{
			get
			{
				for (int i = 0; i < columnCount; i++)
				{
					if (GetColumnName(i) == StringDecoder.DecodeString(169549))
					{
						return i;
					}
				}

				return -1;
			}
		}


		/// <summary>
		/// For two of the special total names a row is weighted by the sum of its selected values
		/// in the marked columns; all other names use a factor of 1.
		/// </summary>
		private decimal GetRowFactor(FieldRowPanel row, string totalName)
		{
			if (totalName == StringDecoder.DecodeString(169564) || totalName == StringDecoder.DecodeString(169585))
			{
				return row.SumSelectedValues(markedColumns);
			}
			else
			{
				return 1;
			}
		}


		public decimal GetTotal(string totalName)
		{
			return GetTotal(totalName, 1.0M);
		}


		/// <summary>
		/// Three special names sum over the name column, but an InvoiceView uses its Amount
		/// instead. One name uses each row's numeric value and the others use hundredths. Any other
		/// name is treated as a column name, and values of -1 are skipped as missing. Rows 2, -1
		/// and 3 with factor 0.5 give 2.5.
		/// </summary>
		public decimal GetTotal(string totalName, decimal factor)
		{
			decimal total = 0M;

			if (totalName == StringDecoder.DecodeString(169564) || totalName == StringDecoder.DecodeString(169612) || totalName == StringDecoder.DecodeString(169585))
			{
				if (this is InvoiceView)
				{
					total = (this as InvoiceView).Amount;
				}
				else
				{
					foreach (FieldRowPanel row in rows)
					{
						if (totalName == StringDecoder.DecodeString(169585))
						{
							total += GetRowFactor(row, totalName) * row.GetNumericValue(NameColumnIndex);
						}
						else
						{
							total += GetRowFactor(row, totalName) * row.GetCellValueHundredths(NameColumnIndex);
						}
					}
				}
			}
			else
			{
				int columnIndex = FindColumnIndex(totalName);

				if (columnIndex != -1)
				{
					foreach (FieldRowPanel row in rows)
					{
						decimal value = row.GetNumericValue(columnIndex);

						if (value != -1)
						{
							total += value;
						}
					}
				}
			}

			total = total * factor;

			return total;
		}


		public int GetIntTotal(string totalName)
		{
			return GetIntTotal(totalName, 1.0M);
		}


		/// <summary>
		/// Integer version of GetTotal. The row factor is truncated before multiplying, and for
		/// named columns it sums selected indices instead of numeric values. The final scaling also
		/// truncates, so 7 with factor 0.5 gives 3.
		/// </summary>
		public int GetIntTotal(string totalName, decimal factor)
		{
			int total = 0;

			if (totalName == StringDecoder.DecodeString(169564) || totalName == StringDecoder.DecodeString(169612))
			{
				foreach (FieldRowPanel row in rows)
				{
					total += (int)GetRowFactor(row, totalName) * row.GetCellValueHundredths(NameColumnIndex);
				}
			}
			else
			{
				int columnIndex = FindColumnIndex(totalName);

				if (columnIndex != -1)
				{
					foreach (FieldRowPanel row in rows)
					{
						int value = row.GetSelectedIndex(columnIndex);

						if (value != -1)
						{
							total += value;
						}
					}
				}
			}

			total = (int)(total * factor);

			return total;
		}


		/// <summary>
		/// Exact match against the column-name attributes within columnCount; -1 when no column
		/// matches.
		/// </summary>
		private int FindColumnIndex(string columnName)
		{
			for (int i = 0; i < columnCount; i++)
			{
				string name = ReadAttribute(StringDecoder.DecodeString(64757) + i.ToString(), "");

				if (name == columnName)
				{
					return i;
				}
			}

			return -1;
		}


		/// <summary>
		/// Adds one row with relayout, wires its change event and focuses its first cell.
		/// </summary>
		protected void OnAddRowClicked(object sender, EventArgs e)
		{
			View firstView = AddRows(1, true);

			WireRowChange(rows[rows.Count - 1]);

			if (firstView != null)
			{
				ViewHelpers.RequestFocusIfPresent(firstView);
			}
		}


		protected void WireRowChange(FieldRowPanel row)
		{
			if (hasMarkedRows)
			{
				row.ValueChanged += OnRowValueChanged;
			}
		}


		/// <summary>
		/// Removing the last remaining row is refused. With a check-box column set, checked rows
		/// are counted, and confirmation is asked only when some but not all are checked, with a
		/// plural suffix above one. Otherwise the first row with a checked cell is highlighted and
		/// removal of the active row is confirmed, showing its values.
		/// </summary>
		private void OnRemoveRowClicked(object sender, EventArgs e)
		{
			if (rows.Count == 1)
			{
				ConfiguredApplication.ShowMessage(ConfiguredApplication.Instance.GetResourceString(2131427553));
			}
			else if (selectedColumn != -1)
			{
				int checkedCount = 0;

				foreach (FieldRowPanel row in rows)
				{
					// Every row's cell in the selected column must be a CheckBox, or this cast
					// throws.
					if (((CheckBox)row.Cells[selectedColumn]).Checked == true)
					{
						checkedCount++;
					}
				}

				if (checkedCount == 0)
				{
					ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(169641));
				}
				else if (checkedCount == rows.Count)
				{
					ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(169724));
				}
				else
				{
					ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(169829) + ((checkedCount > 1) ? StringDecoder.DecodeString(169938) : "") + StringDecoder.DecodeString(169941), Activity.Title, DialogTheme.YesNo, DialogKind.Question, DialogOptions.Button2, OnRemoveConfirmed);
				}
			}
			else
			{
				foreach (FieldRowPanel row in rows)
				{
					if (row.HasCheckedCell() == true)
					{
						SelectRow(row);
						break;
					}
				}

				// ActiveRow can also be a row highlighted earlier when no row has a checked cell.
				if (ActiveRow != null)
				{
					ConfiguredApplication.ShowMessage(ConfiguredApplication.Instance.GetResourceString(2131427399) + StringDecoder.DecodeString(59) + ActiveRow.SerializedValues, Activity.Title, DialogTheme.YesNo, DialogKind.Question, DialogOptions.Button2, OnRemoveConfirmed);
				}
			}
		}


		/// <summary>
		/// Acts only on the positive button. Checked rows are first collected into a separate list
		/// because RemoveRow changes rows, and changing it during the foreach would throw.
		/// </summary>
		protected virtual void OnRemoveConfirmed(object sender, Android.Content.DialogClickEventArgs e)
		{
			if (e.Which == (int)Android.Content.DialogButtonType.Positive)
			{
				if (selectedColumn == -1)
				{
					RemoveRow(ActiveRow);
				}
				else
				{
					Collection<FieldRowPanel> partsToRemove = new Collection<FieldRowPanel>();

					foreach (FieldRowPanel row in rows)
					{
						if (((CheckBox)row.Cells[selectedColumn]).Checked == true)
						{
							partsToRemove.Add(row);
						}
					}

					foreach (FieldRowPanel row in partsToRemove)
					{
						SelectRow(row);
						RemoveRow(row);
					}
				}
			}
		}


		/// <summary>
		/// The row must be in rows, since an index of -1 would throw. The row layout is found
		/// through the first cell's parent, and the row leaves rows before its layout is detached.
		/// Then the new first row is highlighted, the page is notified, and layout is requested up
		/// through MainView, its parent, the content container and the root before rebinding.
		/// </summary>
		private void RemoveRow(FieldRowPanel row)
		{
			int index = rows.IndexOf(row);

			View firstCell = rows[index].Cells[0];

			LinearLayout rowLayout = null;

			if (firstCell != null)
			{
				rowLayout = firstCell.Parent as LinearLayout;
			}

			rows.RemoveAt(index);

			if (rowLayout != null)
			{
				ViewHelpers.RemoveFromParent(rowLayout);
			}

			if (rows.Count > 0)
			{
				rows[0].IsHighlighted = true;
			}

			OnRowValueChanged(null, null);

			MainView.Invalidate();
			Activity.ContentContainer.RequestLayout();
			Activity.ContentContainer.Invalidate();

			MainView.RequestLayout();
			MainView.Invalidate();
			MainView.Parent.RequestLayout();
			((View)MainView.Parent).Invalidate();
			Root.ContainerView.RequestLayout();
			Root.ContainerView.Invalidate();

			Rebind(null);
		}


		/// <summary>
		/// Returns the first cell of the first new row. With relayout it positions from the row
		/// just before the new ones to the end. Adding 2 rows to 3 makes 5 rows and positions rows
		/// 2 to 4, with the top taken from row 1's bottom.
		/// </summary>
		private View AddRows(int count, bool relayout)
		{
			View firstView = null;

			for (int i = 0; i < count; i++)
			{
				View newView = AddRow();

				if (i == 0)
				{
					firstView = newView;
				}
			}

			if (relayout == true)
			{
				PositionRows(rows.Count - count - 1, rows.Count - 1);
				RefreshLayout(true);
			}

			return firstView;
		}


		/// <summary>
		/// Recomputes MainView's size from the last row and the buttons, and resets the selection
		/// object. The add button is cleared only when requested.
		/// </summary>
		private void RefreshLayout(bool clearButton)
		{
			int previousHeight = MainView.Height;
			ArrangeLabels();

			SetSelectionObject(this);

			if (clearButton == true)
			{
				FormSection section = (FormSection)Item.Parent;

				ViewHelpers.ClearButton(firstButton);
			}
		}


		/// <summary>
		/// rows[0] must exist because every new cell copies its size from it. The row is appended
		/// and subscribed when hasMarkedRows is set, but not positioned; callers handle layout.
		/// </summary>
		private View AddRow()
		{
			FieldRowPanel templateRow = rows[0];
			FieldRowPanel newRow = new FieldRowPanel(this);

			if (hasMarkedRows)
			{
				newRow.ValueChanged += OnRowValueChanged;
			}

			View firstView = null;


			rows.Add(newRow);

			for (int i = 0; i < columnCount; i++)
			{
				View cell = newRow.Cells[i];
				ViewHelpers.SetSize(cell, ViewHelpers.GetSize(templateRow.Cells[i]));

				if (i == 0)
				{
					firstView = cell;
				}
			}

			return firstView;
		}

		internal string[] GetColumnHeaders()
		{
			return GetColumnHeaders(Element);
		}

		/// <summary>
		/// Counts the leading non-empty header attributes and stops at the first gap, so headers 0,
		/// 1 and 3 give 2. The result is capped at MaxColumns.
		/// </summary>
		public static int CountColumns(XmlElement element)
		{
			for (int i = 0; i < MaxColumns; i++)
			{
				if (element.GetAttribute(StringDecoder.DecodeString(130747) + i.ToString()) == "")
				{
					return i;
				}
			}

			return MaxColumns;
		}


		/// <summary>
		/// Always returns MaxColumns slots. Slots are filled up to the first empty header, resolved
		/// through AppSettingValue, and the rest stay null.
		/// </summary>
		public static string[] GetColumnHeaders(XmlElement element)
		{
			string[] headers = new string[MaxColumns];

			for (int i = 0; i < MaxColumns; i++)
			{
				string header = XmlHelper.GetAttributeText(element, StringDecoder.DecodeString(130747) + i.ToString(), null, ConfiguredApplication.Instance.AppSettingValue);

				if (string.IsNullOrEmpty(header))
				{
					break;
				}
				else
				{
					headers[i] = header;
				}
			}

			return headers;
		}


		/// <summary>
		/// Counts row child nodes; a null element gives 0.
		/// </summary>
		public static int CountRows(XmlElement valueElement)
		{
			if (valueElement != null)
			{
				return valueElement.SelectNodes(StringDecoder.DecodeString(63472)).Count;
			}
			else
			{
				return 0;
			}
		}


		public void AddToParent()
		{
			ViewHelpers.ConfigureTab(MainView, parent.View);
		}


		protected void LayoutColumns(int width)
		{
			LayoutColumns(width, -1);
		}


		/// <summary>
		/// Sizes the columns, then places header labels from left to right. The position advances
		/// only past labels with a positive width, so hidden columns take no room. A rowIndex of -1
		/// positions every row; otherwise only that row is positioned.
		/// </summary>
		protected void LayoutColumns(int width, int rowIndex)
		{
			int left = 0;

			LayoutRows(width);

			foreach (SecondaryNuggetLabel label in headerLabels)
			{
				ViewHelpers.SetPosition(label, left, 0);

				if (label.Width > 0)
				{
					left += label.Width + App.Layout.ColumnSpacing;
				}
			}

			if (rowIndex == -1)
			{
				PositionRows();
			}
			else
			{
				PositionRows(rowIndex, rowIndex);
			}
		}


		/// <summary>
		/// The tallest header plus row spacing, or 0 with no columns.
		/// </summary>
		private int HeaderHeight
		{
			get
			{
				if (columnCount > 0)
				{
					return GetMaxHeaderHeight() + App.Layout.RowSpacing;
				}
				else
				{
					return 0;
				}
			}
		}


		protected int LastRowBottom
		{
			get
			{
				if (rows.Count > 0)
				{
					return rows[rows.Count - 1].ContentBottom;
				}
				else
				{
					return 0;
				}
			}
		}


		private void PositionRows()
		{
			PositionRows(0, rows.Count - 1);
		}


		/// <summary>
		/// Indices are inclusive. The first row starts below the header; any later start begins at
		/// the preceding row's bottom plus spacing. With header height 40, spacing 5 and rows 30
		/// high, the tops are 40, 75 and 110. With no rows the range is 0 to -1 and nothing is
		/// positioned.
		/// </summary>
		private void PositionRows(int firstIndex, int lastIndex)
		{
			int top = 0;

			if (firstIndex == 0)
			{
				top = HeaderHeight;
			}
			else
			{
				top = rows[firstIndex - 1].ContentBottom + App.Layout.RowSpacing;
			}

			for (int i = firstIndex; i <= lastIndex; i++)
			{
				FieldRowPanel row = rows[i];

				row.LayoutCells(MainView as HostViewBase, top);
				top += row.ContentHeight;
				top += App.Layout.RowSpacing;
			}
		}


		/// <summary>
		/// Removes the margin from both sides, so 700 becomes 680 with margin 10, before laying out
		/// columns and sizing MainView.
		/// </summary>
		public override void LayoutItem(int top, int width)
		{
			int innerWidth = width - 2 * App.Layout.Margin;

			LayoutColumns(innerWidth);
			ArrangeLabels(innerWidth);

			arrangeCaptionedWidget(top, PrefixView, MainView, width, true);
		}


		private void ArrangeLabels()
		{
			ArrangeLabels(MainView.Width);
		}


		/// <summary>
		/// MainView's height becomes the bottom of the last row, or of the buttons placed below it.
		/// </summary>
		protected virtual void ArrangeLabels(int width)
		{
			int bottom = LastRowBottom;
			bottom = LayoutButtons(width, bottom);
			ViewHelpers.SetSize(MainView, width, bottom);
		}


		/// <summary>
		/// The add and remove buttons are centered together with a margin between them. Width 600,
		/// buttons 100 and 120 and margin 10 leave 370 free, so they sit at 185 and 295. The apply
		/// button is centered beneath. The method returns the lowest bottom placed, or top
		/// unchanged.
		/// </summary>
		protected int LayoutButtons(int width, int top)
		{
			if (firstButton != null)
			{
				int freeWidth = width - firstButton.Width;

				if (secondButton != null)
				{
					freeWidth -= secondButton.Width + App.Layout.Margin;
				}

				ViewHelpers.SetPosition(firstButton, freeWidth / 2, top + App.Layout.RowSpacing);

				if (secondButton != null)
				{
					ViewHelpers.SetPosition(secondButton, freeWidth / 2 + firstButton.Width + App.Layout.Margin, top + App.Layout.RowSpacing);
				}

				top = firstButton.Bottom;
			}
			else if (secondButton != null)
			{
				ViewHelpers.SetPosition(secondButton, (width - secondButton.Width) / 2, top + App.Layout.RowSpacing);
				top = secondButton.Bottom;
			}

			if (thirdButton != null)
			{
				int freeWidth = width - thirdButton.Width;
				ViewHelpers.SetPosition(thirdButton, freeWidth / 2, top + App.Layout.RowSpacing);
				top = thirdButton.Bottom;
			}

			return top;
		}


		/// <summary>
		/// Reports MainView's bottom edge rather than its width.
		/// </summary>
		public override int Width
		{
			get
			{
				return MainView.Bottom;
			}
		}


		/// <summary>
		/// Loads rows from the row child elements, growing rows as needed and never removing extra
		/// rows. isLoading suppresses page notifications during loading. With the default flag set,
		/// the check box handler is detached before checking, so defaults apply once without
		/// notification; defaultCheckBox must exist in that case.
		/// </summary>
		public override void SetValue(XmlElement valueElement)
		{
			isLoading = true;

			XmlNodeList rowNodes = valueElement.SelectNodes(StringDecoder.DecodeString(63472));

			if (valueElement.GetAttribute(StringDecoder.DecodeString(169944)) == StringDecoder.DecodeString(2359))
			{
				defaultCheckBox.CheckedChange -= OnDefaultCheckedChanged;
				defaultCheckBox.Checked = true;
				ApplyDefaults(false);
			}

			for (int i = 0; i < rowNodes.Count; i++)
			{
				FieldRowPanel row = null;


				// A row appended here is not size-copied from rows[0], unlike in AddRow.
				if (i == rows.Count)
				{
					row = new FieldRowPanel(this);
					rows.Add(row);

					if (hasMarkedRows)
					{
						row.ValueChanged += OnRowValueChanged;
					}
				}

				row = rows[i];

				XmlElement rowElement = (XmlElement)rowNodes[i];

				// Clears the item references so values from a previous load do not survive.
				row.CurrentItem = null;
				row.SecondItem = null;
				row.ThirdItem = null;
				row.NodeValue = XmlHelper.ReadAttribute(rowElement, StringDecoder.DecodeString(136068), "");

				bool isMFASlave = false;

				if (rowElement != null)
				{
					// Attributes with a fixed prefix are copied to the row as extra attributes,
					// and one specific attribute name sets isMFASlave.
					foreach (XmlAttribute attribute in rowElement.Attributes)
					{
						if (attribute.Name.StartsWith(StringDecoder.DecodeString(3782)))
						{
							row.SetExtraAttribute(attribute.Name, attribute.Value, true);

							if (attribute.Name == StringDecoder.DecodeString(95671))
							{
								isMFASlave = true;
							}
						}
					}
				}


				for (int columnIndex = 0; columnIndex < row.Cells.Length; columnIndex++)
				{
					string hAttributeName = GetColumnName(columnIndex);

					if (string.IsNullOrEmpty(hAttributeName) == false)
					{
						string filterValue = rowElement.GetAttribute(hAttributeName, "");


						bool isImageCell = false;

						// For action-button cells, a child element named after the column carries
						// the data. When present, an image is loaded and the element is cached
						// under this row and column; the cell text is left alone.
						if (row.Cells[columnIndex] is ActionButton)
						{
							isImageCell = true;

							XmlElement imageElement = (XmlElement)rowElement.SelectSingleNode(hAttributeName);

							if (imageElement != null)
							{
								ImageViewFactory.LoadImageInto(Activity, (ActionButton)row.Cells[columnIndex], StringDecoder.DecodeString(169979), true);

								SetStoredValue(i, columnIndex, imageElement);
							}
						}
						else if (columnIndex == 0 && row.Cells[columnIndex] is IFormHost)
						{
							IFormHost formHost = row.Cells[columnIndex] as IFormHost;

							int itemValue = XmlHelper.GetIntAttribute(rowElement, hAttributeName + StringDecoder.DecodeString(115655), -1);

							int indexOfRefBackup = ConfigEntry.FindIndexById(ViewHelpers.GetItems(formHost.GetComboBoxEx()), itemValue);

							if (indexOfRefBackup != -1)
							{
								row.CurrentItem = ViewHelpers.GetItems(formHost.GetComboBoxEx())[indexOfRefBackup];
							}
						}
						else if (((columnIndex == 2) || (columnIndex == 3)) && row.Cells[columnIndex] is IFormHost && markedColumns != null && markedColumns.IndexOf(columnIndex) != -1)
						{
							IFormHost formHost = row.Cells[columnIndex] as IFormHost;

							int itemValue = XmlHelper.GetIntAttribute(rowElement, hAttributeName + StringDecoder.DecodeString(115655), -1);

							int indexOfRefBackup = ConfigEntry.FindIndexById(ViewHelpers.GetItems(formHost.GetComboBoxEx()), itemValue);

							if (indexOfRefBackup != -1)
							{
								if (columnIndex == 2)
								{
									row.SecondItem = ViewHelpers.GetItems(formHost.GetComboBoxEx())[indexOfRefBackup];
								}
								else
								{
									row.ThirdItem = ViewHelpers.GetItems(formHost.GetComboBoxEx())[indexOfRefBackup];
								}
							}
						}
						else if (row.Cells[columnIndex] is SecondaryNuggetLabel)
						{
							if (GetBoolAttribute(StringDecoder.DecodeString(136147) + columnIndex.ToString(), false))
							{
								if (GetLookupId(columnIndex) > 0)
								{
									int hSelectedValueIfAny = XmlHelper.GetIntAttribute(rowElement, hAttributeName + StringDecoder.DecodeString(115655), -1);

									int value = -1;

									if (hSelectedValueIfAny > 0)
									{
										value = hSelectedValueIfAny;
									}
									else
									{
										value = ViewHelpers.ParseIntOrDefault(filterValue, -1);
									}

									if (value > 0)
									{
										filterValue = ConfiguredApplication.Instance.Store.GetPageNameById(value);
									}
								}
							}
						}


						// For such rows, column 2's combo is replaced by a single entry whose id
						// is the parsed number, provided the cell is a ComboBoxEx.
						if (isMFASlave && columnIndex == 2)
						{
							int number = -1;

							if (int.TryParse(filterValue, out number))
							{
								if (row.Cells[columnIndex] is ComboBoxEx)
								{
									ComboBoxEx comboBox = (ComboBoxEx)row.Cells[columnIndex];
									comboBox.Items = new Collection<object>();
									comboBox.Items.Add(new ConfigEntry(number, StringDecoder.DecodeString(95656)));
								}
							}
						}


						if (isImageCell == false)
						{
							ViewHelpers.SetViewText(row.Cells[columnIndex], filterValue);
						}


						// The check box overlay is checked when a suffixed attribute equals either
						// of two lowercase values; it is never unchecked here.
						if (row.CheckBoxes != null)
						{
							if (row.CheckBoxes.ContainsKey(columnIndex) == true)
							{
								View hElement = row.CheckBoxes[columnIndex];

								if (hElement != null)
								{
									string hReadOnlyValue = rowElement.GetAttribute(hAttributeName + StringDecoder.DecodeString(136049));

									if (string.IsNullOrEmpty(hReadOnlyValue) == false)
									{
										if (hElement is CheckBox)
										{
											if (hReadOnlyValue.ToLower() == StringDecoder.DecodeString(2359) || hReadOnlyValue.ToLower() == StringDecoder.DecodeString(9280))
											{
												((CheckBox)hElement).Checked = true;
											}
										}
									}
								}
							}
						}
					}
				}

				// For one specific field name, a data attribute becomes the row's pending value.
				if (Name == StringDecoder.DecodeString(136009))
				{
					string hData = rowElement.GetAttribute(StringDecoder.DecodeString(136034), "");

					if (string.IsNullOrEmpty(hData) == false)
					{
						row.SetPendingValue(hData);
					}
				}
			}


			// All but the last loaded row are un-highlighted, the last is force-selected, and then
			// every row is repositioned. For 3 row nodes, rows 0 and 1 are cleared and row 2 is
			// selected. The forced overload leaves isLoading set.
			if (rowNodes.Count > 0)
			{
				if (rowNodes.Count >= 2)
				{
					for (int i = 0; i < rowNodes.Count - 1; i++)
					{
						rows[i].IsHighlighted = false;
					}
				}

				SelectRow(rows[rowNodes.Count - 1], true);

				PositionRows();
			}
		}


		/// <summary>
		/// The tag table is created on first use.
		/// </summary>
		protected void SetTag(View view, object value)
		{
			if (tags == null)
			{
				tags = new Hashtable();
			}

			ConfiguredApplication.Instance.ReplaceEntry(tags, view, value);
		}


		/// <summary>
		/// The cache is keyed by the handler context id, field name, row and column. Outside an
		/// XmlDocumentActivity the result is null.
		/// </summary>
		public object GetStoredValue(int rowIndex, int columnIndex)
		{
			XmlDocumentActivity documentActivity = Activity as XmlDocumentActivity;

			if (documentActivity == null)
			{
				return null;
			}
			else
			{
				return ConfiguredApplication.Instance.FetchCacheValue(documentActivity.HandlerContext.ContextId, Name, rowIndex, columnIndex);
			}
		}


		/// <summary>
		/// Outside an XmlDocumentActivity nothing is stored.
		/// </summary>
		public void SetStoredValue(int rowIndex, int columnIndex, object value)
		{
			XmlDocumentActivity documentActivity = Activity as XmlDocumentActivity;

			if (documentActivity != null)
			{
				ConfiguredApplication.Instance.StoreCacheValue(documentActivity.HandlerContext.ContextId, Name, rowIndex, columnIndex, value);
			}
		}


		/// <summary>
		/// Does nothing; row data goes through the XmlElement overload and BuildXml.
		/// </summary>
		public override void SetValue(string value)
		{
		}


		public override string GetValue()
		{
			return null;
		}


		private string GetColumnName(int columnIndex)
		{
			return GetColumnName(Element, columnIndex);
		}


		/// <summary>
		/// Uses XmlElement.GetAttribute, which returns an empty string when the column has no name.
		/// </summary>
		internal static string GetColumnName(XmlElement element, int columnIndex)
		{
			return element.GetAttribute(StringDecoder.DecodeString(64757) + columnIndex.ToString());
		}

		/// <summary>
		/// Writes the default flag and one child per row whose SaveToXml returns true; rows that
		/// decline to save are left out.
		/// </summary>
		public override XmlElement BuildXml(XmlDocument document)
		{
			XmlElement result = base.BuildXml(document);

			if (IsDefaultChecked == true)
			{
				result.SetAttribute(StringDecoder.DecodeString(169944), StringDecoder.DecodeString(2359));
			}

			foreach (FieldRowPanel row in rows)
			{
				XmlElement rowElement = document.CreateElement(StringDecoder.DecodeString(63472));

				if (row.SaveToXml(rowElement) == true)
				{
					XmlNode appended = result.AppendChild(rowElement);
				}
			}

			return result;
		}


		/// <summary>
		/// rowIndex must be below CountRows(valueElement), or the null node cast fails at
		/// GetAttribute. Every MaxColumns slot is read, including columns beyond columnCount.
		/// </summary>
		public static string[] ReadRowValues(XmlElement element, XmlElement valueElement, int rowIndex)
		{
			XmlElement rowElement = (XmlElement)valueElement.SelectNodes(StringDecoder.DecodeString(63472))[rowIndex];

			string[] values = new string[MaxColumns];

			for (int i = 0; i < MaxColumns; i++)
			{
				string columnName = GetColumnName(element, i);
				values[i] = rowElement.GetAttribute(columnName);
			}

			return values;
		}


		/// <summary>
		/// Reads the combo of the first row, either a plain ComboBox or the inner one of a
		/// ComboBoxWithButtons; other cell types make the cast throw. Returns null with no rows.
		/// </summary>
		public Collection<object> GetComboItems(int columnIndex)
		{
			if (rows.Count > 0)
			{
				nornedex.Android.UI.ComboBox comboBox;

				if (rows[0].Cells[columnIndex] is nornedex.Android.UI.ComboBox)
				{
					comboBox = (nornedex.Android.UI.ComboBox)rows[0].Cells[columnIndex];
				}
				else
				{
					comboBox = ((ComboBoxWithButtons)rows[0].Cells[columnIndex]).ComboBox;
				}

				if (comboBox != null)
				{
					return ViewHelpers.GetItems(comboBox);
				}
			}

			return null;
		}


		internal void SelectRow(FieldRowPanel row)
		{
			isLoading = false;
			SelectRow(row, false);
		}


		/// <summary>
		/// Moves the highlight from ActiveRow to row unless row is already highlighted; force skips
		/// that check. Rows are repositioned only when the row has six cells and the sixth is
		/// present.
		/// </summary>
		internal void SelectRow(FieldRowPanel row, bool force)
		{
			if ((row.IsHighlighted != true) || (force == true))
			{
				FieldRowPanel previousRow = ActiveRow;

				if (previousRow != null)
				{
					previousRow.IsHighlighted = false;
				}

				row.IsHighlighted = true;

				if (row.Cells.Length == 6)
				{
					if (row.Cells[5] != null)
					{
						RepositionRows(previousRow, row);
					}
				}
			}
		}


		/// <summary>
		/// Linear scan returning the first highlighted row, or null.
		/// </summary>
		internal FieldRowPanel ActiveRow
		{
			get
			{
				foreach (FieldRowPanel row in rows)
				{
					if (row.IsHighlighted == true)
					{
						return row;
					}
				}

				return null;
			}
		}


		/// <summary>
		/// If the store returns 0, it is queried again on every read.
		/// </summary>
		public int DefaultSpacing
		{
			get
			{
				if (defaultSpacing == 0)
				{
					defaultSpacing = ConfiguredApplication.Instance.Store.DefaultSpacing;
				}

				return defaultSpacing;
			}
		}


		/// <summary>
		/// Repositions the span between the old and new rows. Without a previous row, IndexOf gives
		/// -1, so the span runs from the new row to the end and the overall layout is refreshed.
		/// For new row 1 of 4, rows 1 to 3 are repositioned.
		/// </summary>
		internal void RepositionRows(FieldRowPanel previousRow, FieldRowPanel row)
		{
			int indexOfOld = rows.IndexOf(previousRow);
			int indexOfNew = rows.IndexOf(row);

			if (indexOfOld == -1)
			{
				indexOfOld = indexOfNew;
				indexOfNew = rows.Count - 1;
			}

			PositionRows(Math.Min(indexOfOld, indexOfNew), Math.Max(indexOfOld, indexOfNew));

			if (previousRow == null)
			{
				RefreshLayout(false);
			}
		}


		/// <summary>
		/// When defaults are on, column 0 uses the lookup attribute. Otherwise column 0 tries a
		/// store setting named by one attribute, then a settings value named by another, each
		/// parsed as an id. All other cases fall back to the per-column attribute, or -1.
		/// </summary>
		internal int GetLookupId(int columnIndex)
		{
			if (IsDefaultChecked == true)
			{
				if (columnIndex == 0)
				{
					return GetIntAttribute(StringDecoder.DecodeString(169446), -1);
				}
			}

			if (columnIndex == 0)
			{
				int result = -1;

				if (string.IsNullOrEmpty(ReadAttribute(StringDecoder.DecodeString(159023), "")) == false)
				{
					result = ParseId(Application.Store.GetSetting(ComboBoxOptions.Items, ReadAttribute(StringDecoder.DecodeString(159023), "")));
				}
				else if (string.IsNullOrEmpty(ReadAttribute(StringDecoder.DecodeString(158976), "")) == false)
				{
					result = ParseId(Application.Store.GetSettingValue(ComboBoxOptions.Settings, ReadAttribute(StringDecoder.DecodeString(158976), "")));
				}

				if (result != -1)
				{
					return result;
				}
			}


			return GetIntAttribute(StringDecoder.DecodeString(170010) + columnIndex.ToString(), -1);
		}


		/// <summary>
		/// Returns the first problem found, or null. For required columns, a row whose cell does
		/// not save but whose row as a whole does is reported with its values. Then, when a flag is
		/// on and marked columns exist, a saving row whose marked values sum to 0 is reported with
		/// hints. A row with a non-zero sum but an empty name cell gets a generic message.
		/// </summary>
		TextPair IReportSource.CreateReport()
		{
			TextPair report = null;

			XmlDocument doc = null;
			XmlElement checkElement = null;

			for (int i = 0; i < columnCount; i++)
			{
				if (IsRequiredColumn(i))
				{
					if (doc == null)
					{
						doc = new XmlDocument();
					}

					foreach (FieldRowPanel row in rows)
					{
						checkElement = doc.CreateElement(StringDecoder.DecodeString(133760));

						if (row.SaveCell(checkElement, i) == false)
						{
							if (row.SaveToXml(checkElement) == true)
							{
								report = new TextPair();
								report.Name = ConfiguredApplication.Instance.GetResourceString(2131427561) + StringDecoder.DecodeString(59) + row.SerializedValues;

								return report;
							}
						}
					}
				}
			}

			if (GetBoolAttribute(StringDecoder.DecodeString(170027), false))
			{
				if (HasMarkedColumns())
				{
					// Reuses the document and element from the first pass when they exist.
					if (doc == null)
					{
						doc = new XmlDocument();
						checkElement = doc.CreateElement(StringDecoder.DecodeString(133760));
					}

					foreach (FieldRowPanel row in rows)
					{
						if (row.SumSelectedValues(markedColumns) == 0)
						{
							if (row.SaveToXml(checkElement) == true)
							{
								report = new TextPair();
								report.Name = ConfiguredApplication.Instance.GetResourceString(2131427560) + StringDecoder.DecodeString(59) + row.SerializedValues;

								report.Name = report.Name + StringDecoder.DecodeString(59) + ConfiguredApplication.Instance.GetResourceString(2131427493);

								// The same flag that creates the remove button adds a hint about
								// removal.
								if (GetBoolAttribute(StringDecoder.DecodeString(170058), false))
								{
									report.Name = report.Name + StringDecoder.DecodeString(5396) + ConfiguredApplication.Instance.GetResourceString(2131427578);
								}

								report.Name += StringDecoder.DecodeString(5076);

								return report;
							}
						}
						else
						{
							int nameColumn = NameColumnIndex;

							if (nameColumn != -1)
							{
								if (string.IsNullOrEmpty(ViewHelpers.GetViewText(row.Cells[nameColumn])) == true)
								{
									report = new TextPair();
									report.Name = StringDecoder.DecodeString(170089);

									return report;
								}
							}
						}
					}
				}
			}

			return report;
		}


		/// <summary>
		/// Each line becomes a row, and semicolon-separated values go to columns by position.
		/// Values beyond the named columns are dropped, so "a;b" sets the first two columns. The
		/// result goes through SetValue, so all loading rules apply.
		/// </summary>
		internal void LoadRowsFromString(string data)
		{
			string[] lines = nornedex.General.Utilities.Misc.SplitLines(data);

			XmlDocument doc = new XmlDocument();
			XmlElement dataElement = doc.CreateElement(Name);

			foreach (string line in lines)
			{
				XmlElement rowElement = doc.CreateElement(StringDecoder.DecodeString(63472));
				rowElement = (XmlElement)dataElement.AppendChild(rowElement);

				string[] values = line.Split(';');

				int columnIndex = 0;

				foreach (string value in values)
				{
					string columnName = GetColumnName(columnIndex);

					if (string.IsNullOrEmpty(columnName) == false)
					{
						rowElement.SetAttribute(columnName, value);
					}

					columnIndex++;
				}
			}

			SetValue(dataElement);
		}


		/// <summary>
		/// Disables the prefix, main view, the button stack found through firstButton's parent, and
		/// each button.
		/// </summary>
		public override void DetachViews()
		{
			ViewHelpers.DisableViewTree(PrefixView);
			ViewHelpers.DisableViewTree(MainView);

			IViewParent buttonParent = firstButton != null ? firstButton.Parent : null;
			if (buttonParent is ViewGroup)
			{
				ViewHelpers.DisableViewTree((ViewGroup)buttonParent);
			}

			ViewHelpers.DisableViewTree(firstButton);
			ViewHelpers.DisableViewTree(secondButton);
			ViewHelpers.DisableViewTree(thirdButton);
		}


		/// <summary>
		/// Reattaches the same set of views to parentView; the button stack is found only through
		/// firstButton.
		/// </summary>
		public override void SetChildVisibility(View parentView)
		{
			ViewHelpers.ConfigureTab(PrefixView, parentView);
			ViewHelpers.ConfigureTab(MainView, parentView);

			IViewParent buttonParent = firstButton != null ? firstButton.Parent : null;
			if (buttonParent is ViewGroup)
			{
				ViewHelpers.ConfigureTab((ViewGroup)buttonParent, parentView);
			}

			ViewHelpers.ConfigureTab(firstButton, parentView);
			ViewHelpers.ConfigureTab(secondButton, parentView);
			ViewHelpers.ConfigureTab(thirdButton, parentView);
		}


		internal void SetSelectedColumn(int columnIndex)
		{
			selectedColumn = columnIndex;
		}


		/// <summary>
		/// Confirmation is asked only when an attribute requests it; otherwise the value is applied
		/// at once.
		/// </summary>
		private void OnApplyClicked(object sender, EventArgs e)
		{
			if (GetBoolAttribute(StringDecoder.DecodeString(170225), false))
			{
				ConfiguredApplication.ShowMessage(ReadAttribute(StringDecoder.DecodeString(170272), StringDecoder.DecodeString(170319)), StringDecoder.DecodeString(107883), DialogTheme.YesNo, DialogKind.Question, DialogOptions.Button1, new EventHandler<DialogClickEventArgs>(OnConfirmed));
			}
			else
			{
				ApplyEnteredValue();
			}
		}


		public void OnConfirmed(object sender, EventArgs e)
		{
			ApplyEnteredValue();
		}


		/// <summary>
		/// A source of the form prefix:name:attribute with at least three colon-separated parts
		/// copies from another control. Any other source is expanded as a template and written into
		/// every row.
		/// </summary>
		public void ApplyEnteredValue()
		{
			string source = ReadAttribute(StringDecoder.DecodeString(170358), "");

			if (source.StartsWith(StringDecoder.DecodeString(170403)))
			{
				string[] parts = source.Split(':');

				if (parts.Length > 2)
				{
					CopyFromControl(parts[1], parts[2]);
					return;
				}
			}

			XmlDocumentActivity documentActivity = Activity as XmlDocumentActivity;
			string value = documentActivity != null ? documentActivity.HandlerContext.ExpandTemplate(source, FormXmlProcessor.BuildPositionInfo(this, 0), documentActivity, null) : source;
			// The apply count minus one is used as a column index: a value of 3 fills column 2 of
			// every row.
			int lastRow = GetIntAttribute(StringDecoder.DecodeString(170424), -1) - 1;
			SetCellValue(-1, lastRow, value);
		}


		/// <summary>
		/// Requires an XmlDocumentActivity. Serializes the named OptionGroupControl into a
		/// throwaway document, then writes each non-empty attribute value into consecutive rows
		/// from 0, adding rows as needed. Source values x, empty and y go to rows 0 and 1.
		/// </summary>
		private void CopyFromControl(string controlName, string attributeName)
		{
			OptionGroupControl sourceControl = ((XmlDocumentActivity)Activity).FindField(controlName) as OptionGroupControl;

			if (sourceControl != null)
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(StringDecoder.DecodeString(170463));

				XmlElement sourceElement = sourceControl.BuildXml(doc);

				if (sourceElement != null)
				{
					int rowIndex = 0;
					int lastRow = GetIntAttribute(StringDecoder.DecodeString(170424), -1) - 1;

					foreach (XmlElement rowElement in sourceElement.SelectNodes(StringDecoder.DecodeString(63472)))
					{
						string value = rowElement.GetAttribute(attributeName);

						if (string.IsNullOrEmpty(value) == false)
						{
							SetCellValue(rowIndex, lastRow, value);

							rowIndex++;
						}
					}
				}
			}
		}


		/// <summary>
		/// Unknown column names are ignored silently.
		/// </summary>
		public void SetCellValue(int rowIndex, string columnName, string value)
		{
			int columnIndex = FindColumnIndex(columnName);

			if (columnIndex != -1)
			{
				SetCellValue(rowIndex, columnIndex, value);
			}
		}


		/// <summary>
		/// A rowIndex of -1 writes every row; otherwise rows are appended until the index exists.
		/// </summary>
		public void SetCellValue(int rowIndex, int columnIndex, string value)
		{
			if (rowIndex == -1)
			{
				foreach (FieldRowPanel row in rows)
				{
					SetCellText(row, columnIndex, value);
				}
			}
			else
			{
				while (rowIndex >= rows.Count)
				{
					AddRow();
				}

				SetCellText(rows[rowIndex], columnIndex, value);
			}
		}


		/// <summary>
		/// Column 0 is always written. Later columns are written only when the row's first cell has
		/// text, and null cells are skipped.
		/// </summary>
		private void SetCellText(FieldRowPanel row, int columnIndex, string value)
		{
			if (columnIndex > 0)
			{
				if (String.IsNullOrEmpty(ViewHelpers.GetViewText(row.Cells[0])))
				{
					return;
				}
			}

			View cell = row.Cells[columnIndex];

			if (cell != null)
			{
				ViewHelpers.SetViewText(cell, value);
			}
		}


		/// <summary>
		/// Counts rows whose HasError flag is true.
		/// </summary>
		public int CountSelectedRows()
		{
			int result = 0;

			if (rows != null)
			{
				foreach (FieldRowPanel row in rows)
				{
					if (row.HasError == true)
					{
						result++;
					}
				}
			}

			return result;
		}


		/// <summary>
		/// Besides the base behaviour, the three buttons are shown or hidden with the enabled
		/// state.
		/// </summary>
		public override void SetEnabledState(bool enabled)
		{
			base.SetEnabledState(enabled);

			ViewHelpers.SetViewVisible(firstButton, enabled);
			ViewHelpers.SetViewVisible(secondButton, enabled);
			ViewHelpers.SetViewVisible(thirdButton, enabled);
		}


		/// <summary>
		/// The setting is compared once and the result cached for the control's lifetime.
		/// </summary>
		public bool HasPermission()
		{
			if (permissionChecked == false)
			{
				hasPermission = (ConfiguredApplication.Instance.Store.GetSettingValue(ComboBoxOptions.Settings, StringDecoder.DecodeString(170484)) == StringDecoder.DecodeString(62437));

				permissionChecked = true;
			}

			return hasPermission;
		}


		/// <summary>
		/// Runs on the UI thread for ApplyOption. It applies defaults, finds the option in the
		/// first row's combo, removes the loading container, marks defaults applied and assigns the
		/// option. Set comes last, so the waiting worker resumes only after all these UI changes.
		/// </summary>
		private sealed class LoadOptionsState
		{
			public OptionGroupControl Owner;
			public int selectedIndex;
			public string selectedValue;
			public LinearLayout container;
			public CheckBox checkBox;
			public AutoResetEvent waitHandle;

			internal void UpdateOnUiThread()
			{
				Owner.ApplyDefaults(true);
				ComboBoxEx comboBox = ((ComboBoxWithButtons)Owner.Rows[0].Cells[0]).ComboBox;
				selectedIndex = ConfigEntry.IndexOfNameIgnoreCase(ViewHelpers.GetItems(comboBox), selectedValue);
				ViewHelpers.RemoveFromParent(container);
				Owner.defaultApplied = true;
				Owner.AssignOption(checkBox, selectedIndex);
				waitHandle.Set();
			}
		}


		/// <summary>
		/// Carries the tapped check box and its text to the thread-pool thread that calls
		/// ApplyOption.
		/// </summary>
		private sealed class CheckBoxClickState
		{
			public OptionGroupControl Owner;
			public CheckBox checkBox;
			public string selectedValue;
			public LinearLayout container;

			internal void RunSelection(object state)
			{
				Owner.ApplyOption(container, selectedValue, checkBox);
			}
		}


		/// <summary>
		/// Carries the loading container to the thread-pool thread that runs LoadOptions.
		/// </summary>
		private sealed class RowAddState
		{
			public OptionGroupControl Owner;
			public LinearLayout container;

			internal void RunLoadRows(object state)
			{
				Owner.LoadOptions(container);
			}
		}


		/// <summary>
		/// One instance serves a whole LoadOptions run. Its AutoResetEvent resets after each wait,
		/// so it can be reused for every entry.
		/// </summary>
		private sealed class LoadRowsState
		{
			public OptionGroupControl Owner;
			public AutoResetEvent waitHandle;
			public LinearLayout container;

			internal void HideContainer()
			{
				if (container != null)
				{
					container.Visibility = ViewStates.Gone;
				}
			}
		}


		/// <summary>
		/// Signals only after the row is added, which lets LoadOptions post the next entry.
		/// </summary>
		private sealed class RowViewState
		{
			public ConfigEntry entry;
			public OptionGroupControl.LoadRowsState loadState;

			internal void AddRowOnUiThread()
			{
				loadState.Owner.AddOptionRow(entry);
				loadState.waitHandle.Set();
			}
		}
	}
}
