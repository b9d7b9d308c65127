// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        /// <summary>Told when the drawable wants to be drawn again: the view showing it.</summary>
        public interface ICallback : Android.Runtime.IJavaObject
        {
        }

        ICallback callback;

        public virtual int Alpha { get; set; } = 255;
        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;
        public Rect Bounds { get; set; } = new Rect();

        public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);

        public void SetCallback(ICallback cb) => callback = cb;

        public virtual void Draw(Canvas canvas)
        {
        }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) : this(bitmap)
        {
        }

        public Bitmap Bitmap { get; }
        public override int IntrinsicWidth => Bitmap == null ? -1 : Bitmap.Width;
        public override int IntrinsicHeight => Bitmap == null ? -1 : Bitmap.Height;
    }

    /// <summary>A plain colour, as a view's background holds it.</summary>
    public class ColorDrawable : Drawable
    {
        readonly Color color;

        public ColorDrawable(Color color)
        {
            this.color = color;
        }
    }
}
