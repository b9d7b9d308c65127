/*
 * Event data for one transfer: an index, a transfer id and a label.
 */
using System;

namespace Transfers
{
	public  class TransferInfoEventArgs : EventArgs
    {
		int index;
		Guid transferId;
		String label;
		
		/// <summary>
		/// The index-only form uses Guid.Empty for the id. The id-only form below uses index -1.
		/// </summary>
		public TransferInfoEventArgs(Int32 index, String label) : this (index, Guid.Empty, label)
         {  
		}
		
		public TransferInfoEventArgs(Guid transferId, String label) : this (-1, transferId, label)
        {
		}
        
		public TransferInfoEventArgs(Int32 index, Guid transferId, String label)
        {
			this.transferId = transferId;
this.index = index; 

this.label = label;
		}
		
		/// <summary>
		/// This is the only property that can be changed after construction.
		/// </summary>
		public Guid TransferId
		{
			get
			{
				return transferId;
			}
			set
			{
				transferId = value;
			}
		}
		
		public String Label
		{
			get
			{
				return label;
			}
		}
		
		public Int32 Index
		{
			get
			{
				return index;
			}
		}
	}
}
