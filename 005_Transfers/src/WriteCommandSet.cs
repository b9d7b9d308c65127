/*
 * Supplies cached, prepared SQLite insert, update and delete commands for this transfer kind.
 * Insert and update bind integer, plain, date-time and binary parameters, and delete binds one
 * plain parameter.
 */
using Mono.Data.Sqlite;
using nornedex.General.DataTransfer;

namespace Transfers
{
	public class WriteCommandSet : TransferCommandBase
	{	
		public WriteCommandSet (EntityTransactionStore store) :
			base (store)
		{	
			// Set once per instance from the string table and the store's lookup.
			TransferParameters = new DataTransferParameters (StringTable.ReadString (19230));
			MessagePrefix = store.GetString (2131427344);
		}
		
		public override SqliteCommand InsertCommand {
			get {
				// The command is built and prepared on first use only; later calls skip this
				// block.
				if (InsertCmd == null) {
					InsertCmd = Sqlite2.CommandFactory.CreateCommand (StringTable.ReadString (18616));
					// Here the integer parameter comes before entry 1640, unlike the other command
					// sets, which add 1640 first.
					Sqlite2.CommandFactory.AddIntParameter (InsertCmd, StringTable.ReadString (1647));
					Sqlite2.CommandFactory.AddParameter (InsertCmd, StringTable.ReadString (1640));
					Sqlite2.CommandFactory.AddDateTimeParameter (InsertCmd, StringTable.ReadString (511));
					Sqlite2.CommandFactory.AddBinaryParameter (InsertCmd, StringTable.ReadString (18860));
					InsertCmd.Prepare ();
				}
				
				return InsertCmd;
			}
		}
		
		public override SqliteCommand UpdateCommand {
			get {
				if (UpdateCmd == null) {
					UpdateCmd = Sqlite2.CommandFactory.CreateCommand (StringTable.ReadString (18885));
					Sqlite2.CommandFactory.AddIntParameter (UpdateCmd, StringTable.ReadString (1647));
					Sqlite2.CommandFactory.AddParameter (UpdateCmd, StringTable.ReadString (1640));
					Sqlite2.CommandFactory.AddDateTimeParameter (UpdateCmd, StringTable.ReadString (511));
					Sqlite2.CommandFactory.AddBinaryParameter (UpdateCmd, StringTable.ReadString (18860));
					UpdateCmd.Prepare ();
				}
				
				return UpdateCmd;
			}
		}
		
		public override SqliteCommand DeleteCommand {
			get {
				if (DeleteCmd == null) {
					// Delete keys only on entry 1640, as in every other command set.
					DeleteCmd = Sqlite2.CommandFactory.CreateCommand (StringTable.ReadString (19125));
					Sqlite2.CommandFactory.AddParameter (DeleteCmd, StringTable.ReadString (1640));
					DeleteCmd.Prepare ();
				}
				
				return DeleteCmd;
			}
		}
	}
}
