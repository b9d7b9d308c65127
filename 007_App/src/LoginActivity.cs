/*
 * Runs the sign-in screen. BuildLayout assembles a header, then either login or registration
 * fields, then an action button from XML templates, and may sign in straight away from configured
 * credentials. The button calls OnLoginClick, which validates the input, may ask before switching
 * user, and hands off to TryLogin. TryLogin checks the hashed store: on a match it calls
 * CompleteLogin, on an empty store it signs in offline, and otherwise it asks whether to run an
 * online check. The offline and online-check paths open a form with request code 8; its result
 * comes back through OnActivityResult to OnFormResult, which checks again and calls CompleteLogin.
 * The field references and registrationMode are set in BuildLayout and read by the later steps, so
 * BuildLayout must run before any of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using App.Configuration;
using Annotation;
using Transfers;

namespace App
{
	/// <summary>
	/// Declaring these configuration changes makes Android keep the activity alive on rotation,
	/// resize, keyboard or locale change instead of recreating it, so the built layout and typed
	/// values are not rebuilt.
	/// </summary>
	[Activity ( ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden | ConfigChanges.Locale )]
	public class LoginActivity : LocationActivity
	{
		/// <summary>
		/// Created by CreateLoginFields or CreateRegistrationFields; GetUserName returns null while
		/// this is still unset.
		/// </summary>
		private PickerFieldBase userNameField;
		private PickerFieldBase passwordField;
		/// <summary>
		/// The two confirmation fields exist only in registration mode, and their getters do no
		/// null check, so they are read only when IsNewAccountMode is true.
		/// </summary>
		private PickerFieldBase confirmUserNameField;
		private PickerFieldBase confirmPasswordField;
		/// <summary>
		/// Also created only in registration mode; OpenForm null-checks both before copying their
		/// text.
		/// </summary>
		private PickerFieldBase additionalField1;
		private PickerFieldBase additionalField2;
		/// <summary>
		/// Filled only on the auto-login path of BuildLayout; OnFormResult reuses them when the
		/// same auto-login setting is on.
		/// </summary>
		private string configuredUserName;
		private string configuredPassword;
		/// <summary>
		/// Kept so OnResume can reload items into the button section after the first build.
		/// </summary>
		private ControlNode buttonNode;
		private bool autoLogin;
		/// <summary>
		/// Read from configuration but forced off once the store has a last user; IsNewAccountMode,
		/// TryLogin and OpenForm all depend on it.
		/// </summary>
		private bool registrationMode;
		/// <summary>
		/// Starts at 0, so the linked-account branches in OpenForm and OnFormResult run only once
		/// it holds a positive id.
		/// </summary>
		private int linkedAccountId;
		private List<ItemRecord> items;
		/// <summary>
		/// When true, BuildLayout stops after the header and requests activation;
		/// OnActivationResponse clears it before rebuilding, so the second build goes on to the
		/// fields.
		/// </summary>
		private bool needsActivation;
		private string linkedAccountName = "";
		private string linkedAccountToken = "";

		/// <summary>
		/// Builds the layout straight away, unlike the parameterless constructor, which leaves
		/// building to OnCreate.
		/// </summary>
		public LoginActivity ( string formName ) : base ( formName )
		{
			BuildLayout ( );
		}

		/// <summary>
		/// Android creates activities through the parameterless constructor; Preserve keeps the
		/// linker from stripping it.
		/// </summary>
		[Preserve]
		public LoginActivity ( )
		{
		}

		/// <summary>
		/// Builds the whole screen and, when auto-login is configured, also starts sign-in. It is
		/// called again from OnActivationResponse after activation succeeds, on a fresh tab bar.
		/// </summary>
		private void BuildLayout ( )
		{
			ContentHost = CreateTabBar ( );
			FormSection section = Bridge.AddChild ( ( View ) ContentHost, ( XmlElement ) null );
			ControlNode header = section.AddChild ( MenuItem2.Format );
			Drawer = header.AddTextItem ( ConfigSource.SelectElement ( StringDecoder.DecodeString ( 142760 ) ) );

			// One frame template serves the header and the button frame, so both share the scaled
			// header height and the host's accent colour.
			XmlElement frameTemplate = ConfigSource.CreateElement ( StringDecoder.DecodeString ( 154084 ) );
			frameTemplate.SetAttribute ( StringDecoder.DecodeString ( 138010 ), Drawer.ScaleHeight ( Layout.HeaderHeight ).ToString ( ) );
			frameTemplate.SetAttribute ( StringDecoder.DecodeString ( 105560 ), ViewHelpers.GetAccentColorFromHost ( this ).ToString ( ) );
			OffsetValueItem headerFrame = header.AddFrameElement ( frameTemplate );

			// Activation comes before any field exists; the rest of the layout is built only when
			// OnActivationResponse calls this method again.
			if ( needsActivation )
			{
				RequestActivation ( );
				return;
			}

			bool showRegisterLink = ConfiguredApplication.Instance.GetConfigBool ( StringDecoder.DecodeString ( 154093 ), StringDecoder.DecodeString ( 154120 ), false );
			registrationMode = ConfiguredApplication.Instance.GetConfigBool ( StringDecoder.DecodeString ( 154093 ), StringDecoder.DecodeString ( 121626 ), false );
			if ( registrationMode )
			{
				// A device that already has a last user shows the ordinary login fields even when
				// registration is configured.
				if ( !string.IsNullOrEmpty ( ConfiguredApplication.Instance.Store.GetLastUser ( ) ) )
				{
					registrationMode = false;
				}
			}

			ControlNode fieldNode = section.AddChild ( MenuItem2.Format );
			if ( !registrationMode )
			{
				CreateLoginFields ( fieldNode, showRegisterLink );
			}
			else
			{
				CreateRegistrationFields ( fieldNode );
			}

			buttonNode = section.AddChild ( MenuItem2.Settings );
			OffsetValueItem buttonFrame = buttonNode.AddFrameElement ( frameTemplate );
			// The button text comes from a resource in login mode; registration mode replaces both
			// text and icon.
			string buttonText = ConfiguredApplication.Instance.GetResourceString ( 2131427456 );
			string buttonIcon = null;
			if ( registrationMode )
			{
				buttonText = StringDecoder.DecodeString ( 154155 );
				buttonIcon = StringDecoder.DecodeString ( 154172 );
			}
			// Every click on the action button goes to OnLoginClick.
			RegisterEvent ( buttonText, new EventHandler ( OnLoginClick ), buttonIcon, SwitchState.On );
			bool loaded = LoadItems ( buttonNode );
			Initialize ( ConfiguredApplication.theApp, ColorScheme.Green );
			// The button grid may be absent, so its button layout is refreshed only when it
			// exists.
			if ( Request != null )
			{
				Request.LayoutButtons ( );
			}
			section.Arrange ( Drawer );
			section.Refresh ( false );

			// The privacy key gets a timestamp only while it is empty, so it keeps the time of the
			// first build that found it unset.
			if ( string.IsNullOrEmpty ( ConfiguredApplication.Instance.Store.GetValue ( ConfiguredApplication.Instance.KeyPrivacy ) ) )
			{
				ConfiguredApplication.Instance.Store.SetValue ( ConfiguredApplication.Instance.KeyPrivacy, Misc.FormatTimestamp ( DateTime.Now ) );
			}

			autoLogin = ConfiguredApplication.Instance.GetConfigBool ( StringDecoder.DecodeString ( 154093 ), StringDecoder.DecodeString ( 154235 ), false );
			// Without auto-login, focus is put on the first useful field now and again whenever a
			// child activity closes.
			if ( !autoLogin )
			{
				ViewHelpers.AttachActivityClosed ( this, new EventHandler ( OnActivityClosed ) );
				FocusInput ( );
				return;
			}

			// Auto-login fills both fields from configuration and disables them so the user cannot
			// edit the values being used.
			configuredUserName = ConfiguredApplication.Instance.GetConfigString ( StringDecoder.DecodeString ( 154093 ), StringDecoder.DecodeString ( 121978 ), "" );
			configuredPassword = ConfiguredApplication.Instance.GetConfigString ( StringDecoder.DecodeString ( 154093 ), StringDecoder.DecodeString ( 121961 ), "" );
			userNameField.SetValue ( configuredUserName );
			passwordField.SetValue ( configuredPassword );
			userNameField.SetEnabledState ( false );
			passwordField.SetEnabledState ( false );

			// A result of -1 means the hashed store holds no match for these credentials.
			int userId = HashedStore.SaveHashed ( App, configuredUserName, configuredPassword );
			if ( userId == -1 )
			{
				// Offline sign-in is used only when the store is empty. A config flag decides
				// whether the form opens at once or only after the user dismisses a dialog.
				if ( ConfiguredApplication.Instance.Store.GetTotalCount ( ) < 1 )
				{
					App.SignInOffline ( configuredUserName, configuredPassword );
					if ( ConfiguredApplication.Instance.GetConfigBool ( StringDecoder.DecodeString ( 154093 ), StringDecoder.DecodeString ( 154256 ), false ) )
					{
						OnCredentialsAccepted ( null, null );
					}
					else
					{
						ShowDialog ( ConfiguredApplication.Instance.GetResourceString ( 2131427566 ), new EventHandler<DialogClickEventArgs> ( OnCredentialsAccepted ) );
					}
					// Storing today's date here makes CompleteLogin's once-a-day sync see today as
					// already done.
					ConfiguredApplication.Instance.Store.SetValue ( ConfiguredApplication.Instance.KeyFeedback, Misc.FormatDate ( DateTime.Now ) );
					return;
				}
			}
			else
			{
				// On a match the audit handler is cleared before sign-in, the same order TryLogin
				// uses.
				ConfiguredApplication.theApp.ClearAuditHandler ( );
				CompleteLogin ( userId );
			}
		}

		protected override bool ShowsTitleBar
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Items are reloaded into the button section every time the activity returns to the
		/// foreground.
		/// </summary>
		protected override void OnResume ( )
		{
			base.OnResume ( );
			bool loaded = LoadItems ( buttonNode );
		}

		protected override void OnCreate ( Bundle bundle )
		{
			// Steps run in a fixed order: user info is cleared, the base is created, the subclass
			// hook runs, the layout is built, and only then is saved state applied to the fields.
			ViewHelpers.LogInfo ( StringDecoder.DecodeString ( 3232 ), StringDecoder.DecodeString ( 154295 ) );

			bool needLoginExtraProcessing = true;
			if ( bundle != null )
			{
				// OnSaveInstanceState stores this flag only for a signed-in user with an id above
				// 0; on recreation that skips ClearUserInfo.
				needLoginExtraProcessing = !bundle.GetBoolean ( StringDecoder.DecodeString ( 115359 ) );
			}

			if ( needLoginExtraProcessing )
				ConfiguredApplication.theApp.ClearUserInfo ( );

			base.OnCreate ( bundle );

			SetupLayout ( ViewHelpers.GetIntentParameters ( this ) );
			BuildLayout ( );
			RaiseChanged ( );

			ViewHelpers.LogInfo ( StringDecoder.DecodeString ( 3232 ), StringDecoder.DecodeString ( 154326 ) );

			// If an update package file already exists, the update dialog is shown and the saved
			// user name is not restored.
			if ( File.Exists ( ConfiguredApplication.theApp.GetApkPath ( ) ) )
			{
				ViewHelpers.LogInfo ( StringDecoder.DecodeString ( 3232 ), StringDecoder.DecodeString ( 154395 ) + ConfiguredApplication.theApp.GetApkPath ( ) );
				ConfiguredApplication.theApp.ShowUpdateDialog ( );
				return;
			}

			if ( bundle != null )
			{
				// A user name restored from saved state overrides the last user that
				// CreateLoginFields put in the field.
				string savedUserName = bundle.GetString ( StringDecoder.DecodeString ( 154438 ) );
				if ( !string.IsNullOrEmpty ( savedUserName ) )
				{
					userNameField.SetValue ( savedUserName );
				}
			}
		}

		/// <summary>
		/// Saves what OnCreate reads back on recreation: the signed-in flag and any non-empty user
		/// name.
		/// </summary>
		protected override void OnSaveInstanceState ( Bundle outState )
		{
			base.OnSaveInstanceState ( outState );
			if ( ConfiguredApplication.theApp.CurrentUser != null )
			{
				if ( ConfiguredApplication.theApp.CurrentUser.UserId > 0 )
				{
					outState.PutBoolean ( StringDecoder.DecodeString ( 115359 ), true );
				}
			}

			if ( !string.IsNullOrEmpty ( GetUserName ( ) ) )
				outState.PutString ( StringDecoder.DecodeString ( 154438 ), GetUserName ( ) );
		}

		/// <summary>
		/// Empty hook that subclasses can override; OnCreate calls it with the intent parameters
		/// just before BuildLayout.
		/// </summary>
		protected virtual void SetupLayout ( Hashtable parameters )
		{
		}

		private void OnActivityClosed ( object sender, EventArgs e )
		{
			FocusInput ( );
		}

		/// <summary>
		/// Focus goes to the user name while it is empty and to the password otherwise.
		/// </summary>
		private void FocusInput ( )
		{
			if ( string.IsNullOrEmpty ( GetUserName ( ) ) )
			{
				userNameField.TakeFocus ( );
				return;
			}
			passwordField.TakeFocus ( );
		}

		/// <summary>
		/// Builds the two login fields from the same config element name, adds password attributes
		/// to the second, and prefills the user name with the store's last user.
		/// </summary>
		private void CreateLoginFields ( ControlNode node, bool showRegisterLink )
		{
			string userCaption = ConfiguredApplication.Instance.GetResourceString ( 2131427548 );
			string passwordCaption = ConfiguredApplication.Instance.GetResourceString ( 2131427470 );

			XmlElement userTemplate = GetConfigElement ( StringDecoder.DecodeString ( 130991 ) );
			userTemplate.SetAttribute ( StringDecoder.DecodeString ( 68316 ), userCaption );
			userTemplate.SetAttribute ( StringDecoder.DecodeString ( 154500 ), StringDecoder.DecodeString ( 2359 ) );
			userNameField = ( PickerFieldBase ) node.ParseElement ( userTemplate );
			userNameField.SetValue ( ConfiguredApplication.Instance.Store.GetLastUser ( ) );

			XmlElement passwordTemplate = GetConfigElement ( StringDecoder.DecodeString ( 130991 ) );
			passwordTemplate.SetAttribute ( StringDecoder.DecodeString ( 121961 ), StringDecoder.DecodeString ( 9280 ) );
			passwordTemplate.SetAttribute ( StringDecoder.DecodeString ( 94987 ), StringDecoder.DecodeString ( 154551 ) );
			passwordTemplate.SetAttribute ( StringDecoder.DecodeString ( 68316 ), passwordCaption );
			passwordField = ( PickerFieldBase ) node.ParseElement ( passwordTemplate );

			if ( showRegisterLink )
			{
				XmlElement linkTemplate = GetConfigElement ( StringDecoder.DecodeString ( 129562 ) );
				linkTemplate.SetAttribute ( StringDecoder.DecodeString ( 68316 ), StringDecoder.DecodeString ( 154554 ) );
				// The link is built from the first configured address; the separator suffix is
				// added only when missing, so an address that already ends with it does not get it
				// twice.
				string address = ( string ) ConfiguredApplication.theApp.Addresses [ 0 ];
				if ( !address.EndsWith ( StringDecoder.DecodeString ( 3961 ) ) )
				{
					address += StringDecoder.DecodeString ( 3961 );
				}
				address += StringDecoder.DecodeString ( 154587 );
				linkTemplate.SetAttribute ( StringDecoder.DecodeString ( 107273 ), address );
				node.ParseElement ( linkTemplate );
			}
		}

		/// <summary>
		/// Builds the registration form: a mode radio group, an optional notice, user name and
		/// password each with a confirmation field, and two extra fields.
		/// </summary>
		private void CreateRegistrationFields ( ControlNode node )
		{
			string userCaption = ConfiguredApplication.Instance.GetResourceString ( 2131427548 );
			string passwordCaption = ConfiguredApplication.Instance.GetResourceString ( 2131427470 );
			// Records and images for group -14 must exist before the radio group for that group is
			// parsed from its template.
			PrepareModeImages ( -14 );

			XmlElement modeTemplate = GetConfigElement ( StringDecoder.DecodeString ( 73 ) );
			modeTemplate.SetAttribute ( StringDecoder.DecodeString ( 68316 ), "" );
			modeTemplate.SetAttribute ( StringDecoder.DecodeString ( 92910 ), StringDecoder.DecodeString ( 2359 ) );
			modeTemplate.SetAttribute ( StringDecoder.DecodeString ( 96558 ), ( -14 ).ToString ( ) );
			modeTemplate.SetAttribute ( StringDecoder.DecodeString ( 124904 ), StringDecoder.DecodeString ( 2359 ) );
			modeTemplate.SetAttribute ( StringDecoder.DecodeString ( 125185 ), StringDecoder.DecodeString ( 2359 ) );
			modeTemplate.SetAttribute ( StringDecoder.DecodeString ( 63451 ), StringDecoder.DecodeString ( 154638 ) );
			RadioGroupPreference modeGroup = ( RadioGroupPreference ) node.ParseElement ( modeTemplate );
			// The default value -1000 is the one IsNewAccountMode treats as creating a new
			// account.
			modeGroup.SetValue ( ( -1000 ).ToString ( ) );
			modeGroup.SetChangeListener ( new EventHandler ( OnModeChanged ) );

			// The notice element is added only when the configured notice text is non-empty.
			string notice = ConfiguredApplication.Instance.GetConfigString ( StringDecoder.DecodeString ( 154093 ), StringDecoder.DecodeString ( 154645 ), "" );
			if ( !string.IsNullOrEmpty ( notice ) )
			{
				XmlElement noticeTemplate = GetConfigElement ( StringDecoder.DecodeString ( 124998 ) );
				noticeTemplate.SetAttribute ( StringDecoder.DecodeString ( 154654 ), notice );
				noticeTemplate.SetAttribute ( StringDecoder.DecodeString ( 124042 ), StringDecoder.DecodeString ( 154677 ) );
				noticeTemplate.SetAttribute ( SchemaConstants.SettingText05, StringDecoder.DecodeString ( 154734 ) );
				TabNode noticeNode = node.ParseElement ( noticeTemplate );
			}

			XmlElement userTemplate = GetConfigElement ( StringDecoder.DecodeString ( 154759 ) );
			userTemplate.SetAttribute ( StringDecoder.DecodeString ( 68316 ), StringDecoder.DecodeString ( 154788 ) );
			userTemplate.SetAttribute ( StringDecoder.DecodeString ( 128282 ), StringDecoder.DecodeString ( 154819 ) );
			userTemplate.SetAttribute ( StringDecoder.DecodeString ( 124042 ), StringDecoder.DecodeString ( 154172 ) );
			userNameField = ( PickerFieldBase ) node.ParseElement ( userTemplate );

			XmlElement confirmUserTemplate = GetConfigElement ( StringDecoder.DecodeString ( 154759 ) );
			confirmUserTemplate.SetAttribute ( StringDecoder.DecodeString ( 68316 ), StringDecoder.DecodeString ( 154862 ) );
			confirmUserTemplate.SetAttribute ( StringDecoder.DecodeString ( 128282 ), StringDecoder.DecodeString ( 154891 ) );
			confirmUserTemplate.SetAttribute ( StringDecoder.DecodeString ( 124042 ), StringDecoder.DecodeString ( 154910 ) );
			confirmUserNameField = ( PickerFieldBase ) node.ParseElement ( confirmUserTemplate );

			XmlElement passwordTemplate = GetConfigElement ( StringDecoder.DecodeString ( 130991 ) );
			passwordTemplate.SetAttribute ( StringDecoder.DecodeString ( 121961 ), StringDecoder.DecodeString ( 9280 ) );
			passwordTemplate.SetAttribute ( StringDecoder.DecodeString ( 94987 ), StringDecoder.DecodeString ( 154551 ) );
			passwordTemplate.SetAttribute ( StringDecoder.DecodeString ( 68316 ), passwordCaption );
			passwordTemplate.SetAttribute ( StringDecoder.DecodeString ( 128282 ), StringDecoder.DecodeString ( 154967 ) );
			passwordTemplate.SetAttribute ( StringDecoder.DecodeString ( 124042 ), StringDecoder.DecodeString ( 154172 ) );
			passwordField = ( PickerFieldBase ) node.ParseElement ( passwordTemplate );

			XmlElement confirmPasswordTemplate = GetConfigElement ( StringDecoder.DecodeString ( 155036 ) );
			confirmPasswordTemplate.SetAttribute ( StringDecoder.DecodeString ( 68316 ), StringDecoder.DecodeString ( 155067 ) );
			confirmPasswordTemplate.SetAttribute ( StringDecoder.DecodeString ( 128282 ), StringDecoder.DecodeString ( 154891 ) );
			confirmPasswordTemplate.SetAttribute ( StringDecoder.DecodeString ( 128282 ), StringDecoder.DecodeString ( 154967 ) );
			confirmPasswordTemplate.SetAttribute ( StringDecoder.DecodeString ( 124042 ), StringDecoder.DecodeString ( 154910 ) );
			confirmPasswordField = ( PickerFieldBase ) node.ParseElement ( confirmPasswordTemplate );

			XmlElement firstExtraTemplate = GetConfigElement ( StringDecoder.DecodeString ( 130991 ) );
			firstExtraTemplate.SetAttribute ( StringDecoder.DecodeString ( 68316 ), StringDecoder.DecodeString ( 155100 ) );
			firstExtraTemplate.SetAttribute ( StringDecoder.DecodeString ( 121961 ), StringDecoder.DecodeString ( 67921 ) );
			firstExtraTemplate.SetAttribute ( StringDecoder.DecodeString ( 94987 ), StringDecoder.DecodeString ( 4827 ) );
			firstExtraTemplate.SetAttribute ( StringDecoder.DecodeString ( 92910 ), StringDecoder.DecodeString ( 2359 ) );
			firstExtraTemplate.SetAttribute ( StringDecoder.DecodeString ( 128282 ), StringDecoder.DecodeString ( 155167 ) );
			firstExtraTemplate.SetAttribute ( StringDecoder.DecodeString ( 154500 ), StringDecoder.DecodeString ( 2359 ) );
			firstExtraTemplate.SetAttribute ( StringDecoder.DecodeString ( 155238 ), StringDecoder.DecodeString ( 2359 ) );
			firstExtraTemplate.SetAttribute ( StringDecoder.DecodeString ( 124042 ), StringDecoder.DecodeString ( 154910 ) );
			additionalField1 = ( PickerFieldBase ) node.ParseElement ( firstExtraTemplate );

			XmlElement secondExtraTemplate = GetConfigElement ( StringDecoder.DecodeString ( 155309 ) );
			secondExtraTemplate.SetAttribute ( StringDecoder.DecodeString ( 68316 ), StringDecoder.DecodeString ( 155330 ) );
			secondExtraTemplate.SetAttribute ( StringDecoder.DecodeString ( 121961 ), StringDecoder.DecodeString ( 67921 ) );
			secondExtraTemplate.SetAttribute ( StringDecoder.DecodeString ( 94987 ), StringDecoder.DecodeString ( 4827 ) );
			secondExtraTemplate.SetAttribute ( StringDecoder.DecodeString ( 92910 ), StringDecoder.DecodeString ( 2359 ) );
			secondExtraTemplate.SetAttribute ( StringDecoder.DecodeString ( 128282 ), StringDecoder.DecodeString ( 155349 ) );
			secondExtraTemplate.SetAttribute ( StringDecoder.DecodeString ( 154500 ), StringDecoder.DecodeString ( 2359 ) );
			secondExtraTemplate.SetAttribute ( StringDecoder.DecodeString ( 155238 ), StringDecoder.DecodeString ( 2359 ) );
			secondExtraTemplate.SetAttribute ( StringDecoder.DecodeString ( 124042 ), StringDecoder.DecodeString ( 154910 ) );
			additionalField2 = ( PickerFieldBase ) node.ParseElement ( secondExtraTemplate );
		}

		/// <summary>
		/// Updates the first grid button's caption to match the chosen mode: -1000 and -1001 each
		/// have a caption, and any other value, such as -1002, leaves the caption as it is.
		/// </summary>
		private void OnModeChanged ( object sender, EventArgs e )
		{
			string caption = "";
			PickerFieldBase modeField = FindField ( StringDecoder.DecodeString ( 154638 ) ) as PickerFieldBase;
			if ( modeField != null )
			{
				if ( modeField.GetValue ( ) == ( -1000 ).ToString ( ) )
				{
					caption = StringDecoder.DecodeString ( 154155 );
				}
				else if ( modeField.GetValue ( ) == ( -1001 ).ToString ( ) )
				{
					caption = StringDecoder.DecodeString ( 155372 );
				}
			}

			if ( !string.IsNullOrEmpty ( caption ) )
			{
				ButtonGrid grid = Request;
				if ( grid != null )
				{
					// Only the first button is renamed, and only when the grid exists and has at
					// least one button.
					if ( grid.Buttons.Count > 0 )
					{
						( ( TextView ) grid.Buttons [ 0 ] ).Text = caption;
					}
				}
			}
		}

		/// <summary>
		/// Makes sure the store has a record for each of the three mode ids and renders two caption
		/// images per id into the data directory.
		/// </summary>
		private void PrepareModeImages ( int group )
		{
			int [ ] entryIds = new int [ ] { -1000, -1001, -1002 };
			string [ ] captions = new string [ ] { StringDecoder.DecodeString ( 154155 ), StringDecoder.DecodeString ( 155372 ), StringDecoder.DecodeString ( 114774 ) };

			for ( int i = 0; i < entryIds.Length; i++ )
			{
				// Records are added only when missing, with the loop index passed in both trailing
				// arguments, so repeated calls do not duplicate them.
				if ( !ConfiguredApplication.Instance.Store.HasEntry ( entryIds [ i ] ) )
				{
					ConfiguredApplication.Instance.Store.UpdateRecord ( entryIds [ i ], captions [ i ], -14, i, i );
				}
			}

			float textSize = 30f;
			// The height is half a density unit converted to pixels; the width is a fixed 140.
			int height = DensityHelper.ToPixels ( this, 0.5f );
			int width = 140;
			float cornerRadius = 24f;

			// The images are rewritten on every call: white text on green under one file prefix,
			// and black text on light grey under the other.
			for ( int i = 0; i < entryIds.Length; i++ )
			{
				ViewHelpers.SaveBitmap ( ImageViewFactory.CreatePlaceholderBitmap ( captions [ i ], ( View ) ContentHost, Color.White, width, height, true, Color.Green, textSize, cornerRadius ), Misc.CombinePath ( ConfiguredApplication.Instance.DataDirectory, StringDecoder.DecodeString ( 92795 ) + entryIds [ i ].ToString ( ) + StringDecoder.DecodeString ( 92786 ) ) );
				if ( i == 0 )
				{
					ViewHelpers.LogInfo ( StringDecoder.DecodeString ( 155383 ) + Color.Green.ToString ( ) );
				}
				ViewHelpers.SaveBitmap ( ImageViewFactory.CreatePlaceholderBitmap ( captions [ i ], ( View ) ContentHost, Color.Black, width, height, true, Color.LightGray, textSize, cornerRadius ), Misc.CombinePath ( ConfiguredApplication.Instance.DataDirectory, StringDecoder.DecodeString ( 155398 ) + entryIds [ i ].ToString ( ) + StringDecoder.DecodeString ( 92786 ) ) );
			}
		}

		/// <summary>
		/// True only in registration mode with the mode field set to -1000; always false in plain
		/// login mode.
		/// </summary>
		private bool IsNewAccountMode ( )
		{
			if ( !registrationMode )
			{
				return false;
			}
			PickerFieldBase modeField = FindField ( StringDecoder.DecodeString ( 154638 ) ) as PickerFieldBase;
			if ( modeField != null )
			{
				if ( modeField.GetValue ( ) == ( -1000 ).ToString ( ) )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Validates the input, then asks for confirmation before a different user replaces the
		/// stored last user. Otherwise it goes straight to TryLogin.
		/// </summary>
		private void OnLoginClick ( object sender, EventArgs e )
		{
			if ( string.IsNullOrEmpty ( GetUserName ( ) ) )
			{
				ShowDialog ( ConfiguredApplication.Instance.GetResourceString ( 2131427487 ) );
				return;
			}

			// Checks for a new account run in order: password present, user name matches its
			// confirmation, password at least 5 characters, password matches its confirmation. For
			// example, "abc  " trims to "abc" and fails the length check.
			if ( IsNewAccountMode ( ) )
			{
				if ( string.IsNullOrEmpty ( GetPassword ( ) ) )
				{
					ShowDialog ( StringDecoder.DecodeString ( 155407 ) );
					return;
				}
				if ( GetUserName ( ) != GetConfirmedUserName ( ) )
				{
					ShowDialog ( StringDecoder.DecodeString ( 155460 ) );
					return;
				}
				if ( GetPassword ( ).Length < 5 )
				{
					ShowDialog ( StringDecoder.DecodeString ( 155565 ) );
					return;
				}
				if ( GetPassword ( ) != GetConfirmedPassword ( ) )
				{
					ShowDialog ( StringDecoder.DecodeString ( 155660 ) );
					return;
				}
			}

			// A different name from the stored last user leads to a yes/no warning whose text
			// depends on whether pending items remain; yes resets the data and retries.
			string lastUser = ConfiguredApplication.Instance.Store.GetLastUser ( );
			if ( !string.IsNullOrEmpty ( lastUser ) )
			{
				if ( lastUser != GetUserName ( ) )
				{
					string message;
					if ( ConfiguredApplication.Instance.Store.GetPendingCount ( ) > 0 )
					{
						message = ConfiguredApplication.Instance.GetResourceString ( 2131427445 );
					}
					else
					{
						message = ConfiguredApplication.Instance.GetResourceString ( 2131427446 );
					}
					ConfiguredApplication.ShowMessage ( message, base.Caption, DialogTheme.YesNo, DialogKind.Warning, DialogOptions.Button2, new EventHandler<DialogClickEventArgs> ( OnSwitchUserConfirmed ) );
					return;
				}
			}
			TryLogin ( );
		}

		/// <summary>
		/// Returns null without a field and passes empty text through. Only trailing spaces are
		/// trimmed, so "user1  " becomes "user1" while leading spaces stay.
		/// </summary>
		private string GetUserName ( )
		{
			if ( userNameField == null )
			{
				return null;
			}
			if ( string.IsNullOrEmpty ( userNameField.DisplayText ) )
			{
				return userNameField.DisplayText;
			}
			return userNameField.DisplayText.TrimEnd ( ' ' );
		}

		private string GetPassword ( )
		{
			if ( passwordField == null )
			{
				return null;
			}
			if ( string.IsNullOrEmpty ( passwordField.DisplayText ) )
			{
				return passwordField.DisplayText;
			}
			return passwordField.DisplayText.TrimEnd ( ' ' );
		}

		/// <summary>
		/// No null check: the confirmation fields exist only in registration mode, and this is
		/// called only in new-account mode.
		/// </summary>
		private string GetConfirmedUserName ( )
		{
			if ( string.IsNullOrEmpty ( confirmUserNameField.DisplayText ) )
			{
				return confirmUserNameField.DisplayText;
			}
			return confirmUserNameField.DisplayText.TrimEnd ( ' ' );
		}

		private string GetConfirmedPassword ( )
		{
			if ( string.IsNullOrEmpty ( confirmPasswordField.DisplayText ) )
			{
				return confirmPasswordField.DisplayText;
			}
			return confirmPasswordField.DisplayText.TrimEnd ( ' ' );
		}

		/// <summary>
		/// Tries local sign-in for the entered credentials and falls back to offline sign-in or an
		/// online-check prompt.
		/// </summary>
		private void TryLogin ( )
		{
			string userName = GetUserName ( );
			// When the signed-in user has the same name and needs an online check, the local hash
			// check is skipped and the online-check path runs directly.
			if ( App.CurrentUser != null )
			{
				if ( userName == App.CurrentUser.Username )
				{
					if ( App.CurrentUser.NeedOnlineCheck )
					{
						OnOnlineCheckConfirmed ( null, null );
						return;
					}
				}
			}

			string password = GetPassword ( );
			int userId = HashedStore.SaveHashed ( App, userName, password );
			if ( userId == -1 )
			{
				// An empty store allows offline sign-in. The dialog text differs in new-account
				// mode, and closing it opens the form through OnCredentialsAccepted.
				if ( ConfiguredApplication.Instance.Store.GetTotalCount ( ) < 1 )
				{
					App.SignInOffline ( userName, password );
					string message = !registrationMode || !IsNewAccountMode ( ) ? ConfiguredApplication.Instance.GetResourceString ( 2131427566 ) : StringDecoder.DecodeString ( 155765 );
					ShowDialog ( message, new EventHandler<DialogClickEventArgs> ( OnCredentialsAccepted ) );
					ConfiguredApplication.Instance.Store.SetValue ( ConfiguredApplication.Instance.KeyFeedback, Misc.FormatDate ( DateTime.Now ) );
					return;
				}

				// A non-empty store with a different last user offers an online check; yes goes to
				// OnOnlineCheckConfirmed.
				if ( ConfiguredApplication.Instance.Store.GetLastUser ( ) != userName )
				{
					DialogHandle dialog = ConfiguredApplication.ShowMessage ( ConfiguredApplication.Instance.GetResourceString ( 2131427404 ) + ConfiguredApplication.Instance.GetResourceString ( 2131427550 ), base.Caption, DialogTheme.YesNo, DialogKind.Question, DialogOptions.Button2, new EventHandler<DialogClickEventArgs> ( OnOnlineCheckConfirmed ) );
					return;
				}

				// Same user and no match: only the failure message is shown, the same resource
				// OnFormResult uses when its check fails.
				ShowDialog ( ConfiguredApplication.Instance.GetResourceString ( 2131427404 ) );
				return;
			}

			ConfiguredApplication.theApp.ClearAuditHandler ( );
			CompleteLogin ( userId );
		}

		/// <summary>
		/// The store data is reset before TryLogin runs, so the retry sees the store as it is after
		/// the reset.
		/// </summary>
		private void OnSwitchUserConfirmed ( object sender, DialogClickEventArgs e )
		{
			ConfiguredApplication.Instance.Store.ResetData ( );
			TryLogin ( );
		}

		/// <summary>
		/// Signs in offline with the entered values, then opens the configured form exactly as the
		/// accepted-credentials path does.
		/// </summary>
		private void OnOnlineCheckConfirmed ( object sender, DialogClickEventArgs e )
		{
			App.SignInOffline ( GetUserName ( ), GetPassword ( ) );
			OnCredentialsAccepted ( sender, e );
		}

		/// <summary>
		/// Opens a session with two fixed values, then asks the navigator for activation; the
		/// answer arrives in OnActivationResponse.
		/// </summary>
		private void RequestActivation ( )
		{
			string sessionUser = StringDecoder.DecodeString ( 155909 );
			string sessionKey = StringDecoder.DecodeString ( 155922 );
			ConfiguredApplication.Instance.BeginSession ( sessionUser, sessionKey );
			Navigator.RequestActivation ( ConfiguredApplication.Instance.AppState, this, new SyncUpdateHandler ( OnActivationResponse ) );
		}

		/// <summary>
		/// Shows the response text for every status. On Activated it first clears the session and
		/// tables, writes a marker file, resets the database, loads new settings and rebuilds the
		/// layout.
		/// </summary>
		public void OnActivationResponse ( string response, UiCallbackDispatcher args )
		{
			try
			{
				string message = response;
				if ( args.Status == ColumnKind.Activated )
				{
					message += StringDecoder.DecodeString ( 155977 );
					ConfiguredApplication.Instance.CloseSession ( );
					ConfiguredApplication.Instance.Store.ResetTables ( );
					// File.Create returns an open stream, so Dispose closes it and leaves an empty
					// file behind.
					File.Create ( Path.Combine ( Misc.GetCurrentDirectory ( ), StringDecoder.DecodeString ( 156000 ) ) ).Dispose ( );
					// needsActivation must be false before BuildLayout, or the rebuild would
					// request activation again.
					needsActivation = false;
					ConfiguredApplication.Instance.ResetDatabase ( );
					ConfigSource = new XmlSettings ( StringDecoder.DecodeString ( 156031 ) );
					BuildLayout ( );
				}
				DialogHandle dialog = ConfiguredApplication.ShowMessage ( message );
			}
			catch ( Exception ex )
			{
				Misc.WriteLog ( ConfiguredApplication.Instance.DataDirectory, StringDecoder.DecodeString ( 156050 ) + ex.ToString ( ) );
			}
		}

		/// <summary>
		/// Opens the form named in configuration, or a resource default, as non-modal and kept in
		/// history.
		/// </summary>
		private void OnCredentialsAccepted ( object sender, DialogClickEventArgs e )
		{
			string formName = ConfiguredApplication.Instance.GetConfigString ( StringDecoder.DecodeString ( 154093 ), StringDecoder.DecodeString ( 156141 ), ConfiguredApplication.Instance.GetResourceString ( 2131427496 ) );
			OpenForm ( formName, false, false );
		}

		/// <summary>
		/// Finishes sign-in: signs in, ensures a session, sends any queued items, may synchronize,
		/// then starts the next activity.
		/// </summary>
		private void CompleteLogin ( int userId )
		{
			App.SignIn ( userId, GetUserName ( ), GetPassword ( ) );
			App.EnsureSession ( );
			if ( ConfiguredApplication.Instance.Store.GetPendingCount ( ) > 0 )
			{
				Navigator.SendQueued ( App.AppState );
			}

			// Two boolean attributes of the settings element control synchronization: the first
			// syncs on every login, the second at most once per calendar day.
			XmlElement settings = ConfiguredApplication.Instance.ConfigDocument.Document.SelectSingleNode ( StringDecoder.DecodeString ( 6303 ) ) as XmlElement;
			if ( XmlHelper.GetBoolAttribute ( settings, StringDecoder.DecodeString ( 156160 ), false ) )
			{
				Navigator.Synchronize ( App.AppState );
			}

			if ( XmlHelper.GetBoolAttribute ( settings, StringDecoder.DecodeString ( 156199 ), false ) )
			{
				string lastSync = ConfiguredApplication.Instance.Store.GetValue ( ConfiguredApplication.Instance.KeyFeedback );
				// Example: if yesterday's date is stored, sync runs and today is stored, so a
				// second login on the same day skips it.
				if ( string.IsNullOrEmpty ( lastSync ) || Misc.FormatDate ( DateTime.Now ) != lastSync )
				{
					Navigator.Synchronize ( App.AppState );
					ConfiguredApplication.Instance.Store.SetValue ( ConfiguredApplication.Instance.KeyFeedback, Misc.FormatDate ( DateTime.Now ) );
				}
			}

			ViewHelpers.DoNothingFirst ( );
			string target = StringDecoder.DecodeString ( 156258 );
			// The user name view's measured height and text size from the last layout pass are
			// copied into app-wide settings before this screen is left.
			ConfiguredApplication.theApp.StoredIntSetting = userNameField.MainView.MeasuredHeight;
			ConfiguredApplication.theApp.ScaleFactor = ( ( TextView ) userNameField.MainView ).TextSize;
			Intent intent = ViewHelpers.CreateSettingsIntent ( this, target );
			ConfiguredApplication.Instance.Store.SetCounter ( 0 );
			// Request code 2 is not handled by HandleResult, so that activity's result is ignored
			// here.
			StartActivityForResult ( intent, 2 );
		}

		/// <summary>
		/// Opens the form activity with this screen's size, and with extra data when registration
		/// or a linked account applies.
		/// </summary>
		private void OpenForm ( string formName, bool modal, bool noHistory )
		{
			string activityName = StringDecoder.DecodeString ( 153895 );
			string caption = StringDecoder.DecodeString ( 156285 );
			int width = ViewHelpers.GetWidth ( this );
			int height = ViewHelpers.GetHeight ( this );
			XmlElement extraData = null;

			// Registration mode adds an element carrying the text of whichever extra fields exist.
			if ( registrationMode )
			{
				extraData = ConfiguredApplication.Instance.ConfigDocument.Document.CreateElement ( StringDecoder.DecodeString ( 156312 ) );
				if ( additionalField1 != null )
				{
					extraData.SetAttribute ( StringDecoder.DecodeString ( 156337 ), additionalField1.DisplayText );
				}
				if ( additionalField2 != null )
				{
					extraData.SetAttribute ( StringDecoder.DecodeString ( 156352 ), additionalField2.DisplayText );
				}
			}

			// When both conditions hold, the linked-account element replaces the registration
			// element.
			if ( linkedAccountName != null && linkedAccountId > 0 && linkedAccountToken != null )
			{
				extraData = ConfiguredApplication.Instance.ConfigDocument.Document.CreateElement ( StringDecoder.DecodeString ( 6676 ) );
				extraData.SetAttribute ( StringDecoder.DecodeString ( 6601 ), linkedAccountName );
				extraData.SetAttribute ( StringDecoder.DecodeString ( 6649 ), linkedAccountId.ToString ( ) );
				extraData.SetAttribute ( StringDecoder.DecodeString ( 6701 ), linkedAccountToken );
			}

			Intent intent = ViewHelpers.CreateFormIntent ( this, activityName, formName, caption, modal, width, height, -1, registrationMode, noHistory, extraData );
			// Request code 8 is the only code that HandleResult passes on to OnFormResult.
			StartActivityForResult ( intent, 8 );
		}

		/// <summary>
		/// The result code and intent data are not read; the outcome comes from the application's
		/// Callback object instead.
		/// </summary>
		protected override void OnActivityResult ( int requestCode, Result resultCode, Intent data )
		{
			base.OnActivityResult ( requestCode, resultCode, data );
			HandleResult ( requestCode, ConfiguredApplication.Instance.Callback );
		}

		private void HandleResult ( int requestCode, Result2 result )
		{
			if ( requestCode == 8 )
			{
				OnFormResult ( result );
			}
		}

		/// <summary>
		/// Handles the form's outcome and makes one more attempt to find a local user id before
		/// completing login.
		/// </summary>
		private void OnFormResult ( Result2 result )
		{
			if ( result == null )
			{
				return;
			}

			// A result of kind 0 with a true boolean value counts as failure: the message is shown
			// and the password field is focused.
			if (result.Kind == 0 && result.Value is bool && ( bool ) result.Value )
			{
				ShowDialog ( ConfiguredApplication.Instance.GetResourceString ( 2131427404 ) );
				passwordField.TakeFocus ( );
				return;
			}

			// A store still empty after the form shows a separate message and stops here.
			if ( ConfiguredApplication.Instance.Store.GetTotalCount ( ) == 0 )
			{
				ShowDialog ( ConfiguredApplication.Instance.GetResourceString ( 2131427542 ) );
				return;
			}

			int userId = -1;
			// The user id comes from one of three sources: a linked-account lookup, stored on
			// success together with its name, time and id; the configured auto-login credentials;
			// or the entered credentials.
			if ( linkedAccountId > 0 && !string.IsNullOrEmpty ( linkedAccountName ) && !string.IsNullOrEmpty ( linkedAccountToken ) )
			{
				userId = App.Store.GetSettingInt ( linkedAccountId, linkedAccountToken, -1 );
				if ( userId != -1 )
				{
					ConfiguredApplication.Instance.Store.SetIntValue ( StringDecoder.DecodeString ( 6630 ), userId );
					ConfiguredApplication.Instance.Store.SetValue ( StringDecoder.DecodeString ( 6601 ), linkedAccountName );
					ConfiguredApplication.Instance.Store.SetValue ( StringDecoder.DecodeString ( 156387 ), DateTime.Now.ToString ( ) );
					ConfiguredApplication.Instance.Store.SetIntValue ( StringDecoder.DecodeString ( 6649 ), linkedAccountId );
				}
			}
			else if ( ConfiguredApplication.Instance.GetConfigBool ( StringDecoder.DecodeString ( 154093 ), StringDecoder.DecodeString ( 154235 ), false ) )
			{
				userId = HashedStore.SaveHashed ( App, configuredUserName, configuredPassword );
			}
			else
			{
				userId = HashedStore.SaveHashed ( App, GetUserName ( ), GetPassword ( ) );
			}

			// Any id other than -1 completes login; -1 shows the failure message and focuses the
			// password.
			if ( userId != -1 )
			{
				CompleteLogin ( userId );
				return;
			}

			ShowDialog ( ConfiguredApplication.Instance.GetResourceString ( 2131427404 ) );
			passwordField.TakeFocus ( );
		}
	}
}
