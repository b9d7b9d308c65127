/*
 * Lets the user edit a list of strings as one multi-line text and returns the edited list. The
 * constructor joins the lines with a separator and puts them into a text field. OnCancelled splits
 * the text back on the same separator. It accepts the result only if the number of pieces matches
 * the original line count, then stores the array in Preferences and finishes the activity.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;


namespace App{
    public class TextListPage : LocationActivity {
        
        private const string g_DIVIDER = "\r\n---*---\r\n";
                
        private IdentityTextBox textBox;
        
        private Collection<string> lines;
        
        public TextListPage(string name, LocationActivity parent, string title, string caption, Collection<string> lines, XmlElement settings) : 
                base(name) {
            this.lines = lines;
            this.ContentHost = this.CreateTabBar();
            FormSection section = this.Bridge.AddChild(this.ContentHost, null);
            ControlNode control = section.AddChild(MenuItem2.Edit);
            XmlElement textElement = this.GetConfigElement(StringDecoder.DecodeString(0x1DC0C));
            textElement.SetAttribute(StringDecoder.DecodeString(0x10ADC), StringDecoder.DecodeString(0x1DD53));
            textElement.SetAttribute(StringDecoder.DecodeString(0x17919), StringDecoder.DecodeString(0x2440));
            textElement.SetAttribute(StringDecoder.DecodeString(0x1CC58), StringDecoder.DecodeString(0x1CCF4));
            this.textBox = control.AddTextField(textElement);
            this.textBox.SetValue(this.BuildText());
            // Initialize runs after the text is set but before the section is arranged and
            // refreshed.
            this.Initialize(nornedex.General.Forms.ConfiguredApplication.Instance, ColorScheme.Light);
            section.Arrange();
            section.Refresh();
            // The supplied settings are registered only after the layout is complete.
            XmlSettingsReader.RegisterFromElement(settings);
        }
        
        /// <summary>
        /// Appends the separator after every line, including the last, e.g. two lines "a" and "b"
        /// give "a", separator, "b", separator.
        /// </summary>
        private string BuildText() {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            foreach (string line in this.lines) {
                builder.Append(line + StringDecoder.DecodeString(0x1DD3C));
            }
            return builder.ToString();
        }
        
        /// <summary>
        /// Serves as the completion path: a count mismatch shows a message naming the separator and
        /// keeps the page open.
        /// </summary>
        public override void OnCancelled(object sender, EventArgs e) {
            string[] values = this.SplitText();
            if ((values.Length != this.lines.Count)) {
                nornedex.General.Forms.ConfiguredApplication.ShowMessage(string.Format(nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(0x7F0B00D7), StringDecoder.DecodeString(0x1DD3C).Replace(StringDecoder.DecodeString(0xF30), "")));
                return;
            }
            Preferences.Kind = ScoringStage.Stage2;
            Preferences.Value = values;
            ViewHelpers.FinishActivity(this);
        }
        
        /// <summary>
        /// Splits on the same separator BuildText appends, so the round trip preserves the line
        /// count only if the user leaves separators intact.
        /// </summary>
        private string[] SplitText() {
            return nornedex.General.Utilities.Misc.SplitString(this.textBox.GetValue(), StringDecoder.DecodeString(0x1DD3C));
        }
    }
}
