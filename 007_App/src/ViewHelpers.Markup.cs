/*
 * Converts text between Android spanned strings and a simple tag markup, and parses numbers typed
 * with either separator. ToMarkup walks the span runs of a SpannableStringBuilder and wraps styled
 * runs in tags built by BuildSpanTag from GetStyleName and ColorToName. FromMarkup reverses this:
 * it splits each tag name on '_' and rebuilds style, foreground and background spans. The tag
 * format is the contract between the two sides: styles are "b"/"i", colours are System.Drawing
 * colour names, and background colours carry a "BackgroundColor" prefix. SyncSpanNodes rebuilds
 * the category list of a form's working XML and saves it.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using nornedex.Android.UI;
using nornedex.General.Forms;
using System.Xml;
using nornedex.Singletons;
using App.Configuration;

namespace App
{
    public partial class ViewHelpers
    {
        /// <summary>
        /// Returns false for unparsable input and logs the rewritten string; null or empty input
        /// falls through to the plain float.TryParse, which yields false and 0.
        /// </summary>
        internal static bool TryParseFloat(string strVal, out float retVal, System.Globalization.CultureInfo ci = null)
        {
            if (!String.IsNullOrEmpty(strVal))
            {
                // A missing culture means the device's current culture decides which separator
                // counts as decimal.
                if (ci == null) ci = System.Globalization.CultureInfo.CurrentCulture;

                // Strips everything but digits, separators and minus, so only the separators that
                // occur in the input are visited below.
                string filtered = System.Text.RegularExpressions.Regex.Replace(strVal, "[^0-9\\.,-]", string.Empty);
                if (filtered.Length > 0)
                {
                    for (int i = 0; i < filtered.Length; i++)
                    {
                        string ch = filtered[i].ToString();
                        
                        // Each ',' or '.' that differs from the culture's decimal separator is
                        // replaced in the whole original string by that separator's first
                        // character, e.g. "1.5" under a culture using "," becomes "1,5" and parses
                        // to 1.5.
                        if (ch == "," || ch == ".")
                        {
                            if (ch != ci.NumberFormat.NumberDecimalSeparator)
                            {
                                strVal = strVal.Replace(filtered[i], ci.NumberFormat.NumberDecimalSeparator[0]);
                            }
                        }
                    }
                }

                // AllowThousands is added to Float so group separators that survive the rewrite
                // are still accepted.
                bool isNumber = float.TryParse(strVal, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, ci, out retVal);

                if (isNumber)
                {
                    return true;
                }
                
                LogError(String.Format("Could not parse the string {0} to float", strVal));
                return false;
            }

            // Only reached for null or empty input.
            return float.TryParse(strVal, out retVal);
        }

        /// <summary>
        /// Same separator rewrite as TryParseFloat, but parsed with NumberStyles.Number into a
        /// decimal.
        /// </summary>
        internal static bool TryParseDecimal(string strVal, out decimal retVal, System.Globalization.CultureInfo ci = null)
        {
            if (!String.IsNullOrEmpty(strVal))
            {
                if (ci == null) ci = System.Globalization.CultureInfo.CurrentCulture;

                string filtered = System.Text.RegularExpressions.Regex.Replace(strVal, "[^0-9\\.,-]", string.Empty);
                if (filtered.Length > 0)
                {
                    for (int i = 0; i < filtered.Length; i++)
                    {
                        string ch = filtered[i].ToString();
                        
                        if (ch == "," || ch == ".")
                        {
                            if (ch != ci.NumberFormat.NumberDecimalSeparator)
                            {
                                strVal = strVal.Replace(filtered[i], ci.NumberFormat.NumberDecimalSeparator[0]);
                            }
                        }
                    }
                }

                // NumberStyles.Number admits sign, thousands separators and a decimal point, but
                // no exponent, unlike the float variant.
                bool isNumber = decimal.TryParse(strVal, System.Globalization.NumberStyles.Number, ci, out retVal);

                if (isNumber)
                {
                    return true;
                }

                LogError(String.Format("Could not parse the string {0} to decimal", strVal));
                return false;
            }

            return decimal.TryParse(strVal, out retVal);
        }

        /// <summary>
        /// Applies the same separator rewrite without parsing; ci must not be null because its
        /// NumberFormat is read for every separator found.
        /// </summary>
        internal static string NormalizeDecimalSeparator(string strVal, System.Globalization.CultureInfo ci)
        {
            if (String.IsNullOrEmpty(strVal))
            {
                // Null and empty both map to an empty string rather than null.
                return "";
            }
            string filtered = System.Text.RegularExpressions.Regex.Replace(strVal, "[^0-9\\.,-]", string.Empty);
            for (int i = 0; i < filtered.Length; i++)
            {
                string ch = filtered[i].ToString();

                if (ch == "," || ch == ".")
                {
                    if (ch != ci.NumberFormat.NumberDecimalSeparator)
                    {
                        strVal = strVal.Replace(filtered[i], ci.NumberFormat.NumberDecimalSeparator[0]);
                    }
                }
            }
            return strVal;
        }

        /// <summary>
        /// Builds tag markup from the spans in text, reading the characters from the view via
        /// GetViewText, so both must hold the same string; text must be a SpannableStringBuilder or
        /// the cast throws.
        /// </summary>
        internal static string ToMarkup(global::Android.Views.View sender, Java.Lang.ICharSequence text)
        {
            SpannableStringBuilder ssb = (SpannableStringBuilder)text;
            string fullText = "";

            int nextTransitionPosition;
            int start=0, end=0;
            int nextTextPosition = 0;

            // Each pass handles one run between span transitions; the run end becomes the next
            // start.
            for (int nextSpanTransitionPosition = 0; nextSpanTransitionPosition < ssb.Length(); nextSpanTransitionPosition = nextTransitionPosition)
            {
                var styleExists = false;
                // Asks for transitions of any span type, so runs are split at every span boundary,
                // not just the styling ones.
                nextTransitionPosition = ssb.NextSpanTransition(nextSpanTransitionPosition, ssb.Length(), Java.Lang.Class.FromType(typeof(Java.Lang.Object)));
                var spans = ssb.GetSpans(nextSpanTransitionPosition, nextTransitionPosition, Java.Lang.Class.FromType(typeof(Java.Lang.Object)));
                string currFormatStyle = "";

                foreach (var span in spans)
                {
                    // Only bold/italic and colour spans produce tags; other span types are
                    // ignored.
                    if (span.GetType() == typeof (StyleSpan)
                        || span.GetType() == typeof (ForegroundColorSpan)
                        || span.GetType() == typeof (BackgroundColorSpan))
                    {
                        // With several matching spans on a run, start and end come from the last
                        // one visited, while the tag accumulates all of them.
                        start = ssb.GetSpanStart(span);
                        end = ssb.GetSpanEnd(span);
                        styleExists = true;

                        // Tags are joined with '_', e.g. a bold span plus a red foreground span
                        // gives "b_ffff0000".
                        currFormatStyle = BuildSpanTag(span, currFormatStyle);
                    }
                }

                if (styleExists)
                {
                    // For "Hello world" with bold over 6..11, the first run 0..6 has no style,
                    // this run gives start 6, end 11 and subText "world".
                    var subText = GetViewText(sender).Substring(start, end - start);

                    // Plain text between the previous tag and this span is copied through
                    // untagged, here "Hello ".
                    if (nextTextPosition < start)
                    {
                        fullText += GetViewText(sender).Substring(nextTextPosition, start - nextTextPosition);
                    }

                    // When another span starts or ends inside the current span, the following runs
                    // up to the span end are visited one by one.
                    if (nextTransitionPosition > start && nextTransitionPosition < end)
                    {
                        while (true)
                        {
                            nextSpanTransitionPosition = nextTransitionPosition;
                            nextTransitionPosition = ssb.NextSpanTransition(nextSpanTransitionPosition, ssb.Length(),
                                Java.Lang.Class.FromType(typeof (Java.Lang.Object)));

                            // GetSpans returns every span overlapping the inner run, including the
                            // outer one, so the inner tag also repeats the outer style.
                            var innerSpans = ssb.GetSpans(nextSpanTransitionPosition, nextTransitionPosition,
                                Java.Lang.Class.FromType(typeof (Java.Lang.Object)));
                            string nextFormatStyle = "";
                            bool innerStyleExists = false;
                            foreach (var span in innerSpans)
                            {
                                if (span.GetType() == typeof (StyleSpan)
                                    || span.GetType() == typeof (ForegroundColorSpan)
                                    || span.GetType() == typeof (BackgroundColorSpan))
                                {
                                    nextFormatStyle = BuildSpanTag(span, nextFormatStyle);
                                    innerStyleExists = true;
                                }
                            }

                            if (innerStyleExists)
                            {
                                var innerSubText = GetViewText(sender).Substring(nextSpanTransitionPosition, nextTransitionPosition - nextSpanTransitionPosition);
                                // The inner run is tagged via string Replace, which wraps every
                                // occurrence of that text inside subText, not just the one at this
                                // position.
                                subText = subText.Replace(innerSubText,
                                    String.Format("<{0}>{1}</{0}>", nextFormatStyle, innerSubText));
                            }

                            // Both exits stop once the inner run leaves the outer span's range.
                            if (nextTransitionPosition <= start)
                            {
                                break;
                            }
                            else if (nextTransitionPosition >= end)
                            {
                                break;
                            }
                        }
                    }

                    // Skips remaining transitions inside the span so the outer loop resumes at or
                    // after its end.
                    while (nextTransitionPosition < end)
                    {
                        nextSpanTransitionPosition = nextTransitionPosition;
                        nextTransitionPosition = ssb.NextSpanTransition(nextSpanTransitionPosition, ssb.Length(),
                            Java.Lang.Class.FromType(typeof (Java.Lang.Object)));
                    }

                    // Untagged spans, such as a Normal style that yields an empty name, add their
                    // text without a tag; the example yields "Hello <b>world</b>".
                    fullText += !String.IsNullOrEmpty(currFormatStyle) && !String.IsNullOrEmpty(subText)
                        ? String.Format("<{0}>{1}</{0}>", currFormatStyle, subText)
                        : subText;
                    nextTextPosition = nextTransitionPosition;
                }
            }
            // Appends trailing text after the last tagged span, or the whole text if nothing was
            // tagged.
            fullText += GetViewText(sender).Substring(nextTextPosition);
            return fullText;

        }

        /// <summary>
        /// Returns false as soon as a run's accumulated tag equals any entry of cheksStrings,
        /// ignoring case, and true otherwise.
        /// </summary>
        internal static bool HasOnlyAllowedSpans(Android.Views.View sender, Java.Lang.ICharSequence text, string[] cheksStrings)
        {
            SpannableStringBuilder ssb = (SpannableStringBuilder)text;
            int nextTransitionPosition;
            for (var nextSpanTransitionPosition = 0;
                nextSpanTransitionPosition < ssb.Length();
                nextSpanTransitionPosition = nextTransitionPosition)
            {
                nextTransitionPosition = ssb.NextSpanTransition(nextSpanTransitionPosition, ssb.Length(), Java.Lang.Class.FromType(typeof(Java.Lang.Object)));
                var spans = ssb.GetSpans(nextSpanTransitionPosition, nextTransitionPosition, Java.Lang.Class.FromType(typeof(Java.Lang.Object)));
                string currFormatStyle = "";
                foreach (Java.Lang.Object span in spans)
                {
                    if (span.GetType() == typeof(StyleSpan)
                        || span.GetType() == typeof(ForegroundColorSpan)
                        || span.GetType() == typeof(BackgroundColorSpan))
                    {
                        // The tag is compared after each span is added, so a partial combination
                        // such as "b" matches before "b_ffff0000" is complete.
                        currFormatStyle = BuildSpanTag(span, currFormatStyle);
                        foreach (var cs in cheksStrings)
                        {
                            if (String.Equals(cs, currFormatStyle, StringComparison.OrdinalIgnoreCase))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Turns one span into its tag part and appends it to the tag built so far with an
        /// underscore.
        /// </summary>
        internal static string BuildSpanTag(Java.Lang.Object span, string tempFormatStyleText)
        {
            string formatStyle = "";
            if (span.GetType() == typeof(StyleSpan))
            {
                // A BoldItalic style already yields "b_i", which FromMarkup later splits into two
                // parts.
                formatStyle = GetStyleName(((StyleSpan)span).Style);
            }

            if (span.GetType() == typeof(ForegroundColorSpan))
            {
                formatStyle = ColorToName(((ForegroundColorSpan)span).ForegroundColor);
            }

            if (span.GetType() == typeof(BackgroundColorSpan))
            {
                var color = ((BackgroundColorSpan)span).BackgroundColor;
                // The prefix lets CreateBackgroundSpan tell background colours apart from
                // foreground ones, e.g. "BackgroundColorffff0000".
                formatStyle = "BackgroundColor" + ColorToName(color);
            }
            
            // Empty parts still append an underscore; FromMarkup drops the empty entries when
            // splitting.
            if (!String.IsNullOrEmpty(tempFormatStyleText))
            {
                return tempFormatStyleText + "_" + formatStyle;
            }

            return formatStyle;
        }

        /// <summary>
        /// Parses markup inside a synthetic root element, so several top-level tags and text nodes
        /// can sit side by side; malformed markup makes the InnerXml assignment throw an
        /// XmlException.
        /// </summary>
        public static SpannableStringBuilder FromMarkup(string inText)
        {
            SpannableStringBuilder spannable = new SpannableStringBuilder();

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml("<root />");

            // Runs before parsing, since the markup is loaded as XML.
            inText = NormalizeAmpersand(inText);
            xmlDoc.DocumentElement.InnerXml = inText;
            string newText = "";

            // Only direct children of the root are read; nested elements are flattened by
            // InnerText and get just the outer tag's spans.
            foreach (XmlNode childNode in xmlDoc.DocumentElement.ChildNodes)
            {
                if (childNode is XmlElement)
                {
                    var node = (XmlElement) childNode;
                    var text = node.InnerText;
                    var name = node.Name;

                    // newText mirrors the spannable's text so span positions can be computed from
                    // it.
                    newText += text;
                    spannable.Append(text);
                    // For "<b_ffff0000>Hi</b_ffff0000>" the parts are "b" and "ffff0000", each
                    // tried as style, foreground and background.
                    var formatNames = name.Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                    if (formatNames.Length != 0)
                    {
                        for (var i = 0; i < formatNames.Length; i++)
                        {
                            var tempStyle = CreateStyleSpan(formatNames[i]);
                            
                            if (tempStyle != null)
                            {
                                // The span covers from the last occurrence of the element's text
                                // to the current end, which is the text just appended.
                                spannable.SetSpan(tempStyle, newText.LastIndexOf(text), newText.Length,
                                    SpanTypes.ExclusiveExclusive);
                            }

                            // Colour parsing rejects style names such as "b", which return null
                            // and add nothing.
                            var tempColor = CreateForegroundSpan(formatNames[i], Android.Graphics.Color.Black);
                            if (tempColor != null)
                            {
                                spannable.SetSpan(tempColor, newText.LastIndexOf(text), newText.Length,
                                    SpanTypes.ExclusiveExclusive);
                            }

                            var backgroundColor = CreateBackgroundSpan(formatNames[i], Android.Graphics.Color.Transparent);
                            if (backgroundColor != null)
                            {
                                spannable.SetSpan(backgroundColor, newText.LastIndexOf(text), newText.Length,
                                    SpanTypes.ExclusiveExclusive);
                            }
                        }
                    }
                    else
                    {
                        // Only reached when the name consists solely of underscores, since
                        // otherwise the split yields at least one part.
                        spannable.SetSpan(CreateStyleSpan(name), newText.IndexOf(text), newText.Length,
                            SpanTypes.ExclusiveExclusive);
                    }
                }
                else if (childNode is XmlWhitespace)
                {
                    newText += childNode.Value;
                    spannable.Append(childNode.Value);
                }
                else if (childNode is XmlText)
                {
                    newText += childNode.Value;
                    spannable.Append(childNode.Value);
                }
            }
            return spannable;
        }

        /// <summary>
        /// Tries the name as Color.ParseColor accepts it, then with a '#' prefix so hex names like
        /// "ffff0000" from ColorToName parse as ARGB; returns null if both fail.
        /// </summary>
        public static ForegroundColorSpan CreateForegroundSpan(string colorName, Android.Graphics.Color defaultColor)
        {
            try
            {
                return new ForegroundColorSpan(global::Android.Graphics.Color.ParseColor(colorName));
            }
            catch (Exception)
            {
                try
                {
                    return new ForegroundColorSpan(global::Android.Graphics.Color.ParseColor("#" + colorName));
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Only names starting with "BackgroundColor" produce a span; every other name returns
        /// null.
        /// </summary>
        public static BackgroundColorSpan CreateBackgroundSpan(string colorName, Android.Graphics.Color defaultColor)
        {
            if (colorName.StartsWith("BackgroundColor"))
            {
                var newColorName = colorName.Replace("BackgroundColor","");
                try
                {
                    return new BackgroundColorSpan(global::Android.Graphics.Color.ParseColor(newColorName));

                }
                catch (Exception)
                {
                    // Fallback parses the remainder as a '#' hex string through System.Drawing and
                    // copies its A, R, G and B into an Android colour; a failure here is not
                    // caught.
                    var color =
                    (System.Drawing.Color)(new System.Drawing.ColorConverter()).ConvertFromString("#" + newColorName);
                    return new BackgroundColorSpan(Android.Graphics.Color.Argb(color.A, color.R, color.G, color.B));

                }
            }

            return null;
        }

        /// <summary>
        /// Maps a typeface style to the tag letters read back by FromMarkup; Normal and unknown
        /// styles give an empty tag.
        /// </summary>
        public static string GetStyleName(TypefaceStyle theStyle)
        {
            switch (theStyle)
            {
                case TypefaceStyle.Bold:
                    return "b";
                case TypefaceStyle.BoldItalic:
                    return "b_i";
                case TypefaceStyle.Italic:
                    return "i";
                case TypefaceStyle.Normal:
                    return "";
                default:
                    return "";
            }
        }

        /// <summary>
        /// System.Drawing.Color.FromArgb gives an unnamed colour, so Name is its ARGB hex, e.g.
        /// opaque red becomes "ffff0000"; failures return an empty string.
        /// </summary>
        public static string ColorToName(int num)
        {
            var col = new Android.Graphics.Color(num);
            try
            {
                var color = System.Drawing.Color.FromArgb(col.ToArgb());
                return color.Name;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Same hex name as ColorToName with the background prefix that CreateBackgroundSpan
        /// expects.
        /// </summary>
        public static string ColorToPrefixedName(int num)
        {
            var col = new Android.Graphics.Color(num);
            try
            {
                return "BackgroundColor" + System.Drawing.Color.FromArgb(col.ToArgb()).Name;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the view's styled text when it is a TextView or TextBox; any other view gets its
        /// plain text wrapped in a builder with no spans.
        /// </summary>
        public static Java.Lang.ICharSequence GetFormattedText(Android.Views.View sender)
        {
            if (sender is TextView)
            {
                return ((TextView)sender).TextFormatted;
            }
            else if (sender is TextBox)
            {
                return ((TextView)(TextBox)sender).TextFormatted;
            }
            else
            {
                return new SpannableStringBuilder(GetViewText(sender));
            }
        }

        #region ControlsExtensions

        /// <summary>
        /// Returns the absolute path of the app-specific external files directory, requested with
        /// an empty type so the root of that area is used.
        /// </summary>
        public static string GetExternalFilesPath(string dirType)
        {
            var val = ((Context) nornedex.General.Forms.ConfiguredApplication.Instance.Context)
                .GetExternalFilesDir("");
            return val.AbsolutePath;
        }

        /// <summary>
        /// Rebuilds the flat CATEGORY entries under the categories node from the dialog lists in
        /// the working document, then saves it; nothing happens, not even the save, if processor or
        /// its WorkingDocument is null.
        /// </summary>
        public static void SyncSpanNodes(FormXmlProcessor processor, XmlDocument xmldoc, PageRepository pageRepository)
        {
            if (processor != null)
            {
                if (processor.WorkingDocument != null)
                {
                    var xnCategories = processor.WorkingDocument.SelectSingleNode(ConstantsSingleton.DATA_CATEGORIES_XPATH) as XmlElement;
                    XmlElement categoriesXML;
                    // A missing categories node is created and attached under the data control
                    // node; if that node is also absent, the new node stays detached and the
                    // entries built below are not stored.
                    if (xnCategories == null)
                    {
                        xnCategories = processor.WorkingDocument.CreateElement(ConstantsSingleton.CATEGORIES);
                        categoriesXML = processor.WorkingDocument.SelectSingleNode(ConstantsSingleton.DATA_CONTROL_XPATH) as XmlElement;
                        if(categoriesXML!=null)
                        {
                            categoriesXML.AppendChild(xnCategories);
                        }
                    }
                    else
                    {
                        // Re-selecting after every removal and stepping j back keeps the index at
                        // 0, so the loop removes every CATEGORY child until none remain.
                        for (int j = 0; j < xnCategories.SelectNodes(ConstantsSingleton.CATEGORY).Count; j++)
                        {
                            xnCategories.RemoveChild(xnCategories.SelectNodes(ConstantsSingleton.CATEGORY)[j]);
                            j--;
                        }
                    }
                    // Searches CATEGORY nodes under any CATEGORIES element in the whole document.
                    foreach (XmlElement xnCategory in processor.WorkingDocument.SelectNodes("//" + ConstantsSingleton.CATEGORIES
                        + "/" + ConstantsSingleton.CATEGORY))
                    {
                        foreach (XmlElement xnCategoryItem in xnCategory.SelectNodes(ConstantsSingleton.CATEGORY_DIALOG))
                        {
                            var categoryID = XmlHelper.GetIntAttribute(xnCategoryItem, ConstantsSingleton.ID, -1);
                            // The category weight is read from the ID attribute of the WEIGHT
                            // child, or 0 when that child is missing.
                            var categoryWeight = xnCategory.SelectSingleNode(ConstantsSingleton.WEIGHT)!=null? XmlHelper.GetDecimalAttribute(
                                                (XmlElement)xnCategory.SelectSingleNode(ConstantsSingleton.WEIGHT), ConstantsSingleton.ID, 0):0;
                            var categoriesDialogsIDXpath = XmlHelper.GetIntAttribute(xnCategoryItem, ConstantsSingleton.CATEGORY_DIALOGS_ID, 0);
                            // The XPath begins with "//", so it searches the whole document for
                            // the category whose ID equals the item's CATEGORY_DIALOGS_ID, not
                            // just the current node.
                            foreach (XmlElement xnCategoryDialog in xnCategory.SelectNodes(
                                                                                        string.Format("//" + ConstantsSingleton.CATEGORIES + "/" + ConstantsSingleton.CATEGORY
                                                                                        +"[@"+ConstantsSingleton.ID+"='{0}']"+"/"+ ConstantsSingleton.CATEGORY_DIALOG
                                                                                        , categoriesDialogsIDXpath.ToString())))
                            {
                                var categoryDialogName = xnCategoryDialog.GetAttribute(ConstantsSingleton.DIALOG_NAME);
                                var categoryDialogID = XmlHelper.GetIntAttribute(xnCategoryDialog, ConstantsSingleton.DIALOG_ID, -1);
                                var pageID = XmlHelper.GetIntAttribute(xnCategoryDialog, ConstantsSingleton.PAGE_ID, -1);
                                var categoryDialogWeight = XmlHelper.GetDecimalAttribute(xnCategoryDialog, ConstantsSingleton.CATEGORY_DIALOG_WEIGHT, -1);

                                // Each dialog becomes one flat CATEGORY element combining the
                                // category's ID, name, weight and the dialog's own fields.
                                var xnCategoryElement = processor.WorkingDocument.CreateElement(ConstantsSingleton.CATEGORY);
                                xnCategoryElement.SetAttribute(ConstantsSingleton.CATEGORY_ID, categoryID.ToString());
                                // The category name comes from the page repository using the
                                // category ID.
                                xnCategoryElement.SetAttribute(ConstantsSingleton.NAME, pageRepository.GetPageNameById(categoryID));
                                xnCategoryElement.SetAttribute(ConstantsSingleton.WEIGHT, categoryWeight.ToString());
                                xnCategoryElement.SetAttribute(ConstantsSingleton.DIALOG_ID, categoryDialogID.ToString());
                                xnCategoryElement.SetAttribute(ConstantsSingleton.DIALOG_NAME, categoryDialogName);
                                xnCategoryElement.SetAttribute(ConstantsSingleton.PAGE_ID, pageID.ToString());
                                xnCategoryElement.SetAttribute(ConstantsSingleton.CATEGORY_DIALOG_WEIGHT, categoryDialogWeight.ToString());
                                xnCategories.AppendChild(xnCategoryElement);
                            }
                        }
                    }
                    // Stores the working and backup documents under the processor's context ID
                    // once all entries are appended.
                    ConfiguredApplication.Instance.Store.SaveDocuments(processor.ContextId, processor.WorkingDocument, processor.BackupDocument);
                }
            }
        }

        #endregion
    }
}
