// Stand-in for the Android platform (Mono.Android): only the types and members the project calls, state kept in fields.
namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public Color(int r, int g, int b) : this(r, g, b, 255)
        {
        }

        public Color(int r, int g, int b, int a)
        {
            argb = (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff);
        }

        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;

        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color Green => new Color(unchecked((int)0xFF008000));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Transparent => new Color(0x00FFFFFF);
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public int ToArgb() => argb;

        public static implicit operator int(Color color) => color.argb;
        public static bool operator ==(Color a, Color b) => a.argb == b.argb;
        public static bool operator !=(Color a, Color b) => a.argb != b.argb;
        public override bool Equals(object obj) => obj is Color other && other.argb == argb;
        public override int GetHashCode() => argb;

        static readonly System.Collections.Generic.Dictionary<string, uint> names = new System.Collections.Generic.Dictionary<string, uint>
        {
            { "black", 0xFF000000 }, { "darkgray", 0xFF444444 }, { "gray", 0xFF888888 }, { "lightgray", 0xFFCCCCCC },
            { "white", 0xFFFFFFFF }, { "red", 0xFFFF0000 }, { "green", 0xFF00FF00 }, { "blue", 0xFF0000FF },
            { "yellow", 0xFFFFFF00 }, { "cyan", 0xFF00FFFF }, { "magenta", 0xFFFF00FF }, { "aqua", 0xFF00FFFF },
            { "fuchsia", 0xFFFF00FF }, { "darkgrey", 0xFF444444 }, { "grey", 0xFF888888 }, { "lightgrey", 0xFFCCCCCC },
            { "lime", 0xFF00FF00 }, { "maroon", 0xFF800000 }, { "navy", 0xFF000080 }, { "olive", 0xFF808000 },
            { "purple", 0xFF800080 }, { "silver", 0xFFC0C0C0 }, { "teal", 0xFF008080 },
        };

        /// <summary>"#RRGGBB", "#AARRGGBB" or one of Android's colour names in any case, as Android parses it.</summary>
        public static Color ParseColor(string colorString)
        {
            if (colorString != null && names.TryGetValue(colorString.ToLowerInvariant(), out uint named))
            {
                return new Color(unchecked((int)named));
            }
            if (colorString == null || !colorString.StartsWith("#") || (colorString.Length != 7 && colorString.Length != 9))
            {
                throw new System.ArgumentException("Unknown color");
            }
            uint value = System.Convert.ToUInt32(colorString.Substring(1), 16);
            if (colorString.Length == 7)
            {
                value |= 0xff000000;
            }
            return new Color(unchecked((int)value));
        }
    }

    /// <summary>A 3x3 matrix in Android's order (scale x, skew x, translate x; skew y, scale y, translate y; perspective).</summary>
    public class Matrix : Java.Lang.Object
    {
        public const int MtransX = 2;
        public const int MtransY = 5;

        readonly float[] m = { 1, 0, 0, 0, 1, 0, 0, 0, 1 };

        public Matrix()
        {
        }

        public Matrix(Matrix src)
        {
            src.GetValues(m);
        }

        public void GetValues(float[] values) => System.Array.Copy(m, values, 9);

        public void SetValues(float[] values) => System.Array.Copy(values, m, 9);

        public void Reset() => SetValues(new float[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 });

        public void SetScale(float sx, float sy) => SetValues(new float[] { sx, 0, 0, 0, sy, 0, 0, 0, 1 });

        /// <summary>Scales about (px, py) after the current transform.</summary>
        public bool PostScale(float sx, float sy, float px, float py)
        {
            PostConcat(new float[] { sx, 0, px - sx * px, 0, sy, py - sy * py, 0, 0, 1 });
            return true;
        }

        public bool PostTranslate(float dx, float dy)
        {
            PostConcat(new float[] { 1, 0, dx, 0, 1, dy, 0, 0, 1 });
            return true;
        }

        void PostConcat(float[] a)
        {
            float[] r = new float[9];
            for (int row = 0; row < 3; row++)
            {
                for (int col = 0; col < 3; col++)
                {
                    r[row * 3 + col] = a[row * 3] * m[col] + a[row * 3 + 1] * m[3 + col] + a[row * 3 + 2] * m[6 + col];
                }
            }
            SetValues(r);
        }

        /// <summary>Sets inverse to the inverse of this matrix; false, leaving it alone, when there is none.</summary>
        public bool Invert(Matrix inverse)
        {
            float det = m[0] * (m[4] * m[8] - m[5] * m[7]) - m[1] * (m[3] * m[8] - m[5] * m[6]) + m[2] * (m[3] * m[7] - m[4] * m[6]);
            if (det == 0)
            {
                return false;
            }
            inverse.SetValues(new float[]
            {
                (m[4] * m[8] - m[5] * m[7]) / det, (m[2] * m[7] - m[1] * m[8]) / det, (m[1] * m[5] - m[2] * m[4]) / det,
                (m[5] * m[6] - m[3] * m[8]) / det, (m[0] * m[8] - m[2] * m[6]) / det, (m[2] * m[3] - m[0] * m[5]) / det,
                (m[3] * m[7] - m[4] * m[6]) / det, (m[1] * m[6] - m[0] * m[7]) / det, (m[0] * m[4] - m[1] * m[3]) / det,
            });
            return true;
        }

        /// <summary>Maps the (x, y) pairs of src into dst.</summary>
        public void MapPoints(float[] dst, float[] src)
        {
            for (int i = 0; i + 1 < src.Length; i += 2)
            {
                float x = src[i], y = src[i + 1];
                float w = m[6] * x + m[7] * y + m[8];
                dst[i] = (m[0] * x + m[1] * y + m[2]) / w;
                dst[i + 1] = (m[3] * x + m[4] * y + m[5]) / w;
            }
        }

        /// <summary>Sets dst to the bounds of the mapped corners of src; true when a rectangle maps to a rectangle.</summary>
        public bool MapRect(RectF dst, RectF src)
        {
            float[] p = { src.Left, src.Top, src.Right, src.Top, src.Left, src.Bottom, src.Right, src.Bottom };
            MapPoints(p, p);
            dst.Left = System.Math.Min(System.Math.Min(p[0], p[2]), System.Math.Min(p[4], p[6]));
            dst.Top = System.Math.Min(System.Math.Min(p[1], p[3]), System.Math.Min(p[5], p[7]));
            dst.Right = System.Math.Max(System.Math.Max(p[0], p[2]), System.Math.Max(p[4], p[6]));
            dst.Bottom = System.Math.Max(System.Math.Max(p[1], p[3]), System.Math.Max(p[5], p[7]));
            return m[6] == 0 && m[7] == 0 && ((m[1] == 0 && m[3] == 0) || (m[0] == 0 && m[4] == 0));
        }

        public override bool Equals(object obj)
        {
            Matrix other = obj as Matrix;
            return other != null && System.Linq.Enumerable.SequenceEqual(m, other.m);
        }

        public override int GetHashCode() => m[0].GetHashCode() ^ m[2].GetHashCode() ^ m[5].GetHashCode();
    }

    public class Rect : Java.Lang.Object
    {
        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom)
        {
            Set(left, top, right, bottom);
        }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        public void Set(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
        public int CenterX() => (Left + Right) >> 1;
        public int CenterY() => (Top + Bottom) >> 1;

        /// <summary>As on Android: left and top edges inside, right and bottom outside, and an empty rectangle holds nothing.</summary>
        public bool Contains(int x, int y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;
    }

    public class RectF : Java.Lang.Object
    {
        public RectF()
        {
        }

        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public RectF(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom)
        {
        }

        public RectF(RectF r) : this(r.Left, r.Top, r.Right, r.Bottom)
        {
        }

        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }

        public float Width() => Right - Left;
        public float Height() => Bottom - Top;
        public float CenterX() => (Left + Right) * 0.5f;
        public float CenterY() => (Top + Bottom) * 0.5f;

        public bool Contains(float x, float y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;

        /// <summary>Sets dst to this rectangle with each edge rounded to the nearest integer.</summary>
        public void Round(Rect dst)
        {
            dst.Set(RoundOf(Left), RoundOf(Top), RoundOf(Right), RoundOf(Bottom));
        }

        static int RoundOf(float value) => (int)System.Math.Floor(value + 0.5f);
    }

    /// <summary>A bitmap's size and pixels (ARGB ints; Alpha8 keeps the alpha only). Nothing is drawn into it.</summary>
    public sealed class Bitmap : Java.Lang.Object
    {
        public sealed class Config : Java.Lang.Object
        {
            public static readonly Config Alpha8 = new Config();
            public static readonly Config Rgb565 = new Config();
            public static readonly Config Argb8888 = new Config();
        }

        readonly int[] pixels;
        readonly Config config;

        Bitmap(int width, int height, Config config)
        {
            Width = width;
            Height = height;
            this.config = config;
            pixels = new int[width * height];
        }

        public int Width { get; }
        public int Height { get; }
        public bool IsRecycled { get; private set; }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
            {
                throw new System.ArgumentException("width and height must be > 0");
            }
            return new Bitmap(width, height, config);
        }

        int Index(int x, int y)
        {
            if (x < 0 || x >= Width || y < 0 || y >= Height)
            {
                throw new System.ArgumentException("x and y must be inside the bitmap");
            }
            return y * Width + x;
        }

        int Stored(int color) => config == Config.Alpha8 ? color & unchecked((int)0xFF000000) : color;

        public int GetPixel(int x, int y) => pixels[Index(x, y)];

        public void SetPixel(int x, int y, int color) => pixels[Index(x, y)] = Stored(color);

        public void EraseColor(int color) => System.Array.Fill(pixels, Stored(color));

        public Bitmap Copy(Config config, bool isMutable)
        {
            Bitmap copy = new Bitmap(Width, Height, config);
            for (int i = 0; i < pixels.Length; i++)
            {
                copy.pixels[i] = copy.Stored(pixels[i]);
            }
            return copy;
        }

        public void Recycle() => IsRecycled = true;
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// The image of a drawable resource, at the size its PNG file gives (its pixels are left blank); null when
        /// the id names no image, as on Android.
        /// </summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
        {
            using (System.IO.Stream stream = Android.Content.Res.Resources.Open(id))
            {
                byte[] header = new byte[24];
                if (stream == null || stream.Read(header, 0, 24) != 24 || header[1] != 'P' || header[2] != 'N' || header[3] != 'G')
                {
                    return null;
                }
                int width = header[16] << 24 | header[17] << 16 | header[18] << 8 | header[19];
                int height = header[20] << 24 | header[21] << 16 | header[22] << 8 | header[23];
                return Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            }
        }
    }

    /// <summary>Takes the drawing calls and draws nothing.</summary>
    public class Canvas : Java.Lang.Object
    {
        public Canvas()
        {
        }

        public Canvas(Bitmap bitmap)
        {
        }

        public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint)
        {
        }

        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
        }

        public void DrawBitmap(Bitmap bitmap, Rect src, RectF dst, Paint paint)
        {
        }

        public void DrawCircle(float cx, float cy, float radius, Paint paint)
        {
        }

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
        {
        }

        public void DrawPaint(Paint paint)
        {
        }

        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
        {
        }

        public void DrawText(string text, float x, float y, Paint paint)
        {
        }

        public int Save() => 1;

        public void Restore()
        {
        }

        public void Rotate(float degrees, float px, float py)
        {
        }
    }

    [System.Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
    }

    /// <summary>Holds the paint's settings. There are no fonts here, so text has no extent.</summary>
    public class Paint : Java.Lang.Object
    {
        public sealed class Style : Java.Lang.Object
        {
            public static readonly Style Fill = new Style();
            public static readonly Style Stroke = new Style();
            public static readonly Style FillAndStroke = new Style();
        }

        Style style = Style.Fill;
        Xfermode xfermode;

        public Color Color { get; set; } = Color.Black;
        public int Alpha
        {
            get => Color.A;
            set => Color = new Color(Color.R, Color.G, Color.B, value);
        }
        public bool AntiAlias { get; set; }
        public PaintFlags Flags { get; set; }
        public float StrokeWidth { get; set; }
        public float TextSize { get; set; } = 12;

        public void SetARGB(int a, int r, int g, int b) => Color = new Color(r, g, b, a);

        public void SetStyle(Style style) => this.style = style;

        public Xfermode SetXfermode(Xfermode xfermode) => this.xfermode = xfermode;

        public void GetTextBounds(string text, int start, int end, Rect bounds) => bounds.Set(0, 0, 0, 0);

        public float MeasureText(string text) => 0;
    }

    public class Xfermode : Java.Lang.Object
    {
    }

    public class AvoidXfermode : Xfermode
    {
        public sealed class Mode : Java.Lang.Object
        {
            public static readonly Mode Target = new Mode();
        }

        public AvoidXfermode(int opColor, int tolerance, Mode mode)
        {
        }
    }
}
