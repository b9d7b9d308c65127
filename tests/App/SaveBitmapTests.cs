using System;
using System.IO;
using Android.Graphics;
using App;
using Xunit;

namespace Tests.App
{
    /// <summary>
    /// A bitmap saved where a file already stands (a signature saved again) takes that file's place.
    /// </summary>
    public class SaveBitmapTests
    {
        [Fact]
        public void A_bitmap_saved_over_an_old_file_replaces_it()
        {
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            byte[] old = { 1, 2, 3 };
            File.WriteAllBytes(path, old);
            try
            {
                ViewHelpers.SaveBitmap(Bitmap.CreateBitmap(4, 4, Bitmap.Config.Argb8888), path);

                Assert.NotEqual(old, File.ReadAllBytes(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
