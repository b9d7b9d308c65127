/*
 * Shows a vertical list of folders and files and lets the user step into folders or upload a file.
 * Initialize reads the start folder, the size limit and the name filter from the item's
 * attributes. It must run first, since the toasts, the row inflation and the uploads all go
 * through the stored item. LoadDirectory lists a folder newest first, drops hidden entries and
 * filters files by name, then calls RebuildViews; if listing fails it keeps the previous entries
 * and folder. RebuildViews makes one row per entry, tagged with its index into entries. Each row's
 * click handler either loads the folder or checks the size limits before uploading.
 */
using System;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using nornedex.General;
using nornedex.General.Forms;
using nornedex.General.Utilities;

namespace App
{
	public class FileBrowserView : LinearLayout
	{
		public FileBrowserView(Context context) : base(context) { }
		private VisibilityToggleItem toggleItem;
		public string StartDirectory;
		private System.IO.DirectoryInfo currentDirectory;
		private int maxFileSizeMb;
		private string fileNameFilter;
		private ListView listView;
		/// <summary>
		/// Entries behind the current rows. Each row's Tag is an index into this collection, so it
		/// is only replaced right before RebuildViews, or restored unchanged when a load fails.
		/// </summary>
		private System.Collections.ObjectModel.Collection<System.IO.FileSystemInfo> entries;
		public void Initialize(VisibilityToggleItem item)
		{
			toggleItem = item;
			Orientation = Orientation.Vertical;
			StartDirectory = item.ReadAttribute(StringDecoder.DecodeString(91890), StringDecoder.DecodeString(3961));
			// A value starting with this decoded prefix is a symbolic name that is resolved to one
			// of the public external storage folders below; any other value is used as a path as
			// given.
			if (StartDirectory.StartsWith(StringDecoder.DecodeString(91903)))
			{
				string publicDirectoryType = "";
				if (StartDirectory == StringDecoder.DecodeString(91906))
				{
					publicDirectoryType = Android.OS.Environment.DirectoryDownloads;
				}
				else if (StartDirectory == StringDecoder.DecodeString(91927))
				{
					publicDirectoryType = Android.OS.Environment.DirectoryDocuments;
				}
				else if (StartDirectory == StringDecoder.DecodeString(91938))
				{
					publicDirectoryType = Android.OS.Environment.DirectoryPictures;
				}
				else if (StartDirectory == StringDecoder.DecodeString(91957))
				{
					publicDirectoryType = Android.OS.Environment.DirectoryMovies;
				}
				else if (StartDirectory == StringDecoder.DecodeString(91972))
				{
					publicDirectoryType = Android.OS.Environment.DirectoryScreenshots;
				}
				// A prefixed value that matches none of the names still reaches this call, with an
				// empty folder type.
				StartDirectory = Android.OS.Environment.GetExternalStoragePublicDirectory(publicDirectoryType).AbsolutePath;
			}
			// Size limit in megabytes, 5 when the attribute is absent; the filter defaults to
			// empty, which lets every file through.
			maxFileSizeMb = item.GetIntAttribute(StringDecoder.DecodeString(91997), 5);
			fileNameFilter = item.ReadAttribute(StringDecoder.DecodeString(92014), "");
		}
		internal void OnAttach()
		{
		}
		public void LoadDirectory(string path)
		{
			// This local shadows the field, and the field is set only after the listing succeeds,
			// so a failed load leaves the shown folder unchanged.
			System.IO.DirectoryInfo currentDirectory = null;
			try
			{
				currentDirectory = new System.IO.DirectoryInfo(path);
			}
			catch
			{
				// An invalid path falls back to the same decoded value that Initialize uses as the
				// default start folder.
				currentDirectory = new System.IO.DirectoryInfo(StringDecoder.DecodeString(3961));
			}
			// Copy of the current entries, so they can be put back if listing fails.
			var previousEntries = new System.Collections.ObjectModel.Collection<System.IO.FileSystemInfo>();
			if (entries != null)
			{
				foreach (System.IO.FileSystemInfo entry in entries)
				{
					previousEntries.Add(entry);
				}
			}
			entries = new System.Collections.ObjectModel.Collection<System.IO.FileSystemInfo>();
			try
			{
				var infos = currentDirectory.GetFileSystemInfos();
				// Sorts newest first because the comparison is negated: a file written at 11:00
				// sorts before one written at 10:00.
				Array.Sort(infos, (first, second) =>
				{
					int descending = -1;
					return descending * first.LastWriteTime.CompareTo(second.LastWriteTime);
				});
				foreach (System.IO.FileSystemInfo info in infos)
				{
					if (IsNotHidden(info))
					{
						if (!IsDirectory(info))
						{
							// The filter applies only to files, so folders always stay listed for
							// navigation; both the name and the filter are lowercased, so the
							// match ignores case.
							if (!string.IsNullOrEmpty(fileNameFilter))
							{
								if (info.Name.ToLower().IndexOf(fileNameFilter.ToLower()) == -1)
									continue;
							}
						}

						entries.Add(info);
					}
				}
			}
			catch (Exception)
			{
				// Putting the old entries back keeps the index tags of the rows already shown
				// valid; the rows are not rebuilt.
				Toast.MakeText(toggleItem.Activity, StringDecoder.DecodeString(92049) + path, ToastLength.Long).Show();
				entries = new System.Collections.ObjectModel.Collection<System.IO.FileSystemInfo>();
				foreach (System.IO.FileSystemInfo previous in previousEntries)
				{
					entries.Add(previous);
				}
				return;
			}
			this.currentDirectory = currentDirectory;
			RebuildViews();
		}
		private void RebuildViews()
		{
			this.RemoveAllViews();
			int index = 0;
			foreach (System.IO.FileSystemInfo info in entries)
			{
				View rowView = LayoutInflater.From(toggleItem.Activity).Inflate(2131361825, this, false);
				FileRowHolder holder = new FileRowHolder(rowView.FindViewById<TextView>(2131230809), rowView.FindViewById<ImageView>(2131230807), rowView.FindViewById<TextView>(2131230808), rowView.FindViewById<TextView>(2131230806));
				// The index is boxed into a Java object, and the click handler parses it back from
				// its string form.
				rowView.Tag = (Java.Lang.Object)index;
				if (IsDirectory(info))
				{
					holder.Bind(info.Name, 2131099765);
				}
				else
				{
					
					// Entries that are not directories are cast to FileInfo to read their size in
					// bytes.
					long fileSize = ((System.IO.FileInfo)info).Length;
					holder.BindWithDetails(info.Name, 2131099762, nornedex.General.Utilities.Misc.FormatMegabytes(fileSize), nornedex.General.Utilities.Misc.FormatDateTime(info.LastWriteTime));
				}
				ViewHelpers.ConfigureTab(rowView, this);
				rowView.Click += (sender, e) =>
				{
					var clickedView = sender as View;
					if (clickedView != null)
					{
						int position = -1;
						if (int.TryParse(clickedView.Tag.ToString(), out position))
						{
							System.IO.FileSystemInfo selected = entries[position];
							if (IsRegularFile(selected))
							{
								
								long length = ((System.IO.FileInfo)selected).Length;
								// The attribute limit in bytes: with the default of 5 this is 5 ×
								// 1024 × 1024 = 5242880.
								if (length > maxFileSizeMb * 1024 * 1024)
								{
									toggleItem.Activity.ShowDialog(String.Format(StringDecoder.DecodeString(92116), maxFileSizeMb, nornedex.General.Utilities.Misc.FormatMegabytes(length)));
									return;
								}
								// A second, fixed byte limit applies whatever the attribute
								// allows; both dialogs receive the configured limit and the file's
								// formatted size.
								if (length > 7340032)
								{
									toggleItem.Activity.ShowDialog(String.Format(StringDecoder.DecodeString(92280), maxFileSizeMb, nornedex.General.Utilities.Misc.FormatMegabytes(length)));
									return;
								}
								bool uploaded = toggleItem.Upload(selected.FullName, false, false, StringDecoder.DecodeString(74224) + selected.Name, null, false);
								// When this attribute is true, the view detaches from the item
								// after the upload call.
								if (toggleItem.GetBoolAttribute(StringDecoder.DecodeString(92440), false))
								{
									toggleItem.Detach();
								}
							}
							else
							{
								// Any selection that is not an existing regular file is opened as
								// a folder, which replaces entries and rebuilds the rows.
								LoadDirectory(selected.FullName);
							}
						}
					}
				};
				index++;
			}
		}
		/// <summary>
		/// These checks return false for null or for entries that no longer exist, so IsDirectory
		/// and IsRegularFile can both be false for the same entry.
		/// </summary>
		public static bool IsDirectory(System.IO.FileSystemInfo info)
		{
			if (info == null || !info.Exists)
				return false;
			return (info.Attributes & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory;
		}
		public static bool IsRegularFile(System.IO.FileSystemInfo info)
		{
			if (info == null || !info.Exists)
				return false;
			return !IsDirectory(info);
		}
		public static bool IsNotHidden(System.IO.FileSystemInfo info)
		{
			if (info == null || !info.Exists)
				return false;
			return !((info.Attributes & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden);
		}
		internal void LoadDirectory()
		{
			LoadDirectory(StartDirectory);
		}
		internal void RefreshList()
		{
			// Empties the list and removes every row without changing currentDirectory.
			entries = new System.Collections.ObjectModel.Collection<System.IO.FileSystemInfo>();
			RebuildViews();
		}
	}
}
