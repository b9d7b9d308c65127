using System;
using System.Collections;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;

namespace App
{
	/// <summary>
	/// The home screen after login (request 2): the tiles of the configuration it was started
	/// with (a GalleryView over the configuration's root), a table tile opening the list of its
	/// records.
	/// </summary>
	[Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden | ConfigChanges.Locale)]
	public class FormSelectionActivity : LocationActivity
	{
		private string configName;
		private GalleryView gallery;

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
			gallery = section.AddChild(MenuItem2.Edit).AddSwitchElement(ConfigSource.Root, new EventHandler<AdapterView.ItemClickEventArgs>(OnTileClick));
			section.Arrange();
			section.Refresh();
		}

		/// <summary>
		/// The list opens with the configuration this screen was started with.
		/// </summary>
		private void OnTileClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			Intent intent = gallery.CreateQueryIntent(this, configName, (System.Xml.XmlElement)gallery.Nodes[ViewHelpers.GetClickedPosition(gallery.view, e)]);
			if (intent != null)
			{
				StartActivity(intent);
			}
		}
	}
}
