/*
 * Shows a small form with one or two integer editors and a confirm button, and returns the entered
 * numbers through the shared Preferences state. It can be built directly by the parameterised
 * constructor, or by Android through the parameterless constructor, in which case OnCreate reads
 * the intent parameters before building the same layout. When confirmed, OnOkClicked rejects
 * missing values, stores a two-element int array in Preferences.Value and finishes the activity.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;
using System;
using System.Collections;
using System.Xml;


namespace App{
	[Android.App.ActivityAttribute(ConfigurationChanges = ConfigChanges.Locale | ConfigChanges.Orientation | ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.KeyboardHidden)]
	public class OptionsActivity : SettingsActivity {
        
        private RangedIntegerEditor firstEditor;
        
        /// <summary>
        /// Stays null when hasSecondValue is false; OnOkClicked checks this null rather than the
        /// flag.
        /// </summary>
        private RangedIntegerEditor secondEditor;
        
        private bool hasSecondValue;
        
        /// <summary>
        /// hasSecondValue is assigned before BuildLayout because BuildLayout reads it to decide how
        /// many editors to create.
        /// </summary>
        public OptionsActivity(string name, string title, string caption, bool hasSecondValue, int width, int height) : 
                base(name, title, caption, false, width, height) {
            this.hasSecondValue = hasSecondValue;
            this.BuildLayout();
        }
        
        /// <summary>
        /// Used when Android creates the activity; fields stay at their defaults until OnCreate
        /// fills them.
        /// </summary>
        [PreserveAttribute()]
        public OptionsActivity() {
        }
        
        /// <summary>
        /// Expects the Bridge's first child to be a FormSection whose first child is a ControlNode;
        /// the casts throw otherwise.
        /// </summary>
        private void BuildLayout() {
            FormSection section = ((FormSection)(this.Bridge.Children[0]));
            ControlNode control = ((ControlNode)(section.Children[0]));
            control.ResolvedGravity = MenuItem2.Edit;
            // The second editor is added before the first, and the first editor's caption depends
            // on whether a second one exists.
            if (this.hasSecondValue) {
                XmlElement secondElement = this.GetConfigElement(StringDecoder.DecodeString(0x1DCBB));
                secondElement.SetAttribute(StringDecoder.DecodeString(0x10ADC), StringDecoder.DecodeString(0x1DCCA));
                secondElement.SetAttribute(StringDecoder.DecodeString(0x16AEE), StringDecoder.DecodeString(0x937));
                this.secondEditor = control.AddTextElement(secondElement);
            }
            XmlElement firstElement = this.GetConfigElement(StringDecoder.DecodeString(0x1DCBB));
            string caption = ((this.hasSecondValue == false) 
                        ? StringDecoder.DecodeString(0x1DD06) : StringDecoder.DecodeString(0x1DCF1));
            firstElement.SetAttribute(StringDecoder.DecodeString(0x10ADC), caption);
            firstElement.SetAttribute(StringDecoder.DecodeString(0x16AEE), StringDecoder.DecodeString(0x937));
            this.firstEditor = control.AddTextElement(firstElement);
            // With a single editor, the first editor starts with a preset value instead of being
            // empty.
            if ((this.hasSecondValue == false)) {
                this.firstEditor.SetValue(StringDecoder.DecodeString(0x12DE));
            }
            XmlElement buttonElement = this.GetConfigElement(StringDecoder.DecodeString(0x16356));
            buttonElement.SetAttribute(StringDecoder.DecodeString(0x10ADC), nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(0x7F0B0088));
            control.AddButtonElement(buttonElement, new EventHandler(this.OnOkClicked));
            // Arrange and Refresh run once, after every element has been added.
            section.Arrange();
            section.Refresh();
        }
        
        protected override void OnCreate(Android.OS.Bundle bundle) {
            base.OnCreate(bundle);
            // SetupLayout must run first so BuildLayout sees the flag from the intent.
            this.SetupLayout(ViewHelpers.GetIntentParameters(this));
            this.BuildLayout();
        }
        
        /// <summary>
        /// With null parameters the flag stays false; a missing key makes the unboxing cast throw.
        /// </summary>
        protected virtual void SetupLayout(Hashtable parameters) {
            if ((parameters != null)) {
                this.hasSecondValue = ((bool)(parameters[StringDecoder.DecodeString(0x1DD21)]));
            }
        }
        
        private void OnOkClicked(object sender, EventArgs e) {
            if ((this.Bridge.ValidateAll() == false)) {
                return;
            }
            // -1 is treated as "no valid number": a message is shown and focus returns to the
            // offending editor.
            if ((this.firstEditor.GetIntValue() == -1)) {
                nornedex.General.Forms.ConfiguredApplication.ShowMessage(nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(0x7F0B0096));
                this.firstEditor.TakeFocus();
                return;
            }
            // Without a second editor this stays -1, so Value always has two entries, e.g. {5, -1}
            // for a single editor holding 5.
            int secondValue = -1;
            if ((this.secondEditor != null)) {
                secondValue = this.secondEditor.GetIntValue();
                if ((secondValue == -1)) {
                    nornedex.General.Forms.ConfiguredApplication.ShowMessage(nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(0x7F0B009B));
                    this.secondEditor.TakeFocus();
                    return;
                }
            }
            Preferences.Kind = ScoringStage.Stage2;
            Preferences.Value = new int[] {
                    this.firstEditor.GetIntValue(),
                    secondValue};
            ViewHelpers.FinishActivity(this);
        }
    }
}
