/*
 * Builds calculator items from the attributes of an XML element, then reads, writes, recalculates
 * and formats those items by testing each one's runtime type in a fixed order. CreateItem chooses
 * a PercentageCalculatorBase subclass from the formula's leading prefix and the value-type
 * attribute. For plain formulas it also checks whether the formula looks like an expression. The
 * other static methods dispatch on the same set of types, and the first matching check wins.
 * GetDecimalValue uses ParseDecimal and TryParseDecimal to turn text-backed items into numbers,
 * returning -1 when the text is empty or cannot be parsed.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;
using App.Configuration;

namespace App;

public class ItemParser
{
	/// <summary>
	/// CreateItem treats a formula as an expression when IndexOfAny and LastIndexOfAny differ,
	/// which means it holds at least two of these characters. For example, "a+b" gives 1 and 1, so
	/// it does not count, while "a+b-c" gives 1 and 3, so it does.
	/// </summary>
	public static char[] OperatorChars = new char[4] { '+', '-', '*', '/' };

	/// <summary>
	/// Every branch assigns result, so the null it starts with is never returned. The formula
	/// prefixes are tested in the order written, and the first StartsWith that matches decides the
	/// type. Prefixes 96 and 111 both produce a ListSetting. Each constructor receives the member
	/// of valueSource that matches its kind.
	/// </summary>
	public static PercentageCalculatorBase CreateItem(IResultDocument document, XmlElement element, IValueSource valueSource, int index, int subIndex, ConditionEvaluator evaluator, bool detectExpressions)
	{
		PercentageCalculatorBase result = null;
		string formula = XmlHelper.ReadAttribute(element, ResourceStrings.ReadString(8));
		string caption = XmlHelper.ReadAttribute(element, ResourceStrings.ReadString(31));
		string valueType = XmlHelper.ReadAttribute(element, ResourceStrings.ReadString(60), ResourceStrings.ReadString(81));
		// The caption is passed through document.FormatText only when it contains marker string 84
		// and a document is present. Otherwise the raw attribute value is kept.
		if (!string.IsNullOrEmpty(caption) && caption.IndexOf(ResourceStrings.ReadString(84)) != -1 && document != null)
		{
			caption = document.FormatText(caption);
		}
		// With no formula, value types 87, 90 and 93 give a DecimalValue, with 3 decimals for type
		// 93 and 2 for the others. Any other type gives an IntegerValue. The same three-type test,
		// with 93 meaning 3 decimals, is repeated in the later branches.
		if (string.IsNullOrEmpty(formula))
		{
			if (valueType == ResourceStrings.ReadString(87) || valueType == ResourceStrings.ReadString(90) || valueType == ResourceStrings.ReadString(93))
			{
				result = new DecimalValue((valueType != ResourceStrings.ReadString(93)) ? 2 : 3);
			}
			else
			{
				result = new IntegerValue();
			}
		}
		else if (formula.StartsWith(ResourceStrings.ReadString(96)))
		{
			result = new ListSetting(document, valueSource.Formatted, formula, index, subIndex);
		}
		else if (formula.StartsWith(ResourceStrings.ReadString(105)))
		{
			if (valueType == ResourceStrings.ReadString(87) || valueType == ResourceStrings.ReadString(90) || valueType == ResourceStrings.ReadString(93))
			{
				int decimals = ((valueType == ResourceStrings.ReadString(93)) ? 3 : 2);
				result = new LocalizedDecimalValue(document, valueSource.DecimalSubItem, formula, caption, index, subIndex, decimals);
			}
			else
			{
				result = new PercentageValue(document, valueSource.IntSubItem, formula, index, subIndex);
			}
		}
		else if (formula.StartsWith(ResourceStrings.ReadString(108)))
		{
			result = new FormatSetting(document, valueSource.Format, formula);
		}
		else if (formula.StartsWith(ResourceStrings.ReadString(111)))
		{
			result = new ListSetting(document, valueSource.Formatted, formula, index, subIndex);
		}
		else if (formula.StartsWith(ResourceStrings.ReadString(122)))
		{
			result = new ConvertedIntegerValue();
		}
		else if (formula.StartsWith(ResourceStrings.ReadString(137)))
		{
			// Only this branch reads the extra attributes 160 and 199, which it passes to the
			// MinuteDifferenceValue constructor.
			result = new MinuteDifferenceValue(document, valueSource.Int, XmlHelper.ReadAttribute(element, ResourceStrings.ReadString(160), ResourceStrings.ReadString(162)), XmlHelper.ReadAttribute(element, ResourceStrings.ReadString(199), ResourceStrings.ReadString(201)), index, subIndex);
		}
		else
		{
			// This is the fallback for any formula with no recognised prefix. Conditions and
			// formulas go into two-element collections in first-then-second order, so index 0 of
			// each list belongs to the primary formula and index 1 to the secondary one.
			string secondFormula = XmlHelper.ReadAttribute(element, ResourceStrings.ReadString(240), ResourceStrings.ReadString(242));
			string firstCondition = XmlHelper.ReadAttribute(element, ResourceStrings.ReadString(271), ResourceStrings.ReadString(273));
			string secondCondition = XmlHelper.ReadAttribute(element, ResourceStrings.ReadString(300), ResourceStrings.ReadString(302));
			StringCollection conditions = new StringCollection();
			conditions.Add(firstCondition);
			conditions.Add(secondCondition);
			StringCollection formulas = new StringCollection();
			formulas.Add(formula);
			formulas.Add(secondFormula);
			bool isExpression = false;
			// Expression detection only runs when detectExpressions is true. A formula counts as
			// an expression if either formula holds two or more operator characters or contains
			// string 329 or string 352. For example, "x*2" has only one operator and stays a plain
			// formula unless it contains one of those strings.
			if (detectExpressions && ((formula.IndexOfAny(OperatorChars) != formula.LastIndexOfAny(OperatorChars)) || (secondFormula.IndexOfAny(OperatorChars) != secondFormula.LastIndexOfAny(OperatorChars)) || formula.IndexOf(ResourceStrings.ReadString(329)) != -1 || secondFormula.IndexOf(ResourceStrings.ReadString(329)) != -1))
			{
				isExpression = true;
			}
			else if (detectExpressions && (formula.IndexOf(ResourceStrings.ReadString(352)) != -1 || secondFormula.IndexOf(ResourceStrings.ReadString(352)) != -1))
			{
				isExpression = true;
			}
			// For decimal types, a detected expression becomes a PrefixedDecimalValue and a plain
			// formula becomes an ExpressionSetting. For text type 355 the pair is TextNuggetValue
			// and StringFormulaValue. Every other type falls through to the integer pair.
			if (valueType == ResourceStrings.ReadString(87) || valueType == ResourceStrings.ReadString(90) || valueType == ResourceStrings.ReadString(93))
			{
				int decimals = ((valueType == ResourceStrings.ReadString(93)) ? 3 : 2);
				if (isExpression)
				{
					result = new PrefixedDecimalValue(document, valueSource.Decimal, formula, index, valueType, caption, subIndex, conditions, formulas, evaluator, decimals);
				}
				else
				{
					result = new ExpressionSetting(document, valueSource.Decimal, formula, index, valueType, caption, subIndex, conditions, formulas, evaluator, decimals);
				}
			}
			else if (valueType == ResourceStrings.ReadString(355))
			{
				if (isExpression)
				{
					result = new TextNuggetValue(document, valueSource.Text, formula, index, subIndex, conditions, formulas, evaluator);
				}
				else
				{
					result = new StringFormulaValue(document, valueSource.Text, formula, index, subIndex, conditions, formulas, evaluator);
				}
			}
			else if (isExpression)
			{
				result = new IntegerNuggetValue(document, valueSource.Int, formula, index, valueType, subIndex, conditions, formulas, evaluator);
			}
			else
			{
				result = new IntegerFormulaValue(document, valueSource.Int, formula, index, valueType, subIndex, conditions, formulas, evaluator);
			}
		}
		return result;
	}

	/// <summary>
	/// The branch order matters here. A PercentageValue with a non-empty prefix always takes the
	/// first branch, with mode ignored. In that branch a leading prefix is cut off and every
	/// occurrence of string 361 is replaced by string 201 before the text is stored.
	/// </summary>
	public static void SetItemValue(PercentageCalculatorBase item, string value, string prefix, int mode)
	{
		if (item is PercentageValue && !string.IsNullOrEmpty(prefix))
		{
			string text = (value.StartsWith(prefix) ? value.Substring(prefix.Length) : value);
			item.SetInputText(text.Replace(ResourceStrings.ReadString(361), ResourceStrings.ReadString(201)));
		}
		else if (item is LocalizedDecimalValue)
		{
			// Unlike the branch above, this one runs even with an empty or null prefix, and then
			// keeps the whole value.
			string inputText = (!string.IsNullOrEmpty(prefix) && value.StartsWith(prefix) ? value.Substring(prefix.Length) : value);
			item.SetInputText(inputText);
		}
		else if (item is PercentageValue && mode == 2)
		{
			// With mode 2 the value is converted through NumberText.ParseNumber and stored as its
			// integer string.
			int num = NumberText.ParseNumber(value);
			item.SetInputText(num.ToString());
		}
		else
		{
			item.SetInputText(value);
		}
	}

	/// <summary>
	/// This reads back values in the form SetItemValue writes them. For a PercentageValue, a
	/// non-empty prefix takes precedence over mode 2. All other items return their raw input text.
	/// </summary>
	public static string GetItemValue(PercentageCalculatorBase item, string prefix, int mode)
	{
		if (item is PercentageValue && !string.IsNullOrEmpty(prefix))
		{
			return ((PercentageValue)item).FormatWithPrefix(prefix);
		}
		if (item is PercentageValue && mode == 2)
		{
			return NumberText.FormatNumber(((PercentageValue)item).GetValue());
		}
		return item.GetInputText();
	}

	/// <summary>
	/// The types are tested in order and the first match wins. Of the three text-backed kinds, only
	/// FormatSetting strips the prefix before parsing. All three return -1 for empty or unparsable
	/// text.
	/// </summary>
	public static decimal GetDecimalValue(PercentageCalculatorBase item, string prefix)
	{
		if (item is ExpressionSetting)
		{
			return ((ExpressionSetting)item).GetNumber();
		}
		if (item is PrefixedDecimalValue)
		{
			return ((PrefixedDecimalValue)item).GetDecimalValue();
		}
		if (item is LocalizedDecimalValue)
		{
			return ((LocalizedDecimalValue)item).GetAmount();
		}
		if (item is FormatSetting)
		{
			string text = ((FormatSetting)item).GetInputText();
			if (!string.IsNullOrEmpty(text))
			{
				string text2 = text;
				if (!string.IsNullOrEmpty(prefix) && text.StartsWith(prefix))
				{
					text2 = text.Substring(prefix.Length);
				}
				return ParseDecimal(text2, -1m);
			}
			return -1m;
		}
		if (item is ListSetting)
		{
			string text3 = ((ListSetting)item).GetInputText();
			if (!string.IsNullOrEmpty(text3))
			{
				return ParseDecimal(text3, -1m);
			}
			return -1m;
		}
		if (item is StringFormulaValue)
		{
			string text4 = ((StringFormulaValue)item).GetInputText();
			if (!string.IsNullOrEmpty(text4))
			{
				return ParseDecimal(text4, -1m);
			}
			return -1m;
		}
		if (item is DecimalValue)
		{
			return ((DecimalValue)item).GetAmount();
		}
		// The fallback goes through GetIntValue and a string round trip in the current culture.
		// For example, 42 becomes "42" and then 42m, and the -1 sentinel stays -1.
		return ParseDecimal(GetIntValue(item).ToString(), -1m);
	}

	/// <summary>
	/// ExpressionSetting, ListSetting and PrefixedDecimalValue have no integer form, so they return
	/// -1. Any item that matches none of the checks must be an IntegerValue, or the final cast
	/// throws InvalidCastException.
	/// </summary>
	public static int GetIntValue(PercentageCalculatorBase item)
	{
		if (item is IntegerFormulaValue)
		{
			return ((IntegerFormulaValue)item).GetIntValue();
		}
		if (item is IntegerNuggetValue)
		{
			return ((IntegerNuggetValue)item).GetCurrentValue();
		}
		if (item is ExpressionSetting || item is ListSetting || item is PrefixedDecimalValue)
		{
			return -1;
		}
		if (item is PercentageValue)
		{
			return ((PercentageValue)item).GetValue();
		}
		if (item is MinuteDifferenceValue)
		{
			return ((MinuteDifferenceValue)item).GetMinutes();
		}
		return ((IntegerValue)item).GetNumber();
	}

	/// <summary>
	/// This recalculates an item according to its type, stopping at the first match. start and end
	/// are used only by Shift. isInitial decides which kinds shift: a ConvertedIntegerValue shifts
	/// only when isInitial is true, and a DecimalValue or IntegerValue shifts only when it is false
	/// and allowShift is true. A FormatSetting that matches none of the earlier checks is left
	/// untouched.
	/// </summary>
	public static void ApplyRange(PercentageCalculatorBase item, bool isInitial, bool allowShift, int start, int end)
	{
		if (item is FilteredSettingBase)
		{
			((FilteredSettingBase)item).Refresh();
			return;
		}
		if (item is FormulaBase)
		{
			((FormulaBase)item).Evaluate();
			return;
		}
		if (item is PercentageValue)
		{
			((PercentageValue)item).Calculate();
			return;
		}
		if (item is MinuteDifferenceValue)
		{
			((MinuteDifferenceValue)item).Calculate();
			return;
		}
		if (item is LocalizedDecimalValue)
		{
			((LocalizedDecimalValue)item).Calculate();
		}
		else if (!(item is FormatSetting))
		{
			if (item is ListSetting)
			{
				((ListSetting)item).Refresh();
			}
			else if (item is ConvertedIntegerValue)
			{
				if (isInitial)
				{
					((ConvertedIntegerValue)item).Shift(start, end);
				}
			}
			else if (allowShift && !isInitial)
			{
				// Any item that reaches this branch and is not a DecimalValue must be an
				// IntegerValue, or the cast throws.
				if (item is DecimalValue)
				{
					((DecimalValue)item).Shift(start, end);
				}
				else
				{
					((IntegerValue)item).Shift(start, end);
				}
			}
		}
	}

	/// <summary>
	/// Unlike GetItemValue, this method checks mode 2 before the prefix. So a PercentageValue with
	/// both a prefix and mode 2 gets NumberText.FormatNumber here but the prefixed form from
	/// GetItemValue.
	/// </summary>
	public static string GetTextValue(PercentageCalculatorBase item, int mode, string prefix)
	{
		if (item is PercentageValue && mode == 2)
		{
			return NumberText.FormatNumber(((PercentageValue)item).GetValue());
		}
		if (string.IsNullOrEmpty(prefix) || item is ExpressionSetting || item is IntegerValue || item is DecimalValue || item is ListSetting || item is PrefixedDecimalValue)
		{
			return item.GetInputText();
		}
		if (item is PercentageValue)
		{
			return ((PercentageValue)item).FormatWithPrefix(prefix);
		}
		if (item is LocalizedDecimalValue)
		{
			return ((LocalizedDecimalValue)item).FormatWithPrefix(prefix);
		}
		// An item type not listed above, asked for with a non-empty prefix, returns the fixed
		// string 372.
		return ResourceStrings.ReadString(372);
	}

	public static decimal ParseDecimal(string text, decimal defaultValue)
	{
		return ParseDecimal(text, defaultValue, null);
	}

	/// <summary>
	/// The default is saved in result first, because the out argument reuses defaultValue and
	/// TryParseDecimal sets it to 0. For example, "abc" with a default of -1 makes the parse fail,
	/// the variable is set to 0, and the saved -1 is returned.
	/// </summary>
	public static decimal ParseDecimal(string text, decimal defaultValue, CultureInfo culture)
	{
		decimal result = defaultValue;
		culture = culture ?? CultureInfo.CurrentCulture;
		if (TryParseDecimal(text, out defaultValue, culture))
		{
			return defaultValue;
		}
		return result;
	}

	public static bool TryParseDecimal(string text, out decimal value)
	{
		return TryParseDecimal(text, out value, null);
	}

	/// <summary>
	/// Null or empty text returns false with value set to 0. A null culture falls back to the
	/// current culture.
	/// </summary>
	public static bool TryParseDecimal(string text, out decimal value, CultureInfo culture)
	{
		culture = culture ?? CultureInfo.CurrentCulture;
		value = default(decimal);
		if (string.IsNullOrEmpty(text))
		{
			return false;
		}
		// The characters matched by pattern 364 are removed only from input, which decides which
		// characters the loop inspects. text still contains them when decimal.TryParse runs.
		string input = Regex.Replace(text, ResourceStrings.ReadString(364), string.Empty);
		if (input.Length > 0)
		{
			// Each Replace changes every occurrence in text while the loop keeps walking input.
			// Suppose separator A appears at positions 1 and 5 and separator B at position 9. A's
			// last position, 5, is before 9, so every A is removed, and B is then mapped to the
			// culture's decimal separator if the two differ.
			for (int i = 0; i < input.Length; i++)
			{
				string character = input[i].ToString();
				// Each character matching one of the two configured separator strings that differs
				// from the culture's decimal separator is rewritten to that separator, so input
				// typed with a dot or with a comma parses under either culture. When a value has
				// both, the one that comes first is its thousands separator and is dropped.
				if ((character == ResourceStrings.ReadString(361) || character == ResourceStrings.ReadString(375)) && text.LastIndexOf(input[i]) < text.LastIndexOfAny((ResourceStrings.ReadString(361) + ResourceStrings.ReadString(375)).ToCharArray()))
				{
					text = text.Replace(character, string.Empty);
				}
				else if ((character == ResourceStrings.ReadString(361) || character == ResourceStrings.ReadString(375)) && character != culture.NumberFormat.NumberDecimalSeparator)
				{
					text = text.Replace(input[i], culture.NumberFormat.NumberDecimalSeparator[0]);
				}
			}
		}
		// NumberStyles.Number allows leading and trailing white space, a leading sign, thousands
		// separators and a decimal point under the given culture. On failure, value is left at 0.
		if (decimal.TryParse(text, NumberStyles.Number, culture, out value))
		{
			return true;
		}
		return false;
	}
}
