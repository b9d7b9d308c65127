/*
 * Receives the boot-completed broadcast through an exported receiver registered at priority -1000,
 * logs a message and starts the reminder service so it runs again after the device restarts.
 */
namespace App
{
	using Android.Content;

	[global::Android.App.IntentFilter(new string[] { "android.intent.action.BOOT_COMPLETED" }, Priority = -1000)]
	[global::Android.Content.BroadcastReceiver(Exported = true)]
	public class BootCompletedReceiver : Android.Content.BroadcastReceiver
	{

		public BootCompletedReceiver() : base() { }

		public override void OnReceive(global::Android.Content.Context context, global::Android.Content.Intent intent)
		{
			App.ViewHelpers.LogInfo(App.StringDecoder.DecodeString(109230));
			context.StartService(new global::Android.Content.Intent(context, typeof(App.ReminderService)));
		}
	}
}
