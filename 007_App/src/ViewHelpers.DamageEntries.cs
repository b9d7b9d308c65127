/*
 * Builds and adjusts Android views for annotation lists and info rows, and parses numbers typed by
 * users. The two entry builders inflate a layout against the activity's content container and
 * store the annotation's id on it. They then fill the label and description text, and the damage
 * entry also wires or hides its action icons. Both build the label text the same way, from the
 * factor, the label and the application-wide job mode. The row, tree and background helpers work
 * on views that already exist, walking view groups recursively. The parse helpers wrap try-parse
 * routines and return a caller-supplied default on failure, and the culture-aware double path
 * rewrites decimal marks to the culture's separator before parsing.
 */
using System;
using System.Linq;
using App.Configuration;
using Annotation;

namespace App
{
    public partial class ViewHelpers
    {
        #region Internal methods

        /// <summary>
        /// Inflates a damage row for one annotation without attaching it, so the caller must add it
        /// to a parent. The activity must also be a LocationActivity, whose ContentContainer
        /// supplies layout parameters, or the cast throws. The inflated root must be an
        /// AnnotationDamageEntry, or the as cast yields null and the AnnotationId assignment
        /// throws. A null click handler hides the matching icon instead of wiring it.
        /// </summary>
        internal static nornedex.Android.UI.AnnotationDamageEntry CreateDamageEntry(ActivityBase activity
            , AnnotationDefinition annotation, EventHandler clickResponseForDeleteAndOther
            , EventHandler clickResponseForExport, bool noDescription)
        {
            nornedex.Android.UI.AnnotationDamageEntry damageEntry = ((Android.App.Activity)activity).LayoutInflater.Inflate(2131361839
                , ((LocationActivity)(object)activity).ContentContainer, false) as nornedex.Android.UI.AnnotationDamageEntry;

            damageEntry.AnnotationId = annotation.ItemId;

            Android.Widget.TextView textView = ((Android.Views.View)damageEntry).FindViewById(2131230791) as Android.Widget.TextView;
            if (textView != null)
            {
                string text = annotation.Label;
                // The factor is prefixed only when it differs from one: factor 3 with label A
                // gives "3", then the decoded separator, then "A".
                if (annotation.Factor != 1)
                {
                    text = annotation.Factor.ToString() + StringDecoder.DecodeString(128256) + text;
                }
                // LogTag is appended only when both conditions hold: the annotation is staged, and
                // the application-wide layered results are in JobMode.One.
                if (annotation.Mode == JobMode.Staged)
                {
                    if (nornedex.General.Forms.ConfiguredApplication.theApp.LayeredResults.AnnotationJobMode == JobMode.One)
                    {
                        text += LogTag;
                    }
                }
                SetViewText((Android.Views.View)textView, text);
            }
            // When noDescription is true the description view is left untouched and keeps whatever
            // text the layout gave it.
            if (!noDescription)
            {
                Android.Widget.TextView textView2 = ((Android.Views.View)damageEntry).FindViewById(2131230788) as Android.Widget.TextView;
                if (textView2 != null)
                {
                    SetViewText((Android.Views.View)textView2, annotation.FormatValue());
                }
            }
            Android.Widget.ImageView imageView = ((Android.Views.View)damageEntry).FindViewById(2131230795) as Android.Widget.ImageView;
            // Invisible, unlike Gone, keeps the icon's space in the layout, so a row without a
            // handler keeps the same positions as one with a handler.
            if (imageView != null)
            {
                if (clickResponseForDeleteAndOther != null)
                {
                    ((Android.Views.View)imageView).Click += clickResponseForDeleteAndOther;
                }
                else
                {
                    ((Android.Views.View)imageView).Visibility = Android.Views.ViewStates.Invisible;
                }
            }
            Android.Widget.ImageView imageView2 = ((Android.Views.View)damageEntry).FindViewById(2131230769) as Android.Widget.ImageView;
            if (imageView2 != null)
            {
                if (clickResponseForExport != null)
                {
                    ((Android.Views.View)imageView2).Click += clickResponseForExport;
                }
                else
                {
                    ((Android.Views.View)imageView2).Visibility = Android.Views.ViewStates.Invisible;
                }
            }
            return damageEntry;
        }

        /// <summary>
        /// Builds a summary row the same way as CreateDamageEntry, with the same preconditions on
        /// the activity and the inflated root type, but it has no action icons.
        /// </summary>
        internal static nornedex.Android.UI.AnnotationDamageSummaryEntry CreateDamageSummaryEntry(ActivityBase activity
            , AnnotationDefinition annotation, string referenceGap, bool noDescription)
        {
            var summaryEntry = ((Android.App.Activity)activity)
                .LayoutInflater.Inflate(2131361841
                    , ((LocationActivity)(object)activity).ContentContainer, false) as nornedex.Android.UI.AnnotationDamageSummaryEntry;

            summaryEntry.AnnotationId = annotation.ItemId;

            if (((Android.Views.View)summaryEntry).FindViewById(2131230906) is
                Android.Widget.TextView txtReference)
            {
                string gapFillerString = annotation.Label;

                if (annotation.Factor != 1)
                {
                    gapFillerString = annotation.Factor.ToString()
                     + StringDecoder.DecodeString(128256) + gapFillerString;
                }

                if (annotation.Mode == JobMode.Staged)
                {
                    if (nornedex.General.Forms.ConfiguredApplication.theApp.LayeredResults.AnnotationJobMode
                     == JobMode.One)
                    {
                        gapFillerString += LogTag;
                    }
                }

                // The reference gap goes in front of everything built so far. For example, a gap G
                // with factor 2 and label A yields G, then "2", the separator and "A", followed by
                // LogTag when that applies.
                if (!string.IsNullOrEmpty(referenceGap))
                {
                    gapFillerString = referenceGap + gapFillerString;
                }

                SetViewText(txtReference, gapFillerString);
            }

            if (!noDescription)
            {
                if (((Android.Views.View)summaryEntry).FindViewById(2131230905) is
                    Android.Widget.TextView txtDescription)
                {
                    SetViewText(txtDescription, annotation.FormatValue());
                }
            }

            return summaryEntry;
        }

        /// <summary>
        /// Builds a horizontal row of up to four cells whose weights always total 100, matching
        /// WeightSum. With a null handler the first cell is a plain label. Otherwise it is a
        /// checkbox whose click calls the handler. The fourth, right-aligned cell holding
        /// clickedValue exists only in quote mode.
        /// </summary>
        internal static Android.Widget.LinearLayout CreateRowLayout
            (ConfigurableNode theApp, bool createQuoteMode, string key1, string key2, string key3
            , string clickedValue, EventHandler clickResponseForInfoUpdate)
        {
            var infoHeaderRow = new Android.Widget.LinearLayout((Android.Content.Context)theApp.Activity);
            infoHeaderRow.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(
                Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.WrapContent);
            infoHeaderRow.Orientation = Android.Widget.Orientation.Horizontal;

            infoHeaderRow.WeightSum = 100;

            float weight81;
            float weight82;
            float weight83;
            float weight91;

            // Quote mode uses 20/60/10/10. Otherwise the weights are 40/50/10, and when exactly
            // one of key1 and key2 is empty, that cell collapses to 0 and the other takes 90. For
            // example, key1 empty and key2 "B" gives 0/90/10. Both empty or both set keep
            // 40/50/10.
            if (createQuoteMode)
            {
                weight81 = 20;
                weight82 = 60;
                weight83 = 10;
                weight91 = 10;
            }
            else
            {
                weight81 = 40;
                weight82 = 50;
                weight83 = 10;
                weight91 = 0;

                if (string.IsNullOrEmpty(key1) && !string.IsNullOrEmpty(key2))
                {
                    weight81 = 0;
                    weight82 = 90;
                }
                else if (!string.IsNullOrEmpty(key1) && string.IsNullOrEmpty(key2))
                {
                    weight81 = 90;
                    weight82 = 0;
                }
            }

            if (clickResponseForInfoUpdate == null)
            {
                // Each cell gets width 0 plus a weight, so LinearLayout splits the row's width by
                // the weights rather than by each cell's content.
                var configLabel = CreateSecondaryLabel(theApp, AlertLevel.Info);
                ConfigureTab(configLabel, infoHeaderRow);
                SetViewText(configLabel, key1);
                ((Android.Views.View)configLabel).LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(0
                    , Android.Views.ViewGroup.LayoutParams.WrapContent, weight81);
            }
            else
            {
                var configValue = (Android.Views.View)CreateCheckBox(theApp.Activity);
                ConfigureTab(configValue, infoHeaderRow);
                SetViewText(configValue, key1);
                // Invoke is bound as a method group, which captures this delegate instance;
                // reassigning the caller's handler variable later does not change what a click
                // calls.
                configValue.Click += clickResponseForInfoUpdate.Invoke;
                configValue.LayoutParameters =
                    new Android.Widget.LinearLayout.LayoutParams(0, Android.Views.ViewGroup.LayoutParams.WrapContent
                    , weight81);
            }

            var wholesalerLabel = CreateSecondaryLabel(theApp, AlertLevel.Info);
            ConfigureTab(wholesalerLabel, infoHeaderRow);
            SetViewText(wholesalerLabel, key2);
            ((Android.Views.View)wholesalerLabel).LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(0
                , Android.Views.ViewGroup.LayoutParams.WrapContent, weight82);

            var customerLabel = CreateSecondaryLabel(theApp, AlertLevel.Info);
            ConfigureTab(customerLabel, infoHeaderRow);
            SetViewText(customerLabel, key3);
            ((Android.Views.View)customerLabel).LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(0
                , Android.Views.ViewGroup.LayoutParams.WrapContent, weight83);

            if (createQuoteMode)
            {
                var quoteRef = CreateSecondaryLabel(theApp, AlertLevel.Info);
                ConfigureTab(quoteRef, infoHeaderRow);
                SetViewText(quoteRef, clickedValue);
                ((Android.Widget.TextView)quoteRef).Gravity = Android.Views.GravityFlags.Right;
                ((Android.Views.View)quoteRef).LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(0
                    , Android.Views.ViewGroup.LayoutParams.WrapContent, weight91);
            }

            return infoHeaderRow;
        }

        /// <summary>
        /// Disables every view reachable from each cell of the panel; the panel itself is not
        /// disabled.
        /// </summary>
        internal static void DisableViewContainer(FieldRowPanel parentView)
        {
            foreach (Android.Views.View childView in parentView.Cells)
            {
                DisableViewTree2(childView);
            }
        }

        /// <summary>
        /// Uses pre-order recursion, so a view is disabled before its children. A null view is
        /// tolerated because null never matches the ViewGroup pattern.
        /// </summary>
        internal static void DisableViewTree2(Android.Views.View currentView)
        {
            if (currentView != null)
            {
                currentView.Enabled = false;
            }

            if (currentView is Android.Views.ViewGroup viewGroup)
            {
                for (int i = 0; i < viewGroup.ChildCount; i++)
                {
                    DisableViewTree2(viewGroup.GetChildAt(i));
                }
            }
        }

        /// <summary>
        /// Walks the tree the same way as DisableViewTree2, passing every view, parent before
        /// children, to SetBackgroundColorIfEmpty with the same colour.
        /// </summary>
        internal static void SetViewTreeColor(Android.Views.View currentView, Android.Graphics.Color colour)
        {
            if (currentView != null)
            {
                SetBackgroundColorIfEmpty(currentView, colour);
            }

            if (currentView is Android.Views.ViewGroup viewGroup)
            {
                for (int i = 0; i < viewGroup.ChildCount; i++)
                {
                    SetViewTreeColor(viewGroup.GetChildAt(i), colour);
                }
            }
        }

        /// <summary>
        /// Inflates with attachToRoot false, so viewToAttachTo only supplies layout parameters and
        /// the caller must still add the result. If the inflated root is not a LinearLayout, the as
        /// cast returns null.
        /// </summary>
        internal static Android.Widget.LinearLayout InflateLinearLayout(ConfigurableNode theApp, Android.Widget.LinearLayout viewToAttachTo)
        {
            Android.Widget.LinearLayout quoteInfoEntry = ((Android.App.Activity)theApp.Activity)
                .LayoutInflater.Inflate(2131361865, viewToAttachTo, false) as Android.Widget.LinearLayout;

            return quoteInfoEntry;
        }

        /// <summary>
        /// Restricts a text box to numeric input. showPrompt decides whether a decimal mark is
        /// accepted: it sets the listener's decimal flag and adds NumberFlagDecimal to the input
        /// type. A null text box is ignored.
        /// </summary>
        internal static void ApplyNumericInput(nornedex.Android.UI.TextBox sender, bool showPrompt)
        {
            if (sender != null)
            {
                var KeyListner = Android.Text.Method.DigitsKeyListener.GetInstance(true, showPrompt);

                // When the culture's decimal separator differs from the decoded default, the
                // listener is rebuilt from an explicit list of accepted characters ending with
                // that separator, so the user can type it. In that case this listener replaces the
                // flag-based one whatever showPrompt is.
                if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator != StringDecoder.DecodeString(5076))
                {
                    KeyListner = Android.Text.Method.DigitsKeyListener.
                        GetInstance(StringDecoder.DecodeString(128261) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                }

                AddTextBoxFilter(sender, KeyListner);

                if (showPrompt)
                {
                    ((Android.Widget.TextView)sender).InputType = Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagDecimal;
                    return;
                }

                ((Android.Widget.TextView)sender).InputType = Android.Text.InputTypes.ClassNumber;
            }
        }

        /// <summary>
        /// Creates the row layout on the owner form's context, rather than on theApp.Activity as
        /// the other helpers here do.
        /// </summary>
        internal static ActionRowLayout CreateDataSource(ConfigurableNode theApp)
        {
            return new ActionRowLayout(theApp.OwnerForm.Context);
        }

        /// <summary>
        /// Sets the platform slide-in-left and slide-out-right animations for the pending activity
        /// change. Android applies them only when this is called right after StartActivity or
        /// Finish.
        /// </summary>
        internal static void SuppressActivityTransition(Android.App.Activity activity)
        {
            activity.OverridePendingTransition(global::Android.Resource.Animation.SlideInLeft
                , global::Android.Resource.Animation.SlideOutRight);
        }

        /// <summary>
        /// Reads a hint attribute from the layout element, passing an empty default and the app
        /// setting lookup. An empty result leaves any existing hint in place.
        /// </summary>
        internal static void ApplyTextBoxHint(TabNode theLayout
            , nornedex.Android.UI.TextBox theView)
        {
            string theHint = XmlHelper.GetAttributeText(theLayout.Element
                , StringDecoder.DecodeString(128282), "", nornedex.General.Forms.ConfiguredApplication.Instance.AppSettingValue);

            if (string.IsNullOrEmpty(theHint) == false)
            {
                ((Android.Widget.TextView)theView).Hint = theHint;
            }
        }

        /// <summary>
        /// Passes a null culture to TryParseFloat, and any failure returns the caller's default.
        /// </summary>
        internal static float ParseFloatOrDefault(string dataString, float defaultIfNotDeterminable)
        {
            if (TryParseFloat(dataString, out var value, null))
            {
                return value;
            }
            return defaultIfNotDeterminable;
        }

        internal static decimal ParseDecimalOrDefault(string dataString, decimal defaultIfNotDeterminable)
        {
            if (TryParseDecimal(dataString, out var value, null))
            {
                return value;
            }
            return defaultIfNotDeterminable;
        }

        /// <summary>
        /// Null, empty or malformed text all give Guid.Empty, so callers cannot tell a failed parse
        /// from an empty id.
        /// </summary>
        internal static Guid ParseGuidOrEmpty(string dataString)
        {
            if ((Guid.TryParse(dataString, out var value)))
            {
                return value;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// int.TryParse uses integer style in the current culture. Out-of-range text such as
        /// "3000000000" fails and returns the default.
        /// </summary>
        internal static int ParseIntOrDefault(string dataString, int defaultIfNotDeterminable)
        {
            if (int.TryParse(dataString, out var value))
            {
                return value;
            }
            return defaultIfNotDeterminable;
        }

        /// <summary>
        /// The bar ranges from 0 to 100 and starts at the midpoint.
        /// </summary>
        internal static Android.Widget.SeekBar CreateSeekBar(ActivityBase context, bool optional)
        {
            var seekBar = new Android.Widget.SeekBar((Android.Content.Context)context);
            seekBar.Max = 100;
            seekBar.Progress = 50;
            return seekBar;
        }

        /// <summary>
        /// Everything drawn through the canvas writes into the given bitmap, which Android requires
        /// to be mutable.
        /// </summary>
        internal static Android.Graphics.Canvas CreateCanvas(Android.Graphics.Bitmap blob)
        {
            return new Android.Graphics.Canvas(blob);
        }

        /// <summary>
        /// Matches on the text GetViewText returns, not on Android's Tag property. The search is
        /// depth-first, parent before children, and returns the first match or null.
        /// </summary>
        internal static Android.Views.View FindViewByTag(Android.Views.View view, string tag)
        {
            if (view != null && GetViewText(view) == tag)
            {
                return view;
            }
            Android.Views.ViewGroup viewGroup = view as Android.Views.ViewGroup;
            if (viewGroup != null)
            {
                for (int i = 0; i < viewGroup.ChildCount; i++)
                {
                    Android.Views.View view2 = FindViewByTag(viewGroup.GetChildAt(i), tag);
                    if (view2 != null)
                    {
                        return view2;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Delegates entirely to DensityHelper.ScaleToDensity with both flags true and a scale of
        /// 1.
        /// </summary>
        internal static void SetClickableBackground(Android.Views.View view)
        {
            DensityHelper.ScaleToDensity(view, true, true, 1f);
        }

        /// <summary>
        /// Setting a background drawable can replace the view's padding with the drawable's own, so
        /// the four padding values are saved first and restored afterwards.
        /// </summary>
        internal static void ApplyBackgroundKeepPadding(Android.Views.View view, int resId)
        {
            int paddingLeft = view.PaddingLeft;
            int paddingTop = view.PaddingTop;
            int paddingRight = view.PaddingRight;
            int paddingBottom = view.PaddingBottom;
#pragma warning disable 618
            // SetBackgroundDrawable and Resources.GetDrawable are obsolete, which is why warning
            // 618 is suppressed around this call.
            view.SetBackgroundDrawable(view.Resources.GetDrawable(resId));
#pragma warning restore 618
            view.SetPadding(paddingLeft, paddingTop, paddingRight, paddingBottom);
        }

        /// <summary>
        /// A null view gives 0. Otherwise this returns the top edge in pixels, relative to the
        /// parent.
        /// </summary>
        internal static int GetViewTop(Android.Views.View view)
        {
            if (view != null)
            {
                return view.Top;
            }
            return 0;
        }

        /// <summary>
        /// Works like GetViewTop but returns the bottom edge.
        /// </summary>
        internal static int GetViewBottom(Android.Views.View view)
        {
            if (view != null)
            {
                return view.Bottom;
            }
            return 0;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The replacement runs only when the input contains an ampersand. A null input throws on
        /// Contains.
        /// </summary>
        private static string NormalizeAmpersand(string input)
        {
            if (input.Contains('&'))
            {
                input = input.Replace(StringDecoder.DecodeString(128309), StringDecoder.DecodeString(128312));
            }

            return input;
        }

        #endregion

        /// <summary>
        /// Two names map to Bold, one to BoldItalic and two to Italic. Any other value gives
        /// Normal.
        /// </summary>
        public static global::Android.Text.Style.StyleSpan CreateStyleSpan(string typeFace)
        {
            if (typeFace == StringDecoder.DecodeString(128323) || typeFace == StringDecoder.DecodeString(128332))
                return new global::Android.Text.Style.StyleSpan(global::Android.Graphics.TypefaceStyle.Bold);
            else if (typeFace == StringDecoder.DecodeString(128335))
                return new global::Android.Text.Style.StyleSpan(global::Android.Graphics.TypefaceStyle.BoldItalic);
            else if (typeFace == StringDecoder.DecodeString(128356) || typeFace == StringDecoder.DecodeString(128369))
                return new global::Android.Text.Style.StyleSpan(global::Android.Graphics.TypefaceStyle.Italic);
            else
                return new global::Android.Text.Style.StyleSpan(global::Android.Graphics.TypefaceStyle.Normal);
        }

        /// <summary>
        /// The default is copied first because the same variable is the out argument below, and a
        /// failed TryParse overwrites it; the copy is what failure returns. A null culture means
        /// the current culture.
        /// </summary>
        internal static double ParseDoubleInCulture(string dataString, double defaultIfNotDeterminable, global::System.Globalization.CultureInfo culture = null)
        {
            double defaultIfNotDeterminable2 = defaultIfNotDeterminable;

            if (culture == null)
            {
                culture = global::System.Globalization.CultureInfo.CurrentCulture;
            }

            if (TryParseLocalizedDouble(dataString, out defaultIfNotDeterminable, culture))
            {
                return defaultIfNotDeterminable;
            }

            return defaultIfNotDeterminable2;
        }

        /// <summary>
        /// Follows the same copy-then-parse pattern as ParseDoubleInCulture, using TryParseFloat.
        /// </summary>
        internal static float ParseFloatInCulture(string dataString, float defaultIfNotDeterminable, global::System.Globalization.CultureInfo culture = null)
        {
            float defaultIfNotDeterminable2 = defaultIfNotDeterminable;

            if (culture == null)
            {
                culture = global::System.Globalization.CultureInfo.CurrentCulture;
            }

            if (TryParseFloat(dataString, out defaultIfNotDeterminable, culture))
            {
                return defaultIfNotDeterminable;
            }

            return defaultIfNotDeterminable2;
        }

        /// <summary>
        /// Follows the same copy-then-parse pattern as ParseDoubleInCulture, using TryParseDecimal.
        /// </summary>
        internal static decimal ParseDecimalInCulture(string dataString, decimal defaultIfNotDeterminable, global::System.Globalization.CultureInfo culture = null)
        {
            decimal defaultIfNotDeterminable2 = defaultIfNotDeterminable;

            if (culture == null)
            {
                culture = global::System.Globalization.CultureInfo.CurrentCulture;
            }

            if (TryParseDecimal(dataString, out defaultIfNotDeterminable, culture))
            {
                return defaultIfNotDeterminable;
            }

            return defaultIfNotDeterminable2;

        }

        /// <summary>
        /// Null or empty text goes straight to double.TryParse, which fails and sets value to 0.
        /// Otherwise the text is first normalised so that either of two recognised decimal marks
        /// becomes the culture's separator, then it is parsed with that culture, and failures are
        /// logged.
        /// </summary>
        internal static bool TryParseLocalizedDouble(string text, out double value, global::System.Globalization.CultureInfo culture = null)
        {
            if (string.IsNullOrEmpty(text))
            {
                return double.TryParse(text, out value);
            }

            if (culture == null)
            {
                culture = global::System.Globalization.CultureInfo.CurrentCulture;
            }

            // Characters matching the decoded pattern are stripped into a working copy. The loop
            // reads this copy but rewrites the full text.
            var measurementUnits = System.Text.RegularExpressions.Regex.Replace(text, StringDecoder.DecodeString(128385), string.Empty);

            if (measurementUnits.Length > 0)
            {
                for (int i = 0; i < measurementUnits.Length; i++)
                {
                    string dataItem = measurementUnits[i].ToString();

                    // Each character equal to one of the two decoded marks, and not already the
                    // culture's separator, is replaced everywhere in text by the separator's first
                    // character. A repeated mark only repeats a replacement that has already been
                    // made.
                    if (dataItem == StringDecoder.DecodeString(5076) || dataItem == StringDecoder.DecodeString(74750))
                    {
                        if (dataItem != culture.NumberFormat.NumberDecimalSeparator)
                        {
                            text = text.Replace(measurementUnits[i], culture.NumberFormat.NumberDecimalSeparator[0]);
                        }
                    }
                }
            }

            // Parsing uses the culture argument, which the normalised text was adjusted to suit.
            if (double.TryParse(text, global::System.Globalization.NumberStyles.Float | global::System.Globalization.NumberStyles.AllowThousands, culture, out value))
            {
                return true;
            }
            else
            {
                // On failure the log message contains the rewritten text, not the caller's
                // original text.
                LogError(string.Format(StringDecoder.DecodeString(128396), text));
                return false;
            }
        }
    }
}
