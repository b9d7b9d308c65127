using System;
using Android.Widget;

namespace nornedex.General.Forms
{
	/// <summary>
	/// An import failure and the screen to report it on.
	/// </summary>
	internal sealed class ExceptionHolder
	{
		public ActivityHolder closure;
		public Exception error;

		internal void ShowErrorDetail()
		{
			Toast.MakeText(closure.activity, "Error importing database - " + error.ToString(), ToastLength.Long).Show();
		}
	}
}
