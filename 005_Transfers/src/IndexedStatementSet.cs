/*
 * Holds the prepared SQLite statements used to transfer one entity. The constructor selects its
 * transfer parameters and message prefix. Each command getter creates, fills and prepares its
 * statement on first access, then returns that same cached object.
 */
using Mono.Data.Sqlite;
using System.Data;
using System.Data.Common;
using UtilitiesMD;

namespace Transfers {
    public class IndexedStatementSet : TransferCommandBase {
        public IndexedStatementSet(EntityTransactionStore store)
			: base(store)
		{
			TransferParameters = new nornedex.General.DataTransfer.DataTransferParameters(StringTable.ReadString(3669));
			MessagePrefix = store.GetString(2131427366);
		}
		public override SqliteCommand InsertCommand
		{
			get
			{
				// The null check makes creation lazy and one-time, so Prepare runs only on this
				// first pass.
				if (InsertCmd==null)
				{
					InsertCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(2967));
					Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(1640));
					Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(3205));
					Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(2462));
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
					// Update binds the same three parameter names in the same order as insert, so
					// one row's values can serve either statement.
					UpdateCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(3218));
					Sqlite2.CommandFactory.AddTextParameter(UpdateCmd, StringTable.ReadString(1640));
					Sqlite2.CommandFactory.AddTextParameter(UpdateCmd, StringTable.ReadString(3205));
					Sqlite2.CommandFactory.AddTextParameter(UpdateCmd, StringTable.ReadString(2462));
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
					DeleteCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(3574));
					// Delete binds only the first parameter, the one all three statements share.
					Sqlite2.CommandFactory.AddTextParameter(DeleteCmd, StringTable.ReadString(1640));
					DeleteCmd.Prepare();
				}
				return DeleteCmd;
			}
		}
	}
}
