/*
 * Shows one settings page that edits several forms at once and writes the edited values back into
 * each form. BuildLayout fills a tab-bar host with a header showing the first form's name and the
 * form count. It then adds an edit node holding the configured inputs that the SettingsCollection
 * for the selected forms accepts. The form ids come from the constructor or, when Android creates
 * the activity, from the intent parameters read in OnCreate before BuildLayout runs. Once every
 * input validates, OnCancelled copies each edited field into every form's working document, saves
 * each form and finishes the activity.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Android.App;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics.Drawables;
using Android.Content.PM;
using Android.Content;
using Android.Runtime;
using Path = System.IO.Path;
using System.IO;
using Java.IO;
using Debug = System.Diagnostics.Debug;
using Android.Media;
using System.Xml;
using static nornedex.General.Forms.ConfiguredApplication;
using File = System.IO.File;

namespace App
{
    [Activity(ConfigurationChanges = ConfigChanges.Locale | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class PageActivity2 : LocationActivity
    {
        /// <summary>
        /// Ids of the forms edited together; BuildLayout reads the first id and the count, and
        /// OnCancelled goes through all of them, treating the last one apart when saving.
        /// </summary>
        List<Guid> formIds;
        /// <summary>
        /// Holds the editable inputs; BuildLayout fills it and OnCancelled searches it by key, so
        /// BuildLayout must have run first.
        /// </summary>
        ControlNode editNode;

        public PageActivity2(string title, List<Guid> selectedFormIds) : base(title)
        {
            formIds = selectedFormIds;
            BuildLayout();
        }

        /// <summary>
        /// Used when Android creates the activity; the form ids are then filled in by OnCreate
        /// through SetupLayout.
        /// </summary>
        [Preserve]
        public PageActivity2()
        {
        }

        void BuildLayout()
        {
            this.ContentHost = this.CreateTabBar();

            var section = this.Bridge.AddChild((View)this.ContentHost, (XmlElement)null);

            var settings = new SettingsCollection(this.formIds);

            var headerNode = section.AddChild(MenuItem2.Settings);

            // Indexing the first id needs at least one selected form; with an empty list this line
            // throws.
            var formName = this.App.Store.GetFormName(this.formIds[0], false);

            var header = this.GetConfigElement(StringDecoder.DecodeString(75099));
            // The header text joins the first form's name, a separator, a resource string and the
            // form count, so three selected forms end the text with 3.
            header.SetAttribute(
                StringDecoder.DecodeString(68316),
                formName + StringDecoder.DecodeString(59) + nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427463) + this.formIds.Count
            );
            header.SetAttribute(
                StringDecoder.DecodeString(117808),
                StringDecoder.DecodeString(117829)
            );
            header.SetAttribute(
                StringDecoder.DecodeString(107904),
                StringDecoder.DecodeString(9280)
            );
            header.SetAttribute(
                StringDecoder.DecodeString(122238),
                StringDecoder.DecodeString(122281)
            );

            headerNode.AddInputElement(header);

            this.editNode = section.AddChild(MenuItem2.Edit);

            // A matching element becomes the primary input with its value preset from the
            // settings, another is parsed into the edit node only when the settings contain its
            // attribute value, and any other element is skipped.
            foreach (XmlElement element in this.ConfigSource.GetNodes(StringDecoder.DecodeString(122302)))
            {
                if (element.Name == StringDecoder.DecodeString(121554))
                {
                    element.Attributes[StringDecoder.DecodeString(68316)].Value = settings.PrimaryValue;

                    this.editNode.AddInputElement(element);
                }
                else if (settings.ContainsValue(element.GetAttribute(StringDecoder.DecodeString(63451))))
                {
                    this.editNode.ParseElement(element);
                }
            }

            // Arrange and Refresh run only after every child has been added, so the section lays
            // out its full content before the host view is attached.
            this.Initialize(nornedex.General.Forms.ConfiguredApplication.Instance, ColorScheme.Light);
            section.Arrange();
            section.Refresh();

            ViewHelpers.AttachView((View)this.ContentHost);
        }

        public override void OnCancelled(object sender, EventArgs e)
        {
            // When any input fails validation, nothing is written and the activity stays open.
            if (!this.Bridge.ValidateAll())
            {
                return;
            }

            // Kept so that only the save of the last form passes true as the second flag.
            var lastId = this.formIds[this.formIds.Count - 1];

            foreach (var formId in this.formIds)
            {
                var processor = new FormXmlProcessor(formId);

                var root = processor.WorkingDocument.DocumentElement;

                foreach (var key in SettingsDocument2.PageKeys)
                {
                    var targetName = processor.Configuration.ReadAttribute(key);
                    if (string.IsNullOrEmpty(targetName))
                        continue;
                    // Keys with no target name, or with this one reserved name, leave the form
                    // unchanged.
                    if (targetName == StringDecoder.DecodeString(2701))
                        continue;

                    var field = (UploadFieldBase)this.editNode.FindChildByName(key);
                    if (field == null)
                        continue;

                    var source = field.BuildXml(processor.WorkingDocument);

                    // A new element named after the target takes a copy of the field's inner XML
                    // and every attribute.
                    var replacement = processor.WorkingDocument.CreateElement(targetName);
                    replacement.InnerXml = source.InnerXml;
                    foreach (XmlAttribute attribute in source.Attributes)
                    {
                        replacement.SetAttribute(attribute.Name, attribute.Value);
                    }

                    var existing = processor.WorkingDocument.SelectSingleNode(StringDecoder.DecodeString(3107) + targetName);

                    string path = StringDecoder.DecodeString(122353) + targetName + StringDecoder.DecodeString(2861);
                    var pathElement = processor.Configuration.SelectSingleNode(StringDecoder.DecodeString(109560) + path) as XmlElement;
                    Debug.Assert(pathElement != null);

                    var tableElement = processor.Configuration.SelectSingleNode(StringDecoder.DecodeString(122382) + path + StringDecoder.DecodeString(107664)) as XmlElement;
                    var tableName = tableElement.GetAttribute(StringDecoder.DecodeString(63451));

                    var rowElement = tableElement.SelectSingleNode(StringDecoder.DecodeString(122415) + path + StringDecoder.DecodeString(107664)) as XmlElement;
                    var rowName = rowElement.GetAttribute(StringDecoder.DecodeString(63451));

                    // The table and row names read from the configuration locate, or create under
                    // the root, the place where the replacement is put.
                    var table = this.Bridge.GetOrCreateSection((XmlElement)root.FirstChild, processor.WorkingDocument, tableName);
                    var row = this.Bridge.GetOrCreateChild(root, processor.WorkingDocument, table, rowName);

                    this.Bridge.ReplaceNode(root, row, targetName, replacement, true, processor.WorkingDocument);
                }

                // Writes the edited root back as the whole document before the processor refreshes
                // and saves it.
                processor.WorkingDocument.InnerXml = root.OuterXml;

                processor.RefreshFromContext(this);

                bool saved = processor.TrySave(false, formId == lastId, this);
            }

            // Runs after every form has been processed: the stage is reset and the activity
            // closes.
            this.Preferences.Kind = ScoringStage.Stage0;
            ViewHelpers.FinishActivity(this);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The form ids must be read from the intent before BuildLayout, which indexes them.
            this.SetupLayout(ViewHelpers.GetIntentParameters(this));

            BuildLayout();
        }

        protected virtual void SetupLayout(Hashtable parameters)
        {
            // Without parameters the ids keep their current value, which is null for an instance
            // that Android created.
            if (parameters != null)
            {
                this.formIds = (List<System.Guid>)parameters[StringDecoder.DecodeString(122434)];
            }

        }
    }
}
