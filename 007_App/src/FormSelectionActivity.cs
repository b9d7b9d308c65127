using System;
using System.Collections;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace App
{
	/// <summary>
	/// The home screen after login (request 2): the page its configuration describes, with one
	/// button opening the document list and one opening the work-order list. Both lists get the
	/// configuration this screen was started with.
	/// </summary>
	[Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.Locale)]
	public class FormSelectionActivity : LocationActivity
	{
		private string configName;

		[Preserve]
		public FormSelectionActivity()
		{
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			Hashtable parameters = ViewHelpers.GetIntentParameters(this);
			if (parameters != null)
			{
				configName = parameters[StringDecoder.DecodeString(128226)] as string;
			}
			// The home menu: the app object's own entries (user, files, QR code, exit, save, load).
			Initialize(nornedex.General.Forms.ConfiguredApplication.Instance);
			ContentHost = CreateTabBar();
			FormSection section = Bridge.AddChild((global::Android.Views.View)ContentHost, (System.Xml.XmlElement)null);
			section.AddChild(MenuItem2.Edit);
			RegisterEvent("Documents", new EventHandler(OnDocumentsClicked));
			RegisterEvent("Work orders", new EventHandler(OnWorkOrdersClicked));
			section.Arrange();
			section.Refresh();
		}

		/// <summary>
		/// No template, record or condition is fixed, so the document screen takes them from its
		/// own fields.
		/// </summary>
		private void OnDocumentsClicked(object sender, EventArgs e)
		{
			Intent intent = ViewHelpers.CreateItemIntent(this, configName, null, -1, -1, -1, null, null, false, false, "Documents");
			StartActivity(intent);
		}

		/// <summary>
		/// With no command the work-order screen builds its own query; closed work orders are left
		/// out.
		/// </summary>
		private void OnWorkOrdersClicked(object sender, EventArgs e)
		{
			Intent intent = ViewHelpers.CreateQueryIntent(this, configName, null, Direction.None, null, null, default(Storage.CacheMode), null, null, false, null);
			StartActivity(intent);
		}
	}
}
