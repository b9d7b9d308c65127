/*
 * Writes and reads rows of the SQLite store: inserting and hiding records, remapping set parents,
 * deriving per-set rates and prices, and inserting, saving, cloning and deleting XML documents.
 * The scalar readers (Lookup, ReadInt, ReadLongSetting, ReadGuidSetting, ExecuteScalarLong) turn a
 * null or DBNull result into a default the caller chooses. The rate methods share one pattern.
 * GetCellValue on the column gives a field name, GetPageField reads that field for the set, and a
 * multiplier from the source unit's page converts values when the source unit differs from the
 * requested one.
 */
using System;
using System.Xml;

using Mono.Data.Sqlite;

namespace Storage
{
	public partial class SqliteStore
	{
		/// <summary>
		/// Inserts a record under a freshly generated Guid, then returns the largest Id in the item
		/// table, or -1 when the table gives no value.
		/// </summary>
		public Int64 InsertRecord(System.Guid recordGuid, string name, byte[] data, int type, string text, System.Guid parentGuid, bool isNew, bool isDeleted, int position)
		{
			System.Guid newGuid = Guid.NewGuid ();
			
			using (SqliteCommand insertCommand = this.CreateInsertFileCommand (recordGuid, name, data, type, text, parentGuid, isNew, isDeleted, position, newGuid))
			{
				// A null command from the factory means nothing is inserted, but the Id query
				// below still runs.
				if (insertCommand != null)
				{
					int affected = insertCommand.ExecuteNonQuery();
				}
			}
			
			// The table name is built by concatenation, so this reads "SELECT MAX(Id) FROM
			// tblItem", the highest Id in the table.
			SqliteCommand selectCommand = this.CreateCommand (System.Convert.ToString ("SELECT MAX(Id) FROM " + System.Convert.ToString ("tbl") + "Item"));
			
			this.AddGuidParameter (selectCommand, System.Convert.ToString ("@guid"), newGuid);
			
			return this.ExecuteScalarLong (selectCommand, -1);
		}
		
		/// <summary>
		/// Passes Visibility.Hidden and Visibility.Visible to the visibility update and returns the
		/// rows changed. Returns -1 when no command could be built.
		/// </summary>
		public int DeleteRecord(Guid recordGuid)
		{
			using (SqliteCommand command = this.CreateUpdateVisibilityCommand (recordGuid, Visibility.Hidden, Visibility.Visible))
				if (command != null)
					return command.ExecuteNonQuery ();
			
			return -1;
		}
		
		/// <summary>
		/// Measure defaults to 0, so a missing set row reads as 0.
		/// </summary>
		public int GetIntSetting(int setId)
		{
			return this.Measure (System.Convert.ToString ("SELECT ItemSetID FROM " + System.Convert.ToString ("edtSet") + " WHERE SetID = " + setId.ToString ()));
		}
		
		/// <summary>
		/// Returns its argument unchanged. The rate methods call it where the set id is resolved
		/// from the item id.
		/// </summary>
		public int Identity(int itemId)
		{
			return itemId;
		}
		
		/// <summary>
		/// If a set row with this id exists, sets its ParentSetID to parentId and returns the value
		/// read back. It returns itemId instead when no row matches or when the stored parent comes
		/// back as NULL, 0 or -1.
		/// </summary>
		public int ResolveMapping(int itemId, int parentId)
		{
			int result = itemId;
			
			// Lookup returns an empty string on NULL, so an empty setId means no row matched.
			string setId = this.Lookup (System.Convert.ToString ("SELECT SetID FROM " + System.Convert.ToString ("edtSet") + " WHERE SetID = " + itemId.ToString ()));
			
			if (!string.IsNullOrEmpty (setId))
			{
				// Both statements run in one command. ExecuteScalar returns the first column of
				// the SELECT's first row, the ParentSetID just written.
				using (SqliteCommand command = this.CreateCommand (System.Convert.ToString ("UPDATE " + System.Convert.ToString ("edtSet") + " SET ParentSetID = " + parentId.ToString () + " WHERE SetID = @id; SELECT ParentSetID FROM " + System.Convert.ToString ("edtSet") + " WHERE SetID = @id")))
				{
					this.AddStringParameter (command, System.Convert.ToString ("@id"), setId);

					command.Prepare ();

					object value = command.ExecuteScalar ();
					if (value == null || value == DBNull.Value)
					{
						return result;
					}
					int resolved = System.Convert.ToInt32 (value);
					if (resolved != -1 && resolved != 0)
					{
						result = resolved;
					}
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Picks a minimum price-like value for a set. A low per-hour value is preferred, then the
		/// per-hour value, then the base value. Each value is stored in hundredths and divided by
		/// 100, so "1250" becomes 12.50.
		/// </summary>
		public decimal GetMinimumPrice(int itemId, int columnId, int unitId)
		{
			bool found = false;
			string fieldName = this.GetCellValue (columnId, "SetGoLowStepsPerM");
			// An empty mapping, or one that names the id column itself, falls back to the fixed
			// base field.
			if (string.IsNullOrEmpty (fieldName) || fieldName == "SetID")
			{
				fieldName = "SetGoStepsPerM";
			}
			int setId = this.Identity (itemId);
			// decimal(999999, 0, 0, false, 2) is 9999.99. Any value not found stays at this
			// ceiling, so Math.Min below ignores it.
			decimal baseValue = new decimal (999999, 0, 0, false, 2);
			decimal lowValue = new decimal (999999, 0, 0, false, 2);
			decimal hourValue = new decimal (999999, 0, 0, false, 2);
			string baseText = this.GetPageField (setId, fieldName);
			if (!string.IsNullOrEmpty (baseText))
			{
				baseValue = decimal.Parse (baseText) / 100;
			}
			string lowField = this.GetCellValue (columnId, "SetGoPerHourLowStepsPerM");
			if (!string.IsNullOrEmpty (lowField))
			{
				// A mapping that starts with a digit is only a suffix and gets the per-hour steps
				// prefix added. For example "50" becomes "SetGoPerHourSteps50".
				if (char.IsDigit (lowField, 0))
				{
					lowField = "SetGoPerHourSteps" + lowField;
				}
				string lowText = this.GetPageField (setId, lowField);
				if (!string.IsNullOrEmpty (lowText))
				{
					lowValue = decimal.Parse (lowText) / 100;
					found = true;
				}
			}
			// The per-hour value is read only when no low value was found, so at most one of
			// lowValue and hourValue leaves 9999.99.
			if (!found)
			{
				string hourField = this.GetCellValue (columnId, "SetGoPerHourStepsPerM");
				if (!string.IsNullOrEmpty (hourField))
				{
					string hourText = this.GetPageField (setId, hourField);
					if (!string.IsNullOrEmpty (hourText))
					{
						hourValue = decimal.Parse (hourText) / 100;
						found = true;
					}
				}
			}
			string unitText = this.GetCellValue (columnId, "SetGoStepsPerMUnitsID");
			int sourceUnitId = -1;
			if (!string.IsNullOrEmpty (unitText))
			{
				// Conversion applies only for a positive source unit that differs from the
				// requested unit.
				if (int.TryParse (unitText, out sourceUnitId) && sourceUnitId != unitId
				    && sourceUnitId > 0)
				{
					string multiplierText = this.GetPageField (sourceUnitId, "edtUnitConversionMultiplier");
					// Starts at 1.0, but it is used only when the multiplier text parses. A failed
					// TryParse sets it to 0, and the positive check then skips scaling.
					decimal multiplier = new decimal (10, 0, 0, false, 1);
					if (!string.IsNullOrEmpty (multiplierText))
					{
						if (decimal.TryParse (multiplierText, out multiplier))
						{
							if (multiplier > decimal.Zero)
							{
								// baseValue, lowValue and hourValue are all converted to the
								// target unit.
								baseValue *= multiplier;
								lowValue *= multiplier;
								hourValue *= multiplier;
							}
						}
					}
				}
			}
			// When a low or per-hour value was found, the other one is still 9999.99, so this
			// returns the one that was found. Otherwise it returns the base value, or 9999.99
			// scaled when nothing was found.
			if (found)
			{
				return System.Math.Min (lowValue, hourValue);
			}
			return System.Math.Min (baseValue, System.Math.Min (lowValue, hourValue));
		}
		
		/// <summary>
		/// With useCalories, returns the calorie field for the set, or -1 if that field is missing.
		/// Otherwise it tries the low per-hour field, then GetFallbackValue, converted to unitId
		/// when the source unit differs.
		/// </summary>
		public int GetAdjustedValue(int itemId, int columnId, bool useCalories, int unitId)
		{
			int setId = itemId;
			if (useCalories)
			{
				string caloriesField = this.GetCellValue (columnId, "SetGoCalsPerHourPerKG");
				if (!string.IsNullOrEmpty (caloriesField))
				{
					string caloriesText = this.GetPageField (setId, caloriesField);
					if (!string.IsNullOrEmpty (caloriesText))
					{
						// int.Parse throws on text that is not a whole number. Unlike
						// GetMinimumPrice, this path does not divide by 100.
						return int.Parse (caloriesText);
					}
				}
			}
			else
			{
				setId = this.Identity (setId);
				string lowField = this.GetCellValue (columnId, "SetGoPerHourLowStepsPerM");
				if (!string.IsNullOrEmpty (lowField))
				{
					if (char.IsDigit (lowField, 0))
					{
						lowField = "SetGoPerHourSteps" + lowField;
					}
					string lowText = this.GetPageField (setId, lowField);
					if (!string.IsNullOrEmpty (lowText))
					{
						return int.Parse (lowText);
					}
				}
				int fallback = this.GetFallbackValue (setId, columnId);
				// The conversion runs only for a positive fallback and a positive requested unit.
				// A -1 or 0 fallback is returned unchanged.
				if (fallback > 0 &&
				    unitId > 0)
				{
					string unitText = this.GetCellValue (columnId, "SetGoStepsPerMUnitsID");
					int sourceUnitId = -1;
					if (!string.IsNullOrEmpty (unitText)
					    && int.TryParse (unitText, out sourceUnitId)
					    && sourceUnitId != unitId
					    && sourceUnitId > 0)
					{
						string multiplierText = this.GetPageField (sourceUnitId, "edtUnitConversionMultiplier");
						decimal multiplier = new decimal (10, 0, 0, false, 1);
						if (!string.IsNullOrEmpty (multiplierText))
						{
							if (decimal.TryParse (multiplierText, out multiplier))
							{
								if (multiplier > decimal.Zero)
								{
									// The cast truncates, so a fallback of 125 with multiplier 1.5
									// gives 187 (from 187.5).
									return (int)(fallback * multiplier);
								}
							}
						}
					}
					return fallback;
				}
				return fallback;
			}
			
			return -1;
		}
		
		/// <summary>
		/// Tries three sources in order: the per-hour field, then the boost field, then the
		/// non-motorised value adjusted by a percentage. Returns -1 if none yields text.
		/// </summary>
		private int GetFallbackValue(int itemId, int columnId)
		{
			string hourField = this.GetCellValue (columnId, "SetGoPerHourStepsPerM");
			if (!string.IsNullOrEmpty (hourField))
			{
				string hourText = this.GetPageField (itemId, hourField);
				if (!string.IsNullOrEmpty (hourText))
				{
					return int.Parse (hourText);
				}
			}
			
			string boostField = this.GetCellValue (columnId, "SetGoPerHourSteps50PercentBoost");
			if (!string.IsNullOrEmpty (boostField))
			{
				string boostText = this.GetPageField (itemId, boostField);
				if (!string.IsNullOrEmpty (boostText))
				{
					// A boost value equal to "SetID" is skipped rather than parsed.
					if (boostText != "SetID")
					{
						return int.Parse (boostText);
					}
				}
			}
			
			string nonMotorisedText = this.GetPageField (itemId, "SetNonMotorised");
			if (!string.IsNullOrEmpty (nonMotorisedText))
			{
				int nonMotorised = int.Parse (nonMotorisedText);
				// The percentage field name comes from the set's page, and its value comes from
				// the column's cell under a "Set" prefix.
				string percentageField = this.GetPageField (itemId, "SetNonMotorisedPercentage");
				if (!string.IsNullOrEmpty (percentageField))
				{
					string percentageText = this.GetCellValue (columnId, "Set" + percentageField);
					if (!string.IsNullOrEmpty (percentageText))
					{
						decimal percentage = decimal.Parse (percentageText);
						// Keeps (100 - percentage)% of the value. Adding 0.5 before the truncating
						// cast rounds half up. For example 155 at 30 percent gives 70 * 155 / 100
						// = 108.5, plus 0.5 is 109.
						return (int)((100 - percentage) * nonMotorised / 100 + new decimal (5, 0, 0, false, 1));
					}
				}

				return nonMotorised;
			}
			
			return -1;
		}
		
		/// <summary>
		/// Returns the matching SetID, or -1 when no row matches.
		/// </summary>
		public int GetOptionalInt(int ownerId)
		{
			return this.ReadInt (System.Convert.ToString ("SELECT SetID FROM " + System.Convert.ToString ("edtSet") + " WHERE בעלusermuscle = " + ownerId.ToString ()), -1);
		}
		
		/// <summary>
		/// Returns an empty string for a NULL or DBNull result. The caller keeps ownership of the
		/// command.
		/// </summary>
		public string ReadCommandString(SqliteCommand command)
		{
			object value = this.RunScalar (command);
			if (value == null || value == DBNull.Value)
			{
				return "";
			}
			return value.ToString ();
		}
		
		public string Lookup(string query)
		{
			object value = this.ScalarQuery (query);
			if (value == DBNull.Value || value == null)
			{
				return "";
			}
			return value.ToString ();
		}
		
		/// <summary>
		/// Only a null result is checked here. DBNull converts to an empty string, TryParse fails
		/// on it, and the default is returned.
		/// </summary>
		public int ReadCommandInt(SqliteCommand command, int defaultValue)
		{
			object value = this.RunScalar (command);
			if (value == null)
			{
				return defaultValue;
			}
			int parsed = -1;
			if (int.TryParse (value.ToString (), out parsed))
			{
				return parsed;
			}
			return defaultValue;
		}
		
		public int Measure(string query)
		{
			return this.ReadInt (query, 0);
		}
		
		/// <summary>
		/// Convert.ToInt32 throws on a value that cannot convert or is out of Int32 range.
		/// </summary>
		public int ReadInt(string query, int defaultValue)
		{
			object value = this.ScalarQuery (query);

			if (value == DBNull.Value || value == null)
			{
				return defaultValue;
			}
			return System.Convert.ToInt32 (value);
		}
		
		public Int64 ReadLongSetting(string query, Int64 defaultValue)
		{
			object value = this.ScalarQuery (query);

			if (value == DBNull.Value || value == null)
			{
				return defaultValue;
			}
			return System.Convert.ToInt64 (value);
		}
		
		public Int64 ExecuteScalarLong(SqliteCommand command, Int64 defaultValue)
		{
			object value = command.ExecuteScalar ();
			
			if (value == DBNull.Value || value == null)
			{
				return defaultValue;
			}
			return System.Convert.ToInt64 (value);
		}
		
		/// <summary>
		/// Accepts a stored Guid or its text form and returns Guid.Empty for NULL. The Guid
		/// constructor throws FormatException on text that is not a Guid.
		/// </summary>
		public Guid ReadGuidSetting(string query)
		{
			object value = this.ScalarQuery (query);

			if (value == DBNull.Value || value == null)
			{
				return Guid.Empty;
			}
			if (value is Guid)
		 	{
				return (Guid)value;
			}
			return new Guid (value.ToString ());
		}
		
		/// <summary>
		/// Disposes the command it is given, so callers must not reuse it.
		/// </summary>
		public Guid ExecuteScalarGuid(SqliteCommand command)
		{
			using (command)
			{
				object value = command.ExecuteScalar ();
				
				if (value == DBNull.Value || value == null)
				{
					return Guid.Empty;
				}
				if (value is Guid)
				{
					return (Guid)value;
				}
				return new Guid (value.ToString ());
			}
		}
		
		/// <summary>
		/// Returns true only when exactly one row changed. A null command gives false.
		/// </summary>
		public bool UpdateDocument(Guid documentGuid, XmlDocument document, XmlDocument previousDocument)
		{
			int affected = 0;
			SqliteCommand command = this.CreateInsertIndexCommand (documentGuid, document, previousDocument);
			try
			{
				if (command != null)
				{
					affected = command.ExecuteNonQuery ();
				}
				return affected == 1;
			}
			finally
			{
				if (command != null)
				{
					command.Dispose ();
				}
			}
		}
		
		/// <summary>
		/// Like UpdateDocument, this returns true only for a single affected row.
		/// </summary>
		public bool RemoveDocument(Guid documentGuid)
		{
			int affected = 0;

			using (SqliteCommand command = this.CreateDeleteIndexCommand (documentGuid))
			{
				if (command != null)
				{
					affected = command.ExecuteNonQuery ();
				}
				return affected == 1;
			}
		}
		
		/// <summary>
		/// The affected row count is not checked or returned.
		/// </summary>
		public void DropDocument(Guid documentGuid)
		{
			SqliteCommand command = this.CreateDeleteByIdCommand (documentGuid);
			try
			{
				if (command != null)
				{
					int affected = command.ExecuteNonQuery ();
				}
			}
			finally
			{
				if (command != null)
				{
					command.Dispose ();
				}
			}
		}
		
		/// <summary>
		/// Reads the source document's index row and builds an item XML with version -1 and
		/// Ordinal.Ninth. It inserts that XML under a new Guid marked as new and returns the Guid.
		/// Returns Guid.Empty when there is no source row or no command.
		/// </summary>
		public Guid CloneDocument(Guid sourceGuid, string title, string owner)
		{
			SqliteCommand command = this.CreateSelectIndexCommand (sourceGuid);
			
			if (command != null)
			{
				SqliteDataReader reader = command.ExecuteReader ();
				
				if (reader.Read ())
				{
					int type = reader[System.Convert.ToString ("Type")] == DBNull.Value ? -1 : ToInt32 (reader[System.Convert.ToString ("Type")]);
					string name = reader[System.Convert.ToString ("Name")] == DBNull.Value ? null : (string)reader[System.Convert.ToString ("Name")];
					
					XmlDocument document = this.BuildItemXml (reader, title, type, -1, Ordinal.Ninth, owner, sourceGuid, name);
					
					// The reader is closed and the select command disposed before the insert
					// command replaces it in the same variable.
					reader.Close ();
					
					command.Dispose ();
					
					Guid newGuid = Guid.NewGuid ();
					
					command = this.CreateInsertDocumentCommand (newGuid, document, true);
					
					if (command != null)
					{
						int affected = command.ExecuteNonQuery ();
						
						command.Dispose ();
						
						return newGuid;
					}
				}
			}
			return Guid.Empty;
		}
		
		/// <summary>
		/// isMain chooses Ordinal.Fourth, otherwise Ordinal.Fifth. Version -1 makes SaveItem store
		/// NULL.
		/// </summary>
		public int SaveDocument(Guid documentGuid, bool isMain, bool overwrite, bool keepHistory, bool notify)
		{
			return this.SaveItem (documentGuid, (isMain ? Ordinal.Fourth : Ordinal.Fifth), overwrite, -1, keepHistory, notify);
		}
		
		/// <summary>
		/// The columns of the reader's current row become attributes of the item, then the given
		/// values are set over them.
		/// </summary>
		private XmlDocument BuildItemXml(SqliteDataReader reader, string title, int type, int version, Ordinal state, string owner, Guid sourceGuid, string name)
		{
			XmlDocument document = new XmlDocument ();
			XmlElement item = document.CreateElement ("Item");
			document.AppendChild (item);
			for (int i = 0; i < reader.FieldCount; i++)
			{
				if (!reader.IsDBNull (i))
				{
					// Column names are encoded with EncodeLocalName so that names not valid in XML
					// still form legal attribute names. NULL columns are left out.
					item.SetAttribute (XmlConvert.EncodeLocalName (reader.GetName (i)), reader[i].ToString ());
				}
			}
			// These attributes are set after the column loop, so they replace any column attribute
			// of the same name.
			item.SetAttribute ("Title", title);
			item.SetAttribute ("Type", type.ToString ());
			item.SetAttribute ("Version", version.ToString ());
			item.SetAttribute ("State", ((int)state).ToString ());
			item.SetAttribute ("Owner", owner);
			item.SetAttribute ("SourceId", sourceGuid.ToString ());
			item.SetAttribute ("Name", name);
			return document;
		}
		
		/// <summary>
		/// Returns a prepared command. The caller owns it and must dispose it.
		/// </summary>
		private SqliteCommand CreateInsertDocumentCommand(Guid documentGuid, XmlDocument document, bool isNew)
		{
			SqliteCommand command = this.CreateCommand ("INSERT INTO Documents (Id, Xml, IsNew) VALUES (@Id, @Xml, @IsNew)");
			this.AddGuidParameter (command, "@Id", documentGuid);
			this.AddTextParameter (command, "@Xml", document.OuterXml);
			this.AddBooleanParameter (command, "@IsNew", isNew);
			command.Prepare ();
			return command;
		}
		
		/// <summary>
		/// Stores the document's state and save options; a version of -1 is stored as NULL. Returns
		/// the number of rows changed.
		/// </summary>
		private int SaveItem(Guid documentGuid, Ordinal state, bool overwrite, int version, bool keepHistory, bool notify)
		{
			using (SqliteCommand command = this.CreateCommand ("UPDATE Documents SET State = @State, Overwrite = @Overwrite, Version = @Version, KeepHistory = @KeepHistory, Notify = @Notify WHERE Id = @Id"))
			{
				this.AddInt32Parameter (command, "@State", (int)state);
				this.AddBooleanParameter (command, "@Overwrite", overwrite);
				// The -1 sentinel is written as a NULL parameter, not as -1.
				if (version != -1)
				{
					this.AddInt32Parameter (command, "@Version", version);
				}
				else
				{
					this.AddNullInt32Parameter (command, "@Version");
				}
				this.AddBooleanParameter (command, "@KeepHistory", keepHistory);
				this.AddBooleanParameter (command, "@Notify", notify);
				this.AddGuidParameter (command, "@Id", documentGuid);
				command.Prepare ();
				return command.ExecuteNonQuery ();
			}
		}
	}
}
