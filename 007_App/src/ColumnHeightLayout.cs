/*
 * Makes every view in a row report the tallest height measured so far for that row, using static
 * per-row maxima shared by all instances. Initialize must run first, and each view's index divided
 * by items per row picks its row.
 */
using Android.Content;
using Android.Widget;
using Android.Util;
using Android.Views;

namespace App
{
	/// <summary>
	/// Linear Layout tha assures all rows (same index) have all the same height (highest of them all).
	/// </summary>
	public class ColumnHeightLayout : LinearLayout
    {
		private static int[] _rowMaxHeight;
		private static int _eachRowMax;
		private int _columnIndex;

		public ColumnHeightLayout(Context context) : base(context) 
		{ }

		public ColumnHeightLayout(Context context, IAttributeSet attrs) 
			: base(context, attrs) 
		{}

		public void SetColumnIndex(int  index)
		{
			_columnIndex = index;
		}

		public static void Initialize(int items, int rows)
		{
			_eachRowMax = items;
			_rowMaxHeight = new int[rows];
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

			// With one item per row, or before Initialize, the height from base measuring stays.
			if (_eachRowMax <= 1 || _rowMaxHeight == null) 
				return;

			// Index 5 with 3 items per row gives row 1.
			var currRow = _columnIndex / _eachRowMax;
			var currHeight = this.MeasuredHeight;

			// The stored maximum only grows until Initialize replaces the array.
			if (currHeight > _rowMaxHeight[currRow])
			{
				_rowMaxHeight[currRow] = currHeight;
			}

			this.SetMeasuredDimension(this.MeasuredWidth, _rowMaxHeight[currRow]);
		}
	}
}
