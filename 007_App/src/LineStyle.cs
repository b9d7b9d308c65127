using System;
using Android.Graphics;

namespace App
{
    /// <summary>
    /// A pen: the colour and thickness that lines and borders are drawn with.
    /// </summary>
    public class LineStyle : IDisposable
    {
        public Color Color;
        public float Thickness;

        public LineStyle(Color color) : this(color, 1f)
        {
        }

        public LineStyle(Color color, float thickness)
        {
            Color = color;
            Thickness = thickness;
        }

        public void Dispose()
        {
        }
    }
}
