/*
 * Defines command sets that move rows through a SQLite store. Each class passes its store to the
 * base constructor, then sets TransferParameters from a StringTable entry and, in all but
 * ReducedCommandSet, a MessagePrefix. Three classes build their insert, update and delete commands
 * through Sqlite2.CommandFactory on first access and cache each one in the base's InsertCmd,
 * UpdateCmd or DeleteCmd field. The two numbered classes add no commands; they only append their
 * integer argument to the base parameters and prefix. IDbCmd and the other aliases name concrete
 * Mono.Data.Sqlite types, not System.Data interfaces.
 */
using System.Data;
using System.Data.Common;
using IDbConnec = Mono.Data.Sqlite.SqliteConnection;
using IDbCmd = Mono.Data.Sqlite.SqliteCommand;
using IDbTransact = Mono.Data.Sqlite.SqliteTransaction;
using IDataAdapter = Mono.Data.Sqlite.SqliteDataAdapter;
using IDataReader = Mono.Data.Sqlite.SqliteDataReader;
using IParameter = Mono.Data.Sqlite.SqliteParameter;

using Android.Content;
using Android.Database;
using nornedex.General.DataTransfer;

namespace Transfers
{
    /// <summary>
    /// Insert and update bind the same five row parameters; update binds one more after them, and
    /// delete binds only the parameter from entry 1640.
    /// </summary>
    public class PrimaryCommandSet2 : TransferCommandBase
    {
        public PrimaryCommandSet2(EntityTransactionStore store)
            : base(store)
        {
            TransferParameters = new DataTransferParameters(StringTable.ReadString(5970));
            // The prefix comes from the store's own GetString lookup, unlike AlternateCommandSet,
            // which reads its prefix from StringTable.
            MessagePrefix = store.GetString(2131427332);
        }

        /// <summary>
        /// Insert and update both call this, so they get identical parameter names, kinds and
        /// order, and editing this list changes both commands. Entries 1640, 5498 and 5509 are
        /// plain parameters, 1647 is an integer parameter and 511 is a date parameter.
        /// </summary>
        private static void AddRowParameters(IDbCmd cmd)
        {
            Sqlite2.CommandFactory.AddParameter(cmd, StringTable.ReadString(1640));
            Sqlite2.CommandFactory.AddIntegerParameter(cmd, StringTable.ReadString(1647));
            Sqlite2.CommandFactory.AddParameter(cmd, StringTable.ReadString(5498));
            Sqlite2.CommandFactory.AddDateParameter(cmd, StringTable.ReadString(511));
            Sqlite2.CommandFactory.AddParameter(cmd, StringTable.ReadString(5509));
        }

        public override IDbCmd InsertCommand
        {
            get
            {
                // The command is built only while the base field is null, so every later read
                // returns the same prepared command; resetting InsertCmd to null makes the next
                // read rebuild it.
                if (InsertCmd == null)
                {
                    InsertCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(5198));
                    AddRowParameters(InsertCmd);
                    InsertCmd.Prepare();
                }
                return InsertCmd;
            }
        }
        public override IDbCmd UpdateCommand
        {
            get
            {
                if (UpdateCmd == null)
                {
                    UpdateCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(5518));
                    AddRowParameters(UpdateCmd);
                    // This parameter is added after AddRowParameters, so it is the sixth and last
                    // parameter of the update command.
                    Sqlite2.CommandFactory.AddParameter(UpdateCmd, StringTable.ReadString(5874));
                    UpdateCmd.Prepare();
                }
                return UpdateCmd;
            }
        }
        public override IDbCmd DeleteCommand
        {
            get
            {
                if (DeleteCmd == null)
                {
                    DeleteCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(5893));
                    // Delete binds only the parameter from entry 1640, the same entry that is
                    // first in this class's row parameters.
                    Sqlite2.CommandFactory.AddParameter(DeleteCmd, StringTable.ReadString(1640));
                    DeleteCmd.Prepare();
                }
                return DeleteCmd;
            }
        }
    }

    public class AlternateCommandSet : TransferCommandBase
    {
        public AlternateCommandSet(EntityTransactionStore store)
            : base(store)
        {
            TransferParameters = new DataTransferParameters(StringTable.ReadString(7913));
            MessagePrefix = StringTable.ReadString(7948);
        }

        /// <summary>
        /// There are fourteen row parameters, shared by insert and update. Entry 1640 comes second
        /// here, after the integer entry 1647, which is the reverse of the order in
        /// PrimaryCommandSet2.
        /// </summary>
        private static void AddRowParameters(IDbCmd cmd)
        {
            Sqlite2.CommandFactory.AddIntegerParameter(cmd, StringTable.ReadString(1647));
            Sqlite2.CommandFactory.AddParameter(cmd, StringTable.ReadString(1640));
            Sqlite2.CommandFactory.AddParameter(cmd, StringTable.ReadString(6757));
            Sqlite2.CommandFactory.AddIntegerParameter(cmd, StringTable.ReadString(6774));
            Sqlite2.CommandFactory.AddIntegerParameter(cmd, StringTable.ReadString(6785));
            Sqlite2.CommandFactory.AddIntegerParameter(cmd, StringTable.ReadString(6796));
            Sqlite2.CommandFactory.AddIntegerParameter(cmd, StringTable.ReadString(6807));
            Sqlite2.CommandFactory.AddIntegerParameter(cmd, StringTable.ReadString(6818));
            Sqlite2.CommandFactory.AddIntegerParameter(cmd, StringTable.ReadString(6827));
            Sqlite2.CommandFactory.AddIntegerParameter(cmd, StringTable.ReadString(6876));
            Sqlite2.CommandFactory.AddParameter(cmd, StringTable.ReadString(6921));
            Sqlite2.CommandFactory.AddParameter(cmd, StringTable.ReadString(6948));
            Sqlite2.CommandFactory.AddParameter(cmd, StringTable.ReadString(6985));
            Sqlite2.CommandFactory.AddParameter(cmd, StringTable.ReadString(1658));
        }

        public override IDbCmd InsertCommand
        {
            get
            {
                if (InsertCmd == null)
                {
                    InsertCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(5987));
                    AddRowParameters(InsertCmd);
                    InsertCmd.Prepare();
                }
                return InsertCmd;
            }
        }
        public override IDbCmd UpdateCommand
        {
            get
            {
                if (UpdateCmd == null)
                {
                    // Unlike PrimaryCommandSet2, this update command adds nothing beyond the
                    // shared row parameters.
                    UpdateCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(7030));
                    AddRowParameters(UpdateCmd);
                    UpdateCmd.Prepare();
                }
                return UpdateCmd;
            }
        }
        public override IDbCmd DeleteCommand
        {
            get
            {
                if (DeleteCmd == null)
                {
                    DeleteCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(7818));
                    // As in the other sets, delete binds only the parameter from entry 1640.
                    Sqlite2.CommandFactory.AddParameter(DeleteCmd, StringTable.ReadString(1640));
                    DeleteCmd.Prepare();
                }
                return DeleteCmd;
            }
        }
    }

    /// <summary>
    /// The commands come from ItemCommandSetV1; this class only makes the parameters and the prefix
    /// depend on tbldepth.
    /// </summary>
    public class NumberedPageQuery : ItemCommandSetV1
    {
        public NumberedPageQuery(EntityTransactionStore store, int tbldepth)
            : base(store)
        {
            // The depth is appended as decimal text. For example, tbldepth 3 gives entry 7961
            // followed by "3".
            TransferParameters = new DataTransferParameters(StringTable.ReadString(7961) + tbldepth.ToString());

            // The prefix joins a store string, the separator from entry 683, and entry 405 plus
            // the depth, with QuoteText applied only to that last part.
            MessagePrefix = store.GetString(2131427350)
                + StringTable.ReadString(683)
                + Sqlite2.CommandFactory.QuoteText(StringTable.ReadString(405) + tbldepth.ToString());
        }
    }

    /// <summary>
    /// Follows the same pattern as NumberedPageQuery but builds on UpdateCommandSet; a number of -2
    /// gives entry 7982 followed by "-2".
    /// </summary>
    public class NumberedRecordQuery : UpdateCommandSet
    {
        public NumberedRecordQuery(EntityTransactionStore store, int number)
            : base(store)
        {
            TransferParameters = new DataTransferParameters(StringTable.ReadString(7982) + number.ToString());

            // The prefix passes the int straight to QuoteNumber instead of appending text, so its
            // formatting depends on QuoteNumber and not on ToString.
            MessagePrefix = store.GetString(2131427349)
                + StringTable.ReadString(683)
                + Sqlite2.CommandFactory.QuoteNumber(number);
        }
    }

    /// <summary>
    /// TransferParameters is set, but MessagePrefix is not assigned here, so it keeps whatever
    /// value the base constructor leaves.
    /// </summary>
    public class ReducedCommandSet : TransferCommandBase
    {
        public ReducedCommandSet(EntityTransactionStore store)
            : base(store)
        {
            TransferParameters = new DataTransferParameters(StringTable.ReadString(8704));
        }

        /// <summary>
        /// Three plain parameters are shared by insert and update, with entry 1640 first.
        /// </summary>
        private static void AddRowParameters(IDbCmd cmd)
        {
            Sqlite2.CommandFactory.AddParameter(cmd, StringTable.ReadString(1640));
            Sqlite2.CommandFactory.AddParameter(cmd, StringTable.ReadString(4407));
            Sqlite2.CommandFactory.AddParameter(cmd, StringTable.ReadString(228));
        }

        public override IDbCmd InsertCommand
        {
            get
            {
                if (InsertCmd == null)
                {
                    InsertCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(8009));
                    AddRowParameters(InsertCmd);
                    InsertCmd.Prepare();
                }
                return InsertCmd;
            }
        }
        public override IDbCmd UpdateCommand
        {
            get
            {
                if (UpdateCmd == null)
                {
                    // The update command uses the same three parameters as insert, with no extra
                    // parameter.
                    UpdateCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(8251));
                    AddRowParameters(UpdateCmd);
                    UpdateCmd.Prepare();
                }
                return UpdateCmd;
            }
        }
        public override IDbCmd DeleteCommand
        {
            get
            {
                if (DeleteCmd == null)
                {
                    DeleteCmd = Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(8611));
                    // Delete binds only the parameter from entry 1640, the first of the row
                    // parameters.
                    Sqlite2.CommandFactory.AddParameter(DeleteCmd, StringTable.ReadString(1640));
                    DeleteCmd.Prepare();
                }
                return DeleteCmd;
            }
        }
    }
}
