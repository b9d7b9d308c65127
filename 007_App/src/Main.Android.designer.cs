using Annotation;
#pragma warning disable 1591

namespace App
{
	[global::Android.App.ActivityAttribute(WindowSoftInputMode=global::Android.Views.SoftInput.StateHidden, ConfigurationChanges=global::Android.Content.PM.ConfigChanges.Orientation|global::Android.Content.PM.ConfigChanges.ScreenSize|global::Android.Content.PM.ConfigChanges.KeyboardHidden|global::Android.Content.PM.ConfigChanges.Locale)]
	public class LocationTabActivity : XmlDocumentActivity, global::Android.Locations.ILocationListener
	{
		public LocationTabActivity(FormXmlProcessor processor) : base (processor)
		{
			BuildLayout();
		}

		[global::Android.Runtime.PreserveAttribute()]
		public LocationTabActivity() : base() {}

		public int ToAdjustedOffset(int value)
		{
			return value - Layout.HeaderHeight - Layout.FooterHeight;
		}

		private int ToAdjustedWidth(int value)
		{
			return value - 8;
		}

		private void BuildLayout ()
		{
			ViewHelpers.DoNothingFirst ();
			ContentHost = CreateTabBar ();
			Dimensions size = ViewHelpers.GetSize (this);
			ViewHelpers.SetSize ((global::Android.Views.View) ContentHost, ToAdjustedWidth (size.Width), ToAdjustedOffset (size.Height));
			FormSection section = Bridge.AddChild ((global::Android.Views.View) ContentHost, ConfigSource.SelectElement (PagePath + StringDecoder.DecodeString (115772)));
			section.Load (false);

			ProgressHelper.Finish ();

			if (global::nornedex.General.Forms.ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler.Mode != Tier.Tier5) {
				if (!HandlerContext.Configuration.IsRestricted ()) {
					Initialize (global::nornedex.General.Forms.ConfiguredApplication.theApp, ColorScheme.Light);
				}
				else {
					Initialize (global::nornedex.General.Forms.ConfiguredApplication.theApp, ColorScheme.Custom);
				}
			}
			else {
				Initialize (global::nornedex.General.Forms.ConfiguredApplication.theApp, ColorScheme.Custom);
			}
			ShowUsageReminder ();

			section.Arrange ();
			section.Refresh ();

			ViewHelpers.AttachView ((global::Android.Views.View) ContentHost);
			ViewHelpers.DoNothingSecond ();
			ApplyPreferences ();
		}

		protected override void OnCreate (global::Android.OS.Bundle bundle)
		{
			base.OnCreate (bundle);
			SetupLayout (ViewHelpers.GetIntentParameters (this));
			BuildLayout ();
		}

		protected virtual void SetupLayout (global::System.Collections.Hashtable parameters)
		{
		}
	}
}

#pragma warning restore 1591
