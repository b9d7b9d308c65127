using System.Xml;

using Android.Widget;
using Android.Views;

namespace App
{
	public class OptionPanel : PickerFieldBase
	{
		private ScoreSetting calculator;
		private bool useSingle = false;
		private bool useDouble = false;

		public OptionPanel (ControlNode parentNode, XmlElement element) : base (
			parentNode, element,
			ViewHelpers.CreateSecondaryLabel (parentNode, AlertLevel.Severe),
			false)
		{
			ViewHelpers.SetViewText (MainView, "");
			ViewHelpers.SetSize (MainView, ScaleWidth(App.Layout.PanelWidth), ScaleHeight(App.Layout.PanelHeight));

			calculator = new ScoreSetting ();
			setWidgetSize (MainView);

            ((PageLayout)((FormSection)parentNode.Parent).Parent).AddListener(new ScoreUpdateHandler(OnOptionSelected));

            useSingle = GetBoolAttribute("useSingle", false);
			useDouble = GetBoolAttribute("useDouble", false);
		}

		/// <summary>
		/// Called by the page whenever any question's score changes; previousScore is what that
		/// question had before.
		/// </summary>
		public void OnOptionSelected(OptionGroup group, int previousScore)
        {
			// Accept every answer unless single/double is set; otherwise the answer's container or configuration must match this score
			if ( (!useSingle && !useDouble) ||
				  (group.Item == Item || 
				   (useDouble && group.Root == Root))
				   )
				{
                // The calculator receives the new score, the old score and the step so it can
                // replace one contribution.
                calculator.Adjust((int)group.SelectedIndex, previousScore, (int)group.Step);

				// The panel text is rebuilt from the calculator after each accepted update.
				ViewHelpers.SetViewText(MainView, ((PercentageCalculatorBase)calculator).GetInputText());
				
				RealignLabel(true);
			}
        }

		/// <summary>
		/// The saved value is the displayed total text, and SetValue reloads it through the
		/// calculator.
		/// </summary>
		public override string GetValue()
		{
			return ViewHelpers.GetViewText((TextView)MainView);
		}
		public override void SetValue (string value)
		{
			((PercentageCalculatorBase)calculator).SetInputText(value);
			((TextView)MainView).Text = ((PercentageCalculatorBase)calculator).GetInputText();
		}

	}
}
