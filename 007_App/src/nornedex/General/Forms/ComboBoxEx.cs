/*
 * A combo box whose entries are either data items or action entries with negative ids. Picking an
 * action entry opens a create screen: a custom record form when a template id can be found,
 * otherwise the standard detail activity started for a result. SetNewEntry later inserts the
 * returned record, restores or sets the selection, may pass the record to the parent form and
 * fires CreateNewHandler. InitGeneral also binds a scoring handler that maps the selected entry to
 * a score from the config store and reports it to the page layout. The SetResult overloads restore
 * a saved selection from a stored id string or Guid.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.Util;
using System.Xml;
using System.Collections;
using nornedex.Android.UI;
using App;
using Storage;

namespace nornedex.General.Forms
{
    /// <summary>
    /// This class extends ComboBox to allow it to have
    /// a "create new" option and service semi-automatically
    /// 
    /// It also controls what happens with score, depending on which list entry is selected.
    /// </summary>
    public class ComboBoxEx : ComboBox, IFormHost
    {
        /// <summary>
        /// Negative ids mark action entries rather than data. The selection handler, InvokeEdit,
        /// GetStringResult and SetResult compare list entry ids against these values.
        /// </summary>
        private const int ListItemNewInstance = -100;
        private const int ListItemEditOldInstance = -101;
        private const int ListItemCloudSearch = -102;
        private const int ListItemNewWithNameOnly = -103;

        /// <summary>
        /// Request codes for StartActivityForResult. The result comes back to the parent activity
        /// with the code attached, so the create and edit paths can be told apart.
        /// </summary>
        private const int RequestCodeNewSubject = 5;
        private const int RequestCodeEditSubject = 37;

        /// <summary>
        /// Records that ComboBoxEx_SelectedIndexChanged is already bound, so later calls to
        /// AddCreateNewHandler do not bind it a second time.
        /// </summary>
        private bool m_haveHandler = false;
        private TabNode m_owningNugget = null;

        private int m_listIdInUse;

        public ComboBoxEx(Context context)
            : base(context)
        {
        }

        public ComboBoxEx(Context context, IAttributeSet atts, int defStyle)
            : base(context, atts)
        {
        }

        public ComboBoxEx(Context context, IAttributeSet atts)
            : base(context, atts)
        {
        }

        /// <summary>
        /// Sets the width to zero at construction and keeps the current Height.
        /// </summary>
        public ComboBoxEx(Context context, bool startWithZeroWidth)
            : base(context)
        {
            ViewHelpers.SetSize(this, 0, Height);
        }

        public TabNode OwningNugget
        {
            get { return m_owningNugget; }
            set { m_owningNugget = value; }
        }


        /// <summary>
        /// Starts at -1. SetScoreFromListEntry updates it from the config store. SetResult(string,
        /// bool, int) overwrites it directly with the score it is given.
        /// </summary>
        private int m_score = -1;
        public int Score { get { return m_score; } }


        public int ListIdInUse
        {
            get { return m_listIdInUse; }
            set { m_listIdInUse = value; }
        }

        private EventHandler m_createNewHandler;
        /// <summary>
        /// Explicit accessors over a private delegate, so SetNewEntry can invoke it after a
        /// returned record has been inserted.
        /// </summary>
        public event EventHandler CreateNewHandler
        {
            add
            {
                m_createNewHandler += value;
            }
            remove
            {
                m_createNewHandler -= value;
            }
        }

        public object GenericTag
        {
            get { return m_genericTag; }
            set { m_genericTag = value; }
        }

        /// <summary>
        /// Returns a boxed int for a ConfigEntry, a Guid for a ChildEntry and null for anything
        /// else. Callers must check the runtime type.
        /// </summary>
        public object SelectedIdOrGuid()
        {
            Object item = SelectedItem;
            if (item is ConfigEntry)
            {
                return ((ConfigEntry)item).Id;
            }
            else if (item is ChildEntry)
            {
                object res = ((ChildEntry)item).Id;
                return res;
            }
            return null;

        }


        /// <summary>
        /// Get the result as an ID. If valid, return int.
        /// </summary>
        public int SelectedId()
        {
            ConfigEntry item = ViewHelpers.GetSelectedEntry(this);
            if (item != null)
            {
                return item.Id;
            }
            return -1;
        }

        /// <summary>
        /// Return guid associated with it, or Guid.Empty
        /// </summary>
        public Guid SelectedGuid()
        {
            // The as-cast gives Guid.Empty for int-based ConfigEntry items and for an empty
            // selection.
            ChildEntry d = SelectedItem as ChildEntry;
            if (d != null)
            {
                return d.Id;
            }
            return Guid.Empty;
        }

        public object SelectedItem
        {
            get { return ViewHelpers.GetSelectedItem(this); }
        }

        public void AddCreateNewOption(object tagId, int listEntryId)
        {
            // The appended entry uses the caller's listEntryId. The selection handler only acts on
            // it if that id is one of the four action ids; any other id gives a plain entry.
            ViewHelpers.AddItem(this, new ConfigEntry(listEntryId, ConfiguredApplication.Instance.GetResourceString(2131427412)));
            ViewHelpers.ConfigureComboBox(this);
            AddCreateNewHandler(tagId);
        }


        /// <summary>
        /// Set ComboBox so that when the "create new" option is selected, it
        /// calls back into the Configured Form
        /// </summary>
        /// <param name="tagId"></param>
        public void AddCreateNewHandler(object tagId)
        {
            // The tag is overwritten on every call, so the latest tag wins. The cloud-search and
            // name-only cases read it as an int and treat a negative value as an error.
            GenericTag = tagId;
            if (!m_haveHandler)
            {
                ViewHelpers.BindItemSelected(this, new EventHandler<AdapterView.ItemSelectedEventArgs>(ComboBoxEx_SelectedIndexChanged));
                m_haveHandler = true;
            }
        }


        /// <summary>
        /// Runs the index changed handling manually, for cases where dependent controls
        /// need recalculating but the control has not actually set the selected index yet.
        /// </summary>
        public void ForceIndexChangedEventForSomeReason()
        {
            // Passing null for the event args works because the handler never reads them.
            ComboBoxEx_SelectedIndexChanged(this, null);
        }


        /// <summary>
        /// If user selects the option to "create new", call a newly
        /// created Activity with a new Document
        /// </summary>
        void ComboBoxEx_SelectedIndexChanged(object sender, EventArgs e)
        {
            Object item = SelectedItem;
            if (item is ConfigEntry)
            {
                m_item = (ConfigEntry)item;
                // Only action entries are handled here. Ordinary selections do nothing in this
                // handler; scoring is bound separately in InitGeneral.
                if (m_item.Id == ListItemNewInstance || m_item.Id == ListItemEditOldInstance || m_item.Id == ListItemCloudSearch || m_item.Id == ListItemNewWithNameOnly)
                {
                    string entityNiceName = "";
                    bool showDescription = true;
                    bool showAddress = false;
                    bool showContact = false;
                    string resultError = null;

                    // Each case picks a label resource and which detail fields to show. Three
                    // cases also set m_configUniqueName, which later selects the template id and
                    // the custom mapping. ListItemNewInstance keeps whatever m_configUniqueName
                    // held before, from SetConfigUniqueName or an earlier selection.
                    int id = m_item.Id;
                    switch (id)
                    {
                        case ListItemNewInstance:
                            entityNiceName = ConfiguredApplication.Instance.GetResourceString(2131427574);
                            break;
                        case ListItemEditOldInstance:
                            entityNiceName = ConfiguredApplication.Instance.GetResourceString(2131427564);
                            showAddress = true;
                            showContact = true;
                            m_configUniqueName = StringDecoder.DecodeString(75099);
                            break;
                        case ListItemCloudSearch:
                            entityNiceName = ConfiguredApplication.Instance.GetResourceString(2131427575);
                            showAddress = true;
                            showContact = true;
                            m_configUniqueName = StringDecoder.DecodeString(74733);
                            // A negative int tag blocks this choice with an error message. A tag
                            // that is not an int is not checked.
                            if (GenericTag is int)
                            {
                                if ((int)GenericTag < 0)
                                {
                                    resultError = ConfiguredApplication.Instance.GetResourceString(2131427489);
                                }
                            }
                            break;
                        case ListItemNewWithNameOnly:
                            entityNiceName = ConfiguredApplication.Instance.GetResourceString(2131427563);
                            m_configUniqueName = StringDecoder.DecodeString(216);
                            showContact = true;
                            showDescription = false;
                            if (GenericTag is int)
                            {
                                if ((int)GenericTag < 0)
                                {
                                    resultError = ConfiguredApplication.Instance.GetResourceString(2131427512);
                                }
                            }
                            break;
                    }
                    // On error only a message is shown and no form opens. The selection stays on
                    // the action entry.
                    if (!string.IsNullOrEmpty(resultError))
                    {
                        ConfiguredApplication.ShowMessage(resultError);
                    }
                    else
                    {

                        LocationActivity parentForm = ParentConfiguredForm;
                        bool usedCustomMapping = false;
                        if (parentForm != null)
                        {

                            int templateId = -1;
                            // Looks for the template id first in a parent-form value keyed by the
                            // config unique name, then in an attribute on the owning nugget, else
                            // -1. For example, a value of "12" gives templateId 12 and opens the
                            // custom form; an empty value with no nugget gives -1 and opens the
                            // standard form. Int32.Parse throws on a non-numeric value.
                            string templateNumberStr = parentForm.SelectValue(string.Format(StringDecoder.DecodeString(113453), m_configUniqueName));
                            if (string.IsNullOrEmpty(templateNumberStr))
                            {
                                if (m_owningNugget != null)
                                {
                                    templateId = m_owningNugget.GetIntAttribute(StringDecoder.DecodeString(113560), -1);
                                }
                            }
                            else
                            {
                                templateId = Int32.Parse(templateNumberStr);
                            }

                            if (templateId != -1)
                            {
                                usedCustomMapping = true;
                                // Takes the first matching node, so at least one mapping node must
                                // exist for this unique name or the indexer throws.
                                XmlElement customMapping = (XmlElement)parentForm.GetNodes(string.Format(StringDecoder.DecodeString(113577), m_configUniqueName))[0];
                                CreateNewWithCustomForm(templateId, customMapping);
                            }
                        }
                        // The standard form is used when there is no parent activity or no
                        // template id was found.
                        if (!usedCustomMapping)
                        {
                            CreateNewWithStandardForm(entityNiceName, showAddress, showContact, showDescription);

                        }

                    }
                }

            }

        }

        /// <summary>
        /// Invoke edit on the currently selected Document.
        /// </summary>
        /// <param name="editType">--edit and similar</param>
        /// <param name="templateId"></param>
        public void InvokeEdit(int editType, int templateId)
        {

            Object item = SelectedItem;

            // Edits are skipped when nothing is selected and when an action entry is selected,
            // since neither holds a record to edit.
            if (item == null) return;

            // No Edit for placeholder or create new
            if (item is ConfigEntry)
            {
                ConfigEntry listItem = ((ConfigEntry)item);
                if (listItem.Id == ListItemNewInstance || listItem.Id == ListItemEditOldInstance || listItem.Id == ListItemCloudSearch || listItem.Id == ListItemNewWithNameOnly)
                {
                    return;
                }
            }

            // Only edit types -200 to -203 do anything. The label stays empty and the field flags
            // keep their defaults, so the standard edit form always gets the same layout.
            if (editType == -200 || editType == -201 || editType == -202 || editType == -203)
            {
                string entityNiceName = "";
                bool showDescription = true;
                bool showAddress = false;
                bool showContact = false;
                LocationActivity parentForm = ParentConfiguredForm;
                bool usedCustomMapping = false;
                // The custom path reuses m_configUniqueName as left by the last create selection
                // or SetConfigUniqueName to find its mapping node.
                if (parentForm != null && templateId != -1)
                {
                    usedCustomMapping = true;
                    XmlElement customMapping = (XmlElement)parentForm.GetNodes(string.Format(StringDecoder.DecodeString(113577), m_configUniqueName))[0];
                    GeneralEditWithCustomForm(templateId, customMapping);
                }
                if (!usedCustomMapping)
                {
                    GeneralEditWithStandardForm(entityNiceName, showAddress, showContact, showDescription);
                }

            }

        }


        /// <summary>
        /// Binds an extra selection handler alongside the others. A null handler is ignored.
        /// </summary>
        public void SetAdditionalHandler(EventHandler h)
        {
            if (h != null)
            {
                ViewHelpers.BindItemSelected(this, new EventHandler<AdapterView.ItemSelectedEventArgs>(h.Invoke));
            }
        }


        public void CreateNewWithStandardForm(string entityNiceName, bool showAddress, bool showContact, bool showDescription)
        {            
            // Compares the last character of the prompt with the separator and appends the
            // separator only if it is missing, so it appears once before the entity name. An empty
            // resource skips the check and gets just the name.
            string prompt = ConfiguredApplication.Instance.GetResourceString(2131427413);
            if (prompt.Length > 0)
            {
                if (prompt.Substring(prompt.Length - 1) != StringDecoder.DecodeString(5396)) prompt += StringDecoder.DecodeString(5396);
            }

            prompt += entityNiceName;

            string xmlToUpdate = StringDecoder.DecodeString(6224);

            int viewWidth = ViewHelpers.GetWidth(ConfiguredApplication.theApp.Context);
            int viewHeight = ViewHelpers.GetHeight(ConfiguredApplication.theApp.Context);

            // Registers the nugget and this combo box before launching, because the activity
            // result arrives later through the parent activity rather than as a return value.
            ConfiguredApplication.theApp.SetInvokingNuggetSource((UploadFieldBase)m_owningNugget, this);

            Intent intent = ViewHelpers.CreateDetailIntent(ConfiguredApplication.Instance.Context, xmlToUpdate, prompt, StringDecoder.DecodeString(6257), showAddress, showContact, showDescription, viewWidth, viewHeight);
            ParentConfiguredForm.StartActivityForResult(intent, RequestCodeNewSubject);


        }

        public void GeneralEditWithStandardForm(string entityNiceName, bool showAddress, bool showContact, bool showDescription)
        {

            // Unlike the create prompt, the edit prompt is simply the decoded prefix plus the
            // name, with no separator check.
            string prompt = StringDecoder.DecodeString(113670) + entityNiceName;

            string xmlToUpdate = StringDecoder.DecodeString(6224);

            int viewWidth = ViewHelpers.GetWidth(ConfiguredApplication.theApp.Context);
            int viewHeight = ViewHelpers.GetHeight(ConfiguredApplication.theApp.Context);

            ConfiguredApplication.theApp.SetInvokingNuggetSource((UploadFieldBase)m_owningNugget, this);

            // Uses the forwarded intent variant and RequestCodeEditSubject, so the parent handles
            // the result as an edit.
            Intent intent = ViewHelpers.CreateDetailIntentForwarded(ConfiguredApplication.Instance.Context, xmlToUpdate, prompt, StringDecoder.DecodeString(6257), showAddress, showContact, showDescription, viewWidth, viewHeight);
            ParentConfiguredForm.StartActivityForResult(intent, RequestCodeEditSubject);

        }

        public void SetConfigUniqueName(string un)
        {
            m_configUniqueName = un;
        }

        public void CreateNewWithCustomForm(int templateId, XmlElement customMapping)
        {
            ConfiguredApplication.theApp.SetInvokingNuggetSource((UploadFieldBase)m_owningNugget, this);

            ConfiguredApplication.theApp.SetInvokingCustomMapping(customMapping);

            // Create uses Tier2 and edit uses Tier6. Both cast the parent activity to
            // XmlDocumentActivity, so the hosting activity must be of that type.
            ConfiguredApplication.Instance.CreateRecord(ParentConfiguredForm, templateId, Tier.Tier2, ((XmlDocumentActivity)ParentConfiguredForm).HandlerContext.ContextId);
        }

        public void GeneralEditWithCustomForm(int templateId, XmlElement customMapping)
        {
            ConfiguredApplication.theApp.SetInvokingNuggetSource((UploadFieldBase)m_owningNugget, this);

            ConfiguredApplication.theApp.SetInvokingCustomMapping(customMapping);

            ConfiguredApplication.Instance.CreateRecord(ParentConfiguredForm, templateId, Tier.Tier6, ((XmlDocumentActivity)ParentConfiguredForm).HandlerContext.ContextId);



        }
        /// <summary>
        /// Inserts at count - 1, which places the new entry before the last item, usually the
        /// create-new entry added by AddCreateNewOption. For example, [A, B, New] becomes [A, B, C,
        /// New] with selectNewEntry = 2. An empty list inserts at 0.
        /// </summary>
        public void SetNewEntry(int triggeringId, Guid localGuid, string description, bool setAsSelected, bool propagate)
        {
            int selectedIndex = SelectedIndex;
            int selectNewEntry = ViewHelpers.GetItemCount(this) - 1;
            if (selectNewEntry < 0) selectNewEntry = 0;

            ViewHelpers.InsertItem(this, selectNewEntry, new ChildEntry(localGuid, description));
            // Moves the selection 0, then to the new entry, then back to 0, refreshing after each
            // step. The method name records that the new item is not displayed without this.
            SelectedIndex = 0;
            ForceRefreshOtherwiseItWontDisplayNewlyAdded();
            SelectedIndex = selectNewEntry;
            ForceRefreshOtherwiseItWontDisplayNewlyAdded();
            SelectedIndex = 0;
            ForceRefreshOtherwiseItWontDisplayNewlyAdded();


            // Ends either on the new entry or on the index selected before the insert.
            if (setAsSelected)
            {
                SelectedIndex = selectNewEntry;
            }
            else
            {
                SelectedIndex = selectedIndex;
            }
            if (propagate)
            {
                // Only records created through the name-only entry are passed on. The parent form
                // receives the trigger id, Guid, description and this combo box.
                if (triggeringId == ListItemNewWithNameOnly)
                {
                    if (ParentConfiguredForm != null)
                    {
                        ParentConfiguredForm.UpdateComboBoxEntries(triggeringId, localGuid, description, this);
                    }

                }

            }


            // Fired last with null args, after the selection has settled.
            if (m_createNewHandler != null)
            {
                m_createNewHandler(this, null);
            }

        }

        /// <summary>
        /// It seems that sometimes the form auto-sizes to the width of the comboboxes, and you want them at the largest size, for
        /// more recognizable single-click selection.
        /// </summary>
        /// <param name="combo"></param>
        public static void FitToLargest(ComboBox combo, TabNode nugget)
        {
            // Measures each item's text and keeps the widest. When an item is not wider but its
            // width plus padding exceeds the current width, it returns without resizing. For
            // example, with orig 300 and padding 40, widths 100 then 280 set highest to 280, and a
            // following 270 stops the loop because 310 > 300. A combo with zero width never stops
            // early.
            int orig = combo.Width;

            float highest = 0;

            Annotation.TextMeasurer measurer = Annotation.TextMeasurer.ForView(combo);

            int addedWidth = nugget.ScaleWidth(App.Layout.ComboBoxExtraWidth);

            foreach (var item in ViewHelpers.GetItems(combo))
            {

                float nextWidth = measurer.Measure(item.ToString(), combo).Width;

                if (nextWidth > highest)
                {
                    highest = nextWidth;
                }
                else if (nextWidth + addedWidth > orig && orig > 0)
                {
                    // We've already got the largest (or not definition) - stop now.
                    return;
                }
            }
            // Add some for luck
            ViewHelpers.SetSize(combo, (int)(highest  + addedWidth), combo.Height);

        }


        private LocationActivity ParentConfiguredForm
        {
            // Resolved from the view's context on every read. The selection handler allows for a
            // null result.
            get { return ViewHelpers.GetContextActivity(this); }
        }


        public string GetStringResult()
        {
            Object item = SelectedItem;
            if (item is ConfigEntry)
            {
                ConfigEntry litem = (ConfigEntry)item;
                // The create-new and name-only entries yield null. Any other ConfigEntry,
                // including the edit and cloud-search entries, yields its id as text, for example
                // "-102".
                if (litem.Id == ListItemNewInstance || litem.Id == ListItemNewWithNameOnly)
                {
                    return null;
                }
                else
                {
                    return litem.Id.ToString();
                }

            }
            
            if (item == null) return null;

            if (item is ChildEntry)
            {
                Guid guid = ((ChildEntry)item).Id;
                // Guid entries are formatted with a decoded format string. SetResult(string)
                // recognises this form by its prefix when loading.
                return guid.ToString(StringDecoder.DecodeString(104855));
            }

            return item.ToString();
        }

        


        /// <summary>
        /// The nugget must be both a PickerFieldBase and an IComboHost; options are populated
        /// before the two selection handlers are bound.
        /// </summary>
        public void InitGeneral(TabNode nugget, int listId)
        {
            m_owningNugget = nugget;

            ((PickerFieldBase)m_owningNugget).PopulateOptions((IComboHost)m_owningNugget);
            ViewHelpers.BindItemSelected(this, new EventHandler<AdapterView.ItemSelectedEventArgs>(m_owningNugget.Context.OnViewClicked));

            ViewHelpers.BindItemSelected(this, new EventHandler<AdapterView.ItemSelectedEventArgs>(scoringItem_Selected));

        }

        public void InitSimple(TabNode nugget)
        {
            m_owningNugget = nugget;
        }

        private ConfigEntry m_item;

        private string m_configUniqueName;

        private void scoringItem_Selected(object sender, EventArgs e)
        {
            Object item = SelectedItem;
            // Walks from the nugget's grandparent, a FormSection, to its parent PageLayout. This
            // needs m_owningNugget set before any selection fires.
            PageLayout o = (PageLayout)((FormSection)m_owningNugget.Parent.Parent).Parent;

            if (item is ConfigEntry)
            {
                if (m_owningNugget != null)
                {
                    ConfigEntry sectedf = (ConfigEntry)item;
                    int oldScore = m_score;

                    // A changed score is reported with the old value and bindings are reapplied.
                    // An unchanged score, or a non-ConfigEntry item, is instead forwarded as a
                    // source change with the current score.
                    bool changedScore = SetScoreFromListEntry(sectedf.Id);
                    if (changedScore)
                    {
                        o.NotifyChanged(m_owningNugget, oldScore);
                        o.ApplyBindings(m_owningNugget);
                        return;
                    }
                }
            }
            o.ForwardSourceChange(m_owningNugget as UploadFieldBase, m_score);
            o.ApplyBindings(m_owningNugget);

        }

        /// <summary>
        /// A list entry id of -1 leaves the score alone. Returns true only when the stored score
        /// changed. For example, a score of 5 and an entry whose setting is 5 returns false.
        /// </summary>
        private bool SetScoreFromListEntry(int listEntryId)
        {
            int old = m_score;
                if (listEntryId != -1)
            {
                m_score = ConfiguredApplication.Instance.Store.ConfigStore.GetSetting(listEntryId);
            }
            return !(old == m_score);
        }

        /// <summary>
        /// Loaded values take saved string id and decode to selected index, useful for loading up saved instances.
        /// </summary>
        /// <param name="stringListId"></param>
        internal void SetResult(string stringListId)
        {
            int score = -1;
            if (!string.IsNullOrEmpty(stringListId))
            {
                // Strings with the decoded prefix are parsed as a Guid and matched against
                // ChildEntry items. All others are parsed as an int, which throws on non-numeric
                // text.
                if (stringListId.StartsWith(StringDecoder.DecodeString(69831)))
                {
                    Guid dataListId = new Guid(stringListId);
                    SelectedIndex = ChildEntry.IndexOfId(ViewHelpers.GetItems(this), dataListId);

                }
                else
                {
                    score = Convert.ToInt32(stringListId);
                    SelectedIndex = ConfigEntry.FindIndex(ViewHelpers.GetItems(this), stringListId);
                }


            }
            // Guid and empty inputs leave score at -1, so the stored score is unchanged. An int id
            // such as "42" loads the setting for entry 42.
            SetScoreFromListEntry(score);



        }




        /// <summary>
        /// For computable, when running data.
        /// </summary>
        /// <param name="stringId"></param>
        internal void SetResult(string stringId, bool isMandatory)
        {
            SetResult(stringId, isMandatory, -1);
        }

        internal void SetResult(string stringId, bool isMandatory, int oldScore)
        {
            if (!string.IsNullOrEmpty(stringId))
            {
                // The cloud-search id is never restored as a selection. For other ids the score is
                // set straight from oldScore, defaulting to -1 through the two-argument overload,
                // with no config lookup.
                if (stringId != ListItemCloudSearch.ToString())
                {

                    m_score = oldScore;
                    SelectedIndex = ConfigEntry.FindIndex(ViewHelpers.GetItems(this), stringId);
                }

            }
            // For a mandatory field, a lone entry with id >= 0 is selected. With two entries where
            // the second has a negative id, as in [Item, CreateNew], the first is selected.
            if (isMandatory)
            {
                int count = ViewHelpers.GetItemCount(this);
                if (count == 1)
                {
                    ConfigEntry lc = ViewHelpers.GetItems(this)[0] as ConfigEntry;
                    if (lc != null)
                    {
                        if (lc.Id >= 0)
                        {
                            SelectedIndex = 0;
                            return;
                        }
                    }
                }
                else if (count == 2)
                {
                    ConfigEntry lc2 = ViewHelpers.GetItems(this)[1] as ConfigEntry;
                    if (lc2 != null)
                    {
                        if (lc2.Id<0)
                         {
                              SelectedIndex = 0;
                              return;
                        }

                    }
                }
            }

        }

        /// <summary>
        /// Returns this instance for callers working through the form-host interface.
        /// </summary>
        public ComboBoxEx GetComboBoxEx()
        {
            return this;
        }

        public View MainControl()
        {
            return this;
        }

        internal void FreeResources()
        {
            base.FreeResources();
        }



    }


}
