/*
 * Builds ActionButton views that hold an image, from a named image file, a byte array, a memory
 * stream or a ready bitmap, and draws placeholder bitmaps with centred text for when decoding
 * fails. The named-image path first looks in the activity's BitmapCache under the images directory
 * plus the name. On a miss it asks ConfiguredApplication.LoadCachedImage. When a bitmap is found,
 * it sizes the view to fit the screen width and attaches nudge and click handlers. The byte and
 * stream paths decode a sampled bitmap at the requested size and put a red-text placeholder in its
 * place when decoding throws. The CreatePlaceholderBitmap overloads fill in defaults before
 * reaching the full drawing method.
 */
using System;
using System.IO;
using Android.Graphics;
using Android.Views;
using Annotation;
namespace App {
	public class ImageViewFactory {
			/// <summary>
			/// Public and not readonly, so any code can change these values for every later reader.
			/// </summary>
			public static int DefaultThumbnailWidth = 128;
			public static int DefaultThumbnailHeight = 128;
        public static ActionButton CreateImageView(
            LocationActivity activity,
            Android.Views.View parent,
            string imageName,
            bool fromApplication) {
            return CreateImageView(
                activity,
                parent,
                imageName,
                null,
                fromApplication);
        }

        public static ActionButton CreateImageView(
            LocationActivity activity,
            Android.Views.View parent,
            string imageName,
            System.EventHandler onClick,
            bool fromApplication) {
            // The holder is created before the try block, so a view is returned even when loading
            // or sizing throws partway through.
            ActionButton e = ViewHelpers.CreateContextHolder(
                parent);
            try {
                Android.Graphics.Bitmap h = null;
                // The cache key is the full path under the images directory, while LoadCachedImage
                // below gets only the bare name; a bitmap loaded here is not written back into
                // BitmapCache.
                if (activity.BitmapCache.ContainsKey(System.IO.Path.Combine(
                    nornedex.General.Utilities.Misc.GetImagesDirectory(), imageName))) {
                    h = activity.BitmapCache[System.IO.Path.Combine(
                        nornedex.General.Utilities.Misc.GetImagesDirectory(), imageName)];
                } else {
                    h = nornedex.General.Forms.ConfiguredApplication.Instance.LoadCachedImage(
                        activity,
                        fromApplication,
                        imageName,
                        true);
                }
                // Tab configuration runs whether or not a bitmap was found, so a view with no
                // image is still configured.
                ViewHelpers.ConfigureTab(
                    e,
                    parent);
                // h may be null here; when it is, the block below is skipped and the view gets no
                // size and no handlers.
                ViewHelpers.SetImageBitmapIfPresent(
                    e,
                    h);
                if (h != null) {
                    ViewHelpers.ApplyReportItem(
						e);
                    Dimensions v = ViewHelpers.GetSize(
                        h);
                    // The view may be at most the activity width minus 10. For example, with a
                    // width of 720 and an 800-wide bitmap, the limit is 710. The view becomes 710
                    // by 710: the height is set to the same limit, not scaled from the bitmap's
                    // aspect ratio.
                    if (v.Width > ViewHelpers.GetWidth(
                        activity) - 10) {
                        v = new Dimensions(
                            ViewHelpers.GetWidth(
                                activity) - 10,
                            ViewHelpers.GetWidth(
                                activity) - 10);
                    }
                    ViewHelpers.ApplyMinimumSize(
                        e,
                        v);
                    ViewHelpers.ApplyViewSize(
                        e);
                    // Two view events are wired to move the button one pixel right and one pixel
                    // left.
                    ViewHelpers.ConnectViews(
                        e,
						new ViewEventHandler(NudgeRight));
                    ViewHelpers.LinkViews(
                        e,
						new ViewEventHandler(NudgeLeft));
                    // OnClickFirst is registered before the caller's handler and OnClickLast after
                    // it. The clickable background is applied only when the caller supplies a
                    // handler.
                    ViewHelpers.AttachClickHandler(
						e, new System.EventHandler(OnClickFirst));
                    if (onClick != null) {
                        ViewHelpers.AttachClickHandler(
                            e,
                            onClick);
                        ViewHelpers.SetClickableBackground(
                            e);
                    }
                    ViewHelpers.AttachClickHandler(
						e, new System.EventHandler(OnClickLast));
                }
            } catch (System.Exception) {
            }
            return e;
        }

        private static void OnClickFirst(object sender, System.EventArgs args) {
            ViewHelpers.DoNothingFirst();
        }

        private static void OnClickLast(object sender, System.EventArgs args) {
            ViewHelpers.DoNothingSecond();
        }

        /// <summary>
        /// The IntPoint argument is ignored, and the move is always exactly one pixel.
        /// </summary>
        public static void NudgeRight(object sender, IntPoint args) {
            MoveViewBy(sender, 1);
        }

        public static void NudgeLeft(object sender, IntPoint args) {
            MoveViewBy(sender, -1);
        }

        /// <summary>
        /// Shifts the view horizontally by offset pixels and keeps Top unchanged; for example, Left
        /// 40 with offset -1 gives 39.
        /// </summary>
        public static void MoveViewBy(
            object sender,
            int offset) {
            // A sender that is not an ActionButton is silently ignored.
            ActionButton e = sender as ActionButton;
            if (e != null) {
                ViewHelpers.SetPosition(
                    (Android.Views.View)e,
                    ((Android.Views.View)e).Left + offset,
                    ((Android.Views.View)e).Top);
            }
        }

        public static void LoadImageInto(
            LocationActivity activity,
            ActionButton button,
            string imageName) {
            // Defaults fromApplication to false, unlike CreateImageView, where the caller must
            // choose.
            LoadImageInto(
                activity,
                button,
                imageName,
                false);
        }

        public static void LoadImageInto(
            LocationActivity activity,
            ActionButton button,
            string imageName,
            bool fromApplication) {
            // Clearing the old bitmap first means an empty name or a failed load never leaves the
            // previous image showing.
            ViewHelpers.SetImageBitmapIfPresent(
                button,
                null);
            // An empty or null name, or a load that returns null, hides the button instead of
            // showing a blank one.
            if (!string.IsNullOrEmpty(imageName)) {
                Android.Graphics.Bitmap e = nornedex.General.Forms.ConfiguredApplication.Instance.LoadCachedImage(
                    activity,
                    fromApplication,
                    imageName,
                    true);
                if (e != null) {
                    ViewHelpers.SetImageBitmapIfPresent(
                        button,
                        e);
                    ViewHelpers.SetViewVisible(
                        (Android.Views.View)button,
                        true);
                } else {
                    ViewHelpers.SetViewVisible(
                        (Android.Views.View)button,
                        false);
                }
            } else {
                ViewHelpers.SetViewVisible(
                    (Android.Views.View)button,
                    false);
            }
        }

        /// <summary>
        /// Unlike CreateImageView, this path attaches the caller's handler directly to Click and
        /// adds no nudge handlers. It sets the view to exactly width by height, with no
        /// screen-width clamp.
        /// </summary>
        internal static ActionButton CreateImageViewFromBytes(
            Android.Views.View parent,
            byte[] imageData,
            System.EventHandler onClick,
            int width,
            int height) {
            ActionButton e = ViewHelpers.CreateContextHolder(
                parent);
            // The image is set and sized before tab configuration here, which is the reverse of
            // the order in CreateImageView.
            DecodeAndSetImage(
                e,
                imageData,
                width,
                height,
                parent);
            ViewHelpers.ConfigureTab(
                e,
                parent);
            if (onClick != null) {
                e.Click += onClick;
            }
            return e;
        }

        /// <summary>
        /// Same as CreateImageViewFromBytes, except the bitmap is already decoded, so no
        /// placeholder is ever substituted.
        /// </summary>
        internal static ActionButton CreateImageViewFromBitmap(
            Android.Views.View parent,
            Android.Graphics.Bitmap bitmap,
            System.EventHandler onClick,
            int width,
            int height) {
            ActionButton e = ViewHelpers.CreateContextHolder(
                parent);
            SetImage(
                e,
                bitmap,
                width,
                height,
                parent);
            ViewHelpers.ConfigureTab(
                e,
                parent);
            if (onClick != null) {
                e.Click += onClick;
            }
            return e;
        }

        internal static void DecodeAndSetImage(
            ActionButton button,
            byte[] imageData,
            int width,
            int height,
            Android.Views.View parent) {
            // e stays null when decoding throws and parent is null, and SetImage then receives a
            // null bitmap.
            Android.Graphics.Bitmap e = null;
            try {
                e = ViewHelpers.DecodeSampledBitmap(
                    imageData,
                    width,
                    height);
            } catch (System.Exception) {
                // A placeholder needs parent because CreatePlaceholderBitmap reads view.Resources.
                // The three-argument overload gives a 50 by 50 bitmap, although the view is still
                // sized to width by height.
                if (parent != null) {
                    e = CreatePlaceholderBitmap(
                        StringDecoder.DecodeString(
                            102738),
                        parent,
                        Android.Graphics.Color.Red);
                }
            }
            SetImage(
                button,
                e,
                width,
                height,
                parent);
        }

        /// <summary>
        /// Shared by the byte and bitmap paths. It sets the bitmap, clears the report item and
        /// fixes the view size, and parent is not used.
        /// </summary>
        internal static void SetImage(
            ActionButton button,
            Android.Graphics.Bitmap bitmap,
            int width,
            int height,
            Android.Views.View parent) {
            ViewHelpers.SetImageBitmapIfPresent(
                button,
                bitmap);
            ViewHelpers.ClearReportItem(
                button);
            ViewHelpers.SetSize(
                button,
                width,
                height);
        }

        internal static ActionButton CreateImageViewFromStream(
            Android.Views.View parent,
            System.IO.MemoryStream imageStream,
            System.EventHandler onClick,
            int width,
            int height) {
            ActionButton e = ViewHelpers.CreateContextHolder(
                parent);
            // The view is sized to width by height whatever the decoded bitmap's own dimensions
            // are.
            Android.Graphics.Bitmap h = null;
            try {
                h = ViewHelpers.DecodeSampledBitmap(
                    imageStream,
                    width,
                    height);
            } catch (System.Exception) {
                // Unlike DecodeAndSetImage, the placeholder here is drawn at the requested width
                // and height, and parent is not checked for null first.
                h = CreatePlaceholderBitmap(
                    StringDecoder.DecodeString(
                        102738),
                    parent,
                    Android.Graphics.Color.Red,
                    width,
                    height,
                    true);
            }
            ViewHelpers.SetImageBitmapIfPresent(
                e,
                h);
            ViewHelpers.ConfigureTab(
                e,
                parent);
            ViewHelpers.ClearReportItem(
                e);
            ViewHelpers.SetSize(
                e,
                width,
                height);
            if (onClick != null) {
                e.Click += onClick;
            }
            return e;
        }

        /// <summary>
        /// Produces a 50 by 50 bold placeholder.
        /// </summary>
        internal static Android.Graphics.Bitmap CreatePlaceholderBitmap(
            string text,
            Android.Views.View view,
            Android.Graphics.Color textColor) {
            return CreatePlaceholderBitmap(
                text,
                view,
                textColor,
                50,
                50,
                true);
        }

        internal static Android.Graphics.Bitmap CreatePlaceholderBitmap(
            string text,
            Android.Views.View view,
            Android.Graphics.Color textColor,
            int width,
            int height,
            bool bold) {
            // A transparent border, a corner radius of 0 for square corners and a text size of 0
            // mean auto-fit in the full overload.
            return CreatePlaceholderBitmap(
                text,
                view,
                textColor,
                width,
                height,
                bold,
                Color.Transparent,
                0f, 
                0f);
        }

        internal static Android.Graphics.Bitmap CreatePlaceholderBitmap(
            string text,
            Android.Views.View view,
            Android.Graphics.Color textColor,
            int width,
            int height,
            bool bold,
            Android.Graphics.Color borderColor,
            float cornerRadius,
            float textSize) {
            // The returned bitmap is the one the canvas draws into, so all drawing below lands in
            // e.
            Android.Graphics.Bitmap e = ViewHelpers.CreateBlankBitmap(
                width,
                height);
            Android.Graphics.Canvas h = ViewHelpers.CreateCanvas(
                e);
            // The whole area is first filled with a colour from the view's resources, then the
            // border colour is drawn over it.
            using (NullValue v = new NullValue(
                view.Resources.GetColor(
                    2130968631))) {
                ViewHelpers.DrawBorder(
                    h,
                    v,
                    0,
                    0,
                    width,
                    height);
            }
            using (NullValue w = new NullValue(
                borderColor)) {
                // Only an exact 0 selects the square border; any other value, even a tiny one,
                // selects the rounded one.
                if (cornerRadius == 0f) {
                    ViewHelpers.DrawBorder(
                        h,
                        w,
                        0,
                        0,
                        width,
                        height);
                } else {
                    ViewHelpers.DrawRoundedBorder(
                        h,
                        w,
                        0,
                        0,
                        width,
                        height,
                        cornerRadius);
                }
                // The text is fitted with a fixed padding of 5. At the default 50 by 50, the text
                // must measure no more than 45 in each direction.
                DrawCenteredText(
                    h,
                    textColor,
                    view,
                    text,
                    width,
                    height,
                    bold,
                    5,
                    textSize);
            }
            return e;
        }

        public static void DrawCenteredText(
            Android.Graphics.Canvas canvas,
            Android.Graphics.Color textColor,
            Android.Views.View view,
            string text,
            int width,
            int height,
            bool bold,
            int padding,
            float textSize) {
            // The text colour is wrapped in NullValue and released when drawing ends.
            using (NullValue e = new NullValue(
                textColor)) {
                // Only the Label of the activity's style value is used, as the base for each text
                // style built below.
                Annotation.ItemInfo h = ViewHelpers.GetStyleValue(
                    ViewHelpers.GetContextActivity(
                        view));
                // A textSize of 0 means auto-fit, starting from 32.
                float v = 32f;
                if (textSize != 0f) {
                    v = textSize;
                }
                // The first measurement always uses Bold, whatever the bold argument says; only
                // the shrink loop honours it.
                Annotation.ItemInfo w = ViewHelpers.CreateStyleValue(
                    h.Label,
                    v,
                    Annotation.ItemStyle.Bold);
                FloatSize ao = Annotation.TextMeasurer.MeasureOnCanvas(
                    canvas,
                    text,
                    w);
                // Auto-fit lowers the size by 1 and measures again until both dimensions fit
                // within the padding. For example, at 50 by 50 with padding 5, a text 60 wide at
                // size 32 shrinks until its width is at most 45. An explicit textSize is drawn as
                // given, even if it overflows.
                if (textSize == 0f) {
                    while (ao.Width > width - padding ||
                        ao.Height > height - padding) {
                        v--;
                        w = ViewHelpers.CreateStyleValue(
                            h.Label,
                            v,
                            bold ?
                                Annotation.ItemStyle.Bold :
                                Annotation.ItemStyle.Default);
                        ao = Annotation.TextMeasurer.MeasureOnCanvas(
                            canvas,
                            text,
                            w);
                    }
                }
                // Horizontal centring: a 50-wide canvas with text 30 wide gives x = 10.
                float ap = (width -
                    ao.Width) / 2f;
                // y is the text's bottom line, not its top. With height 50 and text height 20, y =
                // 50 - 15 = 35, which leaves 15 above and 15 below.
                float aq = height -
                    (height -
                    ao.Height) / 2f;
                ViewHelpers.DrawLabel(
                    canvas,
                    text,
                    w,
                    e,
                    ap,
                    aq);
            }
        }
    }
}
