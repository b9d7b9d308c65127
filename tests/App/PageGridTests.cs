using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Annotation;
using App;
using Xunit;

namespace Tests.App
{
    /// <summary>
    /// The tile grid of pages that a form's index picker shows, built by ViewHelpers.CreateIndexedPicker as the
    /// picker field does, and its tiles as the grid's adapter draws them.
    /// </summary>
    public class PageGridTests
    {
        static BitmapSet Images(int count)
        {
            BitmapSet set = new BitmapSet();
            for (int i = 0; i < count; i++)
            {
                set.Bitmaps.Add(Bitmap.CreateBitmap(8, 8, Bitmap.Config.Argb8888));
            }
            return set;
        }

        static string Text(View tile, int id) => ((TextView)tile.FindViewById(id)).Text;

        [Fact]
        public void Each_page_gets_a_tile_with_its_title_and_subtitle_and_only_highlighted_ones_are_marked()
        {
            PageGrid grid = ViewHelpers.CreateIndexedPicker(new LocationTabActivity(), 2, null);
            grid.AddItem(0, "Boiler room", "Checked today", true);
            grid.AddItem(2, "Out of order", "", false);
            grid.AddItem(1, "Roof", null, false);
            grid.Thumbnails = Images(2);
            grid.Previews = Images(2);

            Assert.Equal(2, grid.Adapter.Count);
            Assert.Equal(new[] { "Boiler room", "Roof" }, grid.Titles);
            View first = grid.Adapter.GetView(0, null, grid);
            View second = grid.Adapter.GetView(1, null, grid);
            Assert.Equal("Boiler room", Text(first, Resource.Id.page_title));
            Assert.Equal("Checked today", Text(first, Resource.Id.page_description));
            Assert.Equal("Roof", Text(second, Resource.Id.page_title));
            Assert.Equal("", Text(second, Resource.Id.page_description));
            Assert.Same(grid.Thumbnails.Bitmaps[1], ((BitmapDrawable)((ImageView)second.FindViewById(Resource.Id.page_preview)).Drawable).Bitmap);
            Assert.NotNull(first.Background);
            Assert.Null(second.Background);
        }

        [Fact]
        public void A_grid_takes_columns_and_has_no_height_once_its_items_are_cleared()
        {
            PageGrid grid = ViewHelpers.CreateIndexedPicker(new LocationTabActivity(), 2, null);
            grid.AddColumn("text", "20%", "");
            ((CheckableGridView)grid).ClearItems();

            Assert.Single(grid.Columns);
            Assert.Equal(0, grid.TotalHeight);
        }
    }
}
