/*
 * Builds two form field controls. DatePickerField wraps a DateTimePicker whose date range and
 * enabled state come from XML attributes. It tracks an empty state, in which GetValue reports the
 * DateTime.MinValue date string, and CreateReport checks the picker's date against its bounds.
 * TextComboControl places a text box and a combo box side by side in one container, with a caption
 * above each. BuildLayout runs once in the constructor, LayoutItem positions the views in a 75/25
 * split, and ApplyState loads a PropertyEntry into both inputs.
 */
using System;
using System.Drawing;

using nornedex.Android.UI;
using nornedex.General.Utilities;
using nornedex.General.Forms;
using Android.Views;
using System.IO;
using System.Collections.Generic;
using nornedex.General;

using System.Xml;
using System.Collections;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Util;
using Android.Graphics;
using Storage;

namespace App
{
    public class DatePickerField : PickerFieldBase, IReportSource
    {
        /// <summary>
        /// True while the picker shows the empty custom format; GetValue reads it to choose between
        /// the empty marker and the real date.
        /// </summary>
        private bool isEmpty;
        /// <summary>
        /// The picker starts at the current time. The attribute read as lower case decides whether
        /// it starts in the shown state or the empty state; an empty picker switches to the shown
        /// state on its first click.
        /// </summary>
        public DatePickerField(ControlNode node, System.Xml.XmlElement element)
            : base(node, element, ViewHelpers.CreateDateTimePicker(node.OwnerForm.Activity, DateTime.Now, DateTime.Now), false)
        {

            DateTimePicker picker = (DateTimePicker)MainView;
            if (ReadAttribute(StringDecoder.DecodeString(92910), StringDecoder.DecodeString(67916)).ToLower() == StringDecoder.DecodeString(2359))
            {
                ShowDate(picker);
            }
            else
            {
                ShowEmpty(picker);
                ViewHelpers.BindDateTimeClick(picker, new EventHandler(OnPickerClicked));
            }
            // Any date change also switches to the shown state, so a chosen date stops reading as
            // empty.
            ViewHelpers.AttachDateChanged(picker, new EventHandler(OnDateChanged));

            // The value -1 leaves MinDate unset. Otherwise, with daysBack 3, MinDate becomes today
            // minus three days; the default of 1 allows yesterday.
            int daysBack = GetIntAttribute(StringDecoder.DecodeString(166218), 1);
            if (daysBack != -1)
            {
                picker.MinDate = DateTime.Today.AddDays(-1 * daysBack);
            }
            int daysForward = GetIntAttribute(StringDecoder.DecodeString(166235), 0);
            // The picker is disabled only when both ranges are zero; a daysBack of -1 with
            // daysForward 0 keeps it enabled.
            if (daysBack == 0 && daysForward == 0)
            {
                picker.Enabled = false;
            }
            // With the default daysForward of 0, MaxDate is today, so future dates are out of
            // range.
            picker.MaxDate = DateTime.Today.AddDays(daysForward);

            // From the Honeycomb API level on, the picker uses spinner mode and hides its calendar
            // view.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
            {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(166258));
                picker.SpinnersShown = true;
                picker.CalendarViewShown = false;
            }

            // Keeps the current width and sets the height to one scaled row.
            ViewHelpers.SetSize(
                picker,
                picker.Width,
                ScaleHeight(App.Layout.RowHeight));
            setWidgetSize(picker);
        }
        /// <summary>
        /// A disabled picker, such as one with both day ranges zero, is hidden along with its
        /// prefix caption. An enabled picker, or a main view that is not a DateTimePicker, is left
        /// as it is.
        /// </summary>
        public void ResetHighlight()
        {
            DateTimePicker picker = MainView as DateTimePicker;
            if (picker != null)
            {
                if (picker.Enabled == false)
                {
                    if (PrefixView != null)
                    {
                        ViewHelpers.SetViewVisible(PrefixView, false);
                    }
                    ViewHelpers.SetViewVisible(picker, false);
                }
            }
        }

		private void OnPickerClicked(object sender, EventArgs e) {
            ShowDate((DateTimePicker)MainView);
		}

        /// <summary>
        /// Switching the custom format and isEmpty together keeps the display and GetValue in step.
        /// </summary>
        private void ShowDate(DateTimePicker picker) {
            picker.CustomFormat = StringDecoder.DecodeString(166167);
            isEmpty = false;
		}

		private void ShowEmpty(DateTimePicker picker) {
            picker.CustomFormat = StringDecoder.DecodeString(5396);
            isEmpty = true;
		}

		private void OnDateChanged(object sender, EventArgs e) {
            DateTimePicker CheckBox1 = (DateTimePicker)MainView;
            ShowDate(CheckBox1);
		}

        /// <summary>
        /// In the empty state GetValue returns the MinValue date string, the empty marker;
        /// otherwise the picker's current date string.
        /// </summary>
        public override string GetValue()
        {
            return Misc.FormatDate(isEmpty ? DateTime.MinValue : GetDateValue());
        }

        public DateTime GetDateValue()
        {
            return ((DateTimePicker)MainView).Value;
        }

        /// <summary>
        /// A null or empty value changes nothing. The MinValue date string restores the empty state
        /// and leaves the picker's date untouched. Any other value switches to the shown state.
        /// </summary>
        public override void SetValue(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                DateTimePicker CheckBox1 = (DateTimePicker)MainView;
                if (value == Misc.FormatDate(DateTime.MinValue))
                {
                    ShowEmpty(CheckBox1);
                }
                else
                {
                    ShowDate(CheckBox1);
                    DateTime toReturn = DateTime.Now;
                    // A parsed date outside the bounds widens the bound it crosses. A date ten
                    // days past MaxDate therefore becomes the new MaxDate, and CreateReport no
                    // longer flags it.
                    if (DateTime.TryParse(value, out toReturn))
                    {
                        if (toReturn > CheckBox1.MaxDate)
                        {
                            CheckBox1.MaxDate = toReturn;
                        }
                        else if (toReturn < CheckBox1.MinDate)
                        {
                            CheckBox1.MinDate = toReturn;
                        }
                    }

                    // If parsing fails, TryParse sets toReturn to DateTime.MinValue, and that
                    // value is assigned without any bound change.
                    CheckBox1.Value = toReturn;
                }
            }
        }

        public override void LayoutItem(int top, int width)
        {
            arrangeCaptionedWidget(top, PrefixView, MainView, width);
        }

        /// <summary>
        /// Checks the picker's Value whether or not isEmpty is set. A date within the bounds
        /// returns a TextPair with Name unset. A date outside them gets a resource message, the
        /// crossed bound and the value, joined with decoded separators.
        /// </summary>
        public TextPair CreateReport()
        {
            DateTimePicker CheckBox1 = (DateTimePicker)MainView;
            DateTime toCheckTime = GetDateValue();
            TextPair validationResult = new TextPair();
            string valueText = Misc.ToShortDateCompact(toCheckTime);
            if (toCheckTime > CheckBox1.MaxDate)
            {
                validationResult.Name =
                    ConfiguredApplication.Instance.GetResourceString(2131427480)
                    + StringDecoder.DecodeString(5396)
                    + Misc.ToShortDateCompact(CheckBox1.MaxDate)
                    + StringDecoder.DecodeString(166190)
                    + valueText
                    + StringDecoder.DecodeString(166213);
            }
            else if (toCheckTime < CheckBox1.MinDate)
            {
                validationResult.Name =
                    ConfiguredApplication.Instance.GetResourceString(2131427481)
                    + StringDecoder.DecodeString(5396)
                    + Misc.ToShortDateCompact(CheckBox1.MinDate)
                    + StringDecoder.DecodeString(166190)
                    + valueText
                    + StringDecoder.DecodeString(166213);
            }

            return validationResult;
        }

    }

	/// <summary>
	/// Field made of a two-line text box and a combo box filled from the list comboListId, held in
	/// one container with a caption above each input.
	/// </summary>
	public class TextComboControl : UploadFieldBase
	{
		public TextBox TextInput;
		public ComboBox ComboInput;
		public HostViewBase Container;
		private HostView leftCaption;
		private HostView rightCaption;
		/// <summary>
		/// List id passed to Application.Store.FillComboBox when the layout is built.
		/// </summary>
		private int comboListId;

		/// <summary>
		/// These three are set only by ApplyState, from the entry's Label, Description and Notes.
		/// </summary>
		public string errorMessage;
		public string hintText;
		public string warningText;

		/// <summary>
		/// The text box's minimum line count, also used as a multiplier for its height in row
		/// units.
		/// </summary>
		private const int LineCount = 2;
		private string comboCaption, textCaption;

		/// <summary>
		/// Creates the three views before BuildLayout runs, because BuildLayout sizes and
		/// configures them.
		/// </summary>
		public TextComboControl(ControlNode node,
			XmlElement element, int listId, string comboCaptionText,
			string textCaptionText)
			: base(node, element)
		{
            TextInput
				= ViewHelpers.InflateTextBox(node.OwnerForm.Activity);
            ComboInput
				= ViewHelpers.CreateComboBoxFromContext(node.OwnerForm.Activity);
            Container
				= ViewHelpers.CreateRadioLayout(node);
			comboListId = listId;
			comboCaption = comboCaptionText;
			textCaption = textCaptionText;
			BuildLayout();
		}

		public override void ResetValue()
		{
            Container.Enabled = false;
            TextInput.Enabled = false;
            ComboInput.Enabled = false;
		}

		public override bool ContainsView(View view)
		{
			if (view == TextInput)
			{
				return true;
			}

			if (view == ComboInput)
			{
				return true;
			}

			return false;
		}

        /// <summary>
        /// Stacks the height from the text box height plus spacing and the caption height plus
        /// spacing. It then sizes the container to the host width minus a margin on each side.
        /// </summary>
        public void BuildLayout()
        {
            int height = 0;

            ViewHelpers.SetBackgroundColorIfEmpty(Container, ViewHelpers.GetAccentColorFromHost(Context));
            ViewHelpers.ConfigureTab(Container, parent.View);
            ViewHolder.Create(Container);

            ViewHelpers.ConfigureTab(TextInput, Container);
			ViewHelpers.ApplyMinLines(TextInput, LineCount);
			// With a container width of 400, the text box gets 300 minus the margin and the combo
			// box gets 100.
			ViewHelpers.SetSize(TextInput, (int)(Container.Width * 0.75)
				- App.Layout.Margin,
				LineCount * ScaleHeight(App.Layout.RowHeight));
            height += (TextInput.Height + App.Layout.Spacing);
            ViewHelpers.ConfigureTab(ComboInput, Container);
			ViewHelpers.SetSize(ComboInput, (int)(Container.Width * 0.25),
				LineCount * ScaleHeight(App.Layout.RowHeight));

			// An empty or null caption falls back to a resource string. The left caption shows the
			// text caption and the right caption shows the combo caption.
			string label11Text = !string.IsNullOrEmpty(comboCaption) ? comboCaption : ConfiguredApplication.Instance.GetResourceString(2131427541);
			string label12Text = !string.IsNullOrEmpty(textCaption) ? textCaption : ConfiguredApplication.Instance.GetResourceString(2131427386);
			leftCaption = addSecondaryNuggetLabel(label12Text, true);
			ViewHelpers.ConfigureTab(leftCaption, Container);
			rightCaption = addSecondaryNuggetLabel(label11Text, true);
			ViewHelpers.ConfigureTab(rightCaption, Container);

            height += (leftCaption.Height + App.Layout.Spacing);
			ViewHelpers.SetSize(Container,
				ViewHelpers.GetWidth(Context)
				- 2 * App.Layout.Margin, height);
            ViewHelpers.ConfigureTab(leftCaption, Container);
            ViewHelpers.ConfigureTab(TextInput, Container);
            ViewHelpers.ConfigureTab(rightCaption, Container);
            ViewHelpers.ConfigureTab(ComboInput, Container);

			// In Android, -1 and -2 are MATCH_PARENT for width and WRAP_CONTENT for height.
			leftCaption.LayoutParameters = new LinearLayout.LayoutParams(-1, -2);
			rightCaption.LayoutParameters = new LinearLayout.LayoutParams(-1, -2);
			TextInput.LayoutParameters = new LinearLayout.LayoutParams(-1, -2);
			ComboInput.LayoutParameters = new LinearLayout.LayoutParams(-1, -2);
			Container.LayoutParameters = new LinearLayout.LayoutParams(-1, -2);

            Application.Store.FillComboBox(ComboInput, comboListId);
            // A list with exactly one item is preselected. Longer lists keep their default
            // selection.
            if (ComboInput.Items.Count == 1)
			{
                ComboInput.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// With a width of 400, the captions span 0–300 and 300–400 at the top. The inputs sit one
		/// caption height plus spacing below them, and the combo box is right-aligned at 400 minus
		/// its width.
		/// </summary>
		public override void LayoutItem(int top, int width)
		{
			ViewHelpers.SetSize(Container, width, Container.Height);
			ViewHelpers.SetSize(leftCaption, (int)(Container.Width * 0.75),
				leftCaption.Height);
			ViewHelpers.SetSize(rightCaption, (int)(Container.Width * 0.25), rightCaption.Height);
			ViewHelpers.SetPosition(Container, 0, top);
			ViewHelpers.SetPosition(leftCaption, 0, 0);
			ViewHelpers.SetPosition(rightCaption, (int)(Container.Width * 0.75), 0);

			int topPosition = leftCaption.Height + App.Layout.Spacing;
			ViewHelpers.SetSize(TextInput, (int)(Container.Width * 0.75) - App.Layout.Margin,
				LineCount * ScaleHeight(App.Layout.RowHeight));
			ViewHelpers.SetPosition(TextInput, 0, topPosition);
			// Here the combo box is one row high, while the text box keeps LineCount rows.
			ViewHelpers.SetSize(ComboInput, (int)(Container.Width * 0.25),
				ScaleHeight(App.Layout.RowHeight));
			ViewHelpers.SetPosition(ComboInput, Container.Width - ComboInput.Width, topPosition);
		}

		public override int Width
		{
			get
			{
                return Container.Bottom;
			}
		}

		public override int Height
		{
			get
			{
                return Container.Top;
			}
		}

		/// <summary>
		/// The entry's Key becomes the text, its Value picks the combo item by id, and its Label is
		/// the error. A non-empty error turns the left caption red and appends the error to its
		/// current text between two decoded strings.
		/// </summary>
		public void ApplyState(PropertyEntry valueToSet)
		{
			TextInput.Text = valueToSet.Key;
			SelectComboItem(valueToSet.Value);
			errorMessage = valueToSet.Label;
			hintText = valueToSet.Description;
			warningText = valueToSet.Notes;
			if (!string.IsNullOrEmpty(errorMessage))
			{
				ViewHelpers.SetTextColorIfTextView(leftCaption, Android.Graphics.Color.Red);
                ViewHelpers.SetViewText(leftCaption, ViewHelpers.GetViewText(leftCaption) + StringDecoder.DecodeString(66374) + errorMessage + StringDecoder.DecodeString(66379));
			}
		}

		/// <summary>
		/// Compares each item's ConfigEntry Id as text with key and selects the first match. When
		/// no item matches, the current selection stays.
		/// </summary>
		public void SelectComboItem(string key)
		{
			IList items = ViewHelpers.GetItems(ComboInput);
			for (int index = 0; index < items.Count; index++)
			{
				if ((items[index] as ConfigEntry).Id.ToString() == key)
				{
                    ComboInput.SelectedIndex = index;
					break;
				}
			}
		}

		public override void SetValue(string value)
		{
			// Always throws. Values reach this control through ApplyState instead.
			throw new Exception(StringDecoder.DecodeString(166377));
		}

        public override string GetValue()
        {
            // Always returns an empty string, whatever the inputs hold.
            return "";
        }

        /// <summary>
        /// A null node does nothing. Otherwise the menu items described by the attribute are
        /// attached to the text box with the given handler.
        /// </summary>
        public void AttachHandler(XmlNode node, string attributeName, EventHandler handler)
        {
            if (node != null)
            {
				addMenuItems(node, attributeName, TextInput, handler, StringDecoder.DecodeString(93319));
            }
        }
	}
}
