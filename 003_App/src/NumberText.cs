using System;
using System.Globalization;

namespace App
{
	/// <summary>
	/// A whole number of minutes shown as clock text: 1380 is "23:00", and "01:30" reads back as 90.
	/// </summary>
	public static class NumberText
	{
		public static int ParseNumber(string text)
		{
			int colon = text.IndexOf(':');
			if (colon == -1)
			{
				return Convert.ToInt32(text);
			}
			return Convert.ToInt32(text.Substring(0, colon)) * 60 + Convert.ToInt32(text.Substring(colon + 1));
		}

		public static string FormatNumber(int minutes)
		{
			return (minutes / 60).ToString("00", CultureInfo.InvariantCulture) + ":" + (minutes % 60).ToString("00", CultureInfo.InvariantCulture);
		}
	}
}
