/*
 * Drives an Android screen where the user picks the items and template for a new document, then
 * creates and opens it. Inputs come either from the constructor or, in OnCreate, from the intent's
 * parameter table through SetupLayout. BuildLayout then writes filter tokens into the XML
 * configuration before the form section is loaded and wired. OnSelectClicked resolves primary and
 * secondary ids or Guids, a template id and a date, validates them, gets a new work Guid and
 * passes it to the application's multiplicity handler through OpenDocument. When request code 6 or
 * 7 comes back, HandleResult picks the work Guid to save with ResolveWorkGuid, and the Guid
 * survives recreation through the saved instance state.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;
using System.Xml.Schema;
using System.Text;
using System.Timers;
using Mono.Data.Sqlite;
using System.Collections.Generic;
using App.Configuration;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using nornedex.General;
using nornedex.General.Forms;
using nornedex.Android.UI;
using App.Files;
namespace App
{
    /// <summary>
    /// Listing these configuration changes stops Android from recreating the activity on rotation,
    /// screen size, keyboard or locale changes, so OnCreate and BuildLayout are not rerun for them.
    /// </summary>
    [Activity(ConfigurationChanges = (ConfigChanges)(ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden | ConfigChanges.Locale))]
    public class DocumentSelectionActivity : LocationActivity
    {
        /// <summary>
        /// A value of -1 means the template is not fixed and is resolved at select time from
        /// condition nodes or a form field; ResolveWorkGuid treats 0 as a placeholder and replaces
        /// it with the handler's stored template id.
        /// </summary>
        private Int32 templateId;
        /// <summary>
        /// -1 means OnSelectClicked reads the primary item from the form, first as an int and then
        /// as a Guid.
        /// </summary>
        private Int32 primaryId;
        /// <summary>
        /// -1 means OnSelectClicked reads the secondary item from the form, the same way as the
        /// primary.
        /// </summary>
        private Int32 secondaryId;
        /// <summary>
        /// When set, its serialized form is written into the specific document element in
        /// BuildLayout and takes priority over any token built from templateId.
        /// </summary>
        private IdFilter documentFilter;
        /// <summary>
        /// Built only when filterElement carries an id attribute; while it stays null and
        /// filterElement is set, OnSelectClicked chooses the template by evaluating filterElement's
        /// condition nodes.
        /// </summary>
        private IdFilter elementFilter;
        private XmlElement filterElement;
        /// <summary>
        /// Resource default, replaced by the constructor argument or by SetupLayout.
        /// </summary>
        private String selectCaption = ConfiguredApplication.Instance.GetResourceString(2131427460);
        /// <summary>
        /// Guid.Empty means no document is chosen; it is set by OnSelectClicked, restored in
        /// OnCreate and possibly replaced or cleared by ResolveWorkGuid.
        /// </summary>
        private Guid workGuid;
        /// <summary>
        /// Bundle key shared by OnSaveInstanceState and OnCreate.
        /// </summary>
        private String workGuidKey = "FilterDefinitionToken";
        private Boolean multiplicityFlag;
        /// <summary>
        /// Set only by SetupLayout; it switches BuildLayout between registering the select action
        /// and the location handler.
        /// </summary>
        private Boolean locationMode;
        /// <summary>
        /// All fields must be assigned before BuildLayout runs, because it reads the filters,
        /// templateId and filterElement.
        /// </summary>
        public DocumentSelectionActivity             (
            String title,
            IdFilter filter,
            Int32 templateIdValue,
            Int32 primaryIdValue,
            Int32 secondaryIdValue,
            XmlElement filterElementValue,
            String caption,
            Boolean multiplicity
        )
             : base(title)
        {
            this.templateId = templateIdValue;
            this.primaryId = primaryIdValue;
            this.secondaryId = secondaryIdValue;
            this.documentFilter = filter;
            this.filterElement = filterElementValue;
            this.selectCaption = caption;
            this.multiplicityFlag = multiplicity;
            BuildLayout();
        }
        ///<summary>
        ///A parameterless constructor is required for the xamarin to work.
        ///</summary>
        [Preserve]
        public DocumentSelectionActivity()
        {
        }
        private void BuildLayout()
        {
            // The tab bar must exist first because the form section is added as its child.
            ContentHost = CreateTabBar();
            FormSection chainElementControlBinder = 
                (FormSection)
                (Bridge.AddChild
                (
                    (View)ContentHost,
                    (XmlElement)GetNodes
                    (
                        "ce1d8d52254a334d78f5b980488120a56"
                    ).Item(0)
                )
                );
            ControlNode formatNode = chainElementControlBinder.AddChild(MenuItem2.Format);
            Drawer = formatNode.AddTextItem(
                ConfigSource.SelectElement
                (
                    "c09fd0fe36aa79ab39d07ccf2e4a87dcc"
                )
            );
            // Formatting with "{0}" leaves the key unchanged; the element may be null, and each
            // write below checks for that.
            XmlElement xmlElementSpecificDocument = ConfigSource.SelectElement(string.Format("{0}","c63cf57d7f02b5cc2c6d2b684291b7952"));
            // The document filter wins: when it is present, no token is built from templateId.
            if (this.documentFilter != null)
            {
                if (xmlElementSpecificDocument != null)
                {
                    xmlElementSpecificDocument.SetAttribute("caeac9088bf9dcaa5bd979418a658bcf8", this.documentFilter.Serialize());
                    xmlElementSpecificDocument.SetAttribute("cf590f1a64edb6183e1b9b287c0f0bee2","good");
                }
            }
            else if (this.templateId != -1 && xmlElementSpecificDocument != null)
            {
                // With templateId 12 the three lines give "T|0|0|0|0|0|12~ct0|default|12~~".
                String token = "T|0|0|0|0|0|" + this.templateId.ToString();
                token += "~ct0|default|" + this.templateId.ToString() + "~";
                token += "~";
                xmlElementSpecificDocument.SetAttribute("caeac9088bf9dcaa5bd979418a658bcf8",token);
            }



            // Only a filter element with an id attribute produces elementFilter; otherwise the
            // template is left to condition evaluation at select time.
            if (this.filterElement != null)
            {
                if (this.filterElement.Attributes["id"] != null)
                {
                    this.elementFilter = new IdFilter(this.filterElement);
                    String filterToken = null;
                    // The first target is preferred and the second is tried only when the first is
                    // missing; if neither exists, filterToken stays null.
                    XmlElement firstTarget =
                        ConfigSource.SelectElement
                        (string.Format("{0}","c83a5c152ef03eeab9d5b21ed46b6283a"));
                    if (firstTarget!=null)
                    {
                        filterToken = this.elementFilter.Serialize();
                        firstTarget.SetAttribute("caeac9088bf9dcaa5bd979418a658bcf8",filterToken);
                    }
                    else
                    {
                        XmlElement secondTarget =
                            ConfigSource.SelectElement
                            (string.Format("{0}","c5efccebaf808f24a2dd1aefd9e41dd56"));
                        if (secondTarget!=null)
                        {
                            filterToken = this.elementFilter.Serialize();
                            secondTarget.SetAttribute("caeac9088bf9dcaa5bd979418a658bcf8",filterToken);
                        }
                    }
                    if (xmlElementSpecificDocument != null)
                    {
                        // Filling only an empty attribute keeps a token already written above. A
                        // null filterToken concatenates as empty, giving "T|0|0|~ct0|default|~~".
                        if (string.IsNullOrEmpty(XmlHelper.ReadAttribute(xmlElementSpecificDocument, "caeac9088bf9dcaa5bd979418a658bcf8", "")))
                        {
                            String documentToken = "T|0|0|" + filterToken;
                            documentToken += "~ct0|default|" + filterToken + "~";
                            documentToken += "~";
                            xmlElementSpecificDocument.SetAttribute("caeac9088bf9dcaa5bd979418a658bcf8",documentToken);
                        }
                    }
                }
            }


            // This attribute is set before Load so the loaded form picks it up.
            if (this.locationMode)
            {
                XmlElement btnNext = ConfigSource.Document.SelectSingleNode
                (
                    "c3ba70b2c27e0337f2440bb8f9d62d3ca"
                ) as XmlElement;
                if (btnNext!= null)
                {
                    btnNext.SetAttribute("c0ddfe05be2d88af3f21bed9bcd8abb16","true");
                }
            }
            // Load runs after all XML edits so they take effect; the FindField calls below need
            // the loaded fields.
            chainElementControlBinder.Load(false);
            ControlNode settingsNode = chainElementControlBinder.AddChild(MenuItem2.Settings);
            if (this.locationMode)
            {
                // This is the field OnSelectClicked reads the primary id from; it gets add mode
                // true, while the secondary field below gets false.
                ListSelectorField btnPrev = this.FindField
                (
                    "c3ba70b2c27e0337f2440bb8f9d62d3ca"
                ) as ListSelectorField;
                if (btnPrev != null)
                {
                    btnPrev.Owner.SetAddMode(this, true);
                }
                ListSelectorField btnNext = this.FindField
                (
                    "c513d199b5c248076fa4eef93ec2be82f"
                ) as ListSelectorField;
                if (btnNext != null)
                {
                    btnNext.Owner.SetAddMode(this, false);
                }
            }
            // Outside location mode a select action is registered under selectCaption; in location
            // mode the location handler is registered and the blue scheme is applied instead.
            if (!this.locationMode)
            {
                this.RegisterEvent
                (
                    this.selectCaption,
                    new EventHandler(OnSelectClicked),
                    null,
                    SwitchState.On
                );
            }
            else
            {
                RegisterLocationHandler();
                Initialize(ConfiguredApplication.theApp, ColorScheme.Blue);
            }
            // Request may be null, so button layout is skipped then.
            if (this.Request != null)
            {
                this.Request.LayoutButtons();
            }
            // Arrange and Refresh come after every field has been configured so the first display
            // reflects those settings.
            chainElementControlBinder.Arrange(Drawer);
            chainElementControlBinder.Refresh();
            DatePickerField datePickerField = this.FindField("ca57861bf04d717b392a0d1a04b2e80f3") as DatePickerField;
            if (datePickerField != null)
            {
                datePickerField.ResetHighlight();
            }
            // The primary combo is bound only when the selection field exists, because the handler
            // refreshes and revalidates that field.
            if (this.FindField("c24524d5de50cefda5ec471380c5e1062")!=null)
            {
                IComboHost cbbdn = this.FindField("c3ba70b2c27e0337f2440bb8f9d62d3ca") as IComboHost;
                if (cbbdn!=null)
                {
                    ViewHelpers.BindItemSelected(cbbdn.GetComboBox(),
                    new EventHandler<AdapterView.ItemSelectedEventArgs>(OnComboItemSelected));
                }
            }
        }
        protected override void OnCreate(Bundle bundle)
        {
            // Base setup runs first; a Guid saved in the bundle then replaces the field value.
            base.OnCreate(bundle);
            string logTag= "c98f9cec1ef7390c04cfb5a757923b0ec";
            string logPrefix= "c3cf43b049f605d90c69c04ba8e83ade4";
            // Logs the value held before the bundle is restored, which is Guid.Empty on a freshly
            // created instance.
            Guid currentGuid = this.workGuid;
            ViewHelpers.LogInfo(logTag, logPrefix + currentGuid.ToString());
            if (bundle != null)
            {
                String savedGuid = bundle.GetString(workGuidKey);
                // Only non-empty strings are parsed, since the Guid constructor throws
                // FormatException on malformed text.
                if (!String.IsNullOrEmpty(savedGuid))
                {
                    this.workGuid = new Guid(savedGuid);
                }
            }
            // Intent parameters must be read before BuildLayout, which depends on them.
            this.SetupLayout(ViewHelpers.GetIntentParameters(this));
            this.BuildLayout();
            // Publishing the Guid and template id lets ResolveWorkGuid fall back to them when a
            // child activity returns.
            ConfiguredApplication.Instance.MultiplicityHandler.DocumentSelectionWorkGuid = this.workGuid;
            ConfiguredApplication.Instance.MultiplicityHandler.DocumentSelectionTemplateId = this.templateId;
        }
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // An empty Guid is not saved, so OnCreate finds no value and keeps Guid.Empty.
            if (this.workGuid != Guid.Empty)
            {
                outState.PutString(this.workGuidKey, this.workGuid.ToString());
            }
        }
        /// <summary>
        /// A null table leaves every field as it was. The value-type entries are unboxed directly,
        /// so a missing key throws NullReferenceException and a wrong type throws
        /// InvalidCastException.
        /// </summary>
        protected virtual void SetupLayout(Hashtable filterTable)
        {
            if (filterTable != null)
            {
                XmlNode documentNodeCopy = (XmlNode)filterTable[StringDecoder.DecodeString(127768)];
                if (documentNodeCopy != null)
                {
                    // documentFilter is replaced only when the node has an id attribute; otherwise
                    // any constructor value stays.
                    if (documentNodeCopy.Attributes["id"] != null)
                    {
                        this.documentFilter = new IdFilter(documentNodeCopy);
                    }
                }
                this.templateId = (System.Int32)filterTable[StringDecoder.DecodeString(127797)];
                this.primaryId = (System.Int32)filterTable[StringDecoder.DecodeString(91101)];
                this.secondaryId = (System.Int32)filterTable[StringDecoder.DecodeString(63562)];
                this.filterElement = (System.Xml.XmlElement)filterTable[StringDecoder.DecodeString(127884)];
                this.selectCaption = (System.String)filterTable[StringDecoder.DecodeString(92520)];
                this.multiplicityFlag = (System.Boolean)filterTable[StringDecoder.DecodeString(127921)];
                this.locationMode = (System.Boolean)filterTable[StringDecoder.DecodeString(127938)];
                ViewHelpers.LogInfo
                (
                    "c779ae44a301a902a6ae5f83004c72230" + this.locationMode.ToString()
                );
            }
        }
        /// <summary>
        /// Refreshes the first form section so dependent fields update, then revalidates the
        /// selection field when it is a combo option control.
        /// </summary>
        private void OnComboItemSelected (System.Object sender,EventArgs e)
        {
            Root.RefreshAll(Root.Children[0] as FormSection);
            TabNode selectionNode =
            this.FindField
            (
            "c24524d5de50cefda5ec471380c5e1062"
            );
            if (selectionNode is ComboOptionControl)
            {
                ((ComboOptionControl)selectionNode).ValidateSelection();
            }
        }
        private void OnSelectClicked(Object sender
        , EventArgs e)
        {
            // Ignores clicks while progress is shown; OpenDocument turns progress on, which blocks
            // a second submission.
            if (this.ProgressVisible)
            {
                return;
            }
            Guid primaryGuid = System.Guid.Empty, secondaryGuid = Guid.Empty;
            // Each id is resolved in order: fixed value, int parsed from the form, then Guid from
            // the form; -1 marks an id that is still unresolved.
            Int32 primary = this.primaryId;
            if (primary == -1)
            {
                primary = this.ParseInt("c3ba70b2c27e0337f2440bb8f9d62d3ca");
                if (primary == -1)
                {
                    primaryGuid = this.ReadGuid("c3ba70b2c27e0337f2440bb8f9d62d3ca");
                }
            }
            Int32 secondary = this.secondaryId;
            if (secondary == -1)
            {
                secondary = this.ParseInt("c513d199b5c248076fa4eef93ec2be82f");
                if (secondary == -1)
                {
                    secondaryGuid = this.ReadGuid("c513d199b5c248076fa4eef93ec2be82f");
                }
                else if (primary == -1)
                {
                    primary = ConfiguredApplication.Instance.Store.ConfigStore.GetIntSetting(secondary);
                }
            }
            Int32 template = this.templateId;
            Boolean templateDetermined = false;
            if (template == -1)
            {
                // Condition nodes are evaluated in document order. The first one that evaluates
                // true with a template other than -1 wins and marks the template as determined. A
                // missing attribute gives an empty string, which Int32.Parse rejects with
                // FormatException.
                if (this.filterElement != null && this.elementFilter == null)
                {
                    IEnumerator nodeEnumerator = this.filterElement.SelectNodes("cf642d064686ca9e768c1a55b65fc94b8").GetEnumerator();
                    try
                    {
                        while (nodeEnumerator.MoveNext())
                        {
                            XmlNode conditionNode = (XmlNode)nodeEnumerator.Current;
                            XmlElement conditionElement = (XmlElement)conditionNode;
                            TokenResolver resolver = new TokenResolver
                            (
                                (XmlElement)conditionNode,
                                primary,
                                secondary,
                                primaryGuid,
                                secondaryGuid,
                                0,
                                -1
                            );
                            if (resolver.Evaluate())
                            {
                                template = Int32.Parse(conditionElement.GetAttribute("cb5b77f3cc60fb13c4c3f1000cfb5e27f", ""));
                                if (template != -1) { templateDetermined = true; break; }
                            }
                        }
                    }
                    finally
                    {
                        // Disposing in finally matches what foreach does, even when the loop
                        // breaks early.
                        IDisposable disposable = nodeEnumerator as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
                else
                {
                    // Without condition nodes to evaluate, the template comes from a form field
                    // and templateDetermined stays false.
                    template = this.ParseInt(StringDecoder.DecodeString(73048));
                }
            }
            DateTime documentDate = GetTimestamp("ca57861bf04d717b392a0d1a04b2e80f3");
            TabNode dateNode = this.FindField("ca57861bf04d717b392a0d1a04b2e80f3");
            if (dateNode != null)
            {
                // A true flag on the date field replaces the entered date with the current time.
                if (dateNode.GetBoolAttribute("c54e3e19383d2e1ed54baa371eff1ac4c", false))
                {
                    documentDate = DateTime.Now;
                }
            }
            UploadFieldBase selectionField = this.FindField("c24524d5de50cefda5ec471380c5e1062") as UploadFieldBase;
            if (selectionField != null)
            {
                Root.RefreshAll(Root.Children[0] as FormSection);
                if (selectionField is ComboOptionControl)
                {
                    ((ComboOptionControl)selectionField).ValidateSelection();
                    // An empty combo value blocks the select only when the field and its parent
                    // both have their conditions met; hidden or inactive selections are not
                    // required.
                    if (String.IsNullOrEmpty(selectionField.GetValue()))
                    {
                        if (selectionField.IsConditionMet)
                        {
                            if (selectionField.Parent.IsConditionMet)
                            {
                                this.ShowDialog(StringDecoder.DecodeString(143903));
                                return;
                            }
                        }
                    }

                }
            }
            // Example: primary -1 with primaryGuid empty, or template -1, shows the missing-input
            // message and stops.
            if ((primary < 0 && primaryGuid == System.Guid.Empty) ||
                (template == -1) ||
                (secondary < 0 && secondaryGuid == Guid.Empty))
            {
                String message = ConfiguredApplication.Instance.GetResourceString(2131427473);
                this.ShowDialog(message);
                return;
            }
            // MinValue means no date could be read from the form.
            if (documentDate == DateTime.MinValue)
            {
                this.ShowDialog(ConfiguredApplication.Instance.GetResourceString(2131427484));
                return;
            }
            // A new Guid is issued for each accepted select, built from the resolved values rather
            // than the fixed fields.
            this.workGuid = ConfiguredApplication.theApp.GetNewGuid
            (
                this,
                primary,
                template,
                secondary,
                documentDate,
                primaryGuid,
                secondaryGuid
            );
            Boolean opened = false;
            // OpenDocument returns true as written, so the body runs once.
            while (!opened)
            {
                opened = this.OpenDocument
                (
                    templateDetermined
                );
            }
        }
        /// <summary>
        /// Reads the form value directly and ignores any fixed secondaryId.
        /// </summary>
        public Int32 GetSecondaryItemId()
        {
            return this.ParseInt("c513d199b5c248076fa4eef93ec2be82f");
        }
        /// <summary>
        /// Reads the form value directly and ignores any fixed primaryId.
        /// </summary>
        public Int32 GetPrimaryItemId()
        {
            return this.ParseInt("c3ba70b2c27e0337f2440bb8f9d62d3ca");
        }
        /// <summary>
        /// Shows progress, which blocks further select clicks. It clears the preferential Guid so a
        /// stale one is not reused, then publishes the Guid and state that ResolveWorkGuid reads
        /// later. The stored template id is the field, not the one resolved at select time, so it
        /// stays -1 when the template was not fixed.
        /// </summary>
        private Boolean OpenDocument(Boolean templateDetermined)
        {
            this.ProgressVisible = true;
            ConfiguredApplication.Instance.MultiplicityHandler.ClearPreferentialGuid();
            ConfiguredApplication.Instance.MultiplicityHandler.DocumentSelectionWorkGuid = this.workGuid;
            ConfiguredApplication.Instance.MultiplicityHandler.DocumentSelectionTemplateId = this.templateId;
            ConfiguredApplication.Instance.MultiplicityHandler.NotFixedTemplateIdButItIsDetermined = templateDetermined;
            ConfiguredApplication.theApp.UpdateMultiplicity(this, this.workGuid, true, this.multiplicityFlag, false);
            return true;
        }
        /// <summary>
        /// A preferential Guid is adopted, then checked against the template unless it comes from
        /// workflow auto chaining; a mismatch clears both it and workGuid. With no preferential
        /// Guid, an empty workGuid falls back to the Guid published to the handler.
        /// </summary>
        private void ResolveWorkGuid()
        {
            if (ConfiguredApplication.Instance.MultiplicityHandler.PreferentialLoadGuid != System.Guid.Empty)
            {
                this.workGuid = ConfiguredApplication.Instance.MultiplicityHandler.PreferentialLoadGuid;
                if (!ConfiguredApplication.Instance.MultiplicityHandler.PreferentialLoadGuidIsAutoChainingFromWorkflow)
                {
                    if (this.templateId != -1)
                    {
                        Int32 storedTemplateId = ConfiguredApplication.Instance.Store.GetRowCount(
                            this.workGuid);
                        // A template id of 0 takes the handler's stored template id before the
                        // comparison.
                        if (this.templateId == 0)
                        {
                            this.templateId = ConfiguredApplication.Instance.MultiplicityHandler.DocumentSelectionTemplateId;
                        }
                        // Example: templateId 5 and stored value 7 clears the Guid; a stored value
                        // of -1 skips the check and keeps it.
                        if (storedTemplateId!=-1 && this.templateId!=storedTemplateId)
                        {
                            this.workGuid = System.Guid.Empty;
                            ConfiguredApplication.Instance.MultiplicityHandler.ClearPreferentialGuid();
                            return;
                        }
                    }
                    else if (ConfiguredApplication.Instance.MultiplicityHandler.NotFixedTemplateIdButItIsDetermined)
                    {
                        this.workGuid = System.Guid.Empty;
                        ConfiguredApplication.Instance.MultiplicityHandler.ClearPreferentialGuid();
                        return;
                    }
                }
            }
            else if (this.workGuid == System.Guid.Empty)
            {
                this.workGuid = ConfiguredApplication.Instance.MultiplicityHandler.DocumentSelectionWorkGuid;
            }
        }
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Request handling uses the application's shared callback object.
            this.HandleResult(requestCode, ConfiguredApplication.Instance.Callback);
        }
        private void HandleResult(
            Int32 requestCode,
            Result2 callback
        )
        {
            switch (requestCode)
            {
                // Codes 6 and 7 share the same handling, and all other codes are ignored; a save
                // happens only when ResolveWorkGuid leaves a non-empty Guid.
                case 6:
                case 7:
                    this.ResolveWorkGuid();
                    Boolean saveFlag = false;
                    if (this.workGuid != System.Guid.Empty)
                    {
                        ConfiguredApplication.theApp.SaveDocument(this.workGuid, this, saveFlag);
                    }
                    break;
            }
        }
    }
}
