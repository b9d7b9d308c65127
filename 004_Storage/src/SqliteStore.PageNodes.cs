/*
 * Builds prepared SQLite commands over stored page records, and reads or edits XML text kept in
 * those records. The command factories take their SQL and parameter names from the string table,
 * bind values, and call Prepare before returning the command to the caller. Deletion runs in two
 * phases: a reader first collects row ids into a list and is closed, then each id goes to
 * DeleteCachedFile, which runs a further statement and removes a file under the backup directory.
 * The XML readers fetch text through Lookup or ReadCommandString and parse it into an XmlDocument.
 * They return null when that text is null or empty or when no node matches, and UpsertValue
 * returns the edited XML text instead of storing it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Mono.Data.Sqlite;
using nornedex.General.Utilities;
using App.Configuration;

namespace Storage
{
    public partial class SqliteStore : IDisposable, IQueryCache
    {
        /// <summary>
        /// Binds the Int32 parameter named by string 28447 to the fixed value 3. PurgeStale binds
        /// the same name to 3, and CreateSelectByIdCommand binds it to 2.
        /// </summary>
        public SqliteCommand CreateSelectAllCommand()
        {
            string sSQL = StringTable.ReadString(37456);
            // The statement is two table strings joined in order, so string 37497 comes first and
            // string 37456 forms the tail.
            SqliteCommand Result = CreateCommand(StringTable.ReadString(37497) + sSQL);
            AddInt32Parameter(Result, StringTable.ReadString(28447), 3);
            Result.Prepare();

            return Result;
        }

        /// <summary>
        /// PartiallyPersistedData uses -1 to mean no value. For example, -1 binds a null Int32,
        /// while 0 or 5 binds that number.
        /// </summary>
        public SqliteCommand CreateSaveCommand(Guid Id, System.String Name, int StoredData, int PartiallyPersistedData)
        {
            SqliteCommand Result = CreateCommand(StringTable.ReadString(37891));

            AddInt32Parameter(Result, StringTable.ReadString(28462), StoredData);
            AddGuidParameter(Result, StringTable.ReadString(25798), Id);
            AddStringParameter(Result, StringTable.ReadString(28393), Name);

            if (PartiallyPersistedData == -1)
            {
                AddNullInt32Parameter(Result, StringTable.ReadString(28570));
            }
            else
            {
                AddInt32Parameter(Result, StringTable.ReadString(28570), PartiallyPersistedData);
            }

            // Prepare runs only after every parameter has been added, so the prepared statement
            // sees all bindings.
            Result.Prepare();

            return Result;
        }

        /// <summary>
        /// Uses the same Int32 parameter name as the select-all command but with the value 2, and
        /// adds the Guid key.
        /// </summary>
        public SqliteCommand CreateSelectByIdCommand(Guid Id)
        {
            SqliteCommand Result = CreateCommand(StringTable.ReadString(38947));
            AddInt32Parameter(Result, StringTable.ReadString(28447), 2);
            AddGuidParameter(Result, StringTable.ReadString(25798), Id);
            Result.Prepare();

            return Result;
        }

        public SqliteCommand CreateDeleteByIdCommand(Guid Id)
        {
            SqliteCommand Result = CreateCommand(StringTable.ReadString(39505));
            AddGuidParameter(Result, StringTable.ReadString(25798), Id);
            Result.Prepare();

            return Result;
        }

        /// <summary>
        /// sName and sClause are joined straight into the SQL text between two table strings. They
        /// become part of the statement itself, and no values are bound.
        /// </summary>
        public SqliteCommand CreateFilteredCommand(string sClause, string sName)
        {
            SqliteCommand Result = CreateCommand(StringTable.ReadString(39939) + sName + StringTable.ReadString(40097) + sClause);
            Result.Prepare();

            return Result;
        }

        public SqliteCommand CreateCountCommand()
        {
            SqliteCommand Result = CreateCommand(StringTable.ReadString(40118));
            Result.Prepare();

            return Result;
        }

        /// <summary>
        /// The Priority value is cast to int, so the number stored is the enum's underlying value.
        /// </summary>
        public SqliteCommand CreateSetStatusCommand(Guid Id, Priority iStatus)
        {
            SqliteCommand Result = CreateCommand(StringTable.ReadString(40464));
            AddInt32Parameter(Result, StringTable.ReadString(28447), (int)iStatus);
            AddGuidParameter(Result, StringTable.ReadString(25798), Id);
            Result.Prepare();

            return Result;
        }

        /// <summary>
        /// Returns true only when exactly one row was affected. Zero rows, as for an unknown Id, or
        /// more than one row give false, and the using block disposes the command in every case.
        /// </summary>
        public bool SetStatus(Guid Id, Priority iStatus)
        {
            using (SqliteCommand cmd = CreateSetStatusCommand(Id, iStatus))
            {
                if (cmd != null)
                    return cmd.ExecuteNonQuery() == 1;
            }

            return false;
        }

        /// <summary>
        /// Same pattern as SetStatus, keyed by a numeric id, with the command built by
        /// CreateUpdateVisibilityByNumberCommand.
        /// </summary>
        public bool UpdateEntry(long iId, Visibility iVisibility)
        {
            using (SqliteCommand cmd = CreateUpdateVisibilityByNumberCommand(iId, iVisibility))
            {
                if (cmd != null)
                    return cmd.ExecuteNonQuery() == 1;
            }

            return false;
        }

        public static DateTime MinDate()
        {
            return new DateTime(1753, 1, 1);
        }

        /// <summary>
        /// Closes the shared connection. Commands already handed out are not touched here.
        /// </summary>
        public void Dispose()
        {
            connection.Close();
        }

        /// <summary>
        /// Binds the Guid under parameter name 40707 rather than the 25798 used by the factories,
        /// then hands the command to DeleteByCommand, which disposes it.
        /// </summary>
        public void DeletePage(Guid Id)
        {
            SqliteCommand cmd2 = CreateCommand(StringTable.ReadString(40602));
            AddGuidParameter(cmd2, StringTable.ReadString(40707), Id);
            DeleteByCommand(cmd2);
        }

        /// <summary>
        /// sClause is the complete SQL text. The id column of each returned row goes through
        /// ToInt32 and is widened to Int64.
        /// </summary>
        public void DeleteByQuery(string sClause)
        {
            // Ids are gathered first so the reader and its command are disposed before any
            // DeleteCachedFile call runs another statement.
            List<Int64> aViewsParents = new List<Int64>();

            using (SqliteCommand cmd = CreateCommand(sClause))
            {
                using (SqliteDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                        aViewsParents.Add(ToInt32(rdr[StringTable.ReadString(10696)]));
                }
            }

            foreach (Int64 sParent in aViewsParents)
            {
                DeleteCachedFile(sParent);
            }
        }

        public void DeleteByCommand(SqliteCommand cmd)
        {
            List<Int64> aViewsParents = new List<Int64>();

            // Disposes the command it was given, so callers must not reuse it after this call.
            using (cmd)
            {
                using (SqliteDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                        aViewsParents.Add(ToInt32(rdr[StringTable.ReadString(10696)]));
                }
            }

            foreach (Int64 sParent in aViewsParents)
            {
                DeleteCachedFile(sParent);
            }
        }


        /// <summary>
        /// Formats the id into a statement via a string.Format placeholder, then passes
        /// backupDirectory and the id's decimal text, such as "42", to Misc.BuildFilePath. The
        /// resulting path is deleted only when it is non-empty.
        /// </summary>
        public void DeleteCachedFile(Int64 iId)
        {
            RunNonQuery(string.Format(StringTable.ReadString(40720), iId));

            string sTempFile = Misc.BuildFilePath(backupDirectory, iId.ToString());
            if (!string.IsNullOrEmpty(sTempFile))
                FileHelper.DeleteObjectFromFileSystem(sTempFile);
        }

        /// <summary>
        /// First collects Guids from rows matched with the parameter value 3 and deletes each
        /// through DeletePage, which in turn reaches DeleteCachedFile. A second statement with the
        /// same value 3 then runs.
        /// </summary>
        public void PurgeStale()
        {
            List<Guid> aViewsParents = new List<Guid>();

            using (SqliteCommand cmd3 = CreateCommand(StringTable.ReadString(40803)))
            {
                AddInt32Parameter(cmd3, StringTable.ReadString(28447), 3);
                cmd3.Prepare();

                using (SqliteDataReader rdr = cmd3.ExecuteReader())
                {
                    while (rdr.Read())
                        aViewsParents.Add(ToGuid(rdr[StringTable.ReadString(5830)]));
                }
            }

            foreach (Guid sParent in aViewsParents)
            {
                DeletePage(sParent);
            }

            // Runs only after every per-page deletion above has finished.
            using (SqliteCommand cmd3 = CreateCommand(StringTable.ReadString(40922)))
            {
                AddInt32Parameter(cmd3, StringTable.ReadString(28447), 3);
                cmd3.Prepare();
                int count = cmd3.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The lookup key is a table prefix followed by the decimal number; iVal 7 appends "7". s
        /// is a full XPath and is passed unchanged to SelectNodes2.
        /// </summary>
        public System.Xml.XmlNodeList GetPageNodes(int iVal, string s)
        {
            return SelectNodes2(StringTable.ReadString(41027) + iVal.ToString(), s);
        }

        /// <summary>
        /// Same as GetPageNodes but with a different key prefix, so it reaches different stored
        /// text for the same number.
        /// </summary>
        public System.Xml.XmlNodeList GetPageNodesByNumber(int iVal, string s)
        {
            return SelectNodes2(StringTable.ReadString(41146) + iVal.ToString(), s);
        }

        public XmlElement GetPageElement(int iVal, string s)
        {
            // Wraps s between two table strings, and SelectElement then adds its own prefix in
            // front of that.
            return SelectElement(StringTable.ReadString(41027) + iVal.ToString(), StringTable.ReadString(41237) + s + StringTable.ReadString(41284));
        }

        public string GetPageValue(int iVal, string s)
        {
            return SelectValue(StringTable.ReadString(41027) + iVal.ToString(), s);
        }

        /// <summary>
        /// Returns def when the value is null, empty or not an integer. For example, "12" gives 12,
        /// while "abc" or null gives def.
        /// </summary>
        public int GetPageInt(int iVal, string s, int def)
        {
            string value = GetPageValue(iVal, s);

            if (!string.IsNullOrEmpty(value))
            {
                int result;
                if (int.TryParse(value, out result))
                {
                    return result;
                }
            }

            return def;
        }

        /// <summary>
        /// Shares prefix 9891 with GetFieldFromDocument, so both read the same key. The other
        /// method parses into the caller's document.
        /// </summary>
        public string GetPageField(int iViewResId, string sAttributeName)
        {
            return SelectValue(StringTable.ReadString(9891) + iViewResId.ToString(), sAttributeName);
        }

        public string GetRowValue(int iViewResId, string sAttributeName)
        {
            return SelectValue(StringTable.ReadString(41289) + iViewResId.ToString(), sAttributeName);
        }

        /// <summary>
        /// Keys the record by Guid through a command instead of a Lookup string, then reads the
        /// attribute through SelectValueFromCommand.
        /// </summary>
        public string GetIdValue(Guid ViewId, string sAttributeName)
        {
            SqliteCommand cmd = CreateCommand(StringTable.ReadString(41412));
            AddGuidParameter(cmd, StringTable.ReadString(40707), ViewId);
            return SelectValueFromCommand(cmd, sAttributeName);
        }

        public string GetFieldFromDocument(XmlDocument doc, int iViewResId, string sAttributeName)
        {
            return SelectValueInDocument(doc, StringTable.ReadString(9891) + iViewResId.ToString(), sAttributeName);
        }

        public string GetSlotValue(int iViewResId, string sAttributeName)
        {
            return SelectValue(StringTable.ReadString(41546) + iViewResId.ToString(), sAttributeName);
        }

        public string GetCellValue(int iViewResId, string sAttributeName)
        {
            return SelectValue(StringTable.ReadString(41635) + iViewResId.ToString(), sAttributeName);
        }

        public string GetCellValueById(Guid ViewId, string sAttributeName)
        {
            SqliteCommand cmd = CreateCommand(StringTable.ReadString(41732));
            AddGuidParameter(cmd, StringTable.ReadString(40707), ViewId);
            return SelectValueFromCommand(cmd, sAttributeName);
        }

        public string GetItemValue(int iViewResId, string sAttributeName)
        {
            return SelectValue(StringTable.ReadString(41862) + iViewResId.ToString(), sAttributeName);
        }

        public string GetItemValueById(Guid ViewId, string sAttributeName)
        {
            SqliteCommand cmd = CreateCommand(StringTable.ReadString(41959));
            AddGuidParameter(cmd, StringTable.ReadString(40707), ViewId);
            return SelectValueFromCommand(cmd, sAttributeName);
        }

        public string GetNodeValue(int iViewResId, string sAttributeName)
        {
            return SelectValue(StringTable.ReadString(42089) + iViewResId.ToString(), sAttributeName);
        }

        /// <summary>
        /// sXPath must pass IsValidXmlName, so it is a plain name, not an expression, and it is
        /// appended to prefix 42184. XmlNode.Value is null for element nodes, so a non-null result
        /// comes from attribute or text matches.
        /// </summary>
        public string SelectValue(string sXmlPath, string sXPath)
        {
            string sDataString = Lookup(sXmlPath);

            if (!string.IsNullOrEmpty(sDataString))
            {
                XmlDocument doc = new XmlDocument();
                // LoadXml throws XmlException on malformed text, and nothing here catches it.
                doc.LoadXml(sDataString);
                if (XmlHelper.IsValidXmlName(sXPath))
                {
                    XmlNode nod = doc.SelectSingleNode(StringTable.ReadString(42184) + sXPath);
                    if (nod != null)
                        return nod.Value;
                }
            }

            return null;
        }

        public string SelectValueFromCommand(SqliteCommand cmd, string sAttributeName)
        {
            string sDataString = ReadCommandString(cmd);

            if (!string.IsNullOrEmpty(sDataString))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sDataString);

                if (XmlHelper.IsValidXmlName(sAttributeName))
                {
                    XmlNode nod = doc.SelectSingleNode(StringTable.ReadString(42184) + sAttributeName);
                    if (nod != null)
                        return nod.Value;
                }
            }

            return null;
        }

        public XmlNodeList SelectNodes2(string sXmlPath, string sXPath)
        {
            string sDataString = Lookup(sXmlPath);

            if (!string.IsNullOrEmpty(sDataString))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sDataString);
                // Unlike SelectValue, sXPath is not checked. Null means no stored text, while an
                // XPath that matches nothing gives an empty list.
                return doc.SelectNodes(sXPath);
            }

            return null;
        }

        public XmlElement SelectElement(string sXmlPath, string sXPath)
        {
            string sDataString = Lookup(sXmlPath);

            if (!string.IsNullOrEmpty(sDataString))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sDataString);
                try
                {
                    // Uses prefix 42191 rather than 42184. A match that is not an element makes
                    // the cast throw, and the catch turns that, or an XPath error, into null.
                    // LoadXml above stays outside the try, so parse errors still throw.
                    return (XmlElement)doc.SelectSingleNode(StringTable.ReadString(42191) + sXPath);
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

        public string SelectValueInDocument(XmlDocument doc, string sXmlPath, string sXPath)
        {
            string sDataString = Lookup(sXmlPath);

            if (!string.IsNullOrEmpty(sDataString))
            {
                // Loads into the caller's document and replaces its earlier content, so the caller
                // can inspect the parsed record afterwards. When the text is empty, doc is left as
                // it was.
                doc.LoadXml(sDataString);
                if (XmlHelper.IsValidXmlName(sXPath))
                {
                    XmlNode nod = doc.SelectSingleNode(StringTable.ReadString(42184) + sXPath);
                    if (nod != null)
                        return nod.Value;
                }
            }

            return null;
        }

        public string SelectOuterXml(string sXmlPath, string sXPath)
        {
            string sDataString = Lookup(sXmlPath);

            if (!string.IsNullOrEmpty(sDataString))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sDataString);
                if (XmlHelper.IsValidXmlName(sXPath))
                {
                    XmlNode nod = doc.SelectSingleNode(StringTable.ReadString(42191) + sXPath);
                    // OuterXml returns the node's full markup, including child content when the
                    // match is an element.
                    if (nod != null)
                        return nod.OuterXml;
                }
            }

            return null;
        }

        /// <summary>
        /// With existing text and a valid name, the matching node's value is set, or the attribute
        /// is added to the root. With an invalid name, the parsed text comes back unchanged. With
        /// no text, a new root is built; for example, "a", "1" and "r" give &lt;r a="1" /&gt;.
        /// </summary>
        public string UpsertValue(SqliteCommand cmd, string sAttrName, string sNewValue, string sRootNodeName)
        {
            string sDataString = ReadCommandString(cmd);
            XmlDocument doc = new XmlDocument();

            if (!string.IsNullOrEmpty(sDataString))
            {
                doc.LoadXml(sDataString);

                if (XmlHelper.IsValidXmlName(sAttrName))
                {
                    XmlNode nod = doc.SelectSingleNode(StringTable.ReadString(42184) + sAttrName);
                    if (nod != null)
                    {
                        // Setting Value works for attribute or text matches and throws for an
                        // element match.
                        nod.Value = sNewValue;
                    }
                    else
                    {
                        doc.DocumentElement.SetAttribute(sAttrName, sNewValue);
                    }
                }
            }
            else
            {
                XmlElement root = doc.CreateElement(sRootNodeName);
                root.SetAttribute(sAttrName, sNewValue);
                XmlNode node = doc.AppendChild(root);
            }

            return doc.OuterXml;
        }
    }
}
