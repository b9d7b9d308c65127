/*
 * Defines the transfer commands for an entity that has only an insert statement. The insert is
 * built lazily with nine parameters of mixed kinds (key, text, real, flag and date), while the
 * update and delete getters yield no command.
 */
using Mono.Data.Sqlite;
using System;
using System.Data;
using System.Data.Common;
using UtilitiesMD;

namespace Transfers {
    public class FormattedStatementSet : TransferCommandBase {
        public FormattedStatementSet(EntityTransactionStore store)
			: base(store)
		{
			TransferParameters = new nornedex.General.DataTransfer.DataTransferParameters(StringTable.ReadString(4518));
			MessagePrefix = store.GetString(2131427342);
		}
		public override SqliteCommand InsertCommand
		{
			get
			{
				if (InsertCmd == null)
				{
					// The statement text comes from a string-table template, with the value 10
					// substituted for its placeholder before the command is created.
					InsertCmd = Sqlite2.CommandFactory.CreateCommand(string.Format(StringTable.ReadString(3704), 10));
					Sqlite2.CommandFactory.AddKeyParameter(InsertCmd, StringTable.ReadString(4392));
					Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(4407));
					Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(365));
					Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(4422));
					Sqlite2.CommandFactory.AddRealParameter(InsertCmd, StringTable.ReadString(511));
					Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(228));
					Sqlite2.CommandFactory.AddFlagParameter(InsertCmd, StringTable.ReadString(4445));
					Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(4466));
					// The date parameter starts at DateTime.MinValue until a value is assigned to
					// it.
					Sqlite2.CommandFactory.AddDateParameter(InsertCmd, StringTable.ReadString(4491), DateTime.MinValue);
					InsertCmd.Prepare();
				}
				return InsertCmd;
			}
		}
		public override SqliteCommand UpdateCommand
		{
			get
			{
				// This getter always returns null, and no update statement is ever built here.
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
