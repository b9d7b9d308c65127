/*
 * Provides the lazily built, prepared SQLite insert, update and delete commands for one transfer
 * kind, plus its transfer parameters and message prefix, on top of TransferCommandBase. Each
 * getter caches its command in the base field, so later reads reuse one prepared object.
 */
using Mono.Data.Sqlite;
using nornedex.General.DataTransfer;

namespace Transfers
{
	public class QueryCommandSet : TransferCommandBase
	{	
		public QueryCommandSet (EntityTransactionStore store) :
			base (store)
		{	
			// Both values are set once here, from the string table and the store's lookup.
			TransferParameters = new DataTransferParameters (StringTable.ReadString (20999));
			MessagePrefix = store.GetString (2131427345);
		}
		
		public override SqliteCommand InsertCommand {
			get {
				// Creation runs only while the field is null; parameters go in before Prepare so
				// it sees them all.
				if (InsertCmd == null) {
					InsertCmd = Sqlite2.CommandFactory.CreateCommand (StringTable.ReadString (20346));
					Sqlite2.CommandFactory.AddParameter (InsertCmd, StringTable.ReadString (1640));
					Sqlite2.CommandFactory.AddParameter (InsertCmd, StringTable.ReadString (4407));
					Sqlite2.CommandFactory.AddParameter (InsertCmd, StringTable.ReadString (14971));
					InsertCmd.Prepare ();
				}
				
				return InsertCmd;
			}
		}
		
		public override SqliteCommand UpdateCommand {
			get {
				if (UpdateCmd == null) {
					// Same three parameters as the insert; only the SQL text entry differs.
					UpdateCmd = Sqlite2.CommandFactory.CreateCommand (StringTable.ReadString (20570));
					Sqlite2.CommandFactory.AddParameter (UpdateCmd, StringTable.ReadString (1640));
					Sqlite2.CommandFactory.AddParameter (UpdateCmd, StringTable.ReadString (4407));
					Sqlite2.CommandFactory.AddParameter (UpdateCmd, StringTable.ReadString (14971));
					UpdateCmd.Prepare ();
				}
				
				return UpdateCmd;
			}
		}
		
		public override SqliteCommand DeleteCommand {
			get {
				if (DeleteCmd == null) {
					DeleteCmd = Sqlite2.CommandFactory.CreateCommand (StringTable.ReadString (20912));
					Sqlite2.CommandFactory.AddParameter (DeleteCmd, StringTable.ReadString (1640));
					DeleteCmd.Prepare ();
				}
				
				return DeleteCmd;
			}
		}
	}
}
