/*
 * Provides the same lazily built, prepared insert, update and delete commands as ItemCommandSetV1,
 * but with its own SQL texts, transfer parameters and message prefix, and a wider row of seven
 * parameters. Each getter checks its cached inherited field, creates the command from StringTable
 * text, attaches the parameters in a fixed order and prepares the command once before returning
 * it.
 */
using System.Text;


using Mono.Data.Sqlite;

using Storage;


namespace Transfers
    {
    public class ItemCommandSetV2: TransferCommandBase
        {
        /// <summary>
        /// Both values come from fixed keys, one read from StringTable and one resolved through the
        /// store, so the prefix is whatever text the store returns for that key.
        /// </summary>
        public ItemCommandSetV2 (EntityTransactionStore store): base (store)
            {
            TransferParameters = new nornedex.General.DataTransfer.DataTransferParameters (StringTable.ReadString(23298));
            MessagePrefix = store.GetString (2131427378);
            }

        /// <summary>
        /// The seven parameters are, in order, an integer, three strings, an integer, a date-time
        /// and an integer. The first integer and the date-time reuse the StringTable names from
        /// ItemCommandSetV1, while the other five names belong only to this set.
        /// </summary>
        public override SqliteCommand InsertCommand {
            get {
                if (InsertCmd == null) {
                    InsertCmd = Sqlite2.CommandFactory.CreateCommand (StringTable.ReadString(21832));
                    Sqlite2.CommandFactory.AddIntegerParameter (InsertCmd, StringTable.ReadString(1640));
                    Sqlite2.CommandFactory.AddStringParameter (InsertCmd, StringTable.ReadString(22298));
                    Sqlite2.CommandFactory.AddStringParameter (InsertCmd, StringTable.ReadString(22317));
                    Sqlite2.CommandFactory.AddStringParameter (InsertCmd, StringTable.ReadString(22336));
                    Sqlite2.CommandFactory.AddIntegerParameter (InsertCmd, StringTable.ReadString(22347));
                    Sqlite2.CommandFactory.AddDateTimeParameter (InsertCmd, StringTable.ReadString(511));
                    Sqlite2.CommandFactory.AddIntegerParameter (InsertCmd, StringTable.ReadString(22384));
                    // Preparing after the last parameter is added means the cached command is
                    // complete before any caller can see it.
                    InsertCmd.Prepare ();
                    }
                return InsertCmd;
                }
            }



        /// <summary>
        /// Matches InsertCommand parameter for parameter, and only the SQL text key differs. Adding
        /// a column means changing both lists together.
        /// </summary>
        public override SqliteCommand UpdateCommand {
            get {
                if (UpdateCmd == null) {
                    UpdateCmd = Sqlite2.CommandFactory.CreateCommand (StringTable.ReadString(22431));
                    Sqlite2.CommandFactory.AddIntegerParameter (UpdateCmd, StringTable.ReadString(1640));
                    Sqlite2.CommandFactory.AddStringParameter (UpdateCmd, StringTable.ReadString(22298));
                    Sqlite2.CommandFactory.AddStringParameter (UpdateCmd, StringTable.ReadString(22317));
                    Sqlite2.CommandFactory.AddStringParameter (UpdateCmd, StringTable.ReadString(22336));
                    Sqlite2.CommandFactory.AddIntegerParameter (UpdateCmd, StringTable.ReadString(22347));
                    Sqlite2.CommandFactory.AddDateTimeParameter (UpdateCmd, StringTable.ReadString(511));
                    Sqlite2.CommandFactory.AddIntegerParameter (UpdateCmd, StringTable.ReadString(22384));
                    UpdateCmd.Prepare ();
                    }
                return UpdateCmd;
                }
            }


        /// <summary>
        /// Takes a single integer parameter, named by StringTable entry 1640, which is the same
        /// first parameter the insert and update commands carry.
        /// </summary>
        public override SqliteCommand DeleteCommand {
            get {
                if (DeleteCmd == null) {
                    DeleteCmd = Sqlite2.CommandFactory.CreateCommand (StringTable.ReadString(23227));
                    Sqlite2.CommandFactory.AddIntegerParameter (DeleteCmd, StringTable.ReadString(1640));
                    DeleteCmd.Prepare ();
                    }
                return DeleteCmd;
                }
            }
            

        } // class
    } // namespace
