/*
 * Lazily creates and prepares the SQLite insert, update and delete commands for this transfer
 * kind, caching each in the base fields. Insert and update carry six parameters, mixing plain,
 * integer and date-time kinds, while delete carries one.
 */
using Mono.Data.Sqlite;
using nornedex.General.DataTransfer;

namespace Transfers
{
	public class UpdateCommandSet : TransferCommandBase
	{	
		public UpdateCommandSet (EntityTransactionStore store) :
			base (store)
		{	
			// The transfer parameters and message prefix are set once and never changed by this
			// class.
			TransferParameters = new DataTransferParameters (StringTable.ReadString (20321));
			MessagePrefix = store.GetString (2131427349);
		}
		
		public override SqliteCommand InsertCommand {
			get {
				// Only a null field triggers creation, so the command is prepared once per
				// instance.
				if (InsertCmd == null) {
					InsertCmd = Sqlite2.CommandFactory.CreateCommand (StringTable.ReadString (19275));
					Sqlite2.CommandFactory.AddParameter (InsertCmd, StringTable.ReadString (1640));
					// Entries 1647 and 511 go through the Int and DateTime helpers; the other four
					// use the plain AddParameter.
					Sqlite2.CommandFactory.AddIntParameter (InsertCmd, StringTable.ReadString (1647));
					Sqlite2.CommandFactory.AddParameter (InsertCmd, StringTable.ReadString (19611));
					Sqlite2.CommandFactory.AddParameter (InsertCmd, StringTable.ReadString (19620));
					Sqlite2.CommandFactory.AddParameter (InsertCmd, StringTable.ReadString (19631));
					Sqlite2.CommandFactory.AddDateTimeParameter (InsertCmd, StringTable.ReadString (511));
					InsertCmd.Prepare ();
				}
				
				return InsertCmd;
			}
		}
		
		public override SqliteCommand UpdateCommand {
			get {
				if (UpdateCmd == null) {
					// Mirrors the insert's parameter list and helper choices exactly; only the SQL
					// text entry differs.
					UpdateCmd = Sqlite2.CommandFactory.CreateCommand (StringTable.ReadString (19644));
					Sqlite2.CommandFactory.AddParameter (UpdateCmd, StringTable.ReadString (1640));
					Sqlite2.CommandFactory.AddIntParameter (UpdateCmd, StringTable.ReadString (1647));
					Sqlite2.CommandFactory.AddParameter (UpdateCmd, StringTable.ReadString (19611));
					Sqlite2.CommandFactory.AddParameter (UpdateCmd, StringTable.ReadString (19620));
					Sqlite2.CommandFactory.AddParameter (UpdateCmd, StringTable.ReadString (19631));
					Sqlite2.CommandFactory.AddDateTimeParameter (UpdateCmd, StringTable.ReadString (511));
					UpdateCmd.Prepare ();
				}
				
				return UpdateCmd;
			}
		}
		
		public override SqliteCommand DeleteCommand {
			get {
				if (DeleteCmd == null) {
					DeleteCmd = Sqlite2.CommandFactory.CreateCommand (StringTable.ReadString (20236));
					Sqlite2.CommandFactory.AddParameter (DeleteCmd, StringTable.ReadString (1640));
					DeleteCmd.Prepare ();
				}
				
				return DeleteCmd;
			}
		}
	}
}
