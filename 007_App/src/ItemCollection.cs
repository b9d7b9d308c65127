using System.Collections.ObjectModel;

using Android.Views;
using Android.Widget;

namespace App
{
	/// <summary>
	/// A type safe collection for managing form rows.
	/// </summary>
	public class ItemCollection : Collection<FieldRowPanel>
	{
		/// <summary>
		/// Releases every row's cells before emptying the list, because Clear does not go through
		/// RemoveItem.
		/// </summary>
		public void DisposeAll()
		{
			foreach (FieldRowPanel row in Items)
			{
				row.ReleaseCells();
			}

			base.Clear();
		}

		/// <summary>
		/// Removing a single row releases its cells first, so callers need not do it.
		/// </summary>
		protected override void RemoveItem(int index)
		{
			Items[index].ReleaseCells();
			base.RemoveItem(index);
		}
	}
}
