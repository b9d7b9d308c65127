namespace nornedex.General.Forms
{
  /// <summary>
  /// The properties of an audit work listing's start-of-day settings that AuditWorkMultiplicityHandler reads; PageRepository's
  /// GetAuditWorkListingPropertyValue and GetPropertyValueInt look each up by the value's name.
  /// </summary>
  public enum AuditWorkListingAuditPropertiesEnum
  {
    StartOfDayPerformed, StartOfDayTemplateId
  }
}
