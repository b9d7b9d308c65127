/*
 * Builds and manages the views that edit one configuration entry inside a form. The base is a
 * checkbox next to a label showing the entry name. When a configuration flag is set, a secondary
 * group can follow: a key label, a value text box, a combo box, and extra views described by a
 * settings document. Checking the box runs cb_Change, which creates a link label; clicking that
 * link swaps it for a text box. Unchecking removes these views. The ContainerView setter inserts
 * the existing views into the parent, the Bounds setter positions them top to bottom, and every
 * checkbox change notifies the form so it can update its counts.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Android.Views;
using nornedex.General.Forms;
using App.Configuration;
using Storage;
using Annotation;

namespace App
{
    /// <summary>
    /// Most views are created lazily, so each reference field may be null, and the properties below
    /// check for that before reading a view.
    /// </summary>
    public class ValueEditor2
    {
        /// <summary>
        /// Label showing the entry name; clicking it toggles the checkbox the same way clicking the
        /// checkbox does.
        /// </summary>
        private HostView layout;
        private Android.Widget.CheckBox cb;
        /// <summary>
        /// Text box created by resetLabel; it is null while unchecked or while the link label is
        /// still showing.
        /// </summary>
        private nornedex.Android.UI.TextBox textBox;
        /// <summary>
        /// Link label shown after checking, until it is clicked; resetLabel removes it, so at most
        /// one of linkLabel and textBox is kept at a time.
        /// </summary>
        private nornedex.Android.UI.LinkLabel linkLabel;
        private ConfigEntry entry;
        /// <summary>
        /// Read once in the constructor, so a later change to the configuration flag does not
        /// affect an existing editor.
        /// </summary>
        private bool recursiveControl = false;
        /// <summary>
        /// keyLabel, valueCtrl and ratioBar are always created together by resetLabel2, and
        /// cb_Change clears them together.
        /// </summary>
        private HostView keyLabel;
        private nornedex.Android.UI.TextBox valueCtrl;
        private ComboBoxEx ratioBar;
        /// <summary>
        /// Extra views keyed by attribute name, built from a settings document; null unless a
        /// settings id above zero was configured and its document was found.
        /// </summary>
        private Dictionary<string, View> views;
        private ChoiceNugget MyForm;

        /// <summary>
        /// Only the checkbox and the name label are built here; the other views appear later
        /// through cb_Change or the property setters. MyForm.Activity must be an
        /// XmlDocumentActivity, or the cast fails.
        /// </summary>
        public ValueEditor2(ConfigEntry entry, ChoiceNugget F)
        {
            this.MyForm = F;
            this.entry = entry;
            recursiveControl =
                ((XmlDocumentActivity)MyForm.Activity).HandlerContext.Configuration.IsFlagSet(StringDecoder.DecodeString(131059));
            cb = ViewHelpers.CreateCheckBox(MyForm.Activity);
            // The checkbox carries no caption of its own, because the entry name is shown in the
            // separate label.
            cb.Text = "";
            ViewHelpers.SetMinimumWidth(cb, Layout.CheckBoxWidth);
            layout = ViewHelpers.CreateSecondaryLabel(MyForm, AlertLevel.Info);
            ViewHelpers.SetTextViewText(layout, entry.Name);
            cb.Click += new System.EventHandler(cb_Change);
            layout.Click += new System.EventHandler(layout_Click);
        }

        public Dictionary<string, View> ChildViews
        {
            get { return views; }
        }

        public int ItemId
        {
            get { return entry.Id; }
        }

        /// <summary>
        /// True only when a text box exists, its raw text is not empty, and its trimmed text
        /// differs from the name label. For label "Size", " Size " gives false and "Size2" gives
        /// true.
        /// </summary>
        public bool IsModified
        {
            get
            {
                if (textBox != null)
                {
                    string text = ViewHelpers.GetViewText(textBox);
                    if (text != "")
                    {
                        if (text.Trim() != ViewHelpers.GetViewText(layout))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public bool HasSecondaryText
        {
            get
            {
                if (valueCtrl != null)
                {
                    if (!string.IsNullOrEmpty(ViewHelpers.GetViewText(valueCtrl)))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The getter returns trimmed text, or "" when there is no text box. The setter builds a
        /// text box with the value if none exists, which also drops the link label.
        /// </summary>
        public string Text
        {
            get
            {
                if (textBox != null)
                {
                    return ViewHelpers.GetViewText(textBox).Trim();
                }
                return "";
            }
            set
            {
                if (textBox == null)
                {
                    resetLabel(value);
                }
                else
                {
                    textBox.Text = value;
                }
            }
        }

        /// <summary>
        /// Works like Text, but on the secondary value box; setting it with no group present builds
        /// the whole secondary group via resetLabel2.
        /// </summary>
        public string SecondaryText
        {
            get
            {
                if (valueCtrl != null)
                {
                    return ViewHelpers.GetViewText(valueCtrl).Trim();
                }
                return "";
            }
            set
            {
                if (valueCtrl == null)
                {
                    resetLabel2(value);
                }
                else
                {
                    valueCtrl.Text = value;
                }
            }
        }

        /// <summary>
        /// Returns -1 when no combo box exists. The setter builds the secondary group first if
        /// needed, then selects the item whose text matches value.ToString() ignoring case; for
        /// value 5, the item "5" is selected.
        /// </summary>
        public int SelectedItemId
        {
            get
            {
                if (ratioBar != null)
                {
                    return ratioBar.SelectedId();
                }
                return -1;
            }
            set
            {
                if (ratioBar == null)
                {
                    resetLabel2("");
                }
                ratioBar.SelectedIndex
                    = ConfigEntry.FindIndexIgnoreCase(ViewHelpers.GetItems(ratioBar),
                        value.ToString());
            }
        }

        /// <summary>
        /// Returns "" for any view that is neither a text box nor a ComboBoxEx.
        /// </summary>
        public string GetViewValue(View c)
        {
            string strResult = "";
            if (c is nornedex.Android.UI.TextBox)
            {
                strResult = ViewHelpers.GetViewText(c);
            }
            else if (c is ComboBoxEx)
            {
                strResult = ((ComboBoxEx)c).GetStringResult();
            }
            return strResult;
        }

        /// <summary>
        /// Matches the attribute name against the keys of views. It does nothing when views is null
        /// or the name is absent; otherwise it sets the text, or selects the combo item matching
        /// the value ignoring case.
        /// </summary>
        internal void ApplyAttribute(XmlAttribute A)
        {
            if (views != null)
            {
                if (views.ContainsKey(A.Name))
                {
                    View tC = views[A.Name];
                    if (tC is nornedex.Android.UI.TextBox)
                    {
                        ViewHelpers.SetViewText(tC, A.Value);
                    }
                    else if (tC is ComboBoxEx)
                    {
                        ((ComboBoxEx)tC).SelectedIndex = ConfigEntry.FindIndexIgnoreCase(ViewHelpers.GetItems((ComboBoxEx)tC), A.Value);
                    }
                }
            }
        }

        /// <summary>
        /// cb_Change raises at most one of these two events per change, and CheckedChanged takes
        /// precedence.
        /// </summary>
        public event System.EventHandler ValueChanged;
        public event System.EventHandler CheckedChanged;

        /// <summary>
        /// Only cb's Click is wired to cb_Change, so after flipping the state here the handler is
        /// called directly.
        /// </summary>
        private void layout_Click(object sender, System.EventArgs e)
        {
            cb.Checked = !cb.Checked;
            cb_Change(this, null);
        }

        public void Toggle()
        {
            layout_Click(null, null);
        }

        /// <summary>
        /// When checked, it creates and sizes a link label but does not add it to a parent; the
        /// ContainerView setter does that. With the flag set, it also builds an empty secondary
        /// group. When unchecked, it removes whichever of the link label or text box exists.
        /// </summary>
        private void cb_Change(System.Object sender, System.EventArgs e)
        {
            if (cb.Checked == true)
            {
                linkLabel = ViewHelpers.InflateLinkLabel(MyForm.Activity);
                ViewHelpers.SetViewText(linkLabel, ConfiguredApplication.Instance.GetResourceString(2131427429));
                ViewHelpers.SetSize(linkLabel, Layout.FieldWidth, linkLabel.Height);
                linkLabel.Click += new System.EventHandler(doOnFillHandler);
                if (recursiveControl)
                {
                    resetLabel2("");
                }
            }
            else
            {
                if (linkLabel != null)
                {
                    ViewHelpers.RemoveFromParent(linkLabel);
                    linkLabel = null;
                }
                else if (textBox != null)
                {
                    ViewHelpers.RemoveFromParent(textBox);
                    textBox = null;
                }
                // The secondary views and every extra view are removed only when the group was
                // built, and then all references are cleared.
                if (recursiveControl && keyLabel != null)
                {
                    ViewHelpers.RemoveFromParent(keyLabel);
                    keyLabel = null;
                    ViewHelpers.RemoveFromParent(valueCtrl);
                    valueCtrl = null;
                    ViewHelpers.RemoveFromParent(ratioBar);
                    ratioBar = null;
                    if (views != null)
                    {
                        foreach (KeyValuePair<string, View> kvp in views)
                        {
                            ViewHelpers.RemoveFromParent(kvp.Value);
                        }
                        views = null;
                    }
                }
            }
            // If something subscribes to CheckedChanged, ValueChanged is not raised here.
            if (CheckedChanged != null)
            {
                CheckedChanged(this, null);
            }
            else if (ValueChanged != null)
            {
                ValueChanged(this, null);
            }
            // The form is notified for both check and uncheck, whether or not any event was
            // raised.
            MyForm.NotifyCountsChanged();
        }

        /// <summary>
        /// Runs when the link label is clicked. It replaces the link with a text box seeded with
        /// the label text, and raises ValueChanged while that text is still present. Only
        /// afterwards is the box cleared.
        /// </summary>
        private void doOnFillHandler(System.Object sender, System.EventArgs e)
        {
            resetLabel(ViewHelpers.GetTextViewContent(layout));
            textBox.Focus();
            if (ValueChanged != null)
            {
                ValueChanged(this, null);
            }
            ViewHelpers.ClearTextBox(textBox);
        }

        /// <summary>
        /// Places the new text box just below the checkbox row, at twice the field width and twice
        /// its own height, then removes any link label.
        /// </summary>
        private void resetLabel(string stQueryResult)
        {
            textBox = ViewHelpers.InflateTextBox(MyForm.Activity);
            ViewHelpers.SetViewText(textBox, stQueryResult);
            ViewHelpers.SetPosition(textBox, boundaryBoxCaption.X, boundaryBoxCaption.Y);
            ViewHelpers.SetSize(textBox, new Dimensions(2 * Layout.FieldWidth, textBox.Height * 2));
            ViewHelpers.ApplyMinLines(textBox, -1);
            ViewHelpers.LinkViews(textBox, cb);
            if (linkLabel != null)
            {
                ViewHelpers.RemoveFromParent(linkLabel);
                linkLabel = null;
            }
        }

        /// <summary>
        /// Each call replaces keyLabel, valueCtrl, ratioBar and views with new instances.
        /// </summary>
        private void resetLabel2(string value)
        {
            keyLabel = ViewHelpers.CreateSecondaryLabel(MyForm, AlertLevel.Info);
            ViewHelpers.SetTextViewText(keyLabel, ConfiguredApplication.Instance.GetResourceString(2131427387));
            valueCtrl = ViewHelpers.InflateTextBox(MyForm.Activity);
            ViewHelpers.SetViewText(valueCtrl, value);
            ViewHelpers.SetPosition(valueCtrl, boundaryBoxCaption.X, boundaryBoxCaption.Y);
            ViewHelpers.SetSize(valueCtrl, new Dimensions(2 * Layout.FieldWidth, valueCtrl.Height * 2));
            ViewHelpers.ApplyMinLines(valueCtrl, 2);
            ViewHelpers.LinkViews(valueCtrl, cb);
            ratioBar = ViewHelpers.CreateComboBoxWithFlag(MyForm.Activity, true);
            // A list id of -1 skips binding items, but ListIdInUse is still set to that id.
            int iListID = ((XmlDocumentActivity)MyForm.Activity).HandlerContext.Configuration.ReadInt(StringDecoder.DecodeString(130937));
            if (iListID != -1)
            {
                ConfiguredApplication.theApp.Store.BindItems(ratioBar, iListID, null, null, false, -1, false, null, null);
            }
            ratioBar.ListIdInUse = iListID;
            ViewHelpers.LinkViews(ratioBar, cb);
            int iSettingsID = ((XmlDocumentActivity)MyForm.Activity).HandlerContext.Configuration.ReadInt(StringDecoder.DecodeString(130966));
            // Extra views are built only for a positive settings id whose document is found.
            if (iSettingsID > 0)
            {
                SettingsDocument2 doc = SettingsDocument2.FromId(iSettingsID);
                if (doc != null)
                {
                    views = new Dictionary<string, View>();
                    foreach (XmlElement rel in doc.SelectNodes(StringDecoder.DecodeString(114488)))
                    {
                        string sAttrName = XmlHelper.ReadAttribute(rel, StringDecoder.DecodeString(63451));
                        // Elements with no name attribute are kept. Named ones are kept only when
                        // the name starts with the required prefix.
                        if (!string.IsNullOrEmpty(sAttrName))
                        {
                            if (!sAttrName.StartsWith(StringDecoder.DecodeString(93355)))
                            {
                                continue;
                            }
                        }
                        View thisView = null;
                        // The element name decides the view type. A combo box binds its items from
                        // the list id attribute on the element, which defaults to -1.
                        if (rel.Name == StringDecoder.DecodeString(130991))
                        {
                            thisView = ViewHelpers.InflateTextBox(MyForm.Activity);
                        }
                        else if (rel.Name == StringDecoder.DecodeString(62))
                        {
                            thisView = ViewHelpers.CreateComboBoxWithFlag(MyForm.Activity, true);
                            int iComboListID = XmlHelper.GetIntAttribute(rel, StringDecoder.DecodeString(96558), -1);
                            ConfiguredApplication.theApp.Store.BindItems((nornedex.Android.UI.ComboBox)thisView, iComboListID, null, null, false, -1, false, null, null);
                            ((ComboBoxEx)thisView).ListIdInUse = iComboListID;
                        }
                        ViewHelpers.LinkViews(thisView, ratioBar);
                        // Dictionary.Add throws if two kept elements share the same name.
                        views.Add(sAttrName, thisView);
                    }
                }
            }
        }

        /// <summary>
        /// Left edge of the checkbox, just under the taller of the checkbox and the label. With
        /// cb.Bottom 40, layout.Bottom 48 and SmallSpacing 4, Y is 52.
        /// </summary>
        private IntPoint boundaryBoxCaption
        {
            get
            {
                return new IntPoint(cb.Left, bottomElement + Layout.SmallSpacing);
            }
        }

        /// <summary>
        /// Starts below the link label or text box when either exists, else below the checkbox row.
        /// </summary>
        private IntPoint boundaryBoxKey
        {
            get
            {
                return new IntPoint(cb.Left, bottomKeyLabel + Layout.SmallSpacing);
            }
        }

        /// <summary>
        /// A null value detaches the views: the checkbox's parent (the horizontal stack), the link
        /// label, the text box, and the key label's parent. The fields keep their references, so
        /// the views can be inserted again later.
        /// </summary>
        public View ContainerView
        {
            set
            {
                View vParent;

                if (value == null)
                {
                    if (cb != null)
                    {
                        vParent = cb.Parent as View;
                        if (vParent != null)
                        {
                            ViewHelpers.RemoveFromParent(vParent);
                        }
                    }
                    if (linkLabel != null)
                    {
                        ViewHelpers.RemoveFromParent(linkLabel);
                    }
                    if (textBox != null)
                    {
                        ViewHelpers.RemoveFromParent(textBox);
                    }
                    if (keyLabel != null)
                    {
                        vParent = keyLabel.Parent as View;
                        if (vParent != null)
                        {
                            ViewHelpers.RemoveFromParent(vParent);
                        }
                    }
                    return;
                }

                // creation d'un nouveau layout qui pourra contenir la checkbox et le linkLabel
                int index = -1;
                vParent = null;
                if (value != null)
                {
                    vParent = value.Parent as View;
                    // Views go in right after value in its parent. If value sits at index 3, the
                    // checkbox row goes to 4, the link or text box to 5, the vertical group to 6,
                    // and the extra views to 7 onward.
                    index = ViewHelpers.IndexOfView(vParent, value) + 1;
                    MyForm.CreateHorizontalStack(new View[] { cb, layout }, new float[] { 10, 90 }, vParent, index);
                    index++;
                }
                if (value != null)
                {
                    layout.SetMeasuredSize(-1, -1);
                }

                // Mirrors the rule in cb_Change that only one of the link label and the text box
                // exists.
                if (linkLabel != null)
                {
                    ViewHelpers.AddViewToParent(linkLabel, vParent, index);
                    index++;
                }
                else if (textBox != null)
                {
                    ViewHelpers.AddViewToParent(textBox, vParent, index);
                    index++;
                }
                if (recursiveControl && keyLabel != null)
                {
                    MyForm.CreateVerticalStack(new View[] { keyLabel, valueCtrl, ratioBar }, vParent, index);
                    index++;
                    if (views != null)
                    {
                        foreach (View v in views.Values)
                        {
                            ViewHelpers.AddViewToParent(v, vParent, index);
                            index++;
                        }
                    }
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(131006));
                }
            }
        }

        /// <summary>
        /// Sets positions only, without changing sizes. The label sits to the right of the checkbox
        /// plus the margin, and the secondary group starts under the link label or text box.
        /// </summary>
        public IntPoint Bounds
        {
            set
            {
                ViewHelpers.SetPosition(cb, value.X, value.Y);
                ViewHelpers.SetPosition(layout, cb.Right + Layout.Margin, value.Y);
                IntPoint idEdit = boundaryBoxCaption;
                if (linkLabel != null)
                {
                    ViewHelpers.SetPosition(linkLabel, idEdit.X, idEdit.Y);
                }
                else if (textBox != null)
                {
                    ViewHelpers.SetPosition(textBox, idEdit.X, idEdit.Y);
                }
                if (recursiveControl && keyLabel != null)
                {
                    IntPoint idKey = boundaryBoxKey;
                    ViewHelpers.SetPosition(keyLabel, idKey.X, idKey.Y);
                    ViewHelpers.SetPosition(valueCtrl, idKey.X, keyLabel.Bottom + Layout.SmallSpacing);
                    ViewHelpers.SetPosition(ratioBar, idKey.X, valueCtrl.Bottom + Layout.SmallSpacing);
                    if (views != null)
                    {
                        // posY advances by each view's height only, so the gap stays one
                        // SmallSpacing. With ratioBar.Bottom 200, spacing 4 and a first view 30
                        // high, the views land at 204 and then 234.
                        int posY = ratioBar.Bottom;
                        foreach (KeyValuePair<string, View> kvp in views)
                        {
                            ViewHelpers.SetPosition(kvp.Value, idKey.X, posY + Layout.SmallSpacing);
                            posY += kvp.Value.Height;
                        }
                    }
                }
            }
        }

        public int Spacing
        {
            set
            {
            }
        }

        public int Margin
        {
            get { return 0; }
        }

        private int bottomElement
        {
            get
            {
                return Math.Max(cb.Bottom, layout.Bottom);
            }
        }

        private int bottomKeyLabel
        {
            get
            {
                if (linkLabel != null)
                {
                    return linkLabel.Bottom;
                }
                if (textBox != null)
                {
                    return (textBox.Bottom);
                }
                return bottomElement;
            }
        }

        /// <summary>
        /// The setter only changes the checkbox; the views follow only when cb_Change runs, as in
        /// SelectAndRefresh.
        /// </summary>
        public bool IsChecked
        {
            get { return cb.Checked; }
            set { cb.Checked = value; }
        }

        /// <summary>
        /// The getter reads only the checkbox, while the setter enables or disables both the
        /// checkbox and the name label.
        /// </summary>
        public bool IsEnabled
        {
            get { return cb.Enabled; }
            set
            {
                cb.Enabled = value;
                layout.Enabled = value;
            }
        }

        /// <summary>
        /// Runs cb_Change even if the box was already checked, so each call builds a fresh link
        /// label and, with the flag set, a fresh secondary group.
        /// </summary>
        internal void SelectAndRefresh()
        {
            IsChecked = true;
            cb_Change(null, null);
        }
    }
}
