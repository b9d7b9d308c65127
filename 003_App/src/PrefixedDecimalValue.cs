/*
 * Produces a decimal from a condition-selectable NCalc formula and shows it with a text prefix and
 * a fixed number of decimal places. Evaluate chooses an alternate expression, evaluates it with
 * parameters resolved through ResolveValue, and stores the parsed decimal, or -1 on any failure.
 * SetInputText strips the prefix before parsing.
 */
namespace App
{
  using System;
  using System.Collections.Specialized;
  using NCalc;

  public class PrefixedDecimalValue : FormulaBase
  {
    /// <summary>
    /// -1 is the sentinel for "no value"; GetInputText returns null for it.
    /// </summary>
    private decimal result = decimal.MinusOne;

    private DecimalGetter valueGetter;

    private string prefix;

    private int decimalPlaces;

    public
    PrefixedDecimalValue(IResultDocument document, DecimalGetter getter, string formula, int rowIndex, string kindName, string prefix, int columnIndex, StringCollection conditionKeys, StringCollection alternateExpressions, ConditionEvaluator conditionEvaluator, int decimalPlaces)
      : base (document, formula, rowIndex, kindName, columnIndex, conditionKeys, alternateExpressions, conditionEvaluator)
    {
      this.valueGetter = getter;

      this.prefix = prefix;
      this.decimalPlaces = decimalPlaces;
    }

    public override void
    SetInputText(string text)
    {
      if (text != null)
      {
        if (text != string.Empty)
        {
          if (!string.IsNullOrEmpty(this.prefix) == true)
          {
            // Text that lacks the prefix is ignored, and the previous result is kept.
            if (text.StartsWith(this.prefix))
              this.result = ItemParser.ParseDecimal(text.Substring(this.prefix.Length), decimal.MinusOne);
          }
          else
            this.result = ItemParser.ParseDecimal(text, decimal.MinusOne);
        }
      }
    }

    public override void
    Evaluate()
    {
      this.RefreshParameters();

      // Cleared after RefreshParameters and before evaluation, so an error from an earlier call
      // does not carry over.
      this.hasError = false;
      decimal parsed = decimal.MinusOne;

      var evaluated = this.EvaluateExpression();

      // A flagged error marker, an exception (null result) or unparsable output all give -1.
      if (this.hasError == false && evaluated != null && ItemParser.TryParseDecimal(evaluated.ToString(), out parsed) == true)
        this.result = parsed;
      else
        this.result = decimal.MinusOne;
    }

    protected override object ResolveValue(string name)
    {
      if (!string.IsNullOrEmpty(name) == true)
      {
        if (name.IndexOf(ResourceStrings.ReadString(329)) != -1)
        {
          var resolved = decimal.MinusOne;

          // On a parse failure the int -1 is returned rather than a decimal.
          if (decimal.TryParse(NameResolver.FormatText(ResourceStrings.ReadString(479) + name + ResourceStrings.ReadString(84), rowIndex), out resolved))
            return resolved;
          else
            return -1;
        }
      }
      
      // All other names go to the getter with this value's row and column.
      return this.valueGetter(NameResolver, name, rowIndex, columnIndex);
    }

    public decimal GetDecimalValue()
    {
      return this.result;
    }

    public override string
    GetInputText()
    {
      if (this.result != decimal.MinusOne)
        return (this.prefix + this.result.ToString(ResourceStrings.ReadString(444) + this.decimalPlaces.ToString()));

      return null;
  }
  }
}
