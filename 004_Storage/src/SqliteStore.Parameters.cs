/*
 * Supports a SQLite-backed store by turning raw column values into typed results with fixed
 * fallbacks, and by building prepared commands from typed, sized parameters. Insert paths such as
 * InsertEntry call a Create*Command builder. The builder adds parameters in a set order, routes
 * structured data through SetParameterValue, and calls Prepare last. The caller executes the
 * command and disposes it. The Declare* helpers only register a parameter, and a later step
 * assigns its value by name. UpsertXmlValue separately rewrites one attribute in a stored XML
 * string and returns the new text.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using System.Data;
using System.Xml;
using Mono.Data.Sqlite;
using nornedex.General.Utilities;
using App.Configuration;

namespace Storage
{
    public partial class SqliteStore : IDisposable, IQueryCache
    {
        /// <summary>
        /// Returns new XML text and does not write it back. If Lookup gives no text, a new document
        /// is made with one root element named rootName that carries the attribute. Otherwise the
        /// stored text is parsed and changed in place. When the name fails the validity check, the
        /// parsed document comes back unchanged. Malformed stored text makes LoadXml throw, and the
        /// exception is not caught here.
        /// </summary>
        public string UpsertXmlValue(string parms, string attributeName, string attributeValue, string rootName)
        {
            string value = Lookup(parms);
            XmlDocument doc = new();
            if (!string.IsNullOrEmpty(value))
            {
                doc.LoadXml(value);
                if (XmlHelper.IsValidXmlName(attributeName))
                {
                    // The query is a fixed prefix joined to attributeName. A match has its value
                    // overwritten; with no match the attribute is added to the document element
                    // instead.
                    XmlNode node = doc.SelectSingleNode(StringTable.ReadString(42184) + attributeName);

                    if (node != null)
                    {
                        node.Value = attributeValue;
                    }
                    else
                    {
                        doc.DocumentElement.SetAttribute(attributeName, attributeValue);
                    }
                }
            }
            else
            {
                XmlElement element = doc.CreateElement(rootName);
                element.SetAttribute(attributeName, attributeValue);
                doc.AppendChild(element);
            }

            return doc.OuterXml;
        }

        /// <summary>
        /// Binds position, id and name, then prepares the statement once all parameters exist. The
        /// caller owns the returned command and must dispose it.
        /// </summary>
        private SqliteCommand CreateRangeCommand(int id, int position, string name)
        {
            SqliteCommand command = CreateCommand(StringTable.ReadString(42196));
            AddInt32Parameter(command, StringTable.ReadString(42418), position);
            AddInt32Parameter(command, StringTable.ReadString(25981), id);
            AddTextParameter(command, StringTable.ReadString(42441), name);
            command.Prepare();
            return command;
        }

        private SqliteCommand CreateKeyedCommand(int id, string name)
        {
            SqliteCommand command = CreateCommand(StringTable.ReadString(42458));
            AddInt32Parameter(command, StringTable.ReadString(25981), id);
            AddTextParameter(command, StringTable.ReadString(42441), name);
            command.Prepare();
            return command;
        }

        /// <summary>
        /// Unlike the name in the other builders, text goes through AddStringParameter, so it
        /// carries the 255 size.
        /// </summary>
        private SqliteCommand CreateNamedTextCommand(int id, string text)
        {
            SqliteCommand command = CreateCommand(StringTable.ReadString(42628));
            AddInt32Parameter(command, StringTable.ReadString(25981), id);
            AddStringParameter(command, StringTable.ReadString(42772), text);

            command.Prepare();

            return command;
        }

        /// <summary>
        /// A boxed long is unboxed directly. Anything else is parsed from its ToString text, so an
        /// int 5 gives 5, while "abc" or DBNull (whose text is empty) gives -1. A stored -1 cannot
        /// be told apart from a failed parse. The item must not be null, since ToString is called
        /// on it.
        /// </summary>
        public static long ToInt64(object item)
        {

            if (item is long)
            {
                return (long)item;
            }

            long result = -1;
            if (long.TryParse(item.ToString(), out result))
            {
                return result;
            }
            return -1;
        }

        /// <summary>
        /// Null and any text matching neither table string give false. Only a real bool or the
        /// first table string gives true.
        /// </summary>
        public static bool ToBoolean(object item)
        {
            if (item is bool)
            {
                return (bool)item;
            }
            if (item == null)
            {
                return false;
            }
            else
            {
                if (item.ToString() == StringTable.ReadString(42789))
                {
                    return true;
                }
                else if (item.ToString() == StringTable.ReadString(8919))
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// The text of a column value; null and DBNull give an empty string.
        /// </summary>
        public static string ConvertValue(object item)
        {
            if (item == null || item == DBNull.Value)
            {
                return "";
            }
            return item.ToString();
        }

        /// <summary>
        /// Gives null for null, DBNull, empty text, or text that LoadXml rejects. The parse
        /// exception is swallowed, so callers must check for null.
        /// </summary>
        public static XmlDocument ToXmlDocument(object item)
        {
            XmlDocument doc = null;
            if (item != DBNull.Value && item != null && !string.IsNullOrEmpty(item.ToString()))
            {
                doc = new XmlDocument();
                try
                {
                    doc.LoadXml(item.ToString());
                    return doc;
                }
                catch (Exception)
                {
                    doc = null;
                }
            }

            return doc;
        }

        /// <summary>
        /// Only a Guid or a string is accepted. A string that fails TryParse, or any other type
        /// such as a byte array, yields Guid.Empty.
        /// </summary>
        public static Guid ToGuid(object item)
        {
            if (item is Guid)
            {
                return (Guid)item;
            }

            if (item is string)
            {
                Guid result = Guid.Empty;
                Guid.TryParse(item.ToString(), out result);
                return result;
            }

            return Guid.Empty;

        }

        /// <summary>
        /// short, int and long are round-tripped through text. A long beyond the Int32 range makes
        /// int.Parse throw OverflowException rather than return -1.
        /// </summary>
        public static int ToInt32(object item)
        {
            if (item is short || item is int || item is long)
            {
                return int.Parse(item.ToString());
            }

            if (item is string)
            {
                int result = -1;
                // TryParse sets result to 0 on failure, overwriting the -1, so "abc" returns 0
                // while a non-string such as DBNull returns -1.
                int.TryParse(item.ToString(), out result);
                return result;
            }

            return -1;
        }

        /// <summary>
        /// Only a DateTime or a string is converted. Strings are handed to Misc.ParseDate, and
        /// every other type gives DateTime.MinValue.
        /// </summary>
        public static DateTime ToDateTime(object item)
        {
            if (item is DateTime)
            {
                return (DateTime)item;
            }

            if (item is string)
            {
                return Misc.ParseDate(item.ToString());
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Text parameters carry no size, unlike AddStringParameter, which fixes the size at 255.
        /// </summary>
        public void AddTextParameter(SqliteCommand command, string name, string value)
        {
            SqliteParameter parameter = command.Parameters.Add(name, DbType.String);
            parameter.Value = value;
        }

        /// <summary>
        /// Registers the parameter with no value. A later lookup by the same name through
        /// command.Parameters[name] must assign one before execution.
        /// </summary>
        public void DeclareTextParameter(SqliteCommand command, string name)
        {
            command.Parameters.Add(name, DbType.String);
        }

        public void AddBooleanParameter(SqliteCommand command, string name, bool value)
        {
            SqliteParameter parameter = command.Parameters.Add(name, DbType.Boolean);
            parameter.Value = value;
        }

        public void DeclareBooleanParameter(SqliteCommand command, string name)
        {
            SqliteParameter parameter = command.Parameters.Add(name, DbType.Boolean);
        }

        /// <summary>
        /// The size comes from value.Length, so value must not be null.
        /// </summary>
        public void AddBlobParameter(SqliteCommand command, string name, byte[] value)
        {
            SqliteParameter parameter = command.Parameters.Add(name, DbType.Binary, value.Length);
            parameter.Value = value;
        }

        public void AddStringParameter(SqliteCommand command, string name, string value)
        {
            SqliteParameter parameter = command.Parameters.Add(name, DbType.String, 255);
            parameter.Value = value;
        }

        public void DeclareStringParameter(SqliteCommand command, string name)
        {
            SqliteParameter parameter = command.Parameters.Add(name, DbType.String, 255);
        }

        /// <summary>
        /// Declares the 255-sized string parameter, then sets DBNull.Value so the statement
        /// receives SQL NULL.
        /// </summary>
        public void AddNullStringParameter(SqliteCommand command, string name)
        {
            DeclareStringParameter(command, name);
            command.Parameters[name].Value = DBNull.Value;
        }

        public void AddDateTimeParameter(SqliteCommand command, string name, DateTime value)
        {
            SqliteParameter parameter = command.Parameters.Add(name, DbType.DateTime, 8);
            parameter.Value = value;
        }

        public void DeclareDateTimeParameter(SqliteCommand command, string name)
        {
            SqliteParameter parameter = command.Parameters.Add(name, DbType.DateTime, 8);
        }

        public void AddInt64Parameter(SqliteCommand command, string name, long value)
        {
            command.Parameters.Add(name, DbType.Int64, 8);
            command.Parameters[name].Value = value;
        }

        public void AddInt32Parameter(SqliteCommand command, string name, int value)
        {
            SqliteParameter parameter = command.Parameters.Add(name, DbType.Int32, 4);
            command.Parameters[name].Value = value;
        }

        public void DeclareInt32Parameter(SqliteCommand command, string name)
        {
            SqliteParameter parameter = command.Parameters.Add(name, DbType.Int32, 4);
        }

        public void AddNullInt32Parameter(SqliteCommand command, string name)
        {
            DeclareInt32Parameter(command, name);
            command.Parameters[name].Value = DBNull.Value;
        }

        public void AddGuidParameter(SqliteCommand command, string name, Guid value)
        {
            SqliteParameter parameter = command.Parameters.Add(name, DbType.Guid);
            command.Parameters[name].Value = value;
        }

        public void DeclareGuidParameter(SqliteCommand command, string name)
        {
            SqliteParameter parameter = command.Parameters.Add(name, DbType.Guid);
        }

        public void AddNullGuidParameter(SqliteCommand command, string name)
        {
            DeclareGuidParameter(command, name);
            command.Parameters[name].Value = DBNull.Value;
        }

        /// <summary>
        /// Stamps the row with local DateTime.Now. The XML parameter is filled only when attributes
        /// is non-empty. With no attributes but some elements, it still gets DBNull, because the
        /// elements alone never trigger BuildPageXml.
        /// </summary>
        private SqliteCommand CreateEntryCommand(Guid id, int typeId, string name, Hashtable attributes, Dictionary<string, string> elements, NuggetFlags readState)
        {
            SqliteCommand command = CreateCommand(StringTable.ReadString(42792));
            AddGuidParameter(command, StringTable.ReadString(25798), id);
            AddInt32Parameter(command, StringTable.ReadString(1223), typeId);
            AddStringParameter(command, StringTable.ReadString(43220), name);
            AddDateTimeParameter(command, StringTable.ReadString(43245), DateTime.Now);
            SetParameterValue(command, StringTable.ReadString(10021), null, null, attributes, elements);
            // The flags enum is stored as its underlying int value.
            AddInt32Parameter(command, StringTable.ReadString(25855), (int)readState);
            command.Prepare();

            return command;
        }

        /// <summary>
        /// The Guid is generated before the insert so the caller gets the key without a read-back.
        /// ExecuteNonQuery errors propagate, and the using block disposes the command either way.
        /// </summary>
        public Guid InsertEntry(int typeId, string name, Hashtable attributes, Dictionary<string, string> elements, NuggetFlags readState)
        {
            Guid id = Guid.NewGuid();
            using (SqliteCommand command = CreateEntryCommand(id, typeId, name, attributes, elements, readState))
            {
                if (command != null)
                {
                    command.ExecuteNonQuery();
                }
            }

            return id;
        }

        /// <summary>
        /// Here the XML is built when attributeValue is non-empty or attributes has entries, so a
        /// single attribute is enough to produce a payload.
        /// </summary>
        private SqliteCommand CreateAttachmentCommand(Guid id, string name, int typeId, string attributeValue, ContextInfo context, Hashtable attributes)
        {
            SqliteCommand command = CreateCommand(StringTable.ReadString(43278));
            AddGuidParameter(command, StringTable.ReadString(25798), id);
            AddStringParameter(command, StringTable.ReadString(43220), name);
            AddDateTimeParameter(command, StringTable.ReadString(43245), DateTime.Now);
            AddInt32Parameter(command, StringTable.ReadString(43856), typeId);
            SetParameterValue(command, StringTable.ReadString(9311), StringTable.ReadString(43901), attributeValue, attributes, null);
            AddAttachmentContent(command, context, StringTable.ReadString(43916));
            command.Prepare();

            return command;
        }

        /// <summary>
        /// Both branches define the same two parameter names, so the prepared SQL finds them
        /// whether or not context data exists. The parameter argument becomes the XML root element
        /// name, not a parameter name. The context XML uses the 255-sized string type instead of
        /// text.
        /// </summary>
        private void AddAttachmentContent(SqliteCommand command, ContextInfo context, string parameter)
        {
            if (context != null && !string.IsNullOrEmpty(context.FirstValue))
            {
                AddStringParameter(command, StringTable.ReadString(43945), context.FirstValue);
                SetParameterValue(command, parameter, null, null, StringTable.ReadString(43970), context.ToHashtable(), null, false);
            }
            else
            {
                AddNullStringParameter(command, StringTable.ReadString(43945));
                AddNullStringParameter(command, StringTable.ReadString(43970));
            }
        }

        private void SetParameterValue(SqliteCommand command, string elementName, string attributeName, string attributeValue, Hashtable attributes, Dictionary<string, string> elements)
        {

            // Uses a default parameter name from the string table and the unsized text type.
            this.SetParameterValue(command, elementName, attributeName, attributeValue, StringTable.ReadString(44009), attributes, elements, true);
        }

        private void SetParameterValue(SqliteCommand command, string elementName, string attributeName, string attributeValue, string parameterName, Hashtable attributes, Dictionary<string, string> elements, bool isText)
        {
            // isText chooses between the unsized text type and the 255-sized string type.
            if (isText)
            {
                DeclareTextParameter(command, parameterName);
            }
            else
            {
                DeclareStringParameter(command, parameterName);
            }

            // BuildPageXml runs only when there is a non-empty attributeValue or at least one
            // attribute. Otherwise the parameter is set to DBNull, so empty input is stored as
            // NULL rather than as an empty document.
            if (!string.IsNullOrEmpty(attributeValue)
                || (attributes != null && attributes.Count > 0))
            {
                command.Parameters[parameterName].Value = this.BuildPageXml(elementName, attributeName, attributeValue, attributes, elements);
            }
            else
            {
                command.Parameters[parameterName].Value = DBNull.Value;
            }
        }
    }
}
