using Android.Media;
using App;
using Xunit;

namespace Tests.App
{
    /// <summary>How a photo's EXIF orientation decides the turn that makes it upright before it is stored.</summary>
    public class ExifRotationTests
    {
        [Fact]
        public void Only_a_plain_quarter_half_or_three_quarter_turn_asks_for_a_rotation()
        {
            Assert.Equal(LegacyCode.LegacyA1, ExifRotation.ParseOrientation(ExifInterface.OrientationRotate90));
            Assert.Equal(LegacyCode.LegacyA2, ExifRotation.ParseOrientation(ExifInterface.OrientationRotate180));
            Assert.Equal(LegacyCode.LegacyA3, ExifRotation.ParseOrientation(ExifInterface.OrientationRotate270));
            foreach (int unturned in new[] { ExifInterface.OrientationNormal, ExifInterface.OrientationFlipHorizontal, ExifInterface.OrientationTransverse, 0 })
            {
                Assert.Equal(LegacyCode.LegacyA0, ExifRotation.ParseOrientation(unturned));
            }
        }
    }
}
