/*
 * Defines four picker field types, each built on a view created by ViewHelpers.
 * DelimitedListPreference keeps a list of ChildEntry choices in a ParameterEditorView. It joins
 * them into one value string, splits incoming values on ':', and checks the entry count against a
 * total held by an OptionGroupControl placed just before it among its parent's children.
 * PlaceholderPreference always shows and returns empty text. TextPreference reads flags and
 * delimited name lists from attributes once, and CanContain uses them to accept or reject a node.
 * SimplePreference binds a SeekBarRow and passes text through unchanged.
 */
using Android.Graphics;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using System;
using System.Linq;
using System.Xml;
using nornedex.Android.UI;
using nornedex.Android;
using Storage;
using nornedex.General;
using nornedex.General.Forms;

namespace App
{
    public class DelimitedListPreference : PickerFieldBase, IReportSource
    {
        private ParameterEditorView _cb;
        /// <summary>
        /// Holds the constructor flag, which also chose the view variant that
        /// CreateFromHostWithFlag builds.
        /// </summary>
        private bool _bBoth;

        public DelimitedListPreference(ControlNode _component, System.Xml.XmlElement _xe, bool both)
            : base(_component, _xe, ViewHelpers.CreateFromHostWithFlag(_component.Activity, both), false)
        {
            // MainView comes from the base constructor; the cast requires it to be a
            // ParameterEditorView, and later members use _cb instead of MainView.
            _cb = (ParameterEditorView)(object)MainView;
            _cb.SetCard(this, true);
            ViewHelpers.ConfigureTab(_cb, View);
            _bBoth = both;
        }

        /// <summary>
        /// Returns false only when no editor view is held.
        /// </summary>
        public bool TakeFocus()
        {
            if (_cb != null)
            {
                ViewHelpers.RequestFocusIfPresent(_cb);
                return true;
            }

            return false;
        }

        public override string GetValue()
        {
            string result;
            // A non-empty choice list is joined by name with the decoded separator between
            // entries; e.g. names A, B, C give A, separator, B, separator, C. A null or empty list
            // falls back to the editor's raw text.
            if (_cb.Choices != null)
            {
                if (_cb.Choices.Count > 0)
                {
                    result = "";
                    int nIndex = 0;
                    while (nIndex < _cb.Choices.Count)
                    {
                        ChildEntry lb = _cb.Choices[nIndex];
                        if (nIndex == 0)
                        {
                            result = lb.Name;
                        }
                        else
                        {
                            result += StringDecoder.DecodeString(4050) + lb.Name;
                        }
                        nIndex++;
                    }
                }
                else
                {
                    result = _cb.Text;
                }
            }
            else
            {
                result = _cb.Text;
            }

            // When the attribute is non-empty and the sibling just before this field (this field
            // at index 2 or later) is an OptionGroupControl whose total is 0, the value is
            // replaced by a fixed decoded string, whatever the choices hold.
            if (!string.IsNullOrEmpty(ReadAttribute(StringDecoder.DecodeString(105747), "")))
            {
                int iIndex = Item.Children.IndexOf(this);
                if (iIndex > 1)
                {
                    OptionGroupControl optionGroup = Item.Children[iIndex - 1] as OptionGroupControl;
                    if (optionGroup != null)
                    {
                        int expectedCount = optionGroup.GetIntTotal(StringDecoder.DecodeString(95167));
                        if (expectedCount == 0)
                        {
                            result = StringDecoder.DecodeString(3888);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes one element named after this field, with the value from GetValue in a single
        /// attribute, so the zero-total substitution also reaches the XML.
        /// </summary>
        public override XmlElement BuildXml(XmlDocument document)
        {
            XmlElement element = document.CreateElement(Name);
            element.SetAttribute(StringDecoder.DecodeString(3100), GetValue());
            return element;
        }

        /// <summary>
        /// Rebuilds the choices and the text from a ':'-separated string. Empty segments add no
        /// choice but still count towards the text. Choice names are trimmed, while the text and
        /// FindMatchingViews get the untrimmed segment; e.g. "a: b" gives choices "a" and "b", and
        /// the text "a", separator, " b".
        /// </summary>
        public override void SetValue(string value)
        {
            if (_cb.Choices != null)
            {
                _cb.Choices.Clear();
            }
            if (!string.IsNullOrEmpty(value))
            {
                string[] parts = value.Split(':');

                if (parts.Length > 0)
                {
                    int nIndex = 0;
                    foreach (string lb in parts)
                    {
                        if (!string.IsNullOrEmpty(lb))
                        {
                            _cb.Choices.Add(new ChildEntry(Guid.Empty, lb.Trim()));
                            _cb.FindMatchingViews(lb);
                        }

                        if (nIndex == 0)
                        {
                            _cb.Text = lb;
                        }
                        else
                        {
                            _cb.Text += StringDecoder.DecodeString(68040) + lb;
                        }
                        nIndex++;
                    }
                }
                else
                {
                    _cb.Text = value;
                }
            }
            else
            {
                // A null or empty value is written straight into the text, after any existing
                // choices were cleared.
                _cb.Text = value;
            }
        }

        public TextPair CreateReport()
        {
            // Turns a non-empty message from ValidateCount into a report; otherwise null.
            TextPair report = null;
            string message = ValidateCount();
            if (!string.IsNullOrEmpty(message))
            {
                report = new TextPair();
                report.Name = message;
            }

            return report;
        }
        /// <summary>
        /// Uses the same sibling lookup as GetValue and checks only when the group total is above
        /// 0. It removes the decoded substring, splits on the decoded separator and drops empty
        /// pieces before counting. E.g. a total of 3 with two entries returns a message built from
        /// decoded fragments, 3, 2 and this field's Name. With a total of 0 no message is produced.
        /// </summary>
        private string ValidateCount()
        {
            if (!string.IsNullOrEmpty(ReadAttribute(StringDecoder.DecodeString(105747), "")))
            {
                int iIndex = Item.Children.IndexOf(this);
                if (iIndex > 1)
                {
                    OptionGroupControl optionGroup = Item.Children[iIndex - 1] as OptionGroupControl;
                    if (optionGroup != null)
                    {
                        string valueText = GetValue();
                        int expectedCount = optionGroup.GetIntTotal(StringDecoder.DecodeString(95167));
                        if (expectedCount > 0)
                        {
                            int actualCount = valueText.Replace(StringDecoder.DecodeString(75096), "").Split(new string[] { StringDecoder.DecodeString(59) }, StringSplitOptions.RemoveEmptyEntries).Length;
                            if (expectedCount != actualCount)
                            {
                                return StringDecoder.DecodeString(105786) + expectedCount.ToString() + StringDecoder.DecodeString(105905) + actualCount.ToString() + StringDecoder.DecodeString(105952) + Name + StringDecoder.DecodeString(105967);
                            }
                        }
                    }
                }
            }

            return null;
        }

        public override void OnBindComplete()
        {
            // The base completes first, then the editor's icons are reset.
            base.OnBindComplete();
            if (_cb != null)
            {
                _cb.ResetIcons();
            }
        }
    }

    public class PlaceholderPreference : PickerFieldBase
    {
        public PlaceholderPreference(ControlNode _component, System.Xml.XmlElement _xe)
            : base(_component, _xe, ViewHelpers.CreateSecondaryLabel(_component, AlertLevel.Severe), true)
        {

        }

        /// <summary>
        /// Ignores the incoming value and blanks the view.
        /// </summary>
        public override void SetValue(string value)
        {
            ViewHelpers.SetViewText(MainView, "");
        }

        public override string GetValue()
        {
            return "";
        }

        public override void LayoutItem(int top, int width)
        {
            ((HostView)(object)MainView).SetMeasuredSize(-1, -1);
            this.arrangeCaptionedWidget(top, PrefixView, MainView, width, false);
            ((HostView)(object)MainView).AnimateToHeight(width - MainView.Left);
            this.arrangeCaptionedWidget(top, PrefixView, MainView, width, false);
        }
    }

    public class TextPreference : PickerFieldBase
    {
        private bool _canOperateOnContactFilter;
        private bool _canOperateOnCompletenessFilter;
        private string _prefix;
        private bool _bFromContactOrFromCompleteness;
        private string _excluded;
        public TextPreference(ControlNode _component, System.Xml.XmlElement _xe)
            : base(_component, _xe, ViewHelpers.CreateSecondaryLabel(_component, AlertLevel.Severe), false)
        {
            ViewHelpers.SetViewText(MainView, "");
            ViewHelpers.SetSize(MainView, ScaleWidth(App.Layout.LabelWidth), ScaleHeight(App.Layout.LabelHeight));
            setWidgetSize(MainView);
            // Both flags are read once here; the properties below expose them under different
            // names.
            _canOperateOnContactFilter = GetBoolAttribute(StringDecoder.DecodeString(105977), false);
            _canOperateOnCompletenessFilter = GetBoolAttribute(StringDecoder.DecodeString(106006), false);
            // The list is wrapped in the decoded delimiter at both ends so that every entry, first
            // and last included, can be matched as delimiter + name + delimiter in CanContain.
            _prefix = StringDecoder.DecodeString(74750) + ReadAttribute(StringDecoder.DecodeString(106029), "") + StringDecoder.DecodeString(74750);
            _bFromContactOrFromCompleteness = GetBoolAttribute(StringDecoder.DecodeString(106062), false);
            // Built the same way as _prefix; CanContain checks it first, so a name listed here
            // rejects the node even if other rules would accept it.
            _excluded = StringDecoder.DecodeString(74750) + ReadAttribute(StringDecoder.DecodeString(106095), "") + StringDecoder.DecodeString(74750);
        }

        public bool IsReadOnly
        {
            // Returns the flag read into _canOperateOnContactFilter.
            get { return _canOperateOnContactFilter; }
        }

        public bool IsVisible
        {
            // Returns the flag read into _canOperateOnCompletenessFilter.
            get { return _canOperateOnCompletenessFilter; }
        }

        public string Prefix
        {
            get { return _prefix; }
        }

        /// <summary>
        /// The only flag that can change after construction.
        /// </summary>
        public bool IsChecked
        {
            get { return _bFromContactOrFromCompleteness; }
            set { _bFromContactOrFromCompleteness = value; }
        }
        public override string GetValue()
        {
            return ViewHelpers.GetViewText((TextView)MainView);
        }

        public override void SetValue(string value)
        {
            ((TextView)MainView).Text = value;
        }

        internal void SetText(string text)
        {
            // The label is realigned after the text changes so the layout matches the new content.
            SetValue(text);
            RealignLabel(false);
        }

        internal bool CanContain(ControlNode node)
        {
            // Rules run in order and the first match wins: an excluded node name or configuration
            // name rejects; the contact flag accepts this field's own Item; the completeness flag
            // accepts any node sharing Item's configuration; a node name or configuration name
            // listed in _prefix accepts.
            if (_excluded.IndexOf(StringDecoder.DecodeString(74750) + node.Name + StringDecoder.DecodeString(74750)) != -1 ||
                _excluded.IndexOf(StringDecoder.DecodeString(74750) + node.Configuration.Name + StringDecoder.DecodeString(74750)) != -1)
            {
                return false;
            }

            if (_canOperateOnContactFilter)
            {
                if (node == Item)
                {
                    return true;
                }
            }

            if (_canOperateOnCompletenessFilter)
            {
                if (node.Configuration == Item.Configuration)
                {
                    return true;
                }
            }

            if (_prefix.IndexOf(StringDecoder.DecodeString(74750) + node.Name + StringDecoder.DecodeString(74750)) != -1 ||
                _prefix.IndexOf(StringDecoder.DecodeString(74750) + node.Configuration.Name + StringDecoder.DecodeString(74750)) != -1)
            {
                return true;
            }

            // Compares the whole wrapped list with a decoded constant; a match accepts any
            // remaining node, but only when neither flag is set.
            if (_prefix == StringDecoder.DecodeString(105972))
            {
                if (!_canOperateOnContactFilter)
                {
                    if (!_canOperateOnCompletenessFilter)
                    {
                        return true;
                    }
                }
            }

            // Nothing matched, so the node is rejected.
            return false;
        }
    }

    public class SimplePreference : PickerFieldBase
    {
        public SimplePreference(ControlNode _component, System.Xml.XmlElement _xe)
            : base(_component, _xe, ViewHelpers.WrapViewContext(_component), true)
        {
            ((SeekBarRow)(object)MainView).Bind(this);
            setWidgetSize(MainView);
        }

        public override void SetValue(string value)
        {
            // Text goes to and from the view unchanged, with no parsing.
            ViewHelpers.SetViewText(MainView, value);
        }

        public override string GetValue()
        {
            return ViewHelpers.GetViewText(MainView);
        }
    }
}
