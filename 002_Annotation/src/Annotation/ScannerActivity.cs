/*
 * Hosts the barcode-scanning fragment full screen and relays results and user commands through
 * static events. Callers fill the static properties before starting the activity. OnCreate copies
 * them into a new ScannerFragment and picks its success callback by whether ExistingResults is
 * set. The static Invoke methods raise exit, torch and capture events; the live instance turns
 * these into fragment calls or an exit dialog, and unsubscribes from them in OnDestroy. Leaving
 * through the dialog raises ScanFinished with one of the fragment's two stores.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Util;
using Android.Support.V4.App;
using nornedex.android.ui.NuggetHost;

namespace Annotation
{
	[Activity (Label = "Scanner", ConfigurationChanges=ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize, Theme="@android:style/Theme.Holo.Light")]
	public class ScannerActivity : FragmentActivity
	{
		public static event Action<ScanStore> ScanSucceeded;
		public static event Action<ScanStore> ScanFinished;

		public static event Action ExitRequested;
		public static event Action<bool> TorchToggled;
		public static event Action CaptureRequested;

		/// <summary>
		/// When this is non-null, OnCreate uses the constructor overload that also receives this
		/// list.
		/// </summary>
		public static List<string> ExistingResults;

		#region invoke events
		public static void InvokeExitRequested()
		{
			var handler = ExitRequested;
			if (handler != null)
				handler ();
		}

		public static void InvokeTorchToggled(bool status)
		{
			var handler = TorchToggled;
			if (handler != null)
				handler (status);
		}

		public static void InvokeCaptureRequested()
		{
			var handler = CaptureRequested;
			if (handler != null)
				handler ();
		}
		#endregion

		/// <summary>
		/// These static settings are read once in OnCreate. ScanningOptions must be set before
		/// launch, because its AutoRotate is read without a null check.
		/// </summary>
		public static Android.Views.View CustomOverlayView { get; set; }
		public static bool UseCustomView { get; set; }
		public static ScanOptions ScanningOptions { get; set; }
		public static string TopText { get; set; }
		public static string BottomText { get; set; }
		public static int NumUniqueScans { get; set; }
		public static ScanStore DailyStore { get; set; }
		public static bool PureCode128 { get; set; }
		public static string ExistingResult {get; set; }
		private ScannerFragment cameraFragment;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			RequestWindowFeature (WindowFeatures.NoTitle);
			Window.AddFlags (WindowManagerFlags.Fullscreen);
			Window.AddFlags (WindowManagerFlags.KeepScreenOn);

			// Only an explicit false locks the orientation. Null or true leaves the default
			// behaviour.
			if (ScanningOptions.AutoRotate.HasValue) {
				if (!ScanningOptions.AutoRotate.Value) {
					this.RequestedOrientation = ScreenOrientation.Nosensor;
				}
			}
			SetContentView (Resource.Layout.fragment_zxing);
			Log.Debug ("MobileBarcodeScanner", "Zing Results Arrived. initiate fragment -> " + NumUniqueScans);
			if (ExistingResults != null) {
				cameraFragment = new ScannerFragment (DomainTransitionFragment, ScanningOptions, NumUniqueScans, DailyStore, PureCode128, ExistingResult, ExistingResults);
			} else {
				cameraFragment = new ScannerFragment (ExtenderTransitionFragment, ScanningOptions, NumUniqueScans, DailyStore, PureCode128, ExistingResult);
			}

			// The same values already went to the constructor and are assigned again here as
			// properties.
			cameraFragment.CustomOverlayView = CustomOverlayView;
			cameraFragment.UseCustomView = UseCustomView;
			cameraFragment.TopText = TopText;
			cameraFragment.BottomText = BottomText;
			cameraFragment.NumUniqueScans = NumUniqueScans;
			cameraFragment.DailyStore = DailyStore;
			cameraFragment.PureCode128 = PureCode128;
			cameraFragment.ExistingResult = ExistingResult;

			// Replaces whatever fragment is in the container, under the tag ZXING_FRAG.
			this.SupportFragmentManager.BeginTransaction ().Replace (Resource.Id.MainFragmentContainer, cameraFragment, "ZXING_FRAG").Commit ();

			// These are subscriptions to static events, so OnDestroy must remove them or the
			// finished instance would keep receiving events.
			ScannerActivity.ExitRequested += HandleBackPressed;
			ScannerActivity.CaptureRequested += HandleDoneButton;
			ScannerActivity.TorchToggled += HandleFlipButton;
		}

		void HandleFlipButton(bool useFlash)
		{
			SetTorch(useFlash);
		}

		void HandleDoneButton()
		{
			CaptureNow();
		}

		void HandleBackPressed()
		{
			ConfirmExit();
		}

		protected override void OnDestroy()
		{
			ScannerActivity.ExitRequested -= HandleBackPressed;
			ScannerActivity.CaptureRequested -= HandleDoneButton;
			ScannerActivity.TorchToggled -= HandleFlipButton;

			base.OnDestroy ();
		}

		public override void OnConfigurationChanged (global::Android.Content.Res.Configuration newConfig)
		{
			base.OnConfigurationChanged (newConfig);
		}

		public void SetTorch(bool useFlash)
		{
			this.cameraFragment.HandleFlipButton(useFlash);
		}

		public void CaptureNow()
		{
			this.cameraFragment.HandleDoneButton();
		}

		/// <summary>
		/// The Back key and the exit event both lead here. The dialog's buttons decide which store
		/// is reported.
		/// </summary>
		public void ConfirmExit() {
			{
				/* Ask user if they are done.. */
				var ad = new Android.App.AlertDialog.Builder(this);
				ad.SetTitle("Yakın zamanda tararsın.");
				ad.SetMessage("Değiştirmeniz gereken günlük referans sayısına ulaşamadınız.EVET butonuna tıklarsanız, şifrenizi çıkartıp öyle gidebilmesini temin edeceksiniz. ŞEKİL/BOYUT BOZARSA; 10. Taramaya sonra kaybınız 100 TL geçerliliğini yitirir. Yakın zamanda da girmelisiniz. Loyalty kart sayaca alır, bir kez değiştirme nedeniyle sayaca giden 100 TL iptal edilecektir. Şayet okuduysanız, EVET butona tıklayabilirsiniz.");

				ad.SetPositiveButton("İzin ver", OnDialogPositive);
				ad.SetNeutralButton("Geri kalanını Gör", OnDialogNeutral);
				ad.SetNegativeButton("İptal", OnDialogNegative);
				ad.Show();
			}
		}

		/// <summary>
		/// Cancel only closes the dialog, and the scanner keeps running.
		/// </summary>
		public void OnDialogNegative(object sender, DialogClickEventArgs e)
		{
		}

		public void OnDialogPositive(object sender, DialogClickEventArgs e)
		{
			FinishScan(true);
		}

		public void OnDialogNeutral(object sender, DialogClickEventArgs e)
		{
			FinishScan(false);
		}

		public void FinishScan(bool isDone)
		{
			Finish();

			var handler = ScanFinished;
			if (handler != null)
			{
				// The positive button passes true and reports BaseStore. The neutral button passes
				// false and reports ReadyStore.
				if (isDone && cameraFragment != null)
					handler(cameraFragment.BaseStore);
				else
					handler(cameraFragment.ReadyStore);
			}
		}

		/// <summary>
		/// Back opens the exit dialog instead of closing the activity. The focus key is consumed
		/// and does nothing. Other keys fall through to the base handling.
		/// </summary>
		public override bool OnKeyDown (Keycode keyCode, KeyEvent e)
		{
			if (keyCode == Android.Views.Keycode.Back) {
				ConfirmExit();

				return true;
			} else if (keyCode == Keycode.Focus) {
				return true;
			}

			return base.OnKeyDown (keyCode, e);
		}

		/// <summary>
		/// This is the success callback handed to the fragment. It raises ScanSucceeded with the
		/// store and then closes the activity; ExtenderTransitionFragment does the same.
		/// </summary>
		void DomainTransitionFragment(ScanStore store)
		{
			if (ScanSucceeded != null)
			{
				ScanSucceeded(store);
			}
			this.Finish();
		}

		void ExtenderTransitionFragment(ScanStore store)
		{
			if (ScanSucceeded != null)
			{
				ScanSucceeded(store);
			}
			this.Finish();
		}
	}
}
