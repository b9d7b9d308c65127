/*
 * Supplies one transfer entity's prepared SQLite statements. The constructor picks the transfer
 * parameters and message prefix. Each command getter builds its statement from the string table on
 * first use, then returns the cached instance. Insert and update bind the same three text
 * parameters, and delete binds only the first of them.
 */
using Mono.Data.Sqlite;
using System.Data;
using System.Data.Common;
using UtilitiesMD;

namespace Transfers {
    public class ExtendedStatementSet : TransferCommandBase {
        public ExtendedStatementSet(EntityTransactionStore store)
			: base(store)
		{
			TransferParameters = new nornedex.General.DataTransfer.DataTransferParameters(StringTable.ReadString(2932));
			MessagePrefix = store.GetString(2131427365);
		}
		public override SqliteCommand InsertCommand
		{
			get
			{
				// The command is built only on first access and stays in the base field, so later
				// reads reuse it without preparing it again.
				if (InsertCmd==null)
				{
					InsertCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(2207));
					Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(1640));
					Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(2447));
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
					// Parameter names and order match the insert command, so the same values can
					// be bound to either statement.
					UpdateCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(2479));
					Sqlite2.CommandFactory.AddTextParameter(UpdateCmd, StringTable.ReadString(1640));
					Sqlite2.CommandFactory.AddTextParameter(UpdateCmd, StringTable.ReadString(2447));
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
					DeleteCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(2837));
					Sqlite2.CommandFactory.AddTextParameter(DeleteCmd, StringTable.ReadString(1640));
					DeleteCmd.Prepare();
				}
				return DeleteCmd;
			}
		}
	}
}
