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
	/// The list editor a picker field opens (request 21): one tab page per document of the field's
	/// list passed in. Done hands back what the pages collect through SetPrimaryDocuments, where the
	/// field's result handler reads it.
	/// </summary>
	[Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden | ConfigChanges.Locale)]
	public class TabbedActivity2 : LocationActivity
	{
		public Collection<TabPageBase> Tabs = new Collection<TabPageBase>();
		private Collection<PackageManifest> packages;
		private string caption;
		private int tabCount;
		private int listIndex;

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
			// One tab page per package, its title in the page's key field and a row per property,
			// as CollectEntries reads them back; the rows choose from the list whose index the
			// picker passes.
			Loader = ViewHelpers.CreateItemHolder(this);
			for (int i = 0; packages != null && i < packages.Count; i++)
			{
				TabFieldPage page = ViewHelpers.AddPage(this, Loader, packages[i].Title, listIndex, i, 0, packages[i].Title, null, null);
				FormSection pageSection = Bridge.AddChild(Loader, page.Spec, null, packages[i].Title, false);
				page.Host = pageSection.AddChild(MenuItem2.Edit);
				page.InstanceId = packages[i].Id;
				page.Key = page.Host.AddTextField(GetConfigElement(StringDecoder.DecodeString(0x1DC0C)));
				page.Key.SetValue(packages[i].Title);
				foreach (PropertyEntry entry in packages[i].Properties)
				{
					page.AddRow(entry);
				}
				pageSection.Arrange();
				pageSection.Refresh();
			}
			ContentHost = CreateTabBar();
			ViewHelpers.ConfigureTab((global::Android.Views.View)ContentHost, Loader.TabHostView);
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
				listIndex = (int)parameters[StringDecoder.DecodeString(116827)];
				packages = parameters[StringDecoder.DecodeString(116897)] as Collection<PackageManifest>;
				caption = parameters[StringDecoder.DecodeString(116914)] as string;
				tabCount = (int)parameters[StringDecoder.DecodeString(117089)];
			}
		}

		/// <summary>
		/// Hands back the package each page collects; a page whose entries are not complete keeps
		/// the screen open with CollectEntries' message.
		/// </summary>
		private void OnDoneClicked(object sender, EventArgs e)
		{
			Collection<PackageManifest> collected = new Collection<PackageManifest>();
			TextPair messages = new TextPair();
			foreach (TabPageBase tab in Tabs)
			{
				PackageManifest manifest = tab is TabFieldPage ? ((TabFieldPage)tab).CollectEntries(messages) : null;
				if (!string.IsNullOrEmpty(messages.Name))
				{
					ConfiguredApplication.ShowMessage(messages.Name);
					return;
				}
				if (manifest != null)
				{
					collected.Add(manifest);
				}
			}
			ConfiguredApplication.theApp.SetPrimaryDocuments(collected);
			ViewHelpers.FinishActivity(this);
		}
	}
}
