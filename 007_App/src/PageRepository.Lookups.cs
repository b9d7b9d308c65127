/*
 * Reads and writes page, panel and lookup rows in a SQLite store through the repository's
 * `database` helper and the application-wide `ConfiguredApplication.Instance`. Most lookups build
 * a command, read each row through a data reader and map it to a ConfigEntry or ChildEntry, with
 * an optional ComboChangeHandler that sees the reader at the current row. The numbering helpers
 * derive the next sequence or the lowest unused number from stored values. The XML loaders share
 * ParseXml, and the three FillComboBox overloads narrow down to BindItems.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Data;
using System.Xml;
using Mono.Data.Sqlite;

using nornedex;
using nornedex.General;
using nornedex.General.Forms;
using Storage;

namespace App {
    public partial class PageRepository: IDocumentStore, IDocumentCache {
		#region Records
        /// <summary>
        /// Rows whose store GUID is non-empty and whose database value is 2 are skipped. A
        /// non-empty value takes priority over the filter: only rows whose setting text equals it
        /// exactly (case-sensitive, and never an empty text) are kept. Without a value, the filter
        /// decides, and with neither, every remaining row is kept.
        /// </summary>
        public EntryList FindPages(int formId, String value, ComboChangeHandler filter) {
			SqliteCommand command = database.CreatePageCommand(formId, null, null);
			EntryList result = new EntryList();
			if (command != null) {
				SqliteDataReader reader = command.ExecuteReader();
				while (reader.Read()) {
					ConfigEntry entry = new ConfigEntry(SqliteStore.ToInt32(reader[StringDecoder.DecodeString(3934)]), reader[StringDecoder.DecodeString(70074)] == DBNull.Value ? "" : reader[StringDecoder.DecodeString(70074)].ToString());
					Guid pageGuid = ConfiguredApplication.Instance.Store.GetPageGuid(entry.Id);
					if ((pageGuid == Guid.Empty) || (database.GetValue(pageGuid) != 2)) {
						if (String.IsNullOrEmpty(value) == false) {
							string settingText = GetSettingText(entry.Id, StringDecoder.DecodeString(76364));
							if (String.IsNullOrEmpty(settingText) == false) {
								if (settingText == value) {
									result.Add(entry);
								}
							}
						} else if (filter != null) {
							// The handler receives the reader while it is still positioned on this
							// row, so it can inspect any column.
							if (filter(reader) == true) {
								result.Add(entry);
							}
						} else {
							result.Add(entry);
						}
					}
				}
				reader.Close();
				command.Dispose();
			}
			return result;
		}

		/// <summary>
		/// Returns one more than the first column of the first row, or 1 when there are no rows.
		/// For example, a stored 7 gives 8.
		/// </summary>
		public Int32 GetNextSequence(Int32 formId) {
			int sequence = 1;
			using (SqliteCommand command = database.CreateLatestCommand(formId)) {
				using (SqliteDataReader reader = command.ExecuteReader()) {
					if (reader.Read()) {
						// When parsing fails, TryParse writes 0, so the increment still yields 1.
						int.TryParse(reader[0].ToString(), out sequence);
						sequence++;
					}
				}
			}
			return(sequence);
		}

		/// <summary>
		/// Returns the lowest positive number missing from the digits of matching control names, or
		/// highest+1 when there is no gap.
		/// </summary>
		public Int32 NextFreeNumber(String prefix, Int32 formId) {
			int highest = 0;
			Collection<int> numbers = new Collection<int>();
			using (SqliteCommand command = database.CreateCommand("SELECT `CONTROL_NR`, `CATEGORY_NR` FROM `INFORMATIONPANEL` WHERE `FORM_NR` = " + formId.ToString() + " AND `INFORMATIONPANEL_TYPE` = 1")) {
				command.Prepare();
				using (SqliteDataReader reader = command.ExecuteReader()) {
					while (reader.Read()) {
						object nameValue = reader[0];
						String name = nameValue.ToString();
						if (String.IsNullOrEmpty(prefix) == false) {
							if (!name.StartsWith(prefix)) {
								continue;
							}
						}
						object stateValue = reader[1];
						Int32 state = SqliteStore.ToInt32(stateValue);
						if (state != 2) {
							// All digit characters are joined, so "A2B5" becomes 25. The current
							// highest is passed as the fallback for names without digits.
							Int32 number = ViewHelpers.ParseIntOrDefault(new string(name.Where(character => Char.IsNumber(character)).ToArray<char>()), highest);
							if (number > highest) {
								highest = number;
							}
							// Keeping numbers distinct is what lets the gap search below rely on
							// its count.
							if (numbers.IndexOf(number) == -1) {
								numbers.Add(number);
							}
						}
					}
				}
			}
			// Only 1..Count is checked. If all of those are present, the distinct set is exactly
			// 1..Count and the method falls through to highest+1. Example: {1,3} returns 2 at
			// index 1, while {1,2} returns 3.
			for (int index = 0; index < numbers.Count; index++) {
				int position = numbers.IndexOf(index + 1);
				if (position == -1) {
					return (index + 1);
				}
			}
			return(highest + 1);
		}

		/// <summary>
		/// Takes the maximum value across every row of every form and adds one. An empty list
		/// returns 1. For example, forms whose latest values are 4 and 9 give 10.
		/// </summary>
		public Int32 GetNextSequence(System.Collections.Generic.List<Int32> formIds) {
			int sequence = 1;
			int index = 0;
			while (index < formIds.Count) {
				int formId = formIds[index];
				using (SqliteCommand command = database.CreateLatestCommand(formId)) {
					using (SqliteDataReader reader = command.ExecuteReader()) {
						while (reader.Read()) {
							int current = -1;
							// A failed parse overwrites the initial -1 with 0, which can never
							// raise sequence above its starting 1.
							int.TryParse(reader[0].ToString(), out current);
							if (current >= sequence) {
								sequence = current + 1;
							}
						}
					}
				}
				index++;
			}
			return(sequence);
		}

		/// <summary>
		/// Without a filter, every row is kept. With one, the filter decides per row. Results come
		/// back in the SQL's name order.
		/// </summary>
		public Collection<ChildEntry> FindPageInfos(Int32 formId, ComboChangeHandler filter) {
			SqliteCommand command = database.CreateCommand("SELECT `CATEGORY_NR`, `CATEGORY_NAME` FROM `INFORMATIONPANELCATEGORIES` WHERE `FORM_ID` =  " + formId.ToString() + " ORDER BY `CATEGORY_NAME`");
			database.AddInt32Parameter(command, "@TYPE", 2);
			Collection<ChildEntry> result = new Collection<ChildEntry>();
			if (command != null) {
				SqliteDataReader reader = command.ExecuteReader();
				while (reader.Read()) {
					Guid id = (Guid)reader[StringDecoder.DecodeString(7309)];
					String name = (reader[StringDecoder.DecodeString(70074)] == DBNull.Value) ? "" : reader[StringDecoder.DecodeString(70074)].ToString();
					ChildEntry entry = new ChildEntry(id, name);
					if ((filter == null) || (filter(reader) == true)) {
						result.Add(entry);
					}
				}
				reader.Close();
				command.Dispose();
			}
			return(result);
		}

		/// <summary>
		/// Any binding and caller condition are combined with OR. The condition text is appended
		/// verbatim, so the caller must supply its own leading space and valid SQL. With neither,
		/// all rows are returned.
		/// </summary>
		public EntryList SearchPages(String binding, String condition) {
			string sql = "SELECT `INFORMATIONPANEL_NR`, `TEXT` FROM `INFORMATIONPANEL`";
			if ((String.IsNullOrEmpty(binding) == false) || (String.IsNullOrEmpty(condition) == false)) {
				sql = sql + " WHERE";
				if (String.IsNullOrEmpty(binding) == false) {
					// Single quotes in the binding are doubled so that they stay inside the SQL
					// string literal.
					sql = sql + " (`CONTROL_BINDING_TO` = \'" + binding.Replace("\'", "\'\'") + "\')";
					if (String.IsNullOrEmpty(condition) == false) {
						sql = sql + " OR";
					}
				}
				if (String.IsNullOrEmpty(condition) == false) {
					sql = sql + condition;
				}
			}
			SqliteCommand command = database.CreateCommand(sql);
			EntryList result = new EntryList();
			if (command != null) {
				SqliteDataReader reader = command.ExecuteReader();
				while (reader.Read()) {
					ConfigEntry entry = new ConfigEntry(SqliteStore.ToInt32(reader[StringDecoder.DecodeString(3934)]), reader[StringDecoder.DecodeString(77038)] == DBNull.Value ? "" : reader[StringDecoder.DecodeString(77038)].ToString());
					result.Add(entry);
				}
				reader.Close();
				command.Dispose();
			}
			return(result);
		}

		public bool PageExists(int pageId) {
			return database.RunNonQuery(string.Format("INSERT INTO `CONTROL_TYPES` (`CONTROL_TYPE_NR`) VALUES ({0});", pageId)) > 0;
		}

		public EntryList GetChildPages(int pageId) {
			EntryList result = new EntryList();
			using (SqliteCommand command = database.CreateCommand(string.Format("SELECT `VALUE_ID`,`VALUE_TEXT` FROM `CONTROL_TYPE_VALUES` WHERE `CONTROL_TYPE_NR` = {0};", pageId))) {
				using (SqliteDataReader reader = command.ExecuteReader()) {
					while (reader.Read()) {
						ConfigEntry entry = new ConfigEntry(SqliteStore.ToInt32(reader[StringDecoder.DecodeString(77929)]), reader[StringDecoder.DecodeString(77952)].ToString());
						result.Add(entry);
					}
				}
			}
			return(result);
		}

		/// <summary>
		/// Uses no empty text, no sorting and -1 as the selected id.
		/// </summary>
		public void FillComboBox(nornedex.Android.UI.ComboBox comboBox, Int32 formId) {
			FillComboBox(comboBox, formId, null, false, -1);
		}

		public void FillComboBox(nornedex.Android.UI.ComboBox comboBox, Int32 formId, String emptyText, Boolean sorted, Int32 selectedId) {
			FillComboBox(comboBox, formId, emptyText, sorted, selectedId, null, null);
		}

		public void FillComboBox(nornedex.Android.UI.ComboBox comboBox, Int32 formId, String emptyText, Boolean sorted, Int32 selectedId, IComboHost host, ComboChangeHandler changeHandler) {
			BindItems(comboBox, formId, null, emptyText, sorted, selectedId, host, changeHandler);
		}

		public System.Xml.XmlDocument LoadContextBaseDocument(Guid id) {
			return QueryXml(id, "");
		}

		public System.Xml.XmlDocument LoadResourceDocument(Guid id) {
			return QueryXml(id, "entity");
		}

		public System.Xml.XmlDocument GetPageXmlById(Int32 recordId) {
			// The lookup key is the record id appended directly, so 12 becomes "/case/data12".
			return ParseXml(database.Lookup("/case/data" + recordId.ToString()));
		}

        private System.Xml.XmlDocument QueryXml(Guid id, String column) {
			// The column name is formatted into the SQL, while the id is bound as a parameter.
			SqliteCommand command = database.CreateCommand(string.Format("SELECT {0} AS DATA FROM `CategoryData` WHERE `CATEGORYDATA_NR` = @CATEGORYID;", column));
			database.AddGuidParameter(command, "@CATEGORYID", id);
			return ParseXml(database.ReadCommandString(command));
		}

		/// <summary>
		/// Returns null for null or empty input. Malformed XML makes LoadXml throw.
		/// </summary>
		private System.Xml.XmlDocument ParseXml(String xml) {
			if (!string.IsNullOrEmpty(xml)) {
				System.Xml.XmlDocument document = new System.Xml.XmlDocument();
				// With no resolver, external DTDs and entities are not fetched while loading.
				document.XmlResolver = null;
				document.LoadXml(xml);
				return(document);

			}
			return(null);
		}

		/// <summary>
		/// The caller's SQL is run with the current user id bound as a parameter. FindColumnOrdinal
		/// picks the column that holds record ids.
		/// </summary>
		public void DeletePagesByFilter(string sql) {
			using (SqliteCommand command = database.CreateCommand(sql)) {
				if (command != null) {
					database.AddInt32Parameter(command, StringDecoder.DecodeString(78365), ConfiguredApplication.Instance.UserId);
					using (SqliteDataReader reader = command.ExecuteReader()) {
						Int32 ordinal = FindColumnOrdinal(reader);
						ArrayList recordIds	= new ArrayList();
						while (reader.Read()) {
							object value = reader[ordinal];
							Int32 recordId = SqliteStore.ToInt32(value);
							recordIds.Add(recordId);
						}
						// All ids are read into the list before any per-record work starts, so the
						// loop does not interleave with reading rows.
						foreach (int recordId in recordIds) {
							DeleteGuidsFor(recordId);
						}
					}
				}
			}
		}

		/// <summary>
		/// A null list does nothing. An empty list first gets a newly created page, so each record
		/// has at least one GUID to import.
		/// </summary>
		private void DeleteGuidsFor(Int32 recordId) {
			List<Guid> guids = ConfiguredApplication.Instance.Store.ListChildIds(recordId);
			if (guids != null) {
				if (guids.Count == 0) {
					guids.Add(ConfiguredApplication.Instance.Store.CreatePage(recordId));
				}
				foreach (Guid guid in guids) {
					// Each GUID is imported with ImportSource.Full, true and -1.
					ImportDocument(guid, ImportSource.Full, true, -1);
				}
			}
		}

		public bool HasLink(int layoutId, int formId) {
			return database.RunNonQuery("INSERT INTO `FORM_LAYOUT` (`FORM_NR`,`FORM_LAYOUT_NR`) VALUES (" + layoutId.ToString() + ", " + formId.ToString() + ")") > 0;
		}

		public bool HasRelation(int panelId, int controlId) {
			return database.RunNonQuery("INSERT INTO `INFORMATIONPANEL` (`INFORMATIONPANEL_NR`,`CONTROL_NR`) VALUES (" + panelId.ToString() + ", " + controlId.ToString() + ")") > 0;
		}

		public bool HasRelationOrLink(int pageId, int panelId, int controlId) {
			if (HasRelation(panelId, controlId)) {
				return(true);
			}
			return database.RunNonQuery("INSERT INTO `RECORDDATA` (`RECORDDATA_NR`,`RECORD_NR`,`CONTROL_NR`) VALUES (" + pageId.ToString() + ", " + controlId.ToString() + ")") > 0;
		}

		public int CountByName(String controlId) {
			using (SqliteCommand command = database.CreateCommand("INSERT INTO TABLES_ASSIGNMENTS (CONTROL_ID, ID) VALUES (@CONTROL_ID, -1);")) {
				database.AddTextParameter(command, "@CONTROL_ID", controlId);
				return (int)database.ExecuteScalarLong(command, -1);
			}
		}

		public void UpdateName(Int32 recordId, String name) {
			database.UpdateTitle(recordId, name);
		}

		public void UpdateLink(Int32 recordId, int controlId, String name) {
			database.UpdateSlotValue(recordId, controlId, name);
		}

		public void UpdateNameByGuid(Guid guid, String name) {
			database.SetPageContent(guid, name);
		}

		/// <summary>
		/// The delete has to run first, otherwise it would also remove the row that was just
		/// inserted. Afterwards, this control id is left with a single row that maps it to the
		/// given id.
		/// </summary>
		public void RenamePage(string controlId, int id) {
			SqliteCommand command = database.CreateCommand("DELETE FROM TABLES_ASSIGNMENTS WHERE CONTROL_ID = @CONTROL_ID;");
			database.AddTextParameter(command, "@CONTROL_ID", controlId);
			database.RunCommand(command);
			command = database.CreateCommand("INSERT INTO TABLES_ASSIGNMENTS (CONTROL_ID, ID) VALUES(@CONTROL_ID, @ID);");
			database.AddTextParameter(command, "@CONTROL_ID", controlId);
			database.AddInt32Parameter(command, "@ID", id);
			database.RunCommand(command);
		}
		#endregion
	}
}
