/*
 * Supplies the lazily built, prepared SQLite insert, update and delete commands for one transfer
 * kind, with SQL text and parameter names read from StringTable by index. Each getter builds its
 * command on first use, stores it in the base class field (InsertCmd, UpdateCmd, DeleteCmd) and
 * returns that same instance on later calls, so callers set parameter values on a shared command.
 * Insert and update bind the same six parameters in the same order, led by a key parameter, while
 * delete binds only that key. Unlike the other command sets here, this one also keeps the given
 * sync target in Tracker.
 */
using Mono.Data.Sqlite;
using nornedex.General.DataTransfer;

namespace Transfers
{
    public class FilteredCommandSet : TransferCommandBase
    {
        /// <summary>
        /// The store goes to the base constructor, and the message prefix comes from the store's
        /// own string lookup rather than from StringTable.
        /// </summary>
        public FilteredCommandSet(EntityTransactionStore store, ISyncTarget target)
            : base(store)
        {
            TransferParameters = new DataTransferParameters(StringTable.ReadString(13172));
            MessagePrefix = store.GetString(2131427343);
            Tracker = target;
        }

        public override SqliteCommand InsertCommand
        {
            get
            {
                // A null field means the command was never built; once it is set, it is reused and
                // not rebuilt.
                if (InsertCmd == null)
                {
                    InsertCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(11634));
                    Sqlite2.CommandFactory.AddKeyParameter(InsertCmd, StringTable.ReadString(4392));
                    Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(862));
                    Sqlite2.CommandFactory.AddIntegerParameter(InsertCmd, StringTable.ReadString(9053));
                    Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(12112));
                    Sqlite2.CommandFactory.AddIntegerParameter(InsertCmd, StringTable.ReadString(12141));
                    Sqlite2.CommandFactory.AddIntegerParameter(InsertCmd, StringTable.ReadString(12160));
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
                    UpdateCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(12191));
                    Sqlite2.CommandFactory.AddKeyParameter(UpdateCmd, StringTable.ReadString(4392));
                    Sqlite2.CommandFactory.AddTextParameter(UpdateCmd, StringTable.ReadString(862));
                    Sqlite2.CommandFactory.AddIntegerParameter(UpdateCmd, StringTable.ReadString(9053));
                    Sqlite2.CommandFactory.AddTextParameter(UpdateCmd, StringTable.ReadString(12112));
                    Sqlite2.CommandFactory.AddIntegerParameter(UpdateCmd, StringTable.ReadString(12141));
                    Sqlite2.CommandFactory.AddIntegerParameter(UpdateCmd, StringTable.ReadString(12160));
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
                    DeleteCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(13059));
                    Sqlite2.CommandFactory.AddKeyParameter(DeleteCmd, StringTable.ReadString(4392));
                    DeleteCmd.Prepare();
                }
                return DeleteCmd;
            }
        }
    }
}
