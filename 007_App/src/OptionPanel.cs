/*
 * Label panel showing a running score built from OptionGroup notifications on the same page. The
 * constructor registers OnOptionSelected with the PageLayout two levels above its parent. Each
 * accepted notification adjusts a ScoreSetting and writes the result back into the label. The
 * useSingle and useDouble attributes limit which groups are counted.
 */
using System.Xml;

using Android.Widget;
using Android.Views;

namespace App
{
	public class OptionPanel : PickerFieldBase
	{
		/// <summary>
		/// Holds the running score; the label text is always its formatted output.
		/// </summary>
		private ScoreSetting calculator;
		private bool useSingle = false;
		private bool useDouble = false;

		public OptionPanel (ControlNode parentNode, XmlElement element) : base (
			parentNode, element,
			ViewHelpers.CreateSecondaryLabel (parentNode, AlertLevel.Severe),
			false)
		{
			// The label starts empty until the first accepted notification.
			ViewHelpers.SetViewText (MainView, "");
			ViewHelpers.SetSize (MainView, ScaleWidth(App.Layout.PanelWidth), ScaleHeight(App.Layout.PanelHeight));

			calculator = new ScoreSetting ();
			setWidgetSize (MainView);

            ((PageLayout)((FormSection)parentNode.Parent).Parent).AddListener(new ScoreUpdateHandler(OnOptionSelected));

            // These flags default to false, in which case every group on the page is counted.
            useSingle = GetBoolAttribute("useSingle", false);
			useDouble = GetBoolAttribute("useDouble", false);
		}

		/// <summary>
		/// With neither flag set, every group is counted. Otherwise the group must share this
		/// panel's Item, or, with useDouble, its Root.
		/// </summary>
		public void OnOptionSelected(OptionGroup group, int previousScore)
        {
			// Accept every answer unless single/double is set; otherwise the answer's container or configuration must match this score
			if ( (!useSingle && !useDouble) ||
				  (group.Item == Item || 
				   (useDouble && group.Root == Root))
				   )
				{
                // Passes the group's current scaled index, the score from the notification and the
                // group's step.
                calculator.Adjust(group.SelectedIndex, previousScore, group.Step);

				ViewHelpers.SetViewText(MainView, calculator.GetInputText());
				
				RealignLabel(true);
			}
        }

		public override string GetValue()
		{
			return ViewHelpers.GetViewText((TextView)MainView);
		}
		/// <summary>
		/// The text is stored through the calculator, so the label shows the calculator's formatted
		/// form rather than the raw value.
		/// </summary>
		public override void SetValue (string value)
		{
			calculator.SetInputText(value);
			((TextView)MainView).Text = calculator.GetInputText();
		}

	}
}
