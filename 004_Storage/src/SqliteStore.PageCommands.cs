/*
 * Builds prepared SQLite commands for paging, id-based selection and deletion, lookup, search, and
 * the insert and update of records and events. Each method puts its command text together from
 * fragments that StringTable.ReadString fetches by numeric key, sometimes adding caller-supplied
 * text or inlined numbers. It passes the text to CreateCommand, binds values through the
 * Add...Parameter helpers, and calls Prepare before returning. The command comes back unexecuted,
 * so running and disposing it is left to the caller. Parameter names also come from StringTable,
 * and the same key is reused for the same argument across methods, for example 0x10c9 for parentId
 * and 0xf0f for sourceId.
 */
namespace Storage
{
    using Mono.Data.Sqlite;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public partial class SqliteStore : IDisposable, IQueryCache
    {
        /// <summary>
        /// The command text is the base fragment, then the joining fragment and the filter only
        /// when filter is non-empty, then a closing fragment. With an empty filter it is base plus
        /// closing; with filter "x" it is base, joiner, "x", closing. typeId and parentId are bound
        /// as parameters rather than written into the text.
        /// </summary>
        public SqliteCommand CreateFilteredPageCommand(int typeId, int parentId, string filter, string sort)
        {
            string str = StringTable.ReadString(0x2f7e);
            if (!string.IsNullOrEmpty(filter))
            {
                str = str + StringTable.ReadString(0x2c9d) + filter;
            }
            str = str + StringTable.ReadString(0x2cc2);
            SqliteCommand command = this.CreateCommand(str);
            this.AddInt32Parameter(command, StringTable.ReadString(0x2d01), typeId);
            this.AddInt32Parameter(command, StringTable.ReadString(0x10c9), parentId);
            // Prepare runs only after every parameter has been added, which is the order each
            // method here follows.
            command.Prepare();
            return command;
        }

        /// <summary>
        /// Works the same way as CreateFilteredPageCommand, except that it uses a different base
        /// fragment and binds only parentId.
        /// </summary>
        public SqliteCommand CreatePageCommand(int parentId, string filter, string sort)
        {
            string str = StringTable.ReadString(0x32a2);
            if (!string.IsNullOrEmpty(filter))
            {
                str = str + StringTable.ReadString(0x2c9d) + filter;
            }
            str = str + StringTable.ReadString(0x2cc2);
            SqliteCommand command = this.CreateCommand(str);
            this.AddInt32Parameter(command, StringTable.ReadString(0x10c9), parentId);
            command.Prepare();
            return command;
        }

        public SqliteCommand CreateDeleteByIdsCommand(int parentId, Collection<int> ids)
        {
            // Slot 0 of the format string receives the FormatIdList text, which is empty when ids
            // is null. Slot 1 receives one of two fragments, chosen by whether parentId is the -1
            // sentinel.
            string str = string.Format(StringTable.ReadString(0x35a6), this.FormatIdList(ids), (parentId != -1) ? StringTable.ReadString(0x36d9) : StringTable.ReadString(0x36bc));
            SqliteCommand command = this.CreateCommand(str);
            // The parent parameter is bound only in the same case that selected fragment 0x36d9.
            // With parentId 5 it is bound; with -1 no parameter is added.
            if (parentId != -1)
            {
                this.AddInt32Parameter(command, StringTable.ReadString(0x10c9), parentId);
            }
            command.Prepare();
            return command;
        }

        /// <summary>
        /// Ids are written into the text as numbers, each preceded by separator 0x39ef, and no
        /// parameters are bound. A null collection yields base plus closing only. An empty
        /// collection still adds fragment 0x39ae but no ids.
        /// </summary>
        public SqliteCommand CreateSelectByIdsCommand(Collection<int> ids)
        {
            string str = StringTable.ReadString(0x370a);
            if (ids != null)
            {
                str = str + StringTable.ReadString(0x39ae);
                foreach (int num in ids)
                {
                    str = str + StringTable.ReadString(0x39ef) + num.ToString();
                }
            }
            str = str + StringTable.ReadString(0x13ce);
            SqliteCommand stmt = this.CreateCommand(str);
            stmt.Prepare();
            return stmt;
        }

        private string BuildIdList(Collection<int> ids)
        {
            if (ids != null)
            {
                string str = StringTable.ReadString(0x3a20);
                using (IEnumerator<int> enumerator = ids.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        str = str + StringTable.ReadString(0x39ef) + enumerator.Current.ToString();
                    }
                }
                return (str + StringTable.ReadString(0x3ad4));
            }
            return "";
        }

        /// <summary>
        /// A null collection returns an empty string. Otherwise the result is the opening fragment,
        /// then the separator and the number for each id, then the closing fragment. For ids {3, 7}
        /// that is open, sep, "3", sep, "7", close, so the separator also comes before the first
        /// id.
        /// </summary>
        private string FormatIdList(Collection<int> ids)
        {
            if (ids != null)
            {
                string str = StringTable.ReadString(0x3ad9);
                using (IEnumerator<int> enumerator = ids.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        str = str + StringTable.ReadString(0x39ef) + enumerator.Current.ToString();
                    }
                }
                return (str + StringTable.ReadString(0x3b18));
            }
            return "";
        }

        public SqliteCommand CreateSelectPagesByIdsCommand(int parentId, Collection<int> ids)
        {
            // The id list fills slot 0 of the format string, while parentId is always bound as a
            // parameter, even when it is -1.
            string str = string.Format(StringTable.ReadString(0x3b1b), this.FormatIdList(ids));
            SqliteCommand command = this.CreateCommand(str);
            this.AddInt32Parameter(command, StringTable.ReadString(0x10c9), parentId);
            command.Prepare();
            return command;
        }

        public SqliteCommand CreateLookupCommand(int sourceId, string orderBy)
        {
            // A null or empty orderBy falls back to default fragment 0x3c2f, so the default path
            // always gets the prefix below.
            if (string.IsNullOrEmpty(orderBy))
            {
                orderBy = StringTable.ReadString(0x3c2f);
            }
            string str = orderBy;
            // Only the two recognised fragments receive the 0x3c3f prefix; any other caller text
            // is appended to the base as it is. For example, null becomes the default plus prefix,
            // while "x" is used unchanged.
            if ((orderBy == StringTable.ReadString(0x3c38)) || (orderBy == StringTable.ReadString(0x3c2f)))
            {
                str = StringTable.ReadString(0x3c3f) + orderBy;
            }
            SqliteCommand command = this.CreateCommand(StringTable.ReadString(0x3c80) + str);
            this.AddInt32Parameter(command, StringTable.ReadString(0xf0f), sourceId);
            command.Prepare();
            return command;
        }

        public SqliteCommand CreateSearchCommand(int sourceId, string tableName, CacheMode mode, bool includeAll, ParsedSource source)
        {
            // Seven pieces fill format string 0x4f26 in this order: tableName, mode clause,
            // includeAll clause, lower date clause, upper date clause, value clause, limit clause.
            // A CacheMode other than Shared or Exclusive leaves the mode slot empty.
            string str = "";
            if (mode == CacheMode.Shared)
            {
                str = StringTable.ReadString(0x4868);
            }
            else if (mode == CacheMode.Exclusive)
            {
                str = StringTable.ReadString(0x493c);
            }
            string str2 = "";
            if (!includeAll)
            {
                str2 = StringTable.ReadString(0x4989);
            }
            string str3 = "";
            string str4 = "";
            string str5 = "";
            // Both times start at the current time, but they are bound only when their clause text
            // is set below.
            DateTime time = DateTime.Now;
            DateTime time2 = DateTime.Now;
            if (source != null)
            {
                if (!string.IsNullOrEmpty(source.Path))
                {
                    str3 = StringTable.ReadString(0x4ac3);
                    // A non-empty source.Path adds the lower-bound clause. Its value comes from
                    // DateFormatter.Offset, applied to the start of today with Path.
                    time = DateFormatter.Offset(DateFormatter.StartOfDay(DateTime.Now), source.Path);
                }
                if (!string.IsNullOrEmpty(source.Query))
                {
                    str4 = StringTable.ReadString(0x4b10);
                    // A non-empty source.Query adds the upper-bound clause. Its value comes from
                    // Offset, applied to the end of today with Query.
                    time2 = DateFormatter.Offset(DateFormatter.EndOfDay(DateTime.Now), source.Query);
                }
            }
            // A positive Limit appends the number to fragment 0x4b59, so Limit 50 gives fragment
            // plus "50". A null source or a Limit of 0 or less selects fragment 0x4b80 instead.
            string str6 = ((source != null) && (source.Limit > 0)) ? (StringTable.ReadString(0x4b59) + source.Limit.ToString()) : StringTable.ReadString(0x4b80);
            if ((source != null) && !string.IsNullOrEmpty(source.Value))
            {
                // The normalized value is computed once and written directly into the text seven
                // times, between fixed fragments. The clause then ends with 0x3b18, the same
                // closing fragment FormatIdList uses.
                string str7 = source.GetNormalizedValue();
                str5 = StringTable.ReadString(0x4bb1);
                str5 = str5 + StringTable.ReadString(0x4bbe) + str7 + StringTable.ReadString(0x4c01);
                str5 = str5 + StringTable.ReadString(0x4c06) + str7 + StringTable.ReadString(0x4c01);
                str5 = str5 + StringTable.ReadString(0x4c4f) + str7 + StringTable.ReadString(0x4c01);
                str5 = str5 + StringTable.ReadString(0x4c98) + str7 + StringTable.ReadString(0x4c01);
                str5 = str5 + StringTable.ReadString(0x4ce1) + str7 + StringTable.ReadString(0x4c01);
                str5 = str5 + StringTable.ReadString(0x4d2c) + str7 + StringTable.ReadString(0x4e0c) + str7 + StringTable.ReadString(0x4e3f);
                str5 = str5 + StringTable.ReadString(0x4e46) + str7 + StringTable.ReadString(0x4e0c) + str7 + StringTable.ReadString(0x4e3f);
                str5 = str5 + StringTable.ReadString(0x3b18);
            }
            SqliteCommand command = this.CreateCommand(string.Format(StringTable.ReadString(0x4f26), new object[] { tableName, str, str2, str3, str4, str5, str6 }));
            this.AddInt32Parameter(command, StringTable.ReadString(0xf0f), sourceId);
            // Each date parameter is bound only when its clause text is non-empty, which keeps the
            // bound parameters in step with the fragments present in the text.
            if (!string.IsNullOrEmpty(str3))
            {
                this.AddDateTimeParameter(command, StringTable.ReadString(0x5a3e), time);
            }
            if (!string.IsNullOrEmpty(str4))
            {
                this.AddDateTimeParameter(command, StringTable.ReadString(0x5a5f), time2);
            }
            command.Prepare();
            return command;
        }

        public SqliteCommand CreateDeleteByIdCommand(int sourceId)
        {
            // A single fixed fragment is used, with sourceId bound under the same key the lookup
            // and search commands use.
            SqliteCommand command = this.CreateCommand(StringTable.ReadString(0x5a7e));
            this.AddInt32Parameter(command, StringTable.ReadString(0xf0f), sourceId);
            command.Prepare();
            return command;
        }

        /// <summary>
        /// Every argument is bound except through the fixed values below. Key 0x64ff always gets 2,
        /// and key 0x6512 gets the current time rather than the timestamp argument.
        /// </summary>
        public SqliteCommand CreateInsertRecordCommand(Guid recordKey, int parentId, int orderIndex, int typeId, DateTime timestamp, int sourceId, Guid firstKey, Guid secondKey, int linkedId)
        {
            SqliteCommand command = this.CreateCommand(StringTable.ReadString(0x61ba));
            this.AddGuidParameter(command, StringTable.ReadString(0x64c6), recordKey);
            this.AddInt32Parameter(command, StringTable.ReadString(0xf0f), sourceId);
            this.AddInt32Parameter(command, StringTable.ReadString(0x10c9), parentId);
            this.AddInt32Parameter(command, StringTable.ReadString(0x64d5), orderIndex);
            this.AddDateTimeParameter(command, StringTable.ReadString(0x64e6), timestamp);
            this.AddInt32Parameter(command, StringTable.ReadString(0x64ff), 2);
            this.AddInt32Parameter(command, StringTable.ReadString(0x2d01), typeId);
            this.AddDateTimeParameter(command, StringTable.ReadString(0x6512), DateTime.Now);
            this.AddGuidParameter(command, StringTable.ReadString(0x6533), firstKey);
            this.AddGuidParameter(command, StringTable.ReadString(0x6558), secondKey);
            // A linkedId of -1 is stored as a null parameter instead of -1.
            if (linkedId != -1)
            {
                this.AddInt32Parameter(command, StringTable.ReadString(0x657d), linkedId);
            }
            else
            {
                this.AddNullInt32Parameter(command, StringTable.ReadString(0x657d));
            }
            // Key 0x6596 is always bound to DateTime.MinValue here and in the record update.
            this.AddDateTimeParameter(command, StringTable.ReadString(0x6596), DateTime.MinValue);
            command.Prepare();
            return command;
        }

        public SqliteCommand CreateUpdateRecordCommand(Guid recordKey, int parentId, int orderIndex, int typeId, DateTime timestamp, int sourceId, int linkedId)
        {
            // Binds the same parameters as the insert except firstKey and secondKey, including the
            // fixed 2, the current time and MinValue.
            SqliteCommand command = this.CreateCommand(StringTable.ReadString(0x65b1));
            this.AddGuidParameter(command, StringTable.ReadString(0x64c6), recordKey);
            this.AddInt32Parameter(command, StringTable.ReadString(0xf0f), sourceId);
            this.AddInt32Parameter(command, StringTable.ReadString(0x10c9), parentId);
            this.AddInt32Parameter(command, StringTable.ReadString(0x64d5), orderIndex);
            this.AddDateTimeParameter(command, StringTable.ReadString(0x64e6), timestamp);
            this.AddInt32Parameter(command, StringTable.ReadString(0x64ff), 2);
            this.AddInt32Parameter(command, StringTable.ReadString(0x2d01), typeId);
            this.AddDateTimeParameter(command, StringTable.ReadString(0x6512), DateTime.Now);
            if (linkedId != -1)
            {
                this.AddInt32Parameter(command, StringTable.ReadString(0x657d), linkedId);
            }
            else
            {
                this.AddNullInt32Parameter(command, StringTable.ReadString(0x657d));
            }
            this.AddDateTimeParameter(command, StringTable.ReadString(0x6596), DateTime.MinValue);
            command.Prepare();
            return command;
        }

        public SqliteCommand CreateInsertEventCommand(Guid recordKey, string message, DateTime eventTime, DisplayMode2 resultCode)
        {
            SqliteCommand command = this.CreateCommand(StringTable.ReadString(0x6821));
            // A null message is stored as an empty string, and resultCode is bound as its int
            // value.
            this.AddTextParameter(command, StringTable.ReadString(0x6975), (message == null) ? "" : message);
            this.AddDateTimeParameter(command, StringTable.ReadString(0x698c), eventTime);
            this.AddInt32Parameter(command, StringTable.ReadString(0x699f), (int) resultCode);
            this.AddGuidParameter(command, StringTable.ReadString(0x64c6), recordKey);
            command.Prepare();
            return command;
        }

        public SqliteCommand CreateUpdateEventCommand(Guid recordKey, int parentId, int orderIndex, int typeId, DateTime timestamp, int sourceId, string message, DateTime eventTime, DisplayMode2 resultCode)
        {
            // Unlike the record commands, key 0x6596 receives eventTime here, and key 0x6c32
            // receives the current time.
            SqliteCommand command = this.CreateCommand(StringTable.ReadString(0x69c2));
            this.AddGuidParameter(command, StringTable.ReadString(0x64c6), recordKey);
            this.AddInt32Parameter(command, StringTable.ReadString(0xf0f), sourceId);
            this.AddInt32Parameter(command, StringTable.ReadString(0x10c9), parentId);
            this.AddInt32Parameter(command, StringTable.ReadString(0x64d5), orderIndex);
            this.AddTextParameter(command, StringTable.ReadString(0x6975), (message == null) ? "" : message);
            this.AddInt32Parameter(command, StringTable.ReadString(0x2d01), typeId);
            this.AddDateTimeParameter(command, StringTable.ReadString(0x64e6), timestamp);
            this.AddDateTimeParameter(command, StringTable.ReadString(0x6596), eventTime);
            this.AddDateTimeParameter(command, StringTable.ReadString(0x6c32), DateTime.Now);
            this.AddInt32Parameter(command, StringTable.ReadString(0x699f), (int) resultCode);
            command.Prepare();
            return command;
        }
    }
}
