/*
 * An Android activity that shows a progress checklist, a message box and one button for an
 * activation process held by the shared application state. Its settings come either from the full
 * constructor or, when Android creates it, from intent parameters read in SetupLayout just before
 * BuildLayout runs. BuildLayout starts a new activation or reattaches to the one already stored in
 * AppState.Result, registering OnActivationProgress as its callback. Each progress report replaces
 * the message text and maps the reported status onto the checklist entries. The button either
 * cancels a running activation behind a dialog or finishes the activity, returning finishRequested
 * as the result value.
 */
using Transfers;
namespace App
{
    /// <summary>
    /// Listing these configuration changes makes Android hand rotation, screen-size, locale and
    /// keyboard changes to the running activity instead of recreating it, so the built controls and
    /// the attached callback stay in place.
    /// </summary>
    [Android.App.ActivityAttribute(ConfigurationChanges=(Android.Content.PM.ConfigChanges.Orientation|Android.Content.PM.ConfigChanges.ScreenSize|Android.Content.PM.ConfigChanges.Locale|Android.Content.PM.ConfigChanges.KeyboardHidden))]
    public class ConfigurableActivity : SettingsActivity
    {
        /// <summary>
        /// Receives each progress message from OnActivationProgress, except a message equal to the
        /// string decoded there.
        /// </summary>
        XmlBackedView inputView;
        /// <summary>
        /// Taken from AppState.Result or created by Enqueue in BuildLayout; OnButtonClick re-reads
        /// AppState.Result if this is still null.
        /// </summary>
        UiCallbackDispatcher activation;
        ButtonGrid buttonGrid;
        /// <summary>
        /// Holds the checklist toggles in EntryIndex order; it stays null when the element tested
        /// in BuildLayout is absent, and SetEntryState then does nothing.
        /// </summary>
        System.Collections.ObjectModel.Collection<ViewRenderer> entries;
        /// <summary>
        /// Set only when a completed activation reports Succeeded; FinishWithResult returns it as
        /// the result value.
        /// </summary>
        bool finishRequested;
        bool isLicensed;
        bool autoStart;
        bool isRenewal;
        /// <summary>
        /// Starts at the enum's default value; ApplyStatus ignores a report that repeats the stored
        /// status.
        /// </summary>
        ColumnKind lastStatus;
        System.Xml.XmlElement configElement;
        int mode;

        /// <summary>
        /// These positions must match the order of the six AddToggleElement calls in BuildLayout.
        /// </summary>
        enum EntryIndex
        {
            License = 0,
            Connection = 1,
            Download = 2,
            Registration = 3,
            Transfer = 4,
            Completion = 5
        }

        /// <summary>
        /// Stores the arguments and builds the layout immediately, without going through
        /// SetupLayout.
        /// </summary>
        public ConfigurableActivity(string title, string caption, string description, bool licensed, int width, int height, int activationMode, bool startAutomatically, System.Xml.XmlElement element)
            : base(title, caption, description, false, width, height)
        {
            this.isLicensed = licensed;
            this.mode = activationMode;
            this.autoStart = startAutomatically;
            this.configElement = element;
            this.BuildLayout();
        }

        /// <summary>
        /// Sets no fields, so OnCreate fills them from the intent through SetupLayout; the Preserve
        /// attribute keeps the linker from removing this constructor.
        /// </summary>
        [Android.Runtime.PreserveAttribute]
        public ConfigurableActivity()
        {
        }

        /// <summary>
        /// Assumes Bridge's first child is a FormSection whose first child is a ControlNode; the
        /// casts throw otherwise. It runs both from the full constructor and from OnCreate.
        /// </summary>
        void BuildLayout()
        {
            // Without a licence the kind stays Kind0; it is passed to Enqueue only when a new
            // activation is created.
            TransferKind resultCode = TransferKind.Kind0;
            if (isLicensed)
            {
                // isRenewal is set only from intent parameters in SetupLayout, so when the
                // constructor calls this method it is still false and a licensed state always maps
                // to Kind4.
                if (isRenewal)
                {
                    resultCode = TransferKind.Kind3;
                }
                else
                {
                    resultCode = TransferKind.Kind4;
                }
            }
            else
            {
                resultCode = TransferKind.Kind0;
            }
            FormSection section = (FormSection)this.Bridge.Children[0];
            ControlNode controls = (ControlNode)section.Children[0];
            // The checklist is optional: the toggles are created only when this element exists in
            // the configuration.
            if (ConfigSource.SelectElement(StringDecoder.DecodeString(121107)) != null)
            {
                entries = new System.Collections.ObjectModel.Collection<ViewRenderer>();
                string licenseText = null;
                if (isLicensed)
                {
                    // Fills the resource format string with the licensee name, company and serial
                    // number, in that order.
                    licenseText = string.Format(nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427438), nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetLicenseeName(), nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetLicenseeCompany(), nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetSerialNumber());
                }
                // Only the first toggle reflects the licence state and carries the licence text;
                // every other toggle starts off.
                entries.Add(controls.AddToggleElement((System.Xml.XmlElement)ConfigSource.Document.SelectSingleNode(StringDecoder.DecodeString(121134)), isLicensed, licenseText));
                entries.Add(controls.AddToggleElement((System.Xml.XmlElement)ConfigSource.Document.SelectSingleNode(StringDecoder.DecodeString(121195)), false));
                entries.Add(controls.AddToggleElement((System.Xml.XmlElement)ConfigSource.Document.SelectSingleNode(StringDecoder.DecodeString(121266)), false));
                entries.Add(controls.AddToggleElement((System.Xml.XmlElement)ConfigSource.Document.SelectSingleNode(StringDecoder.DecodeString(121335)), false));
                entries.Add(controls.AddToggleElement((System.Xml.XmlElement)ConfigSource.Document.SelectSingleNode(StringDecoder.DecodeString(121414)), false));
                entries.Add(controls.AddToggleElement((System.Xml.XmlElement)ConfigSource.Document.SelectSingleNode(StringDecoder.DecodeString(121485)), false));
            }
            System.Xml.XmlElement inputElement = GetConfigElement(StringDecoder.DecodeString(121554));
            // The input label is a resource string with a decoded suffix appended.
            inputElement.SetAttribute(StringDecoder.DecodeString(68316), nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427450) + StringDecoder.DecodeString(59));
            inputElement.SetAttribute(StringDecoder.DecodeString(107904), StringDecoder.DecodeString(9280));
            inputView = controls.AddInputElement(inputElement);
            System.Xml.XmlElement buttonElement = GetConfigElement(StringDecoder.DecodeString(90966));
            buttonElement.SetAttribute(StringDecoder.DecodeString(68316), nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427406));
            buttonGrid = controls.AddButtonElement(buttonElement, new System.EventHandler(this.OnButtonClick));
            buttonGrid.LayoutButtons();
            section.Arrange();
            section.Refresh();
            // Reusing a stored activation means building the layout again does not enqueue a
            // second one; only the callback is moved to this activity.
            activation = nornedex.General.Forms.ConfiguredApplication.theApp.AppState.Result;
            if (activation == null)
            {
                activation = nornedex.General.Forms.ConfiguredApplication.theApp.AppState.Enqueue(resultCode, this, this.ResultCallback, mode, autoStart, configElement, null, -1, -1);
            }
            else
            {
                activation.AttachActivity(this, this.ResultCallback);
            }
        }

        /// <summary>
        /// Each read creates a new delegate bound to OnActivationProgress for this instance.
        /// </summary>
        public SyncUpdateHandler ResultCallback
        {
            get
            {
                return new SyncUpdateHandler(this.OnActivationProgress);
            }
        }

        /// <summary>
        /// Invoked by the activation with a message and the dispatcher whose Status and IsCompleted
        /// drive the checklist and the button.
        /// </summary>
        void OnActivationProgress(string message, UiCallbackDispatcher status)
        {
            ColumnKind currentStatus;
            // For this one decoded message the text is left unchanged, but the status is still
            // applied below.
            if (message != StringDecoder.DecodeString(121565))
            {
                int previousLength = ViewHelpers.GetViewText(inputView.NativeView).Length;
                ((Android.Widget.TextView)inputView.NativeView).Text = message;
                // Marks the text unmodified after the programmatic change.
                inputView.NativeView.IsModified = false;
                int newLength = message.Length;
            }
            currentStatus = status.Status;
            bool changed = this.ApplyStatus(currentStatus);
            // On completion the button caption switches to another resource string; only Succeeded
            // sets finishRequested, so any other completed status finishes with false.
            if (status.IsCompleted)
            {
                if (status.Status == ColumnKind.Succeeded)
                {
                    finishRequested = true;
                }
                ((Android.Widget.TextView)buttonGrid.Buttons[0]).Text = nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427464);
            }
        }

        /// <summary>
        /// Acts only when the status differs from the last one and returns whether it did. Example:
        /// two Downloading reports in a row enable Connection and Registration and touch Transfer
        /// on the first, then return false with no changes on the second.
        /// </summary>
        bool ApplyStatus(ColumnKind status)
        {
            bool changed = false;
            if (status != lastStatus)
            {
                switch (status)
                {
                    // Aborted, Connected and Failed share the same handling: Transfer and
                    // Completion are turned off.
                    case ColumnKind.Aborted:
                        SetEntryState(ConfigurableActivity.EntryIndex.Transfer, false);
                        SetEntryState(ConfigurableActivity.EntryIndex.Completion, false);
                        break;
                    case ColumnKind.Succeeded:
                        SetEntryState(ConfigurableActivity.EntryIndex.Connection, true);
                        SetEntryState(ConfigurableActivity.EntryIndex.Registration, false);
                        break;
                    case ColumnKind.Downloading:
                        SetEntryState(ConfigurableActivity.EntryIndex.Connection, true);
                        SetEntryState(ConfigurableActivity.EntryIndex.Registration, true);
                        SetEntryState(ConfigurableActivity.EntryIndex.Transfer, true, true);
                        break;
                    case ColumnKind.Connecting:
                        SetEntryState(ConfigurableActivity.EntryIndex.Transfer, true);
                        SetEntryState(ConfigurableActivity.EntryIndex.Completion, true);
                        break;
                    case ColumnKind.Connected:
                        SetEntryState(ConfigurableActivity.EntryIndex.Transfer, false);
                        SetEntryState(ConfigurableActivity.EntryIndex.Completion, false);
                        break;
                    case ColumnKind.Checking:
                        SetEntryState(ConfigurableActivity.EntryIndex.Connection, false);
                        break;
                    case ColumnKind.Failed:
                        SetEntryState(ConfigurableActivity.EntryIndex.Transfer, false);
                        SetEntryState(ConfigurableActivity.EntryIndex.Completion, false);
                        break;
                    case ColumnKind.Installing:
                        SetEntryState(ConfigurableActivity.EntryIndex.Connection, false);
                        SetEntryState(ConfigurableActivity.EntryIndex.Download, false, true);
                        break;
                    case ColumnKind.InstallFailed:
                        SetEntryState(ConfigurableActivity.EntryIndex.Download, false);
                        break;
                    case ColumnKind.Installed:
                        SetEntryState(ConfigurableActivity.EntryIndex.Download, true);
                        break;
                    // None and Started change no entries but are still stored as lastStatus below.
                    case ColumnKind.None:
                        break;
                    case ColumnKind.Started:
                        break;
                }
                // Stored after the switch for every status, so a repeated report is skipped on the
                // next call.
                lastStatus = status;
                changed = true;
            }
            return changed;
        }

        void SetEntryState(ConfigurableActivity.EntryIndex index, bool enabled)
        {
            this.SetEntryState(index, enabled, false);
        }

        /// <summary>
        /// Every call passes true to SetEnabledState; with visibilityOnly true the enabled argument
        /// is ignored, so Installing's false for Download has no effect beyond that call.
        /// </summary>
        void SetEntryState(ConfigurableActivity.EntryIndex index, bool enabled, bool visibilityOnly)
        {
            if (this.entries != null)
            {
                // The enum value is the list index; with fewer than six entries this indexer
                // throws.
                ViewRenderer entry = this.entries[(int)index];
                if (entry != null)
                {
                    entry.SetEnabledState(true);
                    if (!visibilityOnly)
                    {
                        entry.SetEnabled(enabled);
                    }
                }
            }
        }

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            // Intent parameters are read before BuildLayout so that isLicensed, isRenewal, mode,
            // autoStart and configElement are set when it uses them.
            this.SetupLayout(ViewHelpers.GetIntentParameters(this));
            this.BuildLayout();
        }

        /// <summary>
        /// With null parameters the fields keep their current values; otherwise each key must be
        /// present with the right type, because unboxing a missing value to bool or int throws.
        /// </summary>
        protected virtual void SetupLayout(System.Collections.Hashtable parameters)
        {
            if (parameters != null)
            {
                isLicensed = (bool)parameters[StringDecoder.DecodeString(121572)];
                mode = (int)parameters[StringDecoder.DecodeString(121599)];
                autoStart = (bool)parameters[StringDecoder.DecodeString(121626)];
                isRenewal = (bool)parameters[StringDecoder.DecodeString(121661)];
                configElement = (System.Xml.XmlElement)parameters[StringDecoder.DecodeString(121708)];
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// When the activation is Started, Downloading or Installing, it is removed from AppState,
        /// Completion is turned off and a dialog is shown whose click finishes the activity.
        /// Otherwise, if InstallDownloadedUpdate returns true, the update dialog is shown and this
        /// activity stays open; if not, it finishes at once.
        /// </summary>
        void OnButtonClick(object sender, System.EventArgs e)
        {
            if (this.activation == null)
            {
                activation = nornedex.General.Forms.ConfiguredApplication.theApp.AppState.Result;
            }
            if (activation != null)
            {
                if (activation.Status == ColumnKind.Started || (activation.Status == ColumnKind.Downloading || activation.Status == ColumnKind.Installing))
                {
                    nornedex.General.Forms.ConfiguredApplication.Instance.AppState.Remove(activation);
                    SetEntryState(ConfigurableActivity.EntryIndex.Completion, false);
                    ShowDialog(nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427415), new System.EventHandler<Android.Content.DialogClickEventArgs>(this.OnDialogClick));
                    return;
                }
            }
            if (nornedex.General.Forms.ConfiguredApplication.theApp.InstallDownloadedUpdate())
            {
                nornedex.General.Forms.ConfiguredApplication.theApp.ShowUpdateDialog();
            }
            else
            {
                this.FinishWithResult();
            }
        }

        /// <summary>
        /// Any button of the cancel dialog finishes the activity with the current finishRequested
        /// value.
        /// </summary>
        void OnDialogClick(object sender, Android.Content.DialogClickEventArgs e)
        {
            this.FinishWithResult();
        }

        void FinishWithResult()
        {
            // The result carries Stage0 as its kind and finishRequested as its value, and is set
            // before FinishActivity so it is in place when the activity finishes.
            this.Preferences = new Result2();
            this.Preferences.Kind = ScoringStage.Stage0;
            this.Preferences.Value = this.finishRequested;
            ViewHelpers.FinishActivity(this);
        }

        public bool IsFinishRequested
        {
            get
            {
                return finishRequested;
            }
        }
    }
}
