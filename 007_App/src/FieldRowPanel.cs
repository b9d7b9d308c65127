/*
 * Builds and runs one row of up to six input cells in an option-group form. Each column becomes a
 * combo box, text box, label, check box or action button, chosen from the owner control's
 * attributes. The constructor creates the cells, wires their handlers, links "question" columns to
 * the combo whose selection fills them, inserts a horizontal LinearLayout into the owner's main
 * view and applies styles. At runtime the handlers lead into NotifyOwner, UpdateTotal and
 * RaiseValueChanged: a selection in a source combo writes looked-up values into its question
 * columns, and amount edits recompute Total and write it into a result column. SaveToXml reads the
 * cells back through SaveCell. After ReleaseCells the cell array is null, so no member that reads
 * cells may be called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using Android.Views;
using Android.Widget;
using Mono.Data.Sqlite;
using nornedex.General.Forms;
using nornedex.Android.UI;
using App.Configuration;
using Storage;
using Annotation;

namespace App
{
    /// <summary>
    /// Per-row state: the cell views, an optional check box beside some columns, the last selected
    /// combo items, the running total, per-cell item tags and values that are saved alongside the
    /// cells.
    /// </summary>
    public class FieldRowPanel
    {
        /// <summary>
        /// Column index whose cell must exist for Total to multiply the amount by the sum of the
        /// marked columns; without a cell there, Total falls back to the plain amount.
        /// </summary>
        private static int amountMultiplierColumn = 2;

        /// <summary>
        /// Fallback amount column used by GetAmountColumnIndex when the owner reports no
        /// NameColumnIndex (-1).
        /// </summary>
        private static int defaultAmountColumn = 1;

        /// <summary>
        /// Cells indexed by column, always six slots; a column that gets no view keeps null, and
        /// ReleaseCells sets the whole array to null.
        /// </summary>
        private Android.Views.View[] cells;

        /// <summary>
        /// Extra check box shown beside a lookup column, keyed by column index; it takes part of
        /// that column's layout weight, and SaveCell writes its checked state.
        /// </summary>
        private Dictionary<int, Android.Views.View> checkBoxes;

        /// <summary>
        /// Raised with null event args whenever a cell value, the total or the error state changes.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Owning control; it supplies attributes, column widths, the main view, stored values and
        /// the list of rows this row belongs to.
        /// </summary>
        private OptionGroupControl owner;

        /// <summary>
        /// Backs IsHighlighted; also decides whether column 5 is visible and whether it counts in
        /// the layout height.
        /// </summary>
        private bool highlighted;

        /// <summary>
        /// Last ConfigEntry taken from a source combo by ApplyComboSelection;
        /// OnQuestionSourceSelected compares against it to skip a repeat selection, and LoadCell
        /// resets it.
        /// </summary>
        private object currentItem;

        /// <summary>
        /// Baseline for column 2 in OnAmountItemSelected; the class never assigns it, it changes
        /// only through the SecondItem property.
        /// </summary>
        private object secondItem;

        /// <summary>
        /// Baseline for column 3 in OnAmountItemSelected; like secondItem it changes only through
        /// its property.
        /// </summary>
        private object thirdItem;

        /// <summary>
        /// True only while LoadCell sets the column 0 text, so that a selection raised by that call
        /// does not run ApplyComboSelection.
        /// </summary>
        private bool suppressSelection;

        /// <summary>
        /// Once set by SetHighlight with lockHighlight true, later SetHighlight calls change
        /// nothing.
        /// </summary>
        private bool locked;

        /// <summary>
        /// Value given through SetPendingValue; SaveCell writes it only for one specific key on one
        /// specific owner name.
        /// </summary>
        private string pendingValue;

        /// <summary>
        /// Equals -1.0 (unscaled 10, negative, scale 1), so the first UpdateTotal with a
        /// non-negative total sees a change, writes the total into its cell and raises
        /// ValueChanged.
        /// </summary>
        private decimal lastTotal = new decimal(10, 0, 0, true, 1);

        /// <summary>
        /// Maps a source column index to the question column it fills: a boxed int for one target,
        /// an ArrayList once there are two or more.
        /// </summary>
        private Hashtable questionTargets;

        /// <summary>
        /// Maps a cell view to the item id whose looked-up value was last written into it;
        /// ApplyQuestion uses it to keep text the user has typed.
        /// </summary>
        private Hashtable tags;

        /// <summary>
        /// Set by ValidateInput when the amount is below the minimum price of the item chosen in
        /// column 0.
        /// </summary>
        private bool hasError;

        /// <summary>
        /// Extra name/value pairs that SaveToXml copies onto the element as attributes; null until
        /// SetExtraAttribute or the property setter creates it.
        /// </summary>
        private Dictionary<string, string> extraAttributes;

        /// <summary>
        /// When non-empty, SaveToXml writes it as an attribute and counts the row as saved.
        /// </summary>
        private string nodeValue;

        /// <summary>
        /// Guid read from the stored XML of an action-button column; reset to Guid.Empty before
        /// each click is handled.
        /// </summary>
        private Guid nodeGuid;

        /// <summary>
        /// Action button from the most recent OnActionButtonClick.
        /// </summary>
        private ActionButton activeButton;

        /// <summary>
        /// The steps run in a fixed order. First each column's view is created in a loop. A second
        /// pass links question columns, and it needs the source combos from the first pass. Then
        /// the row is inserted and the cells get their weights, some cells are moved out of the row
        /// when memento saving is enabled, and finally styles are applied.
        /// </summary>
        public FieldRowPanel(OptionGroupControl control)
        {
            // The row size is fixed at six, and many members index column 5 directly, so the
            // length must stay six.
            this.cells = new Android.Views.View[6];
            this.checkBoxes = new Dictionary<int, Android.Views.View>();

            // Line count per column, multiplied into the cell height later; only a txtNumeric
            // caption mask changes an entry.
            int[] lineCounts = new int[] { 1, 1, 1, 1, 1, 1 };
            // The owner is set before any view is created because the creation helpers read it.
            this.owner = control;

            // Stays null when no column has a c_Questions attribute, so the linking pass is
            // skipped entirely.
            ArrayList questionColumns = null;

            // Scaled label size, applied to every secondary label the loop creates.
            int labelWidth = this.ScaleWidth(Layout.LabelWidth);
            int labelHeight = this.ScaleHeight(Layout.LabelHeight);

            // Columns are created in index order, and a column can skip the rest of the body with
            // continue, leaving its slot null.
            for (int i = 0; i < 6; i++)
            {
                // For InvoiceView owners the caption comes from the fixed ColumnKeys table for
                // every index that table covers, replacing the attribute value.
                string caption = control.ReadAttribute("c_fieldCaption" + i.ToString(), "");
                if (control is InvoiceView)
                {
                    if (i < InvoiceView.ColumnKeys.GetLength(0))
                    {
                        caption = InvoiceView.ColumnKeys[i];
                    }
                }

                // A non-invoice column without a caption gets no cell; invoice columns go on even
                // when the caption is empty.
                if (!(control is InvoiceView) && string.IsNullOrEmpty(caption))
                {
                    continue;
                }

                // -1 means the column has no lookup list; any other id leads to the combo-box
                // branch unless the column is forced to show text.
                int listId = control.GetLookupId(i);
                // Columns with a c_Questions attribute are collected here for the linking pass
                // that runs after this loop.
                if (!string.IsNullOrEmpty(control.ReadAttribute("c_Questions" + i.ToString(), "")))
                {
                    if (questionColumns == null)
                    {
                        questionColumns = new ArrayList();
                    }

                    questionColumns.Add(i);
                }

                // The text-value flag, or a non-empty value for a second decoded attribute, makes
                // the column a read-only label even when it has a lookup list.
                bool useTextValue = control.GetBoolAttribute("c_usetextvalue" + i.ToString(), false) || control.ReadAttribute(StringDecoder.DecodeString(136178), "") != "";

                // A c_Sequence attribute has precedence over the list and text settings: the
                // column becomes a clickable image whose click starts record creation through
                // OnActionButtonClick.
                if (control.GetIntAttribute("c_Sequence" + i.ToString(), -1) != -1)
                {
                    this.cells[i] = ImageViewFactory.CreateImageView(control.Activity, control.MainView, StringDecoder.DecodeString(136215), new EventHandler(this.OnActionButtonClick), true);
                }
                else if (listId == -1 || useTextValue)
                {
                    // Non-invoice columns and text-value columns choose their widget from the
                    // caption and mask; invoice columns without a text value use the fixed
                    // per-index switch further down.
                    if (!(control is InvoiceView) || useTextValue)
                    {
                        if (useTextValue)
                        {
                            this.cells[i] = ViewHelpers.CreateSecondaryLabel(this.owner, AlertLevel.Info);
                            ViewHelpers.SetSize(this.cells[i], labelWidth, labelHeight);
                        }
                        else
                        {
                            // The caption mask selects tick-box, numeric multi-line and other
                            // variants below.
                            string captionMask = control.ReadAttribute("c_fieldCaptionMask" + i.ToString(), "");

                            // Tick-box captions and the masks stdTick, cap and capi create a
                            // labeled editor wired to the amount handlers, so every edit
                            // recomputes the total.
                            if (caption.ToLower().StartsWith("txttickbox") || captionMask == "stdTick" || captionMask == "cap" || captionMask == "capi")
                            {
                                // Lookup style when the caption ends with a decoded suffix, or
                                // always for the cap and capi masks.
                                bool isLookupStyle = caption.ToLower().EndsWith(StringDecoder.DecodeString(136280)) || captionMask == "cap" || captionMask == "capi";

                                string prefix = null;
                                // Only capi gets the "~" prefix. SumSelectedValues also treats
                                // capi columns specially: it falls back to
                                // NumericTextBox.DecimalValue when the parsed text is zero or
                                // less.
                                if (captionMask == "capi")
                                {
                                    prefix = "~";
                                }

                                this.cells[i] = ViewHelpers.CreateLabeledEditorWithText(this.owner.OwnerForm.Host, isLookupStyle, prefix);
                                this.AttachAmountHandlers(this.cells[i]);
                            }
                            else if (caption.ToLower().EndsWith("lookup"))
                            {
                                // Lookup captions get a numeric editor limited to 8 characters;
                                // the cast below expects CreateLabeledEditor to return a
                                // NumericTextBox here.
                                this.cells[i] = ViewHelpers.CreateLabeledEditor(this.owner.OwnerForm.Host, true);

                                ViewHelpers.SetTextBoxMaxLength((NumericTextBox)this.cells[i], 8);
                                // The paired check box is created only when c_Dropdown is set and
                                // the owner grants permission. It gets 30% of the column's weight
                                // during layout, and SaveCell stores its state.
                                if (control.GetBoolAttribute("c_Dropdown", false))
                                {
                                    if (control.HasPermission())
                                    {
                                        Android.Widget.CheckBox dropdownCheckBox = ViewHelpers.CreateCheckBox(this.owner.OwnerForm.Host);
                                        this.checkBoxes.Add(i, dropdownCheckBox);
                                    }
                                }
                            }
                            else if (control.GetBoolAttribute("c_Multiline" + i.ToString(), false))
                            {
                                // A c_Multiline column becomes a check box, and the owner records
                                // it as its selected column.
                                this.cells[i] = ViewHelpers.CreateCheckBox(this.owner.OwnerForm.Host);

                                this.owner.SetSelectedColumn(i);
                            }
                            else
                            {
                                this.cells[i] = ViewHelpers.InflateTextBox(this.owner.OwnerForm.Host);
                                // Only in the owner named subform_saf_index does a focus change on
                                // a plain text box raise ValueChanged.
                                if (this.owner.Name == "subform_saf_index")
                                {
                                    ViewHelpers.BindFocusChange(this.cells[i], new System.EventHandler<Android.Views.View.FocusChangeEventArgs>(this.OnChanged));
                                }

                                if (captionMask.StartsWith("txtNumeric"))
                                {
                                    // The digits after "txtNumeric" give the minimum number of
                                    // lines. For example "txtNumeric3" gives 3, and the cell is
                                    // later made 3 × StoredIntSetting tall; missing or unparsable
                                    // digits give 1.
                                    int lines = ViewHelpers.ParseIntOrDefault(captionMask.Replace("txtNumeric", ""), 1);
                                    ViewHelpers.ApplyMinLines((nornedex.Android.UI.TextBox)this.cells[i], lines);
                                    lineCounts[i] = lines;
                                }
                            }

                            // Column 0 reads its context list from c_ListID; other columns read a
                            // decoded attribute name followed by the column index.
                            int contextListId = -1;
                            if (i == 0)
                            {
                                contextListId = control.GetIntAttribute("c_ListID", -1);
                            }
                            else
                            {
                                contextListId = control.GetIntAttribute(StringDecoder.DecodeString(136415) + i.ToString(), -1);
                            }

                            // With a context list the cell is wrapped in a ViewHolder for that
                            // list and registered for the activity's context menu; text boxes also
                            // get a hint.
                            if (contextListId != -1)
                            {
                                ViewHolder listHolder = ViewHolder.Create(this.cells[i], contextListId);
                                ((Android.App.Activity)this.owner.Activity).RegisterForContextMenu(this.cells[i]);

                                if (this.cells[i] is nornedex.Android.UI.TextBox)
                                {
                                    ((Android.Widget.TextView)(nornedex.Android.UI.TextBox)this.cells[i]).Hint = "No search results";
                                }
                            }

                            // For lookup captions, losing focus reformats the amount and text
                            // edits recompute the total; the third handler also raises
                            // ValueChanged on every focus change.
                            if (caption.ToLower().EndsWith("lookup"))
                            {
                                ViewHelpers.BindFocusChange(this.cells[i], new System.EventHandler<Android.Views.View.FocusChangeEventArgs>(this.OnLookupFocusChanged));

                                if (this.cells[i] is nornedex.Android.UI.TextBox)
                                {
                                    ViewHelpers.BindTextChanged((nornedex.Android.UI.TextBox)this.cells[i], new System.EventHandler<Android.Text.TextChangedEventArgs>(this.OnLookupTextChanged));
                                }

                                ViewHelpers.BindFocusChange(this.cells[i], new System.EventHandler<Android.Views.View.FocusChangeEventArgs>(this.OnChanged));
                            }
                            else if (caption.ToLower().EndsWith("picklist"))
                            {
                                ViewHelpers.BindFocusChange(this.cells[i], new System.EventHandler<Android.Views.View.FocusChangeEventArgs>(this.OnPicklistFocusChanged));
                            }
                        }
                    }
                    else
                    {
                        // Fixed invoice layout: column 0 is a text box; column 1 is a lookup
                        // editor, or a label with cc-twolines; column 2 is an amount editor; other
                        // columns are labels.
                        switch (i)
                        {
                            case 0:

                                this.cells[i] = ViewHelpers.InflateTextBox(this.owner.OwnerForm.Host);
                                break;
                            case 1:

                                // Without cc-twolines, column 1 gets the same lookup handlers as a
                                // captioned lookup column.
                                if (!control.GetBoolAttribute("cc-twolines", false))
                                {
                                    this.cells[i] = ViewHelpers.CreateLabeledEditor(control.OwnerForm.Host, true);

                                    ViewHelpers.BindFocusChange(this.cells[i], new System.EventHandler<Android.Views.View.FocusChangeEventArgs>(this.OnLookupFocusChanged));
                                    if (this.cells[i] is nornedex.Android.UI.TextBox)
                                    {
                                        ViewHelpers.BindTextChanged((nornedex.Android.UI.TextBox)this.cells[i], new System.EventHandler<Android.Text.TextChangedEventArgs>(this.OnLookupTextChanged));
                                    }
                                }
                                else
                                {
                                    this.cells[i] = ViewHelpers.CreateSecondaryLabel(this.owner, AlertLevel.Info);
                                    ViewHelpers.SetSize(this.cells[i], labelWidth, labelHeight);
                                }

                                break;
                            case 2:

                                // Column 2 is the invoice amount editor; its focus and text
                                // changes recompute the total.
                                this.cells[i] = ViewHelpers.CreateLabeledEditor(control.OwnerForm.Host, false);
                                ViewHelpers.BindFocusChange(this.cells[i], new System.EventHandler<Android.Views.View.FocusChangeEventArgs>(this.OnAmountFocusChanged));
                                this.AttachAmountHandlers(this.cells[i]);
                                break;
                            // Invoice rows reach this case as InvoiceView, so column 5 stays null,
                            // and continue also skips the tab setup at the end of the loop.
                            case 5:

                                if (!(control is InvoiceView))
                                {
                                    this.cells[i] = ViewHelpers.CreateSecondaryLabel(control, AlertLevel.Info);
                                    ViewHelpers.SetSize(this.cells[i], labelWidth, labelHeight);
                                }
                                else
                                {
                                    continue;
                                }

                                break;
                            default:
                                this.cells[i] = ViewHelpers.CreateSecondaryLabel(control, AlertLevel.Info);
                                ViewHelpers.SetSize(this.cells[i], labelWidth, labelHeight);
                                break;
                        }
                    }

                    // Every text box notifies the owner on focus change through the tracked
                    // binding.
                    if (this.cells[i] is nornedex.Android.UI.TextBox)
                    {
                        ViewHelpers.BindFocusChangeTracked(this.cells[i], new System.EventHandler<Android.Views.View.FocusChangeEventArgs>(this.OnTextFocusChanged));
                    }

                    // With c_selectPopulatedLines, numeric boxes select all their text on focus,
                    // so typing replaces the existing value.
                    if (this.cells[i] is NumericTextBox)
                    {
                        if (this.owner.GetBoolAttribute("c_selectPopulatedLines", false))
                        {
                            ((Android.Widget.TextView)this.cells[i]).SetSelectAllOnFocus(true);
                        }
                    }
                }
                else
                {
                    // Combo-box branch: the column has a list id and is not forced to show text.
                    ComboBoxEx comboBox = null;

                    string dataFilter = control.ReadAttribute("c_DataFilter", "");
                    // Only column 0 with a non-empty c_DataFilter gets an XML-driven combo with
                    // buttons; all other combo columns get a plain ComboBoxEx.
                    if (i == 0)
                    {
                        if (!string.IsNullOrEmpty(dataFilter))
                        {
                            XmlElement optionsXml = ComboBoxWithButtons.BuildOptionsXml(control);
                            // List id -6 selects a command built for the current user; any other
                            // id builds a command filtered by that list.
                            SqliteCommand command = listId == -6 ? nornedex.General.Forms.ConfiguredApplication.Instance.Store.ConfigStore.CreateUserCommand(nornedex.General.Forms.ConfiguredApplication.Instance.CurrentUser.UserId) : nornedex.General.Forms.ConfiguredApplication.Instance.Store.ConfigStore.CreateFilteredCommand(listId);
                            this.cells[i] = ViewHelpers.CreateXmlView(control, command, optionsXml, DrawFlags.Standard, listId);
                            comboBox = ((ComboBoxWithButtons)this.cells[i]).ComboBox;

                            // A "NONE" filter replaces the list id with -11. The local variable
                            // changes as well, so the fill and create-new calls below also use
                            // -11.
                            if (dataFilter == "NONE")
                            {
                                listId = -11;
                            }

                            comboBox.ListIdInUse = listId;
                        }
                        else
                        {
                            this.cells[i] = ViewHelpers.CreateComboBox((Android.App.Activity)control.OwnerForm.Host, DrawFlags.Standard);
                            comboBox = (nornedex.General.Forms.ComboBoxEx)this.cells[i];

                        }
                    }
                    else
                    {
                        this.cells[i] = ViewHelpers.CreateComboBox((Android.App.Activity)control.OwnerForm.Host, DrawFlags.Standard);
                        comboBox = (nornedex.General.Forms.ComboBoxEx)this.cells[i];
                    }

                    // Items supplied by the owner take precedence; when the owner returns null the
                    // store fills the combo from the list id.
                    System.Collections.ObjectModel.Collection<object> items = control.GetComboItems(i);
                    // The create-new option is added by the owner on the store path and by the
                    // combo itself on the supplied-items path.
                    if (items == null)
                    {
                        control.Application.Store.FillComboBox(comboBox, listId);
                        if (control.GetBoolAttribute("c_enableCreateNew" + i.ToString(), false))
                        {
                            control.AddCreateNewOption(listId, comboBox);
                        }
                    }
                    else
                    {
                        ViewHelpers.SetItems(comboBox, items);
                        if (control.GetBoolAttribute("c_enableCreateNew" + i.ToString(), false))
                        {
                            comboBox.AddCreateNewHandler(listId);
                        }
                    }

                    // The combo is configured with the same c_DataFilter value that was read
                    // above.
                    ViewHelpers.ConfigureComboBox(comboBox, DrawFlags.Standard, control.ReadAttribute("c_DataFilter", ""));
                    // Only the first matching case binds a selection handler. Invoice column 2 and
                    // tick-box captions recompute the total; column 0 and the subform_saf_index
                    // owner raise ValueChanged. The tick-box test here is case-sensitive, unlike
                    // the lowercased tests above.
                    if (control is InvoiceView && i == 2)
                    {
                        ViewHelpers.BindFocusChange(this.cells[i], new System.EventHandler<Android.Views.View.FocusChangeEventArgs>(this.OnAmountFocusChanged));
                        ViewHelpers.BindItemSelected(comboBox, new System.EventHandler<Android.Widget.AdapterView.ItemSelectedEventArgs>(this.OnAmountItemSelected));
                    }
                    else if (caption.StartsWith("txttickbox"))
                    {
                        ViewHelpers.BindItemSelected(comboBox, new System.EventHandler<Android.Widget.AdapterView.ItemSelectedEventArgs>(this.OnAmountItemSelected));
                    }
                    else if (i == 0)
                    {
                        ViewHelpers.BindItemSelected(comboBox, new System.EventHandler<Android.Widget.AdapterView.ItemSelectedEventArgs>(this.OnChanged));
                    }
                    else if (owner.Name == "subform_saf_index")
                    {
                        ViewHelpers.BindItemSelected(comboBox, new System.EventHandler<Android.Widget.AdapterView.ItemSelectedEventArgs>(this.OnChanged));
                    }

                    // If c_PopulateFields contains this caption, its value is split on ';'.
                    // Selecting an item disables this row's container when the value has fewer
                    // than two parts or its second part equals the lowercased item text. For
                    // example, "Status;closed" with the item "Closed" selected disables the row.
                    if (owner.GetAttributeText("c_PopulateFields", "").Contains(caption))
                    {
                        string[] populateOptions = owner.GetAttributeText("c_PopulateFields", "").Split(';');
                        // The cell is copied into a local so the delegate refers to this column's
                        // view, not to whatever the array slot holds later.
                        Android.Views.View selectionCell = this.cells[i];
                        // The handler acts only when the cell itself is a plain ComboBox with a
                        // selection; a ComboBoxWithButtons cell never matches the type test.
                        EventHandler populateHandler = delegate (object sender, EventArgs args)
                        {
                            if (selectionCell is nornedex.Android.UI.ComboBox)
                            {
                                nornedex.Android.UI.ComboBox selectionBox = (nornedex.Android.UI.ComboBox)selectionCell;
                                if (selectionBox.SelectedIndex != -1)
                                {
                                    if (populateOptions.Length < 2 || populateOptions[1] == selectionBox.Items[selectionBox.SelectedIndex].ToString().ToLower())
                                    {
                                        ViewHelpers.DisableViewContainer(this);
                                    }
                                }
                            }
                        };
                        // The EventHandler is adapted to the item-selected signature through its
                        // Invoke method.
                        ViewHelpers.BindItemSelected(comboBox, new System.EventHandler<Android.Widget.AdapterView.ItemSelectedEventArgs>(populateHandler.Invoke));
                    }

                    // Every combo notifies the owner on focus change. InitSimple runs next, and
                    // OnComboItemSelected is bound last, after any branch-specific handlers.
                    ViewHelpers.BindFocusChangeTracked(comboBox, new System.EventHandler<Android.Views.View.FocusChangeEventArgs>(this.OnComboFocusChanged));
                    comboBox.InitSimple(control);

                    ViewHelpers.BindItemSelected(comboBox, new System.EventHandler<Android.Widget.AdapterView.ItemSelectedEventArgs>(this.OnComboItemSelected));
                }

                // Tab handling is first set up against the main view; the row layout repeats it
                // with the row as parent.
                ViewHelpers.ConfigureTab(this.cells[i], control.MainView);
            }

            // Linking pass. Each question value has the form "source:field". Columns whose caption
            // equals the source become the source; with cc-twolines, column 0 is also taken as the
            // source. For example, c_Questions3 = "Product:price" and c_fieldCaption0 = "Product"
            // make column 0 fill column 3.
            if (questionColumns != null)
            {
                IEnumerator enumerator = questionColumns.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        int questionColumn = (int)enumerator.Current;

                        string caption = control.ReadAttribute("c_Questions" + questionColumn.ToString(), "");

                        // Text before the first ':' names the source column by its caption.
                        string sourceCaption = caption.Split(':')[0];
                        for (int i = 0; i < 6; i++)
                        {
                            // Columns whose caption does not match are skipped; with cc-twolines
                            // set, column 0 is still processed.
                            if (!(control.ReadAttribute("c_fieldCaption" + i.ToString(), "") == sourceCaption))
                            {
                                if (!control.GetBoolAttribute("cc-twolines", false) || i != 0)
                                {
                                    continue;
                                }
                            }

                            // Only combo cells can be sources; for a ComboBoxWithButtons the inner
                            // combo gets the handlers.
                            if (this.cells[i] is nornedex.Android.UI.ComboBox || this.cells[i] is ComboBoxWithButtons)
                            {
                                nornedex.Android.UI.ComboBox comboBox;
                                if (this.cells[i] is nornedex.Android.UI.ComboBox)
                                {
                                    comboBox = ((nornedex.Android.UI.ComboBox)this.cells[i]);
                                }
                                else
                                {
                                    comboBox = ((ComboBoxWithButtons)this.cells[i]).ComboBox;
                                }

                                // An empty field part after ':' creates no link.
                                if (!string.IsNullOrEmpty(caption.Split(':')[1]))
                                {
                                    if (this.questionTargets == null)
                                    {
                                        this.questionTargets = new Hashtable();
                                    }

                                    // Storage grows with the number of targets. The first target
                                    // is stored as an int. For a second target, the int becomes an
                                    // ArrayList holding it, and the ArrayList case below appends
                                    // the new one. Targets 3 and then 4 for source 0 give [3, 4].
                                    object targets = this.questionTargets[i];
                                    if (targets == null)
                                    {
                                        this.questionTargets[i] = questionColumn;
                                    }
                                    else if (targets is int)
                                    {
                                        int existing = (int)targets;
                                        targets = new ArrayList();
                                        (targets as ArrayList).Add(existing);

                                        this.questionTargets[i] = targets;
                                    }

                                    // Skipped for a first target, because targets is still null at
                                    // this point.
                                    if (targets is ArrayList)
                                    {
                                        int position = (targets as ArrayList).Add(questionColumn);
                                        this.questionTargets[i] = targets;
                                    }

                                    // Selecting in the source both recomputes the total on focus
                                    // change and fills the question columns through
                                    // OnQuestionSourceSelected.
                                    ViewHelpers.BindFocusChange(comboBox, new System.EventHandler<Android.Views.View.FocusChangeEventArgs>(this.OnAmountFocusChanged));
                                    ViewHelpers.BindItemSelected(comboBox, new System.EventHandler<Android.Widget.AdapterView.ItemSelectedEventArgs>(this.OnQuestionSourceSelected));
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Disposes the enumerator if it supports IDisposable, the same as foreach
                    // does.
                    System.IDisposable disposable = enumerator as System.IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }

            // The memento flag changes both the insertion index of the row and which cells are
            // moved out of it.
            bool allowMementoSave = XmlHelper.GetBoolAttribute(this.owner.Element, "c_AllowMementoSave", false);

            Android.Widget.LinearLayout row = new Android.Widget.LinearLayout(this.owner.Activity);
            row.Orientation = Android.Widget.Orientation.Horizontal;
            row.SetVerticalGravity(Android.Views.GravityFlags.Center);

            // The insertion index scales the existing row count by 3 with memento and a sixth
            // cell, by 2 with only one of them, and by 1 otherwise. It is then offset by
            // OptionsLayoutIndex + 1. For example, 2 rows with both flags give 6, and with
            // OptionsLayoutIndex 4 the row goes in at 11.
            int rowIndex = (this.owner.Rows != null ? this.owner.Rows.Count : 0);
            // The length test is always true here because the array is created with six slots.
            bool hasSixthCell = this.cells.GetLength(0) == 6 && this.cells[5] != null;

            if (allowMementoSave)
            {
                if (hasSixthCell)
                {
                    rowIndex = 3 * rowIndex;
                }
                else
                {
                    rowIndex = 2 * rowIndex;
                }
            }
            else if (hasSixthCell)
            {
                rowIndex = 2 * rowIndex;
            }

            // The row is inserted into the owner's main view at the computed position.
            ViewHelpers.AddViewToParent(row, this.owner.MainView, rowIndex + this.owner.OptionsLayoutIndex + 1);

            {
                // With a sixth cell only columns 0–4 go into the row, because column 5 is moved
                // out below.
                var cellCount = !hasSixthCell ? this.cells.GetLength(0) : 5;
                for (var i = 0; i < cellCount; i++)
                {
                    Android.Views.View cell = this.cells[i];
                    if (cell != null)
                    {
                        // Column widths act as layout weights out of the row's WeightSum of 100.
                        int columnWidth = this.owner.GetColumnWidth(i);

                        ViewHelpers.ConfigureTab(cell, row);

                        float weight = columnWidth;

                        if (cell is Android.Widget.TextView)
                        {
                            ((Android.Widget.TextView)cell).Gravity = Android.Views.GravityFlags.CenterVertical | Android.Views.GravityFlags.Left;
                        }

                        // A paired check box gets 30% of the column weight and the cell keeps 60%.
                        // A width of 40 gives the cell 24 and the box 12, and 4 stays unused.
                        if (this.checkBoxes.ContainsKey(i))
                        {
                            Android.Views.View checkBox = this.checkBoxes[i];
                            ViewHelpers.ConfigureTab(checkBox, row);

                            // Both weights come from the original column width, so the check box
                            // weight must be computed before the cell weight is reduced.
                            float checkBoxWeight = 0.3f * weight;
                            weight = 0.6f * weight;

                            if (checkBox is Android.Widget.TextView)
                            {
                                ((Android.Widget.TextView)checkBox).Gravity = Android.Views.GravityFlags.CenterVertical | Android.Views.GravityFlags.Left;
                            }

                            checkBox.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(0, nornedex.General.Forms.ConfiguredApplication.theApp.StoredIntSetting, checkBoxWeight);
                        }

                        // Width 0 lets the weight set the width. The height is StoredIntSetting
                        // times the column's line count.
                        cell.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(0, nornedex.General.Forms.ConfiguredApplication.theApp.StoredIntSetting * lineCounts[i], weight);
                    }
                }
            }

            // A fixed sum of 100 makes each weight a percentage of the row width, so weights that
            // add up to less leave space empty.
            row.WeightSum = 100;

            // With memento and a sixth cell, column 5 moves just after the row. With memento
            // alone, column 0 moves just before the row at full width, and an invisible spacer of
            // column 0's width takes its place so the remaining cells stay aligned.
            if (allowMementoSave)
            {
                if (hasSixthCell)
                {
                    // Without memento a sixth cell is still moved after the row, in the else-if
                    // branch below.
                    this.MoveLastCell(row);
                }
                else
                {
                    this.MoveFirstCell(row);
                    this.cells[0].LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(-1, nornedex.General.Forms.ConfiguredApplication.theApp.StoredIntSetting);
                    // The spacer is a text box inflated only to take space; it is hidden but still
                    // occupies its width.
                    Android.Views.View spacer = ViewHelpers.InflateTextBox(owner.Activity);
                    ViewHelpers.AddViewToParent(spacer, row, 0);
                    int spacerWidth = this.owner.GetColumnWidth(0);
                    spacer.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(0, nornedex.General.Forms.ConfiguredApplication.theApp.StoredIntSetting, spacerWidth);

                    row.WeightSum = 100;

                    spacer.Visibility = Android.Views.ViewStates.Invisible;
                }
            }
            else if (hasSixthCell)
            {
                this.MoveLastCell(row);
            }
            this.RefreshState(false);

            // Styles each slot in order. Null slots match neither type test but still advance
            // columnIndex, so the index always matches the column.
            int columnIndex = 0;
            foreach (Android.Views.View view in this.Cells)
            {
                // The attribute map is rebuilt for each cell, and the c_default styles of one
                // column are added only to that cell's map.
                Dictionary<string, string> attributes = this.owner.Item.BuildAttributeMap(this.owner);
                Dictionary<string, string> xml_answers = attributes ?? new Dictionary<string, string>();
                // Column-specific default styles are merged from c_default followed by the column
                // index.
                if (!string.IsNullOrEmpty(control.ReadAttribute("c_default" + columnIndex.ToString(), "")))
                {
                    Storage.StyleParser.AddStyles(xml_answers, control.ReadAttribute("c_default" + columnIndex.ToString(), ""));
                }

                // Margins are fixed at 50 for every cell.
                ControlNode.LayoutMargins margins = new ControlNode.LayoutMargins(50f, 50f);

                // Editable text gets styles with an empty class name; other text views use the
                // "textboxgroup_header" class. EditText is tested first because it derives from
                // TextView.
                if (view is Android.Widget.EditText)
                {
                    this.owner.Item.ApplyStyles(view as Android.Widget.TextView, xml_answers, "", margins);
                }
                else if (view is Android.Widget.TextView)
                {
                    this.owner.Item.ApplyStyles(view as Android.Widget.TextView, xml_answers, "textboxgroup_header", margins);
                }

                columnIndex++;
            }
        }

        /// <summary>
        /// True once SetHighlight has locked the highlight.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return this.locked;
            }
        }

        /// <summary>
        /// Paired check boxes keyed by column index; the same dictionary instance is returned, not
        /// a copy.
        /// </summary>
        public Dictionary<int, Android.Views.View> CheckBoxes
        {
            get
            {
                return this.checkBoxes;
            }
        }

        /// <summary>
        /// Per-view item tags; SetTag creates the table on first use, so this can be null.
        /// </summary>
        public Hashtable Tags
        {
            get
            {
                return this.tags;
            }
            set
            {
                this.tags = value;
            }
        }

        /// <summary>
        /// Highlighting shows column 5. Switching from false to true also refreshes the combo
        /// selections and moves focus into the row.
        /// </summary>
        public bool IsHighlighted
        {
            get
            {
                return this.highlighted;
            }
            // Setting the same value again still reapplies column 5's visibility but skips the
            // refresh and the row selection.
            set
            {
                bool changed = false;
                // True only when the new value differs from the current one.
                if (value == !this.highlighted)
                {
                    changed = true;
                }

                this.highlighted = value;
                // Always true because the array has six slots; it guards the direct index of
                // column 5.
                if (this.cells.Length == 6)
                {
                    if (this.cells[5] != null)
                    {
                        ViewHelpers.SetViewVisible(this.cells[5], this.highlighted);
                    }

                    // On a switch to highlighted, every combo re-applies its selection, which can
                    // fill question columns again.
                    if (changed && this.highlighted)
                    {
                        this.RefreshState(true);
                        bool focused = false;
                        // Focus is checked on all cells; the first text box gets focus only when
                        // no cell already has it.
                        foreach (Android.Views.View view in this.cells)
                        {
                            if (view != null && ViewHelpers.HasViewFocus(view))
                            {
                                focused = true;
                            }

                            nornedex.Android.UI.ComboBox comboBox = view as nornedex.Android.UI.ComboBox;
                            if (comboBox == null)
                            {
                                ComboBoxWithButtons buttonsBox = view as ComboBoxWithButtons;
                                if (buttonsBox != null)
                                {
                                    comboBox = buttonsBox.ComboBox;
                                }
                            }

                            if (comboBox != null)
                            {
                                this.ApplyComboSelection(comboBox, true);
                            }
                        }

                        if (!focused)
                        {
                            this.FocusFirstTextBox();
                        }
                    }
                }

                // The parent of cell 0 is treated as the row and marked Selected to match the
                // highlight; when that parent is not a LinearLayout nothing is marked.
                if (changed)
                {
                    Android.Widget.LinearLayout row = this.cells[0].Parent as Android.Widget.LinearLayout;
                    if (row != null)
                    {
                        row.Selected = this.highlighted;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no tag table exists or the view has no tag.
        /// </summary>
        private object GetTag(Android.Views.View view)
        {
            if (this.tags != null)
            {
                return this.tags[view];
            }

            return null;
        }

        /// <summary>
        /// Takes the selected ConfigEntry as currentItem, then fills the linked question columns.
        /// Nothing happens for non-ConfigEntry items, when apply is false, or while
        /// suppressSelection is set.
        /// </summary>
        private void ApplyComboSelection(nornedex.Android.UI.ComboBox comboBox, bool apply)
        {
            object selected = ViewHelpers.GetSelectedItem(comboBox);
            // Non-short-circuit &: both operands are always evaluated, with the same result as &&
            // here.
            if (selected is ConfigEntry & apply)
            {
                if (!this.suppressSelection)
                {
                    // -1 means there was no previous item.
                    int previousId = -1;
                    if (this.currentItem != null)
                    {
                        previousId = ((ConfigEntry)this.currentItem).Id;
                    }

                    this.currentItem = selected;
                    ConfigEntry entry = (ConfigEntry)selected;
                    if (entry.Id != -1)
                    {
                        // The entry id is resolved through Identity, and the question columns are
                        // filled only when the result differs from the previous item's id. For
                        // example, previous id 7 and a new id resolving to 12, with targets [3,
                        // 4], fill columns 3 and 4 for item 12.
                        int itemId = nornedex.General.Forms.ConfiguredApplication.Instance.Store.ConfigStore.Identity(entry.Id);
                        if (previousId != itemId && this.questionTargets != null)
                        {
                            // Works for both a plain combo cell and the inner combo of a
                            // ComboBoxWithButtons, because IndexOfCell also matches contained
                            // views.
                            int index = this.IndexOfCell(comboBox);
                            if (index != -1)
                            {
                                object targets = this.questionTargets[index];
                                // A single target returns straight after filling it; a list fills
                                // each target in order.
                                if (targets is int)
                                {
                                    this.ApplyQuestion((int)targets, itemId);
                                    return;
                                }

                                if (targets is ArrayList)
                                {
                                    foreach (int target in (ArrayList)targets)
                                    {
                                        this.ApplyQuestion(target, itemId);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disables every cell tree and the paired check boxes. The cell array becomes null, so
        /// Total, FilterCells, saving and layout members must not run afterwards; the check box
        /// dictionary is kept.
        /// </summary>
        public void ReleaseCells()
        {
            foreach (Android.Views.View view in this.Cells)
            {
                ViewHelpers.DisableViewTree(view);
            }

            // Cleared after the loop, because the loop itself reads the array.
            this.cells = null;
            if (this.checkBoxes != null)
            {
                foreach (KeyValuePair<int, Android.Views.View> pair in this.checkBoxes)
                {
                    ViewHelpers.DisableViewTree(pair.Value);
                }
            }
        }

        /// <summary>
        /// The row is visible when the filter is empty, or when any cell's text contains the
        /// filter, ignoring case. For example, "ab" matches "xAbc". All six cells then get that
        /// visibility.
        /// </summary>
        internal bool FilterCells(string filter)
        {
            bool visible = false;
            // With an empty filter the first pass sets visible, so the row shows even if every
            // cell is empty.
            for (int index = 0; index < this.cells.Length; index++)
            {
                string text = this.GetCellText(index);
                if (!string.IsNullOrEmpty(filter))
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        continue;
                    }

                    if (text.ToLower().IndexOf(filter.ToLower()) == -1)
                    {
                        continue;
                    }
                }

                visible = true;
                break;
            }

            // Visibility is set on all slots, including those without a view.
            for (int index = 0; index < this.cells.Length; index++)
            {
                ViewHelpers.SetViewVisible(this.cells[index], visible);
            }

            return visible;
        }

        /// <summary>
        /// Offset 0 places cell 0 just before the row in the main view.
        /// </summary>
        private void MoveFirstCell(Android.Widget.LinearLayout row)
        {
            this.MoveCell(row, 0, 0);
        }

        /// <summary>
        /// Offset 1 places column 5 just after the row.
        /// </summary>
        private void MoveLastCell(Android.Widget.LinearLayout row)
        {
            this.MoveCell(row, 5, 1);
        }

        /// <summary>
        /// Takes a cell out of the row and re-adds it directly to the owner's main view next to the
        /// row; a null slot is left alone.
        /// </summary>
        private void MoveCell(Android.Widget.LinearLayout row, int index, int offset)
        {
            Android.Views.View cell = this.cells[index];
            if (cell != null)
            {
                ViewHelpers.RemoveFromParent(cell);
                // The row's index is read after the cell is removed, so the offset is relative to
                // the row's current place.
                int position = ((Android.Views.ViewGroup)this.owner.MainView).IndexOfChild(row) + offset;
                ViewHelpers.AddViewToParent(cell, this.owner.MainView, position);
                if (cell is Android.Widget.TextView)
                {
                    ((Android.Widget.TextView)cell).Gravity = Android.Views.GravityFlags.CenterVertical | Android.Views.GravityFlags.Left;
                }
            }
        }

        /// <summary>
        /// Used for tick-box editors and the invoice amount: focus change recomputes the total, and
        /// text edits in text boxes normalize and recompute it.
        /// </summary>
        private void AttachAmountHandlers(Android.Views.View view)
        {
            ViewHelpers.BindFocusChange(view, new System.EventHandler<Android.Views.View.FocusChangeEventArgs>(this.OnAmountFocusChanged));
            if (view is nornedex.Android.UI.TextBox)
            {
                ViewHelpers.BindTextChanged((nornedex.Android.UI.TextBox)view, new System.EventHandler<Android.Text.TextChangedEventArgs>(this.OnAmountTextChanged));
            }
        }

        /// <summary>
        /// Focus changes on text boxes only notify the owner.
        /// </summary>
        private void OnTextFocusChanged(object sender, Android.Views.View.FocusChangeEventArgs e)
        {
            this.NotifyOwner();
        }

        /// <summary>
        /// While the owner is inactive, a selection in the last row activates the owner, unless
        /// some later cell in this row is an IFormHost. Selections in other rows then do nothing.
        /// When the owner is active the row refreshes and focuses its first text box.
        /// </summary>
        private void OnComboItemSelected(object sender, EventArgs e)
        {
            // An inactive owner returns here whether or not it was just activated, so the refresh
            // and focus below do not run for this selection.
            if (!this.owner.IsActive)
            {
                if (this.owner.Rows.IndexOf(this) == this.owner.Rows.Count - 1)
                {
                    // If the sender is not in this row, IndexOfCell gives -1 and the scan starts
                    // at column 0.
                    for (int index = this.IndexOfCell(sender as Android.Views.View) + 1; index < this.cells.Length; index++)
                    {
                        if (this.cells[index] is IFormHost)
                        {
                            return;
                        }
                    }

                    this.owner.IsActive = true;
                }

                return;
            }

            this.RefreshState(true);
            this.FocusFirstTextBox();
        }

        /// <summary>
        /// Colors the parent of cell 0 through the helper; with lockHighlight true, later calls are
        /// ignored.
        /// </summary>
        public void SetHighlight(Android.Graphics.Color color, bool lockHighlight)
        {
            if (!this.locked)
            {
                // Cell 0 must exist, because the parent is read from it.
                ViewHelpers.SetBackgroundColorIfEmpty(ViewHelpers.GetParentView(this.Cells[0]), color);
                this.locked = lockHighlight;
            }
        }

        private void RefreshState(bool force)
        {
        }

        public Guid NodeGuid
        {
            get
            {
                return this.nodeGuid;
            }
            set
            {
                this.nodeGuid = value;
            }
        }

        /// <summary>
        /// Finds the clicked column and its c_Sequence. It then reads this row's stored XML for
        /// that column and starts record creation with the selected node and Guid, or with null and
        /// Guid.Empty when nothing is stored.
        /// </summary>
        private void OnActionButtonClick(object sender, EventArgs e)
        {
            this.activeButton = sender as ActionButton;
            if (this.activeButton != null)
            {
                // The button must be one of this row's cells; clicks from elsewhere are ignored.
                int index = this.IndexOfCell(this.activeButton);
                if (index != -1)
                {
                    int sequence = this.owner.GetIntAttribute("c_Sequence" + index.ToString(), -1);
                    if (sequence != -1)
                    {
                        // Reset first, so a column without stored XML never reuses the Guid of an
                        // earlier click.
                        this.nodeGuid = Guid.Empty;
                        // Stored values are looked up by this row's position in the owner's rows
                        // and by the column.
                        XmlElement stored = this.owner.GetStoredValue(this.owner.Rows.IndexOf(this), index) as XmlElement;
                        XmlElement node = null;
                        ViewHelpers.LogInfo(StringDecoder.DecodeString(135445));
                        if (stored != null)
                        {
                            ViewHelpers.LogInfo(StringDecoder.DecodeString(135484) + stored.OuterXml);
                            node = (XmlElement)stored.SelectSingleNode(StringDecoder.DecodeString(109557));
                            // The attribute text must be a valid Guid string, otherwise the Guid
                            // constructor throws.
                            this.nodeGuid = new Guid(node.GetAttribute(StringDecoder.DecodeString(135505)));
                        }

                        // The owner and button are registered as the source before the record is
                        // created.
                        nornedex.General.Forms.ConfiguredApplication.theApp.SetInvokingNuggetSource(owner, this.activeButton);
                        nornedex.General.Forms.ConfiguredApplication.Instance.CreateRecord(this.owner.Activity, sequence, true, node, this.nodeGuid, Tier.Tier3, this.owner.Layout.ContextId);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the column whose cell is the view or contains it, such as the inner combo of a
        /// ComboBoxWithButtons; the first match wins and -1 means no match.
        /// </summary>
        private int IndexOfCell(Android.Views.View view)
        {
            for (int index = 0; index < this.cells.GetLength(0); index++)
            {
                if (this.cells[index] == view)
                {
                    return index;
                }

                // Containment is checked per slot, after the identity test has failed for that
                // slot.
                if (ViewHelpers.ContainsView(this.cells[index], view))
                {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>
        /// Combo focus changes only notify the owner.
        /// </summary>
        private void OnComboFocusChanged(object sender, EventArgs e)
        {
            this.NotifyOwner();
        }

        /// <summary>
        /// Gives focus to the lowest-indexed text box, if there is one.
        /// </summary>
        private void FocusFirstTextBox()
        {
            for (int index = 0; index < this.cells.GetLength(0); index++)
            {
                if (this.cells[index] is nornedex.Android.UI.TextBox)
                {
                    ViewHelpers.RequestFocusIfPresent(this.cells[index]);
                    return;
                }
            }
        }

        /// <summary>
        /// Scaling is delegated to the owner.
        /// </summary>
        private int ScaleWidth(int value)
        {
            return this.owner.ScaleWidth(value);
        }

        private int ScaleHeight(int value)
        {
            return this.owner.ScaleHeight(value);
        }

        /// <summary>
        /// Fills question columns from a source combo, but only when its selection is not already
        /// the current item, so reselecting the same entry does nothing.
        /// </summary>
        private void OnQuestionSourceSelected(object sender, EventArgs e)
        {
            nornedex.Android.UI.ComboBox comboBox = (nornedex.Android.UI.ComboBox)sender;
            // Reference comparison: a different object with the same content still counts as a
            // change.
            if (ViewHelpers.GetSelectedItem(comboBox) != this.currentItem)
            {
                this.NotifyOwner();
                this.ApplyComboSelection(comboBox, true);
            }
        }

        /// <summary>
        /// Formats the value that a question column shows for an item. Reads c_Questions for the
        /// column and, only when it contains a decoded marker, picks a lookup by the field after
        /// ':'. Returns "" when the marker is missing or a numeric lookup gives -1.
        /// </summary>
        public static string FormatCellValue(OptionGroupControl control, int questionIndex, int itemId)
        {
            string question = control.ReadAttribute("c_Questions" + questionIndex.ToString(), "");
            string result = "";
            // Without the marker the question is ignored and the result stays empty.
            if (question.IndexOf(StringDecoder.DecodeString(4050)) != -1)
            {
                // The field part must exist, because index 1 of the split is read.
                string field = question.Split(':')[1];
                int value = -1;
                decimal amount;
                // Numeric store values are treated as hundredths where they are divided by 100;
                // 1250 becomes 12.5 before formatting. For invoices this field is formatted the
                // same way, and for other owners it is shown unscaled, so 1250 stays "1250".
                if (field == StringDecoder.DecodeString(67932))
                {
                    value = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetItemValue(itemId);
                    if (value != -1)
                    {
                        if (control is InvoiceView)
                        {
                            amount = value / 100m;
                            result = amount.ToString(StringDecoder.DecodeString(94708));
                        }
                        else
                        {
                            result = value.ToString();
                        }
                    }
                }
                else if (field == StringDecoder.DecodeString(135520) || field == StringDecoder.DecodeString(135541))
                {
                    // The two fields share one lookup and differ only in the alternate-price flag
                    // passed to GetAdjustedValue.
                    bool alternatePrice = field == StringDecoder.DecodeString(135541);
                    value = nornedex.General.Forms.ConfiguredApplication.Instance.Store.ConfigStore.GetAdjustedValue(itemId, control.Template.SourceId, alternatePrice, control.DefaultSpacing);
                    if (value != -1)
                    {
                        amount = value / 100m;
                        result = amount.ToString(StringDecoder.DecodeString(94708));
                    }
                }
                else if (field == StringDecoder.DecodeString(135574))
                {
                    // The same item value as the first field, but always divided by 100 and
                    // formatted.
                    value = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetItemValue(itemId);
                    if (value != -1)
                    {
                        amount = value / 100m;
                        result = amount.ToString(StringDecoder.DecodeString(94708));
                    }
                }
                else if (field == StringDecoder.DecodeString(135601))
                {
                    // This field combines the item's own value with three values looked up on the
                    // resolved id, one of them keyed with the current user's name, into one
                    // decoded format string.
                    result = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetItemValue(itemId, field);
                    int resolvedId = nornedex.General.Forms.ConfiguredApplication.Instance.Store.ConfigStore.Identity(itemId);
                    string first = nornedex.General.Forms.ConfiguredApplication.Instance.Store.ConfigStore.GetItemValue(resolvedId, StringDecoder.DecodeString(135618) + nornedex.General.Forms.ConfiguredApplication.Instance.CurrentUser.Username);
                    string second = nornedex.General.Forms.ConfiguredApplication.Instance.Store.ConfigStore.GetItemValue(resolvedId, StringDecoder.DecodeString(135629));
                    string third = nornedex.General.Forms.ConfiguredApplication.Instance.Store.ConfigStore.GetItemValue(resolvedId, StringDecoder.DecodeString(135642));
                    result = string.Format(StringDecoder.DecodeString(135655), new object[] { result, first, second, third });
                }
                else
                {
                    result = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetItemValue(itemId, field);
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the formatted value into a question column, tags the cell with the item id,
        /// adjusts its height, then updates the total.
        /// </summary>
        private void ApplyQuestion(int questionIndex, int itemId)
        {
            string text = FormatCellValue(this.owner, questionIndex, itemId);
            Android.Views.View cell = this.cells[questionIndex];
            bool update = true;
            object tag = this.GetTag(cell);
            string currentText = ViewHelpers.GetViewText(cell);
            // Text typed by the user is kept. A text box with text and no tag, or with a tag equal
            // to this item, is not overwritten. Tag 12 with text "3" survives reselecting item 12,
            // but item 15 replaces it.
            bool tagMatches = tag == null || (tag is int && (int)tag == itemId);
            bool hasText = !string.IsNullOrEmpty(currentText);
            // Non-short-circuit &: both sides are evaluated, with the same result as && here.
            if (cell is nornedex.Android.UI.TextBox && tagMatches & hasText)
            {
                update = false;
            }

            if (update)
            {
                ViewHelpers.SetViewText(cell, text);
            }

            if (cell is nornedex.Android.UI.TextBox)
            {
                this.SetTag(cell, itemId);
            }

            // Column 5 is skipped because LayoutCells positions and sizes it separately.
            if (questionIndex < 5)
            {
                this.FitCellHeight(cell);
            }

            // The total is recomputed after every filled question, because a filled column can be
            // one of the marked columns.
            this.UpdateTotal();
            this.RefreshState(true);
        }

        /// <summary>
        /// Creates the tag table on first use and replaces any earlier tag for the view.
        /// </summary>
        private void SetTag(Android.Views.View view, int itemId)
        {
            if (this.tags == null)
            {
                this.tags = new Hashtable();
            }

            nornedex.General.Forms.ConfiguredApplication.Instance.ReplaceEntry(this.tags, view, itemId);
        }

        /// <summary>
        /// Grows the view's minimum height to the measured text height, but never shrinks it, then
        /// reports the view's current width to the owner.
        /// </summary>
        private void FitCellHeight(Android.Views.View view)
        {
            float height = Annotation.TextMeasurer.MeasureViewInActivity((Android.App.Activity)this.owner.OwnerForm.Host, view, ViewHelpers.GetViewText(view)).Height;
            // Measured height 52 on a 40-high view sets a minimum of 52; a 60-high view keeps its
            // height.
            if (view.Height < height)
            {
                ViewHelpers.SetMinimumHeight(view, (int)height);
            }

            this.owner.SetViewWidth(view, view.Width);
        }

        /// <summary>
        /// Writes Total into the result cell and raises ValueChanged only when the total differs
        /// from the last one written; the messages are logged either way.
        /// </summary>
        private void UpdateTotal()
        {
            decimal total = this.Total;
            ViewHelpers.LogInfo(StringDecoder.DecodeString(135760) + total.ToString() + StringDecoder.DecodeString(135795) + this.lastTotal.ToString());
            // Equal totals change nothing, which keeps repeated handler calls from raising
            // ValueChanged again.
            if (total != this.lastTotal)
            {
                // Invoices show the total in column index 4. Other owners use KeyColumnIndex, or
                // show it nowhere when that is -1, but the event and the stored total still
                // update.
                if (this.owner is InvoiceView)
                {
                    ViewHelpers.SetViewText(this.cells[4], total.ToString(StringDecoder.DecodeString(94708)));
                    this.FitCellHeight(this.cells[4]);
                }
                else if (this.owner.KeyColumnIndex != -1)
                {
                    ViewHelpers.SetViewText(this.cells[this.owner.KeyColumnIndex], total.ToString(StringDecoder.DecodeString(94708)));
                    this.FitCellHeight(this.cells[this.owner.KeyColumnIndex]);
                }

                ViewHelpers.LogInfo(StringDecoder.DecodeString(135802) + total.ToString() + StringDecoder.DecodeString(135795) + this.lastTotal.ToString());
                // Raised before lastTotal is updated, so handlers still see the old value in that
                // field.
                this.RaiseValueChanged();
                this.lastTotal = total;
            }

            ViewHelpers.LogInfo(StringDecoder.DecodeString(135859) + total.ToString() + StringDecoder.DecodeString(135795) + this.lastTotal.ToString());
        }

        /// <summary>
        /// Marks an error when the amount is below the minimum price of the item chosen in column
        /// 0, and paints that cell's parent red, or the accent color otherwise. ValueChanged is
        /// raised only when the error state changes.
        /// </summary>
        public void ValidateInput()
        {
            bool previousError = this.hasError;
            this.hasError = false;
            string amountText = this.GetAmountText();
            // Checked only when column 0 is an IFormHost. Otherwise hasError stays false, which
            // can itself clear an earlier error.
            if (this.Cells[0] is IFormHost)
            {
                string result = ((IFormHost)this.Cells[0]).GetComboBoxEx().GetStringResult();
                if (!string.IsNullOrEmpty(amountText) && !string.IsNullOrEmpty(result))
                {
                    if (result != StringDecoder.DecodeString(2701))
                    {
                        if (!result.StartsWith(StringDecoder.DecodeString(69831)))
                        {
                            // Reached only after the two decoded exclusions; the result must then
                            // be an integer string, because int.Parse throws otherwise.
                            int itemId = int.Parse(result);
                            decimal minimum = nornedex.General.Forms.ConfiguredApplication.Instance.Store.ConfigStore.GetMinimumPrice(itemId, this.owner.Template.SourceId, this.owner.DefaultSpacing);
                            // Parse failures count as 0, so an amount that is not a number would
                            // be below any positive minimum, but GetAmountText already returns
                            // only parseable text.
                            if (ViewHelpers.ParseDecimalInCulture(amountText, decimal.Zero, null) < minimum)
                            {
                                this.hasError = true;
                            }

                            // The background is set only when a check ran, so it keeps its last
                            // color when validation is skipped.
                            ViewHelpers.SetBackgroundColor((Android.Views.View)this.Cells[0].Parent, this.hasError ? Android.Graphics.Color.Red : ViewHelpers.GetAccentColorFromHost(this.owner.Activity));
                        }
                    }
                }
            }

            // Comparing with the saved state avoids raising the event on every call.
            if (this.hasError != previousError)
            {
                this.RaiseValueChanged();
            }
        }

        /// <summary>
        /// Reflects the last ValidateInput result.
        /// </summary>
        public bool HasError
        {
            get
            {
                return this.hasError;
            }
        }

        /// <summary>
        /// Returns an integer for a column. Combo cells give the store value of the selected entry.
        /// Other cells give their text parsed as an integer, or as a date when it contains a
        /// decoded marker. Empty cells and entries with id -1 give -1.
        /// </summary>
        public int GetSelectedIndex(int columnIndex)
        {
            nornedex.Android.UI.ComboBox comboBox = this.cells[columnIndex] as nornedex.Android.UI.ComboBox;
            if (comboBox == null)
            {
                ComboBoxWithButtons buttonsBox = this.cells[columnIndex] as ComboBoxWithButtons;
                if (buttonsBox != null)
                {
                    comboBox = buttonsBox.ComboBox;
                }
                else
                {
                    Android.Views.View view = this.cells[columnIndex];
                    if (view != null)
                    {
                        string text = ViewHelpers.GetViewText(view);
                        if (!string.IsNullOrEmpty(text))
                        {
                            // int.TryParse writes 0 when it fails, so non-numeric text returns 0,
                            // not the initial -1.
                            if (!text.Contains(StringDecoder.DecodeString(4050)))
                            {
                                int parsed = -1;
                                int.TryParse(text, out parsed);
                                return parsed;
                            }

                            // Text with the marker is handed to DateFormatter and its result
                            // returned as is.
                            return DateFormatter.ParseDate(text);
                        }
                    }
                }
            }

            // Reached for combo cells and for empty or missing non-combo cells.
            if (comboBox != null)
            {
                object selected = ViewHelpers.GetSelectedEntry(comboBox);
                if (selected != null && selected is ConfigEntry)
                {
                    ConfigEntry entry = (ConfigEntry)selected;
                    if (entry.Id != -1)
                    {
                        // The value comes from the store for the entry id, not from the entry's
                        // position in the list.
                        return nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetItemValue(entry.Id);
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Decimal counterpart of GetSelectedIndex. Text containing the marker is not parsed, and
        /// those cells fall through to -1.
        /// </summary>
        public decimal GetNumericValue(int columnIndex)
        {
            nornedex.Android.UI.ComboBox comboBox = this.cells[columnIndex] as nornedex.Android.UI.ComboBox;
            if (comboBox == null)
            {
                ComboBoxWithButtons buttonsBox = this.cells[columnIndex] as ComboBoxWithButtons;
                if (buttonsBox != null)
                {
                    comboBox = buttonsBox.ComboBox;
                }
                else
                {
                    Android.Views.View view = this.cells[columnIndex];
                    if (view != null)
                    {
                        string text = ViewHelpers.GetViewText(view);
                        if (!string.IsNullOrEmpty(text))
                        {
                            if (!text.Contains(StringDecoder.DecodeString(4050)))
                            {
                                decimal parsed = decimal.MinusOne;
                                // The helper's result flag is ignored; the out value is returned
                                // whatever it is.
                                ViewHelpers.TryParseDecimal(text, out parsed, null);
                                return parsed;
                            }
                        }
                    }
                }
            }

            if (comboBox != null)
            {
                object selected = ViewHelpers.GetSelectedEntry(comboBox);
                if (selected != null && selected is ConfigEntry)
                {
                    ConfigEntry entry = (ConfigEntry)selected;
                    if (entry.Id != -1)
                    {
                        int value = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetItemValue(entry.Id);
                        // A store value of 0 falls back to parsing the entry's name, e.g. a name
                        // of "2.5" gives 2.5, and a name that is not a number gives 0.
                        if (value == 0)
                        {
                            return ViewHelpers.ParseDecimalOrDefault(entry.Name, decimal.Zero);
                        }

                        return value;
                    }
                }
            }

            // -1 for empty cells, cells with the marker, no selection or entry id -1.
            return decimal.MinusOne;
        }

        /// <summary>
        /// Returns the cell text as hundredths. Text with a decoded marker is parsed as a decimal,
        /// multiplied by 100 and truncated; other text must be an integer, so "3" gives 300. Empty
        /// text gives 0.
        /// </summary>
        public int GetCellValueHundredths(int columnIndex)
        {
            string text = ViewHelpers.GetViewText(this.cells[columnIndex]);
            if (!string.IsNullOrEmpty(text))
            {
                if (text.IndexOf(StringDecoder.DecodeString(5076)) != -1)
                {
                    return (int)(ViewHelpers.ParseDecimalInCulture(text, decimal.Zero, null) * 100m);
                }

                // int.Parse throws on non-integer text.
                return int.Parse(text) * 100;
            }

            return 0;
        }

        /// <summary>
        /// Owner notification comes before the total update.
        /// </summary>
        private void OnAmountFocusChanged(object sender, Android.Views.View.FocusChangeEventArgs e)
        {
            this.NotifyOwner();
            this.UpdateTotal();
        }

        /// <summary>
        /// The owner receives this row and null event args.
        /// </summary>
        private void NotifyOwner()
        {
            this.owner.OnRowValueChanged(this, null);
        }

        /// <summary>
        /// Reacts only in columns 2 and 3, and only when the selection differs from secondItem or
        /// thirdItem. Those fields are never updated here, so each later selection that differs
        /// from them also counts.
        /// </summary>
        private void OnAmountItemSelected(object sender, EventArgs e)
        {
            nornedex.Android.UI.ComboBox comboBox = (nornedex.Android.UI.ComboBox)sender;
            int index = this.IndexOfCell(comboBox);
            // && binds tighter than ||, so each column index is paired with its own baseline.
            if (index == 2 && ViewHelpers.GetSelectedItem(comboBox) != this.secondItem || index == 3 && ViewHelpers.GetSelectedItem(comboBox) != this.thirdItem)
            {
                this.NotifyOwner();
                this.UpdateTotal();
                // ValueChanged is raised here even when UpdateTotal found no change in the total.
                this.RaiseValueChanged();
            }
        }

        /// <summary>
        /// Raises ValueChanged for the row, whatever the sender.
        /// </summary>
        private void OnChanged(object sender, EventArgs e)
        {
            this.RaiseValueChanged();
        }

        /// <summary>
        /// No-op when nothing is subscribed.
        /// </summary>
        private void RaiseValueChanged()
        {
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, null);
            }
        }

        /// <summary>
        /// Returns the amount column's text only when it parses as a decimal, otherwise "", so
        /// callers can treat "" as no amount.
        /// </summary>
        private string GetAmountText()
        {
            int index = this.GetAmountColumnIndex();
            if (index != -1)
            {
                string text = ViewHelpers.GetViewText(this.cells[index]);
                if (!string.IsNullOrEmpty(text))
                {
                    decimal parsed;
                    if (ViewHelpers.TryParseDecimal(text, out parsed, null))
                    {
                        return text;
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// The owner's NameColumnIndex wins. Otherwise column 1 is used, except for non-invoice
        /// owners whose column 1 name is empty or equals a decoded value, which get -1.
        /// </summary>
        private int GetAmountColumnIndex()
        {
            int index = this.owner.NameColumnIndex;
            // Invoices always fall back to column 1.
            if (index == -1)
            {
                int fallback = defaultAmountColumn;
                if (!(this.owner is InvoiceView))
                {
                    string key = OptionGroupControl.GetColumnName(this.owner.Element, fallback);
                    if (string.IsNullOrEmpty(key) || key == StringDecoder.DecodeString(135896))
                    {
                        return -1;
                    }
                }

                index = fallback;
            }

            return index;
        }

        /// <summary>
        /// Reformat on focus change only, so the text is not rewritten while the user types.
        /// </summary>
        private void OnLookupFocusChanged(object sender, Android.Views.View.FocusChangeEventArgs e)
        {
            this.NormalizeAmount(true);
        }

        /// <summary>
        /// Text edits in lookup cells recompute the total without reformatting.
        /// </summary>
        private void OnLookupTextChanged(object sender, EventArgs e)
        {
            this.NormalizeAmount(false);
        }

        /// <summary>
        /// Amount editors recompute the total on every edit.
        /// </summary>
        private void OnAmountTextChanged(object sender, EventArgs e)
        {
            this.NormalizeAmount(false);
        }

        /// <summary>
        /// With reformat set, the valid amount text is rewritten in the decoded number format if it
        /// differs. The total is recomputed in every case, including for empty or invalid amounts.
        /// </summary>
        private void NormalizeAmount(bool reformat)
        {
            string text = this.GetAmountText();
            if (!string.IsNullOrEmpty(text))
            {
                int index = this.GetAmountColumnIndex();
                // Non-short-circuit &; GetAmountText returning text already implies the index is
                // not -1.
                if (!(index == -1) & reformat)
                {
                    decimal amount = ViewHelpers.ParseDecimalInCulture(text, decimal.Zero, null);
                    // The text is written only when it differs, so rewriting it cannot change it
                    // again.
                    if (ViewHelpers.GetViewText(this.cells[index]) != amount.ToString(StringDecoder.DecodeString(94708)))
                    {
                        ViewHelpers.SetViewText(this.cells[index], amount.ToString(StringDecoder.DecodeString(94708)));
                    }
                }
            }

            this.UpdateTotal();
        }

        /// <summary>
        /// Picklist columns only raise ValueChanged.
        /// </summary>
        private void OnPicklistFocusChanged(object sender, Android.Views.View.FocusChangeEventArgs e)
        {
            this.RaiseValueChanged();
        }

        /// <summary>
        /// Amount × sum of the owner's marked columns when the column 2 cell exists. For example,
        /// amount 3 with marked values 2.5 and 4 gives 19.5; an empty amount gives 0. Without that
        /// cell, the amount alone is used when NameColumnIndex is set, and 0 otherwise.
        /// </summary>
        public decimal Total
        {
            get
            {
                string text = this.GetAmountText();
                // Existence of the multiplier cell alone picks the formula; its own value is not
                // read here.
                if (this.cells[amountMultiplierColumn] != null)
                {
                    decimal amount = decimal.Zero;
                    if (!string.IsNullOrEmpty(text))
                    {
                        amount = ViewHelpers.ParseDecimalInCulture(text, decimal.Zero, null);
                    }

                    // With no marked columns, or only non-positive values, the sum is 0 and so is
                    // the total.
                    return amount * this.SumSelectedValues(this.owner.MarkedColumns);
                }

                // The plain amount is used only when the owner defines a name column.
                if (this.owner.NameColumnIndex != -1)
                {
                    return ViewHelpers.ParseDecimalOrDefault(text, decimal.Zero);
                }

                return decimal.Zero;
            }
        }

        public Android.Views.View[] Cells
        {
            get
            {
                return this.cells;
            }
        }

        /// <summary>
        /// Places the first five cells side by side at top, each centered vertically on the
        /// tallest. When highlighted, column 5 goes below cell 0 and spans the row's width.
        /// </summary>
        public void LayoutCells(HostViewBase host, int top)
        {
            int left = 0;
            int maxHeight = 0;
            // The first pass finds the tallest cell; heights 40 and 30 give the 30-high cell an
            // offset of 5.
            for (int index = 0; index < 5; index++)
            {
                if (this.cells[index] != null)
                {
                    if (this.cells[index].Height > maxHeight)
                    {
                        maxHeight = this.cells[index].Height;
                    }
                }
            }

            for (int index = 0; index < 5; index++)
            {
                if (this.cells[index] != null)
                {
                    ViewHelpers.SetPosition(this.cells[index], left, top + (maxHeight - this.cells[index].Height) / 2);
                    // Zero-width cells do not advance left, so they add no spacing.
                    if (this.cells[index].Width > 0)
                    {
                        left += this.cells[index].Width + Layout.HorizontalSpacing;
                    }
                }
            }

            // Column 5's minimum width is the row width without the trailing spacing, and it sits
            // one vertical spacing below cell 0.
            if (this.IsHighlighted && this.cells[5] != null)
            {
                ViewHelpers.SetMinimumWidth(this.cells[5], left - Layout.HorizontalSpacing);
                top = this.cells[0].Bottom + Layout.VerticalSpacing;
                ViewHelpers.SetPosition(this.cells[5], 0, top);
            }
        }

        /// <summary>
        /// When highlighted, the distance from cell 0's top to the lowest bottom among the cells,
        /// which includes column 5. Otherwise the tallest single cell. Zero when the array is
        /// empty.
        /// </summary>
        public int ContentHeight
        {
            get
            {
                if (this.cells.Length != 0)
                {
                    int height = 0;
                    // This path reads cells[0].Top, so cell 0 must exist when the row is
                    // highlighted.
                    if (this.IsHighlighted)
                    {
                        for (int index = 0; index < this.cells.Length; index++)
                        {
                            Android.Views.View view = this.cells[this.cells.Length - 1 - index];
                            if (view != null)
                            {
                                if (view.Bottom - this.cells[0].Top > height)
                                {
                                    height = view.Bottom - this.cells[0].Top;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Only heights are compared, not positions, so column 5 counts here too if
                        // it exists.
                        for (int index = 0; index < this.cells.Length; index++)
                        {
                            if (this.cells[index] != null)
                            {
                                if (this.cells[index].Height > height)
                                {
                                    height = this.cells[index].Height;
                                }
                            }
                        }
                    }

                    return height;
                }

                return 0;
            }
        }

        /// <summary>
        /// Lowest bottom among the cells; column 5 counts only while the row is highlighted.
        /// </summary>
        public int ContentBottom
        {
            get
            {
                if (this.cells.Length != 0)
                {
                    int bottom = 0;
                    for (int index = 0; index < this.cells.Length; index++)
                    {
                        if (this.cells[index] != null)
                        {
                            if (this.cells[index].Bottom > bottom)
                            {
                                // Column 5 is excluded when not highlighted, because it is hidden
                                // then.
                                if (this.IsHighlighted || index != 5)
                                {
                                    bottom = this.cells[index].Bottom;
                                }
                            }
                        }
                    }

                    return bottom;
                }

                return 0;
            }
        }

        /// <summary>
        /// Refills the column 0 combo from a list or from the owner's items and can select a value
        /// in it; cells that are not combos are left alone.
        /// </summary>
        public void LoadCell(bool fromList, int listId, bool selectValue, string value)
        {
            ViewHelpers.DoNothingFirst();
            // Forces a generation-0 garbage collection before the refill.
            GC.Collect(0);
            nornedex.Android.UI.ComboBox comboBox = this.cells[0] as nornedex.Android.UI.ComboBox;
            if (comboBox == null)
            {
                // For a combo with buttons, the list id also becomes its parameter value and
                // ListIdInUse.
                ComboBoxWithButtons buttonsBox = this.cells[0] as ComboBoxWithButtons;
                if (buttonsBox != null)
                {
                    comboBox = buttonsBox.ComboBox;
                    buttonsBox.SetParameterValue(listId);
                    buttonsBox.ComboBox.ListIdInUse = listId;
                }
            }

            if (comboBox != null)
            {
                // fromList fills from the store by listId; otherwise the owner's items for column
                // 0 are used and listId plays no part in the items.
                if (fromList)
                {
                    this.owner.Application.Store.FillComboBox(comboBox, listId);
                }
                else
                {
                    Collection<object> items = this.owner.GetComboItems(0);
                    ViewHelpers.SetItems(comboBox, items);
                }

                ViewHelpers.ConfigureComboBox(comboBox, DrawFlags.Standard, this.owner.ReadAttribute("c_DataFilter", ""));
                // The value is matched with ConfigEntry.FindIndex; currentItem becomes the matched
                // item, or null without a match.
                if (selectValue)
                {
                    // Set before the text is written so selection events raised by that write skip
                    // ApplyComboSelection, and cleared right after.
                    this.suppressSelection = true;
                    int index = ConfigEntry.FindIndex(ViewHelpers.GetItems(comboBox), value);
                    this.currentItem = null;
                    if (index != -1)
                    {
                        this.currentItem = ViewHelpers.GetItems(comboBox)[index];
                    }

                    ViewHelpers.SetViewText(comboBox, value);
                    this.suppressSelection = false;
                }
            }

            ViewHelpers.DoNothingSecond();
        }

        /// <summary>
        /// Joins "header + separator + text" for each of the owner's columns with a decoded
        /// delimiter, then appends column 5's text without a header when that cell exists.
        /// Action-button columns give a fixed placeholder instead of their XML.
        /// </summary>
        public string SerializedValues
        {
            get
            {
                string result = "";
                for (int index = 0; index < this.owner.ColumnCount; index++)
                {
                    if (!string.IsNullOrEmpty(result))
                    {
                        result += StringDecoder.DecodeString(59);
                    }

                    // Headers are read by index, so the owner's header list must have at least
                    // ColumnCount entries.
                    result = result + this.owner.GetColumnHeaders()[index] + StringDecoder.DecodeString(8908) + this.GetCellTextOrDefault(index, true);
                }

                // Column 5 is appended even when the owner's column count already covers index 5.
                if (this.cells[5] != null)
                {
                    result = result + StringDecoder.DecodeString(59) + this.GetCellTextOrDefault(5, true);
                }

                return result;
            }
        }

        /// <summary>
        /// Display form of a cell's text, not the serialization form.
        /// </summary>
        internal string GetCellText(int columnIndex)
        {
            return this.GetCellTextOrDefault(columnIndex, false);
        }

        /// <summary>
        /// Labels return their original text when it is set, otherwise the visible text. Action
        /// buttons return, when stored XML exists, a decoded placeholder for serialization or a
        /// value read from that XML; without stored XML they return null. Other cells return their
        /// view text.
        /// </summary>
        internal string GetCellTextOrDefault(int columnIndex, bool forSerialization)
        {
            string text = null;
            if (this.Cells[columnIndex] is nornedex.General.Forms.SecondaryNuggetLabel)
            {
                nornedex.General.Forms.SecondaryNuggetLabel label = (nornedex.General.Forms.SecondaryNuggetLabel)this.Cells[columnIndex];
                if (!string.IsNullOrEmpty(label.OriginalText))
                {
                    text = label.OriginalText;
                }
                else
                {
                    text = ViewHelpers.GetViewText(label);
                }
            }
            else if (this.Cells[columnIndex] is ActionButton)
            {
                // Stored values are looked up by this row's index and the column, as in
                // OnActionButtonClick.
                XmlElement stored = this.owner.GetStoredValue(this.owner.Rows.IndexOf(this), columnIndex) as XmlElement;
                if (stored != null)
                {
                    if (forSerialization)
                    {
                        text = StringDecoder.DecodeString(90979);
                    }
                    else
                    {
                        text = stored.SelectSingleNode(StringDecoder.DecodeString(135903)).Value;
                    }
                }
            }
            else
            {
                text = ViewHelpers.GetViewText(this.Cells[columnIndex]);
            }

            return text;
        }

        /// <summary>
        /// Writes one column into the element under its key and reports whether it held something
        /// worth saving. Text other than a decoded empty marker counts, and so does stored
        /// action-button XML. The combo result, a flag attribute and the paired check box state are
        /// written as well.
        /// </summary>
        internal bool SaveCell(XmlElement element, int columnIndex)
        {
            bool saved = false;
            // Invoices use the fixed column key table; other owners take the column name from the
            // owner element.
            string key = this.owner is InvoiceView ? InvoiceView.ColumnKeys[columnIndex] : OptionGroupControl.GetColumnName(this.owner.Element, columnIndex);
            string text = this.GetCellText(columnIndex);
            // The text attribute is written before anything is known about the value, so even an
            // unsaved column sets its key.
            element.SetAttribute(key, text);
            // A non-empty combo result other than a decoded value goes under the key plus a
            // decoded suffix. A result with a decoded prefix also sets a flag attribute, but only
            // when that attribute is missing.
            if (this.Cells[columnIndex] is IFormHost)
            {
                string result = ((IFormHost)this.Cells[columnIndex]).GetComboBoxEx().GetStringResult();
                if (!string.IsNullOrEmpty(result))
                {
                    if (result != StringDecoder.DecodeString(2701))
                    {
                        element.SetAttribute(key + StringDecoder.DecodeString(115655), result);
                        if (result.StartsWith(StringDecoder.DecodeString(69831)))
                        {
                            if (!element.HasAttribute(StringDecoder.DecodeString(96518)))
                            {
                                element.SetAttribute(StringDecoder.DecodeString(96518), StringDecoder.DecodeString(2359));
                            }
                        }
                    }
                }
            }

            // The stored XML of an action button is appended to the element's content. Setting
            // InnerXml re-parses the existing children together with the new XML.
            if (this.Cells[columnIndex] is ActionButton)
            {
                XmlElement stored = this.owner.GetStoredValue(this.owner.Rows.IndexOf(this), columnIndex) as XmlElement;
                ViewHelpers.LogInfo(StringDecoder.DecodeString(135936) + columnIndex.ToString());
                if (stored != null)
                {
                    element.InnerXml += stored.OuterXml;
                    saved = true;
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(135965) + stored.OuterXml);
                }
            }

            // One decoded text value does not count as saved.
            if (!string.IsNullOrEmpty(text))
            {
                if (text != StringDecoder.DecodeString(136000))
                {
                    saved = true;
                    // The pending value is written only for one key under one owner name, and only
                    // when it is non-empty.
                    if (key == StringDecoder.DecodeString(7156))
                    {
                        if (!string.IsNullOrEmpty(this.pendingValue))
                        {
                            if (this.owner.Name == StringDecoder.DecodeString(136009))
                            {
                                element.SetAttribute(StringDecoder.DecodeString(136034), this.pendingValue);
                            }
                        }
                    }
                }
            }

            // The check box state, "True" or "False", is written only for columns that were saved.
            if (saved && this.checkBoxes.ContainsKey(columnIndex))
            {
                Android.Views.View view = this.checkBoxes[columnIndex];
                if (view != null && view is Android.Widget.CheckBox)
                {
                    element.SetAttribute(key + StringDecoder.DecodeString(136049), ((Android.Widget.CheckBox)view).Checked.ToString());
                }
            }

            return saved;
        }

        /// <summary>
        /// Saves every owner column, then NodeValue and the extra attributes. Returns true if any
        /// part held data.
        /// </summary>
        internal bool SaveToXml(XmlElement element)
        {
            bool saved = false;
            // Every column is saved even after one returns true, so all attributes are written.
            for (int index = 0; index < this.owner.ColumnCount; index++)
            {
                if (this.SaveCell(element, index))
                {
                    saved = true;
                }
            }

            // A non-empty node value alone is enough to report the row as saved.
            if (!string.IsNullOrEmpty(this.nodeValue))
            {
                element.SetAttribute(StringDecoder.DecodeString(136068), this.nodeValue);
                saved = true;
            }

            // An existing but empty dictionary adds nothing and does not count as saved.
            if (this.extraAttributes != null)
            {
                if (this.extraAttributes.Count > 0)
                {
                    foreach (KeyValuePair<string, string> pair in this.extraAttributes)
                    {
                        element.SetAttribute(pair.Key, pair.Value);
                    }

                    saved = true;
                }
            }

            return saved;
        }

        /// <summary>
        /// The first value for a name wins unless overwrite is true; the dictionary is created on
        /// first use.
        /// </summary>
        internal void SetExtraAttribute(string name, string value, bool overwrite)
        {
            if (this.extraAttributes == null)
            {
                this.extraAttributes = new Dictionary<string, string>();
            }

            // Removing before adding keeps Add from throwing on a duplicate key.
            if (this.extraAttributes.ContainsKey(name))
            {
                if (!overwrite)
                {
                    return;
                }

                this.extraAttributes.Remove(name);
            }

            this.extraAttributes.Add(name, value);
        }

        /// <summary>
        /// The setter replaces the dictionary outright, and null is accepted.
        /// </summary>
        public Dictionary<string, string> ExtraAttributes
        {
            get
            {
                return this.extraAttributes;
            }
            set
            {
                this.extraAttributes = value;
            }
        }

        /// <summary>
        /// Written by SaveToXml when non-empty.
        /// </summary>
        public string NodeValue
        {
            get
            {
                return this.nodeValue;
            }
            set
            {
                this.nodeValue = value;
            }
        }

        /// <summary>
        /// Sums the positive parsed text of the given columns. A zero or non-numeric value in a
        /// capi column falls back to its NumericTextBox.DecimalValue when that is positive. For
        /// example, "2" plus an empty capi box holding 1.5 gives 3.5. A null collection gives 0.
        /// </summary>
        internal decimal SumSelectedValues(Collection<int> columns)
        {
            decimal sum = decimal.Zero;
            if (columns != null)
            {
                foreach (int column in columns)
                {
                    decimal value = ViewHelpers.ParseDecimalOrDefault(ViewHelpers.GetViewText(this.cells[column]), decimal.Zero);
                    // Negative values are never added, so they cannot reduce the sum.
                    if (value > decimal.Zero)
                    {
                        sum += value;
                    }
                    else if (XmlHelper.ReadAttribute(this.owner.Element, "c_fieldCaptionMask" + column.ToString(), "") == "capi")
                    {
                        // The fallback applies only when the capi cell is actually a
                        // NumericTextBox.
                        NumericTextBox numericBox = this.cells[column] as NumericTextBox;
                        if (numericBox != null)
                        {
                            if (numericBox.DecimalValue > decimal.Zero)
                            {
                                sum += numericBox.DecimalValue;
                            }
                        }
                    }
                }
            }

            return sum;
        }

        /// <summary>
        /// True as soon as any cell satisfies the helper's test, checked in column order.
        /// </summary>
        internal bool HasCheckedCell()
        {
            foreach (Android.Views.View view in this.cells)
            {
                if (ViewHelpers.HasMatchingView(view))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Kept until the next call; SaveCell reads it but never clears it.
        /// </summary>
        internal void SetPendingValue(string value)
        {
            this.pendingValue = value;
        }

        /// <summary>
        /// Exposes the last applied source item; setting it changes which selection
        /// OnQuestionSourceSelected treats as a repeat.
        /// </summary>
        public object CurrentItem
        {
            get
            {
                return this.currentItem;
            }
            set
            {
                this.currentItem = value;
            }
        }

        /// <summary>
        /// Baseline for column 2 selections in OnAmountItemSelected.
        /// </summary>
        public object SecondItem
        {
            get
            {
                return this.secondItem;
            }
            set
            {
                this.secondItem = value;
            }
        }

        /// <summary>
        /// Baseline for column 3 selections in OnAmountItemSelected.
        /// </summary>
        public object ThirdItem
        {
            get
            {
                return this.thirdItem;
            }
            set
            {
                this.thirdItem = value;
            }
        }
    }
}
