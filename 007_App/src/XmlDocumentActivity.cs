/*
 * An abstract Android activity that shows one form page whose data lives in an XML working
 * document owned by a FormXmlProcessor. SetCurrentProjectElement, run from the processor
 * constructor and from OnCreate, picks that processor from the application's sub-document handler
 * and builds the section filter, the title, an optional open-session prompt and the page settings.
 * Field values flow from the form sections (Bridge) into the working document through
 * PrepareXmlDocument, which saving, importing, navigation and pausing all call before they read
 * the document. A successful TryLoadDocument sets bDocumentSaved, which makes the later
 * PersistDocument on pause skip its save. The activity also serves templates, conditions and
 * result queries by forwarding to DocumentHandler, and routes results from other activities back
 * to the field that started them.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;

using Plugin.NFC;

using nornedex.General.Forms;
using nornedex.General.Utilities;
using App.Configuration;
using Storage;

#endregion

namespace App
{
	/// <summary>
	/// These configuration changes are handled without recreating the activity, so rotation,
	/// resizing, keyboard or locale changes keep the loaded form and working document. The intent
	/// filter lets NDEF tags of the given MIME type start this activity.
	/// </summary>
	[Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden | ConfigChanges.Locale)]
	[IntentFilter(new[] { "android.nfc.action.NDEF_DISCOVERED" }, Categories = new[] { "android.intent.category.DEFAULT" }, DataMimeType = "application/com.ralrania-software.fas")]
	public abstract class XmlDocumentActivity : LocationActivity, IRefreshable, IValueSource, IResultDocument, IConditionSource
	{
		#region Protected / private data members

		// Path into the configuration document that selects the current page element; PageName and
		// GetPageAttribute both cast its result, so it must select an element.
		protected string PagePath;
		// The page's element inside the working document. PrepareXmlDocument swaps it for a
		// rebuilt one in place, so the document keeps one element per page instead of accumulating
		// copies.
		protected XmlElement PageElement;
		// Processor that owns the configuration and working document; it stays null until
		// SetCurrentProjectElement runs, which is why several members check it first.
		protected FormXmlProcessor DocumentHandler;
		// The filter applied to the form sections.
		private ItemFilter state;
		// The dictionary of key value pairs that are specified in the settings of the form.
		private Dictionary<string, string> pageDisplayerParameters;

		// A boolean that is set to true when the form was cancelled after the document was saved.
		private bool bCancelled;
		// A boolean that is set to true when the user acknowledges a message.
		private bool bMessageAcknowledged;
		protected bool IsInitialized;
		// A boolean that is set to true when the document has been saved. This makes the OnPause method skip the save process.
		private bool bDocumentSaved;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="App.XmlDocumentActivity"/> class.
		/// </summary>
		public XmlDocumentActivity(FormXmlProcessor cProcessor) : base(cProcessor.Configuration)
		{
			// Initializes right away with the processor's current record; passing false means no
			// record is taken from the handler.
			SetCurrentProjectElement(false);
		}

		/// <summary>
		/// Need this constructor, so that app does not crash when restarting after memory clearance.
		/// </summary>
		[Preserve]
		public XmlDocumentActivity()
		{
		}
		#endregion

		/// <summary>
		/// Resolves the specified text.
		/// </summary>
		/// <param name="sFieldRuleActions">Text to resolve.</param>
		/// <param name="iRecursionDepth">Recursion depth.</param>
		public string FormatText(string sFieldRuleActions, int iRecursionDepth)
		{
			// The depth is stored on the processor before expansion, so it applies to the
			// FormatText call that follows.
			if (DocumentHandler != null)
			{
				DocumentHandler.SetDepth(iRecursionDepth);
			}
			return FormatText(sFieldRuleActions);
		}
		/// <summary>
		/// Resolves the specified text.
		/// </summary>
		/// <param name="sFieldRuleActions">Text to resolve.</param>
		public string FormatText(string sFieldRuleActions)
		{
			if (DocumentHandler != null)
			{
				return DocumentHandler.ExpandTemplate(sFieldRuleActions, null, this, null);
			}
			// With no processor the result is an empty string rather than null, so callers can
			// concatenate it.
			return "";
		}

		/// <summary>
		/// Gets or sets the filter of the form sections.
		/// </summary>
		/// <value>The state.</value>
		public ItemFilter State
		{
			get
			{
				return this.state;
			}
			set
			{
				// Setting the filter here does not reapply it to the sections; ApplyState does
				// both.
				this.state = value;
			}
		}
		/// <summary>
		/// Gets or sets the settings of the form.
		/// </summary>
		/// <value>The settings.</value>
		public Dictionary<string, string> Settings
		{
			get
			{
				return pageDisplayerParameters;
			}
			set
			{
				// SetCurrentProjectElement replaces this dictionary with a freshly parsed one each
				// time it runs.
				pageDisplayerParameters = value;
			}
		}
		/// <summary>
		/// Called when the refresh action was selected.
		/// </summary>
		/// <param name="o">O.</param>
		/// <param name="e">E.</param>
		protected void HandleRefresh(object o, EventArgs e)
		{
			ToggleAndRefresh();
		}

		/// <summary>
		/// Toggles the update state and redraws the form.
		/// </summary>
		public void ToggleAndRefresh()
		{
			// Flips the update mode and notifies the root with no item, so the whole form redraws;
			// calling it twice restores the original mode.
			IsUpdating = !IsUpdating;
			Root.NotifyChanged(null, 0);
		}

		/// <summary>
		/// Adds the refresh action and shows a reminder for it a limited number of times per form.
		/// </summary>
		protected void ShowUsageReminder()
		{
			// The refresh menu item and its reminder are offered only when the configuration has
			// at least one matching node.
			if (ConfigSource.Document.SelectNodes(StringDecoder.DecodeString(114761)).Count > 0)
			{
				Adapter.AddMenuItem(StringDecoder.DecodeString(114774), new EventHandler(HandleRefresh));
				if ((HandlerContext != null) && (HandlerContext.Configuration != null))
				{
					// The reminder counter is kept in the application store under a key built from
					// the form index, so it survives closing the form and each form counts
					// separately.
					int iFormId = HandlerContext.Configuration.Index;
					string sKey = StringDecoder.DecodeString(114783) + iFormId.ToString();
					int iMaxReminders = 3;
					int iCount = ConfiguredApplication.Instance.Store.GetIntValue(sKey);
					// With a limit of 3, stored counts 0, 1 and 2 show the toast and are raised to
					// 1, 2 and 3; from 3 on only the menu item is added.
					if (iCount < iMaxReminders)
					{
						Toast.MakeText(this, StringDecoder.DecodeString(114808), ToastLength.Short).Show();
						ConfiguredApplication.Instance.Store.SetIntValue(sKey, iCount + 1);
					}
				}
			}
		}

		/// <summary>
		/// Gets the name of the current page.
		/// </summary>
		private string PageName
		{
			get
			{
				// Requires that PagePath selects an element, since the cast result is used
				// directly.
				return ((XmlElement)ConfigSource.Document.SelectSingleNode(PagePath)).GetAttribute(StringDecoder.DecodeString(63451));
			}
		}

		/// <summary>
		/// Sets the current project element and initializes the form.
		/// </summary>
		/// <param name="ShowAsCurrentProject">Restore the current project.</param>
		private void SetCurrentProjectElement(bool ShowAsCurrentProject)
		{
			// The current record is used by default; on restore (OnCreate with a saved bundle)
			// TakeRecord below replaces it.
			DocumentHandler = ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler.CurrentRecord;
			if (ShowAsCurrentProject)
			{
				DocumentHandler = ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler.TakeRecord();
			}
			// The page path comes from the processor, so PageName and GetPageAttribute depend on
			// this assignment.
			PagePath = DocumentHandler.DefaultTitle;
			// Waits on the shared configuration mutex before the filter and title are read from
			// the configuration.
			bool bSignalled = ConfiguredApplication.Instance.ConfigMutex.WaitOne();
			// The filter exists before any section is shown or ApplyFilter runs.
			CreateItemFilter();
			XmlElement xTitleElement = (XmlElement)DocumentHandler.Configuration.SelectSingleNode(StringDecoder.DecodeString(114855));
			// The title text is read from an attribute of the configuration's title element, with
			// an empty string as default.
			ViewHelpers.SetActivityTitle(this, XmlHelper.GetAttributeText(xTitleElement, StringDecoder.DecodeString(73249), "", ConfiguredApplication.Instance.AppSettingValue));

			// Only an existing working document has a page element to find; otherwise PageElement
			// stays as it was and PrepareXmlDocument later appends a new one.
			if (DocumentHandler.WorkingDocument != null)
			{
				PageElement = (XmlElement)DocumentHandler.WorkingDocument.SelectSingleNode(StringDecoder.DecodeString(114888) + PageName);
				// The open-session prompt appears only when there is at least one session and no
				// document override is active.
				int iSessions = DocumentHandler.GetSessionState();
				if ((iSessions > 0) && !ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler.HasDocumentOverride)
				{
					string sMessage = ConfiguredApplication.Instance.GetResourceString(2131427554);
					// Singular and plural texts differ: for 3 sessions the message gets the count
					// "3" and the plural pieces, while for 1 it gets the singular piece and no
					// number.
					if (iSessions != 1)
					{
						sMessage = sMessage + iSessions.ToString() + ConfiguredApplication.Instance.GetResourceString(2131427582);
					}
					else
					{
						sMessage += ConfiguredApplication.Instance.GetResourceString(2131427580);
					}
					sMessage += string.Format(ConfiguredApplication.Instance.GetResourceString(2131427585),
						iSessions == 1 ? ConfiguredApplication.Instance.GetResourceString(2131427569) : ConfiguredApplication.Instance.GetResourceString(2131427570),
						iSessions == 1 ? ConfiguredApplication.Instance.GetResourceString(2131427573) : ConfiguredApplication.Instance.GetResourceString(2131427586));
					// The answer is handled by OnSessionPromptClicked, which either loads or
					// closes the session.
					ConfiguredApplication.ShowMessage(sMessage, Caption, DialogTheme.YesNo, DialogKind.Question, DialogOptions.Button1, new EventHandler<DialogClickEventArgs>(OnSessionPromptClicked));
				}
			}

			// The settings text is parsed into key/value pairs, which Settings exposes afterwards.
			string sSettings = ResolveAssetPath(SchemaConstants.SettingText05);
			pageDisplayerParameters = new Dictionary<string, string>();
			StyleParser.AddStyles(pageDisplayerParameters, sSettings);
			if (pageDisplayerParameters.ContainsKey(StringDecoder.DecodeString(114922)))
			{
				string sColor = pageDisplayerParameters[StringDecoder.DecodeString(114922)];
				// An empty colour value is skipped; a non-empty one must be a colour string
				// Android's Color.ParseColor accepts, or that call throws.
				if (!string.IsNullOrEmpty(sColor))
				{
					int iColor = Android.Graphics.Color.ParseColor(sColor);
					// The colour is applied only if the content container has no background yet,
					// so a background set by the layout wins.
					ViewHelpers.SetBackgroundColorIfEmpty(ContentContainer, new Android.Graphics.Color(iColor));
				}
			}
		}

		/// <summary>
		/// Called when the user acknowledges a message.
		/// </summary>
		private void OnMessageAcknowledged(object sender, DialogClickEventArgs e)
		{
			bMessageAcknowledged = true;
		}

		/// <summary>
		/// Called when the user answers the question about the open sessions.
		/// </summary>
		private void OnSessionPromptClicked(object sender, DialogClickEventArgs e)
		{
			// Only the positive button loads the session; any other button closes it.
			if (e.Which == (int)DialogButtonType.Positive)
			{
				DocumentHandler.LoadSession();
				return;
			}
			DocumentHandler.CloseSession();
		}

		#region AppCompatActivity override methods
		protected override void OnCreate(Bundle bundle)
		{
			// SetupLayout runs before SetCurrentProjectElement, which sets the title and may set
			// the content container's background.
			base.OnCreate(bundle);

			SetupLayout(ViewHelpers.GetIntentParameters(this));

			// A non-null bundle means the activity is being restored, so the processor is taken
			// from the handler rather than read as the current record.
			SetCurrentProjectElement(bundle != null);

			// Page validation uses HandlerContext, which is only set once SetCurrentProjectElement
			// has run.
			ConfiguredApplication.theApp.ValidatePages(this, HandlerContext.Configuration.Index, null);

			ViewHelpers.LogInfo(StringDecoder.DecodeString(114943));
			// The NFC plugin is initialized with this activity before the location check may show
			// a dialog.
			CrossNFC.Init(this);
			EnsureLocationAccess();
		}

		protected override void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);
			ViewHelpers.LogInfo(StringDecoder.DecodeString(114986));
			// Intents delivered to the running activity are forwarded to the NFC plugin so it sees
			// the tags they carry.
			CrossNFC.OnNewIntent(intent);
		}

		/// <summary>
		/// Called when the user accepted the request for the location permissions.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		internal void OnPermissionRationaleAccepted(object sender, DialogClickEventArgs e)
		{
			// Only the positive answer requests fine and coarse location together, with request
			// code 31.
			if (e.Which == (int)DialogButtonType.Positive)
			{
				RequestPermissions(new string[] { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation }, 31);
			}
		}

		/// <summary>
		/// Ensures the location access when the form requires a location.
		/// </summary>
		public void EnsureLocationAccess()
		{
			// Only for forms that require a location
			if (HandlerContext.Configuration.RequiresLocation())
			{
				// Missing either permission triggers the request path; only with both granted is
				// the location manager set up.
				if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) == Permission.Denied ||
				    ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessCoarseLocation) == Permission.Denied)
				{
					// When Android asks for an explanation first, a dialog is shown and the
					// request waits for its answer; otherwise the request is made at once by
					// faking a positive click.
					if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.AccessFineLocation) ||
							ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.AccessCoarseLocation))
					{
						ConfiguredApplication.ShowMessage("Locating sensor required", "The application requests locating sensor access!", new EventHandler<DialogClickEventArgs>(OnPermissionRationaleAccepted));
						return;
					}
					OnPermissionRationaleAccepted(null, new DialogClickEventArgs((int)DialogButtonType.Positive));
					return;
				}
				// With permissions granted, the location manager is fetched and LocationRequested
				// is reset to false.
				LocationService = (LocationManager)GetSystemService(Context.LocationService);
				LocationRequested = false;
			}
		}

		public override void OnBackPressed()
		{
			// Pending field changes are applied first so both the dialog check and Proceed see
			// current values.
			ApplyPendingChanges();
			// The confirmation is considered only when there is no sub-document handler or its
			// mode is not Tier5; in Tier5 mode back goes straight to Proceed.
			if (ConfiguredApplication.theApp.MultiplicityHandler == null ||
			    ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler == null ||
			    ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler.Mode != Tier.Tier5)
			{
				if (!HandlerContext.Configuration.IsIndexable())
				{
					// The dialog cannot be dismissed by back or outside touch, and both buttons go
					// to OnDialogClick.
					new AlertDialog.Builder(this)
						.SetMessage(ConfiguredApplication.Instance.GetResourceString(2131427500))
						.SetTitle(Title)
						.SetCancelable(false)
						.SetPositiveButton(ConfiguredApplication.Instance.GetResourceString(2131427499), new EventHandler<DialogClickEventArgs>(OnDialogClick))
						.SetNeutralButton(ConfiguredApplication.Instance.GetResourceString(2131427406), new EventHandler<DialogClickEventArgs>(OnDialogClick))
						.Show();
					// Returning here leaves leaving the form to the dialog's buttons.
					return;
				}
			}
			Proceed();
		}

		protected override void OnPause()
		{
			base.OnPause();

			// In sub-document mode the document is not saved on pause.
			if (!IsSubDocMode)
			{
				PersistDocument();
			}
		}

		/// <summary>
		/// Saves the working document unless it has already been saved.
		/// </summary>
		public void PersistDocument()
		{
			// Skipped once TryLoadDocument has succeeded, so a saved document is not written again
			// on pause.
			if (!bDocumentSaved)
			{
				// The XML is rebuilt from the sections before the flush and save, so the saved
				// document holds the latest field values.
				PrepareXmlDocument();
				ConfiguredApplication.Instance.FlushByOwner(HandlerContext.ContextId);
				ConfiguredApplication.theApp.SaveXmlDocument(DocumentHandler.ContextId, ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler.PageIndex, DocumentHandler.WorkingDocument);
			}
		}

		protected override void OnResume()
		{
			base.OnResume();
		}
		protected override void OnRestart()
		{
			base.OnRestart();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);

			// The flag goes into the saved state only for a user id above zero.
			if (ConfiguredApplication.theApp.CurrentUser.UserId > 0)
			{
				outState.PutBoolean("bNoToolbarInFragment", true);
			}
		}

		#endregion

		// Hook for subclasses to build their layout from the intent parameters; it runs at the
		// start of OnCreate, before the form is initialized.
		protected virtual void SetupLayout(Hashtable htParameters)
		{
		}

		/// <summary>
		/// Creates the filter of the form sections.
		/// </summary>
		private void CreateItemFilter()
		{
			if (DocumentHandler != null)
			{
				// Scans the fields of every configured page and stops at the first whose value
				// already exists in the document; that match selects a filter built from the page
				// values.
				foreach (XmlElement xPage in DocumentHandler.Configuration.SelectNodes(StringDecoder.DecodeString(104003)))
				{
					foreach (XmlElement xField in xPage.SelectNodes(StringDecoder.DecodeString(115376)))
					{
						string sName = xField.GetAttribute(StringDecoder.DecodeString(63451));
						if (DocumentHandler.ReadNodeValue(-1, sName, 0) != null)
						{
							state = new ItemFilter(DocumentHandler.Configuration.PageValues);
							return;
						}
					}
				}
			}
			// Reached with no processor or when no field has a value yet.
			state = new ItemFilter(false);
		}

		/// <summary>
		/// Applies the filter to all form sections.
		/// </summary>
		private void ApplyFilter()
		{
			// Each child section applies the current filter itself.
			foreach (FormSection cSection in Bridge.Children)
			{
				cSection.Apply(state);
			}
		}

		protected void ApplyState(TabNode cNode, List<string> asEntries)
		{
			// Replaces the filter and applies it at once; the single-argument overload passes no
			// entries, LoadStateFor passes the page values.
			state = new ItemFilter(cNode, asEntries);
			ApplyFilter();
		}

		public void ApplyState(TabNode cNode)
		{
			ApplyState(cNode, null);
		}

		/// <summary>
		/// Gets the document handler.
		/// </summary>
		public FormXmlProcessor HandlerContext
		{
			get
			{
				return DocumentHandler;
			}
		}

		/// <summary>
		/// Prepares the working XML document and puts the current page element into it.
		/// </summary>
		public void PrepareXmlDocument()
		{
			ViewHelpers.LogInfo(StringDecoder.DecodeString(115538));
			// The previous page element is kept so the rebuilt one can replace it instead of being
			// added next to it.
			XmlElement xPrevious = PageElement;
			// A missing working document is created with its root element, which carries the app
			// setting value only when that is not empty.
			if (DocumentHandler.WorkingDocument == null)
			{
				DocumentHandler.WorkingDocument = new XmlDocument();
				XmlElement xRoot = DocumentHandler.WorkingDocument.CreateElement(StringDecoder.DecodeString(115579));
				if (!string.IsNullOrEmpty(ConfiguredApplication.theApp.AppSettingValue))
				{
					xRoot.SetAttribute(StringDecoder.DecodeString(3147), ConfiguredApplication.theApp.AppSettingValue);
				}
				DocumentHandler.WorkingDocument.AppendChild(xRoot);
			}
			// Bridge builds the page element from the sections, given the old element and the
			// context options.
			PageElement = Bridge.BuildXml(DocumentHandler.WorkingDocument, xPrevious, DocumentHandler.Context.Options);
			// First call: nothing to replace, so the element is appended; later calls replace the
			// previous element, which must still be a child of the root or ReplaceChild throws.
			if (xPrevious != null)
			{
				DocumentHandler.WorkingDocument.DocumentElement.ReplaceChild(PageElement, xPrevious);
				return;
			}
			DocumentHandler.WorkingDocument.DocumentElement.AppendChild(PageElement);
		}

		public override void OnCancelled(object sender, EventArgs e)
		{
			// Cancelling proceeds only if the document could be saved; otherwise the form stays
			// open.
			if (TryLoadDocument())
			{
				bCancelled = true;
				base.OnCancelled(sender, e);
				// Records a login entry built from the form name after cancelling.
				ConfiguredApplication.Instance.Store.SetValue(ConfiguredApplication.Instance.KeyLogin, string.Format(StringDecoder.DecodeString(115594), HandlerContext.Configuration.FormName));
			}
		}

		public bool TryLoadDocument()
		{
			return TryLoadDocument(false);
		}

		/// <summary>
		/// Checks the entries of the document and saves it.
		/// </summary>
		/// <returns><c>true</c>, if the document was saved, <c>false</c> otherwise.</returns>
		/// <param name="bForceCheck">If set to <c>true</c> the entries are always checked.</param>
		public bool TryLoadDocument(bool bForceCheck)
		{
			// Clearing an empty page link first lets a page with that link blank pass the checks
			// below.
			EnsureUserIdentity();
			// Invalid fields stop the save with false, leaving bDocumentSaved unset so OnPause
			// will still persist.
			if (!Bridge.ValidateAll())
			{
				return false;
			}
			PrepareXmlDocument();
			// The detailed check runs when forced or when the processor has no children.
			if (bForceCheck || !DocumentHandler.HasChildren)
			{
				// A message is shown only when the node is invalid, entries are missing and the
				// page element is absent or its embedded element is not ready; other failures fall
				// through and the save continues.
				if (!DocumentHandler.ValidateNode(PageName).IsQuoted)
				{
					DelimitedList cMissing = DocumentHandler.SelectEntries(PageName, true, true);
					if (!cMissing.IsQuoted)
					{
						string sMessage = null;
						if (!DocumentHandler.HasElement(PageName))
						{
							sMessage = ConfiguredApplication.Instance.GetResourceString(2131427510);
						}
						else if (!DocumentHandler.EmbedElementReady(PageName))
						{
							sMessage = ConfiguredApplication.Instance.GetResourceString(2131427511);
						}
						if (!string.IsNullOrEmpty(sMessage))
						{
							// The message gets a separator and then the serialized list of missing
							// entries.
							sMessage += StringDecoder.DecodeString(59);
							sMessage += cMissing.Serialize();
							ConfiguredApplication.ShowMessage(sMessage);
							return false;
						}
					}
				}
			}
			// After flushing, the session is loaded so the saved document counts as part of it.
			ConfiguredApplication.Instance.FlushByOwner(HandlerContext.ContextId);
			DocumentHandler.LoadSession();
			if (DocumentHandler.IsHidden2)
			{
				TryImportFile(StringDecoder.DecodeString(115601));
			}
			// With a linked context, attribute names are collected first and then their values are
			// read.
			if (DocumentHandler.ContextId2 > 0)
			{
				foreach (XmlElement xEntry in DocumentHandler.WorkingDocument.SelectNodes(StringDecoder.DecodeString(115612)))
				{
					ArrayList asNames = new ArrayList();
					foreach (XmlAttribute xAttr in xEntry.Attributes)
					{
						if (xAttr.Name == StringDecoder.DecodeString(3100) || xAttr.Name.EndsWith(StringDecoder.DecodeString(115655)))
						{
							asNames.Add(xAttr.Name);
						}
					}
					foreach (string sName in asNames)
					{
						string sValue = xEntry.Attributes[sName].Value;
						// Only non-empty values with the given prefix are recorded in the linked
						// context's stored document.
						if (!string.IsNullOrEmpty(sValue) && sValue.StartsWith(StringDecoder.DecodeString(69831)))
						{
							XmlDocument xDocument = ConfiguredApplication.Instance.Store.LoadDocument(DocumentHandler.ContextId2);
							XmlElement xRoot;
							// With no stored document a new one with its root is created; a loaded
							// document is expected to contain that root.
							if (xDocument == null)
							{
								xDocument = new XmlDocument();
								xRoot = xDocument.CreateElement(StringDecoder.DecodeString(109944));
								xDocument.AppendChild(xRoot);
							}
							else
							{
								xRoot = (XmlElement)xDocument.SelectSingleNode(StringDecoder.DecodeString(109944));
							}
							XmlElement xList = xRoot.SelectSingleNode(StringDecoder.DecodeString(115662)) as XmlElement;
							if (xList == null)
							{
								xList = xDocument.CreateElement(StringDecoder.DecodeString(115662));
								xRoot.AppendChild(xList);
							}
							// A value already listed is not added again, so repeated saves do not
							// duplicate items; the document is saved after each added item.
							if (xList.SelectSingleNode(StringDecoder.DecodeString(115679) + sValue + StringDecoder.DecodeString(2861)) == null)
							{
								XmlHelper.AppendElementWithAttribute(xDocument, xList, StringDecoder.DecodeString(3934), StringDecoder.DecodeString(103872), sValue);
								ConfiguredApplication.Instance.Store.SaveText(DocumentHandler.ContextId2, xDocument.OuterXml);
							}
						}
					}
				}
			}
			Toast.MakeText(this, StringDecoder.DecodeString(115704), ToastLength.Short).Show();
			// The result stage and the working document are handed to Preferences, and
			// bDocumentSaved makes OnPause skip its save.
			Preferences.Kind = ScoringStage.Stage2;
			Preferences.Value = DocumentHandler.WorkingDocument;
			bDocumentSaved = true;
			return true;
		}

		/// <summary>
		/// Clears an empty page link, so that the page may be left empty.
		/// </summary>
		internal void EnsureUserIdentity()
		{
			// Only a page link field is handled; other field types or a missing field leave the
			// page rules unchanged.
			PageLinkItem cItem = FindField(StringDecoder.DecodeString(5887)) as PageLinkItem;
			if (cItem != null)
			{
				// A null or empty value allows an empty page, resets the value to an empty string
				// and flushes the owner's pending data.
				if (string.IsNullOrEmpty(cItem.GetValue()))
				{
					AllowEmptyPage = true;
					cItem.SetValue("");
					ConfiguredApplication.Instance.FlushByOwner(HandlerContext.ContextId);
				}
			}
		}

		/// <summary>
		/// Gets the specified attribute of the current page.
		/// </summary>
		/// <returns>The attribute value.</returns>
		/// <param name="sAttribute">Attribute name.</param>
		public string GetPageAttribute(string sAttribute)
		{
			// Same lookup as PageName, so PagePath must select an element here too.
			return ((XmlElement)ConfigSource.Document.SelectSingleNode(PagePath)).GetAttribute(sAttribute);
		}

		/// <summary>
		/// Shows the dialog that asks to confirm closing the document.
		/// </summary>
		public void ShowConfirmDialog(object sender, EventArgs e)
		{
			// The answer goes to OnReportDetailsConfirmed.
			ConfiguredApplication.ShowMessage(ConfiguredApplication.Instance.GetResourceString(2131427398), Caption, DialogTheme.YesNo, DialogKind.Question, DialogOptions.Button2, new EventHandler<DialogClickEventArgs>(OnReportDetailsConfirmed));
		}

		public void OnReportDetailsConfirmed(object sender, DialogClickEventArgs e)
		{
			if (e.Which == (int)DialogButtonType.Positive)
			{
				// Only the positive answer marks the document as cancelled and closes the
				// activity.
				RegisterSession(DocumentHandler.ContextId, false, DisplayMode2.Cancelled);
			}
		}

		/// <summary>
		/// Updates the state of the document and finishes the activity.
		/// </summary>
		public void RegisterSession(Guid cDocumentId, bool bKeep, DisplayMode2 eMode)
		{
			// The document state is updated before the result is set and the activity is finished.
			App.Store.UpdateDocumentState(cDocumentId, false, eMode);
			Preferences = new TypedResult(PaymentStatus.Refunded);
			ViewHelpers.FinishActivity(this);
		}

		/// <summary>
		/// Creates the activity suited to the form.
		/// </summary>
		public static XmlDocumentActivity CreatePage(ConfiguredApplication cApplication, FormXmlProcessor cProcessor)
		{
			// Exactly one matching node under the page path gives a LocationTabActivity; zero or
			// several give a TabbedActivity.
			if (cProcessor.Configuration.SelectNodes(cProcessor.DefaultTitle + StringDecoder.DecodeString(115772)).Count == 1)
			{
				return new LocationTabActivity(cProcessor);
			}
			return new TabbedActivity(cProcessor);
		}

		/// <summary>
		/// Creates the intent suited to the form.
		/// </summary>
		public static Intent CreateIntent(Context cContext, ConfiguredApplication cApplication, FormXmlProcessor cProcessor)
		{
			// The same test as in CreatePage chooses between a start intent and a search intent,
			// so both methods choose the same way.
			if (cProcessor.Configuration.SelectNodes(cProcessor.DefaultTitle + StringDecoder.DecodeString(115772)).Count == 1)
			{
				return ViewHelpers.CreateStartIntent(cContext);
			}
			return ViewHelpers.CreateSearchIntent(cContext);
		}

		#region Callbacks
		/// <summary>
		/// Called when activity result has ended.
		/// </summary>
		/// <param name="requestCode">Request code.</param>
		/// <param name="resultCode">Result code.</param>
		/// <param name="data">Data.</param>
		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			// The base class sees the result first; the application's callback is then passed to
			// the dispatcher.
			base.OnActivityResult(requestCode, resultCode, data);
			HandleActivityResult(requestCode, ConfiguredApplication.Instance.Callback, resultCode, data);
		}

		private void HandleActivityResult(int requestCode, Result2 cCallback, Result resultCode, Intent data)
		{
			switch (requestCode)
			{
				// Request code 10: on success the invoking field validates a new temporary file
				// path in the external files folder.
				case 10:
					{
						if (resultCode == Result.Ok)
						{
							// The invoking element must be a PickerFieldBase or the cast throws;
							// invoking state is reset only when a field was found.
							PickerFieldBase cField = (PickerFieldBase)ConfiguredApplication.theApp.FindInvokingNugget(this);
							if (cField != null)
							{
								cField.ValidateAndShowMessage(ViewHelpers.GetExternalFilesPath(ConfiguredApplication.Instance.DataDirectory) + System.IO.Path.DirectorySeparatorChar.ToString() + Misc.NewTempFileName(), false);
								ConfiguredApplication.theApp.ResetInvokingState();
							}
						}
					}
					break;
				case 11:
				// Codes 11 and 35 share one path and differ only in the flag passed to
				// ImportFromUri, which is true for 35.
				case 35:
					{
						if (resultCode == Result.Ok)
						{
							PickerFieldBase cField = (PickerFieldBase)ConfiguredApplication.theApp.FindInvokingNugget(this);
							if (cField != null)
							{
								ImageCompressor cCompressor = HandlerContext.Configuration.GetImageCompressor();
								Android.Net.Uri cUri = data.Data;
								// Multiple selection arrives as ClipData and each item is
								// imported; otherwise the single data URI is imported if present.
								if (data.ClipData != null)
								{
									ClipData cClipData = data.ClipData;
									for (int i = 0; i < cClipData.ItemCount; i++)
									{
										ImportFromUri(cClipData.GetItemAt(i).Uri, cCompressor, cField, requestCode == 35);
									}
								}
								else if (cUri != null)
								{
									ImportFromUri(cUri, cCompressor, cField, requestCode == 35);
								}
								ConfiguredApplication.theApp.ResetInvokingState();
							}
						}
					}
					break;
				// Code 21 replaces the field's items with the application's primary documents.
				case 21:
					{
						if (resultCode == Result.Ok)
						{
							PickerFieldBase cField = (PickerFieldBase)ConfiguredApplication.theApp.FindInvokingNugget(this);
							if (cField != null)
							{
								ViewHelpers.LogInfo(StringDecoder.DecodeString(115783));
								cField.Items = ConfiguredApplication.theApp.GetPrimaryDocuments();
							}
						}
					}
					break;
				case 36:
					{
						if (resultCode == Result.Ok)
						{
							// Code 36 expects a ButtonGroupControl and result data; otherwise
							// nothing happens for an OK result.
							ButtonGroupControl cControl = (ButtonGroupControl)ConfiguredApplication.theApp.FindInvokingNugget(this);
							if ((cControl != null) && (data != null))
							{
								StringBuilder sLoaded = new StringBuilder();
								sLoaded.AppendLine("Loaded images: ");

								XmlNodeList xAttributes = cControl.Element.SelectNodes(StringDecoder.DecodeString(115919));
								XmlElement xSelection = HandlerContext.WorkingDocument.CreateElement(StringDecoder.DecodeString(95788));
								// Each matched attribute names an extra in the result; its value
								// is copied into the selection even when empty.
								foreach (XmlAttribute xAttr in xAttributes)
								{
									string sResult = data.GetStringExtra(xAttr.Value);

									xSelection.SetAttribute(xAttr.Value, sResult);
									if (!string.IsNullOrEmpty(sResult))
									{
										// Values of attributes whose names contain the marker are
										// treated as URIs and copied into the storage folder.
										if (xAttr.Name.IndexOf(StringDecoder.DecodeString(116133)) != -1)
										{
											try
											{
												using (ParcelFileDescriptor stream = ContentResolver.OpenFileDescriptor(Android.Net.Uri.Parse(sResult), "r"))
												{
													Java.IO.FileDescriptor fd = stream.FileDescriptor;

													// The local file name is the last path segment, so a
													// URI ending in "images/photo.jpg" becomes
													// "photo.jpg".
													string[] asUriToks = sResult.Split('/');
													string sSiteFilename = asUriToks[asUriToks.Length - 1];
													string LogFileName = Misc.GetStoragePath(ConfiguredApplication.Instance.DataDirectory) + System.IO.Path.DirectorySeparatorChar.ToString() + sSiteFilename;

													// Any earlier file with that name is deleted before
													// the copy.
													FileHelper.DeleteFile(LogFileName);

													Java.IO.FileInputStream fs = null;
													Java.IO.FileOutputStream fd2 = null;
													try
													{
														fs = new Java.IO.FileInputStream(fd);
														fd2 = new Java.IO.FileOutputStream(LogFileName);
														byte[] bytes = new byte[4096];
														int nRead;
														// Copies in 4096-byte chunks until Read returns -1
														// at the end of the stream.
														while ((nRead = fs.Read(bytes)) != -1)
														{
															fd2.Write(bytes, 0, nRead);
														}
													}
													finally
													{
														// Always clean up input and output
														if (fs != null)
														{
															// Each stream is closed on its own and close errors
															// are ignored, so a failing input close does not
															// leave the output open.
															try
															{
																fs.Close();
															}
															catch (Java.IO.IOException)
															{ // Ignore
															}
														}
														if (fd2 != null)
														{
															try
															{
																fd2.Close();
															}
															catch (Java.IO.IOException)
															{ // Ignore
															}
														}
													}

													// Copy image to data in project folder
													bool bItsok = cControl.Upload(LogFileName, true, true, StringDecoder.DecodeString(74224) + System.IO.Path.GetFileName(LogFileName), null, false);
													// Each copied file is listed in the toast text.
													sLoaded.AppendLine(StringDecoder.DecodeString(116145) + sSiteFilename);
												}
											}
											catch (System.Exception ex)
											{
												// A failure for one URI is logged with the URI and
												// the loop continues with the other attributes.
												Misc.WriteLog(ConfiguredApplication.Instance.DataDirectory, StringDecoder.DecodeString(116174) + ex.ToString() + StringDecoder.DecodeString(5396) + sResult);
											}
										}
									}
								}
								// The control is refreshed from the collected selection before the
								// invoking state is reset.
								cControl.RefreshSelection(xSelection);
								Toast.MakeText(this, sLoaded.ToString(), ToastLength.Long).Show();
								ConfiguredApplication.theApp.ResetInvokingState();
							}
						}
						else
						{
							// Non-OK results show the numeric result code; a cancelled pick, for
							// example, shows 0.
							Toast.MakeText(this, "Error loading images, error code=" + ((int)resultCode).ToString(), ToastLength.Long).Show();
						}
					}
					break;
			}
		}

		/// <summary>
		/// Imports the file behind the specified URI into the field.
		/// </summary>
		/// <param name="cUri">URI of the file.</param>
		/// <param name="cCompressor">Image compressor.</param>
		/// <param name="cField">Target field.</param>
		/// <param name="bWithMessage">If set to <c>true</c> the file is validated with its name.</param>
		private void ImportFromUri(Android.Net.Uri cUri, ImageCompressor cCompressor, PickerFieldBase cField, bool bWithMessage)
		{
			// Without a file path the content is copied into a temporary file first, which is
			// deleted after the import.
			string sPath = GetFilePathFromUri(cUri);
			string sTempPath = null;
			if (string.IsNullOrEmpty(sPath))
			{
				sTempPath = ViewHelpers.GetExternalFilesPath(ConfiguredApplication.Instance.DataDirectory) + System.IO.Path.DirectorySeparatorChar.ToString() + Misc.NewTempFileName();
				FileHelper.CopyToFile(ContentResolver.OpenInputStream(cUri), sTempPath);
				sPath = sTempPath;
			}
			// The file name is passed only in the message mode (request code 35); otherwise the
			// file is uploaded directly.
			string sFileName = bWithMessage ? System.IO.Path.GetFileName(sPath) : null;
			if (bWithMessage)
			{
				cField.ValidateWithMessage(sPath, false, cCompressor, sFileName);
			}
			else
			{
				cField.Upload(sPath, false, cCompressor);
			}
			if (!string.IsNullOrEmpty(sTempPath))
			{
				FileHelper.DeleteFile(sTempPath);
			}
		}

		public bool RunImport(string sSource, int iFirst, int iSecond)
		{
			// An empty source counts as a met condition; otherwise the resolver evaluates it
			// against the processor and this activity's values.
			if (!string.IsNullOrEmpty(sSource))
			{
				TokenResolver cResolver = new TokenResolver(sSource, HandlerContext, this, iFirst, iSecond);
				return cResolver.Evaluate();
			}
			return true;
		}

		public void LoadStateFor(TabNode cNode)
		{
			// Applies a filter built from the node and the configuration's page values.
			ApplyState(cNode, DocumentHandler.Configuration.PageValues);
		}

		/// <summary>
		/// Gets a value indicating whether the document can be edited.
		/// </summary>
		public bool CanEdit
		{
			get
			{
				// Editing is allowed unless the settings element's attribute equals the given
				// value; SelectElement must find the element.
				return ConfigSource.SelectElement(StringDecoder.DecodeString(116260)).GetAttribute(StringDecoder.DecodeString(116291)) != StringDecoder.DecodeString(2359);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the document can be deleted.
		/// </summary>
		public bool CanDelete
		{
			get
			{
				// Same test as CanEdit, on the delete attribute.
				return ConfigSource.SelectElement(StringDecoder.DecodeString(116260)).GetAttribute(StringDecoder.DecodeString(116334)) != StringDecoder.DecodeString(2359);
			}
		}

		/// <summary>
		/// Decides how to navigate from the specified panel.
		/// </summary>
		public DisplayFlags ResolveNavigation(ChartPanel cPanel, ChartPanel.DisplayState eState)
		{
			// A hidden panel always navigates; a minimized or shown panel only does so once
			// its fields are valid and the document is rebuilt.
			if (eState == ChartPanel.DisplayState.Hidden)
			{
				return new DisplayFlags(true, true);
			}
			if (eState == ChartPanel.DisplayState.Minimized || eState == ChartPanel.DisplayState.Shown)
			{
				// Invalid fields block navigation; the document is rebuilt only after they pass.
				if (!Bridge.ValidateAll())
				{
					return new DisplayFlags(false, true);
				}
				PrepareXmlDocument();
				if (eState == ChartPanel.DisplayState.Minimized)
				{
					// A minimized panel validates the whole document, a shown panel validates with
					// the panel passed along; any other state gives no navigation.
					return new DisplayFlags(HandlerContext.ValidateAll(true), false);
				}
				return new DisplayFlags(HandlerContext.ValidateAll(false, cPanel), false);
			}
			return new DisplayFlags(false, false);
		}

		/// <summary>
		/// Stores the working document, unless it is unchanged, and imports it from the specified source.
		/// </summary>
		internal bool TryImportFile(string sSource)
		{
			// Invalid fields or an unchanged document give false and nothing is imported.
			if (!Bridge.ValidateAll())
			{
				return false;
			}
			PrepareXmlDocument();
			if (HandlerContext.WorkingDocument != null)
			{
				// The last imported XML is kept per form index; an identical working document is
				// not imported again.
				string sKey = ConfiguredApplication.Instance.KeyTerms + HandlerContext.Configuration.Index.ToString();
				string sPrevious = ConfiguredApplication.Instance.Store.GetValue(sKey);
				if (!string.IsNullOrEmpty(sPrevious))
				{
					if (sPrevious == HandlerContext.WorkingDocument.OuterXml)
					{
						return false;
					}
				}
				if (ConfiguredApplication.Instance.Store.ImportDocument(HandlerContext.ContextId, HandlerContext.WorkingDocument.OuterXml, sSource))
				{
					ConfiguredApplication.Instance.Store.SetValue(sKey, HandlerContext.WorkingDocument.OuterXml);
					// The name is the part after the first colon, so "src:doc" gives "doc" and
					// "a:b:c" gives "b"; without a colon the whole source is used.
					string[] asParts = sSource.Split(':');
					string sName = sSource;
					if (asParts.Length > 1)
					{
						sName = asParts[1];
					}
					ConfiguredApplication.Instance.Store.SetValue(ConfiguredApplication.Instance.KeyLogin, string.Format(StringDecoder.DecodeString(116375), HandlerContext.Configuration.FormName, sName));
					// After a successful import the last XML and a login entry are stored, and
					// pending entries are logged.
					HandlerContext.LogPending();
					return true;
				}
			}
			return false;
		}

		internal bool TryCommitDocument()
		{
			// Forces the detailed entry check; the document is closed only when saving succeeded.
			if (TryLoadDocument(true))
			{
				CloseDocument();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Closes the document and records the time of the login and register forms.
		/// </summary>
		private void CloseDocument()
		{
			// Marks the processor hidden and cancels through the base class with no sender or
			// event data.
			HandlerContext.IsHidden = true;
			base.OnCancelled(null, null);
			ConfiguredApplication.Instance.Store.SetValue(ConfiguredApplication.Instance.KeyLogin, string.Format(StringDecoder.DecodeString(115594), HandlerContext.Configuration.FormName));
			// If the form index equals RecordCount, the logout time is set and the register value
			// cleared; if it equals RecordLimit, the register time is set. When both match, the
			// register time wins because it is written last.
			if (HandlerContext.Configuration.Index == ConfiguredApplication.Instance.RecordCount)
			{
				ConfiguredApplication.Instance.Store.SetValue(ConfiguredApplication.Instance.KeyLogout, Misc.FormatDateTime(DateTime.Now));
				ConfiguredApplication.Instance.Store.SetValue(ConfiguredApplication.Instance.KeyRegister, "");
			}
			if (HandlerContext.Configuration.Index == ConfiguredApplication.Instance.RecordLimit)
			{
				ConfiguredApplication.Instance.Store.SetValue(ConfiguredApplication.Instance.KeyRegister, Misc.FormatDateTime(DateTime.Now));
			}
		}

		/// <summary>
		/// Fills the numbering field with the next sequence number.
		/// </summary>
		protected void ApplyPreferences()
		{
			// Each missing piece (processor, numbering element, field name or combo field) ends
			// the method without changes.
			if ((HandlerContext == null) || (HandlerContext.Configuration == null))
			{
				return;
			}
			XmlElement xNumbering = HandlerContext.Configuration.SelectSingleNode(StringDecoder.DecodeString(116392)) as XmlElement;
			if (xNumbering == null)
			{
				return;
			}
			string sFieldName = XmlHelper.ReadAttribute(xNumbering, StringDecoder.DecodeString(63451), "");
			if (string.IsNullOrEmpty(sFieldName))
			{
				return;
			}
			ComboOptionControl cCombo = FindField(sFieldName) as ComboOptionControl;
			if (cCombo == null)
			{
				return;
			}
			string sTemplate = cCombo.ReadAttribute(StringDecoder.DecodeString(65227), "");
			string sValue = cCombo.GetValue();
			// Numbering happens only when the combo has a template and its value is empty or still
			// equals the template, so a user-entered value is kept.
			if (string.IsNullOrEmpty(sTemplate) || !(sValue == sTemplate || string.IsNullOrEmpty(sValue)))
			{
				return;
			}
			string sFormat = XmlHelper.ReadAttribute(xNumbering, StringDecoder.DecodeString(94874), "");
			string sPrefix;
			// Only the two padded formats use the expanded template as prefix; any other format
			// numbers without prefix.
			if (sFormat != StringDecoder.DecodeString(104808) && sFormat != StringDecoder.DecodeString(104823))
			{
				sPrefix = "";
			}
			else
			{
				sPrefix = HandlerContext.ExpandTemplate(sTemplate, null, this, null);
			}
			// The next free number is looked up for this prefix and the combo's list.
			int iNumber = ConfiguredApplication.Instance.Store.NextFreeNumber(sPrefix, cCombo.GetComboBox().ListIdInUse);
			string sEntry = sPrefix;
			if (sFormat == StringDecoder.DecodeString(104808))
			{
				if (iNumber < 10)
				{
					sEntry += StringDecoder.DecodeString(4827);
				}
			}
			else if (sFormat == StringDecoder.DecodeString(104823))
			{
				// The second format pads to four digits: 7 gets three pad pieces, 42 two, 512 one
				// and 1234 none; the first format adds one only below 10.
				if (iNumber < 10)
				{
					sEntry += StringDecoder.DecodeString(4827);
				}
				if (iNumber < 100)
				{
					sEntry += StringDecoder.DecodeString(4827);
				}
				if (iNumber < 1000)
				{
					sEntry += StringDecoder.DecodeString(4827);
				}
			}
			sEntry += iNumber.ToString();
			// The entry is added between the before and after load notifications.
			cCombo.NotifyBeforeLoad();
			cCombo.AddEntry(sEntry);
			cCombo.NotifyAfterLoad();

			// Two other fields get fixed values if they exist on the page.
			RadioGroupPreference cRadio = FindField(StringDecoder.DecodeString(116447)) as RadioGroupPreference;
			if (cRadio != null)
			{
				cRadio.SetValue(StringDecoder.DecodeString(116466));
			}
			PickerFieldBase cPicker = FindField(StringDecoder.DecodeString(116479)) as PickerFieldBase;
			if (cPicker != null)
			{
				cPicker.SetValue(StringDecoder.DecodeString(116498));
			}
		}

		void IRefreshable.Refresh()
		{
			// The activity is passed as outcome to the sub-document handler, if there is one.
			if (ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler != null)
			{
				ViewHelpers.LogInfo(StringDecoder.DecodeString(116511));
				ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler.SetOutcome(this);
			}
		}

		internal void ReloadDocument()
		{
			// Unlike TryCommitDocument, the document is closed whether or not the save succeeded.
			TryLoadDocument(false);
			CloseDocument();
		}

		// Each getter returns a new delegate bound to this instance, so callers read values
		// through the activity.
		FormattedGetter IValueSource.Formatted
		{
			get
			{
				return new FormattedGetter(GetDisplayText);
			}
		}

		TextGetter IValueSource.Text
		{
			get
			{
				return new TextGetter(GetDisplayText);
			}
		}

		DecimalSubItemGetter IValueSource.DecimalSubItem
		{
			get
			{
				return new DecimalSubItemGetter(GetPrice);
			}
		}

		IntSubItemGetter IValueSource.IntSubItem
		{
			get
			{
				return new IntSubItemGetter(CalculateTotal);
			}
		}

		FormatGetter IValueSource.Format
		{
			get
			{
				return new FormatGetter(ExpandTemplate);
			}
		}

		DecimalGetter IValueSource.Decimal
		{
			get
			{
				return new DecimalGetter(GetDecimalValue);
			}
		}

		IntGetter IValueSource.Int
		{
			get
			{
				return new IntGetter(GetIntValue);
			}
		}

		ConditionEvaluator IConditionSource.Evaluator
		{
			get
			{
				// Conditions are evaluated by RunImport.
				return new ConditionEvaluator(RunImport);
			}
		}

		object IResultDocument.GetValue(int iIndex, string sName, int iLevel)
		{
			// Without a processor every value reads as null.
			if (DocumentHandler != null)
			{
				return DocumentHandler.ReadNodeValue(iIndex, sName, iLevel);
			}
			return null;
		}

		int IResultDocument.GetInstanceCount()
		{
			// The instance count comes from the context's StartIndex and the page count below from
			// its EndIndex.
			return DocumentHandler.Context.StartIndex;
		}

		int IResultDocument.GetPageCount()
		{
			return DocumentHandler.Context.EndIndex;
		}

		string IResultDocument.Localize(string sValue)
		{
			return DocumentHandler.ResolveValue(sValue);
		}

		Guid IResultDocument.GetDocumentId()
		{
			return DocumentHandler.ContextId;
		}

		string IResultDocument.Substitute(string sValue, string sFormat)
		{
			return DocumentHandler.FormatValue2(sValue, sFormat);
		}

		XmlDocument IResultDocument.GetXml()
		{
			return DocumentHandler.WorkingDocument;
		}

		/// <summary>
		/// Determines whether the backup document holds an entry for the specified field.
		/// </summary>
		internal bool HasEntry(UploadFieldBase cField)
		{
			// With no backup document nothing is recorded; otherwise one or more nodes matching
			// the field's name, level and row count as an entry.
			XmlDocument xBackup = DocumentHandler.BackupDocument;
			if (xBackup == null)
			{
				return false;
			}
			return xBackup.SelectNodes(string.Format(StringDecoder.DecodeString(116564), cField.Name, cField.Root.Level, cField.CountPreviousSiblings())).Count >= 1;
		}

		/// <summary>
		/// Adds an entry for the specified field to the backup document.
		/// </summary>
		internal void AddEntry(UploadFieldBase cField)
		{
			XmlDocument xBackup = DocumentHandler.BackupDocument;
			// Writes the same name, level and row values HasEntry queries, so the two must stay in
			// step; a backup document must exist here.
			XmlElement xEntry = XmlHelper.AppendElementWithAttribute(xBackup, xBackup.DocumentElement, StringDecoder.DecodeString(6257), StringDecoder.DecodeString(116663), cField.Name);
			xEntry.SetAttribute(StringDecoder.DecodeString(116668), cField.Root.Level.ToString());
			xEntry.SetAttribute("rw", cField.CountPreviousSiblings().ToString());
		}

		internal void ForwardConfirm(object sender, DialogClickEventArgs e)
		{
			// Any button reloads the entries, provided there is a processor.
			if (DocumentHandler != null)
			{
				DocumentHandler.ReloadEntries();
			}
		}

		#endregion
	}
}
