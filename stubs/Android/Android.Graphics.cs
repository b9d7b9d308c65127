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
        public static Color Firebrick => new Color(unchecked((int)0xFFB22222));
        public static Color LightGray => new Color(unchecked((int)0xFFD3D3D3));
        public static Color Orange => new Color(unchecked((int)0xFFFFA500));
        public static Color Yellow => new Color(unchecked((int)0xFFFFFF00));
        public static Color Green => new Color(unchecked((int)0xFF008000));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Transparent => new Color(0x00FFFFFF);
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public int ToArgb() => argb;

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);

        public static int GetRedComponent(int color) => (color >> 16) & 0xff;
        public static int GetGreenComponent(int color) => (color >> 8) & 0xff;
        public static int GetBlueComponent(int color) => color & 0xff;

        /// <summary>The hue in degrees (0-360) of the hue, saturation and lightness model.</summary>
        public float GetHue()
        {
            float r = R / 255f, g = G / 255f, b = B / 255f;
            float max = System.Math.Max(r, System.Math.Max(g, b)), min = System.Math.Min(r, System.Math.Min(g, b));
            if (max == min)
            {
                return 0;
            }
            float delta = max - min;
            float hue = max == r ? (g - b) / delta : max == g ? 2 + (b - r) / delta : 4 + (r - g) / delta;
            hue *= 60;
            return hue < 0 ? hue + 360 : hue;
        }

        /// <summary>The saturation (0-1) of the hue, saturation and lightness model.</summary>
        public float GetSaturation()
        {
            float r = R / 255f, g = G / 255f, b = B / 255f;
            float max = System.Math.Max(r, System.Math.Max(g, b)), min = System.Math.Min(r, System.Math.Min(g, b));
            if (max == min)
            {
                return 0;
            }
            float lightness = (max + min) / 2;
            return lightness <= 0.5f ? (max - min) / (max + min) : (max - min) / (2 - max - min);
        }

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

        /// <summary>Rotates by degrees (clockwise on screen) about the origin after the current transform.</summary>
        public bool PostRotate(float degrees)
        {
            double radians = degrees * System.Math.PI / 180;
            float cos = (float)System.Math.Cos(radians), sin = (float)System.Math.Sin(radians);
            PostConcat(new float[] { cos, -sin, 0, sin, cos, 0, 0, 0, 1 });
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

        public enum CompressFormat
        {
            Jpeg = 0,
            Png = 1,
        }

        public int Width { get; }
        public int Height { get; }
        public bool IsRecycled { get; private set; }

        /// <summary>The bytes of its pixels: 1 a pixel for Alpha8, 2 for Rgb565, 4 for Argb8888.</summary>
        public int ByteCount => Width * Height * (config == Config.Alpha8 ? 1 : config == Config.Rgb565 ? 2 : 4);

        public Config GetConfig() => config;

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
            {
                throw new System.ArgumentException("width and height must be > 0");
            }
            return new Bitmap(width, height, config);
        }

        /// <summary>The bitmap of src's (x, y, width, height) mapped by the matrix: each new pixel takes the source pixel it maps back to.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            RectF bounds = new RectF();
            Matrix matrix = m ?? new Matrix();
            matrix.MapRect(bounds, new RectF(0, 0, width, height));
            Bitmap result = CreateBitmap((int)System.Math.Round(bounds.Width()), (int)System.Math.Round(bounds.Height()), source.config);
            Matrix inverse = new Matrix();
            if (matrix.Invert(inverse))
            {
                float[] point = new float[2];
                for (int row = 0; row < result.Height; row++)
                {
                    for (int col = 0; col < result.Width; col++)
                    {
                        point[0] = col + 0.5f + bounds.Left;
                        point[1] = row + 0.5f + bounds.Top;
                        inverse.MapPoints(point, point);
                        int sx = (int)System.Math.Floor(point[0]), sy = (int)System.Math.Floor(point[1]);
                        if (sx >= 0 && sx < width && sy >= 0 && sy < height)
                        {
                            result.pixels[row * result.Width + col] = source.GetPixel(x + sx, y + sy);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>The bitmap resized to the width and height, each new pixel taking the nearest source pixel.</summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            Bitmap result = CreateBitmap(dstWidth, dstHeight, src.config);
            for (int row = 0; row < dstHeight; row++)
            {
                for (int col = 0; col < dstWidth; col++)
                {
                    result.pixels[row * dstWidth + col] = src.GetPixel(col * src.Width / dstWidth, row * src.Height / dstHeight);
                }
            }
            return result;
        }

        /// <summary>Copies the (x, y, width, height) pixels into pixels from offset, rows stride apart.</summary>
        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (int row = 0; row < height; row++)
            {
                for (int col = 0; col < width; col++)
                {
                    pixels[offset + row * stride + col] = GetPixel(x + col, y + row);
                }
            }
        }

        public void SetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (int row = 0; row < height; row++)
            {
                for (int col = 0; col < width; col++)
                {
                    SetPixel(x + col, y + row, pixels[offset + row * stride + col]);
                }
            }
        }

        /// <summary>The stand-in has no image encoder: nothing is written, and false answers, as Android does when it cannot compress.</summary>
        public bool Compress(CompressFormat format, int quality, System.IO.Stream stream) => false;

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

    /// <summary>
    /// Reads the size from a PNG or JPEG image's header; a PNG's pixels are decoded (BigGustave), a JPEG's are left
    /// blank. An image it cannot read gives null, as on Android.
    /// </summary>
    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public bool InPurgeable { get; set; }
            public bool InScaled { get; set; } = true;
            public bool InDither { get; set; }
            public Bitmap.Config InPreferredConfig { get; set; } = Bitmap.Config.Argb8888;
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
        {
            using (System.IO.Stream stream = Android.Content.Res.Resources.Open(id))
            {
                return stream == null ? null : DecodeStream(stream);
            }
        }

        public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);

        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            try
            {
                using (System.IO.Stream stream = System.IO.File.OpenRead(pathName))
                {
                    return DecodeStream(stream, null, opts);
                }
            }
            catch (System.IO.IOException)
            {
                return null;
            }
            catch (System.UnauthorizedAccessException)
            {
                return null;
            }
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            return DecodeStream(new System.IO.MemoryStream(data, offset, length), null, opts);
        }

        public static Bitmap DecodeStream(System.IO.Stream stream) => DecodeStream(stream, null, null);

        /// <summary>With InJustDecodeBounds only OutWidth and OutHeight are set; InSampleSize divides both sides.</summary>
        public static Bitmap DecodeStream(System.IO.Stream stream, Rect outPadding, Options opts)
        {
            byte[] data;
            using (System.IO.MemoryStream copy = new System.IO.MemoryStream())
            {
                stream.CopyTo(copy);
                data = copy.ToArray();
            }
            if (!ReadSize(data, out int width, out int height))
            {
                if (opts != null)
                {
                    opts.OutWidth = opts.OutHeight = -1;
                }
                return null;
            }
            int sample = opts == null || opts.InSampleSize < 1 ? 1 : opts.InSampleSize;
            width = System.Math.Max(1, width / sample);
            height = System.Math.Max(1, height / sample);
            if (opts != null)
            {
                opts.OutWidth = width;
                opts.OutHeight = height;
                if (opts.InJustDecodeBounds)
                {
                    return null;
                }
            }
            Bitmap bitmap = Bitmap.CreateBitmap(width, height, opts?.InPreferredConfig ?? Bitmap.Config.Argb8888);
            if (data[1] == 'P')
            {
                BigGustave.Png png = BigGustave.Png.Open(data, (BigGustave.IChunkVisitor)null);
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        BigGustave.Pixel pixel = png.GetPixel(x * sample, y * sample);
                        bitmap.SetPixel(x, y, pixel.A << 24 | pixel.R << 16 | pixel.G << 8 | pixel.B);
                    }
                }
            }
            return bitmap;
        }

        static bool ReadSize(byte[] d, out int width, out int height)
        {
            width = height = 0;
            if (d.Length >= 24 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                width = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                height = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return width > 0 && height > 0;
            }
            // JPEG: walk the segments to a start-of-frame marker, which holds the height and then the width.
            for (int i = 2; d.Length > 3 && d[0] == 0xFF && d[1] == 0xD8 && i + 9 < d.Length && d[i] == 0xFF; i += 2 + (d[i + 2] << 8 | d[i + 3]))
            {
                byte marker = d[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = d[i + 5] << 8 | d[i + 6];
                    width = d[i + 7] << 8 | d[i + 8];
                    return width > 0 && height > 0;
                }
            }
            return false;
        }
    }

    /// <summary>Takes the drawing calls and draws nothing.</summary>
    public class Canvas : Java.Lang.Object
    {
        readonly Bitmap bitmap;

        public Canvas()
        {
        }

        public Canvas(Bitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        /// <summary>The size of the bitmap it draws into, 0 without one.</summary>
        public int Width => bitmap?.Width ?? 0;
        public int Height => bitmap?.Height ?? 0;

        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint)
        {
        }

        public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint)
        {
        }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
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

        public void DrawRect(Rect r, Paint paint)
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

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3,
    }

    /// <summary>A font family and style; there are no fonts here, only the names.</summary>
    public class Typeface : Java.Lang.Object
    {
        readonly string family;
        readonly TypefaceStyle style;

        Typeface(string family, TypefaceStyle style)
        {
            this.family = family;
            this.style = style;
        }

        public static Typeface DefaultBold { get; } = new Typeface("sans-serif", TypefaceStyle.Bold);
        public static Typeface Monospace { get; } = new Typeface("monospace", TypefaceStyle.Normal);
        public static Typeface SansSerif { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);
        public static Typeface Serif { get; } = new Typeface("serif", TypefaceStyle.Normal);

        internal static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.family ?? "sans-serif", style);

        /// <summary>The family of that name; null asks for the default one.</summary>
        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName ?? "sans-serif", style);
    }

    public enum Format
    {
        Rgba8888 = 1,
    }

    [System.Flags]
    public enum PaintFlags
    {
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
