/*
 * Carries one success flag for a transfer event, which handlers can change through the setter.
 */
using System;

namespace Transfers
{
	public  class TransferStatusEventArgs : EventArgs
    {
		Boolean succeeded;
		
		public TransferStatusEventArgs(Boolean succeeded)
        {
			this.succeeded = succeeded;
		}
		
		public Boolean Succeeded
		{
			get
			{
				return succeeded;
			}
			set
			{
				succeeded = value;
			}
		}
	}
}
