/*
 * A TextView with no behavior of its own. Its three constructors forward to TextView's, covering
 * creation in code and inflation from XML with or without a default style.
 */
using Android;
using Android.Util;
using Android.Widget;
using Android.Content;


namespace nornedex.Android.UI
{
	public class LinkLabel : TextView
	{
		public LinkLabel( global::Android.Content.Context context ) : base( context )
		{
		}

		public LinkLabel( global::Android.Content.Context context, global::Android.Util.IAttributeSet atts ) : base( context, atts )
		{
		}

		public LinkLabel( global::Android.Content.Context context, global::Android.Util.IAttributeSet atts, int defStyle ) : base( context, atts , defStyle )
		{
		}

	}

}
