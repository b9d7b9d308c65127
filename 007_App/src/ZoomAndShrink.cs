/*
 * Defines negative integer error codes and a grid adapter that serves a list of prebuilt views to
 * a GridView by position, sizing each view against the parent's width when it is shown.
 */
using System;
using System.Collections.Generic;
using nornedex;
using nornedex.General;
using nornedex.General.Forms;
using Android.Views;
using Android.Widget;

namespace App
{
    internal class ErrorCodes
    {
        public const int InvalidInput = -100;
        public const int InvalidState = -101;
        public const int AccessDenied = -102;
        public const int Timeout = -103;
        public const int NotSupported = -200;
        public const int NotFound = -201;
        public const int Conflict = -202;
        public const int Expired = -203;
        public const int Unknown = -1000;
        public const int Canceled = -1001;
        public const int Failed = -1002;
    }
}

namespace App
{
	/// <summary>
	/// Views must be added through AddView before the grid asks for them. Count reports the list
	/// size, so the positions passed to GetView stay within range.
	/// </summary>
	public class GridItemAdapter: Android.Widget.BaseAdapter
	{
		private Android.Widget.GridView gridView;
		private System.Collections.Generic.List<Android.Views.View> views = new System.Collections.Generic.List<Android.Views.View>();

		public GridItemAdapter(Android.Widget.GridView gridView)
		{
			this.gridView = gridView;
		}

		public override int Count
		{
			get
			{
				return views.Count;
			}
		}

		/// <summary>
		/// There are no item objects or ids; the view list is the only data source.
		/// </summary>
		public override Java.Lang.Object GetItem(int position) 
		{
			return null;
		}

		public override long GetItemId(int position) 
		{
			return 0;
		}

		public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent) 
		{
			Android.Views.View v = views[position];
			if (v is Android.Widget.Button)
			{
				// A button gets half the parent's width, so a parent 800 pixels wide yields a
				// 400-pixel button, and the grid is centered.
				v.LayoutParameters.Width = (int)(0.5 * parent.Width);
				gridView.SetGravity(Android.Views.GravityFlags.Center);
			}
			else
			{
				v.LayoutParameters.Width = parent.Width;
			}
			
				// Runs on every GetView call, so the grid's height is reset to wrap content each
				// time a view is served.
				gridView.LayoutParameters.Height = Android.Views.ViewGroup.LayoutParams.WrapContent;

			return v;
		}
		

		
		public void AddView(Android.Views.View view)
		{
			views.Add(view);
		}

       
        
        
        /// <summary>
        /// Replaces the list with a new empty one, so Count drops to 0.
        /// </summary>
        internal void ClearViews()
        {
            views = new List<View>();
        }
		
	}
}
