using Android.Graphics;
using Android.Views;
using Annotation;
using nornedex.Android.UI;

namespace Tests.Annotation
{
    /// <summary>A device screen with a photo fitted on it, and fingers on that screen.</summary>
    static class Screen
    {
        /// <summary>
        /// The image view as the scribble screen sets it up in a 1000x800 activity: a 2000x1000 photo, the toolbar,
        /// and one draw, which fits the photo at scale 0.5 in the top-left corner.
        /// </summary>
        public static TouchableImageView FittedPhoto(JobMode jobMode = JobMode.Standard)
        {
            ActivityBase activity = new ActivityBase();
            activity.Resources.DisplayMetrics.WidthPixels = 1000;
            activity.Resources.DisplayMetrics.HeightPixels = 800;
            activity.Resources.DisplayMetrics.Density = 2f;
            TouchableImageView view = new TouchableImageView(activity, jobMode);
            view.Layout(0, 0, 1000, 800);
            Bitmap photo = Bitmap.CreateBitmap(2000, 1000, Bitmap.Config.Argb8888);
            view.OriginalBitmapWidth = photo.Width;
            view.OriginalBitmapHeight = photo.Height;
            view.SetBaseImage(photo);
            view.SetZoomMode();
            view.Draw(new Canvas());
            return view;
        }

        public static bool Touch(View view, MotionEventActions action, float x, float y)
        {
            return view.OnTouchEvent(MotionEvent.Obtain(0, 0, action, x, y, 0));
        }

        public static void Tap(View view, float x, float y)
        {
            Touch(view, MotionEventActions.Down, x, y);
            Touch(view, MotionEventActions.Up, x, y);
        }

        public static void Stroke(View view, params (float x, float y)[] points)
        {
            Touch(view, MotionEventActions.Down, points[0].x, points[0].y);
            for (int i = 1; i < points.Length; i++)
            {
                Touch(view, MotionEventActions.Move, points[i].x, points[i].y);
            }
            Touch(view, MotionEventActions.Up, points[points.Length - 1].x, points[points.Length - 1].y);
        }

        /// <summary>Two fingers on one line through y, spread from spans[0] to each later span about x.</summary>
        public static void Pinch(View view, float x, float y, params float[] spans)
        {
            Touch(view, MotionEventActions.Down, x - spans[0] / 2, y);
            Fingers(view, MotionEventActions.PointerDown | (MotionEventActions)(1 << 8), x, y, spans[0]);
            foreach (float span in spans)
            {
                Fingers(view, MotionEventActions.Move, x, y, span);
            }
            float last = spans[spans.Length - 1];
            Fingers(view, MotionEventActions.PointerUp, x, y, last);
            Touch(view, MotionEventActions.Up, x + last / 2, y);
        }

        static void Fingers(View view, MotionEventActions action, float x, float y, float span)
        {
            MotionEvent.PointerCoords[] coords =
            {
                new MotionEvent.PointerCoords { X = x - span / 2, Y = y },
                new MotionEvent.PointerCoords { X = x + span / 2, Y = y },
            };
            view.OnTouchEvent(MotionEvent.Obtain(0, 0, action, 2, new[] { 0, 1 }, coords, 0, 1, 1, 0, 0, 0, 0));
        }

        /// <summary>Scale x, scale y, translate x, translate y of the view's matrix.</summary>
        public static float[] Matrix(TouchableImageView view)
        {
            float[] m = new float[9];
            view.ImageMatrix.GetValues(m);
            return new[] { m[0], m[4], m[2], m[5] };
        }
    }
}
