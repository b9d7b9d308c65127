/*
 * Forwards pinch gestures to a TouchableImageView. It switches the view into zoom mode when a
 * pinch starts and hands each scale step to ScaleOnMeasure.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Annotation
{
    public class ZoomGestureListener : Android.Views.ScaleGestureDetector.SimpleOnScaleGestureListener
    {
        private nornedex.Android.UI.TouchableImageView m_touchableImageview;

        //--------------------------------------------------------------------------------
        public ZoomGestureListener(nornedex.Android.UI.TouchableImageView touchableImageview)
        {
            this.m_touchableImageview = touchableImageview;
        }
        //--------------------------------------------------------------------------------

        public override bool OnScaleBegin(Android.Views.ScaleGestureDetector detector)
        {
            m_touchableImageview.Mode = TouchMode.ZOOM;
            // Returning true lets the detector go on reporting this gesture.
            return true;
        }

        public override bool OnScale(Android.Views.ScaleGestureDetector detector)
        {
            this.m_touchableImageview.ScaleOnMeasure(detector);
            // Returning true marks the step as consumed, so the next scale factor is measured
            // relative to this event.
            return true;
        }
    }//end-of-class
}//end-of-namespace
