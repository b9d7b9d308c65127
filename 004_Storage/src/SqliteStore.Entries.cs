using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using nornedex.General.Utilities;
using Mono.Data.Sqlite;
using App.Files;


namespace Storage
{
    /// <summary>
    /// The sqlite store.
    /// </summary>
    public partial class SqliteStore : IDisposable, IQueryCache
    {
        /// <summary>
        /// Queries the entries.
        /// </summary>
        /// <returns>The entries.</returns>
        /// <param name="pCommandText">Command text.</param>
        private Collection<FileEntry> QueryEntries(string pCommandText)
        {
            // Create the collection of entries to return.
            var results = new Collection<FileEntry>();

            // command text
            using (var command = CreateCommand(pCommandText))
            {
                using (var dataReader = command.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // Capture the optional value.
                        int orientation = -1;
                        if (!dataReader.IsDBNull(dataReader.GetOrdinal(StringTable.ReadString(53339))))
                        {
                            orientation = (int)dataReader[StringTable.ReadString(53339)];
                        }

                        // Create the record
                        var record = new FileEntry((string)dataReader[StringTable.ReadString(50488)], null) { Id = ToGuid(dataReader[StringTable.ReadString(5830)]), Index = orientation };
                        results.Add(record);
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Inserts an entry.
        /// </summary>
        /// <returns>The guid of the new entry.</returns>
        /// <param name="pSegmentID">Segment ID.</param>
        /// <param name="pImageData">Entry data.</param>
        public Guid InsertEntry(int pSegmentID, ContextInfo pImageData)
        {
            // Create the guid and command.
            var guid = Guid.NewGuid();
            using (var command = BuildInsertCommand(guid, pSegmentID, pImageData))
            {
                if (command != null)
                {
                    // Execute the command.
                    command.ExecuteNonQuery();
                }
            }

            // return the guid.
            return guid;
        }

        /// <summary>
        /// Builds the insert command.
        /// </summary>
        /// <returns>The insert command.</returns>
        /// <param name="pImageGuid">Entry GUID.</param>
        /// <param name="pSegmentID">Segment ID.</param>
        /// <param name="pImageData">Entry data.</param>
        private SqliteCommand BuildInsertCommand(
          Guid pImageGuid, int pSegmentID,
          ContextInfo pImageData)
        {
            // Create the SQL command.
            var command = CreateCommand(StringTable.ReadString(53356));

            // Assign the parameters.
            AddGuidParameter(command, StringTable.ReadString(25798), pImageGuid);
            AddStringParameter(command, StringTable.ReadString(43220), pImageData.FirstValue);
            AddDateTimeParameter(command, StringTable.ReadString(43245), DateTime.Now);
            AddInt32Parameter(command, StringTable.ReadString(11521), pSegmentID);
            SetParameterValue(command, StringTable.ReadString(45527), null, null, pImageData.ToHashtable(), null);
            command.Prepare();

            return command;
        }

        /// <summary>
        /// Deletes the file of an entry.
        /// </summary>
        /// <param name="pDirectoryPath">Directory path.</param>
        /// <param name="pImageGuid">Entry GUID.</param>
        public void DeleteFile(string pDirectoryPath, Guid pImageGuid)
        {
            // Read existing data
            DeleteByKey(pDirectoryPath, pImageGuid, StringTable.ReadString(53752));
        }

        /// <summary>
        /// Deletes the record.
        /// </summary>
        /// <param name="pDirectoryPath">Directory path.</param>
        /// <param name="pImageGuid">Entry GUID.</param>
        public void DeleteRecord(string pDirectoryPath, Guid pImageGuid)
        {
            // Read existing data
            DeleteByKey(pDirectoryPath, pImageGuid, StringTable.ReadString(53795));
        }

        /// <summary>
        /// Deletes the data by key.
        /// </summary>
        /// <param name="pDirectoryPath">Directory path.</param>
        /// <param name="pImageGuid">Entry GUID.</param>
        /// <param name="pCommandText">Command text.</param>
        private void DeleteByKey(string pDirectoryPath, Guid pImageGuid, string pCommandText)
        {
            var command = CreateCommand(string.Format(StringTable.ReadString(53842), pCommandText, pImageGuid));

            // Read existing data
            AddGuidParameter(command, StringTable.ReadString(40707), pImageGuid);
            string filename = ReadCommandString(command);
            if (!string.IsNullOrEmpty(filename))
            {
                // Delete the associated file.
                FileHelper.DeleteFile(pDirectoryPath + Path.DirectorySeparatorChar + filename);
            }
        }

        /// <summary>
        /// Deletes all records of a category.
        /// </summary>
        /// <param name="pDirectoryPath">Directory path.</param>
        /// <param name="pSegmentID">Segment ID.</param>
        public void DeleteAllByCategory(string pDirectoryPath, int pSegmentID)
        {
            // Get the records associated with the key
            var imageGUIDCollection = QueryGuids(StringTable.ReadString(53947) + pSegmentID.ToString() + StringTable.ReadString(54074));
            foreach (Guid guid in imageGUIDCollection)
            {
                // Delete the record.
                DeleteRecord(pDirectoryPath, guid);
            }
        }

        /// <summary>
        /// Queries the guids.
        /// </summary>
        /// <returns>The guids.</returns>
        /// <param name="pCommandText">Command text.</param>
        private ArrayList QueryGuids(string pCommandText)
        {
            ArrayList results = new ArrayList();
            using (var command = CreateCommand(pCommandText))
            {
                using (var dataReader = command.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        Guid imageGuid = ToGuid(dataReader[StringTable.ReadString(5830)]);
                        results.Add(imageGuid);
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Gets the entries.
        /// </summary>
        /// <param name="pExternalOnly">If set to <c>true</c> external only.</param>
        /// <param name="pInternalOnly">If set to <c>true</c> internal only.</param>
        public Collection<FileEntry> GetEntries(bool pExternalOnly, bool pInternalOnly)
        {
            // Create the command text based on the parameters.
            string commandText = StringTable.ReadString(54197);
            string internalClause = StringTable.ReadString(54381);
            string externalClause = StringTable.ReadString(54669);
            if (!pExternalOnly)
            {
                // Add the internal clause.
                commandText += StringTable.ReadString(54959) + internalClause;
                if (!pInternalOnly)
                {
                    // Add the external clause
                    commandText += StringTable.ReadString(49413) + externalClause;
                }
                commandText += StringTable.ReadString(15128);
            }
            else if (!pInternalOnly)
            {
                // Only need external where clause.
                commandText += StringTable.ReadString(54959) + externalClause + StringTable.ReadString(15128);
            }
            else
            {
                commandText += StringTable.ReadString(54974);
            }
            // execute and return the command.
            return QueryEntries(commandText);
        }

        /// <summary>
        /// Gets the entries that match the criteria.
        /// </summary>
        /// <returns>The entries.</returns>
        public Collection<FileEntry> GetEntriesByCriteria(EntryCriteria contract)
        {
            // Get the ids that match the criteria.
            List<int> ids = GetIdsByCriteria(contract);

            // Build the inner portion of the list.
            string idList = "";
            foreach (int id in ids)
            {
                if (!string.IsNullOrEmpty(idList))
                {
                    idList += StringTable.ReadString(54995);
                }
                idList += id.ToString();
            }
            idList = StringTable.ReadString(55000) + idList + StringTable.ReadString(15060);

            // Create the command and return the entries.
            string commandText = string.Format(StringTable.ReadString(55067), idList);
            return QueryEntries(commandText);
        }

        public void SaveSetting(string pName, string pValue)
        {
            int count = Measure(StringTable.ReadString(55549) + EscapeQuotes(pName) + StringTable.ReadString(55650));
            using (var command = CreateSettingCommand(count == 0, pName, pValue))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates the command that adds a setting, or changes the value of an existing one.
        /// </summary>
        /// <returns>The command.</returns>
        /// <param name="pIsNew">If set to <c>true</c> the setting is added.</param>
        /// <param name="pName">Name.</param>
        /// <param name="pValue">Value.</param>
        private SqliteCommand CreateSettingCommand(bool pIsNew, string pName, string pValue)
        {
            var command = CreateCommand(pIsNew ? "INSERT INTO Settings (Name, Value) VALUES (@Name, @Value)" : "UPDATE Settings SET Value = @Value WHERE Name = @Name");
            AddStringParameter(command, "@Name", pName);
            AddTextParameter(command, "@Value", pValue);
            command.Prepare();
            return command;
        }

        private SqliteCommand CreateSettingCommand(bool pIsNew, string pName, int pValue)
        {
            return CreateSettingCommand(pIsNew, pName, pValue.ToString());
        }

        public void SaveSettingInt(string pName, int pValue)
        {
            int count = Measure(StringTable.ReadString(55549) + EscapeQuotes(pName) + StringTable.ReadString(55650));
            using (var command = CreateSettingCommand(count == 0, pName, pValue))
            {
                command.ExecuteNonQuery();
            }
        }

        public void IncrementCounter(int pAmount)
        {
            int current = Measure(StringTable.ReadString(55653));
            RunNonQuery(string.Format(StringTable.ReadString(55734), current + pAmount));
        }

        public void SetLabel(int pID, string pLabel)
        {
            using (var command = CreateNamedTextCommand(pID, pLabel))
            {
                if (command != null)
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        public Dictionary<int, int> GetCounts()
        {
            return QueryIntMap(StringTable.ReadString(55825));
        }

        public Dictionary<int, int> QueryIntMap(string pCommandText)
        {
            Dictionary<int, int> results = new Dictionary<int, int>();
            using (var command = CreateCommand(pCommandText))
            {
                using (var dataReader = command.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        results.Add(
                          ToInt32(dataReader[0]),
                          ToInt32(dataReader[1]));
                    }
                }
            }
            return results;
        }

        public int GetSetting(int pPatientID)
        {
            return Measure(StringTable.ReadString(56003) + pPatientID.ToString());
        }

        public void UpdateValue(int pPatientID, int pPipelineID, int pValue)
        {
            RunNonQuery(string.Format(StringTable.ReadString(56098), pPipelineID, pPatientID, pValue));
        }

        public List<int> GetRelatedIds(int pConfigurationID)
        {
            List<int> results = new List<int>();
            using (var command = CreateCommand(StringTable.ReadString(41862) + pConfigurationID.ToString()))
            {
                using (var dataReader = command.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // Make sure that the value is not null
                        if (dataReader[0] != DBNull.Value && dataReader[0] != null)
                        {

                            // Create the XML
                            if (!string.IsNullOrEmpty((string)dataReader[0]))
                            {
                                XmlDocument xml = new XmlDocument();
                                xml.XmlResolver = null;
                                xml.LoadXml((string)dataReader[0]);

                                // Find any attributes
                                foreach (XmlAttribute attribute in xml.SelectNodes(StringTable.ReadString(56322)))
                                {
                                    // Attempt to convert the value to an integer.
                                    int link = -1;
                                    if (int.TryParse(attribute.Value, out link) && link > 0)
                                    {
                                        // Only add the link if it does not exist in the array yet.
                                        if (results.IndexOf(link) == -1)
                                        {
                                            results.Add(link);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Go through the found array to find any links that link to these.
            int startIndex = 0;
            do
            {
                startIndex = ExpandIds(results, startIndex);
            } while (startIndex != -1);

            return results;
        }

        public List<int> GetReverseRelatedIds(int pActivityID)
        {
            List<int> results = new List<int>();
            using (var command = CreateCommand(StringTable.ReadString(41635) + pActivityID.ToString()))
            {
                using (var dataReader = command.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // Make sure that the value is not null
                        if (dataReader[0] != DBNull.Value && dataReader[0] != null)
                        {
                            // Create the XML


                            XmlDocument xml = new XmlDocument();
                            xml.XmlResolver = null;
                            xml.LoadXml((string)dataReader[0]);

                            // Find any attributes
                            foreach (XmlAttribute attribute in xml.SelectNodes(StringTable.ReadString(56322)))
                            {
                                // Attempt to convert the value to an integer.
                                int link = -1;
                                if (int.TryParse(attribute.Value, out link) && link > 0)
                                {
                                    // Only add the link if it does not exist in the array yet.
                                    if (results.IndexOf(link) == -1)
                                    {
                                        results.Add(link);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Go through the found array to find any links that link to these.
            int startIndex = 0;
            do
            {
                startIndex = ExpandIds(results, startIndex);
            } while (startIndex != -1);

            return results;
        }

        public List<int> GetChildIds(int pItemID)
        {
            List<int> results = new List<int>();
            using (var command = CreateCommand(StringTable.ReadString(41546) + pItemID.ToString()))
            {
                using (var dataReader = command.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // Make sure that the value is not null
                        if (dataReader[0] != DBNull.Value && dataReader[0] != null)
                        {
                            // Create the XML
                            XmlDocument xml = new XmlDocument();
                            xml.XmlResolver = null;
                            xml.LoadXml((string)dataReader[0]);

                            // Find any attributes
                            foreach (XmlAttribute attribute in xml.SelectNodes(StringTable.ReadString(56322)))
                            {
                                // Attempt to convert the value to an integer.
                                int link = -1;
                                if (int.TryParse(attribute.Value, out link) && link > 0)
                                {
                                    // Only add the link if it does not exist in the array yet.
                                    if (results.IndexOf(link) == -1)
                                    {
                                        results.Add(link);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Go through the found array to find any links that link to these.
            int startIndex = 0;
            do
            {
                startIndex = ExpandIds(results, startIndex);
            } while (startIndex != -1);

            return results;
        }

        public List<int> GetIdsByCriteria(EntryCriteria pChartFetchContract)
        {
            // Create the list of link server ids
            List<int> results = new List<int>();

            // Create the command and assign the parameter
            using (var command = CreateCommand(string.Format(StringTable.ReadString(56387), pChartFetchContract.Summary)))
            {
                if (pChartFetchContract.ValidFrom != DateTime.MaxValue)
                {
                    // need to get only link items that have been modified since this start time
                    AddDateTimeParameter(command, StringTable.ReadString(23102), pChartFetchContract.ValidFrom);
                }

                if (pChartFetchContract.ValidTo != DateTime.MinValue)
                {
                    // need to get only link items that were created prior to the end time
                    AddDateTimeParameter(command, StringTable.ReadString(23135), pChartFetchContract.ValidTo);
                }

                // Find the item data and use it to build the list of link server ids.
                using (var dataReader = command.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // Make sure that the value is not null
                        if (dataReader[0] != DBNull.Value && dataReader[0] != null)
                        {
                            // Create the item data
                            if (!string.IsNullOrEmpty((string)dataReader[0]))
                            {
                                XmlDocument xml = new XmlDocument();
                                xml.XmlResolver = null;
                                xml.LoadXml((string)dataReader[0]);

                                // Find any attributes
                                foreach (XmlAttribute attribute in xml.SelectNodes(StringTable.ReadString(56322)))
                                {
                                    // Attempt to convert the value to an integer.
                                    int link = -1;
                                    if (int.TryParse(attribute.Value, out link) && link > 0)
                                    {
                                        // Only add the link if it does not exist in the array yet.
                                        if (results.IndexOf(link) == -1)
                                        {
                                            results.Add(link);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Go through the found array to find any links that link to these.
            int startIndex = 0;
            do
            {
                startIndex = ExpandIds(results, startIndex);
            } while (startIndex != -1);

            // Return the results.
            return results;
        }

        /// <summary>
        /// Expands the ids with the links they refer to.
        /// </summary>
        /// <returns>The next start index, or -1 when no more were added.</returns>
        /// <param name="pLinkServerIDs">Link server IDs.</param>
        /// <param name="pStartIndex">Start index.</param>
        private int ExpandIds(List<int> pLinkServerIDs, int pStartIndex)
        {
            if (pLinkServerIDs == null)
            {
                return -1;
            }

            // Remember the current count.  We need to know if any more
            // were added because they'll need to be processed also.
            List<int> additionalOnes = new List<int>();
            int retval = pLinkServerIDs.Count;

            // Go through the starting index -> count looking for link parameters.
            for (int index = pStartIndex; index < retval; index++)
            {
                // Find all the linked items.
                int linkServerID = pLinkServerIDs[index];
                CollectIds(
                    pLinkServerIDs,
                    additionalOnes,
                    StringTable.ReadString(57149) + linkServerID.ToString());
                CollectIds(
                    pLinkServerIDs,
                    additionalOnes,
                    StringTable.ReadString(57274) + linkServerID.ToString());
            }

            // add any additional ids.
            foreach (int linkServerID in additionalOnes)
            {
                pLinkServerIDs.Add(linkServerID);
            }

            // Look at the additional ones to see if more need processing.
            if (additionalOnes.Count > 0)
            {
                // Return the new starting count.
                return retval;
            }

            // No more were added, return -1 to indicate that the
            // processing is complete.
            return -1;
        }

        /// <summary>
        /// Collects the ids found by the command.
        /// </summary>
        /// <param name="pLinkServerIDs">Link server IDs.</param>
        /// <param name="pAdditionalOnes">Additional ones.</param>
        /// <param name="pCommandText">Command text.</param>
        private void CollectIds(
          List<int> pLinkServerIDs,
          List<int> pAdditionalOnes,
          string pCommandText)
        {
            using (var command = CreateCommand(pCommandText))
            {
                using (var dataReader = command.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        // Make sure that the value is not null
                        if (dataReader[0] != DBNull.Value && dataReader[0] != null)
                        {
                            // Create the xml
                            var itemData = (string)dataReader[0];
                            if (!string.IsNullOrEmpty(itemData))
                            {
                                XmlDocument xml = new XmlDocument();
                                xml.XmlResolver = null;
                                xml.LoadXml(itemData);

                                // Find any attributes
                                foreach (XmlAttribute attribute in xml.SelectNodes(StringTable.ReadString(56322)))
                                {
                                    // Attempt to convert the value to an integer.
                                    int link = -1;
                                    if (int.TryParse(attribute.Value, out link) && link > 0)
                                    {
                                        // Only add the link if it does not exist in the array yet.
                                        if (pLinkServerIDs.IndexOf(link) == -1)
                                        {
                                            if (pAdditionalOnes.IndexOf(link) == -1)
                                            {
                                                pAdditionalOnes.Add(link);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public int GetCountByName(string pName)
        {
            return Measure(StringTable.ReadString(57387) + EscapeQuotes(pName) + StringTable.ReadString(55650));
        }

        public string GetNameById(int pID)
        {
            return Lookup(StringTable.ReadString(57472) + pID.ToString());
        }

        /// <summary>
        /// Escapes single quotes for use inside a SQL text literal.
        /// </summary>
        /// <returns>The escaped value.</returns>
        /// <param name="pValue">Value.</param>
        private static string EscapeQuotes(string pValue)
        {
            return pValue == null ? null : pValue.Replace("'", "''");
        }
    }
}
