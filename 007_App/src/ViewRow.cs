/*
 * Keeps a row of views and places them left to right from x = 0, each one after the previous width
 * plus Layout.ItemSpacing.
 */
namespace App
{
	using Android.Views;
	using System.IO;
	public class ViewRow
	{
		private View[] _views;
		private SelectableItemPanel _panel;
		private MemoryStream _stream;

		public ViewRow(SelectableItemPanel panel, MemoryStream stream)
		{
			_views = new View[1];
			_panel = panel;
			_stream = stream;
		}
		
		public View[] Views {
			get {
				return this._views;
			}
		}
		
		public void DrawViews(HostViewBase host, int top)
		{
			int e = 0;
			for (int h = 0; h < this._views.Length; h++)
			{
				if (this._views[h] != null)
				{
					ViewHelpers.SetPosition(this._views[h], e, top);
					// Null slots are skipped and add no spacing.
					e = e + this._views[h].Width + Layout.ItemSpacing;
				}
			}
		}
		
		public int Height {
			get {
				// Reads only the first slot, so it must hold a view before Height is read.
				if (this._views.Length > 0)
					return this._views[0].Height;
				else
					return 0;
			}
		}
	}

}
