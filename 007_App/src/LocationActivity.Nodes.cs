/*
 * Menu commands, a feedback email, layout diagnostics, activity setup and refreshing of dependent
 * fields for the location screen. InitializeActivity builds Bridge, a PageLayout, from the
 * configuration document. RebuildTabs and FindNodeForView both walk Bridge's sections, so they
 * rely on Bridge having been built first. A click resolves the clicked view to its TabNode and
 * passes it to UpdateRowsForNode. That method resets dependents recursively and collects their
 * ControlNodes in the shared pendingRequests list, which only the outermost call applies.
 * SendFeedbackEmail attaches the newest data files and reports success or the error.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Mail;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using Android.Locations;
using Android.Views;
using Annotation;
namespace App
{
	public partial class LocationActivity : ActivityBase, ILocationListener
	{
		/// <summary>
		/// Shows a dialog with a fixed decoded message and ignores sender and args.
		/// </summary>
		protected virtual void OnDataReset(object sender, EventArgs args)
		{
			ShowDialog(StringDecoder.DecodeString(147254));
		}

		/// <summary>Handle options menu selection.</summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// A null item is reported as handled without doing anything.
			if (item == null)
				return true;
			// Item ids below the adapter menu's item count are used as indexes into it. With 3
			// items, ids 0 to 2 run that item's Execute with a null argument, so lastPage and
			// feedbackMenuId are only reached when they are at or above that count or there is no
			// adapter menu.
			if (Adapter != null && Adapter.Menu != null && item.ItemId < Adapter.Menu.Items.Count)
			{
				Adapter.Menu.Items[item.ItemId].Execute(null);
				return true;
			}
			// Both branches pass the same three decoded arguments; only the email kind differs.
			if (item.ItemId == lastPage)
				ConfiguredApplication.Instance.SendDirectoryEmails(StringDecoder.DecodeString(135093), StringDecoder.DecodeString(135150), StringDecoder.DecodeString(135165));
			else if (item.ItemId == feedbackMenuId)
				ConfiguredApplication.Instance.SendDatabaseEmails(StringDecoder.DecodeString(135093), StringDecoder.DecodeString(135150), StringDecoder.DecodeString(135165));
			// Every item, matched or not, is reported as handled.
			return true;
		}

		/// <summary>Sends the most recent data files by email together with device information.</summary>
		public void SendFeedbackEmail()
		{
			// Uses an SSL client with credentials from HostCredentialProvider instead of default
			// credentials; the timeout is in milliseconds, so 100000 is 100 seconds.
			SmtpClient client = new SmtpClient(StringDecoder.DecodeString(7343));
			client.UseDefaultCredentials = false;
			client.EnableSsl = true;
			client.Credentials = new HostCredentialProvider();
			client.Timeout = 100000;
			// This assignment sets the security protocol for the whole process, not just this
			// client.
			System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

			// The first entry of Addresses is used, so the list must not be empty. A decoded
			// fallback stands in for the user name when no user is signed in.
			string messageBody = string.Format(StringDecoder.DecodeString(147315),
				ConfiguredApplication.theApp.CurrentUser != null ? ConfiguredApplication.theApp.CurrentUser.Username : StringDecoder.DecodeString(7606),
				ConfiguredApplication.theApp.Addresses[0], ConfiguredApplication.theApp.AppVersion);
			// Appends the Android codename, SDK level, release and the package's version code to
			// the formatted body.
			messageBody = messageBody + StringDecoder.DecodeString(5396) + Android.OS.Build.VERSION.Codename;
			messageBody = messageBody + StringDecoder.DecodeString(3961) + Android.OS.Build.VERSION.Sdk;
			messageBody = messageBody + StringDecoder.DecodeString(3961) + Android.OS.Build.VERSION.Release;
			messageBody = messageBody + StringDecoder.DecodeString(3964) + ConfiguredApplication.theApp.Context.PackageManager.GetPackageInfo(ConfiguredApplication.theApp.Context.PackageName, 0).VersionCode.ToString();
			string mailDomain = StringDecoder.DecodeString(7633);

			// Sender and recipient share mailDomain; disposing the message also disposes its
			// attachments.
			using (MailMessage message = new MailMessage(StringDecoder.DecodeString(7670) + mailDomain, StringDecoder.DecodeString(7699) + mailDomain,
				messageBody, StringDecoder.DecodeString(147366)))
			{
				message.IsBodyHtml = false;
				// The directory comes from GetAppDataDirectoryChecked with true, with a separator
				// appended before listing.
				string[] filesInDir = System.IO.Directory.GetFiles(Misc.GetAppDataDirectoryChecked(ConfiguredApplication.Instance.DataDirectory, true) + System.IO.Path.DirectorySeparatorChar);
				// After sorting, the loop indexes from the end, so it walks the paths in
				// descending order and attaches at most 100. With 150 files it attaches indexes
				// 149 down to 50.
				Array.Sort(filesInDir);
				string fileContents = "";
				for (int i = 0; i < filesInDir.Length && i < 100; i++)
				{
					message.Attachments.Add(new System.Net.Mail.Attachment(filesInDir[filesInDir.Length - 1 - i]));
					// Only the first attached file whose path contains the decoded marker is read,
					// as ASCII. A read failure leaves fileContents empty, so a later matching file
					// is tried instead. The text is used only in the error message.
					if (string.IsNullOrEmpty(fileContents))
					{
						if (filesInDir[filesInDir.Length - 1 - i].Contains(StringDecoder.DecodeString(147403)))
						{
							try
							{
								byte[] bytes = FileHelper.ReadAllBytes(filesInDir[filesInDir.Length - 1 - i]);
								fileContents = System.Text.Encoding.ASCII.GetString(bytes);
							}
							catch { }
						}
					}
				}
				try
				{
					// Success shows a resource string. Failure shows the number of files listed,
					// which can exceed the 100 attached, followed by the exception text and the
					// captured file contents.
					client.Send(message);
					ConfiguredApplication.ShowMessage(ConfiguredApplication.Instance.GetResourceString(2131427455));
				}
				catch (System.Exception error)
				{
					ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(3824) + filesInDir.Length.ToString() + StringDecoder.DecodeString(3881) + error.ToString()
						+ StringDecoder.DecodeString(3888) + fileContents);
				}
			}
		}

		/// <summary>
		/// Starts from the loader's tab host view when a loader exists, otherwise from ContentHost.
		/// Nothing is written when the chosen view is null.
		/// </summary>
		public void DumpLayoutTree()
		{
			View viewControl = ContentHost;
			if (Loader != null)
				viewControl = Loader.TabHostView;
			if (viewControl != null)
				WriteViewTree(viewControl, 0);
		}

		/// <summary>Writes a description of the view and its child views.</summary>
		private void WriteViewTree(View view, int depth)
		{
			if (view == null)
				return;
			// One line per view is built: indentation repeated depth times, the view, then its
			// layout details.
			string s = "";
			for (int i = 0; i < depth; i++)
			{
				s += StringDecoder.DecodeString(121565);
			}
			s = s + StringDecoder.DecodeString(147414) + view.ToString();
			if (view.LayoutParameters != null)
			{
				s = s + StringDecoder.DecodeString(5396) + view.LayoutParameters.ToString() + StringDecoder.DecodeString(147427);
				// WrapContent and MatchParent are written as named labels; any other width or
				// height is written as its pixel number.
				switch (view.LayoutParameters.Width)
				{
					case ViewGroup.LayoutParams.WrapContent:
						s = s + StringDecoder.DecodeString(147465);
						break;
					case ViewGroup.LayoutParams.MatchParent:
						s = s + StringDecoder.DecodeString(147444);
						break;
					default:
						s = s + view.LayoutParameters.Width.ToString();
						break;
				}
				s = s + StringDecoder.DecodeString(147488);
				switch (view.LayoutParameters.Height)
				{
					case ViewGroup.LayoutParams.WrapContent:
						s = s + StringDecoder.DecodeString(147465);
						break;
					case ViewGroup.LayoutParams.MatchParent:
						s = s + StringDecoder.DecodeString(147444);
						break;
					default:
						s = s + view.LayoutParameters.Height.ToString();
						break;
				}
			}
			if (view is Android.Widget.TextView)
				s = s + StringDecoder.DecodeString(147507) + ((Android.Widget.TextView)view).Text;
			// Measured size and actual size are written as separate pairs.
			s = s + StringDecoder.DecodeString(147522) + view.MeasuredWidth.ToString() + StringDecoder.DecodeString(5396)
				+ view.MeasuredHeight.ToString();
			s = s + StringDecoder.DecodeString(147571) + view.Width.ToString() + StringDecoder.DecodeString(5396)
				+ view.Height.ToString();
			// Padding is formatted in top, left, bottom, right order.
			s += string.Format(StringDecoder.DecodeString(147602), view.PaddingTop, view.PaddingLeft, view.PaddingBottom, view.PaddingRight);
			// Each view's line replaces the title text, so after the walk the title shows the line
			// of the last view visited.
			SetTitleText(s);
			if (view is ViewGroup)
			{
				ViewGroup viewGroup = (ViewGroup)view;
				if (viewGroup is Android.Widget.LinearLayout)
					s += ((Android.Widget.LinearLayout)viewGroup).Orientation.ToString();
				// Children are visited depth-first, one indentation level deeper.
				for (int i = 0; i < viewGroup.ChildCount; i++)
				{
					WriteViewTree(viewGroup.GetChildAt(i), depth + 1);
				}
			}
		}

		private void InitializeActivity()
		{
			// The activity is registered as the pending form before the configuration check, so
			// this happens even when nothing is built.
			ConfiguredApplication.theApp.PendingForm = this;
			// A missing configuration is logged and nothing is built from it.
			if (ConfigSource == null)
			{
				ViewHelpers.LogInfo(StringDecoder.DecodeString(147661));
				return;
			}
			// Item states are cleared before the page layout is built from the document's root
			// element.
			ConfiguredApplication.Instance.ItemStates = null;
			Bridge = new PageLayout(this, ConfigSource.Document.DocumentElement);
			// The title is BaseUrl when it is non-empty, otherwise a configuration value that
			// defaults to the app setting value.
			ViewHelpers.SetActivityTitle((Android.App.Activity)this, !string.IsNullOrEmpty(BaseUrl) ? BaseUrl : ConfigSource.GetValueOrDefault(StringDecoder.DecodeString(147770), ConfiguredApplication.Instance.AppSettingValue));
			string applicationBackground = GetString2(StringDecoder.DecodeString(147793));
			if (!string.IsNullOrEmpty(applicationBackground))
			{
				// Android's ParseColor throws on a string it cannot parse; the parsed colour goes
				// to SetBackgroundColorIfEmpty only when ContentContainer exists.
				int backgroundColour = (int)Android.Graphics.Color.ParseColor(applicationBackground);
				if (ContentContainer != null)
					ViewHelpers.SetBackgroundColorIfEmpty(ContentContainer, new Android.Graphics.Color(backgroundColour));
			}
			string statusBarColour = ConfiguredApplication.theApp.GetString(StringDecoder.DecodeString(147840));
			if (!string.IsNullOrEmpty(statusBarColour))
			{
				// Only one decoded setting value has an effect: the parent of the window view with
				// this id turns orange. Any other non-empty value changes nothing.
				if (statusBarColour == StringDecoder.DecodeString(147863))
				{
					View layout = this.Window.FindViewById(0x01020016);
					if (layout != null)
					{
						IViewParent parent = layout.Parent;
						if ((parent != null) && (parent is View))
						{
							((View)parent).SetBackgroundColor(Android.Graphics.Color.Orange);
						}
					}
				}
			}
			// The app context is switched to this activity. Custom tab events are routed to
			// OnCustomEvent and activity events to RebuildTabs.
			ConfiguredApplication.theApp.Context = this;
			ViewHelpers.AttachActivityArgsHandler(this, new TabChangeHandler(OnCustomEvent));
			ViewHelpers.AttachActivityEventHandler(this, new System.EventHandler(RebuildTabs));
			ViewHelpers.DoNothingSecond();
		}

		private void OnHostDestroyed(object sender, System.EventArgs args)
		{
			// Hides the host activity, if there is one, when the host is destroyed.
			if (hostActivity != null)
				ViewHelpers.HideActivity(hostActivity);
		}
		
		/// <summary>Invoked when window has been resized.</summary>
		public void OnResize()
		{
			// Forces a rebuild with no sender or arguments.
			RebuildTabs(null, null);
		}
		
		/// <summary>Invoked when window has been resized or when user modifies app parameters.</summary>
		protected void RebuildTabs(object sender, System.EventArgs args)
		{
			// isReady is true only while sections are being arranged, so a nested call made during
			// Arrange returns at once.
			if (isReady)
				return;
			// Only the activity that is the app's current context rebuilds, and only when
			// PopupBounds differs from the stored Padding.
			if (this == App.Context)
			{
				if (!ViewHelpers.HaveSameSize(PopupBounds, Padding))
				{
					if (this is SettingsActivity || base.MainLayout != null)
					{
						Dimensions e = ViewHelpers.GetSize(this);
						int titleBarHeight = e.Height;
						Collection<ConfigurableNode> mps = Bridge.Children;
						FormSection activeMagicParent = null;

						isReady = true;
						// Padding takes the new bounds first, so a repeated call with the same
						// bounds does nothing.
						Padding = PopupBounds;
						// Every child of Bridge must be a FormSection, or the loop cast throws.
						// Only loaded sections are unloaded and arranged again.
						foreach (FormSection mp in mps)
						{
							if (mp.IsLoaded)
							{
								mp.UnloadChildren();
								if (mp != activeMagicParent)
									mp.Arrange();
								else
									mp.Arrange(null, Loader);
							}
						}
						isReady = false;
					}
				}
			}
		}

		protected HostViewBase CreateTabBar()
		{
			// Creates a radio layout on Root and links it to ContentContainer. Auto-scroll is
			// turned off and the layout is sized to the activity's full size.
			HostViewBase scrollViewMagicParent = ViewHelpers.CreateRadioLayout(Root);
			ViewHelpers.ConfigureTab(scrollViewMagicParent, ContentContainer);
			scrollViewMagicParent.AutoScroll = false;
			Dimensions e = ViewHelpers.GetSize(this);
			ViewHelpers.SetSize(scrollViewMagicParent, e.Width, e.Height);
			return scrollViewMagicParent;
		}

		private Android.Widget.TabHost.TabSpec GetCurrentTabSpec()
		{
			// Requires Loader; the current tab index from the loader selects its tab spec.
			return Loader.TabSpecs[ViewHelpers.GetCurrentTab(Loader)];
		}

		public bool IsInteractive
		{
			get { return Interactive; }
			set { Interactive = value; }
		}

		/// <summary>
		/// A new element of the configuration's document, not yet in it, for the caller to set up
		/// as a field, button or binding.
		/// </summary>
		public System.Xml.XmlElement GetConfigElement(string name)
		{
			return ConfigSource.CreateElement(name);
		}

		public ConfiguredApplication App
		{
			get { return ConfiguredApplication.theApp; }
		}

		/// <summary>
		/// Gets MS definition by name.
		/// </summary>
		public TabNode FindNodeByKey(string key)
		{
			// The lookup is delegated directly to FindField.
			return FindField(key);
		}

		/// <summary>
		/// Gets MS definition by control.
		/// </summary>
		public TabNode FindNodeForView(View view)
		{
			// Walks three levels, Bridge sections, their ControlNodes, then their TabNodes, and
			// returns the first TabNode whose ContainsView is true. Each cast requires that type;
			// null is returned when no node holds the view.
			foreach (ConfigurableNode mp in Bridge.Children)
			{
				FormSection activeMagicParent = (FormSection)mp;
				foreach (ConfigurableNode ma in activeMagicParent.Children)
				{
					foreach (ConfigurableNode m in
						((ControlNode)ma).Children)
					{
						TabNode lbl = (TabNode)m;
						if (lbl.ContainsView(view))
							return lbl;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Event handler that refreshes the views depending on the sender's node.
		/// </summary>
		public void OnViewClicked(object sender, EventArgs args)
		{
			// The sender must be a View. When no node is found, null is passed on and only the
			// empty pending list is applied.
			TabNode magicViewElement = FindNodeForView((View)sender);
			UpdateRowsForNode(magicViewElement, true);
		}

		/// <summary>
		/// Refreshes all views which depend on the given node.
		/// </summary>
		public void UpdateRowsForNode(TabNode node, bool isRoot)
		{
			// The root call starts a fresh pending list; recursive calls share and add to it.
			if (isRoot)
				pendingRequests = new Collection<ControlNode>();
			if (node != null && ChildrenByParent != null)
			{
				Collection<TabNode> dependencies = null;
				if (node.Context.ChildrenByParent.TryGetValue(node, out dependencies))
				{
					foreach (TabNode d in dependencies)
					{
						bool clearAddedBorders = false;
						// Combo hosts are reset, and list selectors also refresh their display
						// when the decoded bool attribute is true (default false). Pickers,
						// lookups and scribbles are refreshed and marked for reordering.
						if (d is IComboHost)
						{
							((IComboHost)d).Reset();
							if (d is ListSelectorField && d.GetBoolAttribute(StringDecoder.DecodeString(135428), false))
								((ListSelectorField)d).RefreshDisplay();
						}
						else if (d is ItemPickerView)
						{
							((ItemPickerView)d).Refresh(false);
							clearAddedBorders = true;
						}
						else if (d is LookupView)
						{
							((LookupView)d).Refresh(false);
							clearAddedBorders = true;
						}
						else if (d is ScribbleElement)
						{
							((ScribbleElement)d).UpdateSelection(false, -1);
							clearAddedBorders = true;
						}
						// Recursing before queuing lets deeper dependents join the pending list
						// first.
						UpdateRowsForNode(d, false);
						if (clearAddedBorders)
						{
							// For each queued node in the same configuration, positions in
							// Configuration.Children are compared. If this node is already queued,
							// or a node at an earlier position is found first, this node is not
							// added. Otherwise the last queued node at a later position seen is
							// removed and this one is added. Queued at 5, this at 2: 5 is removed
							// and 2 added. Queued at 5, this at 7: 7 is not added.
							ControlNode madSuper = d.Item;
							int thisPosition = madSuper.Configuration.Children.IndexOf(madSuper);
							ControlNode lessSuper = null;
							bool addMad = true;
							foreach (ControlNode mad in pendingRequests)
							{
								if (mad == madSuper)
								{
									addMad = false;
									break;
								}
								int madPosition = mad.Configuration.Children.IndexOf(mad);
								if (mad.Configuration == madSuper.Configuration)
								{
									if (madPosition > thisPosition)
										lessSuper = mad;
									else if (madPosition < thisPosition)
									{
										addMad = false;
										break;
									}
								}
							}
							if (lessSuper != null)
								pendingRequests.Remove(lessSuper);
							if (addMad)
								pendingRequests.Add(madSuper);
						}
					}
				}
			}
			if (isRoot)
			{
				// The outermost call moves each queued node with its configuration's MoveBefore,
				// then invalidates that configuration's container view.
				foreach (ControlNode mad in pendingRequests)
				{
					ControlNode removeMAD = mad;
					removeMAD.Configuration.MoveBefore(removeMAD);
					removeMAD.Configuration.ContainerView.Invalidate();
				}
				pendingRequests = new Collection<ControlNode>();
			}
		}

		/// <summary>
		/// Returns DateTime from control with certain field name.
		/// </summary>
		public DateTime GetTimestamp(string fieldName)
		{
			// The cast throws if the named field exists but is not a DatePickerField. A missing
			// field gives DateTime.MinValue.
			DatePickerField lblDate = (DatePickerField)FindField(fieldName);
			if (lblDate != null)
				return lblDate.GetDateValue();
			return DateTime.MinValue;
		}
	}
}
