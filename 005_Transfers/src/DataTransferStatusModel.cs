using Mono.Data.Sqlite;
using Android.Content;
using Android.OS;

namespace Transfers
{
	/// <summary>
	/// The meaning of each status
	/// </summary>
	public enum SyncStage
	{
		/// <summary>
		/// No current status.  This should only be present before
		/// data transfer events.
		/// </summary>
		Stage0 = 0,
		/// <summary>
		/// Some generic error has occurred
		/// </summary>
		Stage1,
		/// <summary>
		/// The bluetooth radio is currently busy.  Will attempt to transfer
		/// again at a later time.
		/// </summary>
		Stage2,
		/// <summary>
		/// Some other client is in the middle of a data transfer process
		/// </summary>
		Stage3,
		/// <summary>
		/// The client and server have completed authentication
		/// </summary>
		Stage4,
		/// <summary>
		/// Data transfer was successful.  However, there is no new data for
		/// transfer.
		/// </summary>
		Stage5,
		/// <summary>
		/// Data transfer successful.  Server was updated with new data
		/// </summary>
		Stage6,
		/// <summary>
		/// Data transfer successful.  Client was updated with new data.
		/// </summary>
		Stage7,
	}

	/// <summary>
	/// Data transfer errors
	/// </summary>
	public enum TransferKind
	{
		/// <summary>
		/// No error
		/// </summary>
		Kind0 = 0,
		/// <summary>
		/// No matching table id on database
		/// </summary>
		Kind1,
		/// <summary>
		/// No matching key id on table
		/// </summary>
		Kind2,
		/// <summary>
		/// Incorrectly sent data length to server
		/// </summary>
		Kind3,
		/// <summary>
		/// Incoming, client data could not be parsed
		/// </summary>
		Kind4,
		/// <summary>
		/// Could not calculate id
		/// </summary>
		Kind5,
		/// <summary>
		/// Server could not process data transfer
		/// </summary>
		Kind6,
		/// <summary>
		/// Server could not write to database
		/// </summary>
		Kind7,
		/// <summary>
		/// A generic or unknown database error.  Could be an exception.
		/// </summary>
		Kind8,
	}

	/// <summary>
	/// A delegate for reporting the status of a data transfer
	/// </summary>
	public delegate void SyncProgressHandler(object sender, TransferStatusEventArgs e);
}
