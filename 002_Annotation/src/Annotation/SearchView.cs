/*
 * Small data holders: a bitmap set with its pixel size, item info made of a label, a weight and a
 * style, a color wrapper, float bounds and points, and a text view that only forwards
 * constructors. The structs copy on assignment, so Origin and Extent on BoundsF return copies.
 * Changing such a copy leaves the stored bounds as they were.
 */
using System;
using Android;
using Android.Graphics;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Collections.ObjectModel;

namespace Annotation
{
	public class BitmapSet
	{
		/// <summary>
		/// This defaults to 0 by 0 until Size is set.
		/// </summary>
		private Dimensions size;

		private Collection<Bitmap> bitmaps;

		public BitmapSet( )
		{
			// The collection starts empty, so Bitmaps is not null unless the setter is given null.
			// The class only holds references and recycles none of the bitmaps.
			this.bitmaps = new Collection<Bitmap>();
		}

		public Dimensions Size
		{
			get
			{
				return this.size;
			}
			set
			{
				this.size = value;
			}
		}

		public Collection<Bitmap> Bitmaps
		{
			get
			{
				return this.bitmaps;
			}
			set
			{
				this.bitmaps = value;
			}
		}
	}

	public class PlaceholderItem
	{
	}

	public class ItemInfo
	{
		private string label;

		private float weight;

		private ItemStyle style;

		/// <summary>
		/// The arguments are stored without checks, so label may be null.
		/// </summary>
		public ItemInfo(string label, float weight, ItemStyle style)
		{
			this.label = label;
			this.weight = weight;
			this.style = style;
		}

		public string Label
		{
			get
			{
				return this.label;
			}
			set
			{
				this.label = value;
			}
		}

		public float Weight
		{
			get
			{
				return this.weight;
			}
			set
			{
				this.weight = value;
			}
		}

		public ItemStyle Style
		{
			get
			{
				return this.style;
			}
			set
			{
				this.style = value;
			}
		}
	}

	public struct NullValue : IDisposable
	{
		private Color color;

		public NullValue( Color color )
		{
			// Dispose below does nothing, so a using block around this value has no effect.
			this.color = color;
		}

		public Color Color
		{
			get
			{
				return this.color;
			}
			set
			{
				this.color = value;
			}
		}

		public void Dispose()
		{
		}
	}

	public struct BoundsF
	{
		private FloatPoint origin;

		private FloatSize extent;

		public BoundsF( float x, float y, float width, float height )
		{
			// x and y become Origin, and width and height become Extent. For example, (10, 20,
			// 100, 50) covers x from 10 to 110 and y from 20 to 70.
			this.origin = new FloatPoint( x, y );
			this.extent = new FloatSize( width, height );
		}

		public FloatPoint Origin
		{
			get
			{
				return  this.origin;
			}
			set
			{
				this.origin = value;
			}
		}

		public FloatSize Extent
		{
			get
			{
				return this.extent;
			}
			set
			{
				this.extent = value;
			}
		}
	}

	public struct FloatPoint
	{
		private float x;

		private float y;

		public FloatPoint( float x, float y )
		{
			this.x = x;
			this.y = y;
		}

		public float X
		{
			get
			{
				return this.x;
			}
			set
			{
				this.x = value;
			}
		}

		public float Y
		{
			get
			{
				return this.y;
			}
			set
			{
				this.y = value;
			}
		}
	}

	/// <summary>
	/// The three constructors mirror TextView's, so the view can be made in code or inflated from
	/// XML with attributes and a default style.
	/// </summary>
	public class StyledTextView : TextView
	{
		public StyledTextView( Context context ) : base(context)
		{
		}

		public StyledTextView( Context context, IAttributeSet attrs ) : base(context, attrs)
		{
		}

		public StyledTextView( Context context, IAttributeSet attrs, int defStyle ) : base(context, attrs, defStyle)
		{
		}
	}
}
