/*
 * A ScrollView that can be frozen: while TouchLocked is true, both touch overrides return false,
 * so the view neither takes touches from its children nor scrolls.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android;

namespace Annotation
{
	public class FormLayout : ScrollView
	{
		private bool touchLocked;

		public FormLayout(Context context) : base(context)
		{
		}

		public bool TouchLocked
		{
			get
			{
				return this.touchLocked;
			}
			set
			{
				this.touchLocked = value;
			}
		}

		/// <summary>
		/// The short-circuit stops the base scroll logic from running at all while the view is
		/// locked.
		/// </summary>
		public override bool OnInterceptTouchEvent(MotionEvent e)
		{
			return !this.touchLocked && base.OnInterceptTouchEvent(e);
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			return !this.touchLocked && base.OnTouchEvent(e);
		}
	}
}
