/*
 * Declares delegate types that fix the callback signatures for score, selection, page rendering,
 * purchase checking and refresh events.
 */
using System.Collections.ObjectModel;
using System.Xml;

namespace App
{
    /// <summary>
    /// Only the previous score and maximum are passed, so a handler reads the current values from
    /// the nugget.
    /// </summary>
    public delegate void ScoreChangedHandler(ChoiceNugget scoringNugget, int oldScore, int oldMaxScore);

    /// <summary>
    /// Carries both the old and the new contravention count, together with a critical flag.
    /// </summary>
    public delegate void ContraventionChangedHandler(ChoiceNugget scoringNugget, int contraventionOldCount, int contraventionNewCount, bool critical);

    public delegate void ScoreUpdateHandler(OptionGroup scoringNugget, int oldScore);

    public delegate ConfigurableNode ScoreSelector(TabNode scoringNugget, int oldScore);

    public delegate void ItemChangedHandler(object sender, SelectionEventArgs e);

    public delegate void ItemsChangedHandler(Collection<ItemGroup> items);

    public delegate void NotifyAction();

    public delegate void ControlValueHandler(Android.Views.View ctl, object value);

    public delegate int CountProvider();

    public delegate void OutcomeHandler(Result2 outcome);

    public delegate TabNode ParameterResolver(string parameterName);

    public delegate void PageRenderHandler(IAttributeWriter outputInterface, XmlNode nuggetNode, bool outputResultOnly, string subDetailsText, int pageRepeatListId);

    /// <summary>
    /// Returns a bool for a purchase, given its product id, purchase string, purchase data and
    /// signature.
    /// </summary>
    public delegate bool PurchaseVerifier(string productId, string purchaseString, string purchaseData, string purchaseSignature);

    public delegate void RefreshHandler();

    public delegate ConfigurableNode ValueFactory();
}
