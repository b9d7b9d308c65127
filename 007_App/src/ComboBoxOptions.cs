namespace App
{
	/// <summary>
	/// Ids the option controls pass to the store: Items is the list of options a group offers
	/// and Settings the form its permissions and picks are read from. None selects nothing in
	/// FillComboBox, as the -1 its other callers pass. Written from the callers, which give no
	/// values for Items and Settings: they take negative ids apart from the special lists the
	/// code passes (-2, -6, -10, -12).
	/// </summary>
	public static class ComboBoxOptions
	{
		public const int None = -1;
		public const int Items = -20;
		public const int Settings = -21;
	}
}
