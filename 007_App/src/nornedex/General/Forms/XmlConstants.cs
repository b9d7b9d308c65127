namespace nornedex.General.Forms
{
  /// <summary>
  /// The element and attribute names of the layered annotation (vehicle inspection) result, which
  /// LayeredAnnotationCache both writes and reads. No other file names them in plain text
  /// (AnnotationActivity and ScribbleActivity write theirs through hidden strings), so they are
  /// written from the constants' own names, agreeing with the literal paths of LayeredAnnotationCache
  /// where those name the same nodes ("*/Annotation", "Layer[@zoneTypeId=...]", "*/Annotation/Cost",
  /// "*/Annotation/Checklist") and with the root its comments name. TRUE is "yes", the word
  /// XmlHelper.GetBoolAttribute reads back as true.
  /// </summary>
  public static class XmlConstants
  {
    public const string ROOT_VEHICLE_INSPECTION_RESULT = "VehicleInspectionResult";
    public const string TAG_ANNOTATION = "Annotation";
    public const string TAG_LAYER = "Layer";
    public const string TAG_CHECKLIST = "Checklist";
    public const string TAG_COST = "Cost";
    public const string TAG_COST_POINT = "CostPoint";
    public const string TAG_COST_ITEM = "CostItem";
    public const string TAG_FUEL = "Fuel";
    public const string WORK_ORDER_DELIVERY_REPORT_ITEM_LC = "workOrderDeliveryReportItem";

    public const string TAG_ID_STRING = "Id";
    public const string ATTR_VEHICLE_ID = "vehicleId";
    public const string TAG_VALUE = "value";
    public const string TAG_LIST_ENTRY_ID = "listEntryId";
    public const string TAG_ZONE_TYPE_ID = "zoneTypeId";
    public const string TAG_CLASS_TYPE_ID = "classTypeId";
    public const string TAG_SCRIBBLE_IMAGE = "scribbleImage";
    public const string TAG_FUEL_GAUGE_ID = "fuelGaugeId";
    public const string TAG_DESCRIPTION = "description";
    public const string TAG_NO_EXCESS = "noExcess";
    public const string TAG_ATTR_NO_EXCESS = "noExcess";
    public const string TAG_SUB_TOTAL = "subTotal";
    public const string TAG_GRAND_TOTAL = "grandTotal";
    public const string TAG_AMOUNT = "amount";
    public const string TAG_BACK_SLASH_VAT = "vat";

    public const string VAT_ID_STANDARD = "standard";
    public const string NULL_GUID = "00000000-0000-0000-0000-000000000000";
    public const string TRUE = "yes";
    public const string DECIMAL_ZERO = "0";
    public const string DECIMAL_FORMAT_STRING = "0.00";
    public const string EMPTY = "";
  }
}
