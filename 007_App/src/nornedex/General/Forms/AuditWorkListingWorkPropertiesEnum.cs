namespace nornedex.General.Forms
{
  /// <summary>
  /// The properties of the work held in an audit work listing that AuditWorkMultiplicityHandler reads; PageRepository's
  /// GetAuditWorkListingPropertyValue and GetPropertyValueInt look each up by the value's name.
  /// </summary>
  public enum AuditWorkListingWorkPropertiesEnum
  {
    State
  }
}
