/*
 * The delegate receives the canvas only after the image has been drawn on it, together with the
 * view's width, height and window offset. This lets the caller place annotations on top of the
 * image.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace nornedex.Android.UI
{
	/// <summary>
	/// ImageView that lets a handler draw over the image after it has been drawn
	/// </summary>
	public class OverdrawableImageView : ImageView
	{
		private Annotation.DrawHandler m_drawHandler;

		//--------------------------------------------------------------------------------------
		public OverdrawableImageView(Context context)
			: base(context)
		{
		}
		//--------------------------------------------------------------------------------------
		public OverdrawableImageView(Context context, IAttributeSet atts)
			: base(context, atts)
		{
		}
		//--------------------------------------------------------------------------------------
		public void SetDrawHandler(Annotation.DrawHandler handler)
		{
			// Passing null turns the overlay off. A change appears only on the next redraw,
			// because nothing here invalidates the view.
			m_drawHandler = handler;
		}
		//--------------------------------------------------------------------------------------
		void InfoLog(String text)
		{
			// Writes an info-level log entry under a fixed tag.
			global::Android.Util.Log.Info("birdingjournal", text);
		}
		
		//--------------------------------------------------------------------------------------
		protected override void OnDraw(Canvas canvas)
		{
			// Drawing the image first puts whatever the handler paints on top of it.
			base.OnDraw(canvas);		
			if (m_drawHandler != null)
			{
				int[] location = new int[2];
				// Fills location with the x and then y offset of the view's top-left corner within
				// its window.
				this.GetLocationInWindow(location);
				m_drawHandler(canvas, this.Width, this.Height, location[0], location[1]);
			}
		}

	}//end-of-class
}//end-of-namespace
