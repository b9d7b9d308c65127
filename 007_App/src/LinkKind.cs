namespace App
{
	/// <summary>
	/// The store's settings that hold when the primary and secondary data were last taken
	/// (DateKey) and last changed (ChangeKey); LocationActivity shows a row out of step when the
	/// change is the later. Written from that caller; the setting names are the constants' own.
	/// </summary>
	public static class LinkKind
	{
		public const string PrimaryDateKey = "PrimaryDate";
		public const string PrimaryChangeKey = "PrimaryChange";
		public const string SecondaryDateKey = "SecondaryDate";
		public const string SecondaryChangeKey = "SecondaryChange";
	}
}
