/*
 * Stores page records as XML documents in SQLite and rewrites references inside stored XML, using
 * a states Hashtable that maps SourceReference keys to int values. Page creation and single-field
 * updates each build a command through a helper, execute it and dispose it. SaveAndPrune drives
 * the reconciliation. It first runs one statement per state entry, then the two reference passes,
 * the integer writes and the XML node updates in that order, and stops at the first pass that
 * returns false. Only after all of them succeed does it take the mutex for maintenance statements,
 * the first of which is bound to a cutoff 30 days before now.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using System.Threading;
using System.Xml;

namespace Storage
{
	public partial class SqliteStore : IDisposable, IQueryCache
	{
		/// <summary>
		/// Builds the root element from one of two templates, copies attributes and XML fragments
		/// onto it and returns the serialized text. The type pair is used only when both typeName
		/// and typeValue are non-empty; otherwise the template takes rootName alone.
		/// </summary>
		private string BuildPageXml(string rootName, string typeName, string typeValue, Hashtable attributes, Dictionary<string, string> fragments)
		{
			XmlDocument xmlDocument = new XmlDocument();
			string xml = "";
			if (!string.IsNullOrEmpty(typeName) && !string.IsNullOrEmpty(typeValue))
			{
				xml = string.Format(StringTable.ReadString(44034), rootName, typeName, typeValue);
			}
			else
			{
				xml = string.Format(StringTable.ReadString(44067), rootName);
			}
			xmlDocument.LoadXml(xml);
			// Hashtable order is unspecified, so attribute order in the output can vary. An entry
			// with a null value yields no attribute, because the created attribute is appended
			// only when a value exists.
			if (attributes != null)
			{
				IDictionaryEnumerator dictionaryEnumerator = attributes.GetEnumerator();
				try
				{
					while (dictionaryEnumerator.MoveNext())
					{
						DictionaryEntry dictionaryEntry = (DictionaryEntry)dictionaryEnumerator.Current;
						XmlAttribute xmlAttribute = xmlDocument.CreateAttribute(dictionaryEntry.Key.ToString());
						if (dictionaryEntry.Value != null)
						{
							xmlAttribute.Value = dictionaryEntry.Value.ToString();
							xmlDocument.DocumentElement.Attributes.Append(xmlAttribute);
						}
					}
				}
				finally
				{
					IDisposable disposable = dictionaryEnumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			if (fragments != null)
			{
				// Only each fragment's value is parsed, and its key plays no part in the output. A
				// value that is not well-formed XML makes the InnerXml assignment throw.
				foreach (KeyValuePair<string, string> item in fragments)
				{
					XmlDocumentFragment xmlDocumentFragment = xmlDocument.CreateDocumentFragment();
					xmlDocumentFragment.InnerXml = item.Value;
					xmlDocument.DocumentElement.AppendChild(xmlDocumentFragment);
				}
			}
			return xmlDocument.OuterXml;
		}

		/// <summary>
		/// Binds the id, the current local time, the owner, the whole document's text and the
		/// version to one statement. The caller runs and disposes the returned command.
		/// </summary>
		private SqliteCommand CreateInsertPageCommand(XmlDocument document, int ownerId, Guid id, int version)
		{
			SqliteCommand sqliteCommand = CreateCommand(StringTable.ReadString(44080));
			AddGuidParameter(sqliteCommand, StringTable.ReadString(25798), id);
			AddDateTimeParameter(sqliteCommand, StringTable.ReadString(44370), DateTime.Now);
			AddInt32Parameter(sqliteCommand, StringTable.ReadString(3855), ownerId);
			AddTextParameter(sqliteCommand, StringTable.ReadString(44009), document.OuterXml);
			AddInt32Parameter(sqliteCommand, StringTable.ReadString(44387), version);
			return sqliteCommand;
		}

		/// <summary>
		/// A recordId of -1 selects the second statement text and binds parentId. Any other value
		/// selects the first text and binds recordId instead, so only one of the two ids is ever
		/// sent. Title, timestamp, content with attributes and the context's attachment content are
		/// bound in both cases before Prepare.
		/// </summary>
		private SqliteCommand CreateUpsertCommand(Guid id, int recordId, Guid parentId, string title, string content, ContextInfo context, Hashtable attributes)
		{
			string cmdText = "";
			if (recordId != -1)
			{
				cmdText = StringTable.ReadString(44412);
			}
			else
			{
				cmdText = StringTable.ReadString(44946);
			}
			SqliteCommand sqliteCommand = CreateCommand(cmdText);
			AddGuidParameter(sqliteCommand, StringTable.ReadString(25798), id);
			AddStringParameter(sqliteCommand, StringTable.ReadString(43220), title);
			AddDateTimeParameter(sqliteCommand, StringTable.ReadString(43245), DateTime.Now);
			if (recordId != -1)
			{
				AddInt32Parameter(sqliteCommand, StringTable.ReadString(4297), recordId);
			}
			else
			{
				AddGuidParameter(sqliteCommand, StringTable.ReadString(45496), parentId);
			}
			SetParameterValue(sqliteCommand, StringTable.ReadString(9339), StringTable.ReadString(43901), content, attributes, null);
			AddAttachmentContent(sqliteCommand, context, StringTable.ReadString(45527));
			sqliteCommand.Prepare();
			return sqliteCommand;
		}

		/// <summary>
		/// The Guid is created before the command and is returned even when the helper yields null
		/// and nothing runs. The return value therefore does not show whether a row was written.
		/// </summary>
		public Guid AddPage(string title, int ownerId, string content, ContextInfo context, Hashtable attributes)
		{
			Guid guid = Guid.NewGuid();
			SqliteCommand sqliteCommand = CreateAttachmentCommand(guid, title, ownerId, content, context, attributes);
			try
			{
				if (sqliteCommand != null)
				{
					sqliteCommand.ExecuteNonQuery();
				}
			}
			finally
			{
				if (sqliteCommand != null)
				{
					sqliteCommand.Dispose();
				}
			}
			return guid;
		}

		/// <summary>
		/// The try/finally disposes the command even when execution throws.
		/// </summary>
		public void UpdateTitle(int key, string value)
		{
			SqliteCommand sqliteCommand = CreateKeyedCommand(key, value);
			try
			{
				if (sqliteCommand != null)
				{
					sqliteCommand.ExecuteNonQuery();
				}
			}
			finally
			{
				if (sqliteCommand != null)
				{
					sqliteCommand.Dispose();
				}
			}
		}

		/// <summary>
		/// The slot and value pass to the helper unchanged, and nothing here checks the slot's
		/// range.
		/// </summary>
		public void UpdateSlotValue(int key, int slot, string value)
		{
			SqliteCommand sqliteCommand = CreateRangeCommand(key, slot, value);
			try
			{
				if (sqliteCommand != null)
				{
					sqliteCommand.ExecuteNonQuery();
				}
			}
			finally
			{
				if (sqliteCommand != null)
				{
					sqliteCommand.Dispose();
				}
			}
		}

		/// <summary>
		/// The using block accepts a null command and disposes a real one even if execution throws.
		/// </summary>
		public void SetPageContent(Guid id, string content)
		{
			using (SqliteCommand sqliteCommand = CreateSetContentCommand(id, content))
			{
				if (sqliteCommand != null)
				{
					sqliteCommand.ExecuteNonQuery();
				}
			}
		}

		private SqliteCommand CreateSetContentCommand(Guid id, string content)
		{
			SqliteCommand sqliteCommand = CreateCommand(StringTable.ReadString(45558));
			AddGuidParameter(sqliteCommand, StringTable.ReadString(32246), id);
			AddTextParameter(sqliteCommand, StringTable.ReadString(42441), content);
			sqliteCommand.Prepare();
			return sqliteCommand;
		}

		/// <summary>
		/// Scans every row of tableName, which is appended directly to the query text. Each
		/// prefixed Guid found in a stored document's attributes is swapped for the int that states
		/// holds under the Unloaded key, or failing that under the Failed key. Returns false if any
		/// such Guid has no int, but rows are still rewritten for the references that did resolve.
		/// </summary>
		private bool ReconcileReferences(string tableName, Hashtable states)
		{
			Hashtable hashtable = null;
			bool flag = true;
			using (SqliteCommand sqliteCommand = CreateCommand(StringTable.ReadString(45760) + tableName))
			{
				using (SqliteDataReader sqliteDataReader = sqliteCommand.ExecuteReader())
				{
					while (sqliteDataReader.Read())
					{
						XmlDocument xmlDocument = ToXmlDocument(sqliteDataReader[StringTable.ReadString(9604)]);
						if (xmlDocument != null)
						{
							XmlNodeList xmlNodeList = xmlDocument.SelectNodes(StringTable.ReadString(45823));
							bool flag2 = false;
							bool flag3 = true;
							foreach (XmlElement xmlElement in xmlNodeList)
							{
								// Matching names are gathered first and changed in a second loop,
								// so the attribute collection is not altered while it is being
								// enumerated.
								ArrayList arrayList = new ArrayList();
								foreach (XmlAttribute xmlAttribute in xmlElement.Attributes)
								{
									if (xmlAttribute.Name == StringTable.ReadString(9884) || xmlAttribute.Name.EndsWith(StringTable.ReadString(45866)))
									{
										arrayList.Add(xmlAttribute.Name);
									}
								}
								foreach (string text in arrayList)
								{
									XmlAttribute xmlAttribute2 = xmlElement.Attributes[text];
									string value = xmlAttribute2.Value;
									// A value that begins with the prefix but is not a valid Guid
									// string makes new Guid throw FormatException, which aborts
									// the whole pass.
									if (!string.IsNullOrEmpty(value) && value.StartsWith(StringTable.ReadString(45873)))
									{
										flag2 = true;
										Guid key = new Guid(value);
										// The lookup finds an entry only when SourceReference's
										// Equals and GetHashCode treat instances with the same
										// state and identifier as equal.
										object obj = states[new SourceReference(LoadState.Unloaded, key)];
										if (obj == null)
										{
											obj = states[new SourceReference(LoadState.Failed, key)];
										}
										if (obj is int)
										{
											xmlElement.SetAttribute(xmlAttribute2.Name, obj.ToString());
											// The original Guid is kept beside the new number. For
											// the plain attribute the backup name is the suffix
											// alone; for any other attribute it is the attribute
											// name, a separator and the suffix.
											string arg = "";
											if (xmlAttribute2.Name != StringTable.ReadString(9884))
											{
												arg = xmlAttribute2.Name + StringTable.ReadString(235);
											}
											arg += StringTable.ReadString(45876);
											xmlElement.SetAttribute(arg, value);
										}
										else
										{
											flag = false;
										}
									}
								}
							}
							// flag3 never leaves true, so a row is queued whenever at least one
							// prefixed Guid was seen, even if none of them resolved.
							if (flag2 & flag3)
							{
								if (hashtable == null)
								{
									hashtable = new Hashtable();
								}
								// Hashtable.Add throws on a repeated row key, and the key is later
								// cast to Guid, so the key column must hold unique Guid values.
								hashtable.Add(sqliteDataReader[StringTable.ReadString(5830)], xmlDocument.OuterXml);
							}
						}
					}
				}
			}
			// Updates are issued only after the reader and its command are disposed, so no write
			// happens while the table is still being read.
			if (hashtable != null)
			{
				IDictionaryEnumerator dictionaryEnumerator = hashtable.GetEnumerator();
				try
				{
					while (dictionaryEnumerator.MoveNext())
					{
						DictionaryEntry dictionaryEntry = (DictionaryEntry)dictionaryEnumerator.Current;
						Guid key2 = (Guid)dictionaryEntry.Key;
						string text3 = (string)dictionaryEntry.Value;
						using (SqliteCommand sqliteCommand2 = CreateUpdateDocumentCommand(tableName, key2, text3))
						{
							sqliteCommand2.ExecuteNonQuery();
						}
					}
				}
				finally
				{
					IDisposable disposable = dictionaryEnumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			return flag;
		}

		/// <summary>
		/// Runs one statement per Loading or Loaded entry, binding the identifier and the int
		/// value; entries in other states are skipped without affecting the result. Returns false
		/// if any such entry has a non-int value, but keeps writing the rest.
		/// </summary>
		private bool WriteIntEntries(Hashtable states)
		{
			bool result = true;
			IDictionaryEnumerator dictionaryEnumerator = states.GetEnumerator();
			try
			{
				while (dictionaryEnumerator.MoveNext())
				{
					DictionaryEntry dictionaryEntry = (DictionaryEntry)dictionaryEnumerator.Current;
					SourceReference reference = (SourceReference)dictionaryEntry.Key;
					string text = "";
					if (reference.Source == LoadState.Loading)
					{
						text = StringTable.ReadString(45895);
					}
					else if (reference.Source == LoadState.Loaded)
					{
						text = StringTable.ReadString(46077);
					}
					if (!string.IsNullOrEmpty(text))
					{
						if (dictionaryEntry.Value is int)
						{
							using (SqliteCommand sqliteCommand = CreateCommand(text))
							{
								AddGuidParameter(sqliteCommand, StringTable.ReadString(46259), reference.Identifier);
								AddInt32Parameter(sqliteCommand, StringTable.ReadString(46280), (int)dictionaryEntry.Value);
								sqliteCommand.Prepare();
								sqliteCommand.ExecuteNonQuery();
								// A continue inside the using block still disposes the command.
								// Reaching the line after the block means the value was not an
								// int.
								continue;
							}
						}
						result = false;
					}
				}
			}
			finally
			{
				IDisposable disposable = dictionaryEnumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// For each Loading or Loaded entry with an int value, rereads every row of one table. In
		/// documents whose identifier node for that state equals the entry's Guid, it sets the
		/// paired value node to the int. With 4 qualifying entries the table is read 4 times.
		/// </summary>
		private bool UpdateXmlEntries(Hashtable states)
		{
			bool result = true;
			IDictionaryEnumerator dictionaryEnumerator = states.GetEnumerator();
			try
			{
				while (dictionaryEnumerator.MoveNext())
				{
					DictionaryEntry dictionaryEntry = (DictionaryEntry)dictionaryEnumerator.Current;
					SourceReference reference = (SourceReference)dictionaryEntry.Key;
					if (reference.Source != LoadState.Loading)
					{
						if (reference.Source != LoadState.Loaded)
						{
							continue;
						}
					}
					if (dictionaryEntry.Value is int)
					{
						string text = "";
						// The state picks the node name spliced between the two path pieces, so
						// Loading and Loaded entries look at different nodes.
						if (reference.Source == LoadState.Loading)
						{
							text = StringTable.ReadString(9311);
						}
						else if (reference.Source == LoadState.Loaded)
						{
							text = StringTable.ReadString(9339);
						}
						string value = dictionaryEntry.Value.ToString();
						Hashtable hashtable = null;
						// string.Format with no arguments only turns doubled braces into single
						// ones; a lone brace in the text would throw FormatException.
						using (SqliteCommand sqliteCommand = CreateCommand(string.Format(StringTable.ReadString(46299), Array.Empty<object>())))
						{
							using (SqliteDataReader sqliteDataReader = sqliteCommand.ExecuteReader())
							{
								while (sqliteDataReader.Read())
								{
									XmlDocument xmlDocument = ToXmlDocument(sqliteDataReader[StringTable.ReadString(9604)]);
									if (xmlDocument != null)
									{
										XmlNode xmlNode = xmlDocument.SelectSingleNode(StringTable.ReadString(46396) + text + StringTable.ReadString(46417));
										if (xmlNode != null)
										{
											// The Guid is rendered with a stored format specifier,
											// so the node text must match that exact rendering to
											// count.
											if (xmlNode.Value == reference.Identifier.ToString(StringTable.ReadString(64)))
											{
												XmlNode xmlNode2 = xmlDocument.SelectSingleNode(StringTable.ReadString(46396) + text);
												if (xmlNode2 != null)
												{
													// Rows whose node already holds the value are not
													// queued, so a repeated run writes nothing new for
													// them.
													if (xmlNode2.Value != value)
													{
														xmlNode2.Value = value;
														if (hashtable == null)
														{
															hashtable = new Hashtable();
														}
														hashtable.Add(sqliteDataReader[StringTable.ReadString(5830)], xmlDocument.OuterXml);
													}
												}
											}
										}
										else
										{
											// Any document lacking the identifier node makes the
											// result false, even if it is unrelated to this entry;
											// scanning continues.
											result = false;
										}
									}
								}
							}
							if (hashtable != null)
							{
								IDictionaryEnumerator dictionaryEnumerator2 = hashtable.GetEnumerator();
								try
								{
									while (dictionaryEnumerator2.MoveNext())
									{
										DictionaryEntry dictionaryEntry2 = (DictionaryEntry)dictionaryEnumerator2.Current;
										Guid key = (Guid)dictionaryEntry2.Key;
										string text2 = (string)dictionaryEntry2.Value;
										using (SqliteCommand sqliteCommand2 = CreateUpdateDocumentCommand(StringTable.ReadString(46436), key, text2))
										{
											sqliteCommand2.ExecuteNonQuery();
										}
									}
									// The continue inside the try still runs the finally, which
									// disposes the inner enumerator.
									continue;
								}
								finally
								{
									IDisposable disposable = dictionaryEnumerator2 as IDisposable;
									if (disposable != null)
									{
										disposable.Dispose();
									}
								}
							}
							continue;
						}
					}
					// Reached only for a Loading or Loaded entry whose value is not an int.
					result = false;
				}
			}
			finally
			{
				IDisposable disposable2 = dictionaryEnumerator as IDisposable;
				if (disposable2 != null)
				{
					disposable2.Dispose();
				}
			}
			return result;
		}

		public void SaveAndPrune(Hashtable states, Mutex mutex)
		{
			IDictionaryEnumerator dictionaryEnumerator = states.GetEnumerator();
			try
			{
				while (dictionaryEnumerator.MoveNext())
				{
					DictionaryEntry dictionaryEntry = (DictionaryEntry)dictionaryEnumerator.Current;
					SourceReference reference = (SourceReference)dictionaryEntry.Key;
					// Every value must be an int, or this cast throws InvalidCastException. An
					// unknown state throws below and stops the loop part-way. For example, a
					// Loaded entry with value 5 fills the Loaded template with 5 and its Guid, and
					// the Guid is also bound as a parameter.
					int num = (int)dictionaryEntry.Value;
					string cmdText = "";
					SqliteCommand sqliteCommand;
					switch (reference.Source)
					{
					case LoadState.Unloaded:
						cmdText = string.Format(StringTable.ReadString(46471), num, reference.Identifier);
						break;
					case LoadState.Loading:
						cmdText = string.Format(StringTable.ReadString(46615), num, reference.Identifier);
						break;
					case LoadState.Loaded:
						cmdText = string.Format(StringTable.ReadString(46753), num, reference.Identifier);
						break;
					case LoadState.Failed:
						cmdText = string.Format(StringTable.ReadString(46891), num, reference.Identifier);
						break;
					default:
						throw new Exception(StringTable.ReadString(47025) + reference.Source.ToString() + StringTable.ReadString(47080) + reference.Identifier.ToString());
					}
					sqliteCommand = CreateCommand(cmdText);
					AddGuidParameter(sqliteCommand, StringTable.ReadString(40707), reference.Identifier);
					RunCommand(sqliteCommand);
				}
			}
			finally
			{
				IDisposable disposable = dictionaryEnumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			// The && operator short-circuits, so the first pass returning false skips all later
			// passes and the mutex. The mutex guards only the statements below, not the writes
			// above. If it is not obtained within 30000 ms, those statements are skipped without
			// notice.
			if (ReconcileReferences(StringTable.ReadString(47101), states) && ReconcileReferences(StringTable.ReadString(46436), states) && WriteIntEntries(states) && UpdateXmlEntries(states) && mutex.WaitOne(30000, false))
			{
				try
				{
					SqliteCommand sqliteCommand2 = new SqliteCommand(StringTable.ReadString(47140), connection);
					AddDateTimeParameter(sqliteCommand2, StringTable.ReadString(47340), DateTime.Now.AddDays(-30.0));
					sqliteCommand2.ExecuteNonQuery();
					RunNonQuery(StringTable.ReadString(47369));
					RunNonQuery(StringTable.ReadString(47486));
					RunNonQuery(StringTable.ReadString(47603));
				}
				catch (Exception ex)
				{
					nornedex.General.Utilities.Misc.WriteLog(StringTable.ReadString(47716), StringTable.ReadString(47729) + ex.ToString());
				}
				finally
				{
					// Releasing in finally stops the mutex staying owned after a failure. It runs
					// only after WaitOne succeeded, because the try sits inside the if.
					mutex.ReleaseMutex();
				}
			}
		}
	}
}
