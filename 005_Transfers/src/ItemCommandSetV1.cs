/*
 * Supplies a transfer handler with prepared SQLite insert, update and delete commands for one kind
 * of record. Each getter builds its command only on first request: it takes the SQL text from
 * StringTable, attaches typed, named parameters, prepares the command and keeps it in an inherited
 * field. The constructor fills the inherited transfer parameters and message prefix from fixed
 * keys.
 */
using System.Text;


using Mono.Data.Sqlite;

using Storage;


namespace Transfers
    {
    public class ItemCommandSetV1: TransferCommandBase
        {
        /// <summary>
        /// The store passed to the base class is also where the message prefix text comes from,
        /// looked up by a numeric key.
        /// </summary>
        public ItemCommandSetV1 (EntityTransactionStore store): base (store)
            {
            TransferParameters = new nornedex.General.DataTransfer.DataTransferParameters (StringTable.ReadString(21813));
            MessagePrefix = store.GetString (2131427350);
            }

        /// <summary>
        /// The command is built only while InsertCmd is null, so every later read returns the same
        /// prepared object. Its parameters are integer, string, integer, date-time and integer, in
        /// that order, each named by a StringTable entry.
        /// </summary>
        public override SqliteCommand InsertCommand {
            get {
                if (InsertCmd == null) {
                    InsertCmd = Sqlite2.CommandFactory.CreateCommand (StringTable.ReadString(21026));
                    Sqlite2.CommandFactory.AddIntegerParameter (InsertCmd, StringTable.ReadString(1640));
                    Sqlite2.CommandFactory.AddStringParameter (InsertCmd, StringTable.ReadString(1647));
                    Sqlite2.CommandFactory.AddIntegerParameter (InsertCmd, StringTable.ReadString(5498));
                    Sqlite2.CommandFactory.AddDateTimeParameter (InsertCmd, StringTable.ReadString(511));
                    Sqlite2.CommandFactory.AddIntegerParameter (InsertCmd, StringTable.ReadString(5874));
                    // Prepare runs once, after all five parameters are attached, so callers only
                    // have to set values before executing.
                    InsertCmd.Prepare ();
                    }
                return InsertCmd;
                }
            }



        /// <summary>
        /// Uses the same five parameter names and types as InsertCommand and differs only in its
        /// SQL text, so one set of values can fill either command.
        /// </summary>
        public override SqliteCommand UpdateCommand {
            get {
                if (UpdateCmd == null) {
                    UpdateCmd = Sqlite2.CommandFactory.CreateCommand (StringTable.ReadString(21352));
                    Sqlite2.CommandFactory.AddIntegerParameter (UpdateCmd, StringTable.ReadString(1640));
                    Sqlite2.CommandFactory.AddStringParameter (UpdateCmd, StringTable.ReadString(1647));
                    Sqlite2.CommandFactory.AddIntegerParameter (UpdateCmd, StringTable.ReadString(5498));
                    Sqlite2.CommandFactory.AddDateTimeParameter (UpdateCmd, StringTable.ReadString(511));
                    Sqlite2.CommandFactory.AddIntegerParameter (UpdateCmd, StringTable.ReadString(5874));
                    UpdateCmd.Prepare ();
                    }
                return UpdateCmd;
                }
            }


        /// <summary>
        /// Carries only the first parameter that insert and update also use, the integer named by
        /// StringTable entry 1640.
        /// </summary>
        public override SqliteCommand DeleteCommand {
            get {
                if (DeleteCmd == null) {
                    DeleteCmd = Sqlite2.CommandFactory.CreateCommand (StringTable.ReadString(21734));
                    Sqlite2.CommandFactory.AddIntegerParameter (DeleteCmd, StringTable.ReadString(1640));
                    DeleteCmd.Prepare ();
                    }
                return DeleteCmd;
                }
            }
            

        } // class
    } // namespace
