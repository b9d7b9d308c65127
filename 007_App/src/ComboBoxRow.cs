/*
 * A row view that shows a combo box, an optional nested editor and an optional caption label. The
 * caption's text is expanded from a template attribute on the node. Initialize must run first: it
 * stores the node, creates the combo host when asked, binds the first item and, for cell and
 * combobox draw modes, builds the nested editor. A new selection in the combo or an edit in the
 * nested editor reaches ReloadSelection, which looks up the selected record and calls BindValue to
 * rebuild the caption. MeasureHeight and PlaceView then stack the editor (or the combo) and the
 * caption from top to bottom.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Android.Views;
using Android.Widget;
using nornedex.General.Utilities;
using nornedex.General.Forms;
using Storage;
using Annotation;

namespace App
{
    public class ComboBoxRow : LinearLayout
    {
        /// <summary>
        /// Combo host, assigned only when Initialize is called with createCombo true;
        /// ReloadSelection, OnEditorValueChanged and SetResult use it without a null check, so they
        /// need it created.
        /// </summary>
        private IFormHost host;
        /// <summary>
        /// Caption label built by ShowCaption; BindValue detaches it and resets it to null before
        /// building a new one.
        /// </summary>
        public HostView CaptionLabel;
        /// <summary>
        /// Node passed to Initialize; read by binding, caption, layout and change-notification
        /// code.
        /// </summary>
        private TabNode node;
        /// <summary>
        /// Nested editor, created only in the DataGridCell, UserControlCell and Combobox modes for
        /// matching node types; while it is null, most nested-editor methods do nothing.
        /// </summary>
        private ParameterEditorView editor;
        /// <summary>
        /// Style table stored by SetLookupTables and passed to ApplyStyles whenever the caption or
        /// the editor is styled.
        /// </summary>
        private Dictionary<string, string> styles;
        private ControlNode.LayoutMargins margins;

        public ComboBoxRow(Android.Content.Context context) : base(context) { }

        public IFormHost Host { get { return host; } }

        /// <summary>
        /// Null when no host was created, so callers of SetResult depend on createCombo having been
        /// true.
        /// </summary>
        public ComboBoxEx ComboEditor { get { return host == null ? null : host.GetComboBoxEx(); } }

        public ComboBoxWithButtons Binding { get { return host is ComboBoxWithButtons ? (ComboBoxWithButtons)host : null; } }

        /// <summary>
        /// Returns whether a nested editor exists; when it does, the editor is first handed to
        /// RequestFocusIfPresent.
        /// </summary>
        public bool DetachNested()
        {
            if (editor != null)
            {
                ViewHelpers.RequestFocusIfPresent(editor);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Order matters: the host is created before BindValue, and BindValue runs before the
        /// nested editor exists, so its styling step skips the editor on this first bind.
        /// </summary>
        public void Initialize(TabNode tabNode, bool createCombo, ItemRecord2 item, int rowId, DrawFlags mode)
        {
            node = tabNode;
            // With no options XML a plain combo box is built on the owner form's host cast to an
            // Activity; otherwise an XML view is built, where rowId -6 selects the current user's
            // command and any other rowId selects the command for that id. In both cases item
            // selection is wired to ReloadSelection.
            if (createCombo) { XmlElement optionsXml = ComboBoxWithButtons.BuildOptionsXml(tabNode); if (optionsXml == null) host = ViewHelpers.CreateComboBox((Android.App.Activity)tabNode.OwnerForm.Host, mode); else host = ViewHelpers.CreateXmlView(tabNode, rowId == -6 ? ConfiguredApplication.Instance.Store.ConfigStore.CreateUserCommand(ConfiguredApplication.Instance.CurrentUser.UserId) : ConfiguredApplication.Instance.Store.ConfigStore.CreateIdCommand(rowId), optionsXml, mode, rowId); ViewHelpers.BindItemSelected((nornedex.Android.UI.ComboBox)host.GetComboBoxEx(), OnComboItemSelected); ViewHelpers.ConfigureTab(host.MainControl(), (View)this); }
            BindValue(item);
            // Both cell modes build the editor the same way for the two node types; SetCard gets
            // true only in UserControlCell, where the editor is also shown but disabled and made
            // unfocusable. The early return keeps the Combobox branch from running.
            if (mode == DrawFlags.DataGridCell || mode == DrawFlags.UserControlCell) { if (tabNode is ComboOptionControl optionControl) { editor = ViewHelpers.CreateFromContextSource(optionControl); editor.SetCard(optionControl, mode == DrawFlags.UserControlCell); ViewHelpers.ConfigureTab(editor, this); editor.ValueChanged += OnEditorValueChanged; } else if (tabNode is ComboBoxPreference preference) { editor = ViewHelpers.CreateFromContextSource(preference); editor.SetCard(preference, mode == DrawFlags.UserControlCell); ViewHelpers.ConfigureTab(editor, this); editor.ValueChanged += OnEditorValueChanged; } if (mode == DrawFlags.UserControlCell && editor != null) { ViewHelpers.DisableViewTree2(editor); editor.Enabled = editor.Focusable = editor.FocusableInTouchMode = false; } return; }
            // In Combobox mode only a ComboOptionControl node gets an editor, built with the
            // flagged factory and SetCard without the cell flag.
            if (mode == DrawFlags.Combobox) { if (tabNode is ComboOptionControl comboControl) { editor = ViewHelpers.CreateFromContextSourceWithFlag(comboControl); editor.SetCard(comboControl); ViewHelpers.ConfigureTab(editor, this); editor.ValueChanged += OnEditorValueChanged; } }
        }

        internal void PrepareNested() { if (editor != null) editor.ClearIcons(); }

        public void RefreshNested() { if (editor != null) editor.RaiseTextChanged(); }

        /// <summary>
        /// Writes only when both the editor and its ValueTextBox exist; the two log lines bracket
        /// that check.
        /// </summary>
        public void SetCaption(string caption) { ViewHelpers.LogInfo(StringDecoder.DecodeString(113681)); if (editor != null) if (editor.ValueTextBox != null) { ViewHelpers.LogInfo(StringDecoder.DecodeString(113716)); ViewHelpers.SetViewText((View)editor.ValueTextBox, caption); } }

        /// <summary>
        /// Stores the entry's Id as the editor's pending GUID before showing the entry's Name.
        /// </summary>
        public void SetCaption(ChildEntry entry) { ViewHelpers.LogInfo(StringDecoder.DecodeString(113681)); if (editor != null) if (editor.ValueTextBox != null) { ViewHelpers.LogInfo(StringDecoder.DecodeString(113716)); editor.SetPendingGuid(entry.Id); ViewHelpers.SetViewText((View)editor.ValueTextBox, entry.Name); } }

        /// <summary>
        /// Empty string, not null, when there is no editor.
        /// </summary>
        public string NestedText { get { if (editor != null) return editor.Text; return ""; } }

        public void SetNestedCaption(string caption) { if (editor != null) ViewHelpers.SetViewText((View)editor.ValueTextBox, caption); }

        /// <summary>
        /// The size is applied as the text box's maximum length.
        /// </summary>
        public void SetTextSize(int size) { if (editor != null) ViewHelpers.SetTextBoxMaxLength(editor.ValueTextBox, size); }

        /// <summary>
        /// Always returns null, so assigning the result back both detaches the view and clears the
        /// field.
        /// </summary>
        private View RemoveIfAttached(View view) { if (!(view == null)) ViewHelpers.RemoveFromParent(view); return null; }

        /// <summary>
        /// Copies template text and replaces each section enclosed by a pair of marker strings with
        /// a value chosen by the section's prefix or exact text. A section that matches nothing
        /// produces no output. An empty template returns an empty string.
        /// </summary>
        public static string ExpandTemplate(string template, Hashtable values, XmlDocument document)
        {
            var sb = new StringBuilder();
            // Taken once before the loop, so every date token in one call reads from these
            // strings.
            var sDateNow = Misc.FormatDateTime(DateTime.Now);
            var sDateTimeNow = Misc.FormatDateTime(DateTime.Now);
            int start = 0;
            string strDynamicDataStart = StringDecoder.DecodeString(96932);
            int ix2 = 0;
            // After each token, scanning resumes at ix2 + 1.
            for (; start <= template.Length - 1; start = ix2 + 1)
            {
                int ix = template.IndexOf(strDynamicDataStart, start);
                // No further opening marker: the remainder is copied and the loop ends.
                if (ix == -1)
                {
                    if (start == 0)
                    {
                        sb.Append(template);
                        break;
                    }
                    else
                    {
                        sb.Append(template.Substring(start));
                        break;
                    }
                }
                ix2 = template.IndexOf(StringDecoder.DecodeString(96932), ix + 1);
                // Opening marker with no closing one: everything from start onwards, including
                // that marker, is copied verbatim.
                if (ix2 == -1)
                {
                    sb.Append(template.Substring(start));
                    break;
                }
                sb.Append(template.Substring(start, ix - start));

                // The token text lies strictly between the opening marker's end and the closing
                // marker's start.
                string val = template.Substring(ix + strDynamicDataStart.Length, ix2 - ix - strDynamicDataStart.Length);
                // Tokens with this prefix are dropped and produce no output.
                if (val.StartsWith(StringDecoder.DecodeString(75074)))
                {
                    continue;
                }
                // Table and list tokens are rendered by FormXmlProcessor straight into sb, using
                // the XML document.
                if (val.StartsWith(StringDecoder.DecodeString(113767)))
                {
                    FormXmlProcessor.AppendTable(sb, val, document);
                    continue;
                }
                if (val.StartsWith(StringDecoder.DecodeString(113792)))
                {
                    FormXmlProcessor.AppendList(sb, val, document);
                    continue;
                }
                // Within this prefix group the longer prefix treats the rest of the token as a
                // setting key for the current user; an empty key adds nothing. Every other token
                // in the group adds a fixed string.
                if (val.StartsWith(StringDecoder.DecodeString(91903)))
                {
                    if (val.StartsWith(StringDecoder.DecodeString(113819)))
                    {
                        string ix22 = val.Substring(StringDecoder.DecodeString(113819).Length);
                        if (!string.IsNullOrEmpty(ix22))
                        {
                            sb.Append(ConfiguredApplication.Instance.Store.GetSetting(ConfiguredApplication.Instance.CurrentUser.UserId, ix22));
                        }
                    }
                    else
                    {
                        sb.Append(StringDecoder.DecodeString(113838));
                    }
                    continue;
                }
                // For these four prefixes the key is the token minus its first character, for
                // example "Xcode" gives key "code". A missing key, null values or an empty value
                // adds nothing, and non-string values are converted with ToString.
                if (val.StartsWith(StringDecoder.DecodeString(113838)) || val.StartsWith(StringDecoder.DecodeString(73355)) || val.StartsWith(StringDecoder.DecodeString(113841)) || val.StartsWith(StringDecoder.DecodeString(109557)))
                {
                    string cByKey = val.Substring(1);
                    if (!(values == null) && !string.IsNullOrEmpty(cByKey))
                    {
                        string cValue = values[cByKey] as string;
                        if (cValue == null)
                        {
                            if (!(values[cByKey] == null)) cValue = values[cByKey].ToString();
                        }

                        if (!string.IsNullOrEmpty(cValue))
                        {
                            // The first prefix appends the raw value and the quoting prefix wraps
                            // it in quotes. The other two treat the value as a record id unless it
                            // equals one excluded string.
                            if (val.StartsWith(StringDecoder.DecodeString(113838)))
                                sb.Append(cValue);
                            else if (val.StartsWith(StringDecoder.DecodeString(113841)))
                            {
                                if (!string.IsNullOrEmpty(cValue))
                                    sb.Append(Misc.WrapInQuotes(cValue));
                            }
                            else if (cValue != StringDecoder.DecodeString(2701))
                            {
                                // -1 marks a value that did not parse, so a literal "-1" is
                                // handled the same way. For example "17" goes to
                                // GetRecordDescription(17) or GetRecordName(17), depending on the
                                // prefix.
                                int cValueInt = ViewHelpers.ParseIntOrDefault(cValue, -1);
                                if (cValueInt != -1)
                                {
                                    if (val.StartsWith(StringDecoder.DecodeString(109557)))
                                    {
                                        string tv = ConfiguredApplication.theApp.Store.GetRecordDescription(cValueInt);
                                        sb.Append(tv);
                                    }
                                    else
                                    {
                                        string tv = ConfiguredApplication.theApp.Store.GetRecordName(cValueInt);
                                        sb.Append(tv);
                                    }
                                }
                                else
                                {
                                    // Non-numeric values are looked up by code only when they
                                    // start with this prefix; otherwise nothing is appended.
                                    if (cValue.StartsWith(StringDecoder.DecodeString(69831)))
                                        sb.Append(ConfiguredApplication.theApp.Store.GetItemNameByCode(cValue));
                                }
                            }
                        }
                    }
                    continue;
                }
                // Exact-match tokens that the branches above did not handle. The date tokens cut
                // fixed positions (0–4, 0–7, 2–2, 5–2, 8–2) out of the string from
                // Misc.FormatDateTime, so they rely on its layout. A shorter string, or a missing
                // separator for the IndexOf cuts, makes Substring throw
                // ArgumentOutOfRangeException.
                string value = null;
                if (val == StringDecoder.DecodeString(114020))
                {
                    int t = ConfiguredApplication.Instance.CurrentUser.UserId;
                    value = t.ToString();
                }
                else if (val == StringDecoder.DecodeString(114035))
                    value = sDateNow;
                else if (val == StringDecoder.DecodeString(113844) || val == StringDecoder.DecodeString(113895))
                    value = ConfiguredApplication.Instance.CurrentUser.Username;
                else if (val == StringDecoder.DecodeString(114062))
                    value = sDateNow.Substring(0, sDateNow.IndexOf(StringDecoder.DecodeString(114288)));
                else if (val == StringDecoder.DecodeString(113920))
                    value = Misc.FormatDate(Misc.ParseDate(sDateNow));
                else if (val == StringDecoder.DecodeString(114044))
                    value = sDateNow.Substring(0, 4);
                else if (val == StringDecoder.DecodeString(114146))
                    value = sDateNow.Substring(0, 7);
                else if (val == StringDecoder.DecodeString(114157))
                    value = sDateTimeNow.Substring(0, sDateNow.IndexOf(StringDecoder.DecodeString(114288)));
                else if (val == StringDecoder.DecodeString(113945))
                    value = sDateTimeNow;
                else if (val == StringDecoder.DecodeString(113970))
                    value = sDateTimeNow.Substring(0, 4);
                else if (val == StringDecoder.DecodeString(114194))
                    value = sDateTimeNow.Substring(0, 7);
                else if (val == StringDecoder.DecodeString(114221))
                    value = ConfiguredApplication.theApp.AppVersion;
                else if (val == StringDecoder.DecodeString(113995))
                    value = ConfiguredApplication.theApp.ReleaseChannel;
                else if (val == StringDecoder.DecodeString(114254))
                    value = sDateNow.Substring(8, 2);
                else if (val == StringDecoder.DecodeString(114249))
                    value = sDateNow.Substring(5, 2);
                else if (val == StringDecoder.DecodeString(114244))
                    value = sDateNow.Substring(2, 2);
                else if (val == StringDecoder.DecodeString(114125))
                    value = sDateTimeNow.Substring(8, 2);
                else if (val == StringDecoder.DecodeString(114104))
                    value = sDateTimeNow.Substring(5, 2);
                else if (val == StringDecoder.DecodeString(114083))
                    value = sDateTimeNow.Substring(2, 2);
                else if (val == StringDecoder.DecodeString(113861))
                    value = StringDecoder.DecodeString(59);
                else if (val == StringDecoder.DecodeString(113878))
                    value = ConfiguredApplication.Instance.Store.GetSetting(ConfiguredApplication.Instance.CurrentUser.UserId, StringDecoder.DecodeString(114291));
                else if (val == StringDecoder.DecodeString(114259))
                    value = ConfiguredApplication.Instance.Store.GetSetting(ConfiguredApplication.Instance.CurrentUser.UserId, StringDecoder.DecodeString(114308));

                // Tokens left with a null or empty value append nothing.
                if (!string.IsNullOrEmpty(value)) sb.Append(value);
            }
            return sb.ToString();
        }

        /// <summary>
        /// A null item just clears the caption. Otherwise the caption is rebuilt from the item's
        /// properties and document, and then the editor's text box and secondary label are restyled
        /// with the stored styles and margins.
        /// </summary>
        public void BindValue(ItemRecord2 item)
        {
            CaptionLabel = (HostView)RemoveIfAttached(CaptionLabel);

            if (!(item == null)) ShowCaption(item.Properties, item.Document);

            if (!(editor == null))
            {
                node.Item.ApplyStyles(editor.ValueTextBox, styles, "", margins);
                node.Item.ApplyStyles(editor.SecondaryLabel, styles, "", margins);
            }
        }

        /// <summary>
        /// No label is created when the node's template attribute is empty. When the node has a
        /// Layout, its expander is used instead of the static ExpandTemplate, and it also gets the
        /// node's Activity.
        /// </summary>
        private void ShowCaption(Hashtable values, XmlDocument document)
        {
            string sSelectSearchInclude = node.ReadAttribute(StringDecoder.DecodeString(106388), "");
            if (!string.IsNullOrEmpty(sSelectSearchInclude))
            {
                CaptionLabel = ViewHelpers.CreateSecondaryLabel(node, AlertLevel.Severe);
                node.Item.ApplyStyles(CaptionLabel, styles, "", margins);
                string xmlInclude = null;

                if (node.Layout != null) xmlInclude = node.Layout.ExpandTemplate(sSelectSearchInclude, values, node.Activity, document);
                else xmlInclude = ExpandTemplate(sSelectSearchInclude, values, document);

                ViewHelpers.SetViewText(CaptionLabel, xmlInclude);

                // The label is attached to this row through ConfigureTab, and RequestLayout
                // schedules a relayout that includes it.
                ViewHelpers.ConfigureTab(CaptionLabel, this);

                RequestLayout();
            }
        }

        /// <summary>
        /// Runs in this order: forces the combo's index-changed event, reports a click of this row
        /// to the activity, reloads the selection, then tells the owner form the node changed,
        /// passing -1.
        /// </summary>
        private void OnEditorValueChanged(object sender, EventArgs e) { host.GetComboBoxEx().ForceIndexChangedEventForSomeReason(); node.Activity.OnViewClicked(this, null); ReloadSelection(); node.OwnerForm.NotifyChanged(node, -1); }

        private void OnComboItemSelected(object sender, AdapterView.ItemSelectedEventArgs e) => ReloadSelection();

        /// <summary>
        /// Maps the combo's string result to a record. An empty result gives null, which clears the
        /// caption. Values without '-' or with the checked prefix are parsed as integer ids: "42"
        /// gives FindRecordById(42), and "abc" parses to -1 and gives null. Other values go to new
        /// Guid, which throws FormatException when the text is not a GUID.
        /// </summary>
        public void ReloadSelection()
        {
            string sComboValue = host.GetComboBoxEx().GetStringResult();
            ItemRecord2 zcurrentitem = null;
            if (!string.IsNullOrEmpty(sComboValue))
            {
                // When this attribute matches, the lookup uses theApp's store instead of
                // Instance's store.
                bool bIsA = node.ReadAttribute(StringDecoder.DecodeString(96646), "") == StringDecoder.DecodeString(114333);
                if (sComboValue.IndexOf('-') == -1 || sComboValue.StartsWith(StringDecoder.DecodeString(3964)))
                {
                    int sComboValueAsInt = ViewHelpers.ParseIntOrDefault(sComboValue, -1);
                    if (bIsA)
                        zcurrentitem = sComboValueAsInt != -1 ? ConfiguredApplication.theApp.Store.FindRecordById(sComboValueAsInt) : null;
                    else
                        zcurrentitem = sComboValueAsInt != -1 ? ConfiguredApplication.Instance.Store.FindRecordById(sComboValueAsInt) : null;
                }
                else
                {
                    Guid sComboValueAsGuid = new Guid(sComboValue);
                    zcurrentitem = ConfiguredApplication.Instance.Store.FindRecordByGuid(sComboValueAsGuid);
                }
            }
            // Height is read before rebinding, so the node is rebound only for a row that has
            // already been laid out; the cast throws InvalidCastException if the node is not a
            // PickerFieldBase.
            int h = Height;
            BindValue(zcurrentitem);
            if (h != 0)
            {
                ((PickerFieldBase)node).Rebind(node);
            }
        }

        /// <summary>
        /// Sets the minimum width, then resizes the row to its current width and the measured
        /// height.
        /// </summary>
        public void SetLayoutWidth(int width) { ViewHelpers.SetMinimumWidth(this, width); OnLayoutChanged(null); }

        protected void OnLayoutChanged(EventArgs e) => ViewHelpers.SetSize(this, Width, MeasureHeight());

        /// <summary>
        /// Stacks the editor, or the host's main control when there is no editor, at top 0 and
        /// places the caption below it. For example, an editor with Bottom 40 puts the caption at
        /// 40 plus the scaled spacing. With no views the result is 0.
        /// </summary>
        public int MeasureHeight()
        {
            int top = 0;
            if (editor != null)
                top = PlaceView(editor, 0);
            else if (host != null)
                top = PlaceView(host.MainControl(), 0);
            return PlaceView(CaptionLabel, top);
        }

        /// <summary>
        /// A null view leaves top unchanged. Each placed view gets the row's width as its minimum
        /// width, and a HostView also has AnimateToHeight called with the row's Width.
        /// </summary>
        private int PlaceView(View view, int top)
        {
            if (!(view == null))
            {
                ViewHelpers.SetPosition(view, 0, top);
                if (view is HostView) { ViewHelpers.SetMinimumWidth(view, Width); ((HostView)view).AnimateToHeight(Width); }
                else ViewHelpers.SetMinimumWidth(view, Width);
                // The next top is the view's current Bottom plus the row spacing scaled by the
                // node.
                top = view.Bottom + node.ScaleHeight(App.Layout.RowSpacing);
            }
            return top;
        }

        /// <summary>
        /// Only a ComboBoxWithButtons host has its button handlers cleared.
        /// </summary>
        internal void ReloadNested() { if (host is ComboBoxWithButtons) ((ComboBoxWithButtons)host).ClearButtonHandlers(); }

        /// <summary>
        /// Pushes the result into the combo, copies the selected item's text into the editor (empty
        /// string when nothing is selected), then reloads the selection; ComboEditor must be
        /// non-null.
        /// </summary>
        internal void SetResult(string result, bool force) { ComboEditor.SetResult(result, force); if (editor != null) { object cve = ViewHelpers.GetSelectedItem(ComboEditor); string sve = cve != null ? cve.ToString() : ""; editor.ApplyText(sve); } ReloadSelection(); }

        /// <summary>
        /// Requires a nested editor; the applied text is followed by a selection reload.
        /// </summary>
        internal void SetNestedValue(string text) { editor.ApplyText(text); ReloadSelection(); }

        /// <summary>
        /// Stores references only; the new tables take effect on the next BindValue or ShowCaption.
        /// </summary>
        internal void SetLookupTables(Dictionary<string, string> styleTable, ControlNode.LayoutMargins layoutMargins) { styles = styleTable; margins = layoutMargins; }

    }
}
