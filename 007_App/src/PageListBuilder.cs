/*
 * Fills a linear layout with one image button per page row returned by the config store's save
 * command for the given owner, category, level and group. When a row's caption starts with a
 * marker, the caption text is drawn to a bitmap and read back as bytes through a temp file.
 * Otherwise the row's stored binary is resolved to bytes using the cache directory. Each created
 * button goes to the value handler and is recorded in the registry together with its page id. Rows
 * whose id is already in the id list are skipped.
 */
namespace App
{
	using Android.Views;
	using System;
	using System.Collections.ObjectModel;
	using Android.Graphics;
	using Android.Widget;
	using Mono.Data.Sqlite;

	public class PageListBuilder
	{

		public PageListBuilder() : base()
		{
		}

		public static void LoadPages(App.IIdRegistry registry, global::System.Guid ownerId, string category, int level, global::System.EventHandler clickHandler, App.ControlValueHandler valueHandler, global::Android.Views.View hostView, global::Android.Widget.LinearLayout container, int groupId, int defaultSize, string captionFilter)
		{
			registry.Clear();
			int width = defaultSize;
			int height = defaultSize;
			Collection<long> knownIds = registry.GetIds();
			long pageId = -1;
			using (Mono.Data.Sqlite.SqliteCommand command = global::nornedex.General.Forms.ConfiguredApplication.Instance.Store.ConfigStore.CreateSaveCommand(ownerId, category, level, groupId))
			{
				using (Mono.Data.Sqlite.SqliteDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						pageId = Storage.SqliteStore.ToInt64(reader[App.StringDecoder.DecodeString(3934)]);
						string caption = reader[App.StringDecoder.DecodeString(109328)] == global::System.DBNull.Value ? "" : (string)reader[App.StringDecoder.DecodeString(109328)];
						if (!knownIds.Contains(pageId))
						{
							// With a filter set, only rows whose caption equals it exactly are
							// kept. A null or empty filter keeps every row.
							if (!string.IsNullOrEmpty(captionFilter))
							{
								if (string.IsNullOrEmpty(captionFilter) || caption != captionFilter)
								{
									continue;
								}
							}
							App.ActionButton button = null;
							byte[] imageData = null;
							if (!string.IsNullOrEmpty(caption) && caption.StartsWith(App.StringDecoder.DecodeString(74224)))
							{
								// Get image size
								width = App.ViewHelpers.GetWidth(App.ViewHelpers.GetContextActivity(hostView)) - 20;
								height = 80;
								// Substring(2) drops the first two characters of the caption
								// before the rest is drawn in black.
								Bitmap bitmap = App.ImageViewFactory.CreatePlaceholderBitmap(caption.Substring(2), hostView, Android.Graphics.Color.Black, width, height, false);
								string imagePath = App.ViewHelpers.GetExternalFilesPath(global::nornedex.General.Forms.ConfiguredApplication.Instance.DataDirectory) + global::System.IO.Path.DirectorySeparatorChar + global::nornedex.General.Utilities.Misc.NewTempFileName();
								// Any file already at the new temp path is removed before the
								// bitmap is saved there and read back as bytes.
								global::nornedex.General.Utilities.FileHelper.DeleteFile(imagePath);
								App.ViewHelpers.SaveBitmap(bitmap, imagePath);
								imageData = global::nornedex.General.Utilities.FileHelper.ReadAllBytes(imagePath);
							}
							else
							{
								imageData = global::nornedex.General.Utilities.Misc.ResolveBinaryContent((byte[])reader[App.StringDecoder.DecodeString(79088)], pageId.ToString(), global::nornedex.General.Utilities.Misc.GetCacheDirectory(global::nornedex.General.Forms.ConfiguredApplication.Instance.DataDirectory));
							}
							// A row with no image bytes gets no button and is not registered.
							if (imageData != null)
							{
								App.ViewHelpers.LogInfo(App.StringDecoder.DecodeString(109345) + pageId.ToString());
								button = App.ImageViewFactory.CreateImageViewFromBytes(container, imageData, clickHandler, width, height);
								button.SetPadding(5, 4, 5, 4);
								container.SetGravity(Android.Views.GravityFlags.CenterHorizontal);
								valueHandler(button, pageId);
								registry.Visit(button);
								registry.AddId(pageId);
							}
						}
					}
					return;
				}
			}
		}
	}
}
