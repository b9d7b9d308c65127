/*
 * Supplies the cells of a PageGrid: the item count comes from the grid's thumbnail bitmaps, and
 * each cell is built by inflating a layout chosen by the grid's column count. The cell is then
 * filled from the grid's two bitmap sets and its parallel title, subtitle and highlight
 * collections. GetItem and GetItemId return null and 0 for every position.
 */
using System;
using Android.Views;
using Android.Widget;
using Java.Lang;
using nornedex.General.Forms;
using Annotation;


namespace App
{
    public class PageAdapter : Android.Widget.BaseAdapter
    {
        public PageAdapter(PageGrid grid)
            : base()
        {
            this.grid = grid;
        }

        /// <summary>
        /// Zero while Thumbnails or its Bitmaps is null, so the grid shows no cells until a bitmap
        /// set is assigned; every position below this count is then used as an index into the
        /// grid's other collections.
        /// </summary>
        public override int Count
        {
            get
            {
                if (this.grid.Thumbnails != null)
                {
                    if (this.grid.Thumbnails.Bitmaps != null)
                    {
                        return this.grid.Thumbnails.Bitmaps.Count;
                    }
                }
                return 0;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A two-column grid uses one layout and any other column count uses the other.
            int layoutId = (this.grid.ColumnCount == 2) ? 2131361834 : 2131361833;
            // A fresh layout is inflated on each call and convertView is not reused, so highlight
            // styling from an earlier position cannot carry over.
            LinearLayout itemLayout = Android.Views.LayoutInflater.From(parent.Context).Inflate(layoutId, parent, false) as LinearLayout;
            TextView titleView = itemLayout.FindViewById(2131230829) as TextView;
            TextView descriptionView = itemLayout.FindViewById(2131230830) as TextView;
            ImageView previewImage = itemLayout.FindViewById(2131230831) as ImageView;
            previewImage.SetScaleType(ImageView.ScaleType.FitXy);
            previewImage.SetImageBitmap(this.grid.Thumbnails.Bitmaps[position]);
            DensityHelper.ScaleToDensity(previewImage, true, true, 0.75f);
            // The parent is cast to PageGrid, so this adapter only works inside a PageGrid;
            // unhighlighted cells keep the layout's own background and text colors.
            if (((PageGrid)parent).Highlights[position] == true)
            {
                ViewHelpers.ApplyBackgroundKeepPadding(itemLayout, 2131099776);
                titleView.SetTextColor(itemLayout.Resources.GetColor(2130968633));
                descriptionView.SetTextColor(itemLayout.Resources.GetColor(2130968633));
            }
            titleView.Text = ((PageGrid)parent).Titles[position];
            descriptionView.Text = ((PageGrid)parent).Subtitles[position];
            ImageView infoImage = itemLayout.FindViewById(2131230749) as ImageView;
            infoImage.SetScaleType(ImageView.ScaleType.FitXy);
            infoImage.SetImageBitmap(this.grid.Previews.Bitmaps[position]);
            DensityHelper.ScaleToDensity(infoImage, true, true, 0.75f);
            DensityHelper.ScaleToDensity(itemLayout, false, true, 1.25f);
            return itemLayout;
        }

        public void Release()
        {
        }

        private PageGrid grid;
    }
}
