using System.Collections.ObjectModel;
namespace Transfers
{
	/// <summary>
	/// Each command only forwards a fixed TransferKind to the controller; the returned dispatcher
	/// is discarded, so callers get no handle to the started transfer.
	/// </summary>
	public class ReportCommands
	{
		public static void Open (TransferController controller)
		{
			UiCallbackDispatcher dispatcher = controller.Enqueue (TransferKind.Kind1);
		}
		public static void Open (TransferController controller, global::Android.App.Activity activity, SyncUpdateHandler handler)
		{
			UiCallbackDispatcher dispatcher = controller.Enqueue (TransferKind.Kind1, activity, handler);
		}
		public static void Close (TransferController controller)
		{
			UiCallbackDispatcher dispatcher = controller.Enqueue (TransferKind.Kind2);
		}
		public static void Refresh (TransferController controller)
		{
			controller.Enqueue (TransferKind.Kind5);
		}
		public static void Print (TransferController controller, global::Android.App.Activity activity, SyncUpdateHandler handler)
		{
			UiCallbackDispatcher dispatcher = controller.Enqueue (TransferKind.Kind6, activity, handler);
		}
		public static void Export (TransferController controller, global::Android.App.Activity activity, SyncUpdateHandler handler, string name, int value, int mode)
		{
			UiCallbackDispatcher dispatcher = controller.Enqueue (TransferKind.Kind7, activity, handler, name, value, mode);
		}
		/// <summary>
		/// Same kind as the single-name export; names and values are passed as separate
		/// collections.
		/// </summary>
		public static void Export (TransferController controller, global::Android.App.Activity activity, SyncUpdateHandler handler, Collection<string> names, Collection<int> values, int mode)
		{
			UiCallbackDispatcher dispatcher = controller.Enqueue (TransferKind.Kind7, activity, handler, names, values, mode);
		}
		/// <summary>
		/// Resumes an earlier transfer by replaying its host, key and retry count with a new
		/// activity, handler and mode, rather than starting a fresh kind.
		/// </summary>
		public static void Continue (TransferController controller, UiCallbackDispatcher pending, global::Android.App.Activity activity, SyncUpdateHandler handler, int mode)
		{
			controller.Enqueue (pending.Host, activity, handler, pending.Key, pending.RetryCount, mode);
		}
		public static void Archive (TransferController controller, global::Android.App.Activity activity, SyncUpdateHandler handler)
		{
			UiCallbackDispatcher dispatcher = controller.Enqueue (TransferKind.Kind8, activity, handler);
		}
	}
}
