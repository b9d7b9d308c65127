namespace App
{
	/// <summary>
	/// Base of the small screens built in code (value pickers, options, confirmations, result
	/// popups, scribble and annotation screens). Its page starts with one section holding one
	/// control, which the subclasses fill: Bridge.Children[0] is a FormSection whose first child is
	/// a ControlNode.
	/// </summary>
	[global::Android.App.ActivityAttribute(ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.KeyboardHidden | global::Android.Content.PM.ConfigChanges.Locale)]
	public class SettingsActivity : LocationActivity
	{
		private string caption;

		/// <summary>
		/// Kept for the Android runtime; the layout is built in OnCreate.
		/// </summary>
		[global::Android.Runtime.Preserve]
		public SettingsActivity()
		{
		}

		/// <summary>
		/// The configuration and title go to LocationActivity; a non-empty caption then replaces the
		/// screen title.
		/// </summary>
		public SettingsActivity(string configXml, string title, string caption, bool isDialog, int width, int height)
			: base(configXml, title)
		{
			if (!string.IsNullOrEmpty(caption))
			{
				ViewHelpers.SetActivityTitle(this, caption);
			}
			AddDefaultSection();
		}

		public SettingsActivity(string configXml, string title, string caption, bool isDialog, int width, int height, string densityCategory)
			: this(configXml, title, caption, isDialog, width, height)
		{
		}

		/// <summary>
		/// Started by intent, the screen reads what its starters write for the constructor's title
		/// and caption (ViewHelpers' Create*Intent, under 121782 and 116914), so they take the same
		/// places: the title before the base screen shows it, the caption over it in OnCreate.
		/// </summary>
		protected override void SetupLayout(global::System.Collections.Hashtable parameters)
		{
			base.SetupLayout(parameters);
			if (parameters != null)
			{
				BaseUrl = parameters[StringDecoder.DecodeString(121782)] as string ?? BaseUrl;
				caption = parameters[StringDecoder.DecodeString(116914)] as string;
			}
		}

		protected override void OnCreate(global::Android.OS.Bundle bundle)
		{
			base.OnCreate(bundle);
			if (!string.IsNullOrEmpty(caption))
			{
				ViewHelpers.SetActivityTitle(this, caption);
			}
			AddDefaultSection();
		}

		private void AddDefaultSection()
		{
			ContentHost = CreateTabBar();
			FormSection section = Bridge.AddChild((global::Android.Views.View)ContentHost, (System.Xml.XmlElement)null);
			section.AddChild(MenuItem2.Edit);
		}
	}
}
