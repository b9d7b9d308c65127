/*
 * Resolves an item reference into an item name and an optional subitem name. Calculate then fills
 * the amount, either by parsing the document's formatted text or through the supplied getter for
 * the given row and column. decimal.MinusOne means there is no amount, and both text methods
 * return null in that case.
 */
using System;
using System.Collections.ObjectModel;

namespace App
{
	/// <summary>
	/// A decimal amount read from an item of the document and written
	/// with a prefix and a fixed number of decimals.
	/// </summary>
	public class LocalizedDecimalValue: PercentageCalculatorBase
	{
		string itemname;
		string subitemname;
		DecimalSubItemGetter getter;
		string valueprefix;
		int row;
		int column;
		IResultDocument document;
		int decimals;
		decimal amount = decimal.MinusOne;

		public LocalizedDecimalValue(IResultDocument doc, DecimalSubItemGetter valuegetter, string reference, string prefix, int inrow, int incolumn, int indecimals)
		{
			document = doc;
			getter = valuegetter;
			row = inrow;
			column = incolumn;

			// The reference is split on colons and the first character of the first part is
			// dropped, so the reference must not be empty. subitemname stays null unless one of
			// the two patterns below matches.
			string[] parts = reference.Split(':', StringSplitOptions.None);
			string first = parts[0];
			itemname = first.Substring(1);
			if (parts.Length > 1)
			{
				string second = parts[1];
				if (second.StartsWith(ResourceStrings.ReadString(452)))
				{
					// Skips the first four characters and keeps everything up to the first closing
					// parenthesis.
					subitemname = second.Substring(4);
					subitemname = subitemname.Split(')', StringSplitOptions.None)[0];
				}
				else if (second == ResourceStrings.ReadString(461) && parts.Length == 3)
				{
					subitemname = second + ResourceStrings.ReadString(476) + parts[2];
				}
			}

			valueprefix = prefix;
			decimals = indecimals;
		}

		public override Collection<string> GetOptions()
		{
			Collection<string> options = new Collection<string>();
			options.Add(itemname);
			return options;
		}

		public override void SetInputText(string val)
		{
			if (val != null && val != "")
			{
				amount = ItemParser.ParseDecimal(val, decimal.MinusOne);
			}
		}

		public void Calculate()
		{
			if (!string.IsNullOrEmpty(itemname))
			{
				if (itemname.IndexOf(ResourceStrings.ReadString(329)) != -1)
				{
					decimal parsed = decimal.MinusOne;
					// Only item names that contain the marker try this path. decimal.TryParse uses
					// the current culture, and a failed parse falls through to the getter.
					if (decimal.TryParse(document.FormatText(ResourceStrings.ReadString(479) + itemname + ResourceStrings.ReadString(84), row), out parsed))
					{
						amount = parsed;
						return;
					}
				}
			}

			amount = getter.Invoke(document, itemname, subitemname, row, column);
		}

		public decimal GetAmount()
		{
			return amount;
		}

		public string FormatWithPrefix(string prefix)
		{
			if (GetAmount() != decimal.MinusOne)
			{
				return valueprefix + amount.ToString(ResourceStrings.ReadString(447));
			}

			return null;
		}

		public override string GetInputText()
		{
			if (amount != decimal.MinusOne)
			{
				return valueprefix + amount.ToString(ResourceStrings.ReadString(444) + decimals.ToString());
			}

			return null;
		}

		public override bool IsEnabled()
		{
			return false;
		}
	}
}
