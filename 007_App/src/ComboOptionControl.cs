/*
 * Hosts a configurable combo box on a form row, built from an XML element whose attributes pick
 * the combo type, the source of its entries and any fields it depends on. The constructors read a
 * combo-type number and pass it to Initialize, which chooses a draw mode and fills the inner
 * ComboBoxRow's editor through the shared store. SetValue, ChangeValue and Reset route new values
 * according to the element's name and attributes, and both ChangeValue and SetValue end in
 * Inner.SetResult. Two code generators derive numeric codes from today's date and write them into
 * the element, and the Select methods pick entries by name, key/value lookup or id.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using Android.Views;
using App.Configuration;
using Storage;
using Annotation;

namespace App
{
    /// <summary>
    /// Form control whose visible widget is the ComboBoxRow held in MainView; Inner casts MainView
    /// on every access, so the base constructor must have placed a ComboBoxRow there.
    /// </summary>
    public class ComboOptionControl : PickerFieldBase, IComboHost, IIndexed, IAmountHolder
    {
        /// <summary>
        /// Set only by ChangeValue; GetValue returns it for elements whose name starts with the
        /// DecodeString(97020) prefix, and it stays null until ChangeValue runs.
        /// </summary>
        private string storedValue;

        /// <summary>
        /// Full constructor: it initializes like the two-argument overload, then registers this
        /// control as a dependent of every field that its matching attributes reference.
        /// </summary>
        public ComboOptionControl(ControlNode owner, XmlElement element, bool option1, bool option2, bool option3) :
            base(owner, element, ViewHelpers.CreateVerticalLayout(owner), true)
        {
            int comboType = GetIntAttribute(StringDecoder.DecodeString(96558), -1);
            Initialize(comboType);
            Collection<string> linkedFields = new Collection<string>();
            // Collects referenced field names from the node set selected by the
            // DecodeString(96827) XPath; only values wrapped in the DecodeString(96927) prefix and
            // DecodeString(96932) suffix count, and anything after the first ':' is dropped.
            IEnumerator attributes = element.SelectNodes(StringDecoder.DecodeString(96827)).GetEnumerator();
            try
            {
                while (attributes.MoveNext())
                {
                    string text = ((XmlAttribute)attributes.Current).Value;
                    if ((!string.IsNullOrEmpty(text)))
                    {
                        if ((text.StartsWith(StringDecoder.DecodeString(96927))))
                        {
                            if ((text.EndsWith(StringDecoder.DecodeString(96932))))
                            {
                                string fieldName = text.Substring(StringDecoder.DecodeString(96927).Length, text.Length - 2).Split(':')[0];
                                if ((!string.IsNullOrEmpty(fieldName)))
                                {
                                    linkedFields.Add(fieldName);
                                }
                            }
                        }
                    }

                }
            }
            finally
            {
                // The non-generic IEnumerator from SelectNodes may or may not be disposable, so it
                // is disposed only when the cast succeeds.
                IDisposable disposable = attributes as IDisposable; if (!object.ReferenceEquals(disposable, null))
                {
                    disposable.Dispose();
                }
            }

            using (IEnumerator<string> fields = linkedFields.GetEnumerator())
            {
                while (fields.MoveNext())
                {
                    string linkedField = fields.Current;
                    string fieldName = linkedField;
                    // A name that still contains the DecodeString(97161) separator is cut down to
                    // the text before its first occurrence.
                    if ((linkedField.IndexOf(StringDecoder.DecodeString(97161)) != -1))
                    {
                        fieldName = fieldName.Split(new string[] { StringDecoder.DecodeString(97161) }, StringSplitOptions.None)[0];

                    }

                    // The lookup uses this control's sibling position and root level, so it finds
                    // the field in the same repeated block. References that are not
                    // UploadFieldBase fields are skipped.
                    UploadFieldBase field = Activity.FindField(fieldName, CountPreviousSiblings(), Root.Level) as UploadFieldBase;
                    if ( !object.ReferenceEquals(field, null))
                    {
                        nornedex.General.Forms.ConfiguredApplication.Instance.Store.RegisterDependency(field, this);
                    }

                }
            }
        }

        /// <summary>
        /// Forces combo type -12, the icon mode that Initialize fills from the store and then
        /// hides.
        /// </summary>
        public ComboOptionControl(ControlNode owner, XmlElement element, bool option1, bool option2) :
            base(owner, element, ViewHelpers.CreateVerticalLayout(owner), true)
        {
            Initialize(-12);
        }

        /// <summary>
        /// Forces combo type -10, the mode whose entries come from the DecodeString(96598) source
        /// attribute.
        /// </summary>
        public ComboOptionControl(ControlNode owner, XmlElement element, bool option1) :
            base(owner, element, ViewHelpers.CreateVerticalLayout(owner), true)
        {
            Initialize(-10);
        }

        public ComboOptionControl(ControlNode owner, XmlElement element) :
            base(owner, element, ViewHelpers.CreateVerticalLayout(owner), true)
        {
            int comboType = GetIntAttribute(StringDecoder.DecodeString(96558), -1);
            Initialize(comboType);

        }

        /// <summary>
        /// Chooses the draw mode and entry source for a combo type. -12 gets the icon mode, and any
        /// other value gets the plain mode. A non-empty DecodeString(96571) attribute overrides
        /// both with the icon-toggle mode.
        /// </summary>
        private void Initialize(int comboType)
        {
            DrawFlags mode = comboType == -12 ? DrawFlags.ComboBoxEx_Icon : DrawFlags.ComboBoxEx;
            if ((!string.IsNullOrEmpty(this.ReadAttribute(StringDecoder.DecodeString(96571), ""))))
            {
                mode = DrawFlags.ComboBoxEx_IconToggle;
            }

            Inner.Initialize(this, true, null, comboType, mode);
            // For -12 the editor is filled and then hidden, and the method returns before any
            // other branch runs.
            if ((comboType == -12))
            {
                nornedex.General.Forms.ConfiguredApplication.Instance.Store.FillComboBox(Inner.ComboEditor, -12, StringDecoder.DecodeString(95447), false, -1);
                ViewHelpers.SetViewVisible((View)Inner.ComboEditor, false);
                return;
            }
            else if ((comboType == -10))
            {
                string source = this.ReadAttribute(StringDecoder.DecodeString(96598), "");
                // A source with the DecodeString(74224) prefix loses its first two characters. The
                // rest names a layout node, whose DecodeString(74677) integer attribute becomes
                // the source. A missing attribute gives "-1".
                if ((source.StartsWith(StringDecoder.DecodeString(74224))))
                {
                    string fieldName = source.Substring(2);
                    source = XmlHelper.GetIntAttribute(Layout.FindNode(fieldName), StringDecoder.DecodeString(74677), -1).ToString();
                }
                else if ((source.StartsWith(StringDecoder.DecodeString(96631))))
                {
                    this.Element.SetAttribute(StringDecoder.DecodeString(96646), StringDecoder.DecodeString(96663));
                    source = CreateDailyCode(source);
                }

                nornedex.General.Forms.ConfiguredApplication.Instance.Store.FillComboBox(Inner.ComboEditor, -10, source, false, -1);
            }
            else
            {
                // Every other type, including -1 when the attribute is absent, is handed to the
                // editor's own general initialization.
                Inner.ComboEditor.InitGeneral(this, comboType);
            }

        }

        /// <summary>
        /// These notification hooks skip silently when no ComboBoxRow is present.
        /// </summary>
        internal void NotifyBeforeLoad()
        {
            if (!object.ReferenceEquals(Inner, null))
            {
                Inner.PrepareNested();
            }

        }

        internal void NotifyAfterLoad()
        {
            if (!object.ReferenceEquals(Inner, null))
            {
                Inner.RefreshNested();
            }

        }

        /// <summary>
        /// keepText is true only when the DecodeString(92910) flag is set and no source attribute
        /// exists; it is passed through to SetResult. The element name then decides the route: one
        /// name always clears the value, and two others send non-empty values to ChangeValue.
        /// </summary>
        public override void SetValue(string value)
        {
            bool keepText = (GetBoolAttribute(StringDecoder.DecodeString(92910), false) && string.IsNullOrEmpty(this.ReadAttribute(StringDecoder.DecodeString(96598), "")));
            if ((this.Element.Name == StringDecoder.DecodeString(96688)))
            {
                value = "";
            }
            else
            {
                if ((this.Element.Name == StringDecoder.DecodeString(96707)))
                {
                    if ((!string.IsNullOrEmpty(value)))
                    {
                        ChangeValue(value);
                        return;
                    }

                }

                if ((this.Element.Name == StringDecoder.DecodeString(96730) && !string.IsNullOrEmpty(value)))
                {
                    // For the DecodeString(96730) element, the value is diverted only when the
                    // DecodeString(96753) flag is off or the row is visible. Otherwise it falls
                    // through to SetResult directly.
                    if (!GetBoolAttribute(StringDecoder.DecodeString(96753), false) || ViewHelpers.IsViewVisible(Inner))
                    {
                        ChangeValue(value);
                        return;
                    }

                }

            }

            Inner.SetResult(value, keepText);
        }

        /// <summary>
        /// On enabling a control with the DecodeString(96753) flag and no current value, it seeds
        /// the value with a decoded prefix plus the last known location. When there is no location,
        /// ?.ToString() yields null and only the prefix is used.
        /// </summary>
        public override void SetEnabledState(bool enabled)
        {
            base.SetEnabledState(enabled);
            if (enabled)
            {
                if (GetBoolAttribute(StringDecoder.DecodeString(96753), false))
                {
                    if (string.IsNullOrEmpty(this.GetValue()))
                    {
                        ChangeValue(StringDecoder.DecodeString(95447) + Activity.GetLastLocation()?.ToString());
                    }

                }

            }

        }

        /// <summary>
        /// Applies a value by storing it, writing it to the DecodeString(93455) attribute,
        /// refilling the editor as type -12 with the value as source, and setting the row result.
        /// </summary>
        public void ChangeValue(string value)
        {
            bool keepText = (GetBoolAttribute(StringDecoder.DecodeString(92910), false) && string.IsNullOrEmpty(this.ReadAttribute(StringDecoder.DecodeString(96598), "")));
            string nestedText = Inner.NestedText;
            // For the two named element kinds, existing nested text blocks the change, so a nested
            // entry is never overwritten here.
            if ((this.Element.Name == StringDecoder.DecodeString(96707) || this.Element.Name == StringDecoder.DecodeString(96730)))
            {
                if ((!string.IsNullOrEmpty(nestedText)))
                {
                    return;
                }

            }

            // The same visibility rule as in SetValue applies. A hidden row with the
            // DecodeString(96753) flag ignores the change.
            if ((this.Element.Name == StringDecoder.DecodeString(96730)))
            {
                if (GetBoolAttribute(StringDecoder.DecodeString(96753), false))
                {
                    if (!ViewHelpers.IsViewVisible(Inner))
                    {
                        return;
                    }

                }

            }

            storedValue = value;
            Element.SetAttribute(StringDecoder.DecodeString(93455), value);
            nornedex.General.Forms.ConfiguredApplication.Instance.Store.FillComboBox(Inner.ComboEditor, -12, value, false, -1);
            Inner.SetResult(value, keepText);
        }

        public void AddEntry(string caption)
        {
            ((ComboBoxRow)this.MainView).SetNestedCaption(caption);
        }

        /// <summary>
        /// Regenerates the weekday code for a source with the DecodeString(96631) prefix. When the
        /// generator returns the source unchanged, the options are not repopulated; otherwise
        /// PopulateOptions runs again and a selection index of -1 clears the value.
        /// </summary>
        public void ValidateSelection()
        {
            bool isSelected = false;
            string source = this.ReadAttribute(StringDecoder.DecodeString(96598), "");
            if ((source.StartsWith(StringDecoder.DecodeString(96631))))
            {
                string previous = source;
                source = this.CreateWeekdayCode(source);
                if ((previous == source))
                {
                    isSelected = true;
                }

            }

            if (!(isSelected))
            {
                PopulateOptions(this);
                if ((source.StartsWith(StringDecoder.DecodeString(96631))))
                {
                    if ((Inner.ComboEditor.SelectedIndex == -1))
                    {
                        SetValue("");
                    }

                }

            }

        }

        /// <summary>
        /// When the DecodeString(96804) attribute is present, Reset selects the first item whose
        /// store columns match every computed filter. If no item matches, it falls back to a
        /// decoded default. Otherwise it behaves like ValidateSelection but uses the daily code.
        /// </summary>
        public void Reset()
        {
            bool isSelected = false;
            string source;
            if ((!string.IsNullOrEmpty(this.ReadAttribute(StringDecoder.DecodeString(96804), ""))))
            {
                string previous = this.GetValue();
                Dictionary<string, string> filters = new Dictionary<string, string>();
                IEnumerator attributes = this.Element.SelectNodes(StringDecoder.DecodeString(96827)).GetEnumerator();
                try
                {
                    while (attributes.MoveNext())
                    {
                        XmlAttribute attribute = (XmlAttribute)attributes.Current;
                        // Each filter key comes from a companion attribute named with the
                        // DecodeString(96906) prefix plus the last character of the expression
                        // attribute's name. Dictionary.Add throws if two attributes yield the same
                        // key.
                        string key = this.ReadAttribute(StringDecoder.DecodeString(96906) + attribute.Name.Substring(attribute.Name.Length - 1), "");
                        if ((!string.IsNullOrEmpty(key)))
                        {
                            string expression = attribute.Value;
                            string result = null;
                            // In a TabbedActivity2, a wrapped expression is split on its suffix,
                            // and the second piece, minus its first character, is read as field
                            // and column joined by DecodeString(4050). The field's value must
                            // parse as an int item id, whose column value becomes the filter
                            // value; otherwise the filter value stays null.
                            if ((Activity is TabbedActivity2))
                            {
                                if ((expression.StartsWith(StringDecoder.DecodeString(96927))))
                                {
                                    if ((expression.EndsWith(StringDecoder.DecodeString(96932))))
                                    {
                                        string reference = expression.Split(new string[] { StringDecoder.DecodeString(96932) }, StringSplitOptions.None)[1].Substring(1);
                                        if ((reference.IndexOf(StringDecoder.DecodeString(4050)) != -1))
                                        {
                                            string[] parts = reference.Split(new string[] { StringDecoder.DecodeString(4050) }, StringSplitOptions.None);
                                            string fieldName = parts[0];
                                            string columnName = parts[1];
                                            string fieldValue = Activity.ReadString(fieldName, CountPreviousSiblings(), Root.Level);
                                            if ((!string.IsNullOrEmpty(fieldValue)))
                                            {
                                                int id = -1;
                                                if ((int.TryParse(fieldValue, out id)))
                                                {
                                                    result = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetItemValue(id, columnName);
                                                }

                                            }

                                        }

                                    }

                                }

                            }
                            else
                            {
                                // Elsewhere the expression is expanded as a template. The layout
                                // depth is set to the sibling position only for this call and then
                                // reset to 0.
                                Hashtable positions = FormXmlProcessor.BuildPositionInfo(this, -1);
                                Layout.SetDepth(CountPreviousSiblings());
                                result = parent.Layout.ExpandTemplate(expression, positions, OwnerForm.Activity as XmlDocumentActivity, null);
                                Layout.SetDepth(0);
                            }

                            filters.Add(key, result);
                        }

                    }
                }
                finally
                {
                    IDisposable disposable = attributes as IDisposable; if (!object.ReferenceEquals(disposable, null))
                    {
                        disposable.Dispose();
                    }
                }

                // Items are compared in list order and the first full match wins. With no filters,
                // or no match, control reaches the default value below.
                if ((filters.Count > 0))
                {
                    using (IEnumerator<object> items = this.Inner.ComboEditor.Items.GetEnumerator())
                    {
                        while (items.MoveNext())
                        {
                            ConfigEntry item = (ConfigEntry)items.Current;
                            bool matches = true;

                            using (Dictionary<string, string>.Enumerator filter = filters.GetEnumerator())
                            {
                                while (filter.MoveNext())
                                {
                                    KeyValuePair<string, string> pair = filter.Current;
                                    if ((nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetItemValue(item.Id, pair.Key) != pair.Value))
                                    {
                                        matches = false;
                                        break;
                                    }

                                }
                            }

                            if ((matches))
                            {
                                SetValue(item.Name.ToString());
                                // A change notification is raised only when the selected name
                                // differs from the value held before Reset.
                                if ((item.Name.ToString() != previous))
                                {
                                    OwnerForm.NotifyChanged(this, 0);
                                }

                                return;
                            }

                        }
                    }
                }

                SetValue(StringDecoder.DecodeString(2701));
                if ((previous != StringDecoder.DecodeString(2701)))
                {
                    OwnerForm.NotifyChanged(this, 0);
                }

                return;
            }

            // Without a filter attribute, only sources with the DecodeString(96631) prefix get a
            // regenerated code.
            source = this.ReadAttribute(StringDecoder.DecodeString(96598), "");
            if ((source.StartsWith(StringDecoder.DecodeString(96631))))
            {
                string previousSource = source;
                source = CreateDailyCode(source);
                if ((previousSource == source))
                {
                    isSelected = true;
                }

            }

            if (!(isSelected))
            {
                PopulateOptions(this);
                if ((source.StartsWith(StringDecoder.DecodeString(96631))))
                {
                    if ((Inner.ComboEditor.SelectedIndex == -1))
                    {
                        SetValue("");
                    }

                }

            }

        }

        /// <summary>
        /// Derives a day-dependent code from the activity's context id and an optional offset
        /// field, shows the pieces in the prefix label, and writes the code to the
        /// DecodeString(93455) attribute. For any other activity type, the input value is written
        /// back unchanged.
        /// </summary>
        private string CreateDailyCode(string value)
        {
            XmlDocumentActivity documentActivity = Activity as XmlDocumentActivity;
            SubDocumentActivity subDocument = Activity as SubDocumentActivity;
            if ((!object.ReferenceEquals(documentActivity, null) || !object.ReferenceEquals(subDocument, null)))
            {
                // The first two characters of the context id are parsed as hexadecimal; for
                // example, "3f" gives 63. An id whose first two characters are not hex makes
                // int.Parse throw.
                int contextNumber = int.Parse((!object.ReferenceEquals(documentActivity, null) ? documentActivity.HandlerContext : subDocument.Document).ContextId.ToString().Substring(0, 2), NumberStyles.HexNumber);
                int offset = 0;
                if ((!object.ReferenceEquals(documentActivity, null)))
                {
                    string offsetText = documentActivity.ReadString(StringDecoder.DecodeString(96935), CountPreviousSiblings(), Root.Level);
                    if ((!string.IsNullOrEmpty(offsetText)))
                    {
                        // A non-numeric offset field leaves offset at 0, because TryParse writes 0
                        // on failure.
                        int.TryParse(offsetText, out offset);
                    }

                }

                // Example: day 15, context 63 and offset 2 give (15*(63+2)+777)*2 = (975+777)*2 =
                // 3504.
                int code = (System.DateTime.Now.Day * (contextNumber + offset) + 777) * 2;
                value = string.Format(StringDecoder.DecodeString(96976), code);
                string label = contextNumber.ToString();
                // The offset is appended to the label only when positive, so a zero offset shows
                // just the context number.
                if ((offset > 0))
                {
                    label = label + StringDecoder.DecodeString(3961) + offset.ToString();
                }

                ViewHelpers.SetViewText((View)PrefixView, GetAttributeText(StringDecoder.DecodeString(68316), "") + StringDecoder.DecodeString(5396) + label);
                if ((!object.ReferenceEquals(documentActivity, null)))
                {
                    // In a document activity, the code is also made to depend on the
                    // DecodeString(96999) option group, when that field exists.
                    OptionGroupControl group = documentActivity.FindField(StringDecoder.DecodeString(96999)) as OptionGroupControl;
                    if (!(group is null))
                    {
                        nornedex.General.Forms.ConfiguredApplication.Instance.Store.RegisterDependency(group, this);
                    }

                }

            }

            this.Element.SetAttribute(StringDecoder.DecodeString(93455), value);
            return value;
        }

        /// <summary>
        /// Like CreateDailyCode, but the base number comes from the activity's DecodeString(75099)
        /// integer, the day of month and the weekday.
        /// </summary>
        private string CreateWeekdayCode(string value)
        {
            LocationActivity activity = Activity;
            if ((!object.ReferenceEquals(activity, null)))
            {
                // Evaluated left to right as ((n*day)*(weekday+1))%255. Example: n=3 on Tuesday
                // the 10th gives 3*10*3=90; the code is then (10*90+777)*2 = 3354.
                int baseNumber = activity.ParseInt(StringDecoder.DecodeString(75099)) * System.DateTime.Now.Day * ((int)System.DateTime.Now.DayOfWeek + 1) % 255;
                int offset = 0;
                int code = (System.DateTime.Now.Day * (baseNumber + offset) + 777) * 2;
                value = string.Format(StringDecoder.DecodeString(96976), code);
                string label = baseNumber.ToString();
                ViewHelpers.SetViewText((View)PrefixView, GetAttributeText(StringDecoder.DecodeString(68316), "") + StringDecoder.DecodeString(5396) + label);
            }

            this.Element.SetAttribute(StringDecoder.DecodeString(93455), value);
            return value;
        }

        public nornedex.General.Forms.ComboBoxEx GetComboBox()
        {
            return Inner.ComboEditor;
        }

        /// <summary>
        /// Focus is reported as taken according to whether the row detaches its nested content.
        /// </summary>
        public override bool TakeFocus()
        {
            return Inner.DetachNested();
        }

        public ComboBoxRow Inner
        {
            get
            {
                return (ComboBoxRow)this.MainView;
            }
        }

        public override XmlElement BuildXml(XmlDocument document)
        {
            XmlElement result = base.BuildXml(document);

            // When the output element's DecodeString(3100) attribute begins with the
            // DecodeString(69831) prefix, a fixed extra attribute is added to it.
            if ((result.GetAttribute(StringDecoder.DecodeString(3100), "").StartsWith(StringDecoder.DecodeString(69831))))
            {
                result.SetAttribute(StringDecoder.DecodeString(96518), StringDecoder.DecodeString(2359));
            }
            return result;
        }

        public override string GetValue()
        {
            if ((this.Element.Name.StartsWith(StringDecoder.DecodeString(97020))))
            {
                return storedValue;
            }

            return Inner.ComboEditor.GetStringResult();
        }

        /// <summary>
        /// The row gets the full width minus a margin on each side; for example, width 300 with
        /// margin 8 gives 284.
        /// </summary>
        public override void LayoutItem(int top, int width)
        {
            Inner.SetLayoutWidth(width - 2 * App.Layout.Margin);
            arrangeCaptionedWidget(top, PrefixView, MainView, width, true);
        }

        internal void Rebind()
        {
            Rebind(this);
        }

        /// <summary>
        /// Nested content is reloaded before the base completion logic runs.
        /// </summary>
        public override void OnBindComplete()
        {
            if (!object.ReferenceEquals(Inner, null))
            {
                Inner.ReloadNested();
            }

            base.OnBindComplete();
        }

        internal void SetHandler(ChildEntry entry)
        {
            ViewHelpers.LogInfo(StringDecoder.DecodeString(97027));
            ComboBoxRow row = MainView as ComboBoxRow;
            if ( !object.ReferenceEquals(row, null))
            {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(97062));
                row.SetCaption(entry);
            }

        }

        /// <summary>
        /// Matches either by case-insensitive name or through ConfigEntry.FindIndex. The resulting
        /// index is assigned even when it is -1, which clears the selection, and the return value
        /// reports whether a match was found.
        /// </summary>
        internal bool SelectByText(string text, bool byText)
        {
            int index = -1;
            if (byText)
            {
                index = ConfigEntry.IndexOfNameIgnoreCase(ViewHelpers.GetItems(Inner.ComboEditor), text);
            }
            else
            {
                index = ConfigEntry.FindIndex(ViewHelpers.GetItems(Inner.ComboEditor), text);
            }

            Inner.ComboEditor.SelectedIndex = index;
            return ! (index == -1);
        }

        internal bool SelectByKeyValue(string section, string key, string value)
        {
            // Items are compared against a string formatted from section, key and value. The loop
            // does not stop at a match, so the last matching item wins, and no match sets index -1
            // with an empty caption.
            string searchKey = string.Format(StringDecoder.DecodeString(97119), section, key, value);
            int index = -1;
            string caption = "";
            foreach (object item in ViewHelpers.GetItems(Inner.ComboEditor))
            {
                if (item is ConfigEntry)
                {
                    if (nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetItemValue(((ConfigEntry)item).Id, StringDecoder.DecodeString(97146)) == searchKey)
                    {
                        index = ViewHelpers.GetItems(Inner.ComboEditor).IndexOf(item);
                        caption = ((ConfigEntry)item).Name;
                    }
                }

            }

            Inner.ComboEditor.SelectedIndex = index;
            Inner.SetCaption(caption);
            return ! (index == -1);
        }

        /// <summary>
        /// Looks up the entry by id. The caption is updated only when an entry is found, while the
        /// selected index is always overwritten.
        /// </summary>
        internal bool SelectByIndex(int id)
        {
            int index = ConfigEntry.FindIndexById(ViewHelpers.GetItems(Inner.ComboEditor), id);
            object item = index >= 0 ? Inner.ComboEditor.Items[index] as ConfigEntry : null;
            Inner.ComboEditor.SelectedIndex = index;
            if ( !object.ReferenceEquals(item, null))
            {
                Inner.SetCaption(((ConfigEntry)item).Name);
            }

            return ! (index == -1);
        }

        /// <summary>
        /// Uses the editor's Score when it is not -1. Otherwise it parses the store's text for the
        /// current value as a decimal, and returns -1 when there is no value or the text does not
        /// parse.
        /// </summary>
        public decimal Amount
        {
            get
            {
                if (Index != -1)
                {
                    return new decimal(Index);
                }

                string value = GetValue();
                if ((!string.IsNullOrEmpty(value)))
                {
                    string amountText = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetValueText(value);
                    decimal amount;
                    if (ViewHelpers.TryParseDecimal(amountText, out amount, null))
                    {
                        return amount;
                    }

                }

                return decimal.MinusOne;
            }
        }

        /// <summary>
        /// Reads the Score of the combo editor directly; Amount treats -1 here as having no score.
        /// </summary>
        public int Index
        {
            get
            {
                return GetComboBox().Score;
            }
        }
    }
}
