using Android.App;
using Android.Widget;

namespace nornedex.General.Forms
{
	/// <summary>
	/// The screen that creates the database, kept for the prompts posted back to its UI thread
	/// after an import from external storage.
	/// </summary>
	internal sealed class ActivityHolder
	{
		public Activity activity;

		/// <summary>Shown when the database was imported.</summary>
		internal void ShowSavedPrompt()
		{
			Toast.MakeText(activity, "Database imported", ToastLength.Long).Show();
		}

		/// <summary>Shown when no database was imported.</summary>
		internal void ShowRetryPrompt()
		{
			Toast.MakeText(activity, "No database imported", ToastLength.Long).Show();
		}
	}
}
