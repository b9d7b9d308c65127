using Theme;
using Xunit;

namespace Tests.Theme
{
    public class ColorPaletteTests
    {
        [Fact]
        public void ParseReadsRgbText()
        {
            Assert.Equal(ColorPalette.BlushColor.ToArgb(), ColorPalette.Parse("#FFCCCC").ToArgb());
        }
    }
}
