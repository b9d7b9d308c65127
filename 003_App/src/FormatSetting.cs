/*
 * Holds display text that formatGetter renders from a formula template. SetValue either stores
 * given text directly or, when the text is empty, rewrites the formula to point at an index and
 * then renders it. originalFormula keeps the constructor template, so the '$'-segment rewrite can
 * still find the templated segment after earlier rewrites of formula.
 */
using System.Collections.ObjectModel;
using System;

namespace App
{
	public class FormatSetting : PercentageCalculatorBase
	{
		private string inputText;
		private string formula;
		private FormatGetter formatGetter;
		private IResultDocument context;
		private string originalFormula;
		public FormatSetting(IResultDocument document, FormatGetter formatGetter, string formula)
			: base()
		{
			this.context = document;
			this.formatGetter = formatGetter;
			this.formula = formula;
			this.originalFormula = formula;
		}
		public override Collection<string> GetOptions()
		{
			return null;
		}
		public override void SetInputText(string text)
		{
			this.SetValue(text, -1);
		}
		public void SetValue(string text, int index)
		{
			if (string.IsNullOrEmpty(text))
			{
				// An index of -1, as sent by SetInputText, renders the current formula unchanged.
				if (index != -1)
				{
					if (this.formula.IndexOf(ResourceStrings.ReadString(484)) != -1)
					{
						// GetTemplateKey reads the formula before it is replaced here, so it must
						// run before the assignment takes effect.
						this.formula = this.formula.Replace(ResourceStrings.ReadString(484) + this.GetTemplateKey(), ResourceStrings.ReadString(495) + index.ToString());
					}
					else if (this.formula.IndexOf(ResourceStrings.ReadString(500)) != -1)
					{
						this.formula = ResourceStrings.ReadString(495) + index.ToString();
					}
					else
					{
						// Segments are matched by position between the original and current
						// formulas. Where the original segment starts with the marker, key and
						// marker, it becomes the index reference; otherwise the current segment is
						// copied. With three segments and the second matching, the result is seg0,
						// separator, reference, separator, seg2.
						string[] array = this.originalFormula.Split('$');
						string[] array2 = this.formula.Split('$');
						string text2 = "";
						for (int i = 0; i < array.Length; i++)
						{
							if (array[i].StartsWith(ResourceStrings.ReadString(519) + this.GetTemplateKey() + ResourceStrings.ReadString(476)))
							{
								if (i != 0)
								{
									text2 += ResourceStrings.ReadString(108);
								}
								text2 = text2 + ResourceStrings.ReadString(495) + index.ToString();
							}
							else if (i < array2.Length)
							{
								// Every segment except the first gets the separator first.
								if (i != 0)
								{
									text2 += ResourceStrings.ReadString(108);
								}
								text2 += array2[i];
							}
						}
						this.formula = text2;
					}
				}
				this.inputText = this.formatGetter.Invoke(this.context, this.formula);
				return;
			}
			this.inputText = text;
		}
		/// <summary>
		/// Does nothing; the text changes only through SetValue or SetInputText.
		/// </summary>
		public void Refresh()
		{
		}
		public override string GetInputText()
		{
			return this.inputText;
		}
		public string GetTemplateKey()
		{
			// The key is the text from four characters past the marker's start up to the next ':'.
			// Split always yields at least one element, so array[0] exists. Without the marker,
			// the result is null.
			int num = this.formula.IndexOf(ResourceStrings.ReadString(526));
			if (num != -1)
			{
				string[] array = this.formula.Substring(num + 4).Split(':');
				if (array.Length != 0)
				{
					return array[0];
				}
			}
			return null;
		}
		public override bool IsEnabled()
		{
			return false;
		}
	}
}
