/*
 * Holds one decimal computed from a two-operand expression whose operands the base class parses.
 * Refresh first lets ApplyFilter pick the active formula. It then resolves each operand as a
 * literal decimal or through the document or the decimalGetter delegate, and combines them by the
 * operator. -1 stands for "no value" throughout. SetInputText and GetInputText convert between
 * that number and text, using an optional prefix and a fixed number of decimals.
 */
using System.Collections.Specialized;
using System.Collections.ObjectModel;

namespace App
{
	public class ExpressionSetting : FilteredSettingBase
	{
		private DecimalGetter decimalGetter;
		private string prefix;
		private int decimals;
		/// <summary>
		/// Starts as -1, the no-value sentinel; any computed result equal to -1 also reads as no
		/// value.
		/// </summary>
		private decimal number = -1m;
		public ExpressionSetting(IResultDocument document, DecimalGetter decimalGetter, string expression, int minValue, string compareOperator, string prefix, int maxValue, StringCollection conditions, StringCollection formulas, ConditionEvaluator conditionEvaluator, int decimals)
			: base(document, expression, minValue, compareOperator, maxValue, conditions, formulas, conditionEvaluator)
		{
			this.decimalGetter = decimalGetter;
			this.prefix = prefix;
			this.decimals = decimals;
		}
		/// <summary>
		/// Names gathered by ParseOperands take priority. Otherwise a two-item list of the current
		/// operands is built once and reused, even if the operands change later.
		/// </summary>
		public override Collection<string> GetOptions()
		{
			if (this.names != null)
			{
				return this.names;
			}
			if (this.cachedNames == null)
			{
				this.cachedNames = new Collection<string>();
				this.cachedNames.Add(this.leftOperand);
				this.cachedNames.Add(this.rightOperand);
			}
			return this.cachedNames;
		}
		/// <summary>
		/// Null or empty text leaves the number unchanged. When a prefix is set, text without that
		/// prefix is ignored. Unparsable text stores -1.
		/// </summary>
		public override void SetInputText(string text)
		{
			if (text != null)
			{
				if (text != "")
				{
					if (!string.IsNullOrEmpty(this.prefix))
					{
						if (text.StartsWith(this.prefix))
						{
							this.number = ItemParser.ParseDecimal(text.Substring(this.prefix.Length), -1m);
						}
					}
					else
					{
						this.number = ItemParser.ParseDecimal(text, -1m);
					}
				}
			}
		}
		public override void Refresh()
		{
			this.ApplyFilter();
			decimal num = this.ResolveOperand(this.leftOperand);
			bool flag = false;
			// For '+', a missing operand is tolerated: left 5 and right missing gives 5, and both
			// missing gives -1.
			if (this.operatorSymbol == '+')
			{
				decimal num2 = this.ResolveOperand(this.rightOperand);
				if (num != -1m)
				{
					if (num2 != -1m)
					{
						this.number = num + num2;
						flag = true;
					}
					else
					{
						this.number = num;
						flag = true;
					}
				}
				else if (num2 != -1m)
				{
					this.number = num2;
					flag = true;
				}
			}
			else if (num != -1m)
			{
				decimal num3 = this.ResolveOperand(this.rightOperand);
				if (num3 != -1m)
				{
					switch (this.operatorSymbol)
					{
					case '+':
						this.number = num + num3;
						flag = true;
						break;
					case '-':
						this.number = num - num3;
						flag = true;
						break;
					case '*':
						this.number = num * num3;
						flag = true;
						break;
					case '/':
						// Division by zero leaves flag false, so the number falls back to -1.
						if (num3 != 0m)
						{
							this.number = num / num3;
							flag = true;
						}
						break;
					}
				}
			}
			if (!flag)
			{
				this.number = -1m;
			}
		}
		/// <summary>
		/// A literal such as "2.5" returns 2.5 without any lookup; only non-numeric operands are
		/// evaluated.
		/// </summary>
		private decimal ResolveOperand(string operand)
		{
			decimal num = -1m;
			if (ItemParser.TryParseDecimal(operand, out num))
			{
				return num;
			}
			return this.EvaluateOperand(operand);
		}
		private decimal EvaluateOperand(string name)
		{
			if (!string.IsNullOrEmpty(name))
			{
				// Names containing this marker are wrapped in two resource strings, formatted by
				// the document with minValue, and parsed back as a decimal; a parse failure yields
				// -1.
				if (name.IndexOf(ResourceStrings.ReadString(329)) != -1)
				{
					decimal result = -1m;
					if (decimal.TryParse(this.context.FormatText(ResourceStrings.ReadString(479) + name + ResourceStrings.ReadString(84), this.minValue), out result))
					{
						return result;
					}
					return -1m;
				}
			}
			// Every other name, including null or empty, goes to the delegate together with the
			// min and max range.
			return this.decimalGetter.Invoke(this.context, name, this.minValue, this.maxValue);
		}
		public decimal GetNumber()
		{
			return this.number;
		}
		public override string GetInputText()
		{
			if (this.number != -1m)
			{
				// The format string is a resource prefix followed by the decimals count, so the
				// text always shows that many places.
				return this.prefix + this.number.ToString(ResourceStrings.ReadString(444) + this.decimals.ToString());
			}
			return null;
		}
	}
}
