/*
 * Shows a searchable list backed by a SQLite command and an XML description, and reports the
 * chosen row. Picking an item writes its SelectedId into Preferences, logs it and finishes the
 * activity. Clearing the search calls Proceed instead. Like its sibling activities, it is built
 * either by the parameterised constructor or by OnCreate from intent parameters.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;
using Mono.Data.Sqlite;
using System;
using System.Collections;
using System.Xml;


namespace App{
	[Activity(ConfigurationChanges = ConfigChanges.Locale | ConfigChanges.Orientation | ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.KeyboardHidden)]
	public class SqlListActivity : SettingsActivity {
        
        private SearchPanel searchPanel;
        
        private SqliteCommand command;
        
        private XmlElement element;
        
        public SqlListActivity(string name, string title, string caption, SqliteCommand command, XmlElement element, int width, int height) : 
                base(name, title, caption, false, width, height) {
            this.element = element;
            this.command = command;
            this.BuildLayout();
        }
        
        [PreserveAttribute()]
        public SqlListActivity() {
        }
        
        /// <summary>
        /// Runs once per construction path, so each handler is subscribed once.
        /// </summary>
        private void BuildLayout() {
            Annotation.ItemInfo style = ViewHelpers.GetStyleValue(this);
            // The style's weight is reduced by 4 before applying, e.g. a weight of 10 becomes 6.
            ViewHelpers.ApplyStyle(this, style.Label, (style.Weight - 4f), style.Style);
            FormSection section = ((FormSection)(this.Bridge.Children[0]));
            ControlNode control = ((ControlNode)(section.Children[0]));
            control.ResolvedGravity = MenuItem2.Edit;
            // The panel owns querying and selection; this activity only reacts to its events.
            this.searchPanel = control.AddCursorElement(this.element, this.command, null);
            this.searchPanel.Cleared += new EventHandler(this.OnCleared);
            this.searchPanel.ItemSelected += new EventHandler(this.OnItemSelected);
            section.Arrange();
            section.Refresh();
        }
        
        private void OnItemSelected(object sender, EventArgs e) {
            Preferences.Kind = ScoringStage.Stage2;
            Preferences.Value = this.searchPanel.SelectedId;
            ViewHelpers.LogInfo(StringDecoder.DecodeString(0xCA0), (StringDecoder.DecodeString(0x16D9F) + this.searchPanel.SelectedId.ToString()));
            ViewHelpers.FinishActivity(this);
        }
        
        private void OnCleared(object sender, EventArgs e) {
            this.Proceed();
        }
        
        /// <summary>
        /// Returning false disables up navigation for this screen.
        /// </summary>
        protected override bool AllowsUpNavigation {
            get {
                return false;
            }
        }
        
        protected override void OnCreate(Android.OS.Bundle bundle) {
            base.OnCreate(bundle);
            this.SetupLayout(ViewHelpers.GetIntentParameters(this));
            this.BuildLayout();
        }
        
        protected virtual void SetupLayout(Hashtable parameters) {
            if ((parameters != null)) {
                // Both fields are replaced only when parameters exist; otherwise they stay null
                // and BuildLayout passes nulls to AddCursorElement.
                this.element = ((XmlElement)(parameters[StringDecoder.DecodeString(0x1DCA8)]));
                this.command = nornedex.General.Forms.ConfiguredApplication.theApp.GetCommand();
            }
        }
    }
}
