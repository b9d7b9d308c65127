/*
 * Builds a TabHost from a layout resource and hands out each tab's content on demand. The
 * constructor inflates the host, adds a full-size content frame padded at the top by TabPaddingDp
 * converted to pixels, and then calls Setup. AddTab records a spec and its content layout at the
 * same index. CreateTabContent reads a tab's tag as that index and returns the parent of the
 * matching layout.
 */
using System;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android;

namespace Annotation
{
	public class ItemHolder : Java.Lang.Object, TabHost.ITabContentFactory
	{
		private TabHost host;
		private System.Collections.ObjectModel.Collection<TabHost.TabSpec> tabSpecs;
		private System.Collections.ObjectModel.Collection<Android.Widget.LinearLayout> contentLayouts;
		/// <summary>
		/// The field is static, so a change affects the padding of every holder built afterwards.
		/// </summary>
		public static int TabPaddingDp = 35;

		public TabHost TabHostView
		{
			get
			{
				return this.host;
				}
			}

		public System.Collections.ObjectModel.Collection<TabHost.TabSpec> TabSpecs
		{
			get
			{
				return this.tabSpecs;
				}
			set
			{
				this.tabSpecs = value;
				}
			}

		/// <summary>
		/// Converts TabPaddingDp to pixels with the host's display density and truncates the
		/// result; at density 2.0, 35 dp gives 70 px.
		/// </summary>
		public static int DpToPixels(TabHost tabHost)
		{
			int e = TabPaddingDp;
			float f = e;
			View v = tabHost;
			Context ctx = v.Context;
			Android.Content.Res.Resources rs = ctx.Resources;
			Android.Util.DisplayMetrics dm = rs.DisplayMetrics;
			float g = Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, f, dm);
			return (int)g;
		}

		public void AddTab(TabHost.TabSpec tabSpec, Android.Widget.LinearLayout contentLayout)
		{
			// Both lists grow together, so a tab's position here matches its index into
			// ContentLayouts.
			this.TabSpecs.Add(tabSpec);
			this.contentLayouts.Add(contentLayout);
		}

		public System.Collections.ObjectModel.Collection<Android.Widget.LinearLayout> ContentLayouts
		{
			get
			{
				return this.contentLayouts;
			}
		}

		public ItemHolder(Context context, ViewGroup parent)
		{
			// The host is inflated without attaching it to parent, so the caller decides where it
			// is placed.
			this.host = ((Activity)context).LayoutInflater.Inflate(2131361876, parent, false) as TabHost;
			FrameLayout frameLayout = new FrameLayout(context);
			frameLayout.Id = 16908305;
			frameLayout.SetPadding(0, DpToPixels(this.host), 0, 0);
			this.host.AddView(frameLayout, new LinearLayout.LayoutParams(-1, -1));
			try
			{
				// A failure in Setup is logged, not thrown, so construction still finishes and the
				// two lists below are still created.
				this.host.Setup();
			}
			catch (Java.Lang.Throwable ex)
			{
				Android.Util.Log.Error(Strings.Get(12505), ex, Strings.Get(12526));
			}
			this.tabSpecs = new System.Collections.ObjectModel.Collection<TabHost.TabSpec>();
			this.contentLayouts = new System.Collections.ObjectModel.Collection<Android.Widget.LinearLayout>();
		}

		public View CreateTabContent (string tag)
		{
			int i = 0;
			// If the tag is not a number, i stays 0 and the first layout is used. A tag of "2"
			// returns the parent of the third layout.
			int.TryParse(tag, out i);
			return this.ContentLayouts[i].Parent as View;
		}
	}
}
