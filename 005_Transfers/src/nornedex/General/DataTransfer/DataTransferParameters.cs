/*
 * Holds one entity's transfer checkpoint: its name, the last and base transaction dates, and the
 * last row's key as an int or a Guid. The class and its properties carry Android's Preserve
 * attribute, so the linker keeps them.
 */
using System;
using Transfers;

namespace nornedex.General.DataTransfer
{
    [Android.Runtime.PreserveAttribute(AllMembers = true)]
	public class DataTransferParameters
	{
		public DataTransferParameters()
		{
		}

		public DataTransferParameters(string entityName)
		{
			this.m_entityName = entityName;
		}

		private string m_entityName = null;
		private DateTime m_lastTransactionDate;
		private DateTime m_baseTransactionDate;
		/// <summary>
		/// LastId starts at 0 and the Guid at Guid.Empty; TransferCommandBase marks the key form
		/// not in use with -1 or Guid.Empty.
		/// </summary>
		private int m_lastId = 0;
		private Guid m_lastGuid = new Guid();
		
		[Android.Runtime.PreserveAttribute()]
		public string EntityName
		{
			get{return this.m_entityName;}
			set{this.m_entityName = value;}
		}

		[Android.Runtime.PreserveAttribute()]
		public DateTime LastTransactionDate
		{
			get{return this.m_lastTransactionDate;}
			set{this.m_lastTransactionDate = value;}
		}

		[Android.Runtime.PreserveAttribute()]
		public DateTime BaseTransactionDate
		{
			get{return this.m_baseTransactionDate;}
			set{this.m_baseTransactionDate = value;}
		}

		[Android.Runtime.PreserveAttribute()]
		public int LastId
		{
			get{return this.m_lastId;}
			set{this.m_lastId = value;}
		}

		[Android.Runtime.PreserveAttribute()]
		public Guid LastGuid
		{
			get{return this.m_lastGuid;}
			set{this.m_lastGuid = value;}
		}

		/// <summary>
		/// Joins the five values in field order with one separator string; dates use the current
		/// culture's default format.
		/// </summary>
		public override string ToString()
		{
			return 	 this.m_entityName + StringTable.ReadString(633)
					+this.m_lastTransactionDate.ToString() + StringTable.ReadString(633)
					+this.m_baseTransactionDate.ToString() + StringTable.ReadString(633)
					+this.m_lastId.ToString() + StringTable.ReadString(633)
					+this.m_lastGuid.ToString();
		}
	}
}
