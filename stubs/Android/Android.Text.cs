// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
namespace Android.Text
{
    public class TextPaint : Android.Graphics.Paint
    {
    }

    public abstract class Layout : Java.Lang.Object
    {
        public sealed class Alignment : Java.Lang.Object
        {
            public static readonly Alignment AlignNormal = new Alignment();
        }
    }

    /// <summary>Text laid out to a width; there are no fonts here, so it has no height.</summary>
    public class StaticLayout : Layout
    {
        public StaticLayout(string source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad)
        {
            Width = width;
        }

        public int Width { get; }
        public int Height => 0;
    }
}
