/*
 * Builds the SQLite statements that transfer one entity and also keeps a sync tracker passed in by
 * the caller. Each getter creates its statement once, adds its parameters and prepares it, caching
 * it in the base field for later calls. Insert and update share four parameters of text, integer,
 * real and text kinds, while delete uses only the first.
 */
using Mono.Data.Sqlite;
using System.Data;
using System.Data.Common;
using UtilitiesMD;

namespace Transfers {
    public class PrimaryStatementSet : TransferCommandBase {
        public PrimaryStatementSet(EntityTransactionStore store, ISyncTarget tracker)
			: base(store)
		{
			TransferParameters = new nornedex.General.DataTransfer.DataTransferParameters(StringTable.ReadString(2194));
			MessagePrefix = store.GetString(2131427364);
			// The tracker is stored as given, and the constructor does not check it for null.
			Tracker = tracker;
		}
		public override SqliteCommand InsertCommand
		{
			get
			{
				if (InsertCmd==null)
				{
					InsertCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(1380));
					Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(1640));
					Sqlite2.CommandFactory.AddIntegerParameter(InsertCmd, StringTable.ReadString(1647));
					Sqlite2.CommandFactory.AddRealParameter(InsertCmd, StringTable.ReadString(511));
					Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(1658));
					InsertCmd.Prepare();
				}
				return InsertCmd;
			}
		}
		public override SqliteCommand UpdateCommand
		{
			get
			{
				if (UpdateCmd==null)
				{
					UpdateCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(1675));
					// These are the same names, kinds and order as the insert parameters, so one
					// set of values binds to either statement.
					Sqlite2.CommandFactory.AddTextParameter(UpdateCmd, StringTable.ReadString(1640));
					Sqlite2.CommandFactory.AddIntegerParameter(UpdateCmd, StringTable.ReadString(1647));
					Sqlite2.CommandFactory.AddRealParameter(UpdateCmd, StringTable.ReadString(511));
					Sqlite2.CommandFactory.AddTextParameter(UpdateCmd, StringTable.ReadString(1658));
					UpdateCmd.Prepare();
				}
				return UpdateCmd;
			}
		}
		public override SqliteCommand DeleteCommand
		{
			get
			{
				if (DeleteCmd==null)
				{
					DeleteCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(2121));
					Sqlite2.CommandFactory.AddTextParameter(DeleteCmd, StringTable.ReadString(1640));
					DeleteCmd.Prepare();
				}
				return DeleteCmd;
			}
		}
	}
}
