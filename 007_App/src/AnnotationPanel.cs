/*
 * Shows a primary button above a cost-summary panel and links them to the application's shared
 * layered-results object. Setting a value initialises that shared result from elements found in
 * the layout, redraws the summary, and in delivery mode may add a second button. A button click
 * resolves a record number, checks the store and starts a detail activity, copying delivery
 * records first on the second button's path. Each summary redraw recomputes costs, rebuilds the
 * labels, writes the totals back onto the annotation element and may notify the enclosing page
 * layout. BuildXml swaps its own content for part of the shared result, and the static
 * ValidateDocument checks a result document and the stored configuration record.
 */
namespace App {
	using System;
	using System.Xml;

	using nornedex.Android.UI;
	using nornedex.General.Forms;
	using App.Configuration;
	using Annotation;

	public class AnnotationPanel : UploadFieldBase, IReportSource {
		public ButtonEx PrimaryButton;
		/// <summary>
		/// Stays null until ApplyValue creates it in delivery mode; the null check there keeps
		/// repeated calls from adding a second button.
		/// </summary>
		private ButtonEx secondaryButton;
		/// <summary>
		/// RedrawCostSummary empties and refills this panel on every redraw.
		/// </summary>
		private HostViewBase summaryPanel;

		public AnnotationPanel(ControlNode node, System.Xml.XmlElement element) : base(node, element) {

			// The caption falls back to an empty string when the attribute is absent; this button
			// submits without delivery records.
			PrimaryButton = CreateButton(ViewHelpers.ConvertLineBreaks(ReadAttribute(StringDecoder.DecodeString(68316), "")), new System.EventHandler(OnPrimaryClick), View, true);
			summaryPanel = ViewHelpers.CreateRadioLayout(node);

			ViewHelpers.SetBackgroundColorIfEmpty(summaryPanel, ViewHelpers.GetAccentColorFromHost(Context));
			ViewHelpers.ConfigureTab((Android.Views.View)summaryPanel, parent.View);
		}

		public override int Width {
			get {
				return ((Android.Views.View)PrimaryButton).Bottom;
			}
		}

		public override int Height {
			get {
				return ((Android.Views.View)PrimaryButton).Top;
			}
		}

		public override void SetEnabledState(bool enabled) {
			ViewHelpers.SetViewVisible((Android.Views.View)PrimaryButton, enabled);
			ViewHelpers.SetViewVisible((Android.Views.View)summaryPanel, enabled);
		}

		public override void DetachViews() {
			ViewHelpers.DisableViewTree(PrimaryButton);
			ViewHelpers.DisableViewTree(summaryPanel);
		}

		public override void LayoutItem(int top, int width) {
			// Centres the button horizontally: with width 400 and a button 120 wide, the left edge
			// is (400 - 120) / 2 = 140.
			ViewHelpers.SetPosition((Android.Views.View)PrimaryButton, (width - ((Android.Views.View)PrimaryButton).Width) / 2, top);
		}

		//-------------------------------------------------------------------------------
		private int GetPerformCount() {
			// The configured attribute names a field whose current text is parsed; non-numeric
			// text falls back to an integer attribute on the layout element of that same name.
			// Empty text leaves -1, and so does "abc" when that attribute is missing.
			int performCount = -1;

			string jobNumber = ReadAttribute(StringDecoder.DecodeString(132797), "");

			string jobNumberText = Activity.ReadString(jobNumber);

			if (!string.IsNullOrEmpty(jobNumberText)) {
				if (!int.TryParse(jobNumberText, out performCount)){
					performCount = XmlHelper.GetIntAttribute(Layout.FindElement(jobNumber), StringDecoder.DecodeString(74677), -1);
				}
			}

			ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(132830) + performCount.ToString() + StringDecoder.DecodeString(132857)
			                                 + jobNumber + StringDecoder.DecodeString(132866) + jobNumberText);
			return performCount;
		}

		protected void OnPrimaryClick(object sender, System.EventArgs e) {
			Submit(false);
		}

		private void Submit(bool withDeliveryRecords) {

			int performCount = GetPerformCount();

			// A zero or -1 record number skips this block and ends at the error dialog below.
			if (performCount > 0) {

                // A record whose required store value is empty stops the submission before any
                // delivery data is copied.
                if (string.IsNullOrEmpty(nornedex.General.Forms.ConfiguredApplication.theApp.Store.GetRecordValue(performCount, StringDecoder.DecodeString(120157)))){
                    Activity.ShowDialog(StringDecoder.DecodeString(132891));
                    return;
				}

				// Checklist and damage data are copied into the collection only on the secondary
				// path, and before the detail activity starts.
				if (withDeliveryRecords) {

					nornedex.General.Forms.ConfiguredApplication.theApp.LayeredResults.CopyDeliveryChecklistToCollection();
					nornedex.General.Forms.ConfiguredApplication.theApp.LayeredResults.CopyDeliveryDamageToCollection();
				}

				Application.StartDetailActivity(Activity, "", performCount, Layout.ContextId.ToString(), Name, CountPreviousSiblings(), Root.Level, withDeliveryRecords);

				return;
			}

			Activity.ShowDialog(StringDecoder.DecodeString(133093));
		}

		protected void OnSecondaryClick(object sender, System.EventArgs e) {
			Submit(true);
		}

		public void RefreshFromDocument(System.Xml.XmlDocument document) {
			RedrawCostSummary();
		}

		public override string GetValue() {
			return null;
		}

		public override void SetValue(string value) {
			// The string form supplies no element, so initialisation runs with null.
			ApplyValue(null);
		}

		public override void SetValue(XmlElement value) {
			ApplyValue(value);
		}

		/// <summary>
		/// The shared result must be initialised before RedrawCostSummary reads its costs, and the
		/// job mode is read only after that initialisation.
		/// </summary>
		private void ApplyValue(XmlElement element) {
			int backColor = 65270;

			nornedex.General.Forms.ConfiguredApplication.theApp.LayeredResults.InitialiseLayeredAnnotationResult(element, Layout.FindElement(StringDecoder.DecodeString(133142)), Layout.FindElement(StringDecoder.DecodeString(119763)),
			                                                                                                       Layout.FindElement(StringDecoder.DecodeString(133179)), Layout.FindElement(StringDecoder.DecodeString(133220)),
			                                                                                                       Layout.FindElement(StringDecoder.DecodeString(133265)), Layout.FindElement(StringDecoder.DecodeString(133300)),
			                                                                                                       Layout.Configuration.Index, Layout.FindElement(StringDecoder.DecodeString(133329)), backColor, Layout.FindElement(StringDecoder.DecodeString(133344)));

			RedrawCostSummary(); //repaint cost

			if (nornedex.General.Forms.ConfiguredApplication.theApp.LayeredResults.AnnotationJobMode == JobMode.Delivery) { //delivery
				// The second button appears only in delivery mode, when the configured element's
				// flag is true and no second button exists yet; it is then placed in a horizontal
				// row with the primary button.
				if (XmlHelper.GetBoolAttribute(Layout.FindElement(StringDecoder.DecodeString(133387)), StringDecoder.DecodeString(68316), false) && this.secondaryButton == null) {
					this.secondaryButton = CreateButton(StringDecoder.DecodeString(133422), new System.EventHandler(OnSecondaryClick), View, true);

					CreateHorizontalStack(new Android.Views.View[] {PrimaryButton, secondaryButton});
				}
			}
		}

		private void RedrawCostSummary() {
			// Costs are recomputed before the summary is fetched, so the labels reflect the state
			// after recomputation.
			nornedex.General.Forms.ConfiguredApplication.theApp.LayeredResults.UpdateCosts();
			XmlElement e_cost_summary = nornedex.General.Forms.ConfiguredApplication.theApp.LayeredResults.CurrentCostSummary();

			if (summaryPanel != null) {

				// Removing index 0 until no children remain clears the panel; without this, each
				// redraw would stack new labels under the old ones.
				while (((Android.Views.ViewGroup)summaryPanel).ChildCount > 0) { //removeAll Children
					((Android.Views.ViewGroup)summaryPanel).RemoveViewAt(0);
				}

				if (e_cost_summary != null) {
					// There are three exclusive cases. A configured text is shown as it is.
					// Otherwise, a matching node in the summary shows a fixed message. Otherwise,
					// fee lines and totals are built.
					string nugget_map = XmlHelper.ReadAttribute(Layout.FindElement(StringDecoder.DecodeString(133447)), StringDecoder.DecodeString(68316));

					if (!string.IsNullOrEmpty(nugget_map)){

						SecondaryNuggetLabel stitchesmap = ViewHelpers.CreateSecondaryLabel(this, AlertLevel.Severe);
						ViewHelpers.ConfigureTab((Android.Views.View)stitchesmap, (Android.Views.View)summaryPanel);
						((Android.Widget.TextView)stitchesmap).Text = nugget_map;

					} else if (e_cost_summary.SelectSingleNode(StringDecoder.DecodeString(133484)) != null) {
						SecondaryNuggetLabel noDescriptorsLabel = ViewHelpers.CreateSecondaryLabel(this, AlertLevel.Severe);
						ViewHelpers.ConfigureTab((Android.Views.View)noDescriptorsLabel, (Android.Views.View)summaryPanel);
						((Android.Widget.TextView)noDescriptorsLabel).Text = string.Format(StringDecoder.DecodeString(133537));
					} else {

					    int totalChargeInPence = 0;
						int totalCostInPence = 0;

						// Each rule with a positive fee adds a line and counts toward both totals.
						// A rule with a zero or missing fee adds nothing, not even its cost. For
						// example, rules with fee/cost 250/100 and 0/500 give charge 250 and cost
						// 100.
						System.Collections.IEnumerator enumerator = e_cost_summary.SelectNodes(StringDecoder.DecodeString(94527)).GetEnumerator();
						// Disposing in finally matches what foreach does, so the enumerator is
						// released even when building a label throws.
						try {
							while (enumerator.MoveNext()) {
								XmlElement levyRule = (XmlElement)enumerator.Current;

								int feePence = XmlHelper.GetIntAttribute(levyRule, StringDecoder.DecodeString(94580), 0);
								if (feePence > 0) {
									SecondaryNuggetLabel label1111 = ViewHelpers.CreateSecondaryLabel(this, AlertLevel.Severe);
									ViewHelpers.ConfigureTab((Android.Views.View)label1111, (Android.Views.View)summaryPanel);

									string description_format = StringDecoder.DecodeString(133600);
									string description = XmlHelper.ReadAttribute(levyRule, StringDecoder.DecodeString(94536), "");

									// Decimal division converts pence to pounds, so 1234 becomes
									// 12.34; replacing commas turns text formatted as 12,34 into
									// 12.34.
									decimal feePounds = feePence / new decimal(100);

									((Android.Widget.TextView)label1111).Text = string.Format(description_format, description, feePounds.ToString(StringDecoder.DecodeString(94708)).Replace(',', '.'));

									totalChargeInPence = totalChargeInPence + feePence;

									int costPence = XmlHelper.GetIntAttribute(levyRule, StringDecoder.DecodeString(94615), 0);
									totalCostInPence = totalCostInPence + costPence;
								}
							}
						} finally {
							var disposer = enumerator as System.IDisposable;
							if (disposer != null) {
								disposer.Dispose();
							}
						}

						// The three totals are charge, cost and their sum; charge 250 and cost 100
						// give 350. Each total is written to the annotation element even when it
						// is zero.
						addTotalLabel(StringDecoder.DecodeString(133619), totalChargeInPence, StringDecoder.DecodeString(133638));
						addTotalLabel(StringDecoder.DecodeString(133655), totalCostInPence, StringDecoder.DecodeString(63479));
						addTotalLabel(StringDecoder.DecodeString(133662), totalChargeInPence + totalCostInPence, StringDecoder.DecodeString(133673));
					}

				}

				// Unless the configured flag is true, the page layout is notified with 1 when the
				// summary marks zero cost and with 0 otherwise.
				if (!XmlHelper.GetBoolAttribute(Layout.FindElement(StringDecoder.DecodeString(133686)), StringDecoder.DecodeString(68316), false)) {
					// The grandparent must be a FormSection whose parent is a PageLayout; any
					// other nesting makes this cast throw.
					PageLayout core = (PageLayout)((FormSection)Parent.Parent).Parent;
					bool zeroCost = XmlHelper.GetBoolAttribute(e_cost_summary, StringDecoder.DecodeString(94656), false);
					core.NotifyChanged(this, (zeroCost ? 1 : 0));
				}
			}
		}

		private void addTotalLabel(string caption, int amountInPence, string attributeName) {
			// The attribute is always written, but a label appears only for a positive amount; 0
			// pence stores the formatted zero and adds no line.
			decimal pounds = amountInPence / new decimal(100);
			string amountText = pounds.ToString(StringDecoder.DecodeString(94708)).Replace(',', '.');
			if (amountInPence > 0) {
				SecondaryNuggetLabel label = ViewHelpers.CreateSecondaryLabel(this, AlertLevel.Severe);
				ViewHelpers.ConfigureTab((Android.Views.View)label, (Android.Views.View)summaryPanel);
				((Android.Widget.TextView)label).Text = string.Format(StringDecoder.DecodeString(133741), amountText, caption);
			}

			nornedex.General.Forms.ConfiguredApplication.theApp.LayeredResults.AnnotationElement().SetAttribute(attributeName, amountText);
		}

		public override void ResetValue() {
			// Only disables the primary button; the summary and the shared result are left as they
			// are.
			this.PrimaryButton.Enabled = false;
		}

		public override System.Xml.XmlElement BuildXml(System.Xml.XmlDocument document) {
			XmlElement r = base.BuildXml(document);
			XmlDocument annotation = nornedex.General.Forms.ConfiguredApplication.theApp.LayeredResults.LayeredAnnotationResult;

			if (annotation != null) {
				// The shared result is copied as inner XML into a scratch element created from the
				// target document, so its nodes belong to that document and can be appended to r.
				XmlNode replacementNode = document.CreateElement(StringDecoder.DecodeString(133760));
				replacementNode.InnerXml = annotation.OuterXml;
				// RemoveAll also strips attributes, so this one flag is read first and restored
				// afterwards; every other attribute of the base element is dropped.
				bool postAnnotated = (r.GetAttribute(StringDecoder.DecodeString(63373)) == StringDecoder.DecodeString(2359));
				r.RemoveAll();
				// Only the first matching node is kept; with no match, r is returned empty apart
				// from the restored flag.
				XmlNode clonedPart = replacementNode.SelectSingleNode(StringDecoder.DecodeString(93910));
				if (clonedPart != null) {
					r.AppendChild(clonedPart);
				}

				if (postAnnotated) {
					r.SetAttribute(StringDecoder.DecodeString(63373), StringDecoder.DecodeString(2359));
				}
			}

			return r;
		}

		private static TextPair CreateValidationResult(string message, string context) {
			// A separator and the context are appended to a non-empty message; an empty message
			// yields null, the same value that ValidateDocument returns once all its checks pass.
			if (!string.IsNullOrEmpty(message)) {
				TextPair validationResult = new TextPair() { Name = message };
				validationResult.Name += StringDecoder.DecodeString(59) + context;
				return validationResult;
			}
			return null;
		}

		public static TextPair ValidateDocument(System.Xml.XmlDocument document, string context, System.Guid key) {
			// Checks run in a fixed order, and the first failure returns its message. Reaching the
			// end returns null.
			TextPair result = null;

			if (document == null) {
				return CreateValidationResult(StringDecoder.DecodeString(133769), context);
			}

			XmlNode layeredResultNode = document.SelectSingleNode(StringDecoder.DecodeString(133854));

			// The node's Value is tested, so the query has to select an attribute or text node; an
			// element's Value is null and would fail here.
			if (layeredResultNode == null || string.IsNullOrEmpty(layeredResultNode.Value)) {
				return CreateValidationResult(StringDecoder.DecodeString(133905), context);
			}

			XmlNode tableNameResultNode = document.SelectSingleNode(StringDecoder.DecodeString(133982));

			if (tableNameResultNode == null || string.IsNullOrEmpty(tableNameResultNode.Value)) {
				return CreateValidationResult(StringDecoder.DecodeString(134027), context);
			}

			XmlNodeList layeredNodeList = document.SelectNodes(StringDecoder.DecodeString(134106));

			if (layeredNodeList.Count == 0) {
				return CreateValidationResult(StringDecoder.DecodeString(134157), context);
			}

			foreach (XmlElement structuralLayeredResultNode in layeredNodeList) {
				string sequence = structuralLayeredResultNode.GetAttribute(StringDecoder.DecodeString(6761));
				string annotationType = structuralLayeredResultNode.GetAttribute(StringDecoder.DecodeString(7190));

				if (string.IsNullOrEmpty(sequence) || string.IsNullOrEmpty(annotationType)) {
					return CreateValidationResult(StringDecoder.DecodeString(134238), context);
				}
			}

			// This check reads the shared definition, not the passed document. Every entry whose
			// layer number is above 1 needs a result; layer 1 and entries without the attribute
			// (-1) are skipped.
			foreach (XmlElement snapshot in nornedex.General.Forms.ConfiguredApplication.theApp.LayeredResults.AnnotationDefinition.SelectNodes(StringDecoder.DecodeString(94136))) {
				int layer = XmlHelper.GetIntAttribute(snapshot, StringDecoder.DecodeString(6761), -1);
				if (layer > 1) {
					if (nornedex.General.Forms.ConfiguredApplication.theApp.LayeredResults.GetLayerResult(layer) == null) {
						return CreateValidationResult(StringDecoder.DecodeString(134374), context);
					}
				}
			}

			bool layered = false;
			// Every row returned for the key is scanned, and one matching row is enough. A
			// database null counts as empty and is skipped.
			using (Mono.Data.Sqlite.SqliteCommand command = nornedex.General.Forms.ConfiguredApplication.Instance.Store.ConfigStore.CreateSelectByIdCommand(key)) {
				using (Mono.Data.Sqlite.SqliteDataReader reader = command.ExecuteReader()) {
					while (reader.Read()) {
						string applicationFormNameWithskey = reader[StringDecoder.DecodeString(109328)] != System.DBNull.Value ? (string)reader[StringDecoder.DecodeString(109328)] : "";

						if (!string.IsNullOrEmpty(applicationFormNameWithskey)) {
							// The name is cut at the first underscore, so "X_12" compares as "X";
							// a name with no underscore is compared whole.
							string applicationFormName = applicationFormNameWithskey.Split('_')[0];

							if (applicationFormName == StringDecoder.DecodeString(119938)) {
								layered = true;
							}
						}
					}
				}
			}
			if (!layered) {
				return CreateValidationResult(StringDecoder.DecodeString(134598), context);
			}

			return result;
		}

		public TextPair CreateReport() {
			return null;
		}

	}
}
