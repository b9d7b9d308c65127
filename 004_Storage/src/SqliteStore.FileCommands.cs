/*
 * Builds prepared SQLite commands for file rows, visibility values, path removal, per-peer XML
 * documents and per-peer cleanup. Each factory method takes its statement text from StringTable by
 * number, creates the command with CreateCommand, binds its arguments through the Add and Declare
 * helpers, then calls Prepare and returns the command. Nothing here executes or disposes a
 * command, so the caller owns it. A few methods choose between two statement texts, append a
 * fragment, or format a value into the text, and the bound parameters must match whichever text
 * results. Sentinel arguments such as -1 or Guid.Empty become typed SQL nulls rather than stored
 * values.
 */
using System;
using System.Xml;
using Mono.Data.Sqlite;

namespace Storage {
    public partial class SqliteStore : IDisposable, IQueryCache {
        /// <summary>
        /// Binds ten values: content as a blob and path as a string, with the rest typed to match.
        /// Three arguments use sentinels: size -1, lastModified -1 and folderId Guid.Empty each
        /// bind a typed null instead. A null relativeFolder binds a null string. For example, size
        /// 0 is bound as 0; only -1 becomes null.
        /// </summary>
        public SqliteCommand CreateInsertFileCommand(Guid fileId, string path, byte[] content, int size, string relativeFolder, Guid folderId, bool available, bool expanded, int lastModified, Guid peerKey) {
            var command = CreateCommand(StringTable.ReadString(27723));
            AddGuidParameter(command, StringTable.ReadString(25798), fileId);
            AddStringParameter(command, StringTable.ReadString(28393), path);
            AddBlobParameter(command, StringTable.ReadString(28416), content);
            // The expanded flag is stored as 2 when true and 1 when false, never 0. Entry 28447 is
            // also the parameter name other commands here use for a mask, a visibility value or a
            // constant.
            AddInt32Parameter(command, StringTable.ReadString(28447), expanded ? 2 : 1);
            if (size != -1)
                AddInt32Parameter(command, StringTable.ReadString(28462), size);
            else
                AddNullInt32Parameter(command, StringTable.ReadString(28462));
            if (relativeFolder == null)
                AddNullStringParameter(command, StringTable.ReadString(28477));
            else
                AddStringParameter(command, StringTable.ReadString(28477), relativeFolder);
            if (folderId != Guid.Empty)
                AddGuidParameter(command, StringTable.ReadString(28496), folderId);
            else
                AddNullGuidParameter(command, StringTable.ReadString(28496));
            AddBooleanParameter(command, StringTable.ReadString(28525), available);
            if (lastModified != -1)
                AddInt32Parameter(command, StringTable.ReadString(28570), lastModified);
            else
                AddNullInt32Parameter(command, StringTable.ReadString(28570));
            AddGuidParameter(command, StringTable.ReadString(28613), peerKey);
            command.Prepare();
            return command;
        }

        /// <summary>
        /// Both Visibility arguments are bound as plain integers through the cast, so the statement
        /// sees the enum's numeric values. The mask and the new value are separate parameters, and
        /// neither is checked against the other.
        /// </summary>
        public SqliteCommand CreateUpdateVisibilityCommand(Guid fileId, Visibility visibility, Visibility mask) {
            var command = CreateCommand(StringTable.ReadString(28628));
            AddGuidParameter(command, StringTable.ReadString(25798), fileId);
            AddInt32Parameter(command, StringTable.ReadString(28814), (int)mask);
            AddInt32Parameter(command, StringTable.ReadString(28835), (int)visibility);
            command.Prepare();
            return command;
        }

        /// <summary>
        /// Identifies the row by a 64-bit number instead of a file Guid and binds only a mask,
        /// under the same name the insert uses for its expanded flag.
        /// </summary>
        public SqliteCommand CreateUpdateVisibilityByNumberCommand(long number, Visibility mask) {
            var command = CreateCommand(StringTable.ReadString(28856));
            AddInt64Parameter(command, StringTable.ReadString(28971), number);
            AddInt32Parameter(command, StringTable.ReadString(28447), (int)mask);
            command.Prepare();
            return command;
        }

        /// <summary>
        /// Unlike the mask-based commands above, this binds a single Visibility value and no mask.
        /// </summary>
        public SqliteCommand CreateSetVisibilityCommand(Guid fileId, Visibility visibility) {
            var command = CreateCommand(StringTable.ReadString(28978));
            AddGuidParameter(command, StringTable.ReadString(25798), fileId);
            AddInt32Parameter(command, StringTable.ReadString(28447), (int)visibility);
            command.Prepare();
            return command;
        }

        /// <summary>
        /// The string parameter is declared without a value, so the caller must assign it before
        /// each execution. The single prepared command can then be reused for many lookups.
        /// </summary>
        public SqliteCommand CreateLookupCommand() {
            var command = CreateCommand(StringTable.ReadString(29138));
            DeclareStringParameter(command, StringTable.ReadString(29394));
            command.Prepare();
            return command;
        }

        /// <summary>
        /// Declares the same parameter names as CreateEntryCriteriaCommand but fixes four of them:
        /// MinDate() for both dates, -1 for the integer and Guid.Empty for the Guid. Only the
        /// string is left for the caller to set.
        /// </summary>
        public SqliteCommand CreateDefaultEntryCriteriaCommand() {
            var command = CreateCommand(StringTable.ReadString(29417));
            DeclareStringParameter(command, StringTable.ReadString(29394));
            AddDateTimeParameter(command, StringTable.ReadString(29809), MinDate());
            AddInt32Parameter(command, StringTable.ReadString(29850), -1);
            AddGuidParameter(command, StringTable.ReadString(29865), Guid.Empty);
            AddDateTimeParameter(command, StringTable.ReadString(29884), MinDate());
            command.Prepare();
            return command;
        }

        /// <summary>
        /// All five parameters are declared empty, so the caller must set every value, including
        /// both dates, before running the command.
        /// </summary>
        public SqliteCommand CreateEntryCriteriaCommand() {
            var command = CreateCommand(StringTable.ReadString(29925));
            DeclareStringParameter(command, StringTable.ReadString(29394));
            DeclareDateTimeParameter(command, StringTable.ReadString(29809));
            DeclareInt32Parameter(command, StringTable.ReadString(29850));
            DeclareGuidParameter(command, StringTable.ReadString(29865));
            DeclareDateTimeParameter(command, StringTable.ReadString(29884));
            command.Prepare();
            return command;
        }

        /// <summary>
        /// The remove flag only selects which of two statement texts is used. Both texts get the
        /// same single path parameter, so each must refer to that name.
        /// </summary>
        public SqliteCommand CreateRemovePathCommand(bool remove, string path) {
            var sql = remove ? StringTable.ReadString(30783) : StringTable.ReadString(30629);
            var command = CreateCommand(sql);
            AddStringParameter(command, StringTable.ReadString(30941), path);
            command.Prepare();
            return command;
        }

        /// <summary>
        /// sourcePath and destinationPath are bound under distinct names. destinationPath uses the
        /// same name that CreateRemovePathCommand uses for its only path.
        /// </summary>
        public SqliteCommand CreateRemoveMovedPathCommand(bool remove, string sourcePath, string destinationPath) {
            var sql = remove ? StringTable.ReadString(31124) : StringTable.ReadString(30966);
            var command = CreateCommand(sql);
            AddStringParameter(command, StringTable.ReadString(31286), sourcePath);
            AddStringParameter(command, StringTable.ReadString(30941), destinationPath);
            command.Prepare();
            return command;
        }

        /// <summary>
        /// Makes the same two-text choice as the path commands, binding the integer value next to
        /// the source path. The value is passed through without a range check.
        /// </summary>
        public SqliteCommand CreateRemoveTreeCommand(bool remove, string sourcePath, int value) {
            var sql = remove ? StringTable.ReadString(31457) : StringTable.ReadString(31311);
            var command = CreateCommand(sql);
            AddStringParameter(command, StringTable.ReadString(31286), sourcePath);
            AddInt32Parameter(command, StringTable.ReadString(31607), value);
            command.Prepare();
            return command;
        }

        /// <summary>
        /// receivedDocument may be null and is then bound as null text. expectedDocument is
        /// dereferenced directly, so passing null throws NullReferenceException before anything is
        /// prepared. The integer is fixed at 2, and the timestamp is the local DateTime.Now read
        /// here, so a command that is kept and run later still carries its creation time.
        /// </summary>
        public SqliteCommand CreateInsertIndexCommand(Guid peerKey, XmlDocument expectedDocument, XmlDocument receivedDocument) {
            var command = CreateCommand(StringTable.ReadString(31626));
            AddGuidParameter(command, StringTable.ReadString(32246), peerKey);
            AddTextParameter(command, StringTable.ReadString(26997), expectedDocument.OuterXml);
            AddTextParameter(command, StringTable.ReadString(32283), receivedDocument == null ? null : receivedDocument.OuterXml);
            AddInt32Parameter(command, StringTable.ReadString(25855), 2);
            AddDateTimeParameter(command, StringTable.ReadString(26006), DateTime.Now);
            command.Prepare();
            return command;
        }

        public SqliteCommand CreateAddIndexCommand(Guid peerKey) {
            // The number 10 is formatted into the statement text itself rather than bound, so it
            // is fixed in the prepared SQL. The two timestamps come from separate DateTime.Now
            // calls and can differ by a few ticks.
            var command = CreateCommand(string.Format(StringTable.ReadString(32344), 10));
            AddGuidParameter(command, StringTable.ReadString(32246), peerKey);
            AddDateTimeParameter(command, StringTable.ReadString(25830), DateTime.Now);
            AddDateTimeParameter(command, StringTable.ReadString(25874), DateTime.Now);
            AddInt32Parameter(command, StringTable.ReadString(25855), 2);
            command.Prepare();
            return command;
        }

        /// <summary>
        /// sentDocument must not be null. Its OuterXml is bound under the same name the index
        /// insert uses for the expected document, and sentVersion is bound as given.
        /// </summary>
        public SqliteCommand CreateUpdateSentDocumentCommand(Guid peerKey, XmlDocument sentDocument, int sentVersion) {
            var command = CreateCommand(StringTable.ReadString(32798));
            AddGuidParameter(command, StringTable.ReadString(32246), peerKey);
            AddTextParameter(command, StringTable.ReadString(26997), sentDocument.OuterXml);
            AddInt32Parameter(command, StringTable.ReadString(33154), sentVersion);
            command.Prepare();
            return command;
        }

        public SqliteCommand CreateUpdateDocumentCommand(string target, Guid peerKey, string document) {
            // target is formatted into the statement text, while peerKey and document are bound,
            // so each distinct target yields a different statement text. document arrives here as
            // a string, unlike the XmlDocument arguments elsewhere.
            var command = CreateCommand(string.Format(StringTable.ReadString(33169), target));
            AddGuidParameter(command, StringTable.ReadString(33413), peerKey);
            AddTextParameter(command, StringTable.ReadString(26997), document);
            command.Prepare();
            return command;
        }

        private SqliteCommand CreateSelectIndexCommand(Guid peerKey) {
            var command = CreateCommand(StringTable.ReadString(33430));
            AddGuidParameter(command, StringTable.ReadString(32246), peerKey);
            command.Prepare();
            return command;
        }

        /// <summary>
        /// Same shape as CreateSelectIndexCommand, with folderId bound as a second Guid next to the
        /// peer key.
        /// </summary>
        private SqliteCommand CreateSelectFolderIndexCommand(Guid peerKey, Guid folderId) {
            var command = CreateCommand(StringTable.ReadString(33620));
            AddGuidParameter(command, StringTable.ReadString(32246), peerKey);
            AddGuidParameter(command, StringTable.ReadString(33844), folderId);
            command.Prepare();
            return command;
        }

        /// <summary>
        /// localFlags is bound once as given, with no check on its value.
        /// </summary>
        private SqliteCommand CreateResetFlaggedFilesCommand(int localFlags) {
            var command = CreateCommand(StringTable.ReadString(33861));
            AddInt32Parameter(command, StringTable.ReadString(25981), localFlags);
            command.Prepare();
            return command;
        }

        /// <summary>
        /// When flagsOnly is false, a second fragment is appended before the command is created,
        /// and two more parameters are bound: localFlags again under a second name, and peerKey.
        /// For example, flagsOnly true gives the base text with one parameter, and false gives the
        /// joined text with three.
        /// </summary>
        private SqliteCommand CreateDeleteFlaggedFilesCommand(int localFlags, Guid peerKey, bool flagsOnly) {
            var sql = StringTable.ReadString(34045);
            if (!flagsOnly) {
                sql += StringTable.ReadString(34185);
            }
            var command = CreateCommand(sql);
            AddInt32Parameter(command, StringTable.ReadString(28971), localFlags);
            if (!flagsOnly) {
                AddInt32Parameter(command, StringTable.ReadString(34401), localFlags);
                AddGuidParameter(command, StringTable.ReadString(25798), peerKey);
            }
            command.Prepare();
            return command;
        }

        /// <summary>
        /// Binds the received document's XML, the constant 1 under the insert's expanded-flag name,
        /// a DateTime.Now timestamp taken at creation, and lessDetailed. receivedDocument must not
        /// be null here, unlike in CreateInsertIndexCommand.
        /// </summary>
        public SqliteCommand CreateUpdateReceivedDocumentCommand(Guid peerKey, XmlDocument receivedDocument, bool lessDetailed) {
            var command = CreateCommand(StringTable.ReadString(34418));
            AddTextParameter(command, StringTable.ReadString(26997), receivedDocument.OuterXml);
            AddGuidParameter(command, StringTable.ReadString(25798), peerKey);
            AddInt32Parameter(command, StringTable.ReadString(28447), 1);
            AddDateTimeParameter(command, StringTable.ReadString(34824), DateTime.Now);
            AddBooleanParameter(command, StringTable.ReadString(34859), lessDetailed);
            command.Prepare();
            return command;
        }

        /// <summary>
        /// Takes only the peer key, bound under the same name the other index commands use.
        /// </summary>
        public SqliteCommand CreateDeleteIndexCommand(Guid peerKey) {
            var command = CreateCommand(StringTable.ReadString(34896));
            AddGuidParameter(command, StringTable.ReadString(32246), peerKey);
            command.Prepare();
            return command;
        }

        /// <summary>
        /// Shaped like CreateResetFlaggedFilesCommand: a different statement text but the same
        /// single localFlags parameter name.
        /// </summary>
        public SqliteCommand CreateUpdateFlaggedFilesCommand(int localFlags) {
            var command = CreateCommand(StringTable.ReadString(35432));
            AddInt32Parameter(command, StringTable.ReadString(25981), localFlags);
            command.Prepare();
            return command;
        }

        /// <summary>
        /// The four peer cleanup builders differ only in statement text, and each binds peerKey
        /// under the shared name. None of them runs its command, so the caller decides the order in
        /// which they execute.
        /// </summary>
        public SqliteCommand CreatePeerCleanupCommand(Guid peerKey) {
            var command = CreateCommand(StringTable.ReadString(35750));
            AddGuidParameter(command, StringTable.ReadString(32246), peerKey);
            command.Prepare();
            return command;
        }

        public SqliteCommand CreatePeerFileCleanupCommand(Guid peerKey) {
            var command = CreateCommand(StringTable.ReadString(36142));
            AddGuidParameter(command, StringTable.ReadString(32246), peerKey);
            command.Prepare();
            return command;
        }

        public SqliteCommand CreatePeerBlockCleanupCommand(Guid peerKey) {
            var command = CreateCommand(StringTable.ReadString(36534));
            AddGuidParameter(command, StringTable.ReadString(32246), peerKey);
            command.Prepare();
            return command;
        }

        public SqliteCommand CreatePeerFolderCleanupCommand(Guid peerKey) {
            var command = CreateCommand(StringTable.ReadString(36960));
            AddGuidParameter(command, StringTable.ReadString(32246), peerKey);
            command.Prepare();
            return command;
        }
    }
}
