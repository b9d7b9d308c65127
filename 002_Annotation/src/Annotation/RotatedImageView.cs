/*
 * An ImageView that asks an ImageLoader for its picture while it has a loader and no drawable,
 * plus small value structs for points and sizes. Configure stores the loader, the image id and the
 * target size. Attaching, measuring and resizing each try the request again, and detaching hands
 * the view back through Release. The structs are mutable value types, so changing a copy leaves
 * the original as it was.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Android;

namespace Annotation
{
	public class AsyncImageView : ImageView, IDisposable
	{
		private long imageId;

		private ImageLoader loader;

		private int width;

		private int height;

		public AsyncImageView( Context context ) : base(context)
		{
		}

		/// <summary>
		/// This only stores settings and starts no load, so the request waits for the next attach,
		/// measure or size change.
		/// </summary>
		public void Configure(ImageLoader loader, long imageId, int width, int height)
		{
			this.loader = loader;
			this.imageId = imageId;
			this.width = width;
			this.height = height;
		}

		protected override void OnDetachedFromWindow()
		{
			base.OnDetachedFromWindow();
			if (this.loader != null)
			{
				// Release runs after the base detach, even if the view never received an image.
				this.loader.Release(this);
			}
		}

		private void RequestImage()
		{
			// Once any drawable is set, later calls do nothing. This matters because OnMeasure can
			// run many times during layout.
			if (base.Drawable == null && this.loader != null)
			{
				// The arguments are passed with height before width.
				this.loader.Load(this, this.imageId, this.height, this.width);
			}
		}

		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();
			this.RequestImage();
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
			this.RequestImage();
		}

		protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
		{
			base.OnSizeChanged(w, h, oldw, oldh);
			this.RequestImage();
		}
	}

	public struct IntPoint
	{
		private int x;

		private int y;

		public IntPoint(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public int X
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

		public int Y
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

	public struct FloatSize
	{
		private float width;

		private float height;

		public FloatSize(float width, float height)
		{
			this.width = width;
			this.height = height;
		}

		public float Width
		{
			get
			{
				return this.width;
			}
			set
			{
				this.width = value;
			}
		}

		public float Height
		{
			get
			{
				return this.height;
			}
			set
			{
				this.height = value;
			}
		}
	}

	public struct Dimensions
	{
		private int width;

		private int height;

		public Dimensions(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public int Width
		{
			get
			{
				return this.width;
			}
			set
			{
				this.width = value;
			}
		}

		public int Height
		{
			get
			{
				return this.height;
			}
			set
			{
				this.height = value;
			}
		}
	}

	public class NullLayout
	{
	}
}
