namespace nornedex.General.Forms
{
  /// <summary>
  /// The properties of an audit work listing's audit-level state that AuditWorkMultiplicityHandler reads; PageRepository's
  /// GetAuditWorkListingPropertyValue and GetPropertyValueInt look each up by the value's name.
  /// </summary>
  public enum AuditPropertiesEnum
  {
    AuditWorkChosenState, MultiplicityTypeCategory, MultiplicityState
  }
}
