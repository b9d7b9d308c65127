/*
 * Runs one activation of a stored form page on Android. Start records the page and its options,
 * builds a FormXmlProcessor from stored or supplied XML (a saved draft takes precedence), picks a
 * page index, and then opens either the form screen or the login screen. When a screen returns,
 * SetOutcome wraps the activity's result and calls HandleOutcome, which maps the result kind to an
 * ActivationState, updates the stored document and nugget state, and passes the outcome on to the
 * application. The processor, page id, page index, deferred flag and intent are shared across
 * these calls, so Start has to run before SetOutcome. When the flow is not deferred, HandleOutcome
 * releases the application's configuration mutex as its last step.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Android.Content;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using Storage;

namespace App
{
    /// <summary>
    /// Holds the state of one activation between opening a screen and receiving its result.
    /// Preserve(AllMembers = true) stops the Android linker from stripping members that are reached
    /// only indirectly.
    /// </summary>
    [Android.Runtime.Preserve(AllMembers = true)]
    public class ActivationFlow
    {
        // Data members

        private FormXmlProcessor _processor;
        /// <summary>
        /// Set by Start when the requested page differs from the previous one. It decides whether a
        /// saved index is restored, and whether a result of kind Stage1 discards the page.
        /// </summary>
        private bool _pageChanged;
        /// <summary>
        /// True when no page index was known, so the login screen was shown instead of the form.
        /// While it is true, HandleOutcome keeps the configuration mutex, and a returned int
        /// becomes the page index.
        /// </summary>
        private bool _isDeferred;
        private TypedResult _outcome;
        /// <summary>
        /// Sends HandleOutcome down the commit branch instead of the state evaluation.
        /// </summary>
        private bool _isPendingLoad;
        /// <summary>
        /// Together with _pageChanged, makes a result of kind Stage1 discard the page's document
        /// rather than just mark it cancelled.
        /// </summary>
        private bool _abandonOnCancel;
        private LocationActivity _activity;
        private ActivationState _state;
        /// <summary>
        /// The most recently launched intent. HandleOutcome unregisters and disposes it once.
        /// </summary>
        private Intent _intent;
        private bool _isCached;
        private Guid _linkedId;
        private Guid _originalGuid;
        private bool _hasDocumentOverride;
        private Tier _mode;
        /// <summary>
        /// Guid.Empty and -1 mean that no page or entry has been chosen yet.
        /// </summary>
        private Guid _pageId = Guid.Empty;
        private int _pageIndex = -1;
        /// <summary>
        /// Remember the context and index of the last BeginActivation, so that display state is
        /// cleared only when either one changes.
        /// </summary>
        private Guid _lastContextId = Guid.Empty;
        private int _lastPageIndex = -1;

        //*****************************************************************
        //  Constructors
        //*****************************************************************

        public ActivationFlow()
        {
            // A new flow starts Idle, which IsReady reports as ready and IsValid as not valid.
            _state = ActivationState.Idle;
            Log(StringDecoder.DecodeString(126424), StringDecoder.DecodeString(140490));
        }

        /// <summary>
        /// Only drops the processor and the override flag. Page id, index and state stay as they
        /// are, so the next CurrentRecord read rebuilds the processor from storage.
        /// </summary>
        public void Reset()
        {
            _hasDocumentOverride = false;
            _processor = null;
        }

        public bool IsPendingLoad
        {
            get { return _isPendingLoad; }
            set { _isPendingLoad = value; }
        }

        public Tier Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public bool HasDocumentOverride
        {
            get { return _hasDocumentOverride; }
            set { _hasDocumentOverride = value; }
        }

        public Guid OriginalGuid
        {
            get { return _originalGuid; }
            set { _originalGuid = value; }
        }

        public bool IsCached
        {
            get { return _isCached; }
            set { _isCached = value; }
        }

        public Guid LinkedId
        {
            get { return _linkedId; }
            set { _linkedId = value; }
        }

        public void Log(string tag, string message)
        {
            ViewHelpers.LogInfo(tag, message);
        }

        /// <summary>
        /// Builds the processor lazily through LoadProcessor and ignores the saved index that call
        /// returns. The title embeds the 1-based page number, so _pageIndex 2 gives 3 and an unset
        /// index of -1 gives 0.
        /// </summary>
        public FormXmlProcessor CurrentRecord
        {
            get
            {
                if (_processor == null)
                {
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(138924));
                    LoadProcessor(null);
                    if (_processor != null)
                    {
                        _processor.DefaultTitle = StringDecoder.DecodeString(139009) + (_pageIndex + 1).ToString() + StringDecoder.DecodeString(107664);
                    }
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(139068));
                }
                return _processor;
            }
        }

        public int PageIndex
        {
            get { return _pageIndex; }
            set { _pageIndex = value; }
        }

        public Guid PageId
        {
            get { return _pageId; }
            set { _pageId = value; }
        }

        public bool IsDeferred
        {
            get { return _isDeferred; }
        }

        [XmlIgnore]
        public TypedResult Outcome
        {
            get { return _outcome; }
            set { _outcome = value; }
        }

        /// <summary>
        /// True for Completed, Indexed, Idle and Ready, false for every other state. For example,
        /// Loading passes the first test, is not Idle, and returns Loading == Ready, which is
        /// false.
        /// </summary>
        public bool IsReady
        {
            get
            {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(139175) + _state.ToString());
                if (_state != ActivationState.Completed && _state != ActivationState.Indexed)
                {
                    if (_state != ActivationState.Idle)
                        return _state == ActivationState.Ready;
                }
                return true;
            }
        }

        /// <summary>
        /// True for Completed, Indexed, Loading, Denied and Ready. Idle, Prompting, Abandoned,
        /// Failed and Restored all fall through to the comparison with Ready and give false.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (_state != ActivationState.Completed)
                {
                    if (_state != ActivationState.Indexed && _state != ActivationState.Loading && _state != ActivationState.Denied)
                        return _state == ActivationState.Ready;
                }
                return true;
            }
        }

        public ActivationState State
        {
            get { return _state; }
        }

        //*****************************************************************
        // LoadProcessor - builds the form processor for the current page
        //  and returns the saved page index, or -1
        //*****************************************************************

        private int LoadProcessor(XmlElement element)
        {
            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(139250) + _pageId.ToString());
            // Cleared on every load. Only a saved document found below sets it again.
            _hasDocumentOverride = false;
            int savedIndex = -1;
            ConfiguredApplication app = ConfiguredApplication.Instance;
            // The row count doubles as the settings id, and Start treats -1 as a page that cannot
            // be loaded.
            int settingsId = app.Store.GetRowCount(_pageId);
            ListItemRecord item = app.Store.GetPageRecord(_pageId);
            if (item != null && item.Ordinal == 10)
            {
                app.Store.RefreshListItem(_pageId);
                item = app.Store.GetPageRecord(_pageId);
            }
            // Storage for the page is prepared under the application's data directory before any
            // document for it is read.
            app.Store.PrepareStorage(Misc.GetStoragePath(app.DataDirectory), _pageId);
            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(139301) + settingsId.ToString());

            SettingsDocument2 settings = SettingsDocument2.FromId(settingsId);
            XmlDocument document;
            // With no element, the stored document is loaded. Otherwise the element's markup is
            // parsed into a fresh document, and a null XmlResolver keeps external DTDs and
            // entities from being fetched.
            if (element == null)
            {
                document = app.Store.LoadDocument(_pageId);
            }
            else
            {
                document = new XmlDocument();
                document.XmlResolver = null;
                document.LoadXml(element.OuterXml);
            }

            // A saved document replaces whichever document was chosen above, including a supplied
            // element. Its version becomes the returned index and marks the override.
            XmlDocument savedDocument = app.Store.LoadSavedDocument(_pageId);
            if (savedDocument != null)
            {
                document = savedDocument;
                savedIndex = app.Store.GetVersion(_pageId);
                _hasDocumentOverride = true;
            }

            // Each load replaces the processor rather than updating it.
            _processor = new FormXmlProcessor(settings, document, _pageId);
            return savedIndex;
        }

        //*****************************************************************
        // Start
        //*****************************************************************

        public void Start(Guid pageId, bool abandonOnCancel, bool isPendingLoad, LocationActivity activity)
        {
            // Defaults: no element, Tier0, not cached, and empty linked and original ids.
            Start(pageId, abandonOnCancel, isPendingLoad, activity, null, Tier.Tier0, false, Guid.Empty, Guid.Empty);
        }

        public void Start(Guid pageId, bool abandonOnCancel, bool isPendingLoad, LocationActivity activity, Tier mode)
        {
            // The same defaults, with the caller's mode.
            Start(pageId, abandonOnCancel, isPendingLoad, activity, null, mode, false, Guid.Empty, Guid.Empty);
        }

        public void Start(Guid pageId, bool abandonOnCancel, bool isPendingLoad, LocationActivity activity, XmlElement element,
            Tier mode, bool isCached, Guid linkedId, Guid originalGuid)
        {
            // The comparison uses the old page id, so it has to come before _pageId is
            // overwritten.
            _pageChanged = _pageId != pageId;
            _isPendingLoad = isPendingLoad;
            _originalGuid = originalGuid;
            _pageId = pageId;
            _mode = mode;
            _abandonOnCancel = abandonOnCancel;
            _isCached = isCached;
            _linkedId = linkedId;

            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(139376) + _pageId.ToString());
            // Returns early when the page's row count is -1. The fields above stay updated, but
            // the processor, index and state are left from the previous run.
            if (ConfiguredApplication.theApp.Store.GetRowCount(_pageId) == -1)
                return;

            int savedIndex = LoadProcessor(element);
            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(139403) + savedIndex.ToString());
            ViewHelpers.DoNothingFirst();

            string activityText = activity == null ? null : activity.ToString();
            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(139458) + activityText + StringDecoder.DecodeString(139499) + _pageChanged.ToString());

            // Chooses the page index. For a changed page, a saved index wins; with none, a
            // single-child processor gives 0 and ChildCount 3 gives -1. For the same page,
            // Completed, Ready and Abandoned reset the index to -1, while any other state, such as
            // Indexed, keeps the previous index.
            if (_pageChanged)
            {
                if (savedIndex != -1)
                    _pageIndex = savedIndex;
                else
                    _pageIndex = _processor.ChildCount == 1 ? 0 : -1;
            }
            else if (_state == ActivationState.Completed || _state == ActivationState.Ready)
            {
                _pageIndex = -1;
            }
            else if (_state == ActivationState.Abandoned)
            {
                _pageIndex = -1;
            }

            if (_pageIndex == -1)
            {
                // With a single child, the first configured setting's name is looked up in the
                // working document. If there is no working document or no node at that path, entry
                // 0 is used directly.
                if (_processor.ChildCount == 1)
                {
                    XmlElement setting = _processor.Configuration.SelectNodes(SchemaConstants.SettingText01)[0] as XmlElement;
                    string settingName = setting.GetAttribute(StringDecoder.DecodeString(63451));
                    if (_processor.WorkingDocument == null || _processor.WorkingDocument.SelectSingleNode(StringDecoder.DecodeString(114888) + settingName) == null)
                        _pageIndex = 0;
                }
            }

            // Progress is shown before either screen opens.
            if (activity != null)
                activity.ShowProgress = true;

            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(139528) + _pageIndex.ToString());
            // A known entry goes straight to the form screen. Without one, the login screen is
            // shown first when there is an activity, and the flow stays deferred.
            if (_pageIndex != -1)
            {
                _isDeferred = false;
                BeginActivation(_processor, activity);
                return;
            }

            // Without an activity no screen starts, and the flow is not deferred.
            _isDeferred = activity != null;
            if (activity != null)
                ShowLogin(activity);
        }

        /// <summary>
        /// Opens the login screen with request code 6 and keeps the intent so that HandleOutcome
        /// can dispose it.
        /// </summary>
        private void ShowLogin(LocationActivity activity)
        {
            string extra = StringDecoder.DecodeString(139575);
            _intent = ViewHelpers.CreateLoginIntent(activity, extra);
            activity.StartActivityForResult(_intent, 6);
        }

        /// <summary>
        /// Installs the processor and activity, titles the form, and opens the document screen with
        /// request code 7. On success the empty result is returned and the real outcome arrives
        /// later through SetOutcome(activity).
        /// </summary>
        public Result2 BeginActivation(FormXmlProcessor processor, LocationActivity activity)
        {
            ViewHelpers.LogInfo(StringDecoder.DecodeString(126424), StringDecoder.DecodeString(139612));
            _processor = processor;
            _processor.DefaultTitle = StringDecoder.DecodeString(139009) + (_pageIndex + 1).ToString() + StringDecoder.DecodeString(107664);
            _activity = activity;

            // Relaunching with the same context id and page index keeps the display state. Any
            // difference clears it first.
            if (_lastContextId != _processor.ContextId || _lastPageIndex != _pageIndex)
            {
                ConfiguredApplication.theApp.ClearDisplayState();
                ViewHelpers.LogInfo(StringDecoder.DecodeString(126424), StringDecoder.DecodeString(139659));
            }
            _lastContextId = _processor.ContextId;
            _lastPageIndex = _pageIndex;
            ViewHelpers.DoNothingFirst();

            Result2 result = new Result2();
            try
            {
                _intent = XmlDocumentActivity.CreateIntent(activity, ConfiguredApplication.Instance, _processor);
                activity.StartActivityForResult(_intent, 7);
                return result;
            }
            catch (Exception ex)
            {
                result.Kind = ScoringStage.Stage7;
                result.Value = ConfiguredApplication.Instance.GetResourceString(2131427533) + StringDecoder.DecodeString(59) + ex.ToString();
                SetOutcome(new TypedResult(result));
                ViewHelpers.DoNothingSecond();
                return result;
            }
        }

        //*****************************************************************
        // CommitOutcome - stores the result of a pending load
        //*****************************************************************

        private void CommitOutcome()
        {
            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(139704) + _pageId.ToString());
            Guid pageId = _pageId;
            Result2 result = _outcome;

            // Linking happens only for cached flows that have a linked id, and it runs again below
            // after the document state is updated.
            if (_isCached)
            {
                if (_linkedId != Guid.Empty)
                    ConfiguredApplication.Instance.Store.LinkCachedPage(_linkedId, _linkedId);
            }

            // Any kind other than the default value and Stage2 releases the document without
            // caching and returns. The application callback is then not set.
            if (result.Kind != default(ScoringStage) && result.Kind != ScoringStage.Stage2)
            {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(139753) + _pageId.ToString());
                ConfiguredApplication.Instance.Store.UpdateDocumentState(pageId, false, DisplayMode2.Released);
                return;
            }

            // A new processor for the page wraps the returned value, and the as-cast leaves
            // WorkingDocument null when the value is not an XmlDocument.
            FormXmlProcessor processor = new FormXmlProcessor(pageId);
            processor.WorkingDocument = result.Value as XmlDocument;
            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(140011) + _isCached.ToString());
            ConfiguredApplication.Instance.Store.UpdateDocumentState(pageId, _isCached, DisplayMode2.Released);

            if (_isCached)
            {
                if (_linkedId != Guid.Empty)
                    ConfiguredApplication.Instance.Store.LinkCachedPage(pageId, _linkedId);
            }

            // The outcome's value is replaced by the processor, so the application callback
            // receives the processor rather than the raw document.
            _outcome.Value = processor;
            ConfiguredApplication.theApp.Callback = _outcome;
        }

        //*****************************************************************
        // HandleOutcome - evaluates the result returned by the screen
        //*****************************************************************

        public void HandleOutcome()
        {
            try
            {
                Log(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(140084));
                // The pending-load branch commits the returned document, then switches back to the
                // original page and reloads its processor. The state is left unchanged, and the
                // finally block still runs.
                if (_isPendingLoad)
                {
                    Log(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(140143));
                    CommitOutcome();
                    _isPendingLoad = false;
                    // Once _pageId holds the original id, a later Start for that id counts as the
                    // same page.
                    _pageId = _originalGuid;
                    _processor = null;
                    _pageChanged = false;
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(140236) + _pageId.ToString());
                    LoadProcessor(null);
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(140297));
                    return;
                }

                // Starting from Idle lets the last branch tell whether the payment status already
                // chose a state.
                _state = ActivationState.Idle;
                // Stage1 results are tried in order: a deferred flow clears the index; a newly
                // chosen page with abandonOnCancel discards the nugget and the document; a
                // single-child featured configuration returns to prompting; anything else marks
                // the nugget cancelled.
                if (_outcome.Kind == ScoringStage.Stage1)
                {
                    if (_isDeferred)
                    {
                        _pageIndex = -1;
                        _state = ActivationState.Abandoned;
                    }
                    else if (_abandonOnCancel && _pageChanged)
                    {
                        ConfiguredApplication.Instance.SetNuggetState(_pageId, DisplayMode2.Discarded);
                        ConfiguredApplication.Instance.Store.UpdateDocumentState(_pageId, false, DisplayMode2.Discarded);
                        _state = ActivationState.Abandoned;
                    }
                    else if (_processor != null && _processor.ChildCount == 1 && _processor.Configuration.IsFeatured())
                    {
                        _state = ActivationState.Prompting;
                        // Becoming deferred here means the finally block keeps the mutex held for
                        // the next prompt.
                        _isDeferred = true;
                    }
                    else
                    {
                        ConfiguredApplication.Instance.SetNuggetState(_pageId, DisplayMode2.Cancelled);
                        _state = ActivationState.Abandoned;
                    }
                }
                else if (_outcome.Kind == ScoringStage.Stage7)
                {
                    // Stage7 is the kind BeginActivation produces when the launch throws.
                    _state = ActivationState.Failed;
                    ConfiguredApplication.Instance.SetNuggetState(_pageId, DisplayMode2.Failed);
                }
                else if (_outcome.Kind == ScoringStage.Stage3 || _outcome.Kind == ScoringStage.Stage4)
                {
                    _state = ActivationState.Prompting;
                    ConfiguredApplication.Instance.SetNuggetState(_pageId, DisplayMode2.Interrupted);
                }
                else if (ApplyResult(_outcome))
                {
                    // After a successful apply, an entry id gives Completed, a Guid value (which
                    // ApplyResult accepts without saving) gives Restored, and anything else gives
                    // Loading.
                    if (_processor != null && _processor.EntryId != Guid.Empty)
                        _state = ActivationState.Completed;
                    else if (_outcome != null && _outcome.Value is Guid)
                        _state = ActivationState.Restored;
                    else
                        _state = ActivationState.Loading;

                    ConfiguredApplication.Instance.SetNuggetState(_pageId, DisplayMode2.Saved);
                }
                else
                {
                    TypedResult typedResult = _outcome;
                    if (typedResult != null)
                    {
                        // Payment status Failed maps to Loading and Refunded maps to Denied. Any
                        // other status leaves the state Idle for the checks below.
                        if (typedResult.State == PaymentStatus.Failed)
                            _state = ActivationState.Loading;
                        else if (typedResult.State == PaymentStatus.Refunded)
                            _state = ActivationState.Denied;
                    }

                    if (_state == ActivationState.Idle)
                    {
                        // A deferred flow that received an int takes it as the page index, for
                        // example 2 becomes entry 2 with state Indexed. Any other value ends as
                        // Completed.
                        if (_isDeferred)
                        {
                            if (_outcome.Value is int)
                            {
                                _pageIndex = (int)_outcome.Value;
                                _state = ActivationState.Indexed;
                            }
                            else
                            {
                                _state = ActivationState.Completed;
                            }
                        }
                        else
                        {
                            _state = ActivationState.Completed;
                        }
                    }
                    // Every path through this branch marks the nugget Completed, including Loading
                    // and Denied.
                    ConfiguredApplication.Instance.SetNuggetState(_pageId, DisplayMode2.Completed);
                }

                Log(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(140366) + _state.ToString());
                // The record keeps how its processing ended, which the audit-work handler reads
                // next: the return code the screen closed with, and the outcome when the screen
                // handed back a value (none when it was left, as Proceed leaves it).
                if (_processor != null)
                {
                    _processor.m_subDocProcessingOutcome = new SubDocumentOutcome { CompletionCode = (int)_outcome.Kind };
                    _processor.DocState = _outcome.Value == null ? null : _outcome;
                }
                // The outcome is stored for the multiplicity handler whatever its kind.
                ConfiguredApplication.theApp.MultiplicityHandler.StoreLastOutcome(_outcome);
                if (_intent != null)
                {
                    ViewHelpers.UnregisterAndDispose(_intent);
                    _intent = null;
                }
            }
            finally
            {
                // The mutex is released only when not deferred, and an ApplicationException from
                // the release is swallowed so that the finally block does not throw it.
                if (!_isDeferred)
                {
                    try
                    {
                        ConfiguredApplication.Instance.ConfigMutex.ReleaseMutex();
                    }
                    catch (ApplicationException)
                    {
                    }
                }
            }
        }

        //*****************************************************************
        // ApplyResult - applies a returned document to the processor
        //*****************************************************************

        private bool ApplyResult(Result2 result)
        {
            // Returns whether the result was applied.
            bool handled = false;
            bool skipSave = false;

            ConfiguredApplication app = ConfiguredApplication.Instance;
            // When the stored record value matches the decoded string, the hidden and single-child
            // saves below are skipped.
            if (app.Store.GetRecordValue(_processor.ContextId2, StringDecoder.DecodeString(112747)) == StringDecoder.DecodeString(9280))
                skipSave = true;

            // Stage2 is applied only when not deferred. A deferred Stage2 falls through and
            // returns false.
            if (result.Kind == ScoringStage.Stage2)
            {
                if (!_isDeferred)
                {
                    // A Guid value counts as applied without touching the processor.
                    if (result.Value is Guid)
                        return true;

                    // The value is cast directly, so it must be an XmlDocument at this point.
                    _processor.WorkingDocument = (XmlDocument)result.Value;
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(140403) + _processor.WorkingDocument.OuterXml);
                    _processor.RefreshFromContext(_activity);

                    // Save paths in priority order: a pending load is applied without saving,
                    // because CommitOutcome stores it; an existing record is saved and logged; a
                    // hidden form tries a save; a non-empty single-child form tries a save with
                    // the flag set. Anything else returns false.
                    if (_isPendingLoad)
                    {
                        handled = true;
                    }
                    else if (_processor.HasRecord)
                    {
                        _processor.Save();
                        _processor.LogPending();
                        handled = true;
                    }
                    else if (_processor.IsHidden && !skipSave)
                    {
                        handled = _processor.TrySave(false, _activity);
                    }
                    else if (_processor.ChildCount == 1 && !skipSave && !_processor.IsEmpty)
                    {
                        handled = _processor.TrySave(true, _activity);
                    }
                    return handled;
                }
            }

            if (result.Kind == ScoringStage.Stage1)
            {
                if (_abandonOnCancel)
                    handled = true;

                if (_processor != null && _processor.Configuration.IsFeatured() && _processor.ChildCount == 1)
                    handled = true;
            }

            return handled;
        }

        /// <summary>
        /// Entry point for a screen's result. The activity's Preferences value is used as is when
        /// it is already a TypedResult, and otherwise it is wrapped in one.
        /// </summary>
        public void SetOutcome(LocationActivity activity)
        {
            object preferences = activity.Preferences;
            if (preferences is TypedResult)
            {
                SetOutcome((TypedResult)preferences);
                return;
            }
            SetOutcome(new TypedResult(activity.Preferences));
        }

        /// <summary>
        /// Stores the outcome and evaluates it immediately, so Outcome is set before HandleOutcome
        /// reads it.
        /// </summary>
        private void SetOutcome(TypedResult outcome)
        {
            Outcome = outcome;
            HandleOutcome();
        }

        /// <summary>
        /// Drops the current processor so that CurrentRecord rebuilds it from storage, picking up
        /// any saved document.
        /// </summary>
        internal FormXmlProcessor TakeRecord()
        {
            _processor = null;
            return CurrentRecord;
        }

        /// <summary>
        /// States that HandleOutcome can set and that IsReady and IsValid test. The logs print them
        /// through ToString.
        /// </summary>
        public enum ActivationState
        {
            Idle = 0,
            Loading = 1,
            Denied = 2,
            Completed = 3,
            Indexed = 4,
            Prompting = 5,
            Abandoned = 6,
            Failed = 7,
            Restored = 8,
            Ready = 9,
        }
    }
}
