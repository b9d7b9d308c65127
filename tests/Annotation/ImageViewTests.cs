using System;
using System.Collections;
using System.IO;
using Android.Graphics;
using Android.Views;
using Annotation;
using nornedex.Android.UI;
using Xunit;

namespace Tests.Annotation
{
    public class ImageViewTests
    {
        [Fact]
        public void A_photo_is_fitted_to_the_view_on_its_first_draw()
        {
            TouchableImageView view = Screen.FittedPhoto();

            // 1000x800 view, 2000x1000 photo: the smaller ratio is the width's.
            Assert.Equal(new[] { 0.5f, 0.5f, 0f, 0f }, Screen.Matrix(view));
            Assert.Equal(0.5f, view.ImageState.Scale);
        }

        [Fact]
        public void Pinching_zooms_between_a_tenth_and_thirty_times_and_dragging_pans_only_as_far_as_the_photo_reaches()
        {
            TouchableImageView view = Screen.FittedPhoto();
            Screen.Stroke(view, (100, 100), (300, 300));
            Assert.Equal(new[] { 0.5f, 0.5f, 0f, 0f }, Screen.Matrix(view));

            Screen.Pinch(view, 500, 400, 200, 400, 800);
            // Doubled about the view's centre while the photo was still no wider than the view.
            Assert.Equal(new[] { 1f, 1f, -500f, -400f }, Screen.Matrix(view));

            Screen.Stroke(view, (100, 100), (900, 700));
            Assert.Equal(new[] { 1f, 1f, 0f, 0f }, Screen.Matrix(view));
            Screen.Stroke(view, (900, 700), (100, 100), (-900, -700));
            // The 2000x1000 photo's far corner stops at the 1000x800 view's.
            Assert.Equal(new[] { 1f, 1f, -1000f, -200f }, Screen.Matrix(view));

            Screen.Pinch(view, 500, 400, 10, 20, 20000);
            Assert.Equal(30f, view.ImageState.Scale);
            Screen.Pinch(view, 500, 400, 800, 900, 1);
            Assert.Equal(0.1f, view.ImageState.Scale);
            Assert.Equal(0.1f, Screen.Matrix(view)[0], 3);
        }

        [Fact]
        public void A_screen_point_maps_back_to_the_photo_point_under_it()
        {
            TouchableImageView view = Screen.FittedPhoto();
            Screen.Pinch(view, 500, 400, 200, 400, 800);

            FloatPoint point = view.GetAbsolutePointF(new FloatPoint(100, 50));
            Assert.Equal(600f, point.X);
            Assert.Equal(450f, point.Y);
            IntPoint rounded = view.GetAbsolutePoint(new FloatPoint(100.7f, 50.9f));
            Assert.Equal(600, rounded.X);
            Assert.Equal(450, rounded.Y);
        }

        [Fact]
        public void A_scribble_is_recorded_in_photo_coordinates_once_the_scribble_button_is_pressed()
        {
            TouchableImageView view = Screen.FittedPhoto();

            Screen.Tap(view, 96, 32);
            Screen.Stroke(view, (100, 100), (200, 150), (300, 200));

            IntPoint[] line = Assert.IsType<IntPoint[]>(Assert.Single(view.GetScribbleLines()));
            Assert.Equal(new[] { (200, 200), (400, 300), (600, 400) }, Array.ConvertAll(line, p => (p.X, p.Y)));
            Assert.Equal(2000, view.GetScribbleDimensions().Width);
        }

        [Fact]
        public void Saved_scribbles_are_read_back_at_the_photo_size()
        {
            TouchableImageView view = Screen.FittedPhoto();

            // Saved against a 1000x500 copy of the photo, which is 2000 wide here.
            view.SetScribbleFromBytes(Scribble(true, 1000, 500, new[] { 10, 20, 30, 40 }), JobMode.Standard, false, 1, -1);

            IntPoint[] line = (IntPoint[])Assert.Single(view.GetScribbleLines());
            Assert.Equal(new[] { (20, 40), (60, 80) }, Array.ConvertAll(line, p => (p.X, p.Y)));
            Assert.Equal(1000, view.GetScribbleDimensions().Height);
            Assert.False(view.Enabled);
        }

        [Fact]
        public void A_tap_on_the_damage_overlay_read_from_its_file_reports_the_colour_and_photo_point_under_it()
        {
            TouchableImageView view = Screen.FittedPhoto();
            // The layer's overlay as the scribble screen reads it: a PNG file, here 300x150 with one green zone.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            BigGustave.PngBuilder png = BigGustave.PngBuilder.Create(300, 150, true);
            png.SetPixel(new BigGustave.Pixel(0, 0xAA, 0, 0xFF, false), 200, 100);
            File.WriteAllBytes(file, png.Save());
            view.Overlay = BitmapFactory.DecodeFile(file, new BitmapFactory.Options { InDither = false, InScaled = false, InPreferredConfig = Bitmap.Config.Argb8888 });
            File.Delete(file);
            view.InTapMode = true;
            (int colour, int x, int y) reported = default;
            view.SetTouchResponder((colour, x, y) => { reported = (colour, x, y); return false; });

            Screen.Tap(view, 100, 50);
            Assert.Equal((0x00AA00, 200, 100), reported);
            // Past the overlay's edge there is no colour.
            Screen.Tap(view, 200, 20);
            Assert.Equal(-1, reported.colour);
        }

        [Fact]
        public void The_toolbar_clears_scribbles_and_switches_scribbling_off()
        {
            TouchableImageView view = Screen.FittedPhoto();
            Screen.Tap(view, 96, 32);
            Screen.Stroke(view, (100, 100), (200, 150));

            Screen.Tap(view, 160, 32);
            Assert.Empty(view.GetScribbleLines());
            Assert.Empty(view.OptionExtenders);

            Screen.Tap(view, 32, 32);
            Screen.Stroke(view, (100, 100), (200, 150));
            Assert.Empty(view.GetScribbleLines());
            Assert.False(view.InScribbleMode);
        }

        [Fact]
        public void Scribbles_stored_without_a_header_are_read_from_the_first_byte_and_an_empty_store_clears_them()
        {
            TouchableImageView view = Screen.FittedPhoto();

            view.SetScribbleFromBytes(Scribble(false, 2000, 1000, new[] { 1, 2, 3, 4, 5, 6 }), JobMode.Standard, false, 1, -1);
            IntPoint[] line = (IntPoint[])Assert.Single(view.GetScribbleLines());
            Assert.Equal(new[] { (1, 2), (3, 4), (5, 6) }, Array.ConvertAll(line, p => (p.X, p.Y)));

            view.SetScribbleFromBytes("", JobMode.Standard, false, 1, -1);
            Assert.Empty(view.GetScribbleLines());
            Assert.Equal(-1, view.GetScribbleDimensions().Width);
        }

        [Fact]
        public void A_collection_draws_damage_red_a_delivery_inspection_green_and_a_form_as_the_settings_say()
        {
            // The job modes the layered results set by template, which the scribble screen hands its view.
            Assert.Equal(Color.Red.ToArgb(), Screen.FittedPhoto(JobMode.Collection).DefaultPenColourARGB);
            Assert.Equal(Color.Green.ToArgb(), Screen.FittedPhoto(JobMode.Inspection).DefaultPenColourARGB);
            TouchableImageView view = Screen.FittedPhoto();
            Assert.Equal(Color.Black.ToArgb(), view.DefaultPenColourARGB);
            System.Xml.XmlDocument settings = new System.Xml.XmlDocument();
            settings.LoadXml("<Scribble DefaultPenColour=\"Blue\" DefaultPenWidth=\"9\" />");
            view.SetGenericDialogLauncher(null, settings.DocumentElement, null);
            Assert.Equal(unchecked((int)0xFF0000FF), view.DefaultPenColourARGB);
        }

        /// <summary>The stored form: "ANDY", version 1 and a pen width 7 when there is a header, then the sizes and one line.</summary>
        internal static string Scribble(bool header, int width, int height, int[] line)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(stream);
                if (header)
                {
                    writer.Write("ANDY".ToCharArray());
                    writer.Write(1);
                    writer.Write(7);
                }
                writer.Write(width);
                writer.Write(height);
                writer.Write(1);
                writer.Write(line.Length / 2);
                foreach (int value in line)
                {
                    writer.Write(value);
                }
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
