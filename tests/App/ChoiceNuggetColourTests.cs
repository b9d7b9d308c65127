using Android.Graphics;
using App;
using Xunit;

namespace Tests.App
{
    /// <summary>
    /// The colours an audit item's pass, partial and fail backgrounds are made from: a hue, saturation and
    /// lightness turned into an ARGB colour.
    /// </summary>
    public class ChoiceNuggetColourTests
    {
        static void AssertColour(int a, int r, int g, int b, Color colour) => Assert.Equal((a, r, g, b), ((int)colour.A, (int)colour.R, (int)colour.G, (int)colour.B));

        [Fact]
        public void Each_hue_lands_on_its_channels_and_values_out_of_range_fall_back_to_the_middle()
        {
            AssertColour(255, 204, 255, 204, ChoiceNugget.AdjustColor(255, 120f, 1f, 0.9f));
            AssertColour(255, 255, 204, 204, ChoiceNugget.AdjustColor(255, 0f, 1f, 0.9f));
            AssertColour(200, 204, 204, 255, ChoiceNugget.AdjustColor(200, 240f, 1f, 0.9f));
            AssertColour(255, 255, 204, 204, ChoiceNugget.AdjustColor(255, 360f, 1f, 0.9f));
            AssertColour(255, 102, 102, 102, ChoiceNugget.AdjustColor(255, 120f, 0f, 0.4f));
            AssertColour(127, 64, 191, 191, ChoiceNugget.AdjustColor(300, -5f, 2f, 7f));
        }
    }
}
