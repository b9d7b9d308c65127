namespace App
{
	/// <summary>
	/// A whole number read and written through its text form.
	/// </summary>
	public class ConvertedIntegerValue: IntegerValue
	{
		public ConvertedIntegerValue()
		{
		}

		public override void SetInputText(string val)
		{
			// Null or empty input leaves the number as it was.
			if (val != null && val != "")
			{
				number = NumberText.ParseNumber(val);
			}
		}

		public override string GetInputText()
		{
			return NumberText.FormatNumber(number);
		}

		public override bool IsEnabled()
		{
			return true;
		}
	}
}
