/*
 * Wraps a combo box row in a picker field that takes its setup from an XML element. Each
 * constructor picks a combo id. InitializeCombo then either fills the combo from the configured
 * store using a query attribute, when the id is -10, or initialises it directly with that id.
 * Value reads and writes, focus and reloading are passed to the nested row, and CreateReport
 * checks the current entry.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using System;
using System.Xml;
using nornedex.General.Forms;
using App.Configuration;
using nornedex.Android;
using nornedex.Android.UI;
using Annotation;

namespace App
{
    public class ComboBoxPreference : PickerFieldBase, IComboHost, IReportSource
    {
        /// <summary>
        /// Passes -10, so InitializeCombo takes the query-driven path whatever the flag argument
        /// is.
        /// </summary>
        public ComboBoxPreference(ControlNode _component, System.Xml.XmlElement _xe, bool flag)
            : base(_component, _xe, ViewHelpers.CreateVerticalLayout(_component), true)
        {
            this.InitializeCombo(-10);
        }

        public ComboBoxPreference(ControlNode _component, System.Xml.XmlElement _xe)
            : base(_component, _xe, ViewHelpers.CreateVerticalLayout(_component), true)
        {
            // Reads the combo id from an attribute, defaulting to -1; an attribute value of -10
            // also selects the query path.
            var comboId = GetIntAttribute(StringDecoder.DecodeString(96558), -1);
            this.InitializeCombo(comboId);
        }

        private ComboBoxRow _part_android_UI
        {
            // Treats MainView, built by the base constructor from CreateVerticalLayout, as a
            // ComboBoxRow; every member below goes through this cast.
            get { return (ComboBoxRow)(object)MainView; }
        }
        private void InitializeCombo(int comboId)
        {
            bool isQuery = (comboId == -10);
            _part_android_UI.Initialize(this, true, null, comboId, DrawFlags.Dropdown);
            if (isQuery)
            {
                string query = ReadAttribute(StringDecoder.DecodeString(96598), "");
                // A query that starts with the decoded prefix is a reference: the text from index
                // 2 on names a layout element, and that element's integer attribute (or -1)
                // replaces the query.
                if (query.StartsWith(StringDecoder.DecodeString(74224)))
                {
                    string pattern = query.Substring(2);
                    query = XmlHelper.GetIntAttribute(Layout.FindElement(pattern), StringDecoder.DecodeString(74677), -1).ToString();
                }
                ConfiguredApplication.Instance.Store.FillComboBox(_part_android_UI.ComboEditor, -10, query, false, -1);
            }
            else
            {
                _part_android_UI.ComboEditor.InitGeneral(this, comboId);
            }
            // Only positive sizes are applied, so the default -1 leaves the row's own text size.
            int textSize = GetIntAttribute(StringDecoder.DecodeString(105592), -1);
            if (textSize > 0)
            {
                _part_android_UI.SetTextSize(textSize);
            }
        }
        public override void SetValue(string value)
        {
            _part_android_UI.SetNestedValue(value);
        }

        public void Reset()
        {
            PopulateOptions(this);
        }

        public ComboBoxEx GetComboBox()
        {
            return _part_android_UI.ComboEditor;
        }

        public override bool TakeFocus()
        {
            return _part_android_UI.DetachNested();
        }

        public override string GetValue()
        {
            return _part_android_UI.NestedText;
        }

        public override void LayoutItem(int top, int width)
        {
            // Leaves a margin on each side, e.g. width 400 with margin 10 gives 380.
            _part_android_UI.SetLayoutWidth(width - 2 * App.Layout.Margin);
            this.arrangeCaptionedWidget(top, PrefixView, MainView, width, true);
        }

        internal void Rebind()
        {
            base.Rebind(this);
        }

        public override void OnBindComplete()
        {
            if (_part_android_UI != null)
            {
                _part_android_UI.ReloadNested();
            }
            base.OnBindComplete();
        }

        public TextPair CreateReport()
        {
            TextPair report = null;
            // Null means nothing to report. Any selected entry yields a report with a fixed
            // decoded name. With no selection, a report appears only when the length attribute is
            // set and the typed text is shorter; e.g. a limit of 3 and the text "ab" formats the
            // resource string with 3.
            if (_part_android_UI.ComboEditor.SelectedIndex != -1)
            {
                report = new TextPair();
                report.Name = StringDecoder.DecodeString(105605);
            }
            else
            {
                int minLength = GetIntAttribute(StringDecoder.DecodeString(94987), -1);
                string text = _part_android_UI.NestedText;
                if (minLength != -1 && text.Length < minLength)
                {
                    report = new TextPair();
                    report.Name = string.Format(ConfiguredApplication.Instance.GetResourceString(2131427557), minLength);
                }
            }
            return report;
        }
    }
}
