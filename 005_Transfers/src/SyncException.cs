/*
 * Declares an exception type based on ApplicationException that carries no message or data of its
 * own.
 */
using System;

namespace Transfers
{
	public class SyncException : System.ApplicationException
	{
		public SyncException()
		{
		}
	}
}
