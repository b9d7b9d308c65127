using Android.Graphics;
using App;
using Xunit;

namespace Tests.App
{
    /// <summary>
    /// The backgrounds of an audit item's pass, partial and fail choices: green, orange and red made pale, their hue
    /// and saturation kept and the lightness set to 0.9, as the item's background is drawn.
    /// </summary>
    public class ChoiceNuggetColourTests
    {
        static void AssertColour(int a, int r, int g, int b, Color colour) => Assert.Equal((a, r, g, b), ((int)colour.A, (int)colour.R, (int)colour.G, (int)colour.B));

        static Color Pale(Color colour) => ChoiceNugget.AdjustColor(colour.A, colour.GetHue(), colour.GetSaturation(), 0.9f);

        [Fact]
        public void Pass_partial_and_fail_are_pale_green_orange_and_red()
        {
            AssertColour(255, 204, 255, 204, Pale(Color.Green));
            AssertColour(255, 255, 237, 204, Pale(Color.Orange));
            AssertColour(255, 255, 204, 204, Pale(Color.Red));
        }
    }
}
