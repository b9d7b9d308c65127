/*
 * Binds a file location to a panel command whose click opens a file browser view right after the
 * panel's container. The location is built from two resource strings around the receiving folder
 * name. The browser view is created on first use and then either loads the directory or refreshes
 * its list. Detach removes the current view and then builds a new one that only refreshes.
 */
namespace App {
	using System;
	using System.Xml;
	using System.Diagnostics;
	using nornedex.General;
	using nornedex.General.Forms;
	using Android.App;
	using Android.Content;
	using Android.Views;
	using Android.Text.Method;
	using Android.Text;
	using Android.OS;
	using Android.Runtime;
	using Android.Widget;
		using nornedex.General;
	using nornedex.General;

	public class VisibilityToggleItem : SelectableItemPanel {

		public VisibilityToggleItem(ControlNode node, System.Xml.XmlElement element)
				: base (node, element) {
			string defaultName = ItemNames.GetReceivingFolder();
			boundSource = new FileLocation(
				nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427503),
				defaultName,
				nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427521));
			BindSource(StringDecoder.DecodeString(95838)/*cmd*/, boundSource, new EventHandler(OnToggleClicked));

			ConfigureLayout();
		}

		protected void OnToggleClicked(object sender, EventArgs e) {
			ShowDetails(false);
		}

		private void ShowDetails(bool refreshOnly) {
			if (Details == null) {
				Details = new FileBrowserView(Activity);
				// The browser is inserted one position after the index found for Container, so it
				// appears directly after it.
				int pos = ViewHelpers.IndexOfView(View, Container);
				ViewHelpers.AddViewToParent(Details, View, pos + 1);
				Details.Initialize(this);
			}

			if (!refreshOnly) {
				Details.LoadDirectory();
			} else {
				Details.RefreshList();
			}
		}
		public void Detach() {
			if (Details != null) {
				ViewHelpers.RemoveFromParent(Details);
			}
			Details = null;
			// Details is null here, so this always creates and inserts a fresh view, then
			// refreshes it instead of reloading.
			ShowDetails(true);
		}
	}
}
