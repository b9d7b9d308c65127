/*
 * A LinearLayout that pairs a two-digit month combo box with a year combo box for entering a month
 * and year. Bind must run first: it creates and fills both lists, wires the focus and selection
 * handlers, and gives the two boxes equal widths. Selection reads and writes the pair as month and
 * year text joined by "/". Item selections raise ValueChanged unless isDateUpdating is set. The
 * Settings setter re-runs UpdateLayout, which does nothing until Bind has created the month box.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using nornedex.General.Forms;
using nornedex.Android.UI;
using ComboBox=nornedex.Android.UI.ComboBox;
using nornedex.General.Utilities;

namespace App
{
    public class MonthYearPicker : LinearLayout
    {
        public MonthYearPicker(Context context) : base(context)
        {
        }

        ComboBoxEx monthComboBox; //MM
        ComboBoxEx yearComboBox; //YYYY

        /// <summary>
        /// While true, OnItemSelected raises no ValueChanged.
        /// </summary>
        bool isDateUpdating;

        public event EventHandler ValueChanged;
        ExpiryDateEditor editor;
        /// <summary>
        /// Set during UpdateLayout so that a nested call returns at once.
        /// </summary>
        bool isSettingUp;
        public void Bind(ExpiryDateEditor expiryDateEditor)
        {
            editor = expiryDateEditor;

            // When past dates are required, the year list counts down from the current year
            // instead of up.
            var reverseOrder = editor.RequirePastDate;

            monthComboBox = ViewHelpers.CreateComboBoxWithFlag(expiryDateEditor.Activity, true);
            //MM

            for (var i = 0; i < 12; i++)
            {
                // Items are "01" to "12", so index i holds month i+1.
                ViewHelpers.AddItem(monthComboBox, FormatMonth(i + 1));
            }

            ViewHelpers.ConfigureComboBox(monthComboBox);
          
            ViewHelpers.BindFocusChangeTracked(monthComboBox, OnComboBoxFocusChange);

            //YYYY
            yearComboBox = ViewHelpers.CreateComboBoxWithFlag(expiryDateEditor.Activity, true);

            // With current year Y, the 20 years run from Y down to Y-19 when reversed, and from Y
            // up to Y+19 otherwise.
            var reverse = reverseOrder ? -1: 1;
            var year = DateTime.Now.Year;
            for (var i = 0; i < 20; i++)
            {
                ViewHelpers.AddItem(yearComboBox, year);
                year = year + reverse;
            }

            ViewHelpers.ConfigureComboBox(yearComboBox);

            ViewHelpers.BindFocusChangeTracked(yearComboBox, OnComboBoxFocusChange);

            ViewHelpers.BindItemSelected(yearComboBox, OnItemSelected);

            ViewHelpers.BindItemSelected(monthComboBox, OnItemSelected);

            ViewHelpers.ConfigureTab(monthComboBox, this);
            ViewHelpers.ConfigureTab(yearComboBox, this);

            ComboBoxEx.FitToLargest(monthComboBox,editor);
            // PanelHeight reads the month box height, so this must follow FitToLargest.
            ViewHelpers.SetSize(this, Width, PanelHeight);
            SetGravity(GravityFlags.CenterVertical);

            // With zero width, weight 100 for each box and WeightSum 200, the two boxes split the
            // width equally.
            monthComboBox.LayoutParameters = new LinearLayout.LayoutParams(0, LayoutParams.WrapContent, 100F);
            yearComboBox.LayoutParameters = new LinearLayout.LayoutParams(0, LayoutParams.WrapContent, 100F);

            LayoutParameters = new ViewGroup.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            WeightSum = 200;
            
        }

        void OnItemSelected(object sender, EventArgs e)
        {
            if (!isDateUpdating)
                ValueChanged?.Invoke(this, null);
        }

        void OnComboBoxFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            // When a box gains or loses focus with nothing selected, it jumps to its middle item:
            // index 6 ("07") for months, or index 10 of the 20 years.
            if (sender is ComboBoxEx comboBox && comboBox.SelectedIndex == -1)
            {
                comboBox.SelectedIndex = ViewHelpers.GetItemCount(comboBox) / 2;
            }
        }

        internal void ClearLayout()
        {
        }
        void SelectMonth(string month)
        {
            // Matches by item text, so the month must be zero-padded, for example "03" and not
            // "3".
            monthComboBox.SelectedIndex = ViewHelpers.IndexOfItem(monthComboBox, month);
        }

        void SelectYear(string year)
        {
            yearComboBox.SelectedIndex = ViewHelpers.IndexOfItem(yearComboBox, year);
        }

        string FormatMonth(int month)
        {
            return Misc.FormatPadL(month, 2, "0");
        }

        public ExpiryDateEditor Settings
        {
            set
            {
                editor = value;
                UpdateLayout(null);
            }
        }

        int PanelHeight
        {
            get { return monthComboBox.Height; }
        }

        protected void UpdateLayout(EventArgs e)
        {
            if (isSettingUp)
                return;

            // Before Bind there are no children to lay out.
            if (monthComboBox == null)
                return;
            
                
            isSettingUp = true;
            LayoutChildren();
            ViewHelpers.SetMinimumHeight(this,PanelHeight);

            isSettingUp = false;
        }

        public string Selection
        {
            get
            {
                var cx = ViewHelpers.GetViewText(monthComboBox);
                var cw = ViewHelpers.GetViewText(yearComboBox);

                // Returns "" only when both texts are empty; if just one is set, the result still
                // has the "/", such as "05/".
                return !string.IsNullOrEmpty(cx)||!string.IsNullOrEmpty(cw) ? cx + "/" + cw : "";
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    var cf = value.Split('/');
                    // Text that does not split into exactly two parts is ignored, and the current
                    // selection stays.
                    if (2 == cf.Length)
                    {
                        SelectMonth(cf[0]);
                        SelectYear(cf[1]);
                    }
                }
            }
        }

        public void LayoutChildren()
        {
            // The year box is at least as wide as the month box and sits to its right, offset by
            // the scaled margin.
            ViewHelpers.SetMinimumWidth(yearComboBox, monthComboBox.Width);
            ViewHelpers.SetPosition(monthComboBox, 0, (PanelHeight - monthComboBox.Height) / 2);
            ViewHelpers.SetPosition(yearComboBox, monthComboBox.Right + editor.ScaleWidth(App.Layout.Margin),
                    (PanelHeight - monthComboBox.Height) / 2);
        }
    }
}
