/*
 * Keeps an integer running total. SetInputText loads it, Shift removes an old number and adds a
 * new one, and GetInputText writes it back, with -1 meaning no value.
 */
using System;
using System.Collections.ObjectModel;

namespace App
{
	/// <summary>
	/// A whole number that is kept as a running total.
	/// </summary>
	public class IntegerValue: PercentageCalculatorBase
	{
		protected int number;

		public IntegerValue()
		{
			number = 0;
		}

		public override Collection<string> GetOptions()
		{
			return null;
		}

		public override void SetInputText(string val)
		{
			if (val != null && val != "")
			{
				number = Convert.ToInt32(val);
			}
		}

		/// <summary>
		/// From 10, Shift(7, 4) gives 13, and Shift(7, -1) gives 17.
		/// </summary>
		public void Shift(int newnumber, int oldnumber)
		{
			if (oldnumber != -1)
			{
				number -= oldnumber;
			}

			if (newnumber != -1)
			{
				number += newnumber;
			}
		}

		public int GetNumber()
		{
			return number;
		}

		public override string GetInputText()
		{
			if (number != -1)
			{
				return number.ToString();
			}

			return "";
		}

		public override bool IsEnabled()
		{
			return false;
		}
	}
}
