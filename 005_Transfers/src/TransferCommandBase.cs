/*
 * Applies a batch of row changes, given as XML elements, to SQLite through insert, update and
 * delete commands that a subclass supplies. It keeps the transfer checkpoint in a
 * DataTransferParameters, which is saved and loaded through the EntityTransactionStore.
 * RunXmlTransfer picks a command for each element by its operation attribute. ExecuteForElement
 * binds the element's attributes and child nodes to that command's parameters through
 * SetParameterValue, and events and the statistics counter follow each success. TransferParameters
 * starts null here, so it must be assigned before the checkpoint methods run, or before
 * RunXmlTransfer runs with a Tracker set.
 */
using System;
using Mono.Data.Sqlite;
using nornedex.General.DataTransfer;
using nornedex.General.Utilities;
using System.Text;
using System.Xml;

namespace Transfers
{
	public abstract class TransferCommandBase
	{
		/// <summary>
		/// These stay null unless a subclass assigns them; DisposeCommands disposes and clears
		/// them.
		/// </summary>
		protected SqliteCommand InsertCmd = null;
		protected SqliteCommand UpdateCmd = null;
		protected SqliteCommand DeleteCmd = null;
		protected string MessagePrefix = null;
		/// <summary>
		/// Optional; when set, it adjusts the parameters of insert and update commands just before
		/// they execute.
		/// </summary>
		protected ISyncTarget Tracker = null;

		public event TransferEventHandler RowInserted;
		public event TransferEventHandler RowUpdated;
		public event TransferEventHandler RowPending;
		public event TransferEventHandler RowDeleted;

		private const int ProgressInterval = 10;

		protected TransferStatistics Counter = new TransferStatistics();
		protected DataTransferParameters TransferParameters = null;
		protected EntityTransactionStore Sink = null;


		public TransferCommandBase(EntityTransactionStore store) 
		{
			Sink = store;
		}

		/// <summary>
		/// Each field is cleared after disposal, so a second call does nothing.
		/// </summary>
		public void DisposeCommands()
		{
			if(InsertCmd != null){InsertCmd.Dispose(); InsertCmd = null;}
			if(UpdateCmd != null){UpdateCmd.Dispose(); UpdateCmd = null;}
			if(DeleteCmd != null){DeleteCmd.Dispose(); DeleteCmd = null;}
		}

		public string Prefix{get{return this.MessagePrefix;}}

		public TransferStatistics Progress {get {return Counter;}}

		public DataTransferParameters Parameters {get {return TransferParameters;}}

		/// <summary>
		/// These default to null, so an element whose operation maps to a command that is not
		/// overridden is skipped: it raises no event and is not counted.
		/// </summary>
		public virtual SqliteCommand InsertCommand { get	{return null;} }
		public virtual SqliteCommand UpdateCommand { get {return null;} }
		public virtual SqliteCommand DeleteCommand { get {return null;} }

		public void PublishParameters()
		{
			Sink.Load(TransferParameters);
		}

		/// <summary>
		/// Saves only when the parsed date differs from the stored one; a new date resets the row
		/// key to -1 and Guid.Empty, so no key from the previous date carries over.
		/// </summary>
		public void SetLastTransactionDate(string transactionDate)
		{
			DateTime lastTranasctionDate = Misc.ParseDate(transactionDate);
			if(!lastTranasctionDate.Equals(TransferParameters.LastTransactionDate))
			{
				TransferParameters.LastTransactionDate = lastTranasctionDate;
				TransferParameters.LastId = -1;
				TransferParameters.LastGuid = Guid.Empty;
				Publish();
			}
		}

		/// <summary>
		/// rowKey is tried as an int first and taken as a Guid only if that parse throws; the
		/// unused form is set to -1 or Guid.Empty. If rowKey is neither, the Guid constructor
		/// throws before Publish, leaving the new dates set in memory but unsaved.
		/// </summary>
		public void SetLastTransaction(string transactionDate, string rowKey, bool setBase)
		{
			DateTime lastTranasctionDate = Misc.ParseDate(transactionDate);
			TransferParameters.LastTransactionDate = lastTranasctionDate;
			if(setBase){TransferParameters.BaseTransactionDate = lastTranasctionDate;}
			int rowId = -1;
			Guid guid = Guid.Empty;
			try
			{
				rowId = int.Parse(rowKey);
				TransferParameters.LastId = rowId;
				TransferParameters.LastGuid = Guid.Empty;
			}
			catch(Exception)
			{
				guid = new Guid(rowKey);
				TransferParameters.LastGuid = guid;
				TransferParameters.LastId = -1;
			}
			Publish();
		}

		public void Publish()
		{
			Sink.Save(TransferParameters);
		}

		public void ResetProgress()
		{
			Counter.MarkEnded();
		}

		public string RunXmlTransfer(System.Xml.XmlDocument document, MessageCallback callback)
		{
			XmlNodeList list = document.SelectNodes(StringTable.ReadString(659));
			foreach(XmlNode xn in list)
			{
				string p_strOperation = ((XmlElement)xn).GetAttribute(StringTable.ReadString(678));
				SqliteCommand command = null;
				// The three operation strings select the insert, update or delete command; any
				// other value aborts the whole run with the element's XML in the message.
				if (p_strOperation == StringTable.ReadString(624))
				{
					command = InsertCommand;
				}
				else if (p_strOperation == StringTable.ReadString(627))
				{
					command = UpdateCommand;
				}
				else if (p_strOperation == StringTable.ReadString(630))
				{
					command = DeleteCommand;
				}
				else
				{
					throw new ApplicationException(Sink.GetString(2131427347) + xn.OuterXml);
				}
				if(command != null)
				{
					try
					{
						// With ProgressInterval 10, a message is sent when TotalOutcomes is 0, 9,
						// 19 and so on, naming the 1-based record about to run: 1, 10, 20.
						if(Counter.TotalOutcomes == 0 || 
							Counter.TotalOutcomes % ProgressInterval == ProgressInterval-1)
						{
							callback(MessagePrefix + StringTable.ReadString(683) + (Counter.TotalOutcomes + 1).ToString());
						}
						// RowPending fires only for the delete operation and before the command
						// executes; the other events fire only after it succeeds.
						if(p_strOperation == StringTable.ReadString(630) && this.RowPending != null)
						{
							RaiseTransferEvent(this.RowPending, xn, p_strOperation);
						}
						// A row count other than 1 retries the element with the other command of
						// the insert/update pair, and a second miss aborts the run. A delete that
						// changes no rows gets no second try and is not an error.
						if(ExecuteForElement(command, (XmlElement)xn) != 1)
						{
							SqliteCommand otherCommand = null;
							if(p_strOperation == StringTable.ReadString(627))
							{
								otherCommand = InsertCommand;
							}
							else if(p_strOperation == StringTable.ReadString(624))
							{
								otherCommand = UpdateCommand;
							}
							if(otherCommand != null)
							{
								if(ExecuteForElement(otherCommand, (XmlElement)xn) != 1)
								{
									throw new ApplicationException(Sink.GetString(2131427338) + xn.OuterXml);
								}
							}
						}
						if(p_strOperation == StringTable.ReadString(624) && this.RowInserted != null)
						{
							RaiseTransferEvent(this.RowInserted, xn, p_strOperation);
						}
						if(p_strOperation == StringTable.ReadString(627) && this.RowUpdated != null)
						{
							RaiseTransferEvent(this.RowUpdated, xn, p_strOperation);
						}
						if(p_strOperation == StringTable.ReadString(630) && this.RowDeleted != null)
						{
							RaiseTransferEvent(this.RowDeleted, xn, p_strOperation);
						}
						// Counted only after the command and its events have succeeded.
						this.Counter.RecordOutcome(p_strOperation);
					}
					catch(Exception)
					{
						// A failure is counted as a retry and rethrown, so the first bad element
						// stops the rest; earlier elements have already executed.
						this.Counter.RecordRetry();
						throw;
					}
				}
			}
			// The final message reports the total whatever the interval.
			callback(MessagePrefix + StringTable.ReadString(683) + this.Counter.TotalOutcomes);
			// Returns the last element's key: the attribute RaiseTransferEvent parses as an int
			// id, else the one it parses as a Guid. This matches the two forms SetLastTransaction
			// accepts as rowKey.
			XmlElement xe = (XmlElement)list[list.Count-1];
			string guid = xe.GetAttribute(StringTable.ReadString(688));
			if(string.IsNullOrEmpty(guid))
			{
				guid = xe.GetAttribute(StringTable.ReadString(693));
			}
			return guid; 
		}

		/// <summary>
		/// Missing or empty attributes leave the id at -1 and the Guid empty; a present but
		/// malformed value throws, which RunXmlTransfer counts as a retry.
		/// </summary>
		private void RaiseTransferEvent(TransferEventHandler handler, XmlNode node, string operation)
		{
			XmlElement xe = (XmlElement)node;
			Guid guid = Guid.Empty;
			int idFromUser = -1;
			string guidFromUser = xe.GetAttribute(StringTable.ReadString(693));
			if(!string.IsNullOrEmpty(guidFromUser))
			{
				guid = new Guid(guidFromUser);
			}
			string idFromUserString = xe.GetAttribute(StringTable.ReadString(688));
			if(!string.IsNullOrEmpty(idFromUserString))
			{
				idFromUser = int.Parse(idFromUserString);
			}
			handler(this, new TransferInfoEventArgs(idFromUser, guid, operation));
		}

		/// <summary>
		/// The name is matched first exactly with the parameter prefix, then case-insensitively; a
		/// name with no matching parameter is silently ignored.
		/// </summary>
		private void SetParameterValue(SqliteCommand command, string name, string value)
		{
			int parameterIndex = -1;
			parameterIndex = command.Parameters.IndexOf(StringTable.ReadString(706) + name);
			if(parameterIndex == -1)
			{
				for(int i=0; i < command.Parameters.Count; i++)
				{
					if(command.Parameters[i] != null)
					{
						if(command.Parameters[i].ParameterName.ToString().ToLower() == 
							StringTable.ReadString(706) + name.ToLower())
						{
							parameterIndex = i;
							break;
						}
					}
				}
			}
			if(parameterIndex != -1)
			{
				SqliteParameter p = command.Parameters[parameterIndex];
				// Text is converted by the parameter's DbType: a Boolean is true only for one
				// exact string, Binary is Base64, and parse errors propagate to the caller.
				switch(p.DbType)
				{
					case System.Data.DbType.Boolean:
						p.Value = value == StringTable.ReadString(709) ? true : false;
						break;
					case System.Data.DbType.DateTime:
						p.Value = DateTime.Parse(value);
						break;
					case System.Data.DbType.Int32:
						p.Value = Convert.ToInt32(value);
						break;
					case System.Data.DbType.Guid:
						p.Value = new Guid(value);
						break;
					case System.Data.DbType.String:
						p.Value = value;
						break;
					case System.Data.DbType.Int64:
						p.Value = Convert.ToInt64(value);
						break;
					case System.Data.DbType.Binary:
						p.Value = Convert.FromBase64String(value);
						break;
					default:
						// Any other column type aborts the record.
						throw new ApplicationException(Sink.GetString(2131427375) + p.DbType.ToString());
				}
			}
		}

		private int ExecuteForElement(SqliteCommand command, XmlElement element)
		{
			// Every parameter is reset to DBNull first, so a field missing from this element does
			// not keep the previous element's value; in a SyncTransferSession one named parameter
			// keeps its value.
			foreach(SqliteParameter p in command.Parameters)
			{
				if(this is SyncTransferSession &&
					p.ParameterName == StringTable.ReadString(712))
				{
					continue;
				}
				p.Value = DBNull.Value;
			}
			foreach(XmlAttribute xa in element.Attributes)
			{
				// The operation attribute only selects the command and is not bound.
				if(xa.Name != StringTable.ReadString(678))
					{SetParameterValue(command, xa.Name, xa.Value);}
			}
			foreach(XmlNode xn in element.ChildNodes)
			{
				// Child nodes bind their InnerXml, so any markup inside them is passed on as text.
				SetParameterValue(command, xn.Name, xn.InnerXml);
			}
			// The tracker sees insert and update commands after binding and before execution; the
			// flag tells it which of the two it has.
			if(command == InsertCommand || command == UpdateCommand)
			{
				if(Tracker != null)
				{
					Tracker.HandleEvent(Sink.Factory);
					Tracker.ApplyParameters(command == UpdateCommand, 
						TransferParameters.EntityName, command.Parameters);
				}
			}
			// This affected-row count drives RunXmlTransfer's fallback to the other command.
			return command.ExecuteNonQuery();
		}

		/// <summary>
		/// Each entry is name, separator, value, terminator; DBNull values print as empty text.
		/// </summary>
		public static string DescribeParameters(SqliteParameterCollection parameters)
		{
			StringBuilder sb = new StringBuilder("");
			foreach(SqliteParameter p in parameters)
			{
				sb.Append(p.ParameterName + StringTable.ReadString(683) + p.Value.ToString() + StringTable.ReadString(633));
			}
			return sb.ToString();
		}
	}
}
