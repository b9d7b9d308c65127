/*
 * Lazily creates and caches the prepared SQLite insert, update and delete commands for a fourth
 * transfer kind, returning the same command instance on every later access. Insert and update
 * attach five parameters in the same order: text, integer, text, integer and a date parameter,
 * which no other command set here uses. Delete binds only the integer parameter that is second in
 * that list. All names and SQL are looked up in StringTable by index.
 */
using Mono.Data.Sqlite;
using nornedex.General.DataTransfer;

namespace Transfers
{
    public class TertiaryCommandSet : TransferCommandBase
    {
        /// <summary>
        /// Transfer parameters come from StringTable and the message prefix from the store's own
        /// string lookup; no sync target is taken.
        /// </summary>
        public TertiaryCommandSet(EntityTransactionStore store)
            : base(store)
        {
            TransferParameters = new DataTransferParameters(StringTable.ReadString(11613));
            MessagePrefix = store.GetString(2131427354);
        }

        public override SqliteCommand InsertCommand
        {
            get
            {
                if (InsertCmd == null)
                {
                    InsertCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(10983));
                    Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(1647));
                    Sqlite2.CommandFactory.AddIntegerParameter(InsertCmd, StringTable.ReadString(1640));
                    Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(862));
                    Sqlite2.CommandFactory.AddIntegerParameter(InsertCmd, StringTable.ReadString(9053));
                    // The date parameter is added through its own factory method rather than as
                    // text or integer, and it comes last in both insert and update.
                    Sqlite2.CommandFactory.AddDateParameter(InsertCmd, StringTable.ReadString(11251));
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
                    UpdateCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(11266));
                    Sqlite2.CommandFactory.AddTextParameter(UpdateCmd, StringTable.ReadString(1647));
                    Sqlite2.CommandFactory.AddIntegerParameter(UpdateCmd, StringTable.ReadString(1640));
                    Sqlite2.CommandFactory.AddTextParameter(UpdateCmd, StringTable.ReadString(862));
                    Sqlite2.CommandFactory.AddIntegerParameter(UpdateCmd, StringTable.ReadString(9053));
                    Sqlite2.CommandFactory.AddDateParameter(UpdateCmd, StringTable.ReadString(11251));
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
                    DeleteCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(11532));
                    Sqlite2.CommandFactory.AddIntegerParameter(DeleteCmd, StringTable.ReadString(1640));
                    DeleteCmd.Prepare();
                }
                return DeleteCmd;
            }
        }
    }
}
