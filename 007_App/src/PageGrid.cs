/*
 * A grid view that holds everything PageAdapter draws: two bitmap sets, parallel title, subtitle
 * and highlight collections, item ids, a source activity and the column count. The constructor
 * sizes the grid, sets up its columns and then attaches a PageAdapter bound to itself. Items are
 * appended in index order through AddItem, and ClearLists or ClearItems drop the collections so a
 * new set can be built.
 */
using System.Collections.ObjectModel;
using Android.Content;
using Android.Widget;
using Android.Graphics;
using Android.Views;
using Annotation;


namespace App
{
    public class PageGrid : CheckableGridView
    {
        public PageGrid(Context context, int columns, TabNode node)
            : base(context, node)
        {
            this.LayoutParameters = new AbsListView.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            // Columns are configured before the adapter is attached, since the adapter reads
            // ColumnCount to choose each cell's layout.
            this.ConfigureColumns(context, columns);
            this.Adapter = new PageAdapter(this);
        }

        public BitmapSet Thumbnails
        {
            get
            {
                return thumbnails;
            }
            set
            {
                thumbnails = value;
            }
        }

        public BitmapSet Previews
        {
            get
            {
                return previews;
            }
            set
            {
                previews = value;
            }
        }

        public ActivityBase Source
        {
            get
            {
                return source;
            }
            set
            {
                source = value;
            }
        }

        private BitmapSet thumbnails;
        private BitmapSet previews;
        private ActivityBase source;
        /// <summary>
        /// Null until the first AddItem call and again after ClearLists or ClearItems; there is no
        /// setter.
        /// </summary>
        public Collection<string> Titles
        {
            get
            {
                return titles;
            }
        }

        public Collection<string> Subtitles
        {
            get
            {
                return subtitles;
            }
        }

        public Collection<int> ItemIds
        {
            get
            {
                return itemIds;
            }
            set
            {
                itemIds = value;
            }
        }

        public Collection<bool> Highlights
        {
            get
            {
                return highlights;
            }
            set
            {
                highlights = value;
            }
        }

        public int ColumnCount
        {
            get
            {
                return columnCount;
            }
        }

        public void ConfigureColumns(Context context, int columns)
        {
            this.columnCount = columns;
            this.SetNumColumns(columns);
            // The context must be an Activity, and each column gets an equal share of the display
            // width: a 1080-pixel display with 3 columns gives 360, while a columns value of zero
            // throws DivideByZeroException.
            this.SetColumnWidth(((Android.App.Activity)context).WindowManager.DefaultDisplay.Width / columns);
            this.SetHorizontalSpacing(5);
            this.StretchMode = StretchMode.SpacingWidthUniform;
        }

        /// <summary>
        /// Keeps the bitmap sets, source and adapter, so only the text, id and highlight data are
        /// reset.
        /// </summary>
        public void ClearLists()
        {
            this.titles = null;
            this.subtitles = null;
            this.itemIds = null;
            this.highlights = null;
        }

        public void AddItem(int index, string title, string subtitle, bool highlighted)
        {
            // Creates the three lists together; ItemIds is not created here and is only set
            // through its setter.
            if (this.titles == null)
            {
                this.titles = new Collection<string>();
                this.subtitles = new Collection<string>();
                this.highlights = new Collection<bool>();
            }
            // Appends only when index equals the current count, which keeps the three lists the
            // same length: with two titles stored, AddItem(2, ...) appends while AddItem(1, ...)
            // or AddItem(5, ...) is ignored.
            if (this.titles.Count == index)
            {
                this.titles.Add(title);
                this.subtitles.Add(((subtitle == null) ? "" : subtitle));
                this.highlights.Add(highlighted);
            }
        }

        public override void AddView(View child)
        {
            base.AddView(child);
        }

        /// <summary>
        /// Also clears thumbnails and source and detaches the adapter; Previews and the column
        /// settings are left as they are.
        /// </summary>
        public void ClearItems()
        {
            this.thumbnails = null;
            this.source = null;
            this.titles = null;
            this.subtitles = null;
            this.itemIds = null;
            this.highlights = null;
            if (this.Adapter != null)
            {
                this.Adapter = null;
            }
        }

        private Collection<string> titles;
        private Collection<string> subtitles;
        private Collection<int> itemIds;
        private Collection<bool> highlights;
        private int columnCount;
    }
}
