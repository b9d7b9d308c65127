/*
 * Builds a configured form screen with one title row and two buttons for a parent location
 * activity. The constructor adds the title row to the base form's first control group, fills it
 * from the parent's stored credentials when present, adds both buttons, then lays out the section.
 * One button closes the screen unless the title row is selected; the other asks a yes/no question
 * and calls Proceed on Yes.
 */
using System;
using System.Xml;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using nornedex;
using nornedex.Android;
using nornedex.Android.UI;
using nornedex.General.Forms;

namespace App
{
    public class ConfirmationDialog : SettingsActivity
    {
        /// <summary>
        /// Kept so the click handlers can check and reset the title row after construction.
        /// </summary>
        private FieldRow fieldRow;
        private string titleText;
        private LocationActivity parentActivity;

        public ConfirmationDialog(LocationActivity parent, string id, string header, string configuration, string title, int width, int height) : base(id, header, configuration, false, width, height)
        {
            titleText = title;
            parentActivity = parent;

            // Assumes the base form already has a section whose first child is a control node;
            // either cast throws otherwise.
            FormSection section = (FormSection)Bridge.Children[0];
            ControlNode controls = (ControlNode)section.Children[0];
            controls.ResolvedGravity = MenuItem2.Edit;

            XmlElement titleElement = GetConfigElement(StringDecoder.DecodeString(118960));

            fieldRow = controls.AddTitleElement(titleElement, titleText, true);

            // Credentials come only from a parent that is an XML document activity; any other
            // parent leaves the row without a data source.
            if (DocumentActivity != null)
            {
                if (DocumentActivity.HandlerContext.Configuration.HasCredentials)
                {
                    fieldRow.DataSource = DocumentActivity.HandlerContext.Configuration.GetCredentials();
                }
            }

            XmlElement buttonElement = GetConfigElement(StringDecoder.DecodeString(90966));
            buttonElement.SetAttribute(StringDecoder.DecodeString(68316), ConfiguredApplication.Instance.GetResourceString(2131427499));

            // The second button is chained onto the row created for the first, and each button has
            // its own handler.
            ButtonEx button = controls.AddButtonElement(buttonElement, OnSuccessClick)
                .AddButton(ConfiguredApplication.Instance.GetResourceString(2131427406), OnNotifyClick);

            // Layout and refresh run after all rows are added so the new controls appear.
            section.Arrange();
            section.Refresh();
        }

        private XmlDocumentActivity DocumentActivity
        {
            get
            {
                return parentActivity as XmlDocumentActivity;
            }
        }

        private void OnSuccessClick(object sender, EventArgs e)
        {
            // A selected title row stops confirmation with a message; nothing is reset and the
            // screen stays open.
            if (fieldRow.IsSelected)
            {
                DialogHandle dialog = ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(118622));
                return;
            }

            Preferences.Kind = ScoringStage.Stage0;

            fieldRow.ResetBackground();

            // Return to previous activity.
            ViewHelpers.FinishActivity(this);
        }

        private void OnNotifyClick(object sender, EventArgs e)
        {
            DialogHandle dialog = ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(118764),
                Caption,
                DialogTheme.YesNo,
                DialogKind.Question,
                DialogOptions.Button2,
                new EventHandler<Android.Content.DialogClickEventArgs>(OnNotifyDialogClick));
        }

        private void OnNotifyDialogClick(object sender, Android.Content.DialogClickEventArgs args)
        {
            // Any button other than Positive just dismisses the question.
            if (args.Which == (int)DialogButtonType.Positive)
            {
                Proceed();
            }
        }
    }
}
