/*
 * Keeps one row per entity name in a SQLite table that records transfer progress: the last and
 * base transaction dates, the last id and the last GUID. Load reads that row into a
 * DataTransferParameters object, and creates the row first when the select finds nothing. Save
 * writes the values back with an update that must touch exactly one row, so an entity has to be
 * loaded before it can be saved. The select, insert and update commands come from the SqliteStore
 * on first use and are cached, so each call only rebinds their parameters. Dispose releases only
 * the cached commands; the SqliteStore and TransferWorker stay with the caller.
 */
namespace Transfers
{
	using System;
	using Mono.Data.Sqlite;

	public class EntityTransactionStore : IDisposable
	{
		public EntityTransactionStore(Storage.SqliteStore factory, TransferWorker worker) {
            this.factory = factory;
            this.worker = worker;
        } // constructor

        /// <summary>
        /// Hands the lookup to the worker; with no worker it returns an empty string instead of
        /// throwing.
        /// </summary>
        public string GetString(int index) {
            if (worker != null) {
                return worker.GetString(index);
            }
            return "";
        } // GetString

        /// <summary>
        /// Each command property builds its command on first read and returns that same instance
        /// afterwards, so the insert and update commands exist only once a Load or Save has needed
        /// them.
        /// </summary>
        public SqliteCommand SelectCommand {
            get {
                if (selectCommand == null) {
                    selectCommand = factory.CreateSelectCommand();
                }
                return selectCommand;
            }
        } // SelectCommand

        public SqliteCommand InsertCommand {
            get {
                if (insertCommand == null) {
                    insertCommand = factory.CreateInsertCommand();
                }
                return insertCommand;
            }
        } // InsertCommand

        public SqliteCommand UpdateCommand {
            get {
                if (updateCommand == null) {
                    updateCommand = factory.CreateUpdateCommand();
                }
                return updateCommand;
            }
        } // UpdateCommand

        public void Load(nornedex.General.DataTransfer.DataTransferParameters parameters) {
            SqliteCommand select = SelectCommand;
            select.Parameters[StringTable.ReadString(862)].Value = parameters.EntityName;
            SqliteDataReader reader = select.ExecuteReader();
            // A missing row means this entity has no saved progress yet, so a row is inserted and
            // then read back through the same select.
            if (!reader.Read()) { // not found, insert
                SqliteCommand insert = InsertCommand;
                insert.Parameters[StringTable.ReadString(862)].Value = parameters.EntityName;
                int affected = insert.ExecuteNonQuery();
                // Anything other than one inserted row, such as 0, aborts the load with the entity
                // name and the count in the message.
                if (affected != 1) {
                    throw new ApplicationException(StringTable.ReadString(885) + parameters.EntityName + StringTable.ReadString(974) + affected.ToString() + StringTable.ReadString(979));
                }
                // The empty reader is closed before the select runs a second time, so only the
                // re-read row is used below.
                reader.Close();
                reader = select.ExecuteReader();
                // If the inserted row still cannot be read back, the load fails instead of leaving
                // the parameters unset.
                if (!reader.Read()) {
                    throw new ApplicationException(StringTable.ReadString(982) + parameters.EntityName);
                }
            }
            // The four columns are unboxed straight into their types, so a NULL or differently
            // typed column makes the cast throw, and any fields assigned before it keep their new
            // values.
            parameters.LastTransactionDate = (DateTime)reader[StringTable.ReadString(1067)];
            parameters.BaseTransactionDate = (DateTime)reader[StringTable.ReadString(1106)];
            parameters.LastId = ( int)reader[StringTable.ReadString(1145)];
            parameters.LastGuid = ( Guid)reader[StringTable.ReadString(1158)];
            reader.Close();
            reader.Dispose();
        } // Load

        public void Save(nornedex.General.DataTransfer.DataTransferParameters parameters) {
            SqliteCommand update = UpdateCommand;
            update.Parameters[StringTable.ReadString(862)].Value = parameters.EntityName;
            update.Parameters[StringTable.ReadString(1175)].Value =  parameters.LastTransactionDate;
            update.Parameters[StringTable.ReadString(1216)].Value = parameters.BaseTransactionDate;
            update.Parameters[StringTable.ReadString(1257)].Value = parameters.LastId;
            update.Parameters[StringTable.ReadString(1272)].Value = parameters.LastGuid;
            int affected = update.ExecuteNonQuery();
            // An entity that was never loaded has no row, so affected is 0 and the update throws
            // here.
            if (affected != 1) {
                throw new ApplicationException(StringTable.ReadString(1291) + parameters.EntityName + StringTable.ReadString(974) + affected.ToString() + StringTable.ReadString(979));
            }
        } // Save

        public Storage.SqliteStore Factory {
            get {
                return factory;
            }
        } // Factory

        /// <summary>
        /// Only commands that were actually created are disposed; the fields keep their references
        /// afterwards.
        /// </summary>
        public void Dispose() {
            // dispose all sqlitecommands
            if (selectCommand != null) {
                 selectCommand.Dispose();
            } // if select
            if (insertCommand != null) {
                insertCommand.Dispose();
            } // if insert
            if (updateCommand != null) {
                updateCommand.Dispose();
            }
        } // Dispose

        private SqliteCommand selectCommand;
        private SqliteCommand insertCommand;
        private SqliteCommand updateCommand;
        private Storage.SqliteStore factory;
        private TransferWorker worker;
    } // EntityTransactionStore
}
