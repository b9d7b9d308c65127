/*
 * Handles lifecycle, location-listener and permission-result events for LocationActivity. Location
 * fixes reach HandleLocation from two places: the listener callback, and the last-known fix read
 * when a provider is registered at resume. OnResume registers providers for qualifying form
 * elements and sets the AppState completed handler. OnPause removes the location updates and that
 * handler, so the two methods must stay paired. Permission results resume the pending action using
 * context stored on ConfiguredApplication before the request was made.
 */
namespace App
{
	using System;
	using System.Xml;
	using System.Collections.Generic;
	using nornedex.General.Forms;
	using nornedex.General.Utilities;
	using nornedex.Android.UI;
	using Android.App;
	using Android.Content;
	using Android.Content.PM;
	using Android.Locations;
	using Android.Widget;
	using Android.OS;
	using Android.Runtime;
	using Android.Support.V4.App;
	using Android.Support.V4.Content;
	using Android.Graphics;
	using Plugin.NFC;
	using App.Configuration;
	using Annotation;

	public partial class LocationActivity : ActivityBase, ILocationListener
	{
		/// <summary>
		/// HandleLocation is called through RunOnUiThread, so it runs on the UI thread whatever
		/// thread delivers the event.
		/// </summary>
		public void OnLocationChanged(Object sender, LocationChangedEventArgs e)
		{
			ViewHelpers.LogInfo(StringDecoder.DecodeString(144096));
			this.RunOnUiThread(() =>
			{
				this.HandleLocation(e.Location);
			});
		}

		/// <summary>
		/// Provider enable, disable and status events are only logged; they neither register nor
		/// remove providers.
		/// </summary>
		public void OnProviderDisabled(Object sender, ProviderDisabledEventArgs e)
		{
			ViewHelpers.LogInfo(StringDecoder.DecodeString(144135));
		}

		public void OnProviderEnabled(Object sender, ProviderEnabledEventArgs e)
		{
			ViewHelpers.LogInfo(StringDecoder.DecodeString(144214));
		}

		public void OnStatusChanged(Object sender, StatusChangedEventArgs e)
		{
			ViewHelpers.LogInfo(StringDecoder.DecodeString(144291));
		}

		/// <summary>
		/// A single denied entry in grantResults counts as denial of the whole request, so a
		/// partial grant still shows that code's toast. An empty grantResults array leaves
		/// permissionDenied false, and the success branch runs. Request codes not listed in the
		/// switch are ignored.
		/// </summary>
		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			bool permissionDenied = false;

			for (int i = 0; i < grantResults.Length; i++)
			{
				if (grantResults[i] == Android.Content.PM.Permission.Denied)
				{
					permissionDenied = true;
					break;
				}
			}

			PickerFieldBase field;
			string fileName;
			MessageKind kind;
			switch (requestCode)
			{
				// Code 27 reads back the invoking nugget, short file name and report kind stored
				// on ConfiguredApplication and passes them to RequestMediaAccess. If the invoking
				// nugget is not a PickerFieldBase, nothing happens.
				case 27:
					if (permissionDenied)
					{
						Toast.MakeText(this, StringDecoder.DecodeString(144366), ToastLength.Long).Show();
					}
					else
					{
						field = ConfiguredApplication.Instance.FindInvokingNugget(this) as PickerFieldBase;
						if (field != null)
						{
							fileName = ConfiguredApplication.Instance.GetInvokingShortFileName();
							kind = ConfiguredApplication.Instance.GetReportContext();
							field.RequestMediaAccess(kind, fileName);
						}
					}
					break;
				// Code 34 resumes a load through the field's LoadHandler; when that handler is
				// null, a message is shown instead.
				case 34:
					if (permissionDenied)
					{
						Toast.MakeText(this, StringDecoder.DecodeString(144443), ToastLength.Long).Show();
					}
					else
					{
						field = ConfiguredApplication.Instance.FindInvokingNugget(this) as PickerFieldBase;
						ViewHelpers.LogInfo(StringDecoder.DecodeString(144524));
						if (field != null)
						{
							if (field.LoadHandler == null)
							{
								ViewHelpers.LogInfo(StringDecoder.DecodeString(144619));
								ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(144714));
							}
							else
							{
								ViewHelpers.LogInfo(StringDecoder.DecodeString(144803));
								field.LoadHandler.Invoke();
							}
						}
					}
					break;
				// Code 28 rebuilds the StartFilePicker call from the list context, flag and
				// selection saved on ConfiguredApplication, passing null as the first argument.
				case 28:
					if (permissionDenied)
					{
						Toast.MakeText(this, StringDecoder.DecodeString(144908), ToastLength.Long).Show();
					}
					else
					{
						field = ConfiguredApplication.Instance.GetListContext() as PickerFieldBase;
						if (field != null)
						{
							kind = ConfiguredApplication.Instance.GetReportContext();
							bool storageNeedsRequesting = ConfiguredApplication.Instance.GetListFlag();
							FileLocation selection = ConfiguredApplication.Instance.GetListSelection();

							field.StartFilePicker(null, selection, kind, storageNeedsRequesting);
						}
					}
					break;
				// Code 32 is issued by OnLocationPermissionDialogClick. On grant, the path read
				// with GetStatusText is passed back into EnsureLocationPermission, which now goes
				// on to ShareFile. A null or empty path stops here.
				case 32:
					if (permissionDenied)
					{
						Toast.MakeText(this, StringDecoder.DecodeString(145009), ToastLength.Long).Show();
					}
					else
					{
						string dbpath = ConfiguredApplication.Instance.GetStatusText();
						if (!string.IsNullOrEmpty(dbpath))
						{
							EnsureLocationPermission(dbpath);
						}
					}
					break;

				// Code 33 is issued by OnAccessPermissionDialogClick; on grant,
				// EnsureAccessPermission runs again and reaches AndroidCreateDatabase.
				case 33:
					if (permissionDenied)
					{
						Toast.MakeText(this, StringDecoder.DecodeString(145080), ToastLength.Long).Show();
					}
					else
					{
						EnsureAccessPermission();
					}
					break;

				// Code 31 acts only when this activity is an XmlDocumentActivity.
				case 31:
					if (permissionDenied)
					{
						Toast.MakeText(this, StringDecoder.DecodeString(145161), ToastLength.Long).Show();
					}
					else
					{
						XmlDocumentActivity documentActivity = this as XmlDocumentActivity;
						if (documentActivity != null)
						{
							documentActivity.EnsureLocationAccess();
						}
					}
					break;
			}
		}

		/// <summary>
		/// Only the positive button requests the permission, and only on SDK R or below, which
		/// matches the version check in EnsureLocationPermission.
		/// </summary>
		protected void OnLocationPermissionDialogClick(Object sender, DialogClickEventArgs e)
		{
			if (e.Which == (int)DialogButtonType.Positive)
			{
				if (Build.VERSION.SdkInt <= BuildVersionCodes.R)
				{
					this.RequestPermissions(new string[] { StringDecoder.DecodeString(145240) }, 32);
				}
			}
		}

		/// <summary>
		/// Returns false whenever the permission is still denied on SDK R or below, whether a
		/// rationale was shown or the request was made directly. The ShareFile result is returned
		/// only once the permission is granted, or on SDK levels above R, where no check is made.
		/// </summary>
		internal bool EnsureLocationPermission(string path)
		{
			if (Build.VERSION.SdkInt <= BuildVersionCodes.R)
			{
				if (ContextCompat.CheckSelfPermission(this, StringDecoder.DecodeString(145240)) == Android.Content.PM.Permission.Denied)
				{
					if (ActivityCompat.ShouldShowRequestPermissionRationale(this, StringDecoder.DecodeString(145240)))
					{
						// The path is saved before the dialog is shown, so that the code 32 branch
						// of OnRequestPermissionsResult can read it back with GetStatusText.
						ConfiguredApplication.Instance.SetStatusText(path);
						DialogHandle aq = ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(145323), StringDecoder.DecodeString(115319), new EventHandler<DialogClickEventArgs>(OnLocationPermissionDialogClick));
					}
					else
					{
						// With no rationale to show, a positive click is simulated so the request
						// is issued immediately.
						OnLocationPermissionDialogClick(null, new DialogClickEventArgs((int)DialogButtonType.Positive));
					}
					return false;
				}
			}
			return global::App.Files.FileActions.ShareFile(this, path);
		}

		/// <summary>
		/// Same as OnLocationPermissionDialogClick but requests with code 33, so the result
		/// re-enters through EnsureAccessPermission.
		/// </summary>
		protected void OnAccessPermissionDialogClick(Object sender, DialogClickEventArgs e)
		{
			if (Build.VERSION.SdkInt <= BuildVersionCodes.R)
			{
				if (e.Which == (int)DialogButtonType.Positive)
				{
					this.RequestPermissions(new string[] { StringDecoder.DecodeString(145240) }, 33);
				}
			}
		}

		/// <summary>
		/// Follows the same rationale-or-request flow as EnsureLocationPermission but stores no
		/// context. Returns true only after AndroidCreateDatabase has run, which happens once the
		/// permission is granted or the SDK is above R.
		/// </summary>
		internal bool EnsureAccessPermission()
		{
			if (Build.VERSION.SdkInt <= BuildVersionCodes.R)
			{
				if (ContextCompat.CheckSelfPermission(this, StringDecoder.DecodeString(145240)) == Android.Content.PM.Permission.Denied)
				{
					if (ActivityCompat.ShouldShowRequestPermissionRationale(this, StringDecoder.DecodeString(145240)))
					{
						ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(145459), StringDecoder.DecodeString(115319), new EventHandler<DialogClickEventArgs>(OnAccessPermissionDialogClick));
					}
					else
					{
						OnAccessPermissionDialogClick(null, new DialogClickEventArgs((int)DialogButtonType.Positive));
					}
					return false;
				}
			}

			ConfiguredApplication.AndroidCreateDatabase(this);
			return true;
		}

		/// <summary>
		/// SaveAll runs before base.OnPause. Removing updates stops fixes arriving while paused,
		/// and OnResume registers them again.
		/// </summary>
		protected override void OnPause()
		{
			// Each lifecycle method records its step through SetProperty under the same decoded
			// key, tagged with this activity's ToString().
			SetProperty(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(145595) + this.ToString());
			ConfiguredApplication.theApp.SaveAll();
			base.OnPause();
			if (this.LocationService != null)
			{
				this.LocationService.RemoveUpdates(this);
			}

			if (ConfiguredApplication.Instance.AppState != null)
			{
				ConfiguredApplication.Instance.AppState.RemoveCompletedHandler(this.SettingChanged);
				ConfiguredApplication.Instance.AppState.SetActivity(this);
			}
		}

		protected override void OnResume()
		{
			SetProperty(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(145612) + this.ToString());
			base.OnResume();
			// The application's Context is reset to this activity on every resume, as
			// OnActivityResult also does.
			ConfiguredApplication.theApp.Context = this;
			if (this.LocationService != null)
			{
				if (this.Root != null)
				{
					// Walks sections, control nodes and tab nodes; foreach casts every child to
					// the declared type, and a child of another type throws InvalidCastException.
					// A tab node qualifies by one of three element names or by a boolean
					// attribute. Two providers are then tried, each gated again inside
					// RegisterProvider.
					foreach (FormSection ac in this.Root.Children)
					{
						foreach (ControlNode ad in ac.Children)
						{
							foreach (TabNode ae in ad.Children)
							{
								if (ae.Element.Name == StringDecoder.DecodeString(96688) || ae.Element.Name == StringDecoder.DecodeString(96707)
									|| ae.Element.Name == StringDecoder.DecodeString(96730) || XmlHelper.GetBoolAttribute(ae.Element, StringDecoder.DecodeString(145631), false))
								{
									this.RegisterProvider(ae.Element, StringDecoder.DecodeString(145648));
									this.RegisterProvider(ae.Element, StringDecoder.DecodeString(145655));
								}
							}
						}
					}
				}
			}
			// NFC listening starts only once IsLoaded is true.
			if (this.IsLoaded)
			{
				CrossNFC.Current.StartListening();
			}
			if (ConfiguredApplication.Instance.AppState != null)
			{
				ConfiguredApplication.Instance.AppState.SetCompletedHandler(this.SettingChanged, this);
			}

			if (this is WorkOrderActivity2)
			{
				ViewHelpers.HideKeyboard(this);
			}

			if (this.SearchBox != null)
			{
				this.SearchBox.ClearFocus();
			}

			// While tracking is active, the image view's options are enabled again on resume.
			if (this.TrackingActive)
			{
				TouchableImageView imageView = ViewHelpers.FindTouchableImageView(this);
				if (imageView != null)
				{
					imageView.InhibitOptions = false;
				}
			}
		}

		/// <summary>
		/// Registers only when the element enables this provider by a provider-specific attribute,
		/// or by the shared boolean attribute also checked in OnResume. The interval defaults to 60
		/// seconds and the distance to 100 metres; for example, a missing interval attribute gives
		/// 60 * 1000 = 60000 ms. Any exception is swallowed, so a failing provider does not stop
		/// the other from registering.
		/// </summary>
		private void RegisterProvider(XmlElement element, string provider)
		{
			SetProperty(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(145670) + provider);
			if (XmlHelper.GetBoolAttribute(element, String.Format(StringDecoder.DecodeString(145721), provider), false)
			    || XmlHelper.GetBoolAttribute(element, StringDecoder.DecodeString(145631), false)
			   )
			{
				Int32 tempInternetAccessDelaySecsInt = XmlHelper.GetIntAttribute(element, String.Format(StringDecoder.DecodeString(145742), provider), 60);	//in seconds
				tempInternetAccessDelaySecsInt *= 1000;     //in ms
				Int32 tempInternetAccessDelayMetresInt = XmlHelper.GetIntAttribute(element, String.Format(StringDecoder.DecodeString(145775), provider), 100);	//in metres

				try
				{
					this.LocationService.RequestLocationUpdates(provider, tempInternetAccessDelaySecsInt, tempInternetAccessDelayMetresInt, this);
					SetProperty(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(145806) + tempInternetAccessDelaySecsInt.ToString());
					Location tempLoc = this.LocationService.GetLastKnownLocation(provider);
					if (tempLoc != null)
					{
						SetProperty(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(145913) + tempLoc?.ToString() + StringDecoder.DecodeString(7556) + provider);
						// Location.Time is in milliseconds since the Unix epoch, so adding it to
						// the epoch gives a DateTime for the trace.
						DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, 0);
						time = time.AddMilliseconds(tempLoc.Time);
						SetProperty(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(146000) + tempLoc.Time.ToString() + StringDecoder.DecodeString(146097) + Misc.FormatDateTime(time));
						SetProperty(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(146118) + (DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalMilliseconds.ToString());
						// A last-known fix is used only if it is newer than now minus
						// locationMaxAgeMs, both in epoch milliseconds. For example, with now at
						// 1,000,000 and a maximum age of 300,000, a fix at 800,000 is used and one
						// at 600,000 is ignored.
						if (tempLoc.Time > (DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalMilliseconds - LocationActivity.locationMaxAgeMs)	//not too old
						{
							SetProperty(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(146237));
							this.HandleLocation(tempLoc);
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}


		protected override void OnRestart()
		{
			SetProperty(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(146318) + this.ToString());
			base.OnRestart();
		}

		protected override void OnStart()
		{
			SetProperty(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(146339) + this.ToString());
			base.OnStart();
		}


		protected override void OnStop()
		{
			SetProperty(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(146356) + this.ToString());
			base.OnStop();
		}


		public override void OnLowMemory()
		{
			SetProperty(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(146371) + this.ToString());
			base.OnLowMemory();
		}


		/// <summary>
		/// Resources are released only when IsFinishing is true. CollectGarbage runs before the
		/// release and again after it.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			ConfiguredApplication.CollectGarbage();
			if (this.IsFinishing)
			{
				if (this.Root != null)
				{
					foreach (FormSection ac in this.Root.Children)
					{
						foreach (ControlNode ad in ac.Children)
						{
							foreach (TabNode ae in ad.Children)
							{
								// A ChartPanel first releases its model, and then every tab node
								// gets OnBindComplete.
								if (ae is ChartPanel)
								{
									((ChartPanel)ae).ReleaseModel();
								}
								ae.OnBindComplete();
							}
						}
					}
				}
				// Each string-keyed bitmap is recycled only if it is not already recycled, and
				// exceptions are ignored so the loop carries on through the rest.
				if (this.BitmapCache != null)
				{
					foreach (KeyValuePair<string, Bitmap> a in this.BitmapCache)
					{
						if (a.Value != null)
						{
							try
							{
								if (!a.Value.IsRecycled)
								{
									a.Value.Recycle();
								}
							}
							catch (Exception)
							{
							}
						}
					}
				}
				// The int-keyed base cache is released through ActivityBase.RecycleBitmap instead.
				if (base.bitmapCache != null)
				{
					foreach (KeyValuePair<int, Bitmap> a in base.bitmapCache)
					{
						ActivityBase.RecycleBitmap(a.Value);
					}
				}

				ConfiguredApplication.CollectGarbage();
			}
		}

		/// <summary>
		/// The progress indicator is cleared and the application Context restored before logging
		/// and delegating. HandleActivityResult receives the request and result codes but not the
		/// Intent data.
		/// </summary>
		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			this.ShowProgress = false;
			ConfiguredApplication.theApp.Context = this;
			SetProperty(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(146396) + this.ToString() + StringDecoder.DecodeString(146431) + requestCode.ToString() + StringDecoder.DecodeString(146460) + resultCode.ToString() + StringDecoder.DecodeString(146487) + (data == null ? StringDecoder.DecodeString(7181) : data.ToString()));
			base.OnActivityResult(requestCode, resultCode, data);
			this.HandleActivityResult(requestCode, resultCode);
		}
	}
}
