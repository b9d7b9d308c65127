/*
 * Drives the sequence of audit work items that belong to one work order shown in a location
 * activity. Process loads the work order from the store and decides what comes next: a
 * start-of-day item, one existing or newly created work item, or a user choice. It then either
 * starts the sub-document flow with the chosen guid or opens a selection screen for a result. When
 * the executing form reports back through StoreLastOutcome, OneAuditWorkProcessingFinished maps
 * the recorded outcome to a NextActionEnum value, which StillProcessing, StillProcessingWorkOrder
 * and InError expose to the caller. The preferential guid, the work guid list and the cached work
 * order are shared across these calls, so Process has to run before an outcome is stored, and
 * Initialise resets that state for a fresh work order.
 */
using Storage;
using nornedex.General;
using nornedex.General.Utilities;
using App;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace nornedex.General.Forms
{

  /// <summary>
  /// Asks the Xamarin.Android linker to keep every member of this class, even those reached only by
  /// reflection or serialization.
  /// </summary>
  [global::Android.Runtime.PreserveAttribute(AllMembers = true)]
  public class AuditWorkMultiplicityHandler
  {
    /// <summary>
    /// The step the caller should take after the last outcome. CONTINUE_SELECT and CONTINUE_EDIT
    /// count as still processing. FINISHED and DELETED also count as still processing the work
    /// order. BACK_TO_MAIN_ERROR is the only value InError reports.
    /// </summary>
    public enum NextActionEnum
    {
      NONE = 0,
      WORK_ORDER_FINISHED = 1,
      WORK_ORDER_DELETED = 2,
      WORK_ORDER_CONTINUE_SELECT = 3,
      WORK_ORDER_CONTINUE_EDIT = 4,
      EXIT = 5,
      BACK_TO_MAIN = 6,
      BACK_TO_MAIN_ERROR = 7,
      BACK_TO_MAIN_AND_STAY_THERE = 8
    }
    /// <summary>
    /// Process copies this from IncludeClosed when the owning form is a WorkOrderActivity;
    /// otherwise it keeps its previous value.
    /// </summary>
    bool m_ignoreGroupRestrictions;
    public bool IgnoreGroupRestrictions
    {
      get { return m_ignoreGroupRestrictions; }
      set { m_ignoreGroupRestrictions = value; }
    }

    /// <summary>
    /// Guid of the work item to start next. Guid.Empty means nothing is chosen, which makes Process
    /// open the selection screen instead of starting the sub-document flow.
    /// </summary>
    Guid m_preferentialLoadGuid;
    public Guid PreferentialLoadGuid { get { return m_preferentialLoadGuid; } }

    /// <summary>
    /// Written only together with the preferential guid in SetPreferentialGuid; every call in this
    /// class passes false.
    /// </summary>
    bool m_preferentialLoadGuidIsAutoChainingFromWorkflow;
    public bool PreferentialLoadGuidIsAutoChainingFromWorkflow { get { return m_preferentialLoadGuidIsAutoChainingFromWorkflow; } }

    /// <summary>
    /// True when Process receives a different work order id than the stored one, which forces the
    /// next-item decision to be recomputed.
    /// </summary>
    bool m_firstTimeIn;
    /// <summary>
    /// True while the selection screen, rather than a work item, produced the pending outcome. On
    /// completion this makes a Stage1 outcome go back to main, and a NONE result take the outcome's
    /// value as the chosen guid.
    /// </summary>
    bool m_areSelecting;
    bool m_optionSuppressesAutoChaining;

    private Result2 m_lastOutcome;

    LocationActivity m_owningForm;

    /// <summary>
    /// -1 means no work order. Initialise restores it, and the finished branch of
    /// OneAuditWorkProcessingFinished checks for it.
    /// </summary>
    int m_workOrderId = -1;
    List<Guid> m_workGuids;
    CacheItem m_workOrder;

    Guid m_documentSelectionWorkGuid;
    public Guid DocumentSelectionWorkGuid
    {
      get { return m_documentSelectionWorkGuid; }
      set { m_documentSelectionWorkGuid = value; }
    }

    int m_documentSelectionTemplateId;
    /// <summary>
    /// A template ID to determine which work to start with.
    /// </summary>
    public int DocumentSelectionTemplateId
    {
      get { return m_documentSelectionTemplateId; }
      set { m_documentSelectionTemplateId = value; }
    }

    bool m_notFixedTemplateIdButItIsDetermined;
    /// <summary>
    /// A boolean to provide an exception for DocSelectionID - unusual.
    /// </summary>
    public bool NotFixedTemplateIdButItIsDetermined
    {
      get { return m_notFixedTemplateIdButItIsDetermined; }
      set
      {
        m_notFixedTemplateIdButItIsDetermined = value;
      }
    }

    ActivationFlow m_subDocHandler;
    public ActivationFlow SubDocMultiplicityHandler { get { return m_subDocHandler; } set { m_subDocHandler = value; } }

    public AuditWorkMultiplicityHandler()
    {
      m_subDocHandler = new ActivationFlow();
    }

    public int WorkOrderId { get { return m_workOrderId; } set { m_workOrderId = value; } }
    public List<Guid> WorkGuids
    {
      get
      {
        // Loads lazily, only when no list is cached and the cached work order has an AuditId above
        // zero; otherwise it returns null. Once loaded, the list stays until
        // ReInitialiseWorkGuids, Initialise or the setter replaces it.
        if (m_workGuids == null)
        {
          if (m_workOrder != null)
          {
            if (m_workOrder.AuditId > 0)
              m_workGuids = ConfiguredApplication.Instance.Store.GetAuditWorkListingWorkGuids(m_workOrder.AuditId);
          }
        }

        return m_workGuids;
      }

      set { m_workGuids = value; }
    }

    private ConfiguredApplication App { get { return ConfiguredApplication.theApp; } }

    [XmlIgnore]
    public Result2 LastOutcome
    {
      get { return m_lastOutcome; }
      set { m_lastOutcome = value; }
    }

    public void InfoLog(string cat, string text)
    {
      global::Android.Util.Log.Info(cat, text);
    }

    NextActionEnum m_nextAction;
    /// <summary>
    /// True only for the two CONTINUE actions, meaning Process should be called again for the same
    /// work order.
    /// </summary>
    public bool StillProcessing { get { return m_nextAction == NextActionEnum.WORK_ORDER_CONTINUE_SELECT || m_nextAction == NextActionEnum.WORK_ORDER_CONTINUE_EDIT; } }
    public bool StillProcessingWorkOrder { get { return m_nextAction == NextActionEnum.WORK_ORDER_CONTINUE_SELECT || m_nextAction == NextActionEnum.WORK_ORDER_CONTINUE_EDIT || m_nextAction == NextActionEnum.WORK_ORDER_FINISHED || m_nextAction == NextActionEnum.WORK_ORDER_DELETED; } }
    public bool InError { get { return m_nextAction == NextActionEnum.BACK_TO_MAIN_ERROR; } }

    public void Process(LocationActivity owningForm)
    {
      // Reuses the stored id, so m_firstTimeIn is false. The next-item decision then reruns only
      // if the last action was CONTINUE_SELECT. Auto-chaining suppression is switched off for this
      // call.
      Process(m_workOrderId, owningForm, false);
    }

    public void Process(int workOrderId, LocationActivity owningForm, bool optionSuppressesAutoChaining)
    {
      // Compared before the id is overwritten: after Initialise the stored id is -1, so an
      // incoming 42 gives true.
      m_firstTimeIn = (m_workOrderId != workOrderId);
      m_workOrderId = workOrderId;

      m_owningForm = owningForm;
      m_optionSuppressesAutoChaining = optionSuppressesAutoChaining;
      if (owningForm != null)
      {
        if (owningForm is WorkOrderActivity)
          IgnoreGroupRestrictions = ((WorkOrderActivity)owningForm).IncludeClosed;
      }

      ViewHelpers.DoNothingFirst();
      m_workOrder = ConfiguredApplication.Instance.Store.GetCacheItem(workOrderId);
      // A TemplateId of -1 is the same test AreFinishedWithWorkOrder treats as finished. A No
      // result is recorded and nothing is started.
      if (m_workOrder.TemplateId == -1)
      {
        m_lastOutcome = new GuidResult(ButtonKind.No);
        return;
      }

      // For CONTINUE_EDIT on the same work order this block is skipped, so the guid set by
      // OneAuditWorkProcessingFinished is started directly.
      if (m_nextAction == NextActionEnum.WORK_ORDER_CONTINUE_SELECT || m_firstTimeIn)
      {
        ClearPreferentialGuid();
        int startOfDayTemplateId = NeedStartOfDay(m_workOrder);
        if (startOfDayTemplateId != -1)
        {
          // Unless the start-of-day performed property equals "1", a start-of-day item is
          // prepared. m_isStartOfDay is set so that completion stamps the start-of-day record. If
          // the property is "1", the guid stays empty and the selection screen opens.
          if (App.Store.GetAuditWorkListingPropertyValue(m_workOrder.AuditWorkListingId, AuditWorkListingAuditPropertiesEnum.StartOfDayPerformed) != "1")
          {
            SetPreferentialGuid(InitStartOfDay(m_workOrder, startOfDayTemplateId));
            m_isStartOfDay = true;
          }
          else
            SetPreferentialGuid(Guid.Empty);
        }
        else
          SetPreferentialGuid(WorkOrderProcess());
      }

      // The selection screen reports its choice later through the owning activity's result. The
      // Result2 returned here is empty and carries no choice.
      if (m_preferentialLoadGuid == Guid.Empty)
      {
        m_areSelecting = true;
        Result2 dialogOutcome = ChooseWorkOrderAuditWork();
      }
      else
      {
        m_areSelecting = false;
        // Hands the chosen guid and the owning form to the sub-document flow, which runs the work
        // item.
        m_subDocHandler.Start(m_preferentialLoadGuid, false, false, owningForm);
      }
    }

    /// <summary>
    /// Returns the guid of the work item to open next, or Guid.Empty to let the user choose. The
    /// audit id serves as the template id for the store calls.
    /// </summary>
    private Guid WorkOrderProcess()
    {
      int templateId = m_workOrder.AuditId;
      // Reloading also clears the preferential guid. It may then set the guid again if exactly one
      // new work guid appeared since the previous list.
      ReInitialiseWorkGuids();

      if (m_workGuids != null)
      {
        if (m_workGuids.Count > 0)
        {
          // For unrestricted templates that already have items, a new guid is requested and the
          // list is reloaded. Example: the list was [A], the reload gives [A,B], so B becomes
          // preferential and, because the count is now 2, the final else returns B.
          if (!App.Store.HasDocMultiplicityRestriction(templateId))
          {
            App.GetNewGuid(templateId, m_workGuids);
            ReInitialiseWorkGuids();
          }
        }
      }

      string auditWorkChosenState = ConfiguredApplication.Instance.Store.GetAuditWorkListingPropertyValue(m_workOrder.AuditWorkListingId, AuditPropertiesEnum.AuditWorkChosenState);
      // For restricted templates, three separate conditions each return Guid.Empty and so send the
      // user to selection.
      if (App.Store.HasDocMultiplicityRestriction(templateId))
      {
        string multiplicityTypeCategory = ConfiguredApplication.Instance.Store.GetAuditWorkListingPropertyValue(m_workOrder.AuditWorkListingId, AuditPropertiesEnum.MultiplicityTypeCategory);
        if (!string.IsNullOrEmpty(multiplicityTypeCategory))
        {
          // The stored category is lowercased before comparison. On a match the result is always
          // Empty, and a missing list is first replaced by an empty one.
          if (multiplicityTypeCategory.ToLower() == (StringDecoder.DecodeString(2359)))
          {
            if (m_workGuids == null || m_workGuids.Count == 0)
            {
              m_workGuids = new List<Guid>();
              return Guid.Empty;
            }
            else
            {
              return Guid.Empty;
            }
          }
        }

        if (!string.IsNullOrEmpty(auditWorkChosenState))
        {
          // A chosen state that is present but differs from the decoded constant means the choice
          // is not settled, so selection is required.
          if (auditWorkChosenState != StringDecoder.DecodeString(2701))
          {
            return Guid.Empty;
          }
        }

        if (m_optionSuppressesAutoChaining)
          return Guid.Empty;
      }

      // No existing items: a new guid is created, unless the multiplicity state matches and the
      // chosen state is present but differs, in which case selection is required.
      if (m_workGuids == null || m_workGuids.Count == 0)
      {
        string multiplicityState = ConfiguredApplication.Instance.Store.GetAuditWorkListingPropertyValue(m_workOrder.AuditWorkListingId, AuditPropertiesEnum.MultiplicityState);
        if (!string.IsNullOrEmpty(multiplicityState))
        {
          if (multiplicityState.ToLower() == (StringDecoder.DecodeString(2359)))
          {
            if (!string.IsNullOrEmpty(auditWorkChosenState))
            {
              if (auditWorkChosenState != StringDecoder.DecodeString(2701))
              {
                return Guid.Empty;
              }
            }
          }
        }

        return App.GetNewGuid(templateId, m_workGuids);
      }
      else if (m_workGuids.Count == 1)
      {
        return m_workGuids[0];
      }
      else
        return m_preferentialLoadGuid;
    }

    /// <summary>
    /// Opens the selection screen over the owning form. Request code 9 identifies the result when
    /// Android returns it to that activity.
    /// </summary>
    private Result2 ChooseWorkOrderAuditWork()
    {
      ViewHelpers.DoNothingFirst();

      string path = StringDecoder.DecodeString(109811);
      global::Android.Content.Intent intent = ViewHelpers.CreateAboutIntent(m_owningForm, path);
      m_owningForm.StartActivityForResult(intent, 9);
      return new Result2();
    }

    /// <summary>
    /// Only an outcome of kind Stage2 is accepted. Its value becomes the preferential guid, and a
    /// Cancel GuidResult is recorded as the last outcome.
    /// </summary>
    private void WorkOrderAuditWorkChosen(Result2 dialogOutcome)
    {
      if (dialogOutcome.Kind == ScoringStage.Stage2)
      {
        SetPreferentialGuid((Guid)dialogOutcome.Value);
        m_lastOutcome = new GuidResult(ButtonKind.Cancel);
      }
    }
    
    /// <summary>
    /// Returns Guid.Empty when active start-of-day work already exists in this audit, so no
    /// duplicate is created. Otherwise a new guid is created for the start-of-day template.
    /// </summary>
    private Guid InitStartOfDay(CacheItem workOrder, int startOfDayTemplateId)
    {
      m_workOrder = workOrder;

      if (ConfiguredApplication.theApp.Store.DoesActiveWorkExistInAudit(startOfDayTemplateId, workOrder.AuditId) != Guid.Empty)
        return Guid.Empty;
      else
        return App.GetNewGuid(workOrder.AuditId, startOfDayTemplateId);
    }

    /// <summary>
    /// Returns the configured start-of-day template id when a start-of-day is due, or -1. int.Parse
    /// throws a FormatException if the stored property is not an integer.
    /// </summary>
    public int NeedStartOfDay(CacheItem workOrder)
    {
      string hoursStr = App.Store.GetAuditWorkListingPropertyValue(workOrder.AuditWorkListingId, AuditWorkListingAuditPropertiesEnum.StartOfDayTemplateId);
      if (!string.IsNullOrEmpty(hoursStr))
      {
        XmlDocument xmldoc = App.Store.LoadAuditWorkListing(workOrder.AuditId);
        if (xmldoc != null)
        {
          // Reads the stamp that UpdateStartOfDayRecord writes as the DateTime attribute of the
          // root SODStamp element.
          XmlNode xmlnode = xmldoc.SelectSingleNode("/SODStamp/@DateTime");
          if (xmlnode != null)
          {
            DateTime sod = DateTime.Parse(xmlnode.Value);
            int hours = ConfiguredApplication.Instance.Store.GetPropertyValueInt(workOrder.AuditWorkListingId, AuditWorkListingPropertiesEnum.StartOfDayCalcHours, -1);
            // With no hours configured (-1), the stamp counts as current only if it is from today.
            // Otherwise it stays current for that many hours: a stamp at 08:00 with 12 hours
            // returns -1 until 20:00 and the template id afterwards.
            if (hours == -1)
            {
              if (sod.Date == DateTime.Now.Date)
                return -1;
            }
            else if (sod.AddHours(hours) > DateTime.Now)
              return -1;
          }
        }
        // Also reached when no document or no stamp is stored, so the first run always needs a
        // start-of-day.
        return int.Parse(hoursStr);
      }
      else
        return -1;
    }

    /// <summary>
    /// Writes the current time into the SODStamp DateTime attribute and stores the whole document,
    /// creating a document with that root element when none exists.
    /// </summary>
    private void UpdateStartOfDayRecord(CacheItem workOrder)
    {
      XmlDocument xmldoc = ConfiguredApplication.Instance.Store.LoadAuditWorkListing(workOrder.AuditId);
      XmlElement xmlel;
      if (xmldoc == null)
      {
        xmldoc = new XmlDocument();
        xmlel = xmldoc.CreateElement("SODStamp");
        xmldoc.AppendChild(xmlel);
      }
      else
      {
        xmlel = (XmlElement)xmldoc.SelectSingleNode("SODStamp");
      }

      xmlel.SetAttribute("DateTime", nornedex.General.Utilities.Misc.FormatTimestamp(DateTime.Now));

      ConfiguredApplication.Instance.Store.StoreAuditWorkListing(workOrder.AuditId, xmldoc.OuterXml);
    }

    /// <summary>
    /// Reloads the guids and compares them with the previous list. Exactly one newly appeared guid
    /// becomes preferential; zero or several leave it cleared. Example: [A,B] reloaded as [A,B,C]
    /// makes C preferential. With no previous list, no comparison is made.
    /// </summary>
    private void ReInitialiseWorkGuids()
    {
      List<Guid> priorGuids = m_workGuids;
      ClearPreferentialGuid();
      if (m_workOrder != null)
        m_workGuids = ConfiguredApplication.Instance.Store.GetAuditWorkListingWorkGuids(m_workOrder.AuditId);
      else
        m_workGuids = null;
      if (priorGuids != null)
      {
        List<Guid> newGuids = new List<Guid>();
        if (m_workGuids != null)
        {
          foreach (Guid workGuid in m_workGuids)
          {
            if (priorGuids.IndexOf(workGuid) == -1)
              newGuids.Add(workGuid);
          }
        }
        if (newGuids.Count == 1)
          SetPreferentialGuid(newGuids[0]);
      }
    }
    
    NextActionEnum NextAction { get { return m_nextAction; } }

    /// <summary>
    /// This method is reached after a previous multiple work got processed by the executing form in the initial stages of a Doc iteration.
    /// </summary>
    public void OneAuditWorkProcessingFinished()
    {
      ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Processing has finished: WO=");
      // Start-of-day gate: only Stage0 or Stage2 outcomes stamp the record and go on to normal
      // evaluation. Any other kind sends the user back to main at once and leaves m_isStartOfDay
      // set.
      if (m_isStartOfDay || (m_workOrder != null && ConfiguredApplication.Instance.Store.GetAuditWorkListingPropertyValue(m_workOrder.AuditWorkListingId, AuditWorkListingAuditPropertiesEnum.StartOfDayPerformed) == StringDecoder.DecodeString(2359)))
      {
        ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Is Start of day processing or not multi.");
        if (m_lastOutcome.Kind == ScoringStage.Stage0 || m_lastOutcome.Kind == ScoringStage.Stage2)
        {
          UpdateStartOfDayRecord(m_workOrder);
          ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "WO Outcomes: Unloaded: -> Not in error");
        }
        else
        {
          m_nextAction = NextActionEnum.BACK_TO_MAIN;
          ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "WO Outcomes: not unloaded, work WO");
          return;
        }
      }

      // Clears the action so the branches below can tell whether any of them assigned one.
      m_isStartOfDay = false;
      m_nextAction = NextActionEnum.NONE;
      switch (m_lastOutcome.Kind)
      {
        // Stage1 ends the item: a selection returns to main, and otherwise the next action depends
        // on whether the sub-document flow is deferred.
        case ScoringStage.Stage1:
          {
            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "process choice is back_to_main");
            if (m_areSelecting)
            {
              ClearPreferentialGuid();
              m_nextAction = NextActionEnum.BACK_TO_MAIN;
              ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Should Be Completed - just selecting so back to main page");
              return;
            }

            // When not deferred, the user returns to main only if the current record has an
            // outcome but a null DocState; otherwise selection continues.
            if (!m_subDocHandler.IsDeferred)
            {
              if (m_subDocHandler != null && m_subDocHandler.CurrentRecord != null)
              {
                if (m_subDocHandler.CurrentRecord.m_subDocProcessingOutcome != null)
                {
                  if (m_subDocHandler.CurrentRecord.DocState == null)
                  {
                    m_nextAction = NextActionEnum.BACK_TO_MAIN;
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Should Be Completed and outcome is null - QuitChain so back to main page");
                    return;
                  }
                }
              }
              m_nextAction = NextActionEnum.WORK_ORDER_CONTINUE_SELECT;
              ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Should Be Completed and no remaining work -> Is not single sdm -> Continue work orders");
              return;
            }
            else
            {
              ReInitialiseWorkGuids();

              // Stays -1 when no record or outcome is available, and the store's multiplicity
              // check is asked with that value.
              int completionCode = -1;
              if (m_subDocHandler != null)
              {
                if (m_subDocHandler.CurrentRecord != null)
                {
                  if (m_subDocHandler.CurrentRecord.m_subDocProcessingOutcome != null)
                  {
                    completionCode = m_subDocHandler.CurrentRecord.m_subDocProcessingOutcome.CompletionCode;
                  }
                }
              }

              if (m_workGuids != null)
              {
                // With more than one guid, selection continues. With sub-doc multiples allowed,
                // any count other than 1 (including 0) also continues. A null list or a count of 1
                // goes back to main.
                if (m_workGuids.Count > 1)
                {
                  m_nextAction = NextActionEnum.WORK_ORDER_CONTINUE_SELECT;
                  ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Should Be Completed and no remaining work -> Is single sdm -> Work guids are available -> Continue work orders");
                  return;
                }
              }
              if (m_workOrder != null)
              {
                if (ConfiguredApplication.Instance.Store.IsSubDocMultipleAllowed(m_workOrder, completionCode))
                {
                  if (m_workGuids != null)
                  {
                    if (m_workGuids.Count != 1)
                    {
                      m_nextAction = NextActionEnum.WORK_ORDER_CONTINUE_SELECT;
                      ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Should Be Completed and no remaining work -> Is single sdm -> Work guids are not a count of 1 -> Continue work orders");
                      return;
                    }
                  }
                }
              }

              m_nextAction = NextActionEnum.BACK_TO_MAIN;
              ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Should Be Completed - SdmLease so back to main");
              return;
            }
          }
        // Stage7 is the only path to BACK_TO_MAIN_ERROR, which InError reports.
        case ScoringStage.Stage7:
          {
            m_nextAction = NextActionEnum.BACK_TO_MAIN_ERROR;
            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Back to main page");
            return;
          }
        case ScoringStage.Stage8:
          {
            m_nextAction = NextActionEnum.WORK_ORDER_CONTINUE_EDIT;
            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Continue editting audit work");
            return;
          }
        // Both stages end the whole chain with EXIT.
        case ScoringStage.Stage3:
        case ScoringStage.Stage4:
          {
            m_nextAction = NextActionEnum.EXIT;
            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Attempt to quit chain");
            return;
          }
        default:
          break;
      }

      // This also refreshes m_workOrder from the store, so later branches see its current state.
      if (AreFinishedWithWorkOrder())
      {
        m_nextAction = NextActionEnum.WORK_ORDER_FINISHED;
        ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Finished with WorkOrder:" + m_workOrderId.ToString());
        ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Finished with WorkOrder:" + (m_subDocHandler.CurrentRecord == null).ToString());
        if (m_subDocHandler.CurrentRecord != null)
          ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Finished with WorkOrder:" + m_subDocHandler.CurrentRecord.ContextId.ToString() + StringDecoder.DecodeString(5396) + m_subDocHandler.CurrentRecord.EntryId.ToString());

        // Without a work order id, a record that still has a context id is reopened for editing as
        // the only work guid.
        if (m_workOrderId == -1)
        {
          if (m_subDocHandler.CurrentRecord != null)
          {
            if (m_subDocHandler.CurrentRecord.ContextId != Guid.Empty)
            {
              m_nextAction = NextActionEnum.WORK_ORDER_CONTINUE_EDIT;
              SetPreferentialGuid(m_subDocHandler.CurrentRecord.ContextId);
              m_workGuids = new List<Guid>();
              m_workGuids.Add(m_preferentialLoadGuid);
              return;
            }
          }
        }

        return;
      }

      ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Not finished with WorkOrder");

      // Outcomes typed by status: Failed and Refunded continue to selection with a cleared guid;
      // Voided edits the guid it carries; Paid edits the current preferential guid.
      TypedResult auditingLoadOutcome = m_lastOutcome as TypedResult;
      if (auditingLoadOutcome != null)
      {
        if (auditingLoadOutcome.State == PaymentStatus.Failed)
        {
          ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "RC_AUDIT_SELECTIONS ->  work order continue");
          m_nextAction = NextActionEnum.WORK_ORDER_CONTINUE_SELECT;
          ClearPreferentialGuid();
        }
        else if (auditingLoadOutcome.State == PaymentStatus.Refunded)
        {
          m_nextAction = NextActionEnum.WORK_ORDER_CONTINUE_SELECT;
          ClearPreferentialGuid();
          ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Work Order: new work");
        }
        else if (auditingLoadOutcome.State == PaymentStatus.Voided)
        {
          m_nextAction = NextActionEnum.WORK_ORDER_CONTINUE_EDIT;
          SetPreferentialGuid((Guid)auditingLoadOutcome.Value);
          ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Work Order: Continue editing");
        }
        else if (auditingLoadOutcome.State == PaymentStatus.Cancelled)
        {
          ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Work Order: Single Doc");
          int complCode = -1;
          if (m_subDocHandler != null)
          {
            if (m_subDocHandler.CurrentRecord != null)
            {
              if (m_subDocHandler.CurrentRecord.m_subDocProcessingOutcome != null)
              {
                complCode = m_subDocHandler.CurrentRecord.m_subDocProcessingOutcome.CompletionCode;
              }
            }
          }

          // While the sub-document flow is still loading, selection continues by default. It turns
          // into BACK_TO_MAIN when sub-doc multiples are not allowed and either the category
          // matches or auto-chaining is suppressed.
          if (m_subDocHandler.State == ActivationFlow.ActivationState.Loading)
          {
            m_nextAction = NextActionEnum.WORK_ORDER_CONTINUE_SELECT;
            CacheItem audiwork = ConfiguredApplication.Instance.Store.GetCacheItem(m_workOrderId);
            if (audiwork.AuditWorkListingId > 0)
            {
              ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Single Doc: is not multi");
              if (!ConfiguredApplication.Instance.Store.IsSubDocMultipleAllowed(audiwork, complCode))
              {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Single Doc: subdocs are not supposed to be multiple");
                string multiplicityTypeCategory = ConfiguredApplication.Instance.Store.GetAuditWorkListingPropertyValue(audiwork.AuditWorkListingId, AuditPropertiesEnum.MultiplicityTypeCategory);
                if (!string.IsNullOrEmpty(multiplicityTypeCategory))
                {
                  if (multiplicityTypeCategory.ToLower() == (StringDecoder.DecodeString(2359)))
                  {
                    m_nextAction = NextActionEnum.BACK_TO_MAIN;
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Back To Main: single doc option by choice");
                  }
                }

                if (m_optionSuppressesAutoChaining)
                {
                  m_nextAction = NextActionEnum.BACK_TO_MAIN;
                  ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Back To Main: Suppressed Autochaining.");
                }
              }
            }
          }
          else if (ConfiguredApplication.Instance.Store.GetAuditWorkListingPropertyValue(m_workOrder.AuditWorkListingId, AuditWorkListingWorkPropertiesEnum.State) != StringDecoder.DecodeString(9280))
          {
            m_nextAction = NextActionEnum.WORK_ORDER_CONTINUE_EDIT;
            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Single Doc: no in state multi");
          }
        }
        else if (auditingLoadOutcome.State == PaymentStatus.Paid)
        {
          m_nextAction = NextActionEnum.WORK_ORDER_CONTINUE_EDIT;
          ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "audit selections");
        }
      }
      else
      {
        ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "auditingLoadOutcome != m_lastOutcome as CAuditingLoadOutcome");

        // A Cancel GuidResult reopens the guid it carries for editing.
        GuidResult lastOutcome = m_lastOutcome as GuidResult;
        if (lastOutcome != null)
        {
          if (lastOutcome.State == ButtonKind.Cancel)
          {
            m_nextAction = NextActionEnum.WORK_ORDER_CONTINUE_EDIT;
            SetPreferentialGuid((Guid)lastOutcome.Value);
          }
        }
      }

      // Fallback when no branch assigned an action. After a selection, the outcome's value must
      // hold a Guid for the unboxing cast to succeed; otherwise selection continues.
      if (m_nextAction == NextActionEnum.NONE)
      {
        ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "If NextAction was none 0: null dialog outcome");
        if (m_areSelecting)
        {
          SetPreferentialGuid((Guid)m_lastOutcome.Value);
          m_nextAction = NextActionEnum.WORK_ORDER_CONTINUE_EDIT;

          ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Selecting work order processing: SelectionId:");
          return;
        }

        m_nextAction = NextActionEnum.WORK_ORDER_CONTINUE_SELECT;
        ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), "Missed Aaaaaa: Normal audit work processing");
      }
    }

    /// <summary>
    /// Reloads the work order and treats a TemplateId of -1 as finished, the same test Process uses
    /// before starting.
    /// </summary>
    private bool AreFinishedWithWorkOrder()
    {
      m_workOrder = ConfiguredApplication.Instance.Store.GetCacheItem(m_workOrderId);
      return (m_workOrder.TemplateId == -1);
    }

    /// <summary>
    /// Entry point for the executing form. The outcome is evaluated immediately, so the next action
    /// reflects it when this returns.
    /// </summary>
    internal void StoreLastOutcome(Result2 outcome)
    {
      LastOutcome = outcome;
      OneAuditWorkProcessingFinished();
    }

    /// <summary>
    /// Resets the per-work-order state before a fresh Process call. Because the id becomes -1, any
    /// later id counts as a first time in.
    /// </summary>
    internal void Initialise()
    {
      m_workOrderId = -1;
      m_workGuids = null;
      m_nextAction = NextActionEnum.NONE;
      m_firstTimeIn = true;
      m_areSelecting = true;
      ClearPreferentialGuid();
      m_workOrder = null;
    }

    internal void ClearPreferentialGuid()
    {
      SetPreferentialGuid(Guid.Empty, false);
    }

    /// <summary>
    /// Set when Process prepares a start-of-day item; cleared once the start-of-day gate in
    /// OneAuditWorkProcessingFinished is passed.
    /// </summary>
    bool m_isStartOfDay;

    private void SetPreferentialGuid(Guid preferential)
    {
      SetPreferentialGuid(preferential, false);
    }

    /// <summary>
    /// Keeps the guid and its auto-chaining flag written together, so the flag never describes an
    /// older guid.
    /// </summary>
    private void SetPreferentialGuid(Guid preferential, bool isAutoChainingFromWorkflow)
    {
      m_preferentialLoadGuid = preferential;
      m_preferentialLoadGuidIsAutoChainingFromWorkflow = isAutoChainingFromWorkflow;
    }
  }
}
