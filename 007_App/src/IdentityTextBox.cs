/*
 * Builds and drives a single-line text entry field whose behaviour is read from attributes of an
 * XML field definition: keyboard input flags, upper-case filtering, masking, context menus and an
 * optional search click handler on the prefix view. Both constructors hand a view to
 * PickerFieldBase and then run setApperance, which wires handlers and ends by choosing InputType
 * flags. On focus change the text is checked against a configured minimum length and, when a
 * configured attribute matches, against checkLicenceNumber. A failed length check skips the change
 * notification, while a failed checkLicenceNumber only shows a dialog. CreateReport gives a
 * TextPair describing a validation problem, or null when nothing is wrong.
 */
using System;
using System.Xml;
using Android.Text;
using Android.Views;
using Android.Widget;
using App.Configuration;

#pragma warning disable CS0618 // Type or member is obsolete
namespace App
{
    /// <summary>
    /// Text field control that also acts as an IReportSource, so the owning form can ask it for a
    /// validation report through CreateReport.
    /// </summary>
    public class IdentityTextBox : PickerFieldBase, IReportSource
    {
        /// <summary>
        /// Builds the field on a view from ViewHelpers.CreateFlaggedView, sized by cblnControls;
        /// only cblnRequiresData, varPassword and cguesstype go on to setApperance.
        /// </summary>
        public IdentityTextBox(ControlNode cTable, XmlElement cDataField, bool cblnControls, bool varReadOnly, bool
            cblnRequiresData, bool varPassword, Android.Text.InputTypes cguesstype
            ) :
            base(cTable, cDataField, ViewHelpers.CreateFlaggedView(cTable.Activity, cblnControls), true)
        {
            setApperance(cblnRequiresData, varPassword, cguesstype);
        }

        /// <summary>
        /// Builds the field on an inflated plain text box instead of the flagged view; otherwise
        /// configured through the same setApperance path as the other constructor.
        /// </summary>
        public IdentityTextBox(ControlNode cTable, XmlElement cDataField,  bool cblnRequiresData, bool varPassword,
            Android.Text.InputTypes cguesstype) :
            base(cTable, cDataField, ViewHelpers.InflateTextBox(cTable.Activity), true)
        {
            setApperance(cblnRequiresData, varPassword, cguesstype);
        }

        private void setApperance(bool cblnRequiresData, bool varPassword, Android.Text.InputTypes cguesstype)
        {
            // MainView is cast without a check, so both constructors must supply a view of this
            // TextBox type or the cast throws here.
            nornedex.Android.UI.TextBox  cView = ((nornedex.Android.UI.TextBox )MainView);

            addLabelMenu(cView);
            // A request code of -1, the default when the attribute is absent, leaves the context
            // menu unregistered.
            EnableContextMenu(GetIntAttribute(StringDecoder.DecodeString(136394), -1));

            if (GetBoolAttribute(StringDecoder.DecodeString(134793), false))
            {
                // The search handler is attached to the prefix view, not the text box itself, and
                // only when the boolean attribute is set.
                ViewHelpers.AttachEventHandler(PrefixView, StringDecoder.DecodeString(170937), new EventHandler(OnSearchClicked));
            }

            // OnFocusChange does not read e, so its checks run both when focus arrives and when it
            // leaves.
            ViewHelpers.BindFocusChange(cView, new EventHandler<Android.Views.View.FocusChangeEventArgs>(OnFocusChange));

            if (GetBoolAttribute("ForceCase", false))
            {
                ViewHelpers.SetUppercaseFilter(cView, true);
            }

            if (varPassword)
            {
                ViewHelpers.MaskTextBox(cView, '*');
            }

            // setConditionalDefaultValue runs last, so its else branch replaces whatever InputType
            // the view holds at this point.
            ViewHelpers.ApplyTextBoxHint(this, cView);
            setConditionalDefaultValue(cView, cguesstype);

        }

        /// <summary>
        /// Derives InputType from cguesstype: Null or ClassText means build text flags from
        /// attributes, anything else is used verbatim.
        /// </summary>
        private void setConditionalDefaultValue(nornedex.Android.UI.TextBox cView, Android.Text.InputTypes cguesstype)
        {
            if ((cguesstype == InputTypes.Null) || (cguesstype == InputTypes.ClassText))
            {
                // Flags are OR'd onto the existing InputType here, so bits already on the view are
                // kept in this branch.
                cView.InputType = cView.InputType | Android.Text.InputTypes.ClassText;

                // Sentence capitalisation is the default and is dropped if either of the two
                // attributes is true.
                bool cblnCapSentences = (
                    (!GetBoolAttribute(StringDecoder.DecodeString(154500), false))
                    &&
                    (!GetBoolAttribute(StringDecoder.DecodeString(155238), false))
                );

                if (cblnCapSentences)
                {
                    cView.InputType = cView.InputType | Android.Text.InputTypes.TextFlagCapSentences;
                }

                // Suggestions are suppressed unless the attribute is true, the reverse of the
                // other flags, which are off by default.
                if (!GetBoolAttribute(StringDecoder.DecodeString(163783), false))
                {
                    cView.InputType = cView.InputType | Android.Text.InputTypes.TextFlagNoSuggestions;
                }

                if (GetBoolAttribute(StringDecoder.DecodeString(170970), false))
                {
                    cView.InputType = cView.InputType | Android.Text.InputTypes.TextFlagAutoComplete;
                }
                if (GetBoolAttribute(StringDecoder.DecodeString(171017), false))
                {
                    cView.InputType = cView.InputType | Android.Text.InputTypes.TextFlagAutoCorrect;
                }

                // When the second capitalisation attribute is true, words are capitalised instead
                // of sentences; if only the first is true, neither flag is set.
                if ((!cblnCapSentences) &&
                    (GetBoolAttribute(StringDecoder.DecodeString(155238), false))
                )
                {
                    cView.InputType = cView.InputType | Android.Text.InputTypes.TextFlagCapWords;
                }
            }
            else
            {
                // Assignment, not OR, so any explicit cguesstype fully overwrites the flags the
                // view had.
                cView.InputType = cguesstype;
            }
        }

        private void OnFocusChange(object sender, Android.Views.View.FocusChangeEventArgs e)
        {
            string cstrValue = ViewHelpers.GetViewText(MainView);

            if (!string.IsNullOrEmpty(cstrValue))
            {
                int cintMinLength = GetIntAttribute(StringDecoder.DecodeString(94987), -1);
                // -1, the default, disables the minimum-length check.
                if (cintMinLength != -1)
                {
                    if (cstrValue.Length < cintMinLength)
                    {
                        Activity.ShowDialog(string.Format(nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427557), cintMinLength));
                        // Returning here skips the licence check and OwnerForm.NotifyChanged, so a
                        // too-short value is never reported as a change.
                        return;
                    }
                }
            }

            if (!string.IsNullOrEmpty(cstrValue))
            {
                // The licence check only runs when this attribute equals one specific configured
                // value.
                if (ReadAttribute(StringDecoder.DecodeString(171062), "") == StringDecoder.DecodeString(4830))
                {
                    string cstrMessage = checkLicenceNumber(cstrValue);
                    if (!string.IsNullOrEmpty(cstrMessage))
                    {
                        Activity.ShowDialog(cstrMessage);
                    }
                }
            }

            // Reached for empty text as well, so clearing the field still notifies the owner.
            OwnerForm.NotifyChanged(this, 0);
        }

        /// <summary>
        /// Compares a normalised identifier against other fields resolved through PageCache and
        /// returns a prefixed message for the first mismatch, or null when all checks pass or the
        /// data needed for a check is empty.
        /// </summary>
        private string checkLicenceNumber(string cstrValue)
        {
            string cstrPrefix = StringDecoder.DecodeString(171117);
            // One configured substring is removed and the rest lowercased, so comparisons below
            // are case-insensitive on the number side.
            string cstrNumber = cstrValue.Replace(StringDecoder.DecodeString(5396), "").ToLower();

            if ((cstrNumber.Length != 18) && (cstrNumber.Length != 16))
            {
                return cstrPrefix + StringDecoder.DecodeString(171234);
            }

            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(171309) + cstrNumber);

            string cstrSurname = PageCache.ResolveText(StringDecoder.DecodeString(171364), Layout.Document, Layout.ContextId2) + StringDecoder.DecodeString(171387);
            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(171398) + cstrSurname);

            // The first five characters must equal the first five of cstrSurname, lowercased; the
            // suffix appended above is part of that comparison when the resolved text is short.
            if (cstrNumber.Substring(0, 5) != cstrSurname.Substring(0, 5).ToLower())
            {
                return cstrPrefix + StringDecoder.DecodeString(171481);
            }

            string cstrBirthDate = PageCache.ResolveText(StringDecoder.DecodeString(171596), Layout.Document, Layout.ContextId2);
            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(171617) + cstrBirthDate);

            if (!string.IsNullOrEmpty(cstrBirthDate))
            {
                DateTime cBirthDate = nornedex.General.Utilities.Misc.ParseDate(cstrBirthDate);

                // Characters at positions 5 and 10 form a two-digit year; for a birth year of 1987
                // they must read 8 then 7.
                if (cstrNumber.Substring(5, 1) + cstrNumber.Substring(10, 1) != cBirthDate.Year.ToString().Substring(2, 2))
                {
                    return cstrPrefix + StringDecoder.DecodeString(171692);
                }

                string cstrGender = PageCache.ResolveText(StringDecoder.DecodeString(171803), Layout.Document, Layout.ContextId2);
                bool cblnFemale =
                    (cstrGender.ToLower() == StringDecoder.DecodeString(171822))
                    ||
                    (cstrGender.ToLower() == StringDecoder.DecodeString(171829))
                    ||
                    (cstrGender.ToLower() == StringDecoder.DecodeString(171834));

                // For cblnFemale the month is offset by 50, so March becomes 53 and must match
                // characters 6 and 7.
                int cintMonth = cBirthDate.Month + (cblnFemale ? 50 : 0);
                // Months below 10 get a configured prefix string before the number; 53 is used as
                // is.
                string cstrMonth = cintMonth < 10 ? StringDecoder.DecodeString(4827) + cintMonth.ToString() : cintMonth.ToString();
                if (cstrNumber.Substring(6, 2) != cstrMonth)
                {
                    return cstrPrefix + StringDecoder.DecodeString(171843);
                }

                // Day is formatted the same way; for day 15 the characters at 8 and 9 must be 15.
                string cstrDay = cBirthDate.Day < 10 ? StringDecoder.DecodeString(4827) + cBirthDate.Day.ToString() : cBirthDate.Day.ToString();
                if (cstrNumber.Substring(8, 2) != cstrDay)
                {
                    return cstrPrefix + StringDecoder.DecodeString(172011);
                }
            }

            string cstrNames = PageCache.ResolveText(StringDecoder.DecodeString(172120), Layout.Document, Layout.ContextId2);
            if (!string.IsNullOrEmpty(cstrNames))
            {
                // Names are split on single spaces after lowercasing, so a second word produces a
                // two-letter initials check.
                string[] strNames = cstrNames.ToLower().Split(' ');
                if ((strNames.Length > 1) && (strNames[1].Length > 0))
                {
                    // Initials of the first two words are compared with characters 11 and 12;
                    // returning null here skips the single-name check below.
                    if ((strNames[0].Substring(0, 1) + strNames[1].Substring(0, 1)).ToLower() != cstrNumber.Substring(11, 2))
                    {
                        return cstrPrefix + StringDecoder.DecodeString(172147);
                    }
                    return null;
                }

                // With one word, only its first letter is compared with character 11.
                if (strNames[0].Substring(0, 1).ToLower() != cstrNumber.Substring(11, 1))
                {
                    return cstrPrefix + StringDecoder.DecodeString(172268);
                }
            }

            return null;
        }

        /// <summary>
        /// Registers MainView for a context menu only when a real request code is given, storing it
        /// through ViewHolder.Create first.
        /// </summary>
        public void EnableContextMenu(int cintRequestCode)
        {
            if (cintRequestCode != -1)
            {
                ViewHolder.Create(MainView, cintRequestCode);
                Activity.RegisterForContextMenu(MainView);
            }
        }

        public override void SetValue(
            string sText)
        {
            // Always passes false, so setting an empty string through SetValue leaves the current
            // text unchanged.
            SetText(sText, false);
        }

        public void SetText(
            string sText,
            bool blnformattedstring)
        {
            // Empty text is ignored unless the caller asks for formatted handling.
            if (
                (sText != "")
                ||
                (blnformattedstring == true)
            )
            {
                // With the formatted attribute set, text is rendered from markup into a spannable
                // buffer instead of assigned plainly.
                if (XmlHelper.GetBoolAttribute(xmlElement, StringDecoder.DecodeString(146976), false))
                {
                    if (Layout.WorkingDocument != null)
                    {
                        // A non-empty node value in the working document, found by a path built
                        // around Name, takes precedence over sText.
                        if (Layout.WorkingDocument.SelectSingleNode(StringDecoder.DecodeString(3107) + Name + StringDecoder.DecodeString(172377)) != null)
                        {
                            if (!string.IsNullOrEmpty(Layout.WorkingDocument.SelectSingleNode(StringDecoder.DecodeString(3107) + Name + StringDecoder.DecodeString(172377)).Value))
                            {
                                sText = Layout.WorkingDocument.SelectSingleNode(StringDecoder.DecodeString(3107) + Name + StringDecoder.DecodeString(172377)).Value;
                            }
                        }
                    }

                    SpannableStringBuilder aString = ViewHelpers.FromMarkup(sText);
                    ViewHelpers.SetViewText(MainView, aString, Android.Widget.TextView.BufferType.Spannable);
                    return;
                }

                // Plain assignment happens only for this TextBox type; any other view keeps its
                // text.
                if (MainView is nornedex.Android.UI.TextBox)
                {
                    ((Android.Widget.TextView)MainView).Text = sText;
                }
            }
        }

        /// <summary>
        /// Returns markup for the styled content, or an empty string when formatting is off or the
        /// text is not a SpannableStringBuilder.
        /// </summary>
        public string GetFormattedText()
        {
            if (XmlHelper.GetBoolAttribute(xmlElement, StringDecoder.DecodeString(146976), false))
            {
                Java.Lang.ICharSequence cText = ViewHelpers.GetFormattedText(MainView);
                if (cText is SpannableStringBuilder)
                {
                    return ViewHelpers.ToMarkup(MainView, cText);
                }
            }
            return "";
        }

        public override string GetValue()
        {
            // Plain text only; styling is available separately through GetFormattedText.
            return ViewHelpers.GetViewText(MainView);
        }

        public void AttachHandler(XmlNode cNode, string cstrEventName, EventHandler cHandler)
        {
            // A null node is ignored, so no menu items or handler are added.
            if (cNode != null)
            {
                addMenuItems(cNode, cstrEventName, MainView, cHandler, StringDecoder.DecodeString(93304));
            }
        }

        public override void LayoutItem(int cintLeft, int cintWidth)
        {
            bool cblnLayoutFlag = GetBoolAttribute(StringDecoder.DecodeString(96537), false);
            // The boolean attribute is passed through as the layout flag for placing the prefix
            // view and main view within the given width.
            arrangeCaptionedWidget(cintLeft, PrefixView, MainView, cintWidth, cblnLayoutFlag);
        }

        /// <summary>
        /// Null means no problem found; a non-null TextPair carries a name read from an attribute
        /// with a configured default.
        /// </summary>
        public TextPair CreateReport()
        {
            TextPair cResult = null;

            string cstrExpression = ReadAttribute(StringDecoder.DecodeString(172404), "");
            if (!string.IsNullOrEmpty(cstrExpression))
            {
                string cstrValue = ViewHelpers.GetViewText(MainView);
                string cstrExpected = Activity.ReadString(cstrExpression);
                // An empty value fails this check even when the expected string is also empty.
                if (string.IsNullOrEmpty(cstrValue) || cstrValue != cstrExpected)
                {
                    cResult = new TextPair();
                    cResult.Name = ReadAttribute(StringDecoder.DecodeString(172449), StringDecoder.DecodeString(172502));
                }
            }

            // Span check runs after the expression check and replaces its result, so when both
            // fail only this second name is reported.
            if (XmlHelper.GetBoolAttribute(xmlElement, StringDecoder.DecodeString(146976), false))
            {
                if (!string.IsNullOrEmpty(XmlHelper.ReadAttribute(xmlElement, StringDecoder.DecodeString(172619), "")))
                {
                    // Allowed span kinds are a semicolon-separated list in the attribute.
                    string[] strAllowed = XmlHelper.ReadAttribute(xmlElement, StringDecoder.DecodeString(172619), "").Split(';');
                    Java.Lang.ICharSequence cText = ViewHelpers.GetFormattedText(MainView);
                    if (cText is SpannableStringBuilder)
                    {
                        if (!ViewHelpers.HasOnlyAllowedSpans(MainView, cText, strAllowed))
                        {
                            cResult = new TextPair();
                            cResult.Name = ReadAttribute(StringDecoder.DecodeString(172668), StringDecoder.DecodeString(172705));
                        }
                    }
                }
            }

            return cResult;
        }
    }
}
#pragma warning restore CS0618 // Type or member is obsolete
