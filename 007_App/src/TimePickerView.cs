/*
 * Builds a time picker row from an hour combo box, a minute combo box and a clock button.
 * Initialize must run first, because it stores the SpinnerField and creates the child views that
 * every other member uses. Selecting an item in either box raises TimeChanged, unless a batch
 * update has set suppressChange. The clock button fills in the current time, rounded down to the
 * minute step. SelectedTime reads and writes the time as "HH:MM" text. In read-only mode the boxes
 * stay hidden until a time is set.
 */
namespace App {
    using System;
    using System.Collections.Generic;
    using nornedex.Android.UI;
    using nornedex.General.Forms;
    using App;
    using Android.Content;
    using Android.Widget;

    public class TimePickerView : LinearLayout
    {
        ComboBoxEx hourBox;
        ComboBoxEx minuteBox;
        ActionButton clockButton;
        SpinnerField field;
        bool isLoaded = false;

        public TimePickerView(Context context)
            : base(context)
        {
        }

        event EventHandler timeChanged;
        /// <summary>
        /// The add and remove accessors retry a compare-exchange until no other thread has replaced
        /// the delegate between the read and the write, so subscriptions from several threads are
        /// not lost.
        /// </summary>
        public event EventHandler TimeChanged {
            add {
                EventHandler h;
                EventHandler f = timeChanged;

                do {
                    h = f;
                    EventHandler t = (EventHandler)Delegate.Combine(h, value);
                    f = System.Threading.Interlocked.CompareExchange(ref timeChanged, t, h);
                } while (f != h);
            }

            remove {
                EventHandler h;
                EventHandler f = timeChanged;

                do {
                    h = f;
                    EventHandler t = (EventHandler)Delegate.Remove(h, value);
                    f = System.Threading.Interlocked.CompareExchange(ref timeChanged, t, h);
                } while (f != h);
            }
        }

        public void Initialize(SpinnerField spinnerField)
        {
            field = spinnerField;
            // The field's DefaultIndex is the minute step: a step of 15 gives the minute items 00,
            // 15, 30 and 45.
            int step = field.DefaultIndex;

            hourBox = ViewHelpers.CreateComboBoxWithFlag((Context)spinnerField.Activity, true);
            for (int i = 0; i < 24; ++i) {
                ViewHelpers.AddItem(hourBox, FormatNumber(i));
            }

            ViewHelpers.ConfigureComboBox(hourBox);
            if (!field.IsReadOnly) {
                ViewHelpers.BindFocusChangeTracked(hourBox, OnComboFocusChange);
            }

            minuteBox = ViewHelpers.CreateComboBoxWithFlag((Context)spinnerField.Activity, true);
            for (int i = 0; i < 60; i += step) {
                ViewHelpers.AddItem(minuteBox, FormatNumber(i));
            }

            ViewHelpers.ConfigureComboBox(minuteBox);
            if (!field.IsReadOnly) {
                ViewHelpers.BindFocusChangeTracked(minuteBox, OnComboFocusChange);
            }
            else {
                // A read-only field starts with both boxes hidden and disabled; only the clock
                // button or the SelectedTime setter reveals them.
                SetTimeBoxesVisible(false);
            }


            ViewHelpers.BindItemSelected(minuteBox, CheckChanged);
            ViewHelpers.BindItemSelected(hourBox, CheckChanged);

            ViewHelpers.ConfigureTab((Android.Views.View)hourBox, (Android.Views.View)this);
            ViewHelpers.ConfigureTab((Android.Views.View)minuteBox, (Android.Views.View)this);

            ComboBoxEx.FitToLargest(hourBox, field);

            clockButton = ImageViewFactory.CreateImageView(spinnerField.Activity, this, StringDecoder.DecodeString(107235), OnClockClick, true);
            // The clock button must already exist here, because ContentHeight reads its height.
            ViewHelpers.SetSize((Android.Views.View)this, Width, ContentHeight);

            SetGravity(Android.Views.GravityFlags.CenterVertical);

            // The weights 100 + 100 + 20 add up to the WeightSum of 220, so each box gets 100/220
            // of the row width and the button gets 20/220.
            hourBox.LayoutParameters = new LayoutParams(0, LayoutParams.WrapContent, 100f);
            minuteBox.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(0, LayoutParams.WrapContent, 100f);
            clockButton.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(0, LayoutParams.WrapContent, 20f);

            LayoutParameters = new Android.Views.ViewGroup.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

            WeightSum = 220;
        }


        void CheckChanged(object osender, EventArgs e)
        {
            if (!suppressChange && timeChanged != null)
                timeChanged(this, null);
        }


        bool suppressChange = false;

        /// <summary>
        /// When a box with no selection gains or loses focus, it is given its middle item. With 24
        /// hours this is index 12, "12"; with a step of 15 it is index 2, "30".
        /// </summary>
        void OnComboFocusChange(object osender, Android.Views.View.FocusChangeEventArgs e)
        {
            ComboBoxEx comboBox = osender as ComboBoxEx;
            if (comboBox != null && comboBox.SelectedIndex == -1) {
                comboBox.SelectedIndex = ViewHelpers.GetItemCount(comboBox) / 2;
            }
        }

        void OnClockClick(object osender, EventArgs e)
        {
            // The minute is rounded down to a multiple of the step: at 10:47 with step 15, 47 / 15
            // = 3 and 3 * 15 = 45, which selects "10" and "45".
            DateTime now = DateTime.Now;

            // Suppression keeps the two selections from raising separate events; the explicit
            // CheckChanged below raises a single one.
            suppressChange = true;
            SelectHour(FormatNumber(now.Hour));
            SelectMinute(FormatNumber(field.DefaultIndex * (now.Minute / field.DefaultIndex)));
            if (field.IsReadOnly) {
                SetTimeBoxesVisible(true);
            }
            suppressChange = false;

            CheckChanged(null, null);
        }

        void SetTimeBoxesVisible(bool visible)
        {
            // Invisible, unlike Gone, keeps the boxes' share of the row width.
            if (visible) {
                hourBox.Visibility = Android.Views.ViewStates.Visible;
                minuteBox.Visibility = Android.Views.ViewStates.Visible;
            }
            else {
                hourBox.Visibility = Android.Views.ViewStates.Invisible;
                minuteBox.Visibility = Android.Views.ViewStates.Invisible;
            }

            // Hidden boxes are also disabled. Revealing them in read-only mode hides the clock
            // button instead.
            if (!visible) {
                ViewHelpers.DisableViewTree2((Android.Views.View)hourBox);
                ViewHelpers.DisableViewTree2((Android.Views.View)minuteBox);
            }
            else if (field.IsReadOnly) {
                ViewHelpers.SetViewVisible((Android.Views.View)clockButton, false);
            }
        }

        /// <summary>
        /// The text must match the two-digit form produced by FormatNumber, e.g. "07" rather than
        /// "7".
        /// </summary>
        void SelectHour(string hour)
        {
            hourBox.SelectedIndex = ViewHelpers.IndexOfItem(hourBox, hour);
        }

        void SelectMinute(string minute)
        {
            minuteBox.SelectedIndex = ViewHelpers.IndexOfItem(minuteBox, minute);
        }

        string FormatNumber(int value)
        {
            // This pads to at least two digits: 7 becomes "07", and 123 stays "123".
            return string.Format("{0:00}", value);
        }

        public SpinnerField Settings
        {
            set
            {
                field = value;
                OnSettingsChanged(null);
            }
        }

        int ContentHeight
        {
            get
            {
                // The row is as tall as the taller of the clock button and the hour box.
                return Math.Max(clockButton.Height, hourBox.Height);
            }
        }

        protected void OnSettingsChanged(EventArgs e)
        {
        }

        public string SelectedTime
        {
            get
            {
                string hours = ViewHelpers.GetViewText((Android.Views.View)hourBox);
                string minutes = ViewHelpers.GetViewText((Android.Views.View)minuteBox);
                // Either part alone is enough, so an empty minute box yields text such as "08:".
                if (!string.IsNullOrEmpty(hours) || !string.IsNullOrEmpty(minutes))
                    return hours + ":" + minutes;

                return "";
            }
            set
            {
                // Only text that splits into exactly two parts is applied: "08:30" works, while
                // "08:30:00" is ignored.
                if (!string.IsNullOrEmpty(value) && value.IndexOf(":") != -1)
                {
                    string[] parts = value.Split(':');
                    if (parts.Length == 2) {
                        SelectHour(parts[0]);
                        SelectMinute(parts[1]);
                        if (this.field.IsReadOnly)
                            SetTimeBoxesVisible(true);
                    }
                }
            }
        }

        public void ArrangeChildren()
        {
            // Each child is centred vertically by half of the leftover height: with heights 48 and
            // 40 the offset is 4. The minute box reuses the hour box's height for its offset.
            ViewHelpers.SetMinimumWidth((Android.Views.View)minuteBox, hourBox.Width);

            ViewHelpers.SetPosition((Android.Views.View)hourBox, 0, (ContentHeight - hourBox.Height) / 2);
            ViewHelpers.SetPosition((Android.Views.View)minuteBox, hourBox.Right + field.ScaleWidth(App.Layout.Margin), (ContentHeight - hourBox.Height) / 2);
            ViewHelpers.SetPosition((Android.Views.View)clockButton, minuteBox.Right + field.ScaleWidth(App.Layout.Margin), (ContentHeight - clockButton.Height) / 2);
        }

        /// <summary>
        /// Does nothing if Initialize has not created the button.
        /// </summary>
        internal void StopClock()
        {
            if (clockButton != null) {
                ViewHelpers.SetImageBitmapIfPresent(clockButton, null);
            }
        }
    }
}
