using System;

namespace App
{
	/// <summary>
	/// A page that changed and what happened to it, as StatusNotifier.OnPageChanged reads it.
	/// </summary>
	public class PageChangedArgs : EventArgs
	{
		public string Action;
		public int PageId;
	}
}
