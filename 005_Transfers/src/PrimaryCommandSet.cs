/*
 * Provides the prepared SQLite insert, update and delete commands for another transfer kind,
 * following the same lazy pattern as the other command sets: each getter builds its command once,
 * caches it in the base class field and returns the cached instance afterward. Insert and update
 * attach five parameters in identical order: an integer one first, then text, integer, text and
 * text. Delete attaches only the leading integer parameter. All SQL text and parameter names come
 * from StringTable by index.
 */
using Mono.Data.Sqlite;
using nornedex.General.DataTransfer;

namespace Transfers
{
    public class PrimaryCommandSet : TransferCommandBase
    {
        /// <summary>
        /// No sync target is taken, and Tracker is not assigned here.
        /// </summary>
        public PrimaryCommandSet(EntityTransactionStore store)
            : base(store)
        {
            TransferParameters = new DataTransferParameters(StringTable.ReadString(9742));
            MessagePrefix = store.GetString(2131427371);
        }

        public override SqliteCommand InsertCommand
        {
            get
            {
                if (InsertCmd == null)
                {
                    InsertCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(8737));
                    // Delete binds this leading integer parameter on its own, so a change to its
                    // name has to be matched in all three getters.
                    Sqlite2.CommandFactory.AddIntegerParameter(InsertCmd, StringTable.ReadString(1640));
                    Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(862));
                    Sqlite2.CommandFactory.AddIntegerParameter(InsertCmd, StringTable.ReadString(9053));
                    Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(9072));
                    Sqlite2.CommandFactory.AddTextParameter(InsertCmd, StringTable.ReadString(1647));
                    // Prepare is called only after every parameter is attached, so the cached
                    // command is complete before any caller receives it.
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
                    UpdateCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(9087));
                    Sqlite2.CommandFactory.AddIntegerParameter(UpdateCmd, StringTable.ReadString(1640));
                    Sqlite2.CommandFactory.AddTextParameter(UpdateCmd, StringTable.ReadString(862));
                    Sqlite2.CommandFactory.AddIntegerParameter(UpdateCmd, StringTable.ReadString(9053));
                    Sqlite2.CommandFactory.AddTextParameter(UpdateCmd, StringTable.ReadString(9072));
                    Sqlite2.CommandFactory.AddTextParameter(UpdateCmd, StringTable.ReadString(1647));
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
                    DeleteCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(9657));
                    Sqlite2.CommandFactory.AddIntegerParameter(DeleteCmd, StringTable.ReadString(1640));
                    DeleteCmd.Prepare();
                }
                return DeleteCmd;
            }
        }
    }
}
