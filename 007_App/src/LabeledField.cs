/*
 * Builds a horizontal row with a clickable link label and up to two image buttons, sized by layout
 * weights and then placed by explicit positions. The constructor stores the activity, handlers and
 * image names and calls BuildLayout. The LabelText setter calls BuildLayout again, so every text
 * change rebuilds the row. SetMeasuredSize and HandleLayoutChange both end in ArrangeButtons,
 * which reads the children's current Width and Height as Android set them at the last layout.
 */
using App;
using Android.Content;
using Android.Views;
using Android.Widget;
using System;

namespace App
{
    public class LabeledField : LinearLayout
    {
        private nornedex.Android.UI.LinkLabel linkLabel;
        private ActionButton firstButton;
        private ActionButton secondButton;
        /// <summary>
        /// Image names for the two buttons; index 0 feeds firstButton and index 1 feeds
        /// secondButton, matching the same indexes in buttonHandlers.
        /// </summary>
        private string[] buttonImages;
        private EventHandler[] buttonHandlers;
        private EventHandler labelClickHandler;
        private LocationActivity activity;

        public LabeledField(LocationActivity activity, string labelText, EventHandler labelClickHandler, string[] buttonImages, EventHandler[] buttonHandlers) : base((Context)activity, null)
        {
            this.activity = activity;
            this.labelClickHandler = labelClickHandler;
            this.buttonImages = buttonImages;
            this.buttonHandlers = buttonHandlers;
            BuildLayout(labelText);
        }

        /// <summary>
        /// Detaches any earlier label and buttons from their parent first, so a rebuild does not
        /// leave stale children in the row. An empty or null labelText builds nothing. A non-empty
        /// one reads indexes 0 and 1 of both arrays, so each array needs at least two elements.
        /// </summary>
        private void BuildLayout(string labelText)
        {
            DetachView(linkLabel);
            DetachView(firstButton);
            DetachView(secondButton);
            if (!string.IsNullOrEmpty(labelText))
            {
                // -1 and -2 are Android's MATCH_PARENT and WRAP_CONTENT: full parent width, height
                // fitted to content.
                this.LayoutParameters = new ViewGroup.LayoutParams(-1, -2);
                Orientation = Android.Widget.Orientation.Horizontal;
                linkLabel = ViewHelpers.InflateLinkLabel(activity);
                ViewHelpers.ConfigureTab(linkLabel, this);
                ViewHelpers.SetViewText(linkLabel, labelText);
                if (labelClickHandler != null)
                {
                    ((View)linkLabel).Click += labelClickHandler;
                }
                if (!string.IsNullOrEmpty(buttonImages[0]))
                {
                    firstButton = ImageViewFactory.CreateImageView(activity, this, buttonImages[0], buttonHandlers[0], true);
                }
                else
                {
                    firstButton = null;
                }
                if (!string.IsNullOrEmpty(buttonImages[1]))
                {
                    secondButton = ImageViewFactory.CreateImageView(activity, this, buttonImages[1], buttonHandlers[1], true);
                }
                else
                {
                    secondButton = null;
                }
                // Zero widths plus weights split the row by share: on a 400px row the label gets
                // 200 and each button 100. WeightSum stays 1 when a button is missing, so its
                // quarter is left empty rather than given to the label.
                linkLabel.LayoutParameters = new LayoutParams(0, -2, 0.5f);
                if (firstButton != null)
                {
                    firstButton.LayoutParameters = new LayoutParams(0, -2, 0.25f);
                    ViewHelpers.SetClickableBackground(firstButton);
                }
                if (secondButton != null)
                {
                    secondButton.LayoutParameters = new LayoutParams(0, -2, 0.25f);
                    ViewHelpers.SetClickableBackground(secondButton);
                }
                WeightSum = 1f;
            }
        }

        private View DetachView(View view)
        {
            if (view != null)
            {
                ViewHelpers.RemoveFromParent(view);
            }
            return null;
        }

        /// <summary>
        /// Passes a null bitmap to each existing button; the click handlers stay attached.
        /// </summary>
        public void ClearButtonHandlers()
        {
            if (firstButton != null)
            {
                ViewHelpers.SetImageBitmapIfPresent(firstButton, null);
            }
            if (secondButton != null)
            {
                ViewHelpers.SetImageBitmapIfPresent(secondButton, null);
            }
        }

        public string LabelText
        {
            get
            {
                if (linkLabel != null)
                {
                    return ViewHelpers.GetViewText(linkLabel);
                }
                // No label was built, so the text reads as empty.
                return "";
            }
            set
            {
                // BuildLayout already sets the new text; the second SetViewText sets it again on
                // the rebuilt label.
                BuildLayout(value);
                if (linkLabel != null)
                {
                    ViewHelpers.SetViewText(linkLabel, value);
                }
            }
        }

        /// <summary>
        /// width sets the row's minimum width and height sets only the label's. After arranging,
        /// the row's minimum height follows the first button, or the second if there is no first.
        /// </summary>
        public void SetMeasuredSize(int width, int height)
        {
            ViewHelpers.SetMinimumWidth(this, width);
            ViewHelpers.SetMinimumHeight(linkLabel, height);
            ArrangeButtons();
            if (firstButton != null)
            {
                ViewHelpers.SetMinimumHeight(this, ((View)firstButton).Height);
            }
            else if (secondButton != null)
            {
                ViewHelpers.SetMinimumHeight(this, ((View)secondButton).Height);
            }
        }

        protected void HandleLayoutChange(EventArgs e)
        {
            ArrangeButtons();
        }

        /// <summary>
        /// The label's minimum width is the row width minus both buttons and 20px: with a 400px row
        /// and buttons of 80 and 60, that is 240. Each button then starts 10px right of the view
        /// before it.
        /// </summary>
        public void ArrangeButtons()
        {
            var buttonsWidth = 0;
            int rowHeight = 0;
            if (linkLabel != null)
            {
                rowHeight = ((View)linkLabel).Height;
            }
            if (firstButton != null)
            {
                buttonsWidth = ((View)firstButton).Width;
                // The last view present sets rowHeight, so the second button's height wins over
                // the first's, and the first's over the label's.
                rowHeight = ((View)firstButton).Height;
            }
            if (secondButton != null)
            {
                buttonsWidth += ((View)secondButton).Width;
                rowHeight = ((View)secondButton).Height;
            }
            ViewHelpers.SetMinimumWidth(linkLabel, base.Width - buttonsWidth - 20);
            if (firstButton != null)
            {
                ViewHelpers.SetPosition((View)firstButton, ((View)linkLabel).Right + 10, 0);
            }
            if (secondButton != null)
            {
                int left = ((View)linkLabel).Right;
                if (firstButton != null)
                {
                    left = ((View)firstButton).Right;
                }
                ViewHelpers.SetPosition((View)secondButton, left + 10, 0);
            }
            if (linkLabel != null)
            {
                // Centres the label vertically in the row: a 60px rowHeight and a 40px label give
                // an offset of 10.
                ViewHelpers.SetOffset(linkLabel, (rowHeight - ((View)linkLabel).Height) / 2);
            }
        }
    }
}
