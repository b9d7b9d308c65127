using System;

namespace App
{
    /// <summary>
    /// The colour and thickness of the pen that signatures, borders and strokes are drawn with.
    /// </summary>
    public class LineStyle : IDisposable
    {
        public LineStyle(Android.Graphics.Color color, float thickness = 1f)
        {
            Color = color;
            Thickness = thickness;
        }

        public Android.Graphics.Color Color { get; private set; }

        public float Thickness { get; private set; }

        public void Dispose()
        {
        }
    }
}
