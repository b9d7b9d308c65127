/*
 * Builds and caches the prepared SQLite insert, update and delete commands for a third transfer
 * kind, each created on first access and reused afterward through the base class fields. Insert
 * and update share one parameter list of four integers followed by one text value, added in the
 * same order. Delete uses just the first integer parameter. SQL text, parameter names and the
 * transfer parameters string are read from StringTable by index, while the message prefix comes
 * from the store.
 */
using Mono.Data.Sqlite;
using nornedex.General.DataTransfer;

namespace Transfers
{
    public class SecondaryCommandSet : TransferCommandBase
    {
        public SecondaryCommandSet(EntityTransactionStore store)
            : base(store)
        {
            TransferParameters = new DataTransferParameters(StringTable.ReadString(10948));
            MessagePrefix = store.GetString(2131427353);
        }

        public override SqliteCommand InsertCommand
        {
            get
            {
                // The null check means the command is built once per instance; later reads go
                // straight to returning the cached command.
                if (InsertCmd == null)
                {
                    InsertCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(9767));
                    Sqlite2.CommandFactory.AddIntegerParameter(InsertCmd, StringTable.ReadString(1640));
                    Sqlite2.CommandFactory.AddIntegerParameter(InsertCmd, StringTable.ReadString(10135));
                    Sqlite2.CommandFactory.AddIntegerParameter(InsertCmd, StringTable.ReadString(10160));
                    Sqlite2.CommandFactory.AddIntegerParameter(InsertCmd, StringTable.ReadString(10185));
                    Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(10204));
                    InsertCmd.Prepare();
                }
                return InsertCmd;
            }
        }

        public override SqliteCommand UpdateCommand
        {
            get
            {
                if (UpdateCmd == null)
                {
                    // Update attaches exactly the names insert does, in the same order; only the
                    // StringTable index of the SQL text differs.
                    UpdateCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(10231));
                    Sqlite2.CommandFactory.AddIntegerParameter(UpdateCmd, StringTable.ReadString(1640));
                    Sqlite2.CommandFactory.AddIntegerParameter(UpdateCmd, StringTable.ReadString(10135));
                    Sqlite2.CommandFactory.AddIntegerParameter(UpdateCmd, StringTable.ReadString(10160));
                    Sqlite2.CommandFactory.AddIntegerParameter(UpdateCmd, StringTable.ReadString(10185));
                    Sqlite2.CommandFactory.AddTextParameter(UpdateCmd, StringTable.ReadString(10204));
                    UpdateCmd.Prepare();
                }
                return UpdateCmd;
            }
        }

        public override SqliteCommand DeleteCommand
        {
            get
            {
                if (DeleteCmd == null)
                {
                    DeleteCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(10853));
                    Sqlite2.CommandFactory.AddIntegerParameter(DeleteCmd, StringTable.ReadString(1640));
                    DeleteCmd.Prepare();
                }
                return DeleteCmd;
            }
        }
    }
}
