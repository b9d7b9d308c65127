// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public virtual int Alpha { get; set; } = 255;
        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;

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
}
