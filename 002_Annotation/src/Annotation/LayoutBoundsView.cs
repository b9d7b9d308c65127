/*
 * A plain view that stores its own highlight flag, padding values and minimum width, and builds a
 * Bounds rectangle from its current layout position. These properties keep their values in their
 * own fields only; nothing here passes them to the base view.
 */
using Android.Content;
using Android.Graphics;
using Java.Lang;

namespace Annotation
{
	public class LayoutBoundsView : Android.Views.View
	{
		private bool highlighted;

		private int paddingLeft;

		private int paddingTop;

		private int paddingRight;

		private int paddingBottom;

		private int minimumWidth;

		public bool Highlighted
		{
			get
			{
				return this.highlighted;
			}
			set
			{
				this.highlighted = value;
			}
		}

		public int PaddingLeft
		{
			get
			{
				return this.paddingLeft;
			}
			set
			{
				this.paddingLeft = value;
			}
		}

		public int PaddingTop
		{
			get
			{
				return this.paddingTop;
			}
			set
			{
				this.paddingTop = value;
			}
		}

		public int PaddingRight
		{
			get
			{
				return this.paddingRight;
			}
			set
			{
				this.paddingRight = value;
			}
		}

		public int PaddingBottom
		{
			get
			{
				return this.paddingBottom;
			}
			set
			{
				this.paddingBottom = value;
			}
		}

		public int MinimumWidth
		{
			get
			{
				return this.minimumWidth;
			}
			set
			{
				this.minimumWidth = value;
			}
		}

		public Rect Bounds
		{
			get
			{
				// Each read builds a new Rect from the position in the parent given by the last
				// layout. For example, Left 10, Top 20, Right 110 and Bottom 70 give a rectangle
				// 100 wide and 50 high.
				return new Rect(this.Left, this.Top, this.Right, this.Bottom);
			}
			set
			{
			}
		}

		public LayoutBoundsView(Context context) : base(context)
		{
			
		}
	}
}
