using System;
using System.Xml;
using Android.Content;
using Android.Views;
using nornedex.General.Forms;
using Storage;
using Annotation;

namespace App
{
	/// <summary>
	/// Picker field that shows a looked up record, either in a combo box row
	/// or as a caption inside an action prompt.
	/// </summary>
	public class LookupView : PickerFieldBase
	{
		/// <summary>
		/// The linked combo field the lookup depends on
		/// </summary>
		IComboHost linkedComboHost;

		/// <summary>
		/// The last selection of the linked combo field
		/// </summary>
		object lastSelectedId = -1;

		public LookupView (ControlNode parent, XmlElement element) : base (parent, element, ViewHelpers.CreateVerticalLayout (parent), true)
		{
			InitializeField (false);
		}

		public LookupView (ControlNode parent, XmlElement element, bool asPrompt) : base (parent, element, ViewHelpers.CreateActionPrompt (parent, new EventHandler (HandleClick), new EventHandler (HandleDetailsClick)), true)
		{
			InitializeField (true);
		}

		/// <summary>
		/// Looks up the record for this field and shows it.
		/// </summary>
		/// <param name="labelOnly">If set to <c>true</c> only the caption is set.</param>
		private void InitializeField (bool labelOnly)
		{
			ItemRecord2 item = null;
			string source = ReadAttribute (StringDecoder.DecodeString (106365), "");
			// A form layout takes precedence; a result dialog supplies the keys only when there is
			// no layout.
			if (Layout != null) {
				if (source == StringDecoder.DecodeString (74329)) {
					item = ConfiguredApplication.theApp.Store.FindRecordById (Layout.Context.SourceId);
				} else if (source == StringDecoder.DecodeString (74293)) {
					item = ConfiguredApplication.theApp.Store.FindRecordById (Layout.Context.SecondaryId);
				}
			} else if (Activity is ResultDialogActivity) {
				if (source == StringDecoder.DecodeString (74329)) {
					item = ConfiguredApplication.theApp.Store.FindRecordById (((ResultDialogActivity)Activity).Width);
				} else if (source == StringDecoder.DecodeString (74293)) {
					item = ConfiguredApplication.theApp.Store.FindRecordById (((ResultDialogActivity)Activity).Height);
				}
			}
			// The linked source overrides nothing above, since its value differs from the context
			// sources; the item stays null when the linked field is missing or is not an
			// IComboHost.
			if (source == StringDecoder.DecodeString (63949)) {
				string linkedName = getLookupTable ();
				if (!string.IsNullOrEmpty (linkedName)) {
					linkedComboHost = Activity.FindField (linkedName, CountPreviousSiblings (), Root.Level) as IComboHost;
					if (linkedComboHost != null) {
						// Registering the link lets the store notify this field when the linked
						// selection changes; the item is then loaded for the current selection.
						ConfiguredApplication.Instance.Store.RegisterDependency ((UploadFieldBase)linkedComboHost, this);
						lastSelectedId = linkedComboHost.GetComboBox ().SelectedIdOrGuid ();
						item = GetSelectedItem ();
					}
				}
			}
			if (source == StringDecoder.DecodeString (104782)) {
				item = ConfiguredApplication.theApp.Store.FindRecordById (ConfiguredApplication.theApp.CurrentUser.UserId);
			}
			if (labelOnly) {
				string caption = "";
				string format = ReadAttribute (StringDecoder.DecodeString (106388), "");
				// The caption stays empty without a format, a record or a form layout.
				if (!string.IsNullOrEmpty (format) && item != null && Layout != null) {
					caption = Layout.ExpandTemplate (format, item.Properties, Activity, item.Document);
				}
				LabeledView.LabelText = caption;
				return;
			}
			// Reached only for the combo layout; the prompt layout returns above, and there
			// ComboRow is null.
			ComboRow.Initialize (this, false, null, -1, DrawFlags.Lookup);
			ComboRow.BindValue (item);
		}

		public override void SetValue (string value)
		{
			// Only linked lookups react to a value change; the passed value is ignored and the
			// record is reloaded from the linked selection.
			if (ReadAttribute (StringDecoder.DecodeString (106365), "") == StringDecoder.DecodeString (63949)) {
				Refresh (false);
			}
		}

		/// <summary>
		/// Gets the record for the current selection of the linked field.
		/// </summary>
		/// <returns>The selected record.</returns>
		private ItemRecord2 GetSelectedItem ()
		{
			return getLookupItem (lastSelectedId);
		}

		/// <summary>
		/// Rebinds the record when the selection of the linked field has changed.
		/// </summary>
		/// <param name="redraw">If set to <c>true</c> the container is redrawn.</param>
		public override void Refresh (bool redraw)
		{
			// The id is read again here because the comparison above is by reference; on a change
			// it is stored first so GetSelectedItem loads the new selection.
			if (linkedComboHost == null || linkedComboHost.GetComboBox ().SelectedIdOrGuid () != lastSelectedId) {
				if (linkedComboHost != null) {
					lastSelectedId = linkedComboHost.GetComboBox ().SelectedIdOrGuid ();
				} else {
					// With no linked field the id falls back to -1, so every call rebinds and
					// redraws.
					lastSelectedId = -1;
				}
				ItemRecord2 item = GetSelectedItem ();
				// The prompt layout has no combo row to bind.
				ComboRow?.BindValue (item);
				if (redraw) {
					Root.MoveBefore (Item);
					Root.ContainerView.Invalidate ();
				}
			}
		}

		private ComboBoxRow ComboRow {
			get {
				return MainView as ComboBoxRow;
			}
		}

		private LabeledField LabeledView {
			get {
				return MainView as LabeledField;
			}
		}

		public override string GetValue ()
		{
			if (ComboRow != null) {
				if (ComboRow.CaptionLabel != null) {
					return ViewHelpers.GetViewText ((View)ComboRow.CaptionLabel);
				}
			}
			return "";
		}

		public override void LayoutItem (int left, int width)
		{
			if (ComboRow != null) {
				// The row is narrowed by a margin on each side, so a width of 300 with a margin of
				// 8 gives 284.
				ComboRow.SetLayoutWidth (width - 2 * App.Layout.Margin);
			}
			arrangeCaptionedWidget (left, PrefixView, MainView, width, true);
		}

		internal void Rebind ()
		{
			Rebind (this);
		}

		public override void OnBindComplete ()
		{
			if (ComboRow != null) {
				ComboRow.ReloadNested ();
			}
			base.OnBindComplete ();
		}

		public static void HandleClick (object sender, EventArgs e)
		{
			View view = sender as View;
			if (view != null) {
				if (view.Parent != null) {
					// The sender's parent is cast without a check, so these handlers rely on being
					// attached to a view inside a LabeledField.
					ShowInfo ((LabeledField)view.Parent);
				}
			}
		}

		private static void ShowInfo (LabeledField field)
		{
			// No dialog is shown for an empty caption.
			if (!string.IsNullOrEmpty (field.LabelText)) {
				Annotation.Dialogs.ShowAlert (((View)field).Context, field.LabelText, "");
			}
		}

		private static void HandleDetailsClick (object sender, EventArgs e)
		{
			View view = sender as View;
			if (view != null) {
				if (view.Parent != null) {
					string text = ((LabeledField)view.Parent).LabelText;
					Annotation.Dialogs.ShowAlert ((Context)ConfiguredApplication.Instance.Context, text, "");
				}
			}
		}
	}
}
