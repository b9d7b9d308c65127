/*
 * Provides an insert-only command set. The insert statement is formatted from a string-table
 * template, given eight parameters and prepared once on first access. The update and delete
 * getters yield null.
 */
using Mono.Data.Sqlite;
using System.Data;
using System.Data.Common;
using UtilitiesMD;

namespace Transfers {
    public class LegacyStatementSet : TransferCommandBase {
        public LegacyStatementSet(EntityTransactionStore store)
			: base(store)
		{
			TransferParameters = new nornedex.General.DataTransfer.DataTransferParameters(StringTable.ReadString(5163));
			MessagePrefix = store.GetString(2131427363);
		}
		public override SqliteCommand InsertCommand
		{
			get
			{
				if (InsertCmd == null)
				{
					// The template receives the number 10 in its placeholder, and the resulting
					// text is what gets prepared.
					InsertCmd = Sqlite2.CommandFactory.CreateCommand(string.Format(StringTable.ReadString(4537), 10));
					// The first parameter is added as a key, and the rest as text, real and flag
					// values.
					Sqlite2.CommandFactory.AddKeyParameter(InsertCmd, StringTable.ReadString(4392));
					Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(4407));
					Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(365));
					Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(4422));
					Sqlite2.CommandFactory.AddRealParameter(InsertCmd, StringTable.ReadString(511));
					Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(228));
					Sqlite2.CommandFactory.AddFlagParameter(InsertCmd, StringTable.ReadString(4445));
					Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(4466));
					InsertCmd.Prepare();
				}
				return InsertCmd;
			}
		}
		public override SqliteCommand UpdateCommand
		{
			get
			{
				// No update command exists for this set, and the getter returns null on every
				// call.
				return null;
			}
		}
		public override SqliteCommand DeleteCommand
		{
			get
			{
				return null;
			}
		}
	}
}
