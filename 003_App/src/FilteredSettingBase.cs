/*
 * Base for settings whose value comes from a two-operand expression that may be swapped by
 * conditions. The constructor maps the compare operator to a ValueKind, decides whether any
 * non-empty condition exists, and parses the default expression. Subclasses call ApplyFilter from
 * Refresh, so the operands of the first matching condition's formula replace the current ones
 * before evaluation.
 */
using System.Collections.Specialized;
using System.Collections.ObjectModel;

namespace App
{
	public abstract class FilteredSettingBase : NamedSettingBase
	{
		protected string leftOperand;
		protected string rightOperand;
		protected char operatorSymbol;
		protected int minValue;
		protected int maxValue;
		protected ValueKind compareMode;
		private StringCollection conditions;
		private StringCollection formulas;
		private bool hasConditions;
		private ConditionEvaluator conditionEvaluator;
		protected IResultDocument context;
		public abstract void Refresh();
		public FilteredSettingBase(IResultDocument document, string expression, int minValue, string compareOperator, int maxValue, StringCollection conditions, StringCollection formulas, ConditionEvaluator conditionEvaluator)
					: base()
		{
			this.context = document;
			this.minValue = minValue;
			this.maxValue = maxValue;
			this.conditionEvaluator = conditionEvaluator;
			// Any operator string that matches none of the four resource strings falls back to
			// Integer.
			if (compareOperator == ResourceStrings.ReadString(355))
			{
				this.compareMode = ValueKind.Boolean;
			}
			else if (compareOperator == ResourceStrings.ReadString(90))
			{
				this.compareMode = ValueKind.Text;
			}
			else if (compareOperator == ResourceStrings.ReadString(87))
			{
				this.compareMode = ValueKind.Decimal;
			}
			else if (compareOperator == ResourceStrings.ReadString(358))
			{
				this.compareMode = ValueKind.Formatted;
			}
			else
			{
				this.compareMode = ValueKind.Integer;
			}
			this.conditions = conditions;
			this.formulas = formulas;
			// formulas is read here, so it must not be null whenever conditions and an evaluator
			// are given. Count mismatches or all-empty conditions disable filtering entirely.
			if (this.conditions != null && this.conditionEvaluator != null && this.conditions.Count == this.formulas.Count)
			{
				foreach (string text in this.conditions)
				{
					if (!string.IsNullOrEmpty(text))
					{
						this.hasConditions = true;
						break;
					}
				}
			}
			this.ParseOperands(expression);
		}
		/// <summary>
		/// The operator is the first OperatorChars character, and the split is on every operator
		/// character, so "a+b" gives "a" and "b", while extra pieces beyond two are dropped.
		/// Without an operator, the previous operands and symbol stay. Names accumulate across
		/// calls without duplicates.
		/// </summary>
		protected void ParseOperands(string expression)
		{
			int num = expression.IndexOfAny(ItemParser.OperatorChars);
			if (num != -1)
			{
				this.operatorSymbol = expression[num];
				string[] array = expression.Split(ItemParser.OperatorChars);
				this.leftOperand = array[0].Trim();
				this.rightOperand = array[1].Trim();
				if (this.names == null)
				{
					this.names = new Collection<string>();
				}
				if (this.names.IndexOf(this.leftOperand) == -1)
				{
					this.names.Add(this.leftOperand);
				}
				if (this.names.IndexOf(this.rightOperand) == -1)
				{
					this.names.Add(this.rightOperand);
				}
			}
		}
		protected void ApplyFilter()
		{
			if (this.hasConditions)
			{
				int i = 0;
				// An empty condition acts as a default: its formula applies and the scan stops, so
				// later conditions are never evaluated. If nothing matches, the last parsed
				// operands remain.
				while (i < this.conditions.Count)
				{
					string text = this.conditions[i];
					if (string.IsNullOrEmpty(text))
					{
						string text2 = this.formulas[i];
						this.ParseOperands(text2);
						break;
					}
					if (this.conditionEvaluator(text, this.minValue, this.maxValue) && this.formulas.Count == this.conditions.Count)
					{
						string text3 = this.formulas[i];
						this.ParseOperands(text3);
						break;
					}
					i++;
				}
			}
		}
		public override string GetInputText()
		{
			return null;
		}
		public override bool IsEnabled()
		{
			return false;
		}
	}
}
