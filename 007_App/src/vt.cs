namespace App
{
	/// <summary>
	/// The selected index of a card payment's error field, which LocationActivity.GetDisplayText
	/// counts by. Written from that caller: the values follow the order the names appear there.
	/// </summary>
	public enum vt
	{
		creditcard_error_notconfigured = 0,
		creditcard_error_data = 1,
		creditcard_error_general = 2
	}
}
