using System;
using System.Xml;
using UtilitiesMD;
using App;
using App.Configuration;
using Annotation;

namespace nornedex.General.Forms
{
  /// <summary>
  /// An in-memory cache for a datastore, so that multiple forms may use the same datastore and not require the data
  /// to be refreshed.
  /// </summary>
  [global::Android.Runtime.Preserve(AllMembers = true)]
public class LayeredAnnotationCache
  {
    #region Private_Data

    private XmlDocument m_deliveryResult;
    private XmlDocument m_annotationDefinition;
    private XmlDocument m_layeredAnnotationResult;
    private Boolean m_suppressDamageCharges;
    private Int32 m_annotationFuelCostPencePerLitre;
    private Int32 m_annotationExcessAmountPence;
    private Int32 m_annotationValetCappedAmountPence;
    private Int32 m_annotationWindscreenExcessAmountPence;
    private Int32 m_annotationMinimumFuelCap;
    private Int32 m_standardVATRateListEntryId;
    private Int32 m_checklistImagesListId;
    private Int32 m_annotationDefinitionId;
    private JobMode m_annotationJobMode;

    private const Int32 DELIVERY_TEMPLATE_ID = 18145;
    private const Int32 COLLECTION_TEMPLATE_ID = 18218;
    /// <summary>
    /// Both ADDITIONAL ids have the same values as the main delivery and collection ids. Because of
    /// this, any template id other than these two falls through to JobMode.FinalDelivery.
    /// </summary>
    private const Int32 DELIVERY_TEMPLATE_ADDITIONAL_ID = 18145;
    private const Int32 COLLECTION_TEMPLATE_ADDITIONAL_ID = 18218;

    #endregion Private_Data
    #region Public_Properties

    /// <summary>
    /// Inspection - this is the result of the delivery invsepction, for reference in the next inspection.
    /// Collection - this is the result of the delivery that will previously have inspected this vehicle.
    ///              It can be NULL because it is possible to 'collect' a vehicle which had not been previously
    ///              delivered in the old system.  We should get rid of this situation as we move to the new inspection 
    ///              system.
    /// </summary>
    public XmlDocument DeliveryResult { get { return m_deliveryResult; } set { m_deliveryResult = value; } }
    /// <summary>
    /// This definition document hast the same structure as the layered annotation result.  So it has 
    /// a root ('VehicleInspectionResult') element, there is then an <Annotation> element under this
    /// (in the actual result there are also other elements other than <Annotation>).
    /// Under this you have the <Layer> elements.  They have zoneTypeId attributes which are used
    /// to create the layer popups.
    /// In inspection layers there is a <Section> element in this annotation definition, which has an 
    /// OrderByStarting attribute.  This forces the 'Other Items' section to appear above the Bodywork in
    /// inspection.  This is used in the layered annotation view constructor to create a list of the sections.
    /// </summary>
    public XmlDocument AnnotationDefinition
    {
      get 
      { 
        // This is a lazy load that uses the Id attribute on the current Annotation element. It
        // needs LayeredAnnotationResult to be set, or AnnotationElement will fail.
        if (m_annotationDefinition == null)
        {
          Int32 definitionId = AnnotationElement().IntegerAttribute(XmlConstants.TAG_ID_STRING, -1);
          InitAnnotationDefinition(definitionId);
        }
        return m_annotationDefinition; 
      }
      set { m_annotationDefinition = value; }
    }
    /// <summary>
    /// The layered annotation editor fragment updates this existing result.  This blank result will have been populated
    /// with user preferences (battery warning lights) when it was first created at the start of the inspection.
    /// </summary>
    public XmlDocument LayeredAnnotationResult { get { return m_layeredAnnotationResult; } set { m_layeredAnnotationResult = value; } }
    /// <summary>
    /// Whether or not to suppress charges for damage
    /// </summary>
    public Boolean SuppressDamageCharges { get { return m_suppressDamageCharges; } set { m_suppressDamageCharges = value; } }

    public Int32 AnnotationFuelCostPencePerLitre { get { return m_annotationFuelCostPencePerLitre; } set { m_annotationFuelCostPencePerLitre = value; } }
    public Int32 AnnotationExcessAmountPence { get { return m_annotationExcessAmountPence; } set { m_annotationExcessAmountPence = value; } }
    public Int32 AnnotationValetCappedAmountPence { get { return m_annotationValetCappedAmountPence; } set { m_annotationValetCappedAmountPence = value; } }
    public Int32 AnnotationWindscreenExcessAmountPence { get { return m_annotationWindscreenExcessAmountPence; } set { m_annotationWindscreenExcessAmountPence = value; } }
    public Int32 AnnotationMinimumFuelCapPence { get { return m_annotationMinimumFuelCap; } set { m_annotationMinimumFuelCap = value; } }
    public Int32 StandardVATRateListEntryId { get { return m_standardVATRateListEntryId; } set { m_standardVATRateListEntryId = value; } }
    public Int32 ChecklistImagesListId { get { return m_checklistImagesListId; } set { m_checklistImagesListId = value; } }

    public Int32 AnnotationDefinitionId { get { return m_annotationDefinitionId; } set { m_annotationDefinitionId = value; } }
    /// <summary>
    /// Initialise the annotation definition result from the datastore cache
    /// </summary>
    /// <param name="definitionId"></param>
    public XmlDocument InitAnnotationDefinition(Int32 definitionId)
    {
      // When the requested id equals AnnotationDefinitionId, nothing is reloaded and the existing
      // document is returned. That document may be null.
      if (definitionId != m_annotationDefinitionId)
      {
        String layeredAnnotationDefinition = ConfiguredApplication.Instance.Store.GetSettingValue(definitionId, XmlStructure.ROOT_DATASTORE_VEHICLE_INSPECTION_DEFINITION);
        // An empty or missing definition string leaves the previous definition in place.
        if (!String.IsNullOrEmpty(layeredAnnotationDefinition))
        {
          m_annotationDefinition = new XmlDocument();
          m_annotationDefinition.LoadXml(layeredAnnotationDefinition);
        }
      }
      return m_annotationDefinition;
    }

    /// <summary>
    /// Initialise the layered annotation result from the delivery report workorder element, or
    /// an initial result (which is used for a collection report)
    /// </summary>
    /// <param name="deliveryReportWorkOrderItem"></param>
    internal void InitialiseLayeredAnnotationResult(XmlElement initialResult, XmlElement deliveryReportWorkOrderItem, XmlElement fuelCostPencePerLitre, XmlElement excessAmount, XmlElement windscreenExcess, XmlElement valetCappedAmount, XmlElement minimumFuelCap, Int32 templateId, XmlElement standardVATRate, Int32 checklistImagesListId, XmlElement suppressDamageCharges)
    {
      // The shared layered cache is cleared first, so nothing cached from a previous job is
      // combined with the values loaded below.
      ConfiguredApplication.theApp.ClearLayeredCache();
      // The template id alone picks the job mode. UpdateCosts only recalculates charges when the
      // mode is JobMode.Collection.
      if (templateId == DELIVERY_TEMPLATE_ID || templateId == DELIVERY_TEMPLATE_ADDITIONAL_ID)
      {
        AnnotationJobMode = JobMode.Inspection;
      }
      else if (templateId == COLLECTION_TEMPLATE_ID || templateId == COLLECTION_TEMPLATE_ADDITIONAL_ID)
      {
        AnnotationJobMode = JobMode.Collection;
      }
      else
      {
        AnnotationJobMode = JobMode.FinalDelivery;
      }

      // Fuel cost is read as an integer already in pence per litre, so it is not multiplied by
      // 100. Like the other values, it defaults to -1 when the attribute is missing.
      m_annotationFuelCostPencePerLitre = fuelCostPencePerLitre.IntegerAttribute(XmlConstants.TAG_VALUE, -1);
      // The amount is read as a decimal number of pounds and changed to whole pence. The cast
      // drops any fraction of a penny, so "12.50" becomes 1250. A missing attribute gives the
      // default -1, which becomes -100.
      m_annotationExcessAmountPence = (Int32)(XmlHelper.GetDecimalAttribute(excessAmount, XmlConstants.TAG_VALUE, -1) * 100);
      m_annotationWindscreenExcessAmountPence = (Int32)(XmlHelper.GetDecimalAttribute(windscreenExcess, XmlConstants.TAG_VALUE, -1) * 100);
      m_annotationValetCappedAmountPence = (Int32)(XmlHelper.GetDecimalAttribute(valetCappedAmount, XmlConstants.TAG_VALUE, -1) * 100);
      m_annotationMinimumFuelCap = (Int32)(XmlHelper.GetDecimalAttribute(minimumFuelCap, XmlConstants.TAG_VALUE, -1) * 100);
      m_standardVATRateListEntryId = standardVATRate.IntegerAttribute(XmlConstants.TAG_LIST_ENTRY_ID, -1);
      m_checklistImagesListId = checklistImagesListId;

      // A missing attribute means damage charges are not suppressed.
      m_suppressDamageCharges = XmlHelper.GetBoolAttribute(suppressDamageCharges, XmlConstants.TAG_VALUE, false);

      m_layeredAnnotationResult = new XmlDocument();
      String demoResOverride = null;

      if (initialResult != null)
      {
        // Loading from OuterXml builds a separate document. Later edits to the result do not
        // change the element that was passed in.
        m_layeredAnnotationResult.LoadXml(initialResult.OuterXml);
      }
      else
      {
        String deliveryReportId = null;
        if (deliveryReportWorkOrderItem != null)
        {
          deliveryReportId = deliveryReportWorkOrderItem.GetAttribute(XmlConstants.TAG_VALUE);
        }

        // The delivery report id is wrapped in NULL_GUID on both sides. When there is no id, the
        // element is written with empty content.
        String initialVIResult = String.Format("<{0}><{1}><{2}Id>{3}</{2}Id></{1}></{0}>",
                                                XmlConstants.ROOT_VEHICLE_INSPECTION_RESULT,
                                                XmlConstants.TAG_ANNOTATION,
                                                XmlConstants.WORK_ORDER_DELIVERY_REPORT_ITEM_LC,
                                                                            String.IsNullOrEmpty(deliveryReportId) ? "" : XmlConstants.NULL_GUID
                                                + deliveryReportId + XmlConstants.NULL_GUID);
        m_layeredAnnotationResult.LoadXml(initialVIResult);
      }

      // This must run after m_layeredAnnotationResult is loaded, because the delivery result is
      // located through that document.
      m_deliveryResult = InitDeliveryResult(demoResOverride);
    }

    /// <summary>
    /// Initialise the delivery result (result from the delivery report this workorder was associated with)
    /// </summary>
    /// <param name="demoResOverride"></param>
    internal XmlDocument InitDeliveryResult(String demoResOverride)
    {
      // With no current result there is nothing to follow, so no delivery result is cached.
      if (m_layeredAnnotationResult == null)
      {
        return null;
      }

      // Check the incoming inspection result to see if it refers to a delivered vehicle.  In which
      // case cache the deliveryResult element.
      XmlNode deliveryReportId = m_layeredAnnotationResult.SelectSingleNode("*/" + XmlConstants.WORK_ORDER_DELIVERY_REPORT_ITEM_LC);
      if (deliveryReportId == null)
      {
        return null;
      }
      String dripId = deliveryReportId.InnerText;
      // The Guid constructor throws if the stored id is not in a Guid format.
      XmlDocument deliveryRes = ConfiguredApplication.Instance.Store.LoadDocument(new Guid(dripId));
      // The override is only used when the datastore returned no document for this id. A stored
      // document always takes priority.
      if (!String.IsNullOrEmpty(demoResOverride))
      {
        if (deliveryRes == null)
        {
          deliveryRes = new XmlDocument();
          deliveryRes.LoadXml(demoResOverride);
        }
      }

      XmlDocument result = null;

      if (deliveryRes != null)
      {
        XmlNode annotationRootNode = deliveryRes.SelectSingleNode("*/Annotation");
        if (annotationRootNode != null)
        {
          // The parent of Annotation, which is the root, is copied into a new document. Later
          // changes to the delivery result then stay separate from the document the store
          // returned.
          XmlElement documentElement = annotationRootNode.ParentNode as XmlElement;
          if (documentElement != null)
          {
            result = new XmlDocument();
            result.LoadXml(documentElement.OuterXml);
          }
        }
      }
      // Returns null when there is no stored document or when it has no Annotation element.
      return result;
    }

    /// <summary>
    /// Get a collection of all the Damage blocks for the specified zone Id, comparing
    /// the Zone/ZoneTypeId attribute value.
    /// </summary>
    internal XmlNodeList CurrentDamageResult(Int32 zoneId)
    {
      return DamageResult(LayeredAnnotationResult, zoneId);
    }

    /// <summary>
    /// Get a collection of all the Damage blocks for the specified zone Id, comparing
    /// the Zone/ZoneTypeId attribute value.
    /// </summary>
    internal XmlNodeList DeliveryDamageResult(Int32 zoneId)
    {
      return DamageResult(DeliveryResult, zoneId);
    }

    private XmlNodeList DamageResult(XmlDocument sourceDocument, Int32 zoneId)
    {
      if (sourceDocument != null)
      {
        // This matches Damage elements at any Item, in any Layer, whose Zone/ZoneTypeId child
        // equals zoneId. Returns null when the source document is absent, not an empty list.
        return sourceDocument.SelectNodes(String.Format("*/Annotation/Layer/Item/Damage[Zone/ZoneTypeId={0}]", zoneId));
      }
      return null;
    }

    /// <summary>
    /// Get the XML element for the Additional comments for the current result
    /// </summary>
    internal XmlElement CurrentCommentsResult()
    {
      return CommentsResult(LayeredAnnotationResult);
    }

    /// <summary>
    /// Get the XML element for the Additional comments for the delivery result
    /// </summary>
    internal XmlElement DeliveryCommentsResult()
    {
      return CommentsResult(DeliveryResult);
    }

    /// <summary>
    /// Get the XML element for the Cost summary for the current result
    /// </summary>
    internal XmlElement CurrentCostSummary()
    {
      if (LayeredAnnotationResult != null)
      {
        return LayeredAnnotationResult.SelectSingleNode("*/Annotation/Cost") as XmlElement;
      }
      return null;
    }

    /// <summary>
    /// Get the XML element for the Additional comments for the specified result
    /// </summary>
    /// <param name="sourceResultDoc"></param>
    private XmlElement CommentsResult(XmlDocument sourceResultDoc)
    {
      if (sourceResultDoc != null)
      {
        return sourceResultDoc.SelectSingleNode("*/Annotation/AdditionalComments") as XmlElement;
      }
      return null;
    }

    /// <summary>
    /// Get the XML element for the Fuel and mileage for the current result
    /// </summary>
    internal XmlElement CurrentFuelAndMileageResult()
    {
      return FuelAndMileageResult(LayeredAnnotationResult);
    }

    /// <summary>
    /// Get the XML element for the Fuel and mileage for the delivery result
    /// </summary>
    internal XmlElement DeliveryFuelAndMileageResult()
    {
      return FuelAndMileageResult(DeliveryResult);
    }

    /// <summary>
    /// Get the XML element for the Fuel and mileage result
    /// </summary>
    private XmlElement FuelAndMileageResult(XmlDocument sourceResultDoc)
    {
      if (sourceResultDoc != null)
      {
        return sourceResultDoc.SelectSingleNode("*/Annotation/FuelAndMileage") as XmlElement;
      }
      return null;
    }

    /// <summary>
    /// If there is no collection checklist in this layered anno result, create one by copying from the
    /// delivery checklist results.
    /// </summary>
    internal void CopyDeliveryChecklistToCollection()
    {
      // Both documents are reached through the application-wide LayeredResults instance, not
      // necessarily through this one.
      XmlElement deliveryChecklistResult = ConfiguredApplication.theApp.LayeredResults.DeliveryChecklistResult();
      XmlElement currentChecklistResults = ConfiguredApplication.theApp.LayeredResults.CurrentChecklistResult();

      if (deliveryChecklistResult != null)
      {
        foreach (XmlElement oldLayerItem in deliveryChecklistResult.SelectNodes("Layer/Item"))
        {
          // Items without an annotationId are never copied.
          Int32 annotationId = oldLayerItem.IntegerAttribute("annotationId", -1);
          if (annotationId != -1)
          {
            // The Checklist container is created only once it is actually needed. It is created in
            // the current result document so that it can be appended under Annotation.
            if (currentChecklistResults == null)
            {
              currentChecklistResults = LayeredAnnotationResult.CreateElement(XmlConstants.TAG_CHECKLIST);
              XmlNode newCheck = ConfiguredApplication.theApp.LayeredResults.AnnotationElement().AppendChild(currentChecklistResults);
            }
            // An item is copied only when the current checklist has no item with the same
            // annotationId. Results already recorded in the collection are never overwritten, and
            // running this again adds no duplicates.
            XmlElement newLayerItem = currentChecklistResults.SelectSingleNode("Layer/Item[@annotationId='" + annotationId.ToString() + "']") as XmlElement;
            if (newLayerItem == null)
            {
              XmlHelper.ImportAndAppendElement(currentChecklistResults, oldLayerItem, true);
            }
          }
        }
      }

    }

    /// <summary>
    /// For each layer in the annotation definition that has no result yet, copy the delivery result
    /// for that layer, or create an empty one.
    /// </summary>
    internal void CopyDeliveryDamageToCollection()
    {
      // This reads the field directly, not through the lazy property. The definition must already
      // be loaded before this is called.
      foreach (XmlElement layer in this.m_annotationDefinition.SelectNodes("*/Annotation/Layer"))
      {
        Int32 zoneTypeId = layer.IntegerAttribute(XmlConstants.TAG_ZONE_TYPE_ID, -1);
        // Definition layers without a zoneTypeId are skipped.
        if (zoneTypeId != -1)
        {
          XmlElement currentLayer = GetLayerResult(zoneTypeId);
          XmlElement deliveryLayer = GetLayerDeliveryResult(zoneTypeId);

          // A layer that already has a current result is left untouched, whether or not it has
          // delivery data.
          if (currentLayer == null )
          {
            if (deliveryLayer != null)
            {
              XmlHelper.ImportAndAppendElement(AnnotationElement(), deliveryLayer, true);
            }
            else
            {
              // Creating an empty layer means every defined layer has a result element after this
              // method runs.
              InitLayerResultIfNecessary(zoneTypeId);
            }
          }
        }
      }
    }

    /// <summary>
    /// Get the XML element for the checklist for the current result
    /// </summary>
    internal XmlElement CurrentChecklistResult()
    {
      return ChecklistResult(LayeredAnnotationResult);
    }

    /// <summary>
    /// Get the XML element for the checklist for the delivery result
    /// </summary>
    internal XmlElement DeliveryChecklistResult()
    {
      return ChecklistResult(DeliveryResult);
    }

    /// <summary>
    /// Get the XML element for the checklist for the specified result
    /// </summary>
    /// <param name="sourceResultDoc"></param>
    private XmlElement ChecklistResult(XmlDocument sourceResultDoc)
    {
      if (sourceResultDoc != null)
      {
        return sourceResultDoc.SelectSingleNode("*/Annotation/Checklist") as XmlElement;
      }
      return null;
    }

    internal XmlElement AnnotationElement()
    {
      // Throws if no layered result has been initialised. Returns null when the document has no
      // Annotation element.
      return m_layeredAnnotationResult.SelectSingleNode("*/Annotation") as XmlElement;
    }

    #endregion Private_Data

    /// <summary>
    /// Set the new result for the specified popup
    /// </summary>
    internal void SetPopupResult_General(String xPathInMainDocument, XmlElement result)
    {
      // Remove the existing result
      XmlNode existingNode = m_layeredAnnotationResult.SelectSingleNode(xPathInMainDocument);
      if (existingNode != null)
      {
        // Only the first node matching the path is removed.
        existingNode.ParentNode.RemoveChild(existingNode);
      }
      // Always add the new result
      AnnotationElement().AppendChild(result);
    }

    /// <summary>
    /// Set the new result for the specified popup
    /// </summary>
    internal void SetPopupResult_Damage(Int32 layerId, Int32 zoneId, XmlElement result)
    {
      // Find the layer node, create if it doesn't exist yet
      XmlNode layerNode = m_layeredAnnotationResult.SelectSingleNode(String.Format("*/Annotation/Layer[@zoneTypeId={0}]", layerId));
      if (layerNode == null)
      {
        XmlElement layerElement = m_layeredAnnotationResult.CreateElement(XmlConstants.TAG_LAYER);
        layerElement.SetAttribute(XmlConstants.TAG_ZONE_TYPE_ID, layerId.ToString());
        layerNode = AnnotationElement().AppendChild(layerElement);
        // The new node will point to the original XML document, so fetch from the new document.
        layerNode = m_layeredAnnotationResult.SelectSingleNode(String.Format("*/Annotation/Layer[@zoneTypeId={0}]", layerId));
      }
      // Look for an existing result for shis zone in the layer node, remove if found
      XmlNode existingZoneResult = layerNode.SelectSingleNode(String.Format("Item/Damage[Zone/ZoneTypeId={0}]", zoneId));
      if (existingZoneResult != null)
      {
        // Only the first matching Damage element is removed, so at most one earlier result for
        // this zone is replaced per call.
        existingZoneResult.ParentNode.RemoveChild(existingZoneResult);
      }
      // Always add the new result
      layerNode.AppendChild(result);
    }

    internal void SetLayerScribble(Int32 layerId, String scribbleBytes)
    {
      // The scribble needs a layer element to hold its attribute, so one is created if it does not
      // exist.
      XmlElement layerNode = InitLayerResultIfNecessary(layerId);
      layerNode.SetAttribute(XmlConstants.TAG_SCRIBBLE_IMAGE, scribbleBytes);
    }

    /// <summary>
    /// If there is no result for this layer yet, create one empty one.
    /// </summary>
    internal XmlElement InitLayerResultIfNecessary(int layerId)
    {
      XmlElement layerRes = GetLayerResult(layerId);
        if (layerRes == null)
        {
          XmlElement layerElement = m_layeredAnnotationResult.CreateElement(XmlConstants.TAG_LAYER);
          layerElement.SetAttribute(XmlConstants.TAG_ZONE_TYPE_ID, layerId.ToString());
          // Layer elements are appended as the last child of Annotation, after any other results
          // already there.
          layerRes = AnnotationElement().AppendChild(layerElement) as XmlElement;
          layerRes = m_layeredAnnotationResult.SelectSingleNode(String.Format("*/Annotation/Layer[@zoneTypeId={0}]", layerId)) as XmlElement;
        }
      return layerRes;
    }

    internal void ClearLayerResult(Int32 layerId)
    {
      XmlElement layerRes = GetLayerResult(layerId);
      if (layerRes != null)
      {
        // After removal an empty layer carrying only zoneTypeId is re-created. GetLayerResult
        // therefore still finds a layer after it has been cleared.
        layerRes.ParentNode.RemoveChild(layerRes);
        InitLayerResultIfNecessary(layerId);
      }
    }

    internal String GetLayerScribble(Int32 layerId)
    {
      return GetScribble(m_layeredAnnotationResult, layerId);
    }

    internal String GetDeliveryScribble(Int32 layerId)
    {
      return GetScribble(m_deliveryResult, layerId);
    }

    private String GetScribble(XmlDocument doc, Int32 layerId)
    {
      if (doc != null)
      {
        XmlElement layerRes = doc.SelectSingleNode(String.Format("*/Annotation/Layer[@zoneTypeId={0}]", layerId)) as XmlElement;
        if (layerRes != null)
        {
          // GetAttribute returns an empty string when the layer has no scribble. Null is returned
          // only when the document or the layer is missing.
          return layerRes.GetAttribute(XmlConstants.TAG_SCRIBBLE_IMAGE);
        }
      }
      return null;
    }

    internal XmlElement GetLayerResult(Int32 layerId)
    {
      return m_layeredAnnotationResult.SelectSingleNode(String.Format("*/Annotation/Layer[@zoneTypeId={0}]", layerId)) as XmlElement;
    }

    internal XmlElement GetLayerDeliveryResult(Int32 layerId)
    {
      if (m_deliveryResult != null)
      {
        return m_deliveryResult.SelectSingleNode(String.Format("*/Annotation/Layer[@zoneTypeId={0}]", layerId)) as XmlElement;
      }
      return null;
    }

    internal XmlElement GetLayerDefinition(Int32 layerId)
    {
      if (m_annotationDefinition != null)
      {
        return m_annotationDefinition.SelectSingleNode(String.Format("*/Annotation/Layer[@zoneTypeId={0}]", layerId)) as XmlElement;
      }
      return null;
    }

    internal XmlElement GetAnnotationItemDefinition(Int32 zoneTypeId, Int32 annotationId)
    {
      // Item definitions come from the zone type's annotations in the store, not from the
      // annotation definition document.
      XmlDocument result = ConfiguredApplication.theApp.Store.LoadDocument(zoneTypeId);
      if (result != null)
      {
        return result.SelectSingleNode(String.Format("*/Layer/Annotation[@annotationTypeId={0}]", annotationId)) as XmlElement;
      }
      return null;
    }
    #region Additional_Code


    public JobMode AnnotationJobMode { get { return m_annotationJobMode; } set { m_annotationJobMode = value; } }

    internal void SetLayeredAnnotationDefinitionIntoResult(Int32 definitionId, Int32 vehicleId)
    {
      // Both ids are written as attributes on the Annotation element. AnnotationDefinition later
      // reads the Id attribute from here when it loads lazily.
      AnnotationElement().SetAttribute(XmlConstants.TAG_ID_STRING, definitionId.ToString());
      AnnotationElement().SetAttribute(XmlConstants.ATTR_VEHICLE_ID, vehicleId.ToString());
    }

    /// <summary>
    /// Go through all the annotation sections and calculate the cost of the annotation
    /// </summary>
    /// <returns></returns>
    static XmlElement RecalculateCosts()
    {
      // Cost elements are created by the result document so that SetPopupResult_General can append
      // them to it.
      XmlElement costPoint = ConfiguredApplication.theApp.LayeredResults.LayeredAnnotationResult.CreateElement(XmlConstants.TAG_COST);

      ChargeCollection charges = new ChargeCollection(ConfiguredApplication.theApp.LayeredResults.AnnotationExcessAmountPence, ConfiguredApplication.theApp.LayeredResults.AnnotationWindscreenExcessAmountPence, ConfiguredApplication.theApp.LayeredResults.AnnotationValetCappedAmountPence, ConfiguredApplication.theApp.LayeredResults.StandardVATRateListEntryId);
      Int32 fuelElementId = ConfiguredApplication.theApp.LayeredResults.CurrentFuelAndMileageResult().IntegerAttribute(XmlConstants.TAG_FUEL_GAUGE_ID, -1);
      // A fuel charge is added only when the gauge value is positive and greater than
      // AnnotationMinimumFuelCapPence. The gauge value itself is passed as the amount.
      if (fuelElementId > 0)
      {
        if (fuelElementId > ConfiguredApplication.theApp.LayeredResults.AnnotationMinimumFuelCapPence)
        {
          charges.AddDetail(ItemCodes.ItemCodeFive, XmlConstants.TAG_FUEL, fuelElementId, ConfiguredApplication.theApp.LayeredResults.StandardVATRate());
        }
      }

      XmlElement checklistItemsContainer = ConfiguredApplication.theApp.LayeredResults.CurrentChecklistResult();
      Boolean hasChecklistNoExcess = false;
      if (checklistItemsContainer != null)
      {
        XmlNodeList checklistItemsList = checklistItemsContainer.SelectNodes("Layer/Item");
        // The no-excess flag from checklist items is worked out, but only the flag from annotation
        // items is written onto the cost element.
        hasChecklistNoExcess = UpdateChargesForItems(charges, checklistItemsList);
      }

      // Checklist items live under Annotation/Checklist/Layer, so this path does not count them a
      // second time.
      XmlNodeList allAnnotationItems = ConfiguredApplication.theApp.LayeredResults.LayeredAnnotationResult.SelectNodes("*/Annotation/Layer/Item");
      Boolean hasAnnotationNoExcess = UpdateChargesForItems(charges, allAnnotationItems);

      // Create the cost for this by outputting all the values from the list.
      foreach (ChargeLine oneArea in charges)
      {
        XmlElement areaResult = ConfiguredApplication.theApp.LayeredResults.LayeredAnnotationResult.CreateElement(XmlConstants.TAG_COST_POINT);
        costPoint.AppendChild(areaResult);
        // Store
        areaResult.SetAttribute(XmlConstants.TAG_ZONE_TYPE_ID, oneArea.Id.ToString());
        areaResult.SetAttribute(XmlConstants.TAG_DESCRIPTION, ConfiguredApplication.theApp.Store.GetPageNameById(oneArea.Id));
        if (oneArea.IsExempt)
        {
          // Exempt lines are given no totals at all, only the no-excess flag and descriptions
          // without amounts.
          areaResult.SetAttribute(XmlConstants.TAG_NO_EXCESS, XmlConstants.TRUE);
          UpdateDescriptions(oneArea, areaResult, false);
        }
        else
        {
          // VAT is the sum of each detail's ComputeShare, in pence.
          Int32 vat = VATTotal(oneArea);
          if (ItemCodes.IsItemCodeOne(oneArea.Id))
          {
            // Item code one lines are capped. If the line has a fixed amount, or its total plus
            // VAT is above the cap, the cap is stored as the subtotal, VAT as zero, and
            // descriptions are written without amounts. For example, a total of 30000, VAT of 6000
            // and a cap of 25000 give a subtotal of 25000 and a grand total of 0.
            if (oneArea.HasFixedAmount || (oneArea.Total + vat) > oneArea.Cap)
            {
              areaResult.SetAttribute(XmlConstants.TAG_SUB_TOTAL, oneArea.Cap.ToString());
              areaResult.SetAttribute(XmlConstants.TAG_GRAND_TOTAL, XmlConstants.DECIMAL_ZERO);
              UpdateDescriptions(oneArea, areaResult, false);
            }
            else
            {
              areaResult.SetAttribute(XmlConstants.TAG_SUB_TOTAL, oneArea.Total.ToString());
              // The GRAND_TOTAL attribute holds the VAT amount in pence, not the subtotal plus
              // VAT.
              areaResult.SetAttribute(XmlConstants.TAG_GRAND_TOTAL, vat.ToString());
              UpdateDescriptions(oneArea, areaResult, true);
            }
          }
          else
          {
            areaResult.SetAttribute(XmlConstants.TAG_SUB_TOTAL, oneArea.Total.ToString());
            areaResult.SetAttribute(XmlConstants.TAG_GRAND_TOTAL, vat.ToString());
            UpdateDescriptions(oneArea, areaResult, true);
          }
        }
      }
      
      // The flag is written with Boolean.ToString, so it reads "True" or "False".
      costPoint.SetAttribute(XmlConstants.TAG_ATTR_NO_EXCESS, hasAnnotationNoExcess.ToString());
      return costPoint;
    }

    /// <summary>
    /// Return the VAT total for this area in pence
    /// </summary>
    /// <param name="oneArea"></param>
    private static Int32 VATTotal(ChargeLine oneArea)
    {
      Int32 vatTotal = 0;
      if (oneArea.Details != null)
      {
        foreach (ChargeDetail descr in oneArea.Details)
        {
          vatTotal += descr.ComputeShare();
        }
      }
      return vatTotal;
    }

    /// <summary>
    /// Add descriptions to this area result
    /// </summary>
    /// <param name="oneArea"></param>
    /// <param name="areaResult"></param>
    /// <param name="appendVAT">True if we are appending VAT for any particualr reason, false is not</param>
    private static void UpdateDescriptions(ChargeLine oneArea, XmlElement areaResult, Boolean appendVAT)
    {
      if (oneArea.Details != null)
      {
        foreach (ChargeDetail descr in oneArea.Details)
        {
          XmlElement singleDescr = ConfiguredApplication.theApp.LayeredResults.LayeredAnnotationResult.CreateElement(XmlConstants.TAG_COST_ITEM);
          areaResult.AppendChild(singleDescr);
          // Store
          singleDescr.SetAttribute(XmlConstants.TAG_DESCRIPTION, descr.Name);
          Int32 total = descr.ComputeShare();
          if (appendVAT)
          {
            // Pence are turned into pounds, for example 1250 becomes 12.50. Any comma is replaced
            // with a dot so that a culture using a comma as the decimal separator still writes a
            // dot.
            singleDescr.SetAttribute(XmlConstants.TAG_AMOUNT, ((Decimal)total / 100).ToString(XmlConstants.DECIMAL_FORMAT_STRING).Replace(',', '.'));
          }
        }
      }
    }

    /// <summary>
    /// Calculate what the charged are for this set of nodes of <Damage>, <Operation> or <Items> type.
    /// Returns true if any of the damages have no excess
    /// </summary>
    /// <param name="charges"></param>
    /// <param name="items"></param>
    private static Boolean UpdateChargesForItems(ChargeCollection charges, XmlNodeList items)
    {
      Boolean hadNoExcess = false;
      if (items != null)
      {
        foreach (XmlElement oneItem in items)
        {
          Int32 zoneId = oneItem.IntegerAttribute(XmlConstants.TAG_ZONE_TYPE_ID, -1);
          Int32 itemId = oneItem.IntegerAttribute(XmlConstants.TAG_CLASS_TYPE_ID, -1);
          // A missing subtotal gives -1, and that value is passed on as the item cost.
          Int32 itemCost = oneItem.IntegerAttribute(XmlConstants.TAG_SUB_TOTAL, -1);
          String description = oneItem.XmlAttributeValue(XmlConstants.TAG_DESCRIPTION, XmlConstants.EMPTY);
          if( XmlHelper.GetBoolAttribute(oneItem, XmlConstants.TAG_ATTR_NO_EXCESS, false) ) {
            hadNoExcess = true;
          };

          // Items with extra code four are recorded as exemptions and never add an amount or VAT.
          if (ExtraCodes.IsExtraCodeFour(itemId))
          {
            charges.AddExemption(zoneId, description);
          }
          else
          {
            // attrVat will be equal to VAT_ID_NONE, VAT_ID_REDUCED or VAT_ID_STANDARD.
            // Convert this VAT ID into a rate.  If we cannot convert, zero rate is applied
            String att_vat_value = oneItem.XmlAttributeValue(XmlConstants.TAG_BACK_SLASH_VAT, XmlConstants.EMPTY);
            Int32 vatConst = -1;
            // Only the VAT_ID_STANDARD value changes the id, to charges.Limit. Every other value keeps
            // -1, which VATRateFromListEntryId turns into a zero rate.
            if (att_vat_value == XmlConstants.VAT_ID_STANDARD)
            {
              vatConst = charges.Limit;
            }
            Decimal vatRate = LayeredAnnotationCache.VATRateFromListEntryId(vatConst);
            if (ExtraCodes.IsExtraCodeThree(itemId))
            {
              // Fixed amount items ignore the item's subtotal.
              charges.AddFixedAmount(zoneId, description, vatRate);
            }
            else
            {
              charges.AddDetail(zoneId, description, itemCost, vatRate);
            }
          }

        }
      }
      return hadNoExcess;
    }
    /// <summary>
    /// Update the costs
    /// </summary>
    internal void UpdateCosts()
    {
      // Costs are only produced for collections. In other modes any existing Cost element is left
      // as it is.
      if (m_annotationJobMode == JobMode.Collection)
      {
        // Any existing Cost element is removed before the newly calculated one is appended.
        SetPopupResult_General("*/Annotation/Cost", RecalculateCosts());
      }
    }

    public static Decimal VATRateFromListEntryId(Int32 listEntryId)
    {
      Decimal vatRate = new Decimal();
      // Gives a zero rate when the id is -1, when the list entry is empty, or when TryParseDecimal
      // fails and leaves vatRate at zero.
      if (listEntryId != -1)
      {
        String stdVatRate = ConfiguredApplication.theApp.Store.GetPageNameById(listEntryId);
        if(!String.IsNullOrEmpty(stdVatRate)) {
          ViewHelpers.TryParseDecimal(stdVatRate, out vatRate, null);
        }
      }
      return vatRate;
    }

    /// <summary>
    /// Conveneince wrapper around VATRateFromListEntryId
    /// </summary>
    public Decimal StandardVATRate()
    {
      return VATRateFromListEntryId(StandardVATRateListEntryId);
    }
    #endregion Additional_Code
  }
}
