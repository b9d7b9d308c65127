using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Xml;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using nornedex.General.Forms;

namespace App
{
	/// <summary>
	/// The list editor a picker field opens (request 21): one tab per page, the field's list of
	/// documents passed in. Done hands the list back through SetPrimaryDocuments, where the
	/// field's result handler reads it.
	/// </summary>
	[Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.Locale)]
	public class TabbedActivity2 : LocationActivity
	{
		public Collection<TabPageBase> Tabs = new Collection<TabPageBase>();
		private Collection<PackageManifest> packages;
		private string caption;
		private int tabCount;

		[Preserve]
		public TabbedActivity2()
		{
		}

		/// <summary>
		/// The section of the tab shown now; null while no tab holder exists.
		/// </summary>
		public object CurrentTab
		{
			get
			{
				if (Loader == null)
				{
					return null;
				}
				return Root.Children[ViewHelpers.GetCurrentTab(Loader)];
			}
		}

		/// <summary>
		/// How many spec tabs follow each field tab.
		/// </summary>
		public int TabCount
		{
			get
			{
				return tabCount;
			}
		}

		/// <summary>
		/// The key a page's entry rows are bound under; it is the control's own id.
		/// </summary>
		public static string GetControlKey(int controlId, bool isList)
		{
			return controlId.ToString();
		}

		/// <summary>
		/// XPath of the items whose source attribute holds the id, below the element or anywhere
		/// under it.
		/// </summary>
		public static string BuildItemXPath(int sourceId, bool anyDepth)
		{
			return string.Format("{0}*[@{1}='{2}']", anyDepth ? "descendant::" : "", StringDecoder.DecodeString(96558), sourceId);
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetupLayout(ViewHelpers.GetIntentParameters(this));
			if (!string.IsNullOrEmpty(caption))
			{
				ViewHelpers.SetActivityTitle(this, caption);
			}
			ContentHost = CreateTabBar();
			FormSection section = Bridge.AddChild((global::Android.Views.View)ContentHost, (XmlElement)null);
			ControlNode control = section.AddChild(MenuItem2.Edit);
			XmlElement buttonElement = GetConfigElement(StringDecoder.DecodeString(0x16356));
			buttonElement.SetAttribute(StringDecoder.DecodeString(0x10ADC), ConfiguredApplication.Instance.GetResourceString(0x7F0B0088));
			control.AddButtonElement(buttonElement, new EventHandler(OnDoneClicked));
			section.Arrange();
			section.Refresh();
		}

		protected virtual void SetupLayout(Hashtable parameters)
		{
			if (parameters != null)
			{
				packages = parameters[StringDecoder.DecodeString(116897)] as Collection<PackageManifest>;
				caption = parameters[StringDecoder.DecodeString(116914)] as string;
				tabCount = (int)parameters[StringDecoder.DecodeString(117089)];
			}
		}

		private void OnDoneClicked(object sender, EventArgs e)
		{
			ConfiguredApplication.theApp.SetPrimaryDocuments(packages);
			ViewHelpers.FinishActivity(this);
		}
	}
}
