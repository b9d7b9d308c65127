/*
 * Declares a parameterless exception type deriving from ApplicationException, adding no fields,
 * message or extra behaviour.
 */
using System;

namespace Transfers
{
	public class TransferFailureException : System.ApplicationException
	{
		public TransferFailureException()
		{
		}
	}
}
