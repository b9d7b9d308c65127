/*
 * Radio-button answer groups that turn a chosen answer into a score. The parsed answer is scaled
 * by Step into SelectedIndex, the main view is recoloured by answer and subclass, and items are
 * reloaded from the a/check[@q] node. A click reports the change to the PageLayout two levels
 * above the parent. The two SetValue overloads only recolour and do not notify. Validate can apply
 * an answer programmatically, depending on a stored setting.
 */
using System;
using System.Xml;

using Android.Widget;
using Android.Views;
using nornedex.General.Forms;

namespace App
{
    /******************************** OptionGroup **********************************/
    public class OptionGroup : ChoiceField2, IValidatable
    {
        /// <summary>
        /// Multiplier applied to every parsed answer; subclasses fix it at 1 to 4 or read it from
        /// an attribute.
        /// </summary>
        public int Step;
        /// <summary>
        /// -1 means no answer; otherwise it holds answer * Step.
        /// </summary>
        private int selectedIndex = -1;

        public OptionGroup(ControlNode parentNode, XmlElement element, int step)
            : base(parentNode, element, ToggleMode.Off, false)
        {
            Step = step;
            // The click handler is attached after the items are added, so it covers the buttons
            // created here.
            AddItems(ConfiguredApplication.Instance.StartArguments);
            itemList.Clicked = new EventHandler(OnItemClicked);
            RefreshLayout();
            // The clear button is bound only when a prefix view exists.
            if (PrefixView != null)
                BindClearButton();
        }

        /// <summary>
        /// With Step 3 and SelectedIndex 6 the result is the prefix text, the score label, "6", the
        /// decoded string, the step label and "3)"; the index part is skipped when nothing is
        /// selected.
        /// </summary>
        public override string GetSelectedText()
        {
            if (PrefixView != null)
            {
                string e = ConfiguredApplication.Instance.GetResourceString(Resource.String.score_label);
                if (SelectedIndex != -1)
                {
                    e += SelectedIndex.ToString() + StringDecoder.DecodeString(5396);
                }
                e += ConfiguredApplication.Instance.GetResourceString(Resource.String.score_step_label) + Step.ToString() + ")";
                return ViewHelpers.GetTextViewContent(PrefixView) + e;
            }
            // Without a prefix view there is no caption to build on, so the text is empty.
            return "";
        }
        public override XmlElement FindSelfNode()
        {
            return GetAnswerNode();
        }

        private XmlElement GetAnswerNode()
        {
            // The answer node is the a/check element that has a "q" attribute; a cast of null
            // gives null when that path is absent.
            return (XmlElement) xmlElement.SelectSingleNode("a/check[@q]");
        }

        /// <summary>
        /// Values other than 0, 1 and 2, such as -1 for a cleared answer, leave the host's accent
        /// colour in place.
        /// </summary>
        private void UpdateColor(int answer)
        {
            Android.Graphics.Color e = ViewHelpers.GetAccentColorFromHost(Context);

            switch (answer)
            {
                // Keep answer(s)
                case 0:
                    // ChoiceOne and ChoiceTwo fall through to yellow in this case and also in case
                    // 1.
                    if (this is ChoiceFour || this is ChoiceFromAttribute)
                    {
                        e = Android.Graphics.Color.Red;
                    }
                    else if (this is ChoiceThree)
                    {
                        e = Android.Graphics.Color.Orange;
                    }
                    else
                    {
                        e = Android.Graphics.Color.Yellow;
                    }
                    break;
                // Default
                case 1:
                    if (this is ChoiceFour || this is ChoiceFromAttribute)
                    {
                        e = Android.Graphics.Color.Orange;
                    }
                    else if (this is ChoiceThree)
                    {
                        e = Android.Graphics.Color.Orange;
                    }
                    else
                    {
                        e = Android.Graphics.Color.Yellow;
                    }
                    break;
                // Remove answer(s)
                case 2:
                    e = Android.Graphics.Color.Green;
                    break;

            }
            ViewHelpers.SetBackgroundColorIfEmpty(MainView, e);
        }

        /// <summary>
        /// For example, Step 3 gives 6.
        /// </summary>
        public int DoubleStep
        {
            get
            {
                return 2 * Step;
            }
        }

        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
        }

        /// <summary>
        /// Overwrites selectedIndex as a side effect, so callers must read the old value first. For
        /// text "2" with Step 3, it returns 2 and stores 6. Text that is not a number throws
        /// FormatException, and a value outside the Int16 range throws OverflowException.
        /// </summary>
        private int ParseAnswer(string text)
        {
            int e = -1;
            if (text == ConfiguredApplication.Instance.ProfileName)
            {
                // Matching the profile name clears the selection and returns -1.
                selectedIndex = -1;
            }
            else
            {
                e = Convert.ToInt16(text);
                selectedIndex = e * Step;
            }
            return e;
        }

        private void OnItemClicked(object sender, EventArgs args)
        {
            RadioButton e = (RadioButton)sender;
            ApplyAnswer(ViewHelpers.GetViewText((View)e));
        }

        /// <summary>
        /// The page is found as parent.Parent.Parent; it must be a FormSection whose parent is a
        /// PageLayout, or the cast throws.
        /// </summary>
        private void ApplyAnswer(string text)
        {
            // This value is captured before ParseAnswer overwrites selectedIndex.
            int e = selectedIndex;
            int h = ParseAnswer(text);

            PageLayout v = (PageLayout)((FormSection)parent.Parent).Parent;

            // This answer has been selected or removed
            if (e != selectedIndex)
            {
                UpdateColor(h);
                // The first notification carries the previous index. For example, going from -1 to
                // answer 1 with Step 2 sends -1 here, and then sends 2 from RaiseScoreChanged.
                v.NotifyChanged(this, e);
                ReloadItems(h);

                // Selected/unselected this answer
                if (h == 0 || h == 1)
                {
                    RaiseScoreChanged(v, h);
                }
            }
            // Only selected this answer
            else
            {
                // When the index is unchanged, only the scaled score is sent, and there is no
                // recolour or reload.
                RaiseScoreChanged(v, h);
            }
        }

        /// <summary>
        /// For a cleared answer (-1) this sends -Step.
        /// </summary>
        private void RaiseScoreChanged(PageLayout page, int answer)
        {
            page.NotifyChanged(this, answer * Step);
        }

        /// <summary>
        /// Existing items are cleared only when present, and then reloaded from the answer node,
        /// which may be null.
        /// </summary>
        private void ReloadItems(int answer)
        {
            if (HasItems)
            {
                ClearItems();
            }
            XmlElement e = GetAnswerNode();
            LoadItems(e, answer);
        }

        /// <summary>
        /// The base class stores the value first, and the answer is then only shown; the page is
        /// not notified.
        /// </summary>
        public override void SetValue(string value)
        {
            base.SetValue(value);
            ShowAnswer(value);
        }

        /// <summary>
        /// Reads the answer from the "q" attribute. A value that is neither the profile name nor a
        /// number throws.
        /// </summary>
        public override void SetValue(XmlElement element)
        {
            base.SetValue(element);
            ShowAnswer(element.GetAttribute("q"));
        }

        private void ShowAnswer(string text)
        {
            int e = ParseAnswer(text);

			UpdateColor ( e );
        }

        /// <summary>
        /// With width 400 and a margin of 10, the main view becomes 380 wide, and its height is the
        /// list's last bottom plus the item spacing.
        /// </summary>
        public override void LayoutItem(int top, int width)
        {
            itemList.ArrangeControls(width);
            ViewHelpers.SetSize(MainView, width - 2 * App.Layout.Margin, itemList.LastBottom + App.Layout.ItemSpacing);
            arrangeCaptionedWidget(top, PrefixView, MainView, width, true);
        }

        public bool Validate()
        {
            // When the "xreadFromQ" setting is 1, the button whose text matches is checked and
            // that text is applied as the answer; with no such button nothing is applied.
            if (ConfiguredApplication.Instance.Store.GetIntValue("xreadFromQ") == 1)
            {
                string e = "val()";
                foreach (RadioButton v in itemList)
                {
                    if (ViewHelpers.GetViewText(v) == e)
                    {
                        v.Checked = true;
                        ApplyAnswer(e);
                        // Only the first matching button is checked and applied.
                        break;
                    }
                }
            }
            // Returns false in every case, whether or not a button matched.
            return false;
        }
    }
}
