namespace Transfers
{
	/// <summary>
	/// The status of one transfer job (UiCallbackDispatcher.Status): Start before it is queued,
	/// Created while it waits, Loaded once TransferWorker takes it up (a licence job: Started, then
	/// Connecting while it is posted and Connected once answered), Updated while rows are applied,
	/// Exited when it has ended, Deleted when it was removed or the worker stopped, or the error it
	/// ended with.
	/// </summary>
	public enum ColumnKind
	{
		Start = 0,
		Created,
		Updated,
		Deleted,
		Loaded,
		Exited,
		ConnectionError,
		GeneralError,
		ServerNotRespondingError,
		ProtocolError,
		UnknownServerError,
		AccessDeniedError,
		Succeeded,
		Failed,
		Aborted,
		Cancelled,
		Pending,
		Denied,
		Unavailable,
		None,
		Started,
		Connecting,
		Connected,
		Checking,
		Downloading,
		Installing,
		Installed,
		InstallFailed,
		Activated,
		Refresh,
		SetEntityObjectName,
		GetEntityObject,
		Captured,
		Removed,
		Restored,
	}
}
