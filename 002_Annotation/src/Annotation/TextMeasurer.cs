/*
 * Measures text sizes in pixels for views and canvases using Android paint objects. An instance
 * takes its width from a TextView's own Paint and its height from a view. The static canvas and
 * layout helpers instead build a fresh paint whose text size comes from the item's Weight. The
 * Activity and View variants just pass through to the TextView path.
 */
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Annotation
{
    public class TextMeasurer
    {
        private Paint m_paint;

        public TextMeasurer(TextView textView)
        {
            m_paint = textView.Paint;
        }

        public FloatSize Measure(string text, View view)
        {
            // Null text measures as zero width but still reports the view's height.
            if (text == null)
                return new FloatSize(0.0f, view.Height);

            // Height is the view's laid-out height, not the text's height, so it is 0 before
            // layout.
            return new FloatSize(m_paint.MeasureText(text),
                view.Height);
        }

        public static FloatSize MeasureTextView(View view, TextView scoreText, string text)
        {
            TextMeasurer br = new TextMeasurer(scoreText);
            return br.Measure(text, scoreText);
        }

        public static FloatSize MeasureTextViewInActivity(Activity view, TextView scoreText, string text)
        {
            TextMeasurer br = new TextMeasurer(scoreText);
            return br.Measure(text, scoreText);
        }

        public static FloatSize MeasureViewInActivity(Activity view, View scoreText, string text)
        {
            // Views that are not TextViews have no text Paint, so they measure as 0 by 0.
            if (scoreText is TextView)
            {
                return MeasureTextViewInActivity(view, (TextView)scoreText, text);
            }

            return new FloatSize(0, 0);
        }

        public static FloatSize MeasureOnCanvas(Canvas view, string text, ItemInfo itemInfo)
        {
            var paint = new Paint { TextSize = itemInfo.Weight };
            paint.SetStyle(Paint.Style.Stroke);
            Rect bounds = new Rect();
            // GetTextBounds gives the tight box around the glyphs, which can be narrower than the
            // advance width that MeasureText returns.
            paint.GetTextBounds(text, 0, text.Length, bounds); 

            return new FloatSize(bounds.Width(), bounds.Height());
        }

        //--------------------------------------------------------------------------------------
        internal static TextMeasurer ForTextView(TextView view)
        {
            return new TextMeasurer(view);
        }
        //--------------------------------------------------------------------------------------
        public static TextMeasurer ForView(View view)
        {
            // The new TextView carries the default text settings of the view's context, not the
            // passed view's own font size.
            return new TextMeasurer(new TextView(view.Context));
        }
        //--------------------------------------------------------------------------------------
        internal static FloatSize MeasureStaticLayout(string text, ItemInfo itemInfo, int maxWidth)
        {
            Android.Text.TextPaint tp = new Android.Text.TextPaint();
            tp.TextSize = itemInfo.Weight;

            tp.SetStyle(Paint.Style.Stroke);

            // Text wraps at maxWidth with normal alignment, a line spacing multiplier of 1, no
            // extra spacing and no font padding. Width reports maxWidth, while Height grows with
            // the number of wrapped lines.
            Android.Text.StaticLayout sl = new Android.Text.StaticLayout(text, tp, maxWidth, Android.Text.Layout.Alignment.AlignNormal, 1, 0, false);

            return new FloatSize(sl.Width, sl.Height);
        }
    }//end-of-class
}//end-of-namespace
