using System;

namespace Transfers
{
	/// <summary>
	/// Defines a transaction meant for the data transfer of a single
	/// identified item.
	/// </summary>
	public class SyncTransferSession : LimitedCommandSet
	{
		/// <summary>
		/// Initializes a new instance of the <see
		/// cref="SyncTransferSession"/> class.
		/// The <paramref name="identifier"/> is used
		/// to identify the data container item being used.  From
		/// this, the transfer key is built for the new action
		/// </summary>
		/// <param name="store">The transaction store.</param>
		/// <param name="target">The sync target.</param>
		/// <param name="identifier">Identifier.</param>
		public SyncTransferSession(EntityTransactionStore store, ISyncTarget target, int identifier)
		: base(store, target,
			100011)
		{
			// The key joins the identifier with the current tick count, so two sessions for the
			// same item still get distinct keys unless they start within one tick.
			TransferParameters = new nornedex.General.DataTransfer.DataTransferParameters(
				"#$) * & _ ) " + identifier.ToString() +
				" " + System.DateTime.Now.Ticks.ToString());
			MessagePrefix = store.GetString(2131427381) +
				" Transfering: " + identifier.ToString();
			// Both dates are reset to the minimum value, so no earlier transaction date limits
			// what this session transfers.
			TransferParameters.BaseTransactionDate =
				System.DateTime.MinValue;
			TransferParameters.LastTransactionDate =
				System.DateTime.MinValue;
		}
	}
}
