/*
 * Two formula-backed nugget values, one holding text and one holding an integer, each extending
 * FormulaBase and handing name lookups to a getter delegate supplied at construction. Evaluate
 * refreshes parameters, clears hasError, runs the base expression and stores the result, falling
 * back to an empty string or -1. ResolveValue is the hook through which the expression fetches
 * each named value, passing the base's rowIndex and columnIndex as the repeat instance and page
 * repeat list item arguments. Both classes report IsEnabled as false and offer names, or
 * cachedNames when names is null, as their options.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;


namespace App
{
    public class TextNuggetValue : FormulaBase
    {
        private string value;
        /// <summary>
        /// Called for each name lookup from ResolveValue, always with null as its last argument.
        /// </summary>
        private TextGetter actualFn;

        public TextNuggetValue(IResultDocument resultDocument,
                                              TextGetter actualFn, string rootResult,
                                              int caldbRepeatId, int nwtemId,
                                              StringCollection siblingNuggets,
                                              StringCollection itemNugTypesUsed,
                                              ConditionEvaluator conditionEvaluator)
            : base(resultDocument, rootResult, caldbRepeatId, defaultFormatSpecifier, nwtemId,
                   siblingNuggets, itemNugTypesUsed,
                   conditionEvaluator)
        {
            this.actualFn = actualFn;
        }

        /// <summary>
        /// Static, so it is set before any constructor runs and can be passed to the base
        /// constructor in place of a caller-supplied format specifier.
        /// </summary>
        private static string defaultFormatSpecifier = ResourceStrings.ReadString(355);

        public override Collection<string> GetOptions()
        {
            if (this.names != null)
            {
                return this.names;
            }
            return cachedNames;
        }
        public override void SetInputText(string text) =>
            this.value = text;
       
        public override void Evaluate()
        {
            this.RefreshParameters();
            // Cleared first so that only an error raised during this evaluation sends the value to
            // the empty string.
            this.hasError = false;

            object result = this.EvaluateExpression();
            if ((!this.hasError && (result != null)))
            {
                this.value = result.ToString();
            }
            else
            {
                // An error and a null result both give an empty string, so after Evaluate
                // GetInputText never returns null; it can only do so if SetInputText was given
                // null and no evaluation followed.
                this.value = "";
            }
        }

        protected override object ResolveValue(string name)
        {
            // rowIndex and columnIndex fill the repeat instance and page repeat list item
            // positions of TextGetter.
            return actualFn(NameResolver,
                                                     name, rowIndex,
                                                     columnIndex, null);
        }

        public override string GetInputText()
        {
            return value;
        }

        public override bool IsEnabled()
        {
            return false;
        }
    }

    public class IntegerNuggetValue : FormulaBase
    {
        private IntGetter actualFn;

        public IntegerNuggetValue(IResultDocument resultDocument,
                                              IntGetter actualFn, string rootResult,
                                              int caldbRepeatId, string formatSpecifier, int nwtemId,
                                              StringCollection siblingNuggets,
                                              StringCollection itemNugTypesUsed,
                                              ConditionEvaluator conditionEvaluator)
            : base(resultDocument, rootResult, caldbRepeatId, formatSpecifier, nwtemId,
                   siblingNuggets, itemNugTypesUsed,
                   conditionEvaluator)
        {
            this.actualFn = actualFn;
        }

        public override Collection<string> GetOptions()
        {
            if (this.names != null)
            {
                return this.names;
            }
            return cachedNames;
        }


        /// <summary>
        /// -1 marks no value: it is the initial state and the fallback of Evaluate, and it makes
        /// GetInputText return null, so a real result of -1 also reads back as null.
        /// </summary>
        private int value = -1;
        public override void SetInputText(string text)
        {
            // Null or empty text leaves the current value untouched rather than resetting it to
            // -1.
            if (!string.IsNullOrEmpty(text))
            {
                if (valueKind == ValueKind.Integer)
                {
                    // Convert.ToInt32 throws on text that is not an integer or is outside the int
                    // range; every other kind goes through NumberText.ParseNumber instead.
                    this.value = Convert.ToInt32(text);
                    return;
                }
                this.value = NumberText.ParseNumber(text);
            }
        }

        public override void Evaluate()
        {
            this.RefreshParameters();
            int intValue = -1;
            this.hasError = false;

            object result = this.EvaluateExpression();
            // TryParse uses integer style, so a result whose text is 12 gives 12, while one such
            // as 2.5 fails and leaves -1.
            if ((!this.hasError && (result != null)) &&
                int.TryParse(result.ToString(), out intValue))
            {
                this.value = intValue;
            }
            else
            {
                this.value = -1;
            }
        }

        protected override object ResolveValue(string name)
        {
            // Names containing resource text 329 are resolved by formatting a built string through
            // NameResolver instead of calling actualFn.
            if ((!string.IsNullOrEmpty(name) &&
                 (name.IndexOf(ResourceStrings.ReadString(329)) != -1)))
            {
                decimal result = decimal.MinusOne;
                // The name is wrapped between resource texts 479 and 84, formatted for the current
                // row, and the resulting text is parsed as a decimal.
                if (decimal.TryParse(NameResolver.FormatText(ResourceStrings.ReadString(479) + name + ResourceStrings.ReadString(84), rowIndex), out result))
                {
                    return result;
                }
                // A failed parse returns a boxed int -1, while success returns a boxed decimal, so
                // callers see different runtime types.
                return -1;
            }
            return this.actualFn(NameResolver,
                                                          name, rowIndex,
                                                          columnIndex);
        }

        public int GetCurrentValue()
        {
            return value;
        }

        public override string GetInputText()
        {
            // The Formatted kind goes through NumberText.FormatNumber and any other kind uses
            // plain ToString; -1 gives null.
            if (value != -1)
            {
                if (valueKind == ValueKind.Formatted)
                {
                    return NumberText.FormatNumber(value);
                }
                return value.ToString();
            }
            return null;

        }
        public override bool IsEnabled()
        {
            return false;
        }
    }

}
