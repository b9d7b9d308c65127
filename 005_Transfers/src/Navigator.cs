/*
 * Turns each request into one call to TransferController.Enqueue with a fixed TransferKind. Some
 * overloads also pass the Android activity and SyncUpdateHandler that will hear about progress,
 * plus any request arguments. Each method only forwards; the controller owns queueing and running
 * the request. The dispatcher that Enqueue returns is not kept here, so callers cannot reach it
 * through these methods.
 */
using System.Collections.ObjectModel;
namespace Transfers
{
	public class Navigator
	{
		/// <summary>
		/// Same kind as the overload below, but with no activity or handler to report to.
		/// </summary>
		public static void Synchronize (TransferController controller)
		{
			UiCallbackDispatcher dispatcher = controller.Enqueue (TransferKind.Kind1);
		}
		public static void Synchronize (TransferController controller, global::Android.App.Activity activity, SyncUpdateHandler handler)
		{
			UiCallbackDispatcher dispatcher = controller.Enqueue (TransferKind.Kind1, activity, handler);
		}
		public static void Navigate (TransferController controller)
		{
			UiCallbackDispatcher dispatcher = controller.Enqueue (TransferKind.Kind2);
		}
		public static void Update (TransferController controller)
		{
			controller.Enqueue (TransferKind.Kind5);
		}
		public static void RequestRefresh (TransferController controller, global::Android.App.Activity activity, SyncUpdateHandler handler)
		{
			UiCallbackDispatcher dispatcher = controller.Enqueue (TransferKind.Kind6, activity, handler);
		}
		/// <summary>
		/// Sends a single name and value; the overload below sends parallel collections under the
		/// same kind.
		/// </summary>
		public static void Export (TransferController controller, global::Android.App.Activity activity, SyncUpdateHandler handler, string name, int value, int mode)
		{
			UiCallbackDispatcher dispatcher = controller.Enqueue (TransferKind.Kind7, activity, handler, name, value, mode);
		}
		public static void Export (TransferController controller, global::Android.App.Activity activity, SyncUpdateHandler handler, Collection<string> names, Collection<int> values, int mode)
		{
			UiCallbackDispatcher dispatcher = controller.Enqueue (TransferKind.Kind7, activity, handler, names, values, mode);
		}
		/// <summary>
		/// Re-enqueues an earlier request by copying Host, Key and RetryCount from its dispatcher,
		/// so only the mode comes from the caller; pending must not be null.
		/// </summary>
		public static void Continue (TransferController controller, UiCallbackDispatcher pending, global::Android.App.Activity activity, SyncUpdateHandler handler, int mode)
		{
			controller.Enqueue (pending.Host, activity, handler, pending.Key, pending.RetryCount, mode);
		}
		public static void SendRequest (TransferController controller, global::Android.App.Activity activity, SyncUpdateHandler handler)
		{
			UiCallbackDispatcher dispatcher = controller.Enqueue (TransferKind.Kind8, activity, handler);
		}
		/// <summary>
		/// The send of SendRequest, with no screen to report to.
		/// </summary>
		public static void SendQueued (TransferController controller)
		{
			controller.Enqueue (TransferKind.Kind8);
		}
		/// <summary>
		/// Asks the licence server to activate the device: the kind an unlicensed device's
		/// ConfigurableActivity asks with.
		/// </summary>
		public static void RequestActivation (TransferController controller, global::Android.App.Activity activity, SyncUpdateHandler handler)
		{
			controller.Enqueue (TransferKind.Kind0, activity, handler);
		}
	}
}
