namespace Transfers
{
	/// <summary>
	/// The data transfer notifications
	/// </summary>
	public enum TransferErrorCode : uint
	{
		/// <summary>
		/// No data exists for the client
		/// </summary>
		Error01 = 0x800B0101,
		/// <summary>
		/// Client is not allowed to write to the server.
		/// </summary>
		Error02,
		/// <summary>
		/// Server is reporting invalid user credentials
		/// </summary>
		Error03,
		/// <summary>
		/// Client is trying to push data, but no server is being reported.
		/// </summary>
		Error04,
		/// <summary>
		/// New data exists for the client
		/// </summary>
		Error05,
		/// <summary>
		/// Client is reporting invalid user credentials
		/// </summary>
		Error06,
		/// <summary>
		/// Server could not be started due to security setting.  User should
		/// go to settings and set Sync > settings
		/// </summary>
		Error07,
		/// <summary>
		/// Server radio has been started
		/// </summary>
		Error08,
		/// <summary>
		/// Server found data that has therefore not been written to the database.
		/// </summary>
		Error09,
		/// <summary>
		/// Server found data, and has written to the database.
		/// </summary>
		Error10,
		/// <summary>
		/// Server found no data, or it has had problems writing the data to the
		/// database.
		/// </summary>
		Error12 = 0x800B010C,
		/// <summary>
		/// Client found data and inserted it into the database
		/// </summary>
		Error13,
		/// <summary>
		/// Server has no new data available
		/// </summary>
		Error14,
		/// <summary>
		/// These values follow on from Error14, so inserting a member above them shifts their
		/// numbers.
		/// </summary>
		Error15,
		/// <summary>
		/// Explicit values elsewhere leave gaps, so each code is fixed by its position after the
		/// last assigned value.
		/// </summary>
		Error16,
		/// <summary>
		/// Data transfer has stopped.
		/// </summary>
		Error18 = 0x800B0112,
	}

	/// <summary>
	/// The delegate for when new data is received, in the form of a
	/// new data container
	/// </summary>
	public delegate void TransferEventHandler(object sender, TransferInfoEventArgs e);

	/// <summary>
	/// The delegate for when a sync has occurred between one or more
	/// devices.  The source is the name of the individual sync in the
	/// list of individual syncs.  This exists so that UI updates to
	/// the user as to what step a the sync is in.
	/// </summary>
	public delegate void SyncUpdateHandler(string updateMessage, UiCallbackDispatcher individualSync);
}
