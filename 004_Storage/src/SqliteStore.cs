using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using nornedex.General.Utilities;

namespace Storage 
{
	/// <summary>
	/// Wrapper for Mono SQL light operations
	/// </summary>
	public partial class SqliteStore: IDisposable, IQueryCache
	{
		/// <summary>
		/// Connection to the SQLite Database
		/// </summary>
		private Mono.Data.Sqlite.SqliteConnection connection;

		/// <summary>
		/// Data directory
		/// </summary>
		private string dataDirectory;

		/// <summary>
		/// Backup directory
		/// </summary>
		private string backupDirectory;

		/// <summary>
		/// Enable extension
		/// </summary>
		/// <param name="pDb">Database</param>
		/// <param name="pOnOff">On-Off</param>
		/// <returns>Result</returns> 
		[System.Runtime.InteropServices.DllImport("libsqlite3_xamarin.so", EntryPoint = "sqlite3_enable_load_extension")]
        internal static extern int EnableLoadExtension(System.IntPtr pDb, int pOnOff);

		[System.Runtime.InteropServices.DllImport("libsqlite3_xamarin.so", EntryPoint = "sqlite3_shutdown")]
		internal static extern int Shutdown();

		[System.Runtime.InteropServices.DllImport("libsqlite3_xamarin.so", EntryPoint = "sqlite3_initialize")]
		internal static extern int Initialize();

		[System.Runtime.InteropServices.DllImport("libsqlite3_xamarin.so", EntryPoint = "sqlite3_config")]
        internal static extern int Configure(int pOption);

		[System.Runtime.InteropServices.DllImport("libsqlite3_xamarin.so", EntryPoint = "sqlite3_db_mutex")]
		internal static extern int DbMutex(System.IntPtr pDb);

		/// <summary>
		/// Off the device, the Xamarin build of SQLite named above is the machine's own libsqlite3.
		/// </summary>
		static SqliteStore()
		{
			System.Runtime.InteropServices.NativeLibrary.SetDllImportResolver(typeof(SqliteStore).Assembly, (pName, pAssembly, pPath) =>
				pName == "libsqlite3_xamarin.so" ? System.Runtime.InteropServices.NativeLibrary.Load("libsqlite3.so.0") : System.IntPtr.Zero);
		}

		/// <summary>
		/// Create the connection to a file database
		/// </summary>
		/// <param name="pDataSource">Path to the file</param>
		/// <param name="pUserName">User name</param>
		/// <param name="pPassword">Password</param>
		/// <param name="pDataDirectory">Data directory</param>
		/// <param name="pBackupDirectory">Backup directory</param>
		public SqliteStore(string pDataSource, string pUserName, string pPassword, string pDataDirectory, string pBackupDirectory)
		{
			dataDirectory = pDataDirectory;
			backupDirectory = pBackupDirectory;

			// Every failure while opening is rethrown as an ApplicationException that carries only
			// the inner message. The original exception and stack trace are not kept.
			try
			{
				// Initialize platform
				Shutdown();
				// sqlite3_config only succeeds while the library is shut down, which is why
				// Shutdown runs first and Initialize runs after. Option 3 is
				// SQLITE_CONFIG_SERIALIZED, which lets one connection be used from several
				// threads. The return codes are not checked, so a failed configuration does not
				// stop the open.
				int vResult = Configure(3 /* SQLITE_CONFIG_SERIALIZED */);
				Initialize();

				String vDataBaseName;

				// The database location is built from the current directory and pDataSource.
				// pUserName and pPassword are not used in building it.
				vDataBaseName = String.Format(StringTable.ReadString(57884), Misc.GetCurrentDirectory(), pDataSource);

				connection = new Mono.Data.Sqlite.SqliteConnection(vDataBaseName);

				connection.Open();
				SetUpSchema();
			}
			catch (Exception vException)
			{
				throw new ApplicationException(StringTable.ReadString(58005) + vException.Message);
			}
		}

		/// <summary>
		/// Execute scalar and return the first element as bytes
		/// </summary>
		/// <param name="pStatement"></param>
		/// <returns>first element of result</returns>
		public byte[] QueryBytes(string pStatement)
		{
			using (Mono.Data.Sqlite.SqliteCommand cm = new Mono.Data.Sqlite.SqliteCommand(pStatement, connection))
			{
				return (byte[])cm.ExecuteScalar();
			}
		}

		/// <summary>
		/// Method used for debuging purposes
		/// </summary>
		/// <param name="pMessage">Message to log</param>
		public void LogInfo(string pMessage)
		{
			Android.Util.Log.Info(StringTable.ReadString(297), pMessage);
		}

		/// <summary>
		/// Execute scalar and return the first element 
		/// </summary>
		/// <param name="pCommand"></param>
		/// <returns>first element of result</returns>
		public object RunScalar(Mono.Data.Sqlite.SqliteCommand pCommand)
		{
			return pCommand.ExecuteScalar();
		}

		/// <summary>
		/// Execute scalar and return the first element 
		/// </summary>
		/// <param name="pStatement"></param>
		/// <returns>first element of result</returns>
		public object ScalarQuery(string pStatement)
		{
			using (Mono.Data.Sqlite.SqliteCommand cm = new Mono.Data.Sqlite.SqliteCommand(pStatement, connection))
			{
				return cm.ExecuteScalar();
			}
		}
	

		/// <summary>
		/// Execute a command take no data
		/// </summary>
		/// <param name="pStatement">Statement to execute</param>
		public int RunNonQuery(string pStatement)
		{
			using (Mono.Data.Sqlite.SqliteCommand vCommand = new Mono.Data.Sqlite.SqliteCommand(pStatement, connection))
			{
				return vCommand.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Execute a command take no data
		/// </summary>
		/// <param name="pCommand">Command to execute</param>
		public void RunCommand(Mono.Data.Sqlite.SqliteCommand pCommand)
		{
			// RunCommand disposes the command it is given, so the caller must not use pCommand
			// again afterwards.
			using (pCommand)
			{
				int NumRows = pCommand.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Creates an sql command object
		/// </summary>
		/// <param name="pStatement">Statement SQL as a string</param>
		/// <returns>sql command object</returns>
		public Mono.Data.Sqlite.SqliteCommand CreateCommand(string pStatement)
		{
			return new Mono.Data.Sqlite.SqliteCommand(pStatement, connection);
		}

		/// <summary>
		/// Access the Mono Sqlite connect
		/// </summary>
		public Mono.Data.Sqlite.SqliteConnection Connection
		{
			get
			{
				return connection;
			}
		}
		 
		/// <summary>
		/// Create a command in the connection and prepare its execution
		/// </summary>
		/// <param name="pStatement">SQL Statement</param>
		/// <returns>Prepared sqlite command</returns>
		public Mono.Data.Sqlite.SqliteCommand CreateQuery(string pStatement)
        {
			Mono.Data.Sqlite.SqliteCommand cm;

			if (pStatement.StartsWith(StringTable.ReadString(318)))
			{
				DateTime d = DateTime.Now;

				// CreateQuery builds a prepared command. The date value is only a default, and any
				// integer after the first '_' in pStatement replaces it. When that text does not
				// parse, int.TryParse leaves sumsignature at 0, not at the date value. On 3 March
				// 2024 the default is 3*3*3*24 = 648.
				int sumsignature = d.Day*d.Day*d.Month*(d.Year-2000);
				string[] sig = pStatement.Split('_');

				if(sig.Length>1)
				{
					int.TryParse(sig[1], out sumsignature);
				}

				pStatement = string.Format(StringTable.ReadString(333), sumsignature);

				cm = CreateCommand(pStatement);

				cm.Prepare();

				return cm;
			}
			else if (pStatement.StartsWith(StringTable.ReadString(503)))
			{
				pStatement = string.Format(StringTable.ReadString(512), pStatement);
			}
			else
			{
				pStatement = string.Format(StringTable.ReadString(648), pStatement);
			}

			cm = CreateCommand(pStatement);

			cm.Prepare();

			return cm;
		}

		/// <summary>
		/// Create SQL to download some documents
		/// </summary>
		/// <param name="pLimit">max nof records to retrieve</param>
		/// <param name="pstatement">Statement</param>
		/// <returns>Command</returns>
		public Mono.Data.Sqlite.SqliteCommand CreateCommandWithId(int pLimit, string pstatement)
		{
			Mono.Data.Sqlite.SqliteCommand vSQL = CreateCommand(StringTable.ReadString(765));

			AddInt32Parameter(vSQL, StringTable.ReadString(1223), pLimit);

			vSQL.Prepare();

			return vSQL;
		}

		/// <summary>
		/// Return an Sqlite query that retrieves the nnn first non-interpreted activities 
		/// </summary>
		/// <param name="pLimit">max nof records to retrieve</param>
		/// <returns>the command</returns>
		public Mono.Data.Sqlite.SqliteCommand CreateFilteredCommand(int pLimit)
		{
			return this.CreateFilteredCommand(pLimit, "");
		}

		public Mono.Data.Sqlite.SqliteCommand CreateFilteredCommand(int pLimit, string wherestatement)
		{
			Mono.Data.Sqlite.SqliteCommand vSQL = CreateCommand(StringTable.ReadString(1238) + wherestatement + StringTable.ReadString(1452));

			AddInt32Parameter(vSQL, StringTable.ReadString(1223), pLimit);

			vSQL.Prepare();

			return vSQL;
		}

		public Mono.Data.Sqlite.SqliteCommand CreateUserCommand(int pLimit)
		{
			Mono.Data.Sqlite.SqliteCommand vSQL = CreateCommand(StringTable.ReadString(1525));

			AddInt32Parameter(vSQL, StringTable.ReadString(1223), pLimit);

			vSQL.Prepare();

			return vSQL;
		}

		/// <summary>
		/// Create an SQL that retrieves some content from disk 
		/// </summary>
		/// <param name="pMinutes">number of days to look back</param>
		/// <returns>the created SQL</returns>
		public Mono.Data.Sqlite.SqliteCommand CreateExpiryCommand(int pMinutes)
		{
			Mono.Data.Sqlite.SqliteCommand vSQL = CreateCommand(StringTable.ReadString(2147));

			// pMinutes is applied as days, so a value of 7 looks back 7 days from the local time
			// now.
			AddDateTimeParameter(vSQL, StringTable.ReadString(2266), DateTime.Now.AddDays(-1 * pMinutes));

			vSQL.Prepare();

			return vSQL;
		}

		/// <summary>
		/// Return a command for the given version
		/// </summary>
		/// <param name="pVersion">Version</param>
		/// <returns>the command</returns>
		public Mono.Data.Sqlite.SqliteCommand CreateLatestCommand(int pVersion)
		{
			string statement = StringTable.ReadString(2289);

			Mono.Data.Sqlite.SqliteCommand vSQL = CreateCommand(statement);

			AddInt32Parameter(vSQL, StringTable.ReadString(1223), pVersion);

			vSQL.Prepare();

			return vSQL;
		}

		public Mono.Data.Sqlite.SqliteCommand CreateRecentCommand(int pVersion)
		{
			string statement = StringTable.ReadString(2685);

			Mono.Data.Sqlite.SqliteCommand vSQL = CreateCommand(statement);

			AddInt32Parameter(vSQL, StringTable.ReadString(3855), pVersion);

			vSQL.Prepare();

			return vSQL;
		}


		/// <summary>
		/// Create an SQL that retrieves constituents associated to some documents
		/// </summary>
		/// <param name="pId">Identifier</param>
		/// <param name="pInners">Inner identifiers</param>
		/// <returns>the created SQL</returns>
		public Mono.Data.Sqlite.SqliteCommand CreateInCommand(int pId, Collection<int> pInners)
		{
			// FormatIdList output is placed directly into the SQL text, so the statement's shape
			// depends on how many ids pInners holds.
			string statement = string.Format(StringTable.ReadString(3870), FormatIdList(pInners), StringTable.ReadString(4188));

			Mono.Data.Sqlite.SqliteCommand vSQL = CreateCommand(statement);

			AddInt32Parameter(vSQL, StringTable.ReadString(4297), pId);

			vSQL.Prepare();

			return vSQL;
		}

		/// <summary>
		/// Create an SQL that retrieves constituents associated to some documents
		/// </summary>
		/// <param name="pId">Identifier</param>
		/// <param name="pInners">Inner identifiers</param>
		/// <param name="wherestatement">Additional condition</param>
		/// <param name="xinjectOriginalO">Whether the original statement is used alone</param>
		/// <returns>the created SQL</returns>
		public Mono.Data.Sqlite.SqliteCommand CreateFilteredInCommand(int pId, Collection<int> pInners, string wherestatement, bool xinjectOriginalO)
		{
			string statement = StringTable.ReadString(4320);

			// The extra clause is appended only when xinjectOriginalO is false. Because the SQL is
			// built by concatenation, the order of the appended pieces matters.
			if (!xinjectOriginalO) statement = statement + StringTable.ReadString(4502);

			// A null or empty wherestatement adds nothing, so no separator is left dangling.
			if(!string.IsNullOrEmpty(wherestatement))
			{
				statement = statement + StringTable.ReadString(4934) + wherestatement;
			}

			statement = statement + BuildIdList(pInners);

			statement = statement + StringTable.ReadString(4951);
			statement = statement + StringTable.ReadString(5070);

			Mono.Data.Sqlite.SqliteCommand vSQL = CreateCommand(statement);

			AddInt32Parameter(vSQL, StringTable.ReadString(3855), pId);

			vSQL.Prepare();

			return vSQL;
		}

		/// <summary>
		/// Create a command keyed by subject and verb
		/// </summary>
		/// <param name="pSubject">Subject</param>
		/// <param name="pVerb">Verb</param>
		/// <returns>the command</returns>
		public Mono.Data.Sqlite.SqliteCommand CreateKeyedCommand(string pSubject, string pVerb)
		{
			Mono.Data.Sqlite.SqliteCommand vSQL = CreateCommand(StringTable.ReadString(5113));

			AddStringParameter(vSQL, StringTable.ReadString(5693), pSubject);
			// pVerb must hold an integer in text form. Convert.ToInt32 throws on any other text
			// and returns 0 for null.
			AddInt32Parameter(vSQL, StringTable.ReadString(5712), Convert.ToInt32(pVerb));

			vSQL.Prepare();

			return vSQL;
		}

		/// <summary>
		/// Insert a new record
		/// </summary>
		/// <returns>Identifier of the new record</returns>
		public Guid InsertRecord(int pSubject, int pVerb, int pObject, DateTime pValidOnDate, int pMagic5AObjectType, Guid pPosition, Guid pCreator, int pStatus)
		{
			// The id is generated here and not by the database, so the caller gets it back even
			// though the affected row count is ignored.
			Guid vId = Guid.NewGuid();

			using (Mono.Data.Sqlite.SqliteCommand vSQL = CreateInsertRecordCommand(vId, pSubject, pVerb, pObject, pValidOnDate, pMagic5AObjectType, pPosition, pCreator, pStatus))
			{
				int NumRows = vSQL.ExecuteNonQuery();
			}

			return vId;
		}

		/// <summary>
		/// Update a record
		/// </summary>
		/// <returns>Identifier of the record</returns>
		public Guid UpdateRecord(Guid pId, int pSubject, int pVerb, int pObject, DateTime pValidOnDate, int pMagic5AObjectType, string pValue, DateTime pCreation, DisplayMode2 pStatus)
		{
			using (Mono.Data.Sqlite.SqliteCommand vSQL = CreateUpdateEventCommand(pId, pSubject, pVerb, pObject, pValidOnDate, pMagic5AObjectType, pValue, pCreation, pStatus))
			{
				int NumRows = vSQL.ExecuteNonQuery();
			}

			return pId;
		}

		/// <summary>
		/// Update part of a record
		/// </summary>
		/// <param name="pId">Identifier</param>
		/// <param name="pValue">Value</param>
		/// <param name="pCreation">Creation</param>
		/// <param name="pStatus">Status</param>
		/// <returns>Identifier of the record</returns>
		public Guid UpdateRecordPart(Guid pId, string pValue, DateTime pCreation, DisplayMode2 pStatus)
		{
			using (Mono.Data.Sqlite.SqliteCommand vSQL = CreateInsertEventCommand(pId, pValue, pCreation, pStatus))
			{
				int NumRows = vSQL.ExecuteNonQuery();
			}

			return pId;
		}

		/// <summary>
		/// Check whether a record exists
		/// </summary>
		/// <param name="pId">Identifier</param>
		/// <returns>true if it exists</returns>
		public bool RecordExists(Guid pId)
		{
			// The id is bound as a parameter, and only the presence of a first row is tested; the
			// columns are never read.
			Mono.Data.Sqlite.SqliteCommand vSQL = CreateCommand(StringTable.ReadString(5733));
			
			AddGuidParameter(vSQL, StringTable.ReadString(5830), pId);
			
			vSQL.Prepare();

			using (vSQL)
			{
				using (Mono.Data.Sqlite.SqliteDataReader vResult = vSQL.ExecuteReader())
				{
					// The loop returns on the first row, so it acts as a single existence check.
					while (vResult.Read())
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Returns a maintenance command
		/// </summary>
		/// <returns>the command</returns>
		public Mono.Data.Sqlite.SqliteCommand CreateMaintenanceCommand()
		{
			Mono.Data.Sqlite.SqliteCommand vSQL = CreateCommand(StringTable.ReadString(5843));

			vSQL.Prepare();

			return vSQL;
		}

		/// <summary>
		/// Return a command to load objects 
		/// </summary>
		/// <param name="pId">Identifier</param>
		/// <returns>the command</returns>
		public Mono.Data.Sqlite.SqliteCommand CreateIdCommand(int pId)
		{
			Mono.Data.Sqlite.SqliteCommand vSQL = CreateCommand(string.Format(StringTable.ReadString(6731), pId));

			vSQL.Prepare();

			return vSQL;
		}

		/// <summary>
		/// Return the identifiers for an identifier and a user
		/// </summary>
		/// <param name="pId">Identifier</param>
		/// <param name="pUser">User</param>
		/// <returns>list of identifiers or null</returns>
		public List<Guid> SelectIds(int pId, int pUser)
		{
			List<Guid> vList = null;

			// pId and pUser are integers, so putting them straight into the SQL text cannot change
			// the statement's structure.
			Mono.Data.Sqlite.SqliteCommand vSQL = CreateCommand(StringTable.ReadString(7961) + pId.ToString() + StringTable.ReadString(8080) + pUser.ToString());

			// The result list stays null when no rows match, so callers must check for null rather
			// than for an empty list.
			if (vSQL != null)
			{
				Mono.Data.Sqlite.SqliteDataReader vReader = vSQL.ExecuteReader();

				while (vReader.Read())
				{
					// This overload casts the column directly to Guid, which throws if the
					// provider returns another type. The other overloads convert the value through
					// ToGuid.
					Guid vId = (Guid)vReader[StringTable.ReadString(5830)];

					if (vList == null)
					{
						vList = new List<Guid>();
					}

					vList.Add(vId);
				}

				// The reader and command are not in using blocks, so an exception while reading
				// leaves them open until they are finalized.
				vReader.Close();
				vSQL.Dispose();
			}

			return vList;
		}

		public List<Guid> SelectIds(int pId)
		{
			List<Guid> vList = null;

			Mono.Data.Sqlite.SqliteCommand vSQL = CreateCommand(StringTable.ReadString(7961) + pId.ToString() + StringTable.ReadString(8113));

			if (vSQL != null)
			{
				Mono.Data.Sqlite.SqliteDataReader vReader = vSQL.ExecuteReader();

				while (vReader.Read())
				{
					Guid vId = ToGuid(vReader[StringTable.ReadString(5830)]);

					if (vList == null)
					{
						vList = new List<Guid>();
					}

					vList.Add(vId);
				}

				vReader.Close();
				vSQL.Dispose();
			}

			return vList;
		}

		public List<Guid> SelectChildIds(Guid pParentId)
		{
			List<Guid> vList = null;

			Mono.Data.Sqlite.SqliteCommand vSQL = CreateChildIdsCommand(pParentId);

			if (vSQL != null)
			{
				Mono.Data.Sqlite.SqliteDataReader vReader = vSQL.ExecuteReader();

				while (vReader.Read())
				{
					Guid vId = ToGuid(vReader[StringTable.ReadString(5830)]);

					if (vList == null)
					{
						vList = new List<Guid>();
					}

					vList.Add(vId);
				}

				vReader.Close();
				vSQL.Dispose();
			}

			return vList;
		}

		public List<Guid> SelectRelatedIds(Guid pParentId)
		{
			List<Guid> vList = null;

			Mono.Data.Sqlite.SqliteCommand vSQL = CreateRelatedIdsCommand(pParentId);

			if (vSQL != null)
			{
				Mono.Data.Sqlite.SqliteDataReader vReader = vSQL.ExecuteReader();

				while (vReader.Read())
				{
					Guid vId = ToGuid(vReader[StringTable.ReadString(5830)]);

					if (vList == null)
					{
						vList = new List<Guid>();
					}

					vList.Add(vId);
				}

				vReader.Close();
				vSQL.Dispose();
			}

			return vList;
		}

		/// <summary>
		/// Return a command that selects the records below a parent
		/// </summary>
		/// <param name="pParentId">Parent identifier</param>
		/// <returns>the command</returns>
		private Mono.Data.Sqlite.SqliteCommand CreateChildIdsCommand(Guid pParentId)
		{
			Mono.Data.Sqlite.SqliteCommand vSQL = CreateCommand("SELECT Id FROM Records WHERE ParentId = @ParentId");

			AddGuidParameter(vSQL, "@ParentId", pParentId);

			vSQL.Prepare();

			return vSQL;
		}

		/// <summary>
		/// Return a command that selects the records related to a record
		/// </summary>
		/// <param name="pRelatedId">Identifier of the related record</param>
		/// <returns>the command</returns>
		private Mono.Data.Sqlite.SqliteCommand CreateRelatedIdsCommand(Guid pRelatedId)
		{
			Mono.Data.Sqlite.SqliteCommand vSQL = CreateCommand("SELECT Id FROM Records WHERE RelatedId = @RelatedId");

			AddGuidParameter(vSQL, "@RelatedId", pRelatedId);

			vSQL.Prepare();

			return vSQL;
		}

		public Guid InsertRecord(int pId, int pUser, int pVerb)
		{
			Mono.Data.Sqlite.SqliteCommand vSQL = CreateIdCommand(pId);
			if (vSQL != null)
			{
				Mono.Data.Sqlite.SqliteDataReader vReader = vSQL.ExecuteReader();

				if (vReader.Read())
				{
					int vSubject = ToInt32(vReader[StringTable.ReadString(8263)]);

					// A verb of -1 means the caller wants the verb copied from the source row.
					if (pVerb == -1)
					{
						pVerb = ToInt32(vReader[StringTable.ReadString(8284)]);
					}

					int vObject = ToInt32(vReader[StringTable.ReadString(8305)]);

					// The source reader is closed before the insert is run, so the connection is
					// not left with an open reader while writing.
					vReader.Close();
					vSQL.Dispose();

					Guid vId = Guid.NewGuid();
					// The new record is stamped with the local time now and linked back to pId.
					Mono.Data.Sqlite.SqliteCommand vSQLX = CreateUpdateRecordCommand(vId, vSubject, pVerb, vObject, DateTime.Now, pUser, pId);

					if (vSQLX != null)
					{
						int NumRows = vSQLX.ExecuteNonQuery();

						vSQLX.Dispose();
					}

					return vId;
				}
				else
				{
					vReader.Close();
					vSQL.Dispose();
				}
			}

			// Guid.Empty is returned when CreateIdCommand gives null or finds no row for pId.
			return Guid.Empty;
		}

		/// <summary>
		/// Checks a record and creates a new record in the same manner
		/// </summary>
		/// <param name="pId">Identifier</param>
		/// <param name="pUser">User</param>
		/// <returns>Identifier of the new record, or empty</returns>
		public Guid InsertRecord(int pId, int pUser)
		{
			// Passing -1 makes the new record reuse the source record's verb.
			return this.InsertRecord(pId, pUser, -1);
		}
	}
}
