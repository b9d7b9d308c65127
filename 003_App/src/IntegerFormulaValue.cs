/*
 * Computes an integer from two operands and an operator, using -1 throughout as the "no value"
 * sentinel. Refresh applies the filter and reads each operand either as an integer literal or by
 * resolving it as a name. It then combines the operands into result, which GetIntValue and
 * GetInputText expose. SetInputText sets result directly from text.
 */
namespace App
{
  using System;
  using System.Collections.ObjectModel;
  using System.Collections.Specialized;

  public class IntegerFormulaValue : FilteredSettingBase
  {
    /// <summary>
    /// Used for every name that ResolveValue does not route through FormatText.
    /// </summary>
    private IntGetter valueGetter;

    /// <summary>
    /// Because -1 means "no result", a genuine result of -1 (for example 2 - 3) is
    /// indistinguishable from a failure, and GetInputText returns null for it.
    /// </summary>
    private int result = -1;

    public
    IntegerFormulaValue(IResultDocument document, IntGetter getter, string formula, int rowIndex, string kindName, int columnIndex, StringCollection conditionKeys, StringCollection alternateExpressions, ConditionEvaluator conditionEvaluator)
      : base (document, formula, rowIndex, kindName, columnIndex, conditionKeys, alternateExpressions, conditionEvaluator)
    {
      this.valueGetter = getter;
    }

    /// <summary>
    /// Returns a collection of strings, each of which is a key referenced by this
    /// calculation
    /// </summary>
    public override Collection<string> GetOptions()
    {
      // When names is null, the list is built lazily from the two operand strings.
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
      // Null or empty text leaves result unchanged.
      if (!string.IsNullOrEmpty(text) == true)
      {
        if (this.compareMode == ValueKind.Integer)
          this.result = Convert.ToInt32(text);
        else
          this.result = NumberText.ParseNumber(text);
      }
    }

    /// <summary>
    /// Performs the calculation
    /// </summary>
    public override void
    Refresh()
    {
      this.ApplyFilter();

      int left = this.ReadOperand(leftOperand);
      bool done = false;

      // For addition, a missing operand is ignored: left 5 and right -1 give 5, and both -1 gives
      // -1.
      if (this.operatorSymbol == '+')
      {
        var right = this.ReadOperand(rightOperand);

        if (left != -1)
        {
          if (right != -1)
          {
            this.result = (left + right);
            done = true;
          }
          else
          {
            this.result = left;
            done = true;
          }
        }
        else if (right != -1)
        {
          this.result = right;
          done = true;
        }
      }
      else
      {
        // Other operators need both operands, so the right one is read only when the left
        // resolved.
        if (left != -1)
        {
          var right = this.ReadOperand(rightOperand);
          if (right != -1)
          {
            switch (this.operatorSymbol)
            {
              case '+':
                this.result = (left + right);
                done = true;
                break;

              case '-':
                this.result = (left - right);
                done = true;
                break;

              case '*':
                this.result = (left * right);
                done = true;
                break;

              // Division by zero leaves done false, so result becomes -1. Otherwise integer
              // division truncates, so 7 / 2 gives 3.
              case '/':
                if (right != 0)
                {
                  this.result = (left / right);
                  done = true;
                }
                break;
            }
          }
        }
      }

      // Unrecognised operators and missing operands both end here as -1.
      if (!done)
        this.result = -1;
    }

    private int
    ReadOperand(string operand)
    {
      try
      {
        // A literal integer is used as is; any parse failure, including null, falls through to
        // lookup by name.
        return Int32.Parse(operand);
      }
      catch { }

      return this.ResolveValue(operand);
    }

    private int
    ResolveValue(string name)
    {
      if (!string.IsNullOrEmpty(name) == true)
      {
        // Names containing the separator text are wrapped in resource text and formatted by
        // context; output that is not an integer gives -1.
        if (name.IndexOf(ResourceStrings.ReadString(329)) != -1)
        {
          var parsed = -1;

          if (int.TryParse(context.FormatText(ResourceStrings.ReadString(479) + name + ResourceStrings.ReadString(84), minValue), out parsed))
            return parsed;
          else
            return -1;
        }
      }

      return this.valueGetter(context, name, minValue, this.maxValue);
    }

    public int GetIntValue()
    {
      return this.result;
    }

    /// <summary>
    /// Returns the calculation in string form.  This could be the value
    /// of the calculation, could be the expression, etc.
    /// </summary>
    public override string
    GetInputText()
    {
      if (this.result != -1)
      {
        // Formatted kinds go through NumberText, and all other kinds use plain ToString.
        if (this.compareMode == ValueKind.Formatted)
          return NumberText.FormatNumber(this.result);
        else
          return this.result.ToString();
      }

      return null;
    }

    public override bool
    IsEnabled()
    {
      return false;
    }
  }
}
