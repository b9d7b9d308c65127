using System;
using Mono.Data.Sqlite;

namespace Storage
{
	/// <summary>
	/// What the sync client (005) asks of the store: settings by name, and the table of per-entity
	/// resume keys behind its EntityTransactionStore.
	/// </summary>
	public partial class SqliteStore
	{
		/// <summary>
		/// The value SaveSetting stored under the name, or the empty string when there is none.
		/// </summary>
		public string GetSetting(string pName)
		{
			using (SqliteCommand command = CreateCommand("SELECT Value FROM Settings WHERE Name = @Name"))
			{
				AddStringParameter(command, "@Name", pName);
				return ReadCommandString(command);
			}
		}

		/// <summary>
		/// Makes the tables that the statements of this program name beside those of the database
		/// the app ships: the settings by name, the documents' copies and states, and the records'
		/// links (which nothing in the program writes).
		/// </summary>
		private void SetUpSchema()
		{
			RunNonQuery("CREATE TABLE IF NOT EXISTS Settings (Name TEXT PRIMARY KEY, Value TEXT)");
			RunNonQuery("CREATE TABLE IF NOT EXISTS Documents (Id GUID PRIMARY KEY, Xml TEXT, IsNew BOOLEAN, State INT, Overwrite BOOLEAN, Version INT, KeepHistory BOOLEAN, Notify BOOLEAN)");
			RunNonQuery("CREATE TABLE IF NOT EXISTS Records (Id GUID PRIMARY KEY, ParentId GUID, RelatedId GUID)");
		}

		/// <summary>
		/// Reads an entity's resume key; the table is made on first use.
		/// </summary>
		public SqliteCommand CreateSelectCommand()
		{
			RunNonQuery("CREATE TABLE IF NOT EXISTS TransferKeys (EntityName TEXT PRIMARY KEY, LastTransactionDate DATETIME, BaseTransactionDate DATETIME, LastId INT, LastGuid GUID)");
			SqliteCommand command = CreateCommand("SELECT LastTransactionDate, BaseTransactionDate, LastId, LastGuid FROM TransferKeys WHERE EntityName = @EntityName");
			DeclareStringParameter(command, "@EntityName");
			return command;
		}

		/// <summary>
		/// Adds an entity's row with no key yet: both dates at their minimum, no id and no guid.
		/// </summary>
		public SqliteCommand CreateInsertCommand()
		{
			SqliteCommand command = CreateCommand("INSERT INTO TransferKeys (EntityName, LastTransactionDate, BaseTransactionDate, LastId, LastGuid) VALUES (@EntityName, @Date, @Date, @Id, @Guid)");
			DeclareStringParameter(command, "@EntityName");
			AddDateTimeParameter(command, "@Date", DateTime.MinValue);
			AddInt32Parameter(command, "@Id", -1);
			AddGuidParameter(command, "@Guid", Guid.Empty);
			return command;
		}

		public SqliteCommand CreateUpdateCommand()
		{
			SqliteCommand command = CreateCommand("UPDATE TransferKeys SET LastTransactionDate = @LastTransactionDate, BaseTransactionDate = @BaseTransactionDate, LastId = @LastId, LastGuid = @LastGuid WHERE EntityName = @EntityName");
			DeclareStringParameter(command, "@EntityName");
			DeclareDateTimeParameter(command, "@LastTransactionDate");
			DeclareDateTimeParameter(command, "@BaseTransactionDate");
			DeclareInt32Parameter(command, "@LastId");
			DeclareGuidParameter(command, "@LastGuid");
			return command;
		}
	}
}
