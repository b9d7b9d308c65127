using App.Configuration;
using Storage;
using Annotation;
#pragma warning disable 1591

namespace App
{
	[global::Android.App.ActivityAttribute(WindowSoftInputMode=global::Android.Views.SoftInput.StateHidden, ConfigurationChanges=global::Android.Content.PM.ConfigChanges.Orientation|global::Android.Content.PM.ConfigChanges.ScreenSize|global::Android.Content.PM.ConfigChanges.KeyboardHidden|global::Android.Content.PM.ConfigChanges.Locale)]
	public class TabbedActivity : XmlDocumentActivity
	{
		private System.Threading.Timer scrollTimer;

		public TabbedActivity(FormXmlProcessor processor) : base (processor)
		{
			BuildLayout();
		}

		[global::Android.Runtime.PreserveAttribute()]
		public TabbedActivity() : base() {}

		public int ToRowOffset(int value)
		{
			return value - Layout.HeaderHeight - Layout.FooterHeight - 10;
		}

		private int ToAdjustedWidth(int value)
		{
			return value - 8;
		}

		private void BuildLayout ()
		{
			ViewHelpers.DoNothingFirst ();
			Loader = ViewHelpers.CreateItemHolder (this);
			ViewHelpers.ConfigureTab (Loader, this);
			Dimensions size = ViewHelpers.GetSize (this);
			int width = ToAdjustedWidth (size.Width);
			int height = ToRowOffset (size.Height);
			ViewHelpers.SetSize (Loader, width, height);
			ViewHelpers.ReleaseItemHolder (Loader);
			bool hasTabs = false;
			global::System.Collections.IEnumerator nodes = GetNodes (PagePath + StringDecoder.DecodeString (115772)).GetEnumerator ();
			try {
				while (nodes.MoveNext ()) {
					global::System.Xml.XmlElement elem = (global::System.Xml.XmlElement) nodes.Current;
					if (AddTabsForElement (elem, true)) {
						hasTabs = true;
					}
				}
			} finally {
				global::System.IDisposable disposable;
				if ((disposable = nodes as global::System.IDisposable) != null)
					disposable.Dispose();
			}

			ProgressHelper.Finish ();
			ProgressHelper.SetOwner (null);

			if (hasTabs) {
				foreach (FormSection section in Bridge.Children)
				foreach (ControlNode control in section.Children)
				foreach (TabNode node in control.Children) {
						if (node is ButtonPanel) {
							Bridge.NotifyChanged (node, 0);
						}
					}
			}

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

			ViewHelpers.AttachItemHolder (Loader);
			ViewHelpers.InitializeActivity ((global::Android.App.Activity) (this));
			ViewHelpers.BindTabChanged (Loader, new global::System.EventHandler<global::Android.Widget.TabHost.TabChangeEventArgs> (OnTabChanged));
			ViewHelpers.AttachActivityArgsHandler (this, new TabChangeHandler (HandleActivityArgs));

			SetContentView (Loader.TabHostView);

			int selectedTab = global::nornedex.General.Forms.ConfiguredApplication.theApp.Store.GetIntValue (global::nornedex.General.Forms.ConfiguredApplication.theApp.KeyAbout);
			if (selectedTab != -1) {
				if (selectedTab < Loader.TabSpecs.Count)
					Loader.TabHostView.CurrentTab = selectedTab;
			}

			ViewHelpers.DoNothingSecond ();
			ApplyPreferences ();
			string documentAttributes = ResolveAssetPath (SchemaConstants.SettingText05);
			global::System.Collections.Generic.Dictionary<string, string> dictAttributes = new global::System.Collections.Generic.Dictionary<string, string> ();
			StyleParser.AddStyles (dictAttributes, documentAttributes);

			if (dictAttributes.ContainsKey (StringDecoder.DecodeString (114922))) {
				string tabBackgroundAsString = dictAttributes [StringDecoder.DecodeString (114922)];
				if (!global::System.String.IsNullOrEmpty (tabBackgroundAsString)) {
					int colorValue = global::Android.Graphics.Color.ParseColor (tabBackgroundAsString);
					ViewHelpers.SetBackgroundColorIfEmpty (Loader.TabHostView, new global::Android.Graphics.Color (colorValue));
				}
			}
		}

		private bool AddTabsForElement (global::System.Xml.XmlElement elem, bool hasDecisionTree)
		{
			bool retval = false;

			int index = XmlHelper.GetIntAttribute (elem, SchemaConstants.SettingText02, -1);
			bool hasLinkage = XmlHelper.GetBoolAttribute (elem, SchemaConstants.SettingText04, false);

			if (index != -1) {
				EntryList entries = global::nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetEntries (index);
				bool first = true;
				foreach (ConfigEntry entry in entries) {
					retval |= AddTab (elem, entry.Name, entry.Id, !first && hasLinkage, hasDecisionTree);
					first = false;
				}
			}
			else {
				retval = AddTab (elem, XmlHelper.GetAttributeText (elem, StringDecoder.DecodeString (73249), "", global::nornedex.General.Forms.ConfiguredApplication.Instance.AppSettingValue), hasDecisionTree);
			}
			return retval;
		}

		private bool AddTab (global::System.Xml.XmlElement elemTabOrNext, string name, bool hasDecisionTree)
		{
			return AddTab (elemTabOrNext, name, -1, false, hasDecisionTree);
		}

		private bool AddTab (global::System.Xml.XmlElement elemTabOrNext, string name, int source, bool linkage, bool hasDecisionTree)
		{
			bool retval = false;
			string attributes = ResolveAssetPath (SchemaConstants.SettingText05);
			string value = XmlHelper.ReadAttribute (elemTabOrNext, SchemaConstants.SettingText05, "");
			global::System.Collections.Generic.Dictionary<string, string> dictAttribs = new global::System.Collections.Generic.Dictionary<string, string> ();
			StyleParser.AddStyles (dictAttribs, attributes);
			StyleParser.AddStyles (dictAttribs, value);
			string tabBackgroundAsString = null;
			string indicatorBackgroundAsString = null;
			if (dictAttribs.ContainsKey (StringDecoder.DecodeString (114922))) {
				tabBackgroundAsString = dictAttribs [StringDecoder.DecodeString (114922)];
			}
			if (dictAttribs.ContainsKey (StringDecoder.DecodeString (118603))) {
				indicatorBackgroundAsString = dictAttribs [StringDecoder.DecodeString (118603)];
			}

			global::Android.Widget.TabHost.TabSpec tabSpec = ViewHelpers.CreateTabSpec (Loader, name, tabBackgroundAsString);

			FormSection newSection = Bridge.AddChild (Loader, tabSpec, elemTabOrNext, name, linkage);

			if (!global::System.String.IsNullOrEmpty (tabBackgroundAsString)) {
				int colorValue = global::Android.Graphics.Color.ParseColor (tabBackgroundAsString);
				ApplyColor (newSection.ContainerView, colorValue);
			}

			if (!global::System.String.IsNullOrEmpty (indicatorBackgroundAsString)) {
				int colorValue = global::Android.Graphics.Color.ParseColor (indicatorBackgroundAsString);
				ApplyColor (Loader.TabHostView.TabWidget.GetChildAt (Loader.TabSpecs.Count - 1), colorValue);
			}

			newSection.Level = source;
			int index = Bridge.Children.IndexOf (newSection);

			if (index == 0 || newSection.HasContent ()) {
				newSection.Load (hasDecisionTree);
				newSection.Arrange ();

				newSection.Refresh (index == 0);
				if (index > 0)
					retval = true;
			}

			if (ShouldHideTab (newSection, source)) {
				Loader.TabHostView.TabWidget.GetChildTabViewAt (Loader.TabSpecs.Count - 1).Visibility = global::Android.Views.ViewStates.Gone;
			}
			return retval;
		}

		private void ApplyColor (global::Android.Views.View tabWidget, int colorValue)
		{
			ViewHelpers.SetBackgroundColorIfEmpty (tabWidget, new global::Android.Graphics.Color (colorValue));
			if (tabWidget is global::Android.Views.ViewGroup) {
				global::Android.Views.ViewGroup vg = tabWidget as global::Android.Views.ViewGroup;
				for (int i1 = 0; i1 < vg.ChildCount; i1++) {
					ViewHelpers.SetBackgroundColorIfEmpty (vg.GetChildAt (i1), new global::Android.Graphics.Color (colorValue));
				}
			}
		}

		private bool ShouldHideTab (FormSection section, int source)
		{
			int position = 0;
			for (int i = 0; i < ConditionBase.DefaultPriority; i++) {
				string condition = section.ReadAttribute (StringDecoder.DecodeString (63596) + i.ToString (), "");
				if (!global::System.String.IsNullOrEmpty (condition)) {
					FormXmlProcessor processor = HandlerContext;
					TokenResolver resolver = new TokenResolver (condition, processor, this, position, source);
					if (!resolver.Evaluate ())
						return true;
				}
			}
			return false;
		}

		protected override void OnCreate (global::Android.OS.Bundle bundle)
		{
			base.OnCreate (bundle);
			SetupLayout (ViewHelpers.GetIntentParameters (this));
			BuildLayout ();
		}

		protected override void OnPause ()
		{
			base.OnPause ();
			if (!IsSubDocMode) {
				global::nornedex.General.Forms.ConfiguredApplication.theApp.Store.SetIntValue (global::nornedex.General.Forms.ConfiguredApplication.theApp.KeyAbout, Loader.TabHostView.CurrentTab);
				global::nornedex.General.Forms.ConfiguredApplication.theApp.SelectedIds = Bridge.GetDirtyIndices ();
			}
		}

		protected virtual void SetupLayout (global::System.Collections.Hashtable parameters)
		{
		}

		private void HandleActivityArgs (object sender, HandlerEventArgs e)
		{
			if (scrollTimer != null) {
				scrollTimer.Dispose ();
				scrollTimer = null;
			}
		}

		public FormSection CurrentTabPage {
			get {
				int index = ViewHelpers.GetCurrentTab (Loader);
				if (index != -1) {
					return (FormSection) Bridge.Children[index];
				}
				return null;
			}
		}

		private void OnTabChanged (object sender, global::Android.Widget.TabHost.TabChangeEventArgs e)
		{
			PersistDocument ();
			global::nornedex.General.Forms.ConfiguredApplication.theApp.Store.SetIntValue (global::nornedex.General.Forms.ConfiguredApplication.theApp.KeyAbout, Loader.TabHostView.CurrentTab);
			FormSection thisTop = CurrentTabPage;
			if (thisTop != null) {
				bool firstCollapseNeeded = true;
				foreach (FormSection section in thisTop.OwnerForm.Children) {
					if (section != thisTop) {
						foreach (ControlNode control in section.Children)
						foreach (ConfigurableNode node in control.Children) {
								if (node is ScribbleElement) {
									((ScribbleElement) node).ApplyState (HandlerContext.WorkingDocument);
								}
							}
					}
				}
				if (!thisTop.IsLoaded) {
					ViewHelpers.DoNothingFirst ();
					if (!thisTop.IsLoaded)
						LoadSection (thisTop);
					bool hasNodes = thisTop.HasNodes ();
					ViewHelpers.DoNothingSecond ();
				}
				else if (!thisTop.HasSelectedPage ()) {
					firstCollapseNeeded = false;
				}
				thisTop.Refresh (firstCollapseNeeded);
			}
		}

		private void LoadSection (FormSection section)
		{
			section.Load (false);
			ProgressHelper.Finish ();
			section.Arrange ();
		}
	}
}

#pragma warning restore 1591
