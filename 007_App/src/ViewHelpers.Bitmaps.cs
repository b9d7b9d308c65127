/*
 * Builds and configures Android views for form nodes, and decodes image data into bitmaps scaled
 * to fit a limit. The decoders work in two passes. A bounds-only decode reads the dimensions, a
 * loop picks a power-of-two sample size, and a second decode produces the smaller bitmap; any
 * exception is logged and turned into a null result. The style helpers share one entry in a
 * LocationActivity's EntriesByKey dictionary under a single decoded key: GetStyleValue reads it or
 * creates it on first use, and ApplyStyle for an activity overwrites it. The remaining methods
 * wrap constructors, adjust text box filters and masking, and draw bitmaps onto a canvas.
 */
using Storage;
using Annotation;
namespace App
{
    public partial class ViewHelpers
    {
        internal static ComboBoxWithButtons CreateXmlView(LocationActivity activity, System.Xml.XmlElement element, DrawFlags flags)
        {
            // This overload builds the box from the activity alone, with no tab or command, and
            // sets no Factory.
            return new ComboBoxWithButtons(activity, element, flags);
        }

        internal static ComboBoxWithButtons CreateXmlView(TabNode tab, Mono.Data.Sqlite.SqliteCommand command, System.Xml.XmlElement element, DrawFlags flags, int mode)
        {
            // The tab supplies both the activity and itself as the owner, so the box can reach the
            // tab as well as the activity.
            ComboBoxWithButtons comboBox = new ComboBoxWithButtons(tab.Activity, tab, command, element, flags);
            // The box gets a CommandFactory bound to its own CreateCommand only when mode differs
            // from -6. With -6, Factory keeps whatever the constructor gave it.
            if (mode != -6)
            {
                comboBox.Factory = new CommandFactory(comboBox.CreateCommand);
            }
            return comboBox;
        }

        internal static nornedex.General.Forms.SecondaryNuggetLabel CreateSecondaryLabel(ConfigurableNode node, AlertLevel level)
        {
            // The host is cast to Context, so a host that is not a Context throws
            // InvalidCastException here rather than inside the label.
            return new nornedex.General.Forms.SecondaryNuggetLabel((Android.Content.Context)node.OwnerForm.Host, level);
        }

        internal static FieldLayout CreateCheckableLabel(ConfigurableNode node, bool isChecked, System.Xml.XmlElement element)
        {
            return new FieldLayout(node.OwnerForm.Host, isChecked, element);
        }

        internal static Dimensions CreateViewSize(Android.Views.View view)
        {
            return new Dimensions(view.Width, view.Height);
        }

        internal static Android.Views.View CreateVerticalLayout(ControlNode node)
        {
            // The object initializer sets vertical orientation before the view is returned, so
            // children added by the caller stack top to bottom.
            return new ComboBoxRow(node.OwnerForm.Host) { Orientation = Android.Widget.Orientation.Vertical };
        }

        internal static void DisableTextBox(nornedex.Android.UI.TextBox textBox, bool value)
        {
            ((Android.Views.View)textBox).Enabled = false;
        }

        internal static void ApplyTextBoxState(nornedex.Android.UI.TextBox textBox, bool state)
        {
        }

        internal static void ClearTextBox(nornedex.Android.UI.TextBox textBox)
        {
        }

        internal static void MaskTextBox(nornedex.Android.UI.TextBox textBox, char maskChar)
        {
            ((Android.Widget.TextView)textBox).TransformationMethod = (Android.Text.Method.ITransformationMethod)Android.Text.Method.PasswordTransformationMethod.Instance;
        }

        internal static void AddTextBoxFilter(nornedex.Android.UI.TextBox textBox, Android.Text.IInputFilter filter)
        {
            // SetFilters replaces the whole filter array, so the existing filters are copied first
            // and the new one is appended. Without the copy, adding a filter would drop the
            // earlier ones.
            System.Collections.Generic.List<Android.Text.IInputFilter> filters = new System.Collections.Generic.List<Android.Text.IInputFilter>();
            foreach (Android.Text.IInputFilter existing in ((Android.Widget.TextView)textBox).GetFilters())
            {
                filters.Add(existing);
            }
            // Filters are never removed or de-duplicated. Calling SetTextBoxMaxLength with 10 and
            // then with 5 leaves both length filters in place, and the tighter limit of 5 governs
            // input.
            filters.Add(filter);
            ((Android.Widget.TextView)textBox).SetFilters(filters.ToArray());
        }

        internal static void SetTextBoxMaxLength(nornedex.Android.UI.TextBox textBox, int maxLength)
        {
            // The length filter rejects input that would push the text past maxLength characters.
            // Earlier filters stay active because it goes through AddTextBoxFilter.
            AddTextBoxFilter(textBox, new Android.Text.InputFilterLengthFilter(maxLength));
        }

        public static LabeledField CreateActionPrompt(TabNode tab, string title, System.EventHandler onSelected, string[] options, System.EventHandler[] handlers)
        {
            // The options and handlers arrays pass straight to LabeledField without being checked
            // or copied here.
            return new LabeledField(tab.Activity, title, onSelected, options, handlers);
        }

        public static Android.Views.View CreateActionPrompt(ControlNode node, System.EventHandler onAccept, System.EventHandler onCancel)
        {
            // The two button captions come from the decoded string table, not from literals.
            string acceptText = StringDecoder.DecodeString(114411);
            string cancelText = StringDecoder.DecodeString(114473);
            // The title is empty. onAccept is passed both as the selection handler and as the
            // first button handler, and it sits in the same position as the accept caption.
            // onCancel pairs with the cancel caption.
            return new LabeledField(node.Activity, "", onAccept, new string[] { acceptText, cancelText }, new System.EventHandler[] { onAccept, onCancel });
        }

        internal static Android.Graphics.Bitmap CreateBlankBitmap(int width, int height)
        {
            // Rgb565 stores 2 bytes per pixel with no alpha channel, so a 100 by 50 bitmap takes
            // 10,000 bytes.
            return Android.Graphics.Bitmap.CreateBitmap(width, height, Android.Graphics.Bitmap.Config.Rgb565);
        }

        public static void ApplyViewFlag(Android.Views.View view, bool flag)
        {
        }

        internal static void ApplyViewValue(Android.Views.View view, int value)
        {
        }

        public static void ApplyReportItem(ActionButton button)
        {
        }

        internal static void ClearReportItem(ActionButton button)
        {
        }

        public static Android.Graphics.Bitmap DecodeResourceBitmap(Android.Content.Res.Resources resources, int resourceId)
        {
            return Android.Graphics.BitmapFactory.DecodeResource(resources, resourceId);
        }

        public static Android.Graphics.Bitmap DecodeSampledBitmap(System.IO.MemoryStream stream, int maxWidth, int maxHeight)
        {
            // With InJustDecodeBounds set, the first decode allocates no pixels. It only fills
            // OutWidth and OutHeight, which the sizing loop needs before the real decode.
            Android.Graphics.BitmapFactory.Options boundsOptions = new Android.Graphics.BitmapFactory.Options();
            boundsOptions.InJustDecodeBounds = true;
            try
            {
                // Garbage is collected before decoding to free memory ahead of the bitmap
                // allocation.
                nornedex.General.Forms.ConfiguredApplication.CollectGarbage();
                Android.Graphics.BitmapFactory.DecodeStream(stream, (Android.Graphics.Rect)null, boundsOptions);
                int width = boundsOptions.OutWidth;
                int maxSteps = 10;
                int steps = 0;
                int sampleSize = 1;
                // The loop halves the width while half of it is still above maxWidth, for at most
                // 10 steps, so sampleSize tops out at 1024. For example, width 4000 with maxWidth
                // 900 goes to 2000 (sample 2), then 1000 (sample 4), then stops because 500 is not
                // above 900. The decoded width of about 1000 can therefore exceed maxWidth by less
                // than double.
                while (width / 2 > maxWidth && steps < maxSteps)
                {
                    width /= 2;
                    sampleSize *= 2;
                    steps++;
                }
                Android.Graphics.BitmapFactory.Options decodeOptions = new Android.Graphics.BitmapFactory.Options();
                decodeOptions.InSampleSize = sampleSize;
                LogInfo(string.Format(StringDecoder.DecodeString(126998), new object[] { sampleSize, maxWidth, maxHeight, width, steps }));
                // The bounds pass consumed the stream. Without this rewind, the second decode
                // would start where the first one stopped.
                stream.Position = 0L;
                return Android.Graphics.BitmapFactory.DecodeStream(stream, (Android.Graphics.Rect)null, decodeOptions);
            }
            catch (System.Exception ex)
            {
                LogInfo(StringDecoder.DecodeString(127234) + ex.ToString());
                // Any failure, including a null stream, is logged and returns null, so callers
                // must check the result.
                return null;
            }
        }

        public static Android.Graphics.Bitmap DecodeSampledBitmap(byte[] data, int maxWidth, int maxHeight)
        {
            Android.Graphics.BitmapFactory.Options boundsOptions = new Android.Graphics.BitmapFactory.Options();
            boundsOptions.InJustDecodeBounds = true;
            try
            {
                LogInfo(StringDecoder.DecodeString(127291));
                nornedex.General.Forms.ConfiguredApplication.CollectGarbage();
                LogInfo(StringDecoder.DecodeString(127342));
                // Byte arrays are read by offset and length, so unlike the stream overload, the
                // second decode needs no rewind. A null array throws here and ends up in the
                // catch, which returns null.
                Android.Graphics.BitmapFactory.DecodeByteArray(data, 0, data.Length, boundsOptions);
                int width = boundsOptions.OutWidth;
                LogInfo(StringDecoder.DecodeString(127395) + width.ToString() + StringDecoder.DecodeString(127478) + maxWidth.ToString());
                int maxSteps = 10;
                int steps = 0;
                int sampleSize = 1;
                // This uses the same width-halving rule as the stream overload: width 4000 with
                // maxWidth 900 gives sampleSize 4.
                while (width / 2 > maxWidth && steps < maxSteps)
                {
                    width /= 2;
                    sampleSize *= 2;
                    steps++;
                }
                LogInfo(StringDecoder.DecodeString(127515) + sampleSize.ToString());
                Android.Graphics.BitmapFactory.Options decodeOptions = new Android.Graphics.BitmapFactory.Options();
                decodeOptions.InSampleSize = sampleSize;
                // Only this byte-array overload sets these extra options. Rgb565 uses half the
                // memory of the default 4-byte ARGB format, and InPurgeable marks the pixels as
                // reclaimable.
                decodeOptions.InPurgeable = true;
                decodeOptions.InPreferredConfig = Android.Graphics.Bitmap.Config.Rgb565;
                return Android.Graphics.BitmapFactory.DecodeByteArray(data, 0, data.Length, decodeOptions);
            }
            catch (System.Exception ex)
            {
                LogInfo(StringDecoder.DecodeString(127234) + ex.ToString());
                return null;
            }
        }

        public static Android.Graphics.Bitmap DecodeBitmapWithOptions(byte[] data, ImageCompressor compressor)
        {
            Android.Graphics.BitmapFactory.Options boundsOptions = new Android.Graphics.BitmapFactory.Options();
            boundsOptions.InJustDecodeBounds = true;
            boundsOptions.InPurgeable = true;
            // steps is declared outside the try so the catch can log how many halvings had run
            // before the failure.
            int steps = 0;
            try
            {
                nornedex.General.Forms.ConfiguredApplication.CollectGarbage();
                Android.Graphics.BitmapFactory.DecodeByteArray(data, 0, data.Length, boundsOptions);
                int maxSteps = 10;
                int sampleSize = 1;
                Android.Graphics.BitmapFactory.Options decodeOptions;
                // MaxHeight, when positive, takes priority and limits the longest side. MaxWidth
                // is consulted only when MaxHeight is not positive, and then it limits the total
                // pixel count. When neither is positive, sampleSize stays 1 and the image decodes
                // at full size.
                if (compressor.MaxHeight > 0)
                {
                    // Taking the longer side means portrait and landscape images are treated
                    // alike.
                    int longestSide = boundsOptions.OutWidth > boundsOptions.OutHeight ? boundsOptions.OutWidth : boundsOptions.OutHeight;
                    if (!compressor.Enabled)
                    {
                        // For example, a 3000 by 2000 image with MaxHeight 800 halves to 1500
                        // (sample 2), then to 750 (sample 4), then stops at or below the limit.
                        // The loop is capped at 10 steps.
                        while (longestSide > compressor.MaxHeight && steps < maxSteps)
                        {
                            longestSide /= 2;
                            sampleSize *= 2;
                            steps++;
                        }
                    }
                    else
                    {
                        // When the compressor is Enabled, the integer ratio is used directly
                        // instead of halving. For example, 3000 / 800 gives 3, and a longest side
                        // below MaxHeight gives 0.
                        sampleSize = longestSide / compressor.MaxHeight;
                    }
                }
                else if (compressor.MaxWidth > 0)
                {
                    // Halving both sides quarters the pixel count. For example, 4000 by 3000 is
                    // 12,000,000 pixels; with MaxWidth 2,000,000 this goes to 3,000,000 (sample
                    // 2), then 750,000 (sample 4), then stops.
                    int pixels = boundsOptions.OutHeight * boundsOptions.OutWidth;
                    while (pixels > compressor.MaxWidth && steps < maxSteps)
                    {
                        pixels /= 4;
                        sampleSize *= 2;
                        steps++;
                    }
                }
                // Fresh options are used so the bounds-only flag from the first pass does not
                // carry over. InPurgeable was set only on the bounds pass.
                decodeOptions = new Android.Graphics.BitmapFactory.Options();
                decodeOptions.InSampleSize = sampleSize;
                return Android.Graphics.BitmapFactory.DecodeByteArray(data, 0, data.Length, decodeOptions);
            }
            catch (System.Exception ex)
            {
                // Failures here also go to a log file in the application's data directory,
                // together with the step count reached, as well as to LogInfo.
                nornedex.General.Utilities.Misc.WriteLog(nornedex.General.Forms.ConfiguredApplication.Instance.DataDirectory, StringDecoder.DecodeString(127612) + steps.ToString() + StringDecoder.DecodeString(127687) + ex.ToString());
                LogInfo(StringDecoder.DecodeString(127234) + ex.ToString());
                return null;
            }
        }

        public static void ApplyHostContext(ActivityBase activity)
        {
        }

        internal static void ResetStyledLabel(HostView label)
        {
        }

        internal static void ConfigureTextLayout(HostView label)
        {
            ((Android.Views.View)label).LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.WrapContent);
            ((Android.Widget.TextView)label).Gravity = Android.Views.GravityFlags.Right;
        }

        internal static Annotation.ItemInfo GetStyleValue(LocationActivity activity)
        {
            // With a null activity or a null dictionary, each call returns a new default that is
            // not stored, so later changes to it are not shared.
            if (activity != null)
            {
                if (activity.EntriesByKey != null)
                {
                    // The same decoded key is used as the dictionary key and as the first ItemInfo
                    // argument, which CreateStyleValue shows is the font name.
                    if (activity.EntriesByKey.ContainsKey(StringDecoder.DecodeString(65227)))
                    {
                        return activity.EntriesByKey[StringDecoder.DecodeString(65227)];
                    }
                    else
                    {
                        // The default of size 10 with the Default style is stored on first use.
                        // Later calls, and ApplyStyle for the activity, then work with this shared
                        // entry.
                        Annotation.ItemInfo style = new Annotation.ItemInfo(StringDecoder.DecodeString(65227), 10f, Annotation.ItemStyle.Default);
                        activity.EntriesByKey.Add(StringDecoder.DecodeString(65227), style);
                        return style;
                    }
                }
            }
            return new Annotation.ItemInfo(StringDecoder.DecodeString(65227), 10f, Annotation.ItemStyle.Default);
        }

        internal static Annotation.ItemInfo GetStyleValue(Android.Views.View view)
        {
            // Views carry no stored style, so this overload always returns a new default.
            return new Annotation.ItemInfo(StringDecoder.DecodeString(65227), 10f, Annotation.ItemStyle.Default);
        }

        /// <summary>
        /// Sets the font of a text view: the named family, bold when the style says so, and the
        /// size in density-independent pixels when the style says so, else in scaled pixels.
        /// Views without text are left as they are.
        /// </summary>
        internal static void ApplyStyle(Android.Views.View view, string fontName, float fontSize, Annotation.ItemStyle fontStyle)
        {
            Android.Widget.TextView textView = view as Android.Widget.TextView;
            if (textView != null)
            {
                Android.Graphics.TypefaceStyle typefaceStyle = (fontStyle & Annotation.ItemStyle.Bold) == Annotation.ItemStyle.Bold ? Android.Graphics.TypefaceStyle.Bold : Android.Graphics.TypefaceStyle.Normal;
                textView.SetTypeface(Android.Graphics.Typeface.Create(fontName, typefaceStyle), typefaceStyle);
                textView.SetTextSize((fontStyle & Annotation.ItemStyle.Dip) == Annotation.ItemStyle.Dip ? Android.Util.ComplexUnitType.Dip : Android.Util.ComplexUnitType.Sp, fontSize);
            }
        }

        internal static void ApplyStyle(Android.Views.View view, StyleSheet styleSheet, Annotation.ItemStyle fontStyle)
        {
        }

        internal static void ApplyStyle(ActivityBase activity, StyleSheet styleSheet, Annotation.ItemStyle fontStyle)
        {
        }

        /// <summary>
        /// Replaces the activity's default style, the one GetStyleValue returns for it.
        /// </summary>
        internal static void ApplyStyle(ActivityBase activity, string fontName, float fontSize, Annotation.ItemStyle fontStyle)
        {
            // Only a LocationActivity holds the dictionary, so other activities and a null
            // dictionary are ignored without error.
            LocationActivity host = activity as LocationActivity;
            if (host != null && host.EntriesByKey != null)
            {
                // Assigning through the indexer adds the key or replaces the existing entry. Add,
                // as used in GetStyleValue, would throw if the key were already present.
                host.EntriesByKey[StringDecoder.DecodeString(65227)] = CreateStyleValue(fontName, fontSize, fontStyle);
            }
        }

        public static void ClearViewLayout(Android.Views.View view)
        {
        }

        internal static void ApplyViewIndex(Android.Views.View view, int index)
        {
        }

        internal static Annotation.ItemInfo CreateStyleValue(string fontName, float fontSize, Annotation.ItemStyle fontStyle)
        {
            // The arguments go in the order name, size, style, the same order GetStyleValue uses
            // for its default.
            return new Annotation.ItemInfo(fontName, fontSize, fontStyle);
        }

        internal static void ClearButton(nornedex.Android.UI.ButtonEx button)
        {
        }

        internal static void DrawBitmap(Android.Graphics.Canvas canvas, Android.Graphics.Bitmap bitmap, Android.Graphics.Rect destination, Android.Graphics.Rect source)
        {
            // This wrapper takes the destination before the source, while Canvas.DrawBitmap
            // expects the source first, so the arguments are swapped here. A null Paint draws with
            // default settings.
            canvas.DrawBitmap(bitmap, source, destination, (Android.Graphics.Paint)null);
        }

        internal static void DrawBitmap(Android.Graphics.Canvas canvas, Android.Graphics.Bitmap bitmap, Android.Graphics.Rect destination, int left, int top, int right, int bottom)
        {
            // The source rectangle is built from the four coordinates and scaled into the
            // destination.
            canvas.DrawBitmap(bitmap, new Android.Graphics.Rect(left, top, right, bottom), destination, (Android.Graphics.Paint)null);
        }

        internal static void DrawBitmap(Android.Graphics.Canvas canvas, Android.Graphics.Bitmap bitmap, int left, int top)
        {
            // The bitmap is drawn unscaled with its top-left corner at the given point.
            canvas.DrawBitmap(bitmap, (float)left, (float)top, (Android.Graphics.Paint)null);
        }

        internal static void ClearTextView(Android.Widget.TextView textView)
        {
        }

        internal static NullValue GetDefaultResult()
        {
            return default(NullValue);
        }

        public static NullValue GetDefaultResult2()
        {
            return default(NullValue);
        }

        internal static void ResetView(Android.Views.View view)
        {
        }

        public static nornedex.Android.UI.LinkLabel CreateLinkLabel(string text, System.EventHandler onClick, Android.Views.View parent, TabNode tab)
        {
            // Null or empty text yields no label and returns null, so callers must check the
            // result.
            if (!string.IsNullOrEmpty(text))
            {
                nornedex.Android.UI.LinkLabel label = InflateLinkLabel(tab.OwnerForm.Host);
                ConfigureTab(label, parent);
                Android.Text.SpannableString underlined = new Android.Text.SpannableString(text);
                // The underline covers the whole text. InclusiveInclusive extends it to text later
                // inserted at either end.
                underlined.SetSpan(new Android.Text.Style.UnderlineSpan(), 0, underlined.Length(), Android.Text.SpanTypes.InclusiveInclusive);
                ((Android.Widget.TextView)label).SetText(underlined, Android.Widget.TextView.BufferType.Spannable);
                ResetView(label);
                // The size comes from the shared Layout constants scaled by the tab, so link
                // labels match the tab's scale.
                SetSize((Android.Views.View)label, tab.ScaleWidth(Layout.LinkLabelWidth), tab.ScaleHeight(Layout.LinkLabelHeight));
                // The click handler is attached only when one is given. Otherwise the label looks
                // like a link but does nothing when tapped.
                if (onClick != null)
                {
                    ((Android.Views.View)label).Click += onClick;
                }
                return label;
            }
            return null;
        }

        internal static nornedex.General.Forms.GradientPrimaryNuggetLabel CreateGradientLabel(ActivityBase activity, string text, AlertLevel level)
        {
            // The text is given to the constructor and then passed again through InitText before
            // the label is returned.
            nornedex.General.Forms.GradientPrimaryNuggetLabel label = new nornedex.General.Forms.GradientPrimaryNuggetLabel((Android.Content.Context)activity, text, level);
            label.InitText(text);
            return label;
        }

        internal static int GetChildCount(Android.Views.ViewGroup group)
        {
            return group.ChildCount;
        }

        internal static Android.Views.View GetChildView(Android.Views.View view, int index)
        {
            // LinearLayout is itself a ViewGroup, so both branches make the same GetChildAt call.
            // Any view that is not a container returns null.
            if (view is Android.Widget.LinearLayout)
            {
                return ((Android.Widget.LinearLayout)view).GetChildAt(index);
            }
            else if (view is Android.Views.ViewGroup)
            {
                return ((Android.Views.ViewGroup)view).GetChildAt(index);
            }
            return null;
        }

        public static TimePickerView CreateContextMenu(ControlNode node)
        {
            // The picker is created on the node's owner form host with no further setup.
            return new TimePickerView(node.OwnerForm.Host);
        }
    }
}
