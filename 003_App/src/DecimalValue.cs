/*
 * Keeps a decimal running total. Shift adjusts it by removing an old amount and adding a new one,
 * with -1 marking an absent amount, and the total is formatted with the decimal count given at
 * construction.
 */
using System.Collections.ObjectModel;

namespace App
{
	/// <summary>
	/// A decimal amount written with a fixed number of decimals.
	/// </summary>
	public class DecimalValue: PercentageCalculatorBase
	{
		protected decimal amount;

		int decimals;

		public DecimalValue(int indecimals)
		{
			amount = 0m;
			decimals = indecimals;
		}

		public override Collection<string> GetOptions()
		{
			return null;
		}

		public override void SetInputText(string val)
		{
			if (val != null && val != "")
			{
				amount = ItemParser.ParseDecimal(val, decimal.Zero);
			}
		}

		public void Shift(decimal newamount, decimal oldamount)
		{
			if (oldamount != decimal.MinusOne)
			{
				amount -= oldamount;
			}

			if (newamount != decimal.MinusOne)
			{
				amount += newamount;
			}
		}

		public decimal GetAmount()
		{
			return amount;
		}

		public override string GetInputText()
		{
			if (amount != decimal.MinusOne)
			{
				// The format string is a resource prefix followed by the decimal count, so 2
				// decimals appends "2".
				return amount.ToString(ResourceStrings.ReadString(444) + decimals.ToString());
			}

			return "";
		}

		public override bool IsEnabled()
		{
			return false;
		}
	}
}
