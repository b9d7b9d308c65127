/*
 * Parses calculator input to an int, -1 when missing or invalid, and rounds value/total to a whole
 * percentage; subclasses supply input, options and state.
 */
using System.Collections.ObjectModel;

namespace App
{
	public abstract class PercentageCalculatorBase
	{
		public abstract void SetInputText(string text);

		public abstract string GetInputText();

		public abstract Collection<string> GetOptions();

		public abstract bool IsEnabled();

		public int ParseInput(string input)
		{
			if (input != null)
			{
				if (input != "")
				{
					if (input != ResourceStrings.ReadString(1))
					{
						int result = -1;
						return int.TryParse(input, out result) ? result : -1;
					}
				}
			}
			return -1;
		}
	    
		protected int ComputePercentage(int value, int total)
		{
			return CalculatePercentage(value, total);
		}

		public static int CalculatePercentage(int value, int total)
		{
			// Adds 0.5 and truncates: 2 of 3 gives 66.67 → 67; a zero total throws.
			return (int)(value * 100 / (decimal)total + new decimal(5, 0, 0, false, 1));
		}
	}
}
