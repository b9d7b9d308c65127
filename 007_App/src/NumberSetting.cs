/*
 * Edits a decimal in a text box and checks it against limits set by attributes and an optional
 * two-digit fraction rule. Focus changes and every text change run the same check. A failed check
 * shows a dialog. A passing check notifies the owner form when the text differs from the last
 * accepted text. CreateReport reuses the check to produce a report only for invalid input.
 */
using System;
using System.Xml;
using Android.Graphics;
using Android.Views;
using App;
using nornedex.Android.UI;
using nornedex.General.Forms;

namespace App
{
    public class NumberSetting : PickerFieldBase, IAmountHolder, IReportSource
    {
        private string lastValue;

        private decimal previousAmount = -1;

        public NumberSetting(ControlNode parent, XmlElement element)
            : base(parent, element, ViewHelpers.CreateLabeledEditor(parent.OwnerForm.Host, true), true)
        {
            TextBox editText = (TextBox)MainView;
            // When the boolean attribute is set, tapping the prefix view raises OnSearchClicked.
            if (GetBoolAttribute(StringDecoder.DecodeString(134793), false))
            {
                ViewHelpers.AttachEventHandler(PrefixView, ConfiguredApplication.Instance.GetResourceString(2131427435), OnSearchClicked);
            }
            ViewHelpers.ApplyTextBoxHint(this, editText);
            ViewHelpers.BindFocusChange(editText, OnEditFocusChanged);
            ViewHelpers.BindTextChanged(editText, OnEditTextChanged);
        }

        public override void SetValue(string value)
        {
            decimal num;
            // Unparsable input clears the editor rather than keeping the raw string.
            if (!ViewHelpers.TryParseDecimal(value, out num, null))
            {
                ViewHelpers.SetViewText(MainView, "");
            }
            else
            {
                ViewHelpers.SetViewText(MainView, num.ToString());
            }
            previousAmount = Amount;
        }

        public override string GetValue()
        {
            return ViewHelpers.NormalizeDecimalSeparator(ViewHelpers.GetViewText(MainView), System.Globalization.CultureInfo.InvariantCulture);
        }

        public decimal GetNumber()
        {
            string text = ViewHelpers.GetViewText(MainView);
            // Returns -1 when the text does not parse, so this cannot be told apart from a typed
            // -1.
            return ViewHelpers.ParseDecimalOrDefault(text, -1);
        }

        private void OnEditTextChanged(object sender, EventArgs e)
        {
            // Runs the focus-change path on each keystroke; e is null there and is never read.
            OnEditFocusChanged(sender, null);
        }

        private void OnEditFocusChanged(object sender, View.FocusChangeEventArgs e)
        {
            string text = GetValidationMessage(ViewHelpers.GetViewText(MainView));
            if (!string.IsNullOrEmpty(text))
            {
                // Invalid text stops here, so lastValue and the form stay unchanged until the text
                // becomes valid.
                Activity.ShowDialog(text);
                return;
            }
            string text2 = ViewHelpers.GetViewText(MainView);
            // lastValue starts null, so the first valid check always notifies; after that only a
            // changed text does.
            if (this.lastValue == null || !(text2 == this.lastValue))
            {
                OwnerForm.NotifyChanged(this, -1);
                previousAmount = Amount;
                this.lastValue = text2;
            }
        }

        private string GetValidationMessage(string input)
        {
            string text = "";
            // Empty or null input counts as valid and yields an empty message.
            if (!string.IsNullOrEmpty(input))
            {
                decimal num = -1;
                if (!ViewHelpers.TryParseDecimal(input, out num, null))
                {
                    return StringDecoder.DecodeString(134659) + input;
                }
                // -1 means no maximum, so a real bound of -1 cannot be configured; the same holds
                // for the minimum below.
                int num2 = GetIntAttribute(StringDecoder.DecodeString(134740), -1);
                if (num2 != -1 && num > num2)
                {
                    text = ConfiguredApplication.Instance.GetResourceString(2131427539) + num2.ToString() + ConfiguredApplication.Instance.GetResourceString(2131427583);
                }
                int num3 = GetIntAttribute(StringDecoder.DecodeString(134759), -1);
                if (num3 != -1 && num < num3)
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        text = "";
                    }
                    text = text + ConfiguredApplication.Instance.GetResourceString(2131427540) + num3.ToString() + ConfiguredApplication.Instance.GetResourceString(2131427583);
                }
                if (GetBoolAttribute(StringDecoder.DecodeString(134778), false))
                {
                    string numberDecimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    int num4 = input.IndexOf(numberDecimalSeparator);
                    // Requires the first separator exactly three characters from the end, that is
                    // two fraction digits. With '.' as the separator, "12.50" has it at 2 = 5 - 3
                    // and passes, while "12.5" (2 ≠ 1) or "12" (none) appends the message.
                    if (num4 == -1 || (num4 != -1 && num4 != input.Length - 3))
                    {
                        text += ConfiguredApplication.Instance.GetResourceString(2131427558);
                    }
                }
            }
            return text;
        }

        public void BindHandler(XmlNode node, string eventName, EventHandler handler)
        {
            // A null node is ignored.
            if (node != null)
            {
                addMenuItems(node, eventName, MainView, handler, null);
            }
        }

        public decimal Amount
        {
            get
            {
                try
                {
                    // Any failure, including a MainView that is not a NumericTextBox, returns -1.
                    return ((NumericTextBox)MainView).DecimalValue;
                }
                catch (Exception)
                {
                }
                return -1;
            }
        }

        public TextPair CreateReport()
        {
            // Null means valid; otherwise the report's Name holds the validation text.
            TextPair report = null;
            string text = GetValidationMessage(ViewHelpers.GetViewText(MainView));
            if (!string.IsNullOrEmpty(text))
            {
                report = new TextPair();
                report.Name = text;
            }
            return report;
        }
    }
}
