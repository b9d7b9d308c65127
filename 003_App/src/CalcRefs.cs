/*
 * Contracts shared by the nugget value classes: IValueSource bundles one getter delegate per kind
 * of value, IResultDocument is the document those getters and the formula classes read from, and
 * ValueKind selects how an integer nugget parses and prints its value. Most getters take the
 * document, a nugget name, a repeat instance number and a page repeat list item id, which
 * IntegerNuggetValue and TextNuggetValue fill from rowIndex and columnIndex.
 */
using System;

namespace App
{
    public interface IValueSource
    {
        FormattedGetter Formatted { get; }
        TextGetter Text { get; }
        DecimalSubItemGetter DecimalSubItem { get; }
        IntSubItemGetter IntSubItem { get; }
        FormatGetter Format { get; }
        DecimalGetter Decimal { get; }

        IntGetter Int { get; }
    }

    public interface IResultDocument
    {
        object GetValue(int itemId, string name, int instanceNum);
        int GetInstanceCount();
        int GetPageCount();
        string Localize(string text);
        Guid GetDocumentId();
        string Substitute(string name, string value);
        string FormatText(string text);
        string FormatText(string text, int repeatId);
        /// <summary>
        /// The document itself, as it is being edited.
        /// </summary>
        System.Xml.XmlDocument GetXml();
    }
    public enum ValueKind
    {
        /// <summary>
        /// Numbering starts at 1, so default(ValueKind), which is 0, matches no named kind;
        /// IntegerNuggetValue checks only Integer and Formatted.
        /// </summary>
        Integer = 1,
        Formatted = 2,
        Decimal = 3,
        Text = 4,
        Boolean = 5
    }
    public delegate decimal DecimalGetter(IResultDocument resultDocument, string nuggetName, int repeatInstanceNum, int pageRepeatListItemId);
    public delegate decimal DecimalSubItemGetter(IResultDocument resultDocument, string nuggetName, string subItem, int repeatInstanceNum, int pageRepeatListItemId);
    /// <summary>
    /// TextNuggetValue and IntegerNuggetValue take this as a constructor argument and hand it to
    /// FormulaBase.
    /// </summary>
    public delegate bool ConditionEvaluator(string condition, int repeatInstanceNum, int pageRepeatListItemId);
    public delegate string FormatGetter(IResultDocument resultDocument, string formatSpecifier);
    public delegate int IntSubItemGetter(IResultDocument resultDocument, string nuggetName, string subItem, int repeatInstanceNum, int pageRepeatListItemId);
    public delegate string FormattedGetter(IResultDocument resultDocument, string formatSpecifier, int repeatInstanceNum, int pageRepeatListItemId, string subClauseEtc);
    /// <summary>
    /// subClauseEtc is the trailing argument that TextNuggetValue always passes as null.
    /// </summary>
    public delegate string TextGetter(IResultDocument resultDocument, string nuggetName, int repeatInstanceNum, int pageRepeatListItemId, string subClauseEtc);
    public delegate object ResultLookup(string un, string result);
    public delegate int IntGetter(IResultDocument resultDocument, string nuggetName, int repeatInstanceNum, int pageRepeatListItemId);
    public delegate object StringLookup(string un);

    public interface IConditionSource
    {
        ConditionEvaluator Evaluator { get; }
    }
}
