/*
 * Wraps an NCalc expression whose parameters are named keys that a subclass resolves to values.
 * The constructor maps a kind name to a ValueKind, decides whether condition-driven alternate
 * expressions are in play, and compiles the initial formula. SetExpression runs a dry evaluation
 * in which CollectDependency records every parameter name, answering each with 1, and then wires
 * EvaluateParameter for real evaluations. A subclass's Evaluate calls RefreshParameters to pick an
 * alternate, clears hasError and calls EvaluateExpression, which resolves each parameter through
 * the overridable ResolveValue.
 */
#region Using directives

using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using NCalc;

#endregion

namespace App
{
  public abstract class FormulaBase : NamedSettingBase
  {
    /// <summary>
    /// Text last compiled; SetExpression compares against it to skip recompiling unchanged text.
    /// </summary>
    protected string expressionText;

    protected Expression expression;

    protected char operatorSymbol;

    /// <summary>
    /// Either the index of the record or the absolute index
    /// </summary>
    protected int rowIndex;

    protected int columnIndex;

    /// <summary>
    /// This is the type of expression
    /// </summary>
    protected ValueKind valueKind;

    /// <summary>
    /// Parallel to alternateExpressions: the alternate at a given index is used when the key at the
    /// same index matches.
    /// </summary>
    private StringCollection conditionKeys;

    private StringCollection alternateExpressions;

    /// <summary>
    /// Set only when both lists and the evaluator are present, the counts match, and at least one
    /// key is non-empty.
    /// </summary>
    private bool useAlternateExpressions;

    private ConditionEvaluator conditionEvaluator;

    protected IResultDocument NameResolver;

    /// <summary>
    /// Set by EvaluateParameter when a resolved value reads as the error marker; subclasses clear
    /// it before each evaluation.
    /// </summary>
    protected bool hasError;

    public
    FormulaBase(IResultDocument document, string formula, int rowIndex, string kindName, int columnIndex, StringCollection conditionKeys, StringCollection alternateExpressions, ConditionEvaluator conditionEvaluator)
    {
      this.NameResolver = document;
      this.rowIndex = rowIndex;
      this.columnIndex = columnIndex;
      this.conditionEvaluator = conditionEvaluator;

      // Any kind name that matches none of these resource strings, including null, falls back to
      // Integer.
      if (kindName == ResourceStrings.ReadString(355))
        this.valueKind = ValueKind.Boolean;
      else if (kindName == ResourceStrings.ReadString(90))
        this.valueKind = ValueKind.Text;
      else if (kindName == ResourceStrings.ReadString(87))
        this.valueKind = ValueKind.Decimal;
      else if (kindName == ResourceStrings.ReadString(358))
        this.valueKind = ValueKind.Formatted;
      else
        this.valueKind = ValueKind.Integer;

      this.conditionKeys = conditionKeys;
      this.alternateExpressions = alternateExpressions;

      if (this.conditionKeys != null && this.conditionEvaluator != null)
      {
        // Callers must pass alternateExpressions whenever conditionKeys and an evaluator are
        // given, because its Count is read here.
        if (this.conditionKeys.Count == alternateExpressions.Count)
        {
          foreach (string key in this.conditionKeys)
          {
            if (!string.IsNullOrEmpty(key) == true)
            {
              this.useAlternateExpressions = true;
              break;
            }
          }
        }
      }

      // Compiling here also fills cachedNames and names with the keys the formula references.
      this.SetExpression(formula);
    }

    /// <summary>
    /// Returns a collection of strings, each of which is a key referenced by this
    /// calculation
    /// </summary>
    public override Collection<string> GetOptions()
    {
      // names gathers keys from every expression compiled so far, while cachedNames holds only
      // those of the current one.
      if (this.names != null)
        return this.names;

      return this.cachedNames;
    }

    protected virtual
    object
    ResolveValue(string name)
    {
      // Supplies null for every parameter unless a subclass overrides it.
      return null;
    }

    protected
    void
    SetExpression(string newExpression)
    {
      // Recompiles when the text changed, and always for null or empty text.
      if (string.IsNullOrEmpty(newExpression) == true || this.expressionText != newExpression)
      {
        this.expressionText = newExpression;

        // Reset so that it lists only the parameters of the new expression.
        this.cachedNames = new Collection<string>();

        this.expression = new Expression(this.expressionText);

        // Dry run: the handler answers each parameter with 1 so evaluation proceeds and reports
        // every name, and the result is discarded.
        var evaluateParameterHandler = new EvaluateParameterHandler(this.CollectDependency);
        this.expression.EvaluateParameter += evaluateParameterHandler;
        var evaluated = this.expression.Evaluate();
        this.expression.EvaluateParameter -= evaluateParameterHandler;

        // The dry-run handler is detached first, so later evaluations resolve parameters only
        // through EvaluateParameter.
        this.expression.EvaluateParameter += this.EvaluateParameter;

        if (this.names == null)
          this.names = new Collection<string>();

        // Merge without duplicates: "[a]+[b]" followed by the alternate "[b]+[c]" leaves names as
        // a, b, c and cachedNames as b, c.
        foreach (var name in this.cachedNames)
        {
          if (this.names.IndexOf(name) == -1)
            this.names.Add(name);
        }
      }
    }

    protected
    void
    CollectDependency(string name, ParameterArgs args)
    {
      // When the name contains the marker text, only the part before the first separator is
      // recorded; otherwise the whole name is used. Empty keys are skipped either way.
      if (name.IndexOf(ResourceStrings.ReadString(548)) != -1)
      {
        var key = name.Split(new string[] { ResourceStrings.ReadString(329) }, StringSplitOptions.None)[0];

        if (!string.IsNullOrEmpty(key) == true)
        {
          if (this.cachedNames.IndexOf(key) == -1)
            this.cachedNames.Add(key);
        }
      }
      else if (!string.IsNullOrEmpty(name) == true)
      {
        if (this.cachedNames.IndexOf(name) == -1)
          this.cachedNames.Add(name);
      }

      args.Result = 1;
    }

    protected
    void
    EvaluateParameter(string name, ParameterArgs args)
    {
      // The resolved value is passed to NCalc even when it matches the error marker; the flag is
      // what tells the caller to reject the result.
      var resolved = this.ResolveValue(name);

      if (resolved != null)
      {
        if ((resolved.ToString() == ResourceStrings.ReadString(569)))
          this.hasError = true;
      }

      args.Result = resolved;
    }

    protected
    object
    EvaluateExpression()
    {
      try
      {
        var evaluated = this.expression.Evaluate();
        return evaluated;
      }
      catch (Exception exception)
      {
        // Failures are logged together with the expression text, and null is returned so that
        // callers treat the result as missing.
        nornedex.General.Utilities.Misc.WriteLog(ResourceStrings.ReadString(574),
          ResourceStrings.ReadString(587) +
          exception.ToString() + ResourceStrings.ReadString(378) + this.expressionText);

        return null;
      }
    }

    protected
    void
    RefreshParameters()
    {
      // Keys are tried in order, and the first one that is empty or that the evaluator accepts for
      // this row and column wins. An empty key therefore acts as an unconditional default at its
      // position. If nothing matches, the expression last compiled is kept.
      if (this.useAlternateExpressions == true)
      {
        for (var index = 0; index < this.conditionKeys.Count; index++)
        {
          var key = this.conditionKeys[index];

          if (!string.IsNullOrEmpty(key) == true)
          {
            if (this.conditionEvaluator(key, this.rowIndex, this.columnIndex))
            {
              if (this.alternateExpressions.Count == this.conditionKeys.Count)
              {
                var alternate = this.alternateExpressions[index];
                this.SetExpression(alternate);
                break;
              }
            }
          }
          else
          {
            var alternate = this.alternateExpressions[index];
            this.SetExpression(alternate);
            break;
          }
        }
      }
    }

    /// <summary>
    /// Returns the calculation in string form.  This could be the value
    /// of the calculation, could be the expression, etc.
    /// </summary>
    public override string
    GetInputText()
    {
      return null;
    }

    public override bool
    IsEnabled()
    {
      return false;
    }

    /// <summary>
    /// Subclasses compute and store their own result here.
    /// </summary>
    public abstract
    void
    Evaluate();
  }
}
