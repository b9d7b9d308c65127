/*
 * An Android screen that reads its settings from XML, keeps lookup tables and a bitmap cache that
 * are created on first use, adds menu buttons to its page, and shows a status strip made of a
 * title and an image. The XML constructors load ConfigSource and then initialize. The
 * parameterless constructor does nothing, and initialization then runs in OnCreate after the
 * locale, the layout and the intent parameters are applied. Permission requests go through
 * Navigator.Export, and the first request builds the status strip inside Content. Status callbacks
 * report changes through UpdateStatus and ShowStatusToast, which log exceptions to the
 * application's data directory instead of rethrowing them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using App.Configuration;
using App.Files;
using Storage;
using Annotation;
using Transfers;

namespace App
{
	[global::Android.App.ActivityAttribute(ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.KeyboardHidden | global::Android.Content.PM.ConfigChanges.Locale)]
	public partial class LocationActivity : ActivityBase, global::Android.Locations.ILocationListener
	{
		protected XmlSettings ConfigSource;
		public HomeScreen Adapter;
		protected BannerLayout Drawer;
		protected global::Android.Widget.SearchView SearchBox;
		public System.Collections.ObjectModel.Collection<ThumbnailControl> Items;
		protected PageLayout Bridge;
		protected ItemHolder Loader;
		protected HostViewBase ContentHost;
		protected string BaseUrl;
		private bool isReady;
		public bool TrackingActive;
		protected bool ProgressVisible;
		protected Collection<ViewRenderer> Results;
		private bool selectionMode;
		/// <summary>
		/// Backing fields for the dictionary properties below; each stays null until its property
		/// is first read.
		/// </summary>
		private Dictionary<int, Collection<FileEntry>> pagesByIndex;
		private Dictionary<int, EntryList> entriesById;
		private Dictionary<string, Annotation.ItemInfo> entriesByKey;
		private Dictionary<int, Collection<object>> valuesByCode;
		private LinearLayout containerLayout;
		private global::Android.Widget.ProgressBar progressBar;
		private Annotation.StyledTextView titleView;
		private ActionButton imageView;
		protected global::Android.Locations.Location CurrentLocation;
		protected global::Android.Locations.LocationManager LocationService;
		protected string LocationProvider;
		protected bool LocationRequested;
		/// <summary>
		/// Delegate that stores the handlers of the Refreshed event.
		/// </summary>
		private System.EventHandler changed;
		protected bool Interactive;
		protected bool IsDownloading;
		protected const string RepeatCountKey = "SYSTEMRepeatCount";
		protected const string VatRateKey = "SYSTEMVATRate";
		public Result2 Preferences = new Result2();
		protected global::Android.Graphics.Rect Padding = new global::Android.Graphics.Rect(0, 0, 0, 0);
		private Dictionary<string, Bitmap> bitmapCache;
		public Hashtable ExtraData = new Hashtable();
		private DialogSettings state;
		private ButtonGrid requestHandle;
		LocationActivity hostActivity;
		protected TabNode ContextTarget;
		public Dictionary<TabNode, Collection<TabNode>> ChildrenByParent = new Dictionary<TabNode, Collection<TabNode>>();
		protected nornedex.Android.UI.TextBox ActiveTextBox;
		protected bool IsInputFocused = false;
		private Dictionary<int, Guid> CommandIds;
		private ViewHolder ContextHolder;
		private ViewGroup RootLayout = null;
		private int currentPage = 0;
		private int lastPage;
		private int feedbackMenuId;
		private Collection<ControlNode> pendingRequests;
		protected bool IsPaused = false;
		protected bool AllowEmptyPage;
		protected bool IsLoaded;
		protected MenuModel effectiveActivity;
		/// <summary>
		/// ConfigSource is assigned before InitializeActivity runs, so the configuration is already
		/// in place during that call.
		/// </summary>
		public LocationActivity (System.Xml.XmlDocument document)
		{
			ConfigSource = new XmlSettings(document);
			InitializeActivity();
		}

		/// <summary>
		/// Uses a null BaseUrl.
		/// </summary>
		public LocationActivity (string configXml)
			: this(
				configXml,
				null)
		{

		}
		public LocationActivity (string configXml, string baseUrl)
		{
			ConfigSource = new XmlSettings(configXml);
			BaseUrl = baseUrl;
			InitializeActivity();
		}

		/// <summary>
		/// Leaves ConfigSource and BaseUrl null, because the Android runtime creates the screen
		/// through this constructor and OnCreate does the setup. Preserve keeps the linker from
		/// removing the constructor.
		/// </summary>
		[global::Android.Runtime.Preserve]
		public LocationActivity ()
		{
		}

		/// <summary>
		/// Both values are in milliseconds: 120000 / 60000 = 2 minutes, and 600000 / 60000 = 10
		/// minutes. They are static and not readonly, so every instance shares them.
		/// </summary>
		static int shortTimeoutMs = 120000; // Two minutes
		static int locationMaxAgeMs = 600000; // Ten minutes

		/// <summary>
		/// The screen itself, for views that need it as their Android context.
		/// </summary>
		public LocationActivity MainActivity
		{
			get
			{
				return this;
			}
		}

		internal void SetSearchView (global::Android.Widget.SearchView searchView)
		{
			this.SearchBox = searchView;
		}





		public bool ShowProgress
		{
			get
			{
				return ProgressVisible;
			}
			set
			{
				ProgressVisible = value;
			}
		}



		public HostViewBase Content
		{
			get
			{
				return ContentHost;
			}
		}


		public bool SelectionMode
		{
			get
			{
				return selectionMode;
			}
			set
			{
				selectionMode = value;
			}
		}


		/// <summary>
		/// The getter creates the dictionary on first read. Setting the property to null therefore
		/// means the next read returns a new, empty dictionary rather than null.
		/// </summary>
		public Dictionary<int, Collection<FileEntry>> PagesByIndex
		{
			get
			{
				if (pagesByIndex == null)
				{
					pagesByIndex = new Dictionary<int, Collection<FileEntry>>();
				}
				return pagesByIndex;
			}
			set
			{
				pagesByIndex = value;
			}
		}


		public Dictionary<int, EntryList> CachedPages
		{
			get
			{
				if (entriesById == null)
				{
					entriesById = new Dictionary<int, EntryList>();
				}
				return entriesById;
			}
			set
			{
				entriesById = value;
			}
		}


		/// <summary>
		/// This one has no setter, so callers can only change the contents of the shared
		/// dictionary, never replace it.
		/// </summary>
		public Dictionary<string, Annotation.ItemInfo> EntriesByKey
		{
			get
			{
				if (entriesByKey == null)
				{
					entriesByKey = new Dictionary<string, Annotation.ItemInfo>();
				}
				return entriesByKey;
			}
		}


		public Dictionary<int, Collection<object>> ValuesByCode
		{
			get
			{
				if (valuesByCode == null)
				{
					valuesByCode = new Dictionary<int, Collection<object>>();
				}
				return valuesByCode;
			}
			set
			{
				valuesByCode = value;
			}
		}



		/// <summary>
		/// The title text is set first. Then Exited loads one image. Cancelled, Pending, Denied and
		/// Unavailable leave the current image as it is. Any other status loads the second image.
		/// Both files are read from the application's images directory. If this runs before the
		/// status strip exists, titleView is null, and the resulting NullReferenceException is
		/// logged, not thrown.
		/// </summary>
		public void UpdateStatus (string message, UiCallbackDispatcher status)
		{
			try
			{
				((TextView)titleView).Text = message;
				if (status.Status == ColumnKind.Exited)
				{
					ViewHelpers.SetBitmapImage(imageView, BitmapFactory.DecodeFile(System.IO.Path.Combine(nornedex.General.Utilities.Misc.GetImagesDirectory(), StringDecoder.DecodeString(143993)), new BitmapFactory.Options()));
				}
				else
				{
					if (status.Status != ColumnKind.Cancelled && status.Status != ColumnKind.Pending)
					{
						if (status.Status != ColumnKind.Denied && status.Status != ColumnKind.Unavailable)
						{
							ViewHelpers.SetBitmapImage(imageView, BitmapFactory.DecodeFile(System.IO.Path.Combine(nornedex.General.Utilities.Misc.GetImagesDirectory(), StringDecoder.DecodeString(107254)), new BitmapFactory.Options()));
						}
					}
				}
			}
			catch (Exception e)
			{
				nornedex.General.Utilities.Misc.WriteLog(nornedex.General.Forms.ConfiguredApplication.Instance.DataDirectory, StringDecoder.DecodeString(106897) + e.ToString());
			}
		}
		/// <summary>
		/// Acts only when the status is Exited and this instance is a WorkOrderActivity. In that
		/// case it refreshes the form before showing the short toast.
		/// </summary>
		public void ShowStatusToast (string message, UiCallbackDispatcher status)
		{
			try
			{
				if (status.Status == ColumnKind.Exited)
				{
					if (this is WorkOrderActivity)
					{
						((WorkOrderActivity)this).RefreshFormView();
						global::Android.Widget.Toast.MakeText(this, StringDecoder.DecodeString(144006), ToastLength.Short).Show();
					}
				}
			}
			catch (Exception e)
			{
				nornedex.General.Utilities.Misc.WriteLog(nornedex.General.Forms.ConfiguredApplication.Instance.DataDirectory, StringDecoder.DecodeString(106897) + e.ToString());
			}
		}

		/// <summary>
		/// The export is started before the status strip is built. The containerLayout null check
		/// makes the strip get built only once, so later requests reuse the same title and image
		/// views. The image is added to the container before the title, and the container is then
		/// added to Content.
		/// </summary>
		public void RequestPermissions (Collection<string> permissions, Collection<int> requestCodes, int requestCode)
		{
			Navigator.Export(nornedex.General.Forms.ConfiguredApplication.Instance.AppState, this, new SyncUpdateHandler(UpdateStatus), permissions, requestCodes, 0);
			if (containerLayout == null)
			{
				containerLayout = ViewHelpers.CreateLinearLayout(this, StringDecoder.DecodeString(144051));
				titleView = ViewHelpers.CreateViewContext(this);
				imageView = ViewHelpers.CreateContextHolder(this);
				ViewHelpers.ConfigureTab(imageView, containerLayout);
				ViewHelpers.ConfigureTab((View)titleView, containerLayout);
				ViewHelpers.ConfigureTab(containerLayout, Content);
			}
		}

		public void RequestPermission (int permissionCode, int requestCode)
		{
			RequestPermission(permissionCode, requestCode, new SyncUpdateHandler(UpdateStatus));
		}
		/// <summary>
		/// Same as RequestPermissions, but with a single permission code and a callback chosen by
		/// the caller. The two-argument overload supplies UpdateStatus as that callback.
		/// </summary>
		public void RequestPermission (int permissionCode, int requestCode, SyncUpdateHandler callback)
		{
			Navigator.Export(nornedex.General.Forms.ConfiguredApplication.Instance.AppState, this, callback, StringDecoder.DecodeString(102891), permissionCode, 0);
			if (containerLayout == null)
			{
				containerLayout = ViewHelpers.CreateLinearLayout(this, StringDecoder.DecodeString(144051));
				titleView = ViewHelpers.CreateViewContext(this);
				imageView = ViewHelpers.CreateContextHolder(this);
				ViewHelpers.ConfigureTab(imageView, containerLayout);
				ViewHelpers.ConfigureTab((View)titleView, containerLayout);
				ViewHelpers.ConfigureTab(containerLayout, Content);
			}
		}
		public ViewGroup ContentContainer
		{
			get
			{
				return RootLayout;
			}
		}

		/// <summary>
		/// Raised after a configuration change (a rotation) has reached the screen.
		/// </summary>
		public event System.EventHandler ConfigurationChanged;

		/// <summary>
		/// The add and remove accessors combine handlers into the private changed delegate and
		/// remove them from it, following normal delegate rules.
		/// </summary>
		public event System.EventHandler Refreshed
		{
			add
			{
				changed += value;
			}
			remove
			{
				changed -= value;
			}
		}

		/// <summary>
		/// Shared cache of decoded bitmaps, keyed by string and created on first read.
		/// </summary>
		public Dictionary<string, Bitmap> BitmapCache
		{
			get
			{
				if (bitmapCache == null)
				{
					bitmapCache = new Dictionary<string, Bitmap>();
				}
				return bitmapCache;
			}
		}
		public DialogSettings DialogInfo
		{
			get
			{
				return state;
			}
			set
			{
				state = value;
			}
		}
		public ButtonGrid Request
		{
			get
			{
				return requestHandle;
			}
			set
			{
				requestHandle = value;
			}
		}


		/// <summary>
		/// Registers a button with a fixed caption that calls OnDialogDismissed, with no tag or
		/// icon, and with SwitchState.Off.
		/// </summary>
		public void RegisterLocationHandler ()
		{
			RegisterEvent(StringDecoder.DecodeString(144068), new System.EventHandler(OnDialogDismissed));
		}
		/// <summary>
		/// Each shorter overload fills in its defaults, which are a null tag, a null icon and
		/// SwitchState.Off, and then calls the five-argument version.
		/// </summary>
		public void RegisterEvent (string caption, System.EventHandler handler)
		{
			RegisterEvent(caption, handler, null);
		}
		public void RegisterEvent (string caption, System.EventHandler handler, string icon)
		{
			RegisterEvent(caption, handler, null, icon, SwitchState.Off);
		}
		public void RegisterEvent (string caption, System.EventHandler handler, string icon, SwitchState switchState)
		{
			RegisterEvent(caption, handler, null, icon, switchState);
		}
		public void RegisterEvent (string caption, System.EventHandler handler, object tag, string icon, SwitchState switchState)
		{
			if (Bridge != null)
			{
				ControlNode node = null;
				// A node is created only when the page has at least one child and the screen is
				// not one of the two tabbed types. The first child is cast to FormSection, so a
				// first child of any other type throws InvalidCastException.
				if (Bridge.Children.Count > 0 && !(this is TabbedActivity) && !(this is TabbedActivity2))
				{
					node = ((FormSection)Bridge.Children[0]).AddChild(MenuItem2.File);
				}
				// The element is fetched and its caption is set even when no node was created. In
				// that case nothing further uses it in this method.
				System.Xml.XmlElement element = GetConfigElement(StringDecoder.DecodeString(90966));
				element.SetAttribute(StringDecoder.DecodeString(68316), caption);
				// A null or empty icon leaves the icon attribute off the element entirely.
				if (!string.IsNullOrEmpty(icon))
				{
					element.SetAttribute(StringDecoder.DecodeString(124042), icon);
				}
				// AddButtonElement is called only when the check above produced a node, so a
				// page with no sections or a tabbed screen adds no button.
				if (node != null)
				{
					// requestHandle is overwritten on every successful call, so Request always
					// refers to the most recently added button.
					requestHandle = node.AddButtonElement(element, handler, tag, switchState);
				}
			}
		}


		/// <summary>
		/// Returns null when the XPath matches nothing, or when the match is not an element,
		/// because of the as cast.
		/// </summary>
		public System.Xml.XmlElement SelectElement (string xpath)
		{
			return ConfigSource.Document.SelectSingleNode(xpath) as XmlElement;
		}
		/// <summary>
		/// Reads a value through XmlSettings rather than through the raw document.
		/// </summary>
		public string SelectValue (string xpath)
		{
			return ConfigSource.GetSetting(xpath);
		}


		/// <summary>
		/// Only writes the caption to the log under a fixed key. The screen's title itself is not
		/// changed here.
		/// </summary>
		public void SetTitleText (string caption)
		{
			ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), caption);
		}

		public void SetProperty (string key, string caption)
		{
			ViewHelpers.LogInfo(key, caption);
		}

		/// <summary>
		/// Order matters here. The locale is updated and the activity transition is suppressed
		/// before base.OnCreate. The layout is then built from the intent parameters before
		/// InitializeActivity, and the user session is refreshed before subscribing to the
		/// application's StateChanged event.
		/// </summary>
		protected override void OnCreate (global::Android.OS.Bundle bundle)
		{
			// Logs the screen's type, Title and Caption, joined by a separator, when creation
			// starts.
			SetProperty(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(144077) + this.ToString() + StringDecoder.DecodeString(5396) + this.Title + StringDecoder.DecodeString(5396) + base.Caption);


			nornedex.General.Forms.ConfiguredApplication.Instance.UpdateLocale(this);
			ViewHelpers.SuppressActivityTransition(this);
			base.OnCreate(bundle);
			bool be = this.SupportRequestWindowFeature(8);
			SetupLayout(ViewHelpers.GetIntentParameters(this));
			InitializeActivity();
			nornedex.General.Forms.ConfiguredApplication.theApp.RefreshUserSession();
			// SubscribeLocationEvents will run on each later StateChanged event raised by the
			// application.
			nornedex.General.Forms.ConfiguredApplication.theApp.StateChanged += SubscribeLocationEvents;
		}


	}

}
