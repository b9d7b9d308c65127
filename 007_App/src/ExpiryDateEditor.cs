/*
 * Presents a month/year picker as a form field and checks the chosen expiry against today's date.
 * The constructor binds the picker to this field and forwards each picker value change to the
 * owner form. The report check reads the picker's text and returns null when the text is empty or
 * acceptable, otherwise a TextPair naming the problem.
 */
using System;
using System.Xml;
using Android.Views;
using Android.Widget;

namespace App
{
	public class ExpiryDateEditor : PickerFieldBase, IReportSource
	{
		private bool requirePastDate;

		public ExpiryDateEditor(ControlNode node, XmlElement element, bool requirePastDate) : base (node, element, ViewHelpers.WrapAppContext(node), true)
		{
			this.requirePastDate = requirePastDate;
			var picker = (MonthYearPicker)MainView;
			picker.Bind (this);
			// To help later to verify and validate textbox expiration date control.
			setWidgetSize (MainView);
			// Each change is passed to the owning form, with -1 as the second argument.
			picker.ValueChanged += OnValueChanged;
		}

		void OnValueChanged (object sender, EventArgs e)
		{
			OwnerForm.NotifyChanged (this, -1);
		}

		public bool RequirePastDate {
			get { return requirePastDate; }
		}

		public override void SetValue(string value)
		{
			((MonthYearPicker)MainView).Selection = value;
		}

		public override string GetValue()
		{
			return ViewHelpers.GetViewText((View)((MonthYearPicker)MainView));
		}

		public override void LayoutItem(int row, int column)
		{
			var option = GetBoolAttribute(StringDecoder.DecodeString(96537), false);
			arrangeCaptionedWidget(row, PrefixView, MainView, column, option);
		}

		public override void OnBindComplete()
		{
			((MonthYearPicker)MainView).ClearLayout();
			base.OnBindComplete();
		}
		
		TextPair IReportSource.CreateReport()
		{
			TextPair report = null;
			var text = ViewHelpers.GetViewText((View)((MonthYearPicker)MainView));
			if (!string.IsNullOrEmpty(text)) {
				// Only text of exactly seven characters is parsed, such as "03/2027"; any other
				// non-empty length yields a report.
				if (text.Length != 7) {
					report = new TextPair();
					report.Name = StringDecoder.DecodeString(97182);
				} else {
					// The text before the slash is read as the month and the text after it as the
					// year.
					var parts = text.Split('/');
					var month = int.Parse(parts[0]);
					var year = int.Parse(parts[1]);
					if(requirePastDate) {

						// Say today is March 2025: "04/2025" is reported, while "03/2025" passes,
						// so the current month counts as past.
						if (year > DateTime.Now.Year || year == DateTime.Now.Year && month > DateTime.Now.Month) {
							report = new TextPair();
							report.Name = StringDecoder.DecodeString(97322);
						}
					} else {

						// Say today is March 2025: "02/2025" is reported, while "03/2025" passes,
						// so the current month is still accepted.
						if (year < DateTime.Now.Year || year == DateTime.Now.Year && month < DateTime.Now.Month) {
							report = new TextPair();
							report.Name = StringDecoder.DecodeString(97494);
						}
					}
				}
			}
			return report;
		}
	}
}
