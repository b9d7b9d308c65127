namespace nornedex.General.Forms
{
  /// <summary>
  /// The store's setting under which a vehicle inspection (layered annotation) definition is kept,
  /// read by LayeredAnnotationCache.InitAnnotationDefinition; written from its name like XmlConstants.
  /// </summary>
  public static class XmlStructure
  {
    public const string ROOT_DATASTORE_VEHICLE_INSPECTION_DEFINITION = "VehicleInspectionDefinition";
  }
}
