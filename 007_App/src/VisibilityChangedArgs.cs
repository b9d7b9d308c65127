using System;

namespace App
{
	/// <summary>
	/// Whether the app came to the front, as StatusNotifier.OnVisibilityChanged reads it.
	/// </summary>
	public class VisibilityChangedArgs : EventArgs
	{
		public bool IsVisible;
	}
}
