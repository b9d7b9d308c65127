/*
 * Builds and caches the prepared SQLite commands for another transfer kind, in the same shape as
 * the other command sets: insert and update share one parameter list, and delete keys on a single
 * parameter.
 */
using Mono.Data.Sqlite;
using nornedex.General.DataTransfer;

namespace Transfers
{
	public class ReadCommandSet : TransferCommandBase
	{	
		public ReadCommandSet (EntityTransactionStore store) :
			base (store)
		{	
			// Fixed at construction; these entries differ from the other command sets, as do the
			// SQL text entries below.
			TransferParameters = new DataTransferParameters (StringTable.ReadString (18581));
			MessagePrefix = store.GetString (2131427334);
		}
		
		public override SqliteCommand InsertCommand {
			get {
				// First access creates and prepares the command; every later access returns the
				// cached one.
				if (InsertCmd == null) {
					InsertCmd = Sqlite2.CommandFactory.CreateCommand (StringTable.ReadString (17888));
					Sqlite2.CommandFactory.AddParameter (InsertCmd, StringTable.ReadString (1640));
					Sqlite2.CommandFactory.AddParameter (InsertCmd, StringTable.ReadString (2447));
					Sqlite2.CommandFactory.AddParameter (InsertCmd, StringTable.ReadString (14971));
					InsertCmd.Prepare ();
				}
				
				return InsertCmd;
			}
		}
		
		public override SqliteCommand UpdateCommand {
			get {
				if (UpdateCmd == null) {
					UpdateCmd = Sqlite2.CommandFactory.CreateCommand (StringTable.ReadString (18128));
					Sqlite2.CommandFactory.AddParameter (UpdateCmd, StringTable.ReadString (1640));
					Sqlite2.CommandFactory.AddParameter (UpdateCmd, StringTable.ReadString (2447));
					Sqlite2.CommandFactory.AddParameter (UpdateCmd, StringTable.ReadString (14971));
					UpdateCmd.Prepare ();
				}
				
				return UpdateCmd;
			}
		}
		
		public override SqliteCommand DeleteCommand {
			get {
				if (DeleteCmd == null) {
					// Entry 1640 is the only delete parameter and is also the first parameter of
					// the insert and update.
					DeleteCmd = Sqlite2.CommandFactory.CreateCommand (StringTable.ReadString (18486));
					Sqlite2.CommandFactory.AddParameter (DeleteCmd, StringTable.ReadString (1640));
					DeleteCmd.Prepare ();
				}
				
				return DeleteCmd;
			}
		}
	}
}
