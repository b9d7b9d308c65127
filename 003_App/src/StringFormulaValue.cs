#region Using directives

using System.Collections.ObjectModel;
using System.Collections.Specialized;

#endregion

namespace App
{
  public class StringFormulaValue : FilteredSettingBase
  {
    /// <summary>
    /// The kind text comes from the same resource entry the base maps to Boolean.
    /// </summary>
    private static string kindText = ResourceStrings.ReadString(355);

    private string result;

    private TextGetter valueGetter;

    public
    StringFormulaValue(IResultDocument document, TextGetter getter, string formula, int rowIndex, int columnIndex, StringCollection conditionKeys, StringCollection alternateExpressions, ConditionEvaluator conditionEvaluator)
      : base (document, formula, rowIndex, kindText, columnIndex, conditionKeys, alternateExpressions, conditionEvaluator)
    {
      this.valueGetter = getter;
    }

    /// <summary>
    /// Returns a collection of strings, each of which is a key referenced by this
    /// calculation
    /// </summary>
    public override Collection<string> GetOptions()
    {
      if (this.names != null)
        return this.names;

      if (this.cachedNames == null)
      {
        this.cachedNames = new Collection<string>();
        this.cachedNames.Add(leftOperand);
        this.cachedNames.Add(rightOperand);
      }

      return this.cachedNames;
    }

    public override void
    SetInputText(string text)
    {
      // The text is stored as is, including null or empty.
      this.result = text;
    }

    /// <summary>
    /// Performs the calculation
    /// </summary>
    public override void
    Refresh()
    {
      this.ApplyFilter();

      // Only '+' produces a value, by concatenating both resolved operands through the resource
      // format. Any other operator keeps the earlier result.
      if (this.operatorSymbol == '+')
        this.result = string.Format(ResourceStrings.ReadString(535),
          this.ReadOperand(leftOperand),
          this.ReadOperand(rightOperand));
    }

    private string
    ReadOperand(string operand)
    {
      return this.ResolveValue(operand);
    }

    private string
    ResolveValue(string name)
    {
      return this.valueGetter(context, name, minValue, maxValue, null);
    }

    /// <summary>
    /// Returns the calculation in string form.  This could be the value
    /// of the calculation, could be the expression, etc.
    /// </summary>
    public override string
    GetInputText()
    {
      return this.result;
    }

    public override bool
    IsEnabled()
    {
      return false;
    }
  }
}
