/*
 * Wraps a scoring combo box as a form picker field that reads and writes its selection and its
 * numeric score. The constructor pins the width attribute before sizing the widget, so the combo
 * box is set up with that fixed width. The score feeds both the XML output and DecimalValue, and
 * -1 there means no score. Layout fits the width to the largest option at most once per instance,
 * then places the caption and combo box.
 */
namespace App {
	using System;
	using System.Xml;
	using Android.Content;
	using nornedex.General;
	using nornedex.General.Forms;
	using Android.App;
	using Android.Views;
	using Android.Text.Method;
	using Android.Text;
	using Android.OS;
	using Android.Runtime;
	using Android.Widget;
		using nornedex.General;
	using nornedex.General;

	public class ScoredComboBoxItem : PickerFieldBase, IComboHost {
		public ScoredComboBoxItem(ControlNode node, System.Xml.XmlElement element) : base (node, element, ViewHelpers.CreateComboBoxFromContext(node.OwnerForm.Context), false) {
			
			// Overwriting the attribute first means the read below always returns -4, so its
			// fallback is never used.
			element.SetAttribute(StringDecoder.DecodeString(96558)/*tlrtp.Width*/, (-4).ToString());

			setWidgetSize(MainView);
			
			ComboBox.InitGeneral(this, GetIntAttribute(StringDecoder.DecodeString(96558)/*tlrtp.Width*/, -4));
		}

		public int Score {
			get { return GetComboBox().Score; }
		}

		public ComboBoxEx GetComboBox() {
			return ComboBox;
		}

		protected ComboBoxEx ComboBox {
			get { return (ComboBoxEx) MainView; }
		}

		public override void SetValue(string value) {
			// The second argument is true only when the decoded user-result attribute, or its
			// default when absent, equals the decoded true string.
			ComboBox.SetResult(value, ReadAttribute(StringDecoder.DecodeString(92910)/*userResult*/, StringDecoder.DecodeString(67916)/*1*/) == StringDecoder.DecodeString(2359)/*true*/);
		}

		public override void SetValue(XmlElement element) {
			ComboBox.SetResult(element.GetAttribute(StringDecoder.DecodeString(3100)/*value*/), ReadAttribute(StringDecoder.DecodeString(92910)/*userResult*/, StringDecoder.DecodeString(67916)/*1*/) == StringDecoder.DecodeString(2359)/*true*/);
		}

		public override string GetValue() {
			return ComboBox.GetStringResult();
		}

		public override XmlElement BuildXml(XmlDocument document) {
			XmlElement element = base.BuildXml(document);
			// A score of -1 means none, so the attribute is left out rather than written as -1.
			if (Score != -1) {
				element.SetAttribute(StringDecoder.DecodeString(67932)/*sco*/, Score.ToString());
			}
			// The value written by the base class is checked with an empty default, so a missing
			// value never sets the flag.
			if (element.GetAttribute(StringDecoder.DecodeString(3100)/*value*/, "").StartsWith(StringDecoder.DecodeString(69831)/*:*/)) {
				element.SetAttribute(StringDecoder.DecodeString(96518)/*fod*/, StringDecoder.DecodeString(2359)/*true*/);
			}
			return element;
		}

		private void FitToLargest() {
			ComboBoxEx.FitToLargest(ComboBox, this);
		}

		/// <summary>
		/// Keeps the fit-to-largest step from running again on later layout passes.
		/// </summary>
		private bool widthFitted;

		public override void LayoutItem(int lineLeft, int totalWidth) {
			bool fillWidth = GetBoolAttribute(StringDecoder.DecodeString(96537)/*_FOD*/, false);

			if (!widthFitted) {
				// Fitting happens only when this attribute is absent or set to -1.
				if (GetIntAttribute(App.Layout.PrimaryTexts[6], -1) == -1) {
					FitToLargest();
				}
				widthFitted = true;
			}
			if (fillWidth) {
				// The margin is taken off both sides: with totalWidth 400 and Margin 8 the combo
				// box gets 384.
				ViewHelpers.SetSize(MainView, totalWidth - 2 * App.Layout.Margin, MainView.Height);
			}

			arrangeCaptionedWidget(lineLeft, PrefixView, MainView, totalWidth, fillWidth);
		}

		public void Reset() {
			PopulateOptions(this);
		}

		public override void OnBindComplete() {
			if (ComboBox != null) {
				ComboBox.FreeResources();
			}
			base.OnBindComplete();
		}

		public decimal DecimalValue {
			get {
				// With a score of 3 this returns 3; otherwise the text is normalized and parsed,
				// and text that is empty or does not parse gives -1.
				if (Score != -1) {
					return new decimal(Score);
				} else {
					string result = GetValue();
					if (!string.IsNullOrEmpty(result)) {
						// Normalize language-specific strings to comparable strings
						string normalizedResult = Application.Store.NormalizeAnswerValue(result);
						decimal d;
						if (ViewHelpers.TryParseDecimal(normalizedResult, out d, null)) {
							return d;
						}
					}
					return decimal.MinusOne;
				}
			}
		}
	}
}
