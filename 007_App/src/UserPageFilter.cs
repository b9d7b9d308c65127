/*
 * Filters rows by id. A positive target id matches only that row. Otherwise a row matches only
 * when its id is in the distinct integer list parsed from the store value under the processor's
 * backup key. With no processor, or no parsable ids, the list stays null and every row fails.
 */
namespace App
{
	using System;
	using System.Collections.ObjectModel;
	using Mono.Data.Sqlite;

	public class UserPageFilter
	{

		private global::System.Collections.ObjectModel.Collection<int> allowedIds;

		private int currentUserId;

		private int targetId;

		public UserPageFilter(App.FormXmlProcessor processor, int id) : base()
		{
			targetId = id;
			if (processor != null)
			{
				string backupKey = processor.BuildBackupKey();
				foreach (string part in global::nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetValue(App.StringDecoder.DecodeString(60289) + backupKey).Split(new string[] { App.StringDecoder.DecodeString(3888) }, global::System.StringSplitOptions.RemoveEmptyEntries))
				{
					if (!string.IsNullOrEmpty(part))
					{
						// Unparsable parts are skipped and duplicate ids are stored once.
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
				// A target id of zero or below falls through to the list check.
				return rowId == targetId;
			}
			if (allowedIds == null)
			{
				return false;
			}
			if (allowedIds.IndexOf(rowId) == -1)
			{
				return false;
			}
			return true;
		}
	}
}
