/*
 * Builds a horizontal row with a status icon, a text label and, when the bound element carries a
 * certain attribute, three or four more tappable icons plus optional tab items made from bindings.
 * Bind creates the children and gives them LinearLayout weights out of a sum of 10. Setting Owner
 * stores the renderer and runs ArrangeChildren, which places the children by hand through
 * PositionChildren and sets the row's minimum size. UpdateStatusIcon, ClearStatusIcon,
 * SetItemSelected and StatusText act on children that Bind creates, so Bind has to run first.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;

using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

using nornedex.General.Forms;
using App.Configuration;
using Annotation;

namespace App
{
    /// <summary>
    /// Used to display a row with an icon, a label and optional action buttons
    /// </summary>
    public class ActionRowLayout : LinearLayout
    {
        #region Members
        private nornedex.General.Forms.SecondaryNuggetLabel label;
        private ActionButton button;
        private ActionButton secondaryButton;
        private ActionButton tertiaryButton;
        private ActionButton quaternaryButton;
        private ActionButton quinaryButton;
        private ViewRenderer renderer;
        /// <summary>
        /// Set only while ArrangeChildren runs, so a nested call to it returns without doing any
        /// work.
        /// </summary>
        private bool arranging;
        /// <summary>
        /// Filled together with additionalItems, so the binding and the item at the same index
        /// belong to each other.
        /// </summary>
        private Collection<ElementBinding> additionalBindings;
        private Collection<TabPageItem> additionalItems;
        #endregion

        #region Constructors
        public ActionRowLayout(Context context) : base(context)
        {
        }
        #endregion

        #region Properties
        public event EventHandler SelectionChanged;

        /// <summary>
        /// The setter only. It stores the renderer and arranges the row at once, but that
        /// arrangement does nothing until Bind has created the label.
        /// </summary>
        public ViewRenderer Owner
        {
            set
            {
                renderer = value;
                ArrangeChildren(null);
            }
        }

        /// <summary>
        /// Reads and writes the label's text through ViewHelpers, so the label must already exist.
        /// </summary>
        public string StatusText
        {
            get
            {
                return ViewHelpers.GetViewText(label);
            }
            set
            {
                ViewHelpers.SetViewText(label, value);
            }
        }

        // Tallest of the label and the icons
        private int ContentHeight
        {
            // Among the extra icons, only secondaryButton is counted. For example, a label of 40,
            // a status icon of 48 and a secondary icon of 56 give 56.
            get
            {
                int height = Math.Max(label.Height, button.Height);

                if (secondaryButton != null)
                {
                    return Math.Max(height, secondaryButton.Height);
                }

                return height;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Passes no tap handlers and no bindings. If the attribute is present, the three extra
        /// icons are still created, but they have null handlers.
        /// </summary>
        public void Bind(ViewRenderer viewRenderer, XmlElement element, string statusText)
        {
            Bind(viewRenderer, element, statusText, null, null, null, null, null);
        }

        public void Bind(
            ViewRenderer viewRenderer,
            XmlElement element,
            string statusText,
            EventHandler firstTap,
            EventHandler secondTap,
            EventHandler thirdTap,
            EventHandler fourthTap,
            Collection<ElementBinding> bindings
        )
        {
            // The renderer is stored here, so Owner does not need to be set before Bind. Its
            // Activity is used to create every child.
            renderer = viewRenderer;

            string iconName = XmlHelper.ReadAttribute(element, StringDecoder.DecodeString(92509), "");
            button = ImageViewFactory.CreateImageView(renderer.Activity, this, iconName, null, true);

            label = ViewHelpers.CreateSecondaryLabel(viewRenderer, AlertLevel.Severe);
            ViewHelpers.ConfigureTab(label, this);

            // An explicit statusText is used first. Otherwise the text comes from the renderer's
            // attribute, with an empty default.
            StatusText = statusText != null ? statusText : renderer.ReadAttribute(StringDecoder.DecodeString(68316), "");

            float labelWeight;
            float buttonWeight;

            // The extra icons exist only when this attribute is non-empty. The secondary icon's
            // image name depends on whether a fourth handler was given.
            if (!string.IsNullOrEmpty(XmlHelper.ReadAttribute(element, StringDecoder.DecodeString(92520), "")))
            {
                string secondaryIconName = fourthTap == null ? StringDecoder.DecodeString(92578) : StringDecoder.DecodeString(92541);

                secondaryButton = ImageViewFactory.CreateImageView(renderer.Activity, this, secondaryIconName, firstTap, true);
                tertiaryButton = ImageViewFactory.CreateImageView(renderer.Activity, this, StringDecoder.DecodeString(92595), secondTap, true);
                quaternaryButton = ImageViewFactory.CreateImageView(renderer.Activity, this, StringDecoder.DecodeString(92636), thirdTap, true);

                // A fifth icon is added only when fourthTap is supplied. PositionChildren places
                // the third to fifth icons only in that case.
                if (fourthTap != null)
                {
                    quinaryButton = ImageViewFactory.CreateImageView(renderer.Activity, this, StringDecoder.DecodeString(92673), fourthTap, true);
                }

                // One TabPageItem is made per binding. Its name is a fixed prefix plus the index,
                // so index 2 gives the prefix followed by "2". The integer attribute defaults to
                // -1.
                if (bindings != null)
                {
                    additionalBindings = bindings;
                    additionalItems = new Collection<TabPageItem>();

                    for (int index = 0; index < additionalBindings.Count; index++)
                    {
                        ElementBinding binding = additionalBindings[index];
                        string itemName = StringDecoder.DecodeString(92702) + index.ToString();

                        TabPageItem item = new TabPageItem(
                            renderer.Activity,
                            this,
                            null,
                            itemName,
                            XmlHelper.GetIntAttribute(binding.Element, StringDecoder.DecodeString(92727), -1),
                            binding.Handler
                        );
                        // Items start disabled; SetItemSelected turns them on later.
                        item.IsEnabled = false;
                        item.SetName(itemName);

                        additionalItems.Add(item);
                    }
                }
            }

            Orientation = Orientation.Horizontal;
            SetGravity(GravityFlags.CenterVertical);

            // A plain row gives the label 9 and the status icon 1, which is 10 of the 10 weight
            // units. With extras, the label gets 6.4, the status icon 0 and each of the three
            // icons 1.2, which also adds up to 10.
            labelWeight = 9f;
            buttonWeight = 1f;

            if (secondaryButton != null)
            {
                labelWeight = 6.4f;
                buttonWeight = 0f;

                secondaryButton.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1.2f);
                tertiaryButton.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1.2f);
                quaternaryButton.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1.2f);

                if (fourthTap != null)
                {
                    quinaryButton.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1.2f);
                    // Each further icon or item takes 1.2 from the label. A fourth handler plus
                    // two bindings leaves 6.4 - 1.2 - 2.4 = 2.8.
                    labelWeight -= 1.2f;
                }

                if (additionalBindings != null)
                {
                    for (int index = 0; index < additionalBindings.Count; index++)
                    {
                        additionalItems[index].Handle.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1.2f);
                        labelWeight -= 1.2f;
                    }
                }

                // The label is left-aligned only in the row that has extra icons.
                label.Gravity = GravityFlags.Left;
            }

            label.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, labelWeight);
            button.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, buttonWeight);

            // The row fills its parent's width and wraps its content's height.
            LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            WeightSum = 10f;

            // Each icon is scaled to screen density with a factor of 0.75.
            DensityHelper.ScaleToDensity(button, true, true, 0.75f);

            if (secondaryButton != null)
            {
                DensityHelper.ScaleToDensity(secondaryButton, true, true, 0.75f);
                DensityHelper.ScaleToDensity(tertiaryButton, true, true, 0.75f);
                DensityHelper.ScaleToDensity(quaternaryButton, true, true, 0.75f);
                DensityHelper.ScaleToDensity(quinaryButton, true, true, 0.75f);

                // Tab item handles get the same density scaling as the icons.
                if (additionalBindings != null)
                {
                    for (int index = 0; index < additionalBindings.Count; index++)
                    {
                        DensityHelper.ScaleToDensity(additionalItems[index].Handle, true, true, 0.75f);
                    }
                }
            }
        }

        /// <summary>
        /// A row without bindings, or an index at or past the item count, leaves everything
        /// unchanged.
        /// </summary>
        public void SetItemSelected(int index, bool selected)
        {
            if (additionalBindings != null)
            {
                if (index < additionalBindings.Count)
                {
                    additionalItems[index].IsEnabled = selected;
                }
            }
        }

        /// <summary>
        /// Chooses one of two icon names from active, loads it through the cached image loader and
        /// puts it on the status icon.
        /// </summary>
        public void UpdateStatusIcon(bool active)
        {
            string iconName = active ? StringDecoder.DecodeString(92761) : StringDecoder.DecodeString(92742);
            Bitmap bitmap = ConfiguredApplication.Instance.LoadCachedImage(renderer.Activity, true, iconName, true);

            ViewHelpers.SetImageBitmapIfPresent(button, bitmap);
        }

        /// <summary>
        /// First sets the minimum height to ContentHeight. The minimum width is the right edge of
        /// the last child in the chain label, secondary, quaternary, quinary, where each later
        /// child is read only if the one before it exists.
        /// </summary>
        protected void ArrangeChildren(EventArgs e)
        {
            if (!arranging)
            {
                arranging = true;

                if (label != null)
                {
                    PositionChildren();
                    ViewHelpers.SetMinimumHeight(this, ContentHeight);

                    int right = label.Right;

                    if (secondaryButton != null)
                    {
                        right = secondaryButton.Right;

                        if (quaternaryButton != null)
                        {
                            right = quaternaryButton.Right;

                            if (quinaryButton != null)
                            {
                                right = quinaryButton.Right;
                            }
                        }
                    }

                    ViewHelpers.SetMinimumWidth(this, right);
                }

                arranging = false;
            }
        }

        /// <summary>
        /// Places the status icon at x = 50, centred vertically. Extra icons are placed from the
        /// right edge inward, one margin apart. The label takes the space left over.
        /// </summary>
        public void PositionChildren()
        {
            int width = renderer.Item.Width;
            int margin = renderer.ScaleWidth(App.Layout.Margin);

            ViewHelpers.SetPosition(button, 50, (ContentHeight - button.Height) / 2);

            // Starts from the space to the right of the status icon. For example, a width of 1000,
            // a margin of 10 and button.Right of 110 give 880.
            int labelWidth = width - button.Right - margin;

            if (secondaryButton != null)
            {
                // Continuing the example with 60-wide icons, the secondary icon sits at 930 and
                // the label drops to 810.
                ViewHelpers.SetPosition(secondaryButton, width - secondaryButton.Width - margin, (ContentHeight - secondaryButton.Height) / 2);
                labelWidth -= secondaryButton.Width + margin;

                // The next icons go at 860, 790 and 720, and the label ends at 600. All of them
                // are centred using the secondary icon's height.
                if (tertiaryButton != null && quaternaryButton != null && quinaryButton != null)
                {
                    ViewHelpers.SetPosition(
                        tertiaryButton,
                        width - secondaryButton.Width - tertiaryButton.Width - 2 * margin,
                        (ContentHeight - secondaryButton.Height) / 2);
                    ViewHelpers.SetPosition(
                        quaternaryButton,
                        width - secondaryButton.Width - tertiaryButton.Width - quaternaryButton.Width - 3 * margin,
                        (ContentHeight - secondaryButton.Height) / 2);
                    ViewHelpers.SetPosition(
                        quinaryButton,
                        width - secondaryButton.Width - tertiaryButton.Width - quaternaryButton.Width - quinaryButton.Width - 4 * margin,
                        (ContentHeight - secondaryButton.Height) / 2);

                    labelWidth -= tertiaryButton.Width + margin;
                    labelWidth -= quaternaryButton.Width + margin;
                    labelWidth -= quinaryButton.Width + margin;
                }
            }

            // Sets the measured width to -1 and keeps the current height, then passes the computed
            // label width to AnimateToHeight.
            label.SetMeasuredSize(-1, label.Height);
            label.AnimateToHeight(labelWidth);

            // The label starts one margin to the right of the status icon.
            ViewHelpers.SetPosition(label, button.Right + margin, (ContentHeight - label.Height) / 2);
        }

        /// <summary>
        /// Removes the status image. Before Bind there is no button, so nothing happens.
        /// </summary>
        internal void ClearStatusIcon()
        {
            if (button != null)
            {
                ViewHelpers.SetImageBitmapIfPresent(button, null);
            }
        }
        #endregion
    }
}
