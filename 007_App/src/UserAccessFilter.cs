/*
 * Filters user rows. A positive target id matches only that row. Otherwise each row is judged
 * against the current user and a list of distinct ids parsed from the store value under the
 * processor's key name.
 */
namespace App
{
	using System;
	using System.Collections.ObjectModel;
	using Mono.Data.Sqlite;
	using Storage;

	public class UserAccessFilter
	{

		private global::System.Collections.ObjectModel.Collection<int> allowedIds;

		private int currentUserId;

		private int targetId;

		public UserAccessFilter(App.FormXmlProcessor processor, int id) : base()
		{
			targetId = id;
			if (processor != null)
			{
				string keyName = processor.BuildKeyName();
				int level = -1;
				CacheItem cacheItem = global::nornedex.General.Forms.ConfiguredApplication.Instance.Store.ConfigStore.GetPageRecord(processor.ContextId2);
				if (cacheItem != null)
				{
					level = global::nornedex.General.Forms.ConfiguredApplication.Instance.Store.ConfigStore.GetPageInt(cacheItem.Index, App.StringDecoder.DecodeString(109279), -1);
				}
				// The cache for the key is read before the value is fetched, using level -1 when
				// no page record exists.
				global::nornedex.General.Forms.ConfiguredApplication.Instance.ReadCache(keyName, level);
				foreach (string part in global::nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetValue(App.StringDecoder.DecodeString(60289) + keyName).Split(new string[] { App.StringDecoder.DecodeString(3888) }, global::System.StringSplitOptions.RemoveEmptyEntries))
				{
					if (!string.IsNullOrEmpty(part))
					{
						// Non-numeric parts are ignored and repeated ids are kept once. allowedIds
						// stays null when nothing parses.
						if (int.TryParse(part, out int parsedId))
						{
							if (allowedIds == null)
							{
								allowedIds = new global::System.Collections.ObjectModel.Collection<int>();
							}
							if (allowedIds.IndexOf(parsedId) == -1)
							{
								allowedIds.Add(parsedId);
							}
						}
					}
				}
			}
			currentUserId = global::nornedex.General.Forms.ConfiguredApplication.Instance.CurrentUser.UserId;
		}

		public bool Matches(global::Mono.Data.Sqlite.SqliteDataReader reader)
		{
			int rowId = Storage.SqliteStore.ToInt32(reader[App.StringDecoder.DecodeString(3934)]);
			if (0 < targetId)
			{
				return rowId == targetId;
			}
			// Example with current user 5: with no list, only row 5 matches; with list {7}, only
			// row 5 matches; with list {5,7}, rows 5 and 7 fail and row 8 matches.
			if (rowId == currentUserId)
			{
				if (allowedIds == null)
				{
					return true;
				}
				if (allowedIds.IndexOf(currentUserId) == -1)
				{
					return true;
				}
			}
			else
			{
				if (allowedIds == null)
				{
					return false;
				}
				if (allowedIds.IndexOf(currentUserId) == -1)
				{
					return false;
				}
				return allowedIds.IndexOf(rowId) == -1;
			}
			return false;
		}
	}
}
