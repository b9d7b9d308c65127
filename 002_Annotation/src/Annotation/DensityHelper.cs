/*
 * Converts a fixed 50 dp base size into pixels for the current screen, scaled by magicPadding, and
 * can apply that size as a view's minimum width, minimum height, or both.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Annotation
{
    public class DensityHelper
    {
        public static void ScaleToDensity(View view, bool forceMinWidth, bool forceMinHieight, float magicPadding)
        {
            // A null view is ignored and nothing is set.
            if (view != null)
            {
                // With a density of 2.0 and magicPadding 1.5, 50 dp becomes 100 px and then 150
                // px.
                int minSize = ToPixels(view.Context, magicPadding);
                if (forceMinHieight)
                {
                    view.SetMinimumHeight(minSize);
                }
                if (forceMinWidth)
                {
                    view.SetMinimumWidth(minSize);
                }
            }
        }
        //------------------------------------------------------------------------------------------
        public static int ToPixels(Context context, float magicPadding)
        {
            int baseSize = 50;
            // The cast truncates, so any fractional pixel is dropped.
            int size = (int)(TypedValue.ApplyDimension(ComplexUnitType.Dip, baseSize, context.Resources.DisplayMetrics) * magicPadding);
            return size;
        }

    }//end-of-class
}//end-of-namespace
