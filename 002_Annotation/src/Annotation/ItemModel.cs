/*
 * A plain holder for one item's display state: selection, title, subtitle, count, enabled flag and
 * tag. Each property only stores and returns its field. Dispose does nothing, so a disposed
 * instance keeps its values.
 */
using System;

namespace Annotation
{
	public class ItemModel : IDisposable
	{
		private bool isSelected;

		private string title;

		private int count;

		private string subtitle;

		/// <summary>
		/// This starts false, so a new item is disabled until Enabled is set.
		/// </summary>
		private bool enabled;

		private ItemTag tag;

		public bool IsSelected
		{
			get
			{
				return this.isSelected;
			}
			set
			{
				this.isSelected = value;
			}
		}

		public string Title
		{
			get
			{
				return this.title;
			}
			set
			{
				this.title = value;
			}
		}

		public int Count
		{
			get
			{
				return this.count;
			}
			set
			{
				this.count = value;
			}
		}

		public string Subtitle
		{
			get
			{
				return this.subtitle;
			}
			set
			{
				this.subtitle = value;
			}
		}

		public bool Enabled
		{
			get
			{
				return this.enabled;
			}
			set
			{
				this.enabled = value;
			}
		}

		public ItemTag Tag
		{
			get
			{
				return this.tag;
			}
			set
			{
				this.tag = value;
			}
		}

		public ItemModel( )
		{
		}

		public void Dispose()
		{
		}
	}
}
