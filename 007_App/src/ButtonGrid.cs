/*
 * Keeps a list of ButtonEx views and positions them as a grid inside a panel. Buttons come from
 * the definition's text attribute, from child button elements each paired with the dispatcher at
 * the same index, or from AddButton calls, which reject duplicate texts. LayoutItem centres a lone
 * button and splits buttons around the panel midline when Columns is 2 or there are at most two
 * buttons. Otherwise it fills rows of Columns equal slots from left to right. Width and Height
 * report the last button's bottom and the first button's top, and fall back to the last layout top
 * when the list is empty.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;

using nornedex.Android.UI;
using nornedex.General.Forms;
using App.Configuration;

namespace App
{
    public class ButtonGrid:DocumentField
    {
        /// <summary>
        /// List order is both the layout order and the order IndexOfButton searches.
        /// </summary>
        public List<ButtonEx> Buttons = new List<ButtonEx>();
        /// <summary>
        /// The default of 2 selects the midline layout in LayoutItem.
        /// </summary>
        int numColumns = 2;
        /// <summary>
        /// Holds the top from the latest LayoutItem. Width and Height both return it when there are
        /// no buttons, so an empty grid has zero extent.
        /// </summary>
        int fallbackOffset;

        public ButtonGrid(ControlNode node, XmlElement def)
            : base(node, def)
        {

        }

        public ButtonGrid(ControlNode node, XmlElement def, EventHandler dispatcher)
            : base(node, def)
        {
            AddButton(GetAttributeText("text", ""), dispatcher);
        }

        public ButtonGrid(ControlNode node, XmlElement def, EventHandler dispatcher, object callback, SwitchState switchState)
            : base(node, def)
        {
            AddButton(GetAttributeText("text", ""), dispatcher, callback, switchState);
        }

        /// <summary>
        /// Child button elements pair with dispatcher[i], so the array needs at least as many
        /// entries as there are button elements. Duplicate texts are not checked here, unlike in
        /// AddButton.
        /// </summary>
        public ButtonGrid(ControlNode node, XmlElement def, EventHandler[] dispatcher)
            : base(node, def)
        {
            XmlNodeList buttonDefs = def.SelectNodes("button");
            for (int i = 0; i < buttonDefs.Count; i++)
            {
                XmlNode buttonDef = buttonDefs[i];
                ButtonEx button = CreateButton(XmlHelper.GetAttributeText((XmlElement)buttonDef, "text", "", ConfiguredApplication.Instance.AppSettingValue), dispatcher[i], View);
                Buttons.Add(button);
            }
            LayoutButtons(4);
        }


        public void LayoutButtons()
        {
            View[] viewArray = Buttons.ToArray();
            CreateHorizontalStack(viewArray);
        }

        public void LayoutButtons(int colWidth)
        {
            View[] viewArray = Buttons.ToArray();
            CreateHorizontalStack(viewArray, colWidth);
        }

        /// <summary>
        /// Returns the new button, or null when a button with the same text already exists, which
        /// keeps texts added this way unique.
        /// </summary>
        public ButtonEx AddButton(string buttonText, EventHandler dispatcher, object callback, SwitchState switchState)
        {
            if (IndexOfButton(buttonText) == -1)
            {
                ButtonEx button = CreateButton(buttonText, dispatcher, View, callback, switchState);
                Buttons.Add(button);
                return button;
            }
            return null;
        }



        /// <summary>
        /// Forwards to the six-argument CreateButton overload with false as its fourth argument.
        /// </summary>
        private ButtonEx CreateButton(string buttonText, EventHandler dispatcher, View parentView, object callback, SwitchState switchState)
        {
            ButtonEx button = CreateButton(buttonText, dispatcher, parentView, false, callback, switchState);
            return button;
        }

        public ButtonEx AddButton(string buttonText, EventHandler dispatcher)
        {
            return AddButton(buttonText, dispatcher, null, SwitchState.Off);
        }

        /// <summary>
        /// Removes from index 0 until the list is empty, so each button is also detached from its
        /// parent view.
        /// </summary>
        public void RemoveAll()
        {
            while (Buttons.Count > 0)
            {
                RemoveButtonByIndex(0);
            }
            Buttons.Clear();
        }


        /// <summary>
        /// Uses exact, case-sensitive string equality and returns the first match or -1. For
        /// example, with texts "OK" and "Cancel", "Cancel" gives 1 and "ok" gives -1.
        /// </summary>
        public int IndexOfButton(string theButtonText)
        {
            for (int i = 0; i < Buttons.Count; i++)
            {
                if (Buttons[i].Text == theButtonText)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Unknown text is ignored, and only the first matching button is removed.
        /// </summary>
        public void RemoveButton(string buttonText)
        {
            int buttonIndex = IndexOfButton(buttonText);
            if (buttonIndex != -1)
            {
                RemoveButtonByIndex(buttonIndex);
            }
        }

        private void RemoveButtonByIndex(int theIndex)
        {
            ViewHelpers.RemoveFromParent(Buttons[theIndex]);
            Buttons.RemoveAt(theIndex);
        }

        /// <summary>
        /// True only for a ButtonEx held in the list. Any other view type gives false.
        /// </summary>
        public override bool ContainsView(View theView)
        {
            return ((theView is ButtonEx) && (Buttons != null) && (Buttons.IndexOf((ButtonEx)theView) != -1));
        }

        /// <summary>
        /// Reports the bottom edge of the last button, which LayoutItem places in the lowest row.
        /// </summary>
        public override int Width
        {
            get
            {
                if (Buttons.Count > 0)
                    return Buttons[Buttons.Count - 1].Bottom;
                return fallbackOffset;
            }
        }

        /// <summary>
        /// Reports the top edge of the first button, which LayoutItem places in the top row.
        /// </summary>
        public override int Height
        {
            get
            {
                if (Buttons.Count > 0)
                    return Buttons[0].Top;
                return fallbackOffset;
            }
        }

        /// <summary>
        /// The setter accepts any value. Values other than 2 matter only when there are more than
        /// two buttons.
        /// </summary>
        public int Columns
        {
            get
            {
                return numColumns;
            }
            set
            {
                numColumns = value;
            }
        }

        public override void LayoutItem(int top, int panelWidth)
        {
            // The top is remembered so that an empty grid still gives a position.
            fallbackOffset = top;
            // Despite its name, xpos holds the vertical position of the current row, starting at
            // top.
            int xpos = top;
            int x = 0;
            if (Buttons.Count == 1)
            {
                // A lone button is centred, so panel 720 and button width 200 give x = 260.
                ViewHelpers.SetPosition((View)Buttons[0], (panelWidth - Buttons[0].Width) / 2, top);
                return;
            }
            // This branch also handles an empty list, because the loop then runs zero times.
            if (numColumns == 2 || Buttons.Count <= 2)
            {
                int midLine = panelWidth / 2;
                for (int i = 0; i < Buttons.Count; i++)
                {
                    if ((i % 2) == 0)
                    {
                        // Even indices end at the midline minus the margin, and odd ones start at
                        // the midline plus the margin. With panel 720, margin 10 and width 200, x
                        // is 150 and 370.
                        x = midLine - Buttons[i].Width-App.Layout.Margin;
                    }
                    else
                    {
                        x = midLine+App.Layout.Margin;
                    }
                    ViewHelpers.SetPosition((View)Buttons[i], x, xpos);
                    // The row advances only after an odd index, using that button's height plus
                    // ButtonSpacing.
                    if ((i % 2) == 1)
                    {
                        xpos += Buttons[i].Height + App.Layout.ButtonSpacing;
                    }
                }
                return;
            }
            // Slots are equal fractions of the panel, and the buttons' own widths are ignored. The
            // column count must be non-zero for this division. With 3 columns, panel 720 and
            // margin 10, buttonWidth is 240 and x runs 10, 260, 510.
            int buttonWidth = panelWidth / numColumns;
            x = 0;
            for (int i = 0; i < Buttons.Count; i++)
            {
                if ((i % numColumns) == 0)
                {
                    x = App.Layout.Margin;
                }
                else
                {
                    x += buttonWidth + App.Layout.Margin;
                }
                ViewHelpers.SetPosition((View)Buttons[i], x, xpos);
                // After the last column, the next row starts below this button, using its height
                // plus ButtonSpacing.
                if ((i % numColumns) == (numColumns - 1))
                {
                    xpos += Buttons[i].Height + App.Layout.ButtonSpacing;
                    x = App.Layout.Margin;
                }
            }
        }

        /// <summary>
        /// The parameter drives each button's visibility through SetViewVisible.
        /// </summary>
        public override void SetEnabledState(bool visible)
        {
            if (Buttons != null)
            {
                foreach (View theButton in Buttons)
                {
                    ViewHelpers.SetViewVisible(theButton, visible);
                }
            }

        }

        /// <summary>
        /// Each button gets DisableViewTree but stays in the list.
        /// </summary>
        public override void DetachViews()
        {
            if (Buttons == null) return;
            foreach (ButtonEx theButton in Buttons)
            {
                ViewHelpers.DisableViewTree(theButton);
            }
        }

    }
}
