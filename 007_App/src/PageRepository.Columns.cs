/*
 * Reads a single record row from SQLite by id and, when a per-user boolean setting is on, writes
 * it back through the database. It also provides helpers that find reader columns by name without
 * throwing, and a row counter. ResolveRecord loads columns into a ListItemRecord plus three
 * separate values (text, sequence and time), then hands them to one of two update calls. The
 * column helpers wrap GetOrdinal in try/catch, so a missing column yields -1, or 0 in
 * FindColumnOrdinal.
 */
namespace App;

using nornedex.General.Forms;
using Mono.Data.Sqlite;
using System;
using System.Data.Common;
using Storage;

public partial class PageRepository : IDocumentStore, IDocumentCache
{
	/// <summary>
	/// Returns the given id unchanged unless the setting is on; in that case it returns the Guid
	/// that the chosen update call gives back.
	/// </summary>
	public Guid ResolveRecord(Guid id, DisplayMode2 mode)
	{
		ListItemRecord record = null;
		string text = null;
		// The defaults -1 and DateTime.MinValue remain when no row is read or the column check
		// fails, and they are passed on to the update as they are.
		int sequence = -1;
		DateTime dateTime = DateTime.MinValue;
		using (SqliteCommand sqliteCommand = database.CreateSelectByIdCommand(id))
		{
			if (sqliteCommand != null)
			{
				using (SqliteDataReader sqliteDataReader = sqliteCommand.ExecuteReader())
				{
					if (sqliteDataReader.Read())
					{
						record = new ListItemRecord();
						record.SourceId = SqliteStore.ToInt32(sqliteDataReader[StringDecoder.DecodeString(69216)]);
						record.SecondaryId = SqliteStore.ToInt32(sqliteDataReader[StringDecoder.DecodeString(69237)]);
						record.Timestamp = SqliteStore.ToDateTime(sqliteDataReader[StringDecoder.DecodeString(69258)]);
						// Nullable key and flag columns are converted only when they are not
						// DBNull, so the record keeps its default values for those fields
						// otherwise.
						if (sqliteDataReader[StringDecoder.DecodeString(69281)] != DBNull.Value)
						{
							record.PrimaryKey = SqliteStore.ToGuid(sqliteDataReader[StringDecoder.DecodeString(69281)]);
						}
						if (sqliteDataReader[StringDecoder.DecodeString(69316)] != DBNull.Value)
						{
							record.SecondaryKey = SqliteStore.ToGuid(sqliteDataReader[StringDecoder.DecodeString(69316)]);
						}
						if (sqliteDataReader[StringDecoder.DecodeString(69351)] != DBNull.Value)
						{
							record.IsActive = SqliteStore.ToBoolean(sqliteDataReader[StringDecoder.DecodeString(69351)]);
						}
						record.Ordinal = SqliteStore.ToInt32(sqliteDataReader[StringDecoder.DecodeString(64598)]);
						if (sqliteDataReader[StringDecoder.DecodeString(7322)] != null)
						{
							text = sqliteDataReader[StringDecoder.DecodeString(7322)].ToString();
						}
						if (sqliteDataReader[StringDecoder.DecodeString(72963)] != null)
						{
							sequence = SqliteStore.ToInt32(sqliteDataReader[StringDecoder.DecodeString(72963)]);
						}
						if (sqliteDataReader[StringDecoder.DecodeString(72978)] != null)
						{
							dateTime = SqliteStore.ToDateTime(sqliteDataReader[StringDecoder.DecodeString(72978)]);
						}
					}
					sqliteDataReader.Close();
				}
			}
		}
		// The setting is looked up by the current user id converted to int and defaults to false,
		// so a user with no stored value gets the id back unchanged.
		if (GetBool(Convert.ToInt32(ConfiguredApplication.Instance.UserId), StringDecoder.DecodeString(73003), false))
		{
			// An existing record gets only its text, time and mode updated; otherwise every field
			// read above is written, along with the user id.
			if (database.RecordExists(id))
			{
				return database.UpdateRecordPart(id, text, dateTime, mode);
			}
			return database.UpdateRecord(id, record.SourceId, sequence, record.SecondaryId, record.Timestamp, Convert.ToInt32(ConfiguredApplication.Instance.UserId), text, dateTime, mode);
		}
		return id;
	}
	/// <summary>
	/// Tries one column name, then a second if the first gives -1 or throws. If both throw it
	/// returns 0, so callers always get an index and fall back to the first column.
	/// </summary>
	private int FindColumnOrdinal(SqliteDataReader reader)
	{
		int result = -1;
		try
		{
			result = reader.GetOrdinal(StringDecoder.DecodeString(3934));
			if (result == -1)
			{
				result = reader.GetOrdinal(StringDecoder.DecodeString(7309));
			}
		}
		catch
		{
			try
			{
				result = reader.GetOrdinal(StringDecoder.DecodeString(7309));
			}
			catch
			{
				result = 0;
			}
		}
		return result;
	}
	private bool HasColumn(SqliteDataReader reader, string columnName)
	{
		return GetColumnOrdinalSafe(reader, columnName) != -1;
	}
	/// <summary>
	/// Any exception from GetOrdinal is swallowed and reported as -1, which HasColumn treats as an
	/// absent column.
	/// </summary>
	private int GetColumnOrdinalSafe(SqliteDataReader reader, string columnName)
	{
		int result = -1;
		try
		{
			result = reader.GetOrdinal(columnName);
		}
		catch
		{
		}
		return result;
	}
	private int GetKeyColumnOrdinal(SqliteDataReader reader)
	{
		return GetColumnOrdinalSafe(reader, StringDecoder.DecodeString(73048));
	}
	private int GetSecondaryColumnOrdinal(SqliteDataReader reader)
	{
		return GetColumnOrdinalSafe(reader, StringDecoder.DecodeString(66353));
	}
	private int GetThirdColumnOrdinal(SqliteDataReader reader)
	{
		return GetColumnOrdinalSafe(reader, StringDecoder.DecodeString(64615));
	}
	public bool HasMatchingRows(int value)
	{
		// Builds the query by placing the integer between two fixed text fragments, and is true
		// only when Measure returns a positive number.
		return database.Measure(StringDecoder.DecodeString(73059) + value.ToString() + StringDecoder.DecodeString(73164)) > 0;
	}
	/// <summary>
	/// Reads the whole result set and counts the rows the filter accepts. A null filter counts
	/// every row, and a null command gives 0.
	/// </summary>
	public int CountMatchingRows(SqliteCommand command, ComboChangeHandler filter)
	{
		int num = 0;
		if (command != null)
		{
			using (SqliteDataReader sqliteDataReader = command.ExecuteReader())
			{
				while (sqliteDataReader.Read())
				{
					if (filter == null || filter(sqliteDataReader))
					{
						num++;
					}
				}
			}
		}
		return num;
	}
}
