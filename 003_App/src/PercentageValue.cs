/*
 * Resolves an item reference the same way LocalizedDecimalValue does and reads an integer through
 * the supplied getter into value, where -1 means none. The stored number is in hundredths, so
 * formatting divides it by 100.
 */
using System;
using System.Collections.ObjectModel;

namespace App
{
	/// <summary>
	/// A percentage read from an item of the document, stored in hundredths.
	/// </summary>
	public class PercentageValue: NamedSettingBase
	{
		string itemname;
		string subitemname;
		IntSubItemGetter getter;
		int row;
		int column;
		IResultDocument document;
		int value = -1;

		public PercentageValue(IResultDocument doc, IntSubItemGetter valuegetter, string reference, int inrow, int incolumn)
		{
			document = doc;
			getter = valuegetter;
			row = inrow;
			column = incolumn;

			string[] parts = reference.Split(':', StringSplitOptions.None);
			string first = parts[0];
			itemname = first.Substring(1);
			if (parts.Length > 1)
			{
				string second = parts[1];
				if (second.StartsWith(ResourceStrings.ReadString(452)))
				{
					subitemname = second.Substring(4);
					subitemname = subitemname.Split(')', StringSplitOptions.None)[0];
					// Returning here ends the constructor once the first pattern matches, so the
					// second check is never reached for it.
					return;
				}

				if (second == ResourceStrings.ReadString(461) && parts.Length == 3)
				{
					subitemname = second + ResourceStrings.ReadString(476) + parts[2];
				}
			}
		}

		public override Collection<string> GetOptions()
		{
			if (names != null)
			{
				return names;
			}

			// The single-item list is created once, and the same instance is returned on later
			// calls.
			if (cachedNames == null)
			{
				cachedNames = new Collection<string>();
				cachedNames.Add(itemname);
			}

			return cachedNames;
		}

		public override void SetInputText(string val)
		{
			if (val != null && val != "")
			{
				value = Convert.ToInt32(val);
			}
		}

		public void Calculate()
		{
			// Each call overwrites value, so any value from an earlier SetInputText is lost.
			value = getter.Invoke(document, itemname, subitemname, row, column);
		}

		public int GetValue()
		{
			return value;
		}

		public string FormatWithPrefix(string prefix)
		{
			int current = GetValue();
			if (current != -1)
			{
				// Dividing by a decimal keeps the fraction, so 1250 becomes 12.5 before
				// formatting.
				return prefix + (current / new decimal(100)).ToString(ResourceStrings.ReadString(447));
			}

			return null;
		}

		public override string GetInputText()
		{
			if (value != -1)
			{
				return value.ToString();
			}

			return null;
		}

		public override bool IsEnabled()
		{
			return false;
		}
	}
}
