namespace Transfers
{
	/// <summary>
	/// Receives the progress lines that TransferCommandBase.RunXmlTransfer reports while it applies
	/// a batch.
	/// </summary>
	public delegate void MessageCallback(string message);
}
