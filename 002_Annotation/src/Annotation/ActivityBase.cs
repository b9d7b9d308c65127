#region using

using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views.InputMethods;
using Java.Lang;
using Android.Graphics;

#endregion

namespace Annotation
{

	#region

	/// <summary>
	/// Because locale, orientation and keyboard changes are listed here, the activity is kept
	/// instead of recreated for these changes.
	/// </summary>
	[Preserve(AllMembers = true)]
    //runtime handling of screen rotation
    [Android.App.Activity(ConfigurationChanges = ConfigChanges.Locale | ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden)]
	public class ActivityBase : AppCompatActivity, IDisposable
	{
		private ActivityState state;

		protected Dictionary<int, Bitmap> bitmapCache;

		public ActivityState State
		{
			get
			{
				return this.state;
			}
			set
			{
				this.state = value;
			}
		}

		/// <summary>
		/// Decodes each resource id once on first use and returns the same Bitmap afterwards,
		/// created lazily on the first call.
		/// </summary>
		public Bitmap GetBitmap(Android.Content.Res.Resources resources, int resourceId)
		{
			Bitmap result;
			if (this.bitmapCache == null)
			{
				this.bitmapCache = new Dictionary<int, Bitmap>();
				}
			if (!this.bitmapCache.ContainsKey(resourceId))
			{
				// The cache keys only on the id, so a second call with other resources still
				// returns the first bitmap decoded for that id.
				this.bitmapCache.Add(resourceId, BitmapFactory.DecodeResource(resources, resourceId));
				}
			result = this.bitmapCache[resourceId];
			return result;
		}

		public string Subtitle
		{
			get
			{
				return"";
				}
			set{}
			}

		public bool IsBusy{get;set;}

		#region

		public ActivityBase( ) 
		{
		}

		public ActivityBase( string title )
		{
		}

		public ActivityBase( string title, string subtitle )
		{
		}

		public void Refresh( )
		{
		}

		protected override void OnCreate( Android.OS.Bundle bundle )
		{
			base.OnCreate( bundle );
		}

		void IDisposable.Dispose( )
		{
		}

		protected virtual bool ShowsTitleBar
		{
			get
			{
				return true;
			}
		}

		/// <summary>The screen caption shown in the title bar; dialogs of the screen use it as their title.</summary>
		public string Caption
		{
			get
			{
				return Title;
			}
		}

		/// <summary>Screens that allow up navigation scroll their content.</summary>
		protected virtual bool AllowsUpNavigation
		{
			get
			{
				return true;
			}
		}

		protected virtual bool UsesNavigationDrawer
		{
			get
			{
				return true;
			}
		}

		protected virtual bool ShouldCloseOnBack
		{
			get
			{
				return true;
			}
		}

		/// <summary>The view last set as content; null until the layout is built.</summary>
		protected Android.Views.View MainLayout { get; private set; }

		public override void SetContentView(Android.Views.View view)
		{
			base.SetContentView(view);
			MainLayout = view;
		}

		/// <summary>Name of the operation the screen runs; cleared while a sub-screen runs over it.</summary>
		public string OperationName { get; set; }

		public bool IsActive { get; set; }

		/// <summary>
		/// Recycle frees the pixel memory; a bitmap still held in the cache or still drawn must not
		/// be passed here. Errors are ignored.
		/// </summary>
		public static void RecycleBitmap(Bitmap bitmap)
		{
			if (bitmap != null)
			{
				try
				{
					bitmap.Recycle();
					bitmap.Dispose();
				}
				catch (System.Exception)
				{
				}
			}
		}
		#endregion
	}

	#endregion
}
