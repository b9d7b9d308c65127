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

        public int ToArgb() => argb;

        /// <summary>"#RRGGBB" or "#AARRGGBB", as Android parses it.</summary>
        public static Color ParseColor(string colorString)
        {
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
}
