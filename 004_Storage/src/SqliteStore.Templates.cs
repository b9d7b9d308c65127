using System;
using System.Collections;
using Mono.Data.Sqlite;

namespace Storage
{
	/// <summary>
	/// What the app's repository asks of the store besides the statements above: inserts of
	/// template rows that are completed with their creator, schema and time, text read with a
	/// default, settings removed by name, the key of a page, and the stored files of a document.
	/// </summary>
	public partial class SqliteStore
	{
		/// <summary>
		/// The values of each insert that BuildInsertSql completed, by its text, until it runs.
		/// </summary>
		private Hashtable insertValues = new Hashtable();

		/// <summary>
		/// Completes an insert whose VALUES list has its first value already: the row's guid, its
		/// creator, its time (unix seconds, under the column name given) and its schema follow as
		/// parameters, and ExecuteInsert binds them.
		/// </summary>
		public string BuildInsertSql(string insertStart, string creatorGuid, string schemaGuid, string timestampColumn)
		{
			string sql = insertStart + ", :guid, :creator_guid, :" + timestampColumn + ", :schema_guid)";
			insertValues[sql] = new object[] { creatorGuid, schemaGuid, timestampColumn, DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
			return sql;
		}

		/// <summary>
		/// The schema row that the command reads holds the start of the insert for its rows.
		/// </summary>
		public string BuildInsertSqlFromCommand(SqliteCommand schemaCommand, string creatorGuid, string schemaGuid, string timestampColumn)
		{
			using (schemaCommand)
			{
				return BuildInsertSql(ReadCommandString(schemaCommand), creatorGuid, schemaGuid, timestampColumn);
			}
		}

		/// <summary>
		/// Runs the insert only when the fetch finds no row yet, so a row is added once. The guid
		/// is bound to both statements wherever they name it.
		/// </summary>
		public void ExecuteInsert(string fetchSql, string insertSql, Guid guid)
		{
			using (SqliteCommand fetch = CreateCommand(fetchSql))
			{
				AddKeyParameters(fetch, fetchSql, guid);
				if (RunScalar(fetch) != null)
				{
					return;
				}
			}
			using (SqliteCommand insert = CreateCommand(insertSql))
			{
				AddKeyParameters(insert, insertSql, guid);
				object[] values = (object[])insertValues[insertSql];
				if (values != null)
				{
					AddStringParameter(insert, "creator_guid", (string)values[0]);
					AddStringParameter(insert, "schema_guid", (string)values[1]);
					AddInt64Parameter(insert, (string)values[2], (long)values[3]);
					insertValues.Remove(insertSql);
				}
				insert.ExecuteNonQuery();
			}
		}

		private void AddKeyParameters(SqliteCommand command, string sql, Guid guid)
		{
			if (sql.Contains(":guid"))
			{
				AddGuidParameter(command, "guid", guid);
			}
			if (sql.Contains(":partGuid"))
			{
				AddGuidParameter(command, "partGuid", guid);
			}
		}

		/// <summary>
		/// The first value the query reads, or defaultValue when it reads none or an empty one.
		/// </summary>
		public string ExecuteScalarOrDefault(string query, string defaultValue)
		{
			string value = Lookup(query);
			return string.IsNullOrEmpty(value) ? defaultValue : value;
		}

		/// <summary>
		/// Removes the setting that SaveSetting stored under the name.
		/// </summary>
		public void DeleteSetting(string name)
		{
			using (SqliteCommand command = CreateCommand("DELETE FROM Settings WHERE Name = @Name"))
			{
				AddStringParameter(command, "@Name", name);
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Keeps the key that a page's stored files are packed with, as a setting of the page.
		/// </summary>
		public void ApplyKey(string key, int pageId)
		{
			SaveSetting("PageKey" + pageId.ToString(), key);
		}

		/// <summary>
		/// The stored bytes of the first row the statement reads (its first blob column), or null
		/// when it reads no row.
		/// </summary>
		public byte[] ExecuteBytes(string pStatement)
		{
			using (SqliteCommand command = CreateCommand(pStatement))
			using (SqliteDataReader reader = command.ExecuteReader())
			{
				if (reader.Read())
				{
					for (int i = 0; i < reader.FieldCount; i++)
					{
						if (reader[i] is byte[])
						{
							return (byte[])reader[i];
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Reads the extension and packed data of each stored file of the document's parts.
		/// </summary>
		public SqliteCommand CreateTemplateFilesCommand(Guid documentGuid)
		{
			SqliteCommand command = CreateCommand("SELECT extension, data FROM pgd_template_part_binary_attribute_value WHERE guid IN (SELECT part_guid FROM pgd_document_part_map WHERE document_guid = :guid)");
			AddGuidParameter(command, "guid", documentGuid);
			command.Prepare();
			return command;
		}
	}
}
