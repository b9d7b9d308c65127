using System;
using Android.Graphics;

namespace Annotation
{
    /// <summary>The colour and width that scribbles are drawn with.</summary>
    public class ScribblePen : IDisposable
    {
        private Color m_color;
        private int m_width;

        public ScribblePen(Color color, int width)
        {
            m_color = color;
            m_width = width;
        }

        public Color Color
        {
            get { return m_color; }
        }

        public int Width
        {
            get { return m_width; }
        }

        public void Dispose()
        {
        }
    }
}
