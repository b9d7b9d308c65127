namespace nornedex.General.Forms
{
  /// <summary>
  /// The properties of an audit work listing's own settings that AuditWorkMultiplicityHandler reads; PageRepository's
  /// GetAuditWorkListingPropertyValue and GetPropertyValueInt look each up by the value's name.
  /// </summary>
  public enum AuditWorkListingPropertiesEnum
  {
    StartOfDayCalcHours
  }
}
