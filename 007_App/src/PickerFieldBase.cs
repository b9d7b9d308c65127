/*
 * Base for form fields that pair a caption label (PrefixView) with a main control (MainView).
 * These fields fill combo-style lists, launch the camera or a file picker, open a list editor, and
 * write attached packages to XML. The constructor lays out both views, adds settings and attach
 * menu items when the host is an XmlDocumentActivity, and builds the list filter kept in Source,
 * which FillOptions rebuilds before reuse. Camera and picker launches first check runtime
 * permissions and store the pending request kind and target on the shared application object. They
 * then start an activity whose request code is the MessageKind value, and Activity.ShowProgress
 * blocks a second launch. Items holds the attached packages: BuildXml writes them and
 * SetValue(XmlElement) reads them back in the same element and attribute layout.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Xml;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;

using nornedex.General.Forms;
using App.Configuration;
using Storage;

namespace App
{
	/// <summary>
	/// Concrete subclasses supply the main control. The members here position it with its caption,
	/// fill it with list choices, and pass camera, picker and list-editor requests through the
	/// shared application object.
	/// </summary>
	public abstract class PickerFieldBase : UploadFieldBase 
	{
        /// <summary>
        /// Label view displayed before the main control
        /// </summary>
        public HostView PrefixView;

        /// <summary>
        /// Main Entry object, Most derived
        /// </summary>
        public View MainView;

        /// <summary>
        /// Packages attached to this field
        /// </summary>
        public Collection<PackageManifest> Items;

        /// <summary>
        /// Row filter handed to the store when binding or filling list choices; null means no
        /// filtering. It is set once at construction and rebuilt at the start of the generic branch
        /// of FillOptions.
        /// </summary>
        protected ComboChangeHandler Source;

        /// <summary>
        /// Delegate of type AsyncLoadHandler that subclasses can assign to supply choices as a
        /// task.
        /// </summary>
        public AsyncLoadHandler LoadHandler;
        
        /// <summary>
        /// Order matters: the caption is created first. MainView then gets its flag, a sequence
        /// value drawn from the owning section's NextSequence (so each field in a section takes the
        /// next value), and a width scaled from the configured field width while keeping its
        /// current height. Source is built last, once base construction and both views are in
        /// place.
        /// </summary>
        public PickerFieldBase(ControlNode owner, XmlElement element, View mainView, bool addToLayout) : base(owner, element) {
            PrefixView = addSecondaryNuggetLabel("");
            MainView = mainView;
            ViewHelpers.ApplyViewFlag(MainView, true);
            // The owner's parent must be a FormSection; any other type makes this cast throw
            // InvalidCastException.
            ViewHelpers.ApplyViewValue(MainView, ((FormSection)(object)owner.Parent).NextSequence());
            ViewHelpers.SetSize(MainView, ScaleWidth(App.Layout.FieldWidth), MainView.Height);

            // Only callers that pass addToLayout get the widget sized into the layout here; the
            // others size it themselves.
            if (addToLayout) {
                setWidgetSize(MainView);
            }

            // The settings entries and the attach entry are added only for XmlDocumentActivity
            // hosts, and only when a ViewHolder can be created from the caption view; otherwise
            // the caption gets no menu items.
            if (Activity is XmlDocumentActivity) {
                ViewHolder holder = ViewHolder.Create((View)PrefixView);
                if (holder != null) {
                    // Each settings entry pairs a resource title with the field's attribute text,
                    // and the two click handlers re-read the same attributes when clicked.
                    holder.AddNamedItem(ConfiguredApplication.Instance.GetResourceString(2131427439), 
                        GetAttributeText(StringDecoder.DecodeString(167260), ""), new EventHandler(OnPrimarySettingsClicked));
                    holder.AddNamedItem(ConfiguredApplication.Instance.GetResourceString(2131427403), 
                        GetAttributeText(StringDecoder.DecodeString(128282), ""), new EventHandler(OnSecondarySettingsClicked));
                    // The attach entry appears only when the host document reports CanDelete.
                    if (((XmlDocumentActivity)(object)Activity).CanDelete) {
                        holder.AddItem(ConfiguredApplication.Instance.GetResourceString(2131427401), new EventHandler(OnAttachClicked));
                    }
                }
            }

            // Built after the menu so the filter can look up other fields through Activity and
            // Layout.
            Source = CreateSourceFilter();
		}

        /// <summary>
        /// Build the list filter described by the field's filter attribute
        /// </summary>
        /// <returns>Filter for the list items or null</returns>
        private ComboChangeHandler CreateSourceFilter() {
            // Returns null when the filter attribute is empty, matches none of the recognised
            // forms, or leaves nothing once its prefix is removed. The lower-cased value is
            // compared with two keywords and then with four prefixes in turn, and the first match
            // decides the filter type. Replace removes every occurrence of the prefix text from
            // the original value, leaving the remainder as the key.
            string filter = ReadAttribute(StringDecoder.DecodeString(166971), "");
            if (!String.IsNullOrEmpty(filter)) {
                if (filter.ToLower() == StringDecoder.DecodeString(167000)) {
                    // The user filter and page filter each take an integer read from the layout
                    // under this field's Name at the index given by CountPreviousSiblings, so
                    // repeated copies of the field each read their own value.
                    int userKey = Layout.GetIntValue(-1, Name, CountPreviousSiblings());
                    return new ComboChangeHandler(new UserAccessFilter(Layout, userKey).Matches);
                }
                if (filter.ToLower() == StringDecoder.DecodeString(167021)) {
                    int pageKey = Layout.GetIntValue(-1, Name, CountPreviousSiblings());
                    return new ComboChangeHandler(new UserPageFilter(Layout, pageKey).Matches);
                }
                // Plain prefix form: whatever remains after the prefix is used as the page key
                // unchanged.
                if (filter.ToLower().StartsWith(StringDecoder.DecodeString(167040))) {
                    string key = filter.Replace(StringDecoder.DecodeString(167040), "");
                    if (!String.IsNullOrEmpty(key)) {
                        return new ComboChangeHandler(new PageKeyFilter(key).Matches);
                    }
                } else if (filter.ToLower().StartsWith(StringDecoder.DecodeString(167063))) {
                    string spec = filter.Replace(StringDecoder.DecodeString(167063), "");
                    if (!String.IsNullOrEmpty(spec)) {
                        string[] parts = spec.Split(';');
                        if (parts.Length == 4 && Layout != null) {
                            string expression = parts[3];
                            // Only a fourth part containing the marker text is expanded. The
                            // layout depth is temporarily set to this field's sibling index so the
                            // template resolves against the same repeat, then restored so other
                            // fields see the original depth.
                            if (expression.IndexOf(StringDecoder.DecodeString(96932)) != -1) {
                                int depth = Layout.Depth;
                                Layout.SetDepth(CountPreviousSiblings());
                                string expanded = Layout.ExpandTemplate(expression, null, Activity, null);
                                Layout.SetDepth(depth);
                                // The spec is rebuilt from the first three parts plus the expanded
                                // expression, using a format string.
                                spec = String.Format(StringDecoder.DecodeString(167100), parts[0], parts[1], parts[2], expanded);
                                // Dependency registration happens only while Source is still null,
                                // so once a filter exists, rebuilds from FillOptions do not
                                // register again. The other field's name is the text after the
                                // first '@', with the marker text removed and everything from the
                                // first '_' dropped; for example, a token 'city_2' gives 'city'.
                                if (Source == null) {
                                    string[] tokens = expression.Split('@');
                                    if (tokens.Length > 1) {
                                        string fieldName = tokens[1].Replace(StringDecoder.DecodeString(96932), "").Split('_')[0];
                                        if (!String.IsNullOrEmpty(fieldName)) {
                                            // The named field is searched at this field's sibling
                                            // index and the root level, and this field is
                                            // registered with the store as its dependent only if
                                            // the match is an UploadFieldBase.
                                            UploadFieldBase field = (object)Activity.FindField(fieldName, CountPreviousSiblings(), 
                                                Root.Level) as UploadFieldBase;
                                            if (field != null) {
                                                ConfiguredApplication.Instance.Store.RegisterDependency(field, this);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        return new ComboChangeHandler(new PageKeyFilter(spec).Matches);
                    }
                } else if (filter.ToLower().StartsWith(StringDecoder.DecodeString(167131))) {
                    string spec = filter.Replace(StringDecoder.DecodeString(167131), "");
                    if (!String.IsNullOrEmpty(spec)) {
                        string[] parts = spec.Split(';');
                        if (parts.Length == 4) {
                            if (Layout != null) {
                                string[] column = parts[3].Split(':');
                                string suffix = column.Length > 2 ? StringDecoder.DecodeString(4050) + column[2] : "";
                                int columnListId = ConfiguredApplication.Instance.Store.GetItemInt(Layout.Context.ListId, column[0], -1);
                                spec = String.Format(StringDecoder.DecodeString(167178), parts[0], parts[1], parts[2], columnListId, column[1], suffix);
                            }
                        }
                        return new ComboChangeHandler(new PageKeyFilter(spec).Matches);
                    }
                } else if (filter.ToLower().StartsWith(StringDecoder.DecodeString(167223))) {
                    string pageName = filter.Replace(StringDecoder.DecodeString(167223), "");
                    if (!String.IsNullOrEmpty(pageName)) {
                        return new ComboChangeHandler(new PageNameFilter(pageName).Matches);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Both settings handlers re-read their attribute at click time, so an attribute changed
        /// after construction reaches the settings screen.
        /// </summary>
        private void OnPrimarySettingsClicked(object sender, EventArgs e) {
            OpenSettings(ConfiguredApplication.Instance.GetResourceString(2131427439), 
                GetAttributeText(StringDecoder.DecodeString(167260), ""));
        }

        private void OnSecondarySettingsClicked(object sender, EventArgs e) {
            OpenSettings(ConfiguredApplication.Instance.GetResourceString(2131427403), 
                GetAttributeText(StringDecoder.DecodeString(128282), ""));
        }

        /// <summary>
        /// Requires parent.Parent to be a FormSection whose Parent is a PageLayout hosted by a
        /// LocationActivity; any other shape makes a cast throw. The host's width and height size
        /// the settings operation, which Application.RunOperation starts.
        /// </summary>
        private void OpenSettings(string title, string value) {
            LocationActivity host = (LocationActivity)(object)((PageLayout)(object)((FormSection)(object)parent.Parent).Parent).Host;
            int width = ViewHelpers.GetWidth(host);
            int height = ViewHelpers.GetHeight(host);
            SettingsActivity settings = new SettingsActivity(StringDecoder.DecodeString(6224), value, title, true, width, height);
            Application.RunOperation(settings);
        }

        /// <summary>
        /// Place the views in rows of equal width cells
        /// </summary>
        protected void ArrangeInGrid(ICollection views, int width, int columns, int top) {
            // Convenience overload that always resizes each view to the cell width.
            ArrangeInGrid(views, width, columns, top, true);
        }

        /// <summary>
        /// Place the views in rows of equal width cells
        /// </summary>
        protected void ArrangeInGrid(ICollection views, int width, int columns, int top, bool resize) {
            // The cell width splits what is left after one margin and the gaps between columns.
            // For example, width 400, Margin 10, Spacing 5 and 3 columns give (400 - 10 - 10) / 3
            // = 126 by integer division, placing views at left 10, 136 and 262 before wrapping. An
            // empty collection does nothing; columns must be positive, since 0 throws
            // DivideByZeroException.
            if (views.Count > 0) {
                int cellWidth = (width - App.Layout.Margin - (columns - 1) * App.Layout.Spacing) / columns;
                int left = App.Layout.Margin;
                int column = 0;
                // Every element must be a View, or the foreach cast throws InvalidCastException.
                foreach (View view in views) {
                    // With resize false, views keep their own width but the next position still
                    // advances by the cell width.
                    if (resize) {
                        ViewHelpers.SetMinimumWidth(view, cellWidth);
                    }
                    ViewHelpers.SetPosition(view, left, top);
                    left += cellWidth + App.Layout.Spacing;
                    column++;
                    // After the last column, top advances by the height of the view that completed
                    // the row plus RowSpacing. Only that view's height counts, not the tallest in
                    // the row.
                    if (column == columns) {
                        top += view.Height + App.Layout.RowSpacing;
                        left = App.Layout.Margin;
                        column = 0;
                    }
                }
            }
        }
        
        /// <summary>
        /// Designated method to handle clicking of control
        /// </summary>
        /// <param name="sender">Object to which event is attached</param>
        /// <param name="e">Event parameters</param>    
        public void OnCloseClicked(object sender, EventArgs e) {
            // Records this field as the invoking source on the application object, then asks for a
            // photo capture with no preset short file name.
            ConfiguredApplication.theApp.SetInvokingNuggetSource(this);
            RequestMediaAccess(MessageKind.CapturePhoto, null);
        }

 	    /// <summary>
 	    /// Manage permission request to capture photo
 	    /// </summary>
 	    /// <param name="sender">Object for which this action is taken</param>
        /// <param name="args">Event arguments that triggered this event</param>
        protected void OnPermissionDialogClicked(object sender, DialogClickEventArgs args) {

            // Which == -1 is the positive button of an Android dialog; any other button returns
            // without requesting. RequestMediaAccess also calls this with -1 to request directly
            // when no rationale is due.
            if (args.Which != -1) {
                return;
            }

            // On API level 30 and below two permissions are requested together, and above it only
            // the second one; both use request code 27.
            if ((int) Build.VERSION.SdkInt <= 30) {
                ((Android.App.Activity)Activity).RequestPermissions(new string[] {StringDecoder.DecodeString(145240), StringDecoder.DecodeString(167287)}, 27);
            } else {
                ((Android.App.Activity)Activity).RequestPermissions(new string[] {StringDecoder.DecodeString(167287)}, 27);
            }
	    }

        /// <summary>
        /// Requests a single permission with request code 34, and only on the positive button.
        /// </summary>
        public void OnPermissionRationaleClicked(object sender, DialogClickEventArgs args) {

            if (args.Which != -1) {
                return;
            }

            ((Android.App.Activity)Activity).RequestPermissions(new string[] { StringDecoder.DecodeString(167287) }, 34);
        }


        /// <summary>
        /// Has effect only on API level 30 and below. There, a positive click, or StartFilePicker's
        /// direct call with -1, requests the single storage permission with request code 28. Above
        /// level 30 it does nothing.
        /// </summary>
        protected void OnStoragePermissionDialogClicked(object sender, DialogClickEventArgs args) {

 	        if ((int) Build.VERSION.SdkInt <= 30) {
          		if (args.Which != -1) {
                    return;
                }
                
                ((Android.App.Activity)Activity).RequestPermissions(new string[] {StringDecoder.DecodeString(145240)}, 28);
	        }
	    }
	            
        /// <summary>
        /// Does nothing while Activity.ShowProgress is set; this method and StartFilePicker set it
        /// just before launching. If any needed permission is denied, it stores the short file name
        /// and kind, shows a rationale when Android says one is due or requests at once, and
        /// returns without launching. Only with all permissions granted does it persist the
        /// document and start the capture activity.
        /// </summary>
        public void RequestMediaAccess(MessageKind kind, string shortFileName) {
            if (Activity.ShowProgress) {
                return;
            }
            
            // Focus is cleared before any dialog or launch.
            ViewHelpers.ClearActivityFocus(Activity);

            Android.Content.Context hostContext = (Android.Content.Context)Activity;
            Android.App.Activity hostActivity = (Android.App.Activity)Activity;
            // A boolean element attribute, default false, adds two more permissions to the checks
            // in both API branches.
            bool extraPermissions = XmlHelper.GetBoolAttribute(Element, StringDecoder.DecodeString(145631), false);

            // API level 30 and below checks two base permissions, and above it only the second.
            // Because && binds tighter than ||, the extra pair counts only when extraPermissions
            // is true.
            if ((int) Build.VERSION.SdkInt <= 30) {
                if (ContextCompat.CheckSelfPermission(hostContext, StringDecoder.DecodeString(145240)) == Permission.Denied 
        				|| ContextCompat.CheckSelfPermission(hostContext, StringDecoder.DecodeString(167287)) == Permission.Denied 
                        || extraPermissions && (ContextCompat.CheckSelfPermission(hostContext, StringDecoder.DecodeString(115110)) == Permission.Denied 
        				    || ContextCompat.CheckSelfPermission(hostContext, StringDecoder.DecodeString(115027)) == Permission.Denied)) {
                    // Stored before any dialog or request, so they are set on whichever path
                    // follows.
                    ConfiguredApplication.theApp.SetInvokingShortFileName(shortFileName);
                    ConfiguredApplication.theApp.SetReportContext(kind);

                    // Rationales are tried in order: base permissions first, then each extra one.
                    // The first that is due shows its message and returns. Extra-permission
                    // rationales use the host document's OnPermissionRationaleAccepted handler
                    // instead of OnPermissionDialogClicked.
                    if (ActivityCompat.ShouldShowRequestPermissionRationale(hostActivity, StringDecoder.DecodeString(145240))
                        || ActivityCompat.ShouldShowRequestPermissionRationale(hostActivity, StringDecoder.DecodeString(167287))) {
                        ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(167338), 
                            StringDecoder.DecodeString(115319), 
                            new EventHandler<DialogClickEventArgs>(OnPermissionDialogClicked));
                        return;
    				}
    				if (extraPermissions && ContextCompat.CheckSelfPermission(hostContext, StringDecoder.DecodeString(115110)) 
                            == Permission.Denied) {
                        if (ActivityCompat.ShouldShowRequestPermissionRationale(hostActivity, StringDecoder.DecodeString(115110))) {
    						ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(167512), 
    							StringDecoder.DecodeString(115319), 
    							new EventHandler<DialogClickEventArgs>(((XmlDocumentActivity)(object)Activity).OnPermissionRationaleAccepted));
                            return;
                        }
                    }
                    if (extraPermissions) {
				        if (ContextCompat.CheckSelfPermission(hostContext, StringDecoder.DecodeString(115027)) == Permission.Denied) {
                            if (ActivityCompat.ShouldShowRequestPermissionRationale(hostActivity, StringDecoder.DecodeString(115027))) {
                                ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(167656), 
                                    StringDecoder.DecodeString(115319), 
    							    new EventHandler<DialogClickEventArgs>(((XmlDocumentActivity)(object)Activity).OnPermissionRationaleAccepted));
                                return;
    						}
                        }
    				}
    				// No rationale is due, so permission is requested at once, as if the positive
    				// button had been pressed. OnPermissionDialogClicked requests only the base
    				// permissions, not the extra pair.
    				OnPermissionDialogClicked(null, new DialogClickEventArgs(-1));
                    return;
                }
            } else {
                // Same sequence as the branch above, but only the second base permission takes
                // part in the base check and rationale.
                if (ContextCompat.CheckSelfPermission(hostContext, StringDecoder.DecodeString(167287)) == Permission.Denied 
                        || extraPermissions && (ContextCompat.CheckSelfPermission(hostContext, StringDecoder.DecodeString(115110)) == Permission.Denied 
        				    || ContextCompat.CheckSelfPermission(hostContext, StringDecoder.DecodeString(115027)) == Permission.Denied)) {
                    ConfiguredApplication.theApp.SetInvokingShortFileName(shortFileName);
                    ConfiguredApplication.theApp.SetReportContext(kind);

                    if (ActivityCompat.ShouldShowRequestPermissionRationale(hostActivity, StringDecoder.DecodeString(167287))) {
                        ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(167804), 
                            StringDecoder.DecodeString(115319), 
                            new EventHandler<DialogClickEventArgs>(OnPermissionDialogClicked));
                        return;
    				}
    				if (extraPermissions) {
                        if (ContextCompat.CheckSelfPermission(hostContext, StringDecoder.DecodeString(115110)) == Permission.Denied) {
                            if (ActivityCompat.ShouldShowRequestPermissionRationale(hostActivity, StringDecoder.DecodeString(115110))) {
    						    ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(167512), 
                                    StringDecoder.DecodeString(115319), 
							        new EventHandler<DialogClickEventArgs>(((XmlDocumentActivity)(object)Activity).OnPermissionRationaleAccepted));
    						    return;
    					    }
                        }
                    }
    				if (extraPermissions) {
                        if (ContextCompat.CheckSelfPermission(hostContext, StringDecoder.DecodeString(115027)) == Permission.Denied) {
                            if (ActivityCompat.ShouldShowRequestPermissionRationale(hostActivity, StringDecoder.DecodeString(115027))) {
    							ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(167656), 
                                    StringDecoder.DecodeString(115319), 
    								new EventHandler<DialogClickEventArgs>(((XmlDocumentActivity)(object)Activity).OnPermissionRationaleAccepted));
    							return;
    						}
    					}
                    }
    				// Direct request when no rationale is due; as above, only the base permission
    				// is requested.
    				OnPermissionDialogClicked(null, new DialogClickEventArgs(-1));
                    return;
                }
            }

            // Set before launching so further calls are ignored until it is cleared.
            Activity.ShowProgress = true;
            // The open document is persisted first when the host is an XmlDocumentActivity.
            if (Activity is XmlDocumentActivity) {
                ((XmlDocumentActivity)(object)Activity).PersistDocument();
            }

            string sRootFolder = ViewHelpers.GetExternalFilesPath(ConfiguredApplication.Instance.DataDirectory);
            using (System.IO.FileStream stream = System.IO.File.Create(sRootFolder + System.IO.Path.DirectorySeparatorChar.ToString() 
                    + nornedex.General.Utilities.Misc.NewTempFileName())) {
                stream.Close();
            }
            nornedex.General.Utilities.FileHelper.DeleteFile(sRootFolder + System.IO.Path.DirectorySeparatorChar.ToString() 
                + nornedex.General.Utilities.Misc.NewTempFileName());

            // The capture target is a file under the external files path. It is exposed to the
            // camera app through FileProvider with an authority made of the package name plus a
            // suffix, which must match a provider declared for the app or GetUriForFile throws.
            Java.IO.File tempDir = new Java.IO.File(sRootFolder, nornedex.General.Utilities.Misc.NewTempFileName());
            string mPackageName = hostContext.PackageName + StringDecoder.DecodeString(3698);
            
            Android.Net.Uri uriSavedImage = FileProvider.GetUriForFile(hostContext, mPackageName, tempDir);

            Intent cameraIntent = new Intent(StringDecoder.DecodeString(167915));
            // The content URI goes into the intent as a parcelable extra.
            cameraIntent.PutExtra(StringDecoder.DecodeString(167984), (IParcelable)uriSavedImage);

            // Stored again here because the granted path reaches this point without passing the
            // stores in the denied branches.
            ConfiguredApplication.theApp.SetInvokingShortFileName(shortFileName);
            
            // The request code is the MessageKind value, so results of different capture kinds
            // arrive with different codes.
            hostActivity.StartActivityForResult(cameraIntent, (int)kind);
		}

        /// <summary>
        /// Gets the compressor from the layout configuration and requests garbage collection before
        /// uploading the file as captured.
        /// </summary>
        public void ValidateAndShowMessage(string fileName, bool showMessage) {
            ImageCompressor compressor = Layout.Configuration.GetImageCompressor();
            ConfiguredApplication.CollectGarbage();
            
            // Resolves to the overload that takes showMessage third.
            Upload(fileName, true, showMessage, compressor);
        }
		
		/// <summary>
		/// The Upload overloads and ValidateWithMessage all forward to a six-argument Upload with
		/// false as the last argument. Only ValidateWithMessage passes a message, and the two
		/// four-argument overloads differ only in parameter order.
		/// </summary>
		public bool Upload(string fileName, bool isCaptured, ImageCompressor compressor) {
            return Upload(fileName, isCaptured, false, null, compressor, false);
		}

        public bool ValidateWithMessage(string fileName, bool isCaptured, ImageCompressor compressor, string message) {
            return Upload(fileName, isCaptured, false, message, compressor, false);
        }

        public bool Upload(string fileName, bool isCaptured, ImageCompressor compressor, bool showMessage) {
            return Upload(fileName, isCaptured, showMessage, null, compressor, false);
        }

        public bool Upload(string fileName, bool isCaptured, bool showMessage, ImageCompressor compressor) {
            return Upload(fileName, isCaptured, showMessage, null, compressor, false);
        }

        /// <summary>
        /// The first matching type wins, in this order: a direct combo, a combo with buttons, a
        /// combo row, a field layout, any IComboHost, then, for an OptionGroupControl, the invoking
        /// table cell if it is an IFormHost. Returns null when none apply.
        /// </summary>
        public ComboBoxEx ResolveComboBox() {
            if (MainView is ComboBoxEx) {
                return (ComboBoxEx)(object)MainView;
            } else if (MainView is ComboBoxWithButtons) {
                return ((ComboBoxWithButtons)(object)MainView).ComboBox;
            } else if (MainView is ComboBoxRow) {
                return ((ComboBoxRow)(object)MainView).ComboEditor;
            } else if (MainView is FieldLayout) {
                return ((FieldLayout)(object)MainView).Selector;
            } else if (MainView is IComboHost) {
                return ((IComboHost)(object)MainView).GetComboBox();
            } else if (this is OptionGroupControl) {
                IFormHost formHost =
                    (object)ConfiguredApplication.theApp.GetInvokingTableCell((OptionGroupControl)(object)this) as IFormHost;
                if (formHost != null) {
                    return formHost.GetComboBoxEx();
                }
            }
            return null;
        }
        
        /// <summary>
        /// Picks files as MessageKind.PickFiles with updateUi false.
        /// </summary>
        protected void StartFilePicker(View view, FileLocation location) {
            StartFilePicker(view, location, MessageKind.PickFiles, false);
        }
        
        /// <summary>
        /// Picks as MessageKind.PickImage with updateUi false.
        /// </summary>
        protected void StartDocumentPicker(View view, FileLocation location) {
            StartFilePicker(view, location, MessageKind.PickImage, false);
        }
        
        /// <summary>
        /// Stores the short file name, then opens the picker as PickDocument with updateUi true.
        /// PickDocument never takes the direct-upload shortcut in StartFilePicker, so the picker
        /// opens unless a launch is in progress or permission is missing.
        /// </summary>
        public void StartCapture(View view, string shortFileName) {
            string sRootFolder = ItemNames.GetReceivingFolder();
		    FileLocation location = new FileLocation(
		            ConfiguredApplication.Instance.GetResourceString(2131427505), 
		            sRootFolder, 
		            ConfiguredApplication.Instance.GetResourceString(2131427525));

            ConfiguredApplication.theApp.SetInvokingShortFileName(shortFileName);

            StartFilePicker(view, location, MessageKind.PickDocument, true);
        }

        /// <summary>
        /// Let the user pick a file, or upload the given file directly
        /// </summary>
        /// <param name="view">The view that started the action</param>
        /// <param name="location">The file to be uploaded</param>
        /// <param name="kind">Request code for onActivityResult</param>
        /// <param name="updateUi">true for update of UI upon returning, otherwise false</param>        
        public void StartFilePicker(View view, FileLocation location, MessageKind kind, bool updateUi) {
            // Ignored while a launch is in progress.
            if (Activity.ShowProgress) {
                return;
            }

            ViewHelpers.DoNothingSecond();
            ViewHelpers.ClearActivityFocus(Activity);

            // On API level 30 and below, a denied storage permission stores the kind and this
            // field's list context (location and updateUi) on the application object. It then
            // shows a rationale or requests permission directly, and returns without opening a
            // picker.
            if ((int) Build.VERSION.SdkInt <= 30) {
                if (ContextCompat.CheckSelfPermission((Android.Content.Context)Activity, StringDecoder.DecodeString(145240)) == Permission.Denied) {
                    ConfiguredApplication.theApp.SetReportContext(kind);
                    ConfiguredApplication.theApp.SetListContext(this, location, updateUi);

                    if (ActivityCompat.ShouldShowRequestPermissionRationale((Android.App.Activity)Activity, StringDecoder.DecodeString(145240)))
    				{
                        ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(145323), 
                            StringDecoder.DecodeString(115319), 
    						new EventHandler<DialogClickEventArgs>(OnStoragePermissionDialogClicked));
                        return;
		            }
                    OnStoragePermissionDialogClicked(null, new DialogClickEventArgs(-1));
		            return;
                }
            }

            Intent galleryIntent;

            // For any kind except PickDocument, a location that already names a file is uploaded
            // directly as not captured, with no picker. A successful upload shows a dialog keyed
            // by the base name, the method returns either way, and ShowProgress is not set on this
            // path.
            if (kind != MessageKind.PickDocument) {
                ImageCompressor compressor = Layout.Configuration.GetImageCompressor();
                if (String.IsNullOrEmpty(location.FileName) == false) {
                    if (Upload(location.FullPath, false, compressor, false)) {
                        Activity.ShowDialog(location.BaseName);
                    }
                    return;
                }
            }

            galleryIntent = new Intent(StringDecoder.DecodeString(167997));
            // PickImage uses one MIME type and every other kind another; PickFiles also sets a
            // boolean extra to true.
            if (kind == MessageKind.PickImage) {
                galleryIntent.SetType(StringDecoder.DecodeString(168064));
            } else {
                galleryIntent.SetType(StringDecoder.DecodeString(168079));
            }
            galleryIntent.AddCategory(StringDecoder.DecodeString(168094));
	        if (kind == MessageKind.PickFiles) {
	            galleryIntent.PutExtra(StringDecoder.DecodeString(168159), true);
	        }
	        // The invoking source is set only when updateUi is false.
	        if (!updateUi) {
	            ConfiguredApplication.theApp.SetInvokingNuggetSource(this);
	        }
            Activity.ShowProgress = true;
	        ((Android.App.Activity)Activity).StartActivityForResult(galleryIntent, (int)kind);
        }
		    
		/// <summary>
		/// Unlike StartFilePicker, this skips the ShowProgress check, focus clearing and permission
		/// check, and always uses request code 11.
		/// </summary>
		protected void StartDirectPicker(View view, FileLocation location) {
            ViewHelpers.DoNothingSecond();
            Intent chooserIntent = new Intent(StringDecoder.DecodeString(167997));
            chooserIntent.SetType(StringDecoder.DecodeString(168079));
            chooserIntent.AddCategory(StringDecoder.DecodeString(168094));
            
            ConfiguredApplication.theApp.SetInvokingNuggetSource(this);
            
            ((Android.App.Activity)Activity).StartActivityForResult(chooserIntent, 11);
        }

        /// <summary>
        /// Builds a location in the receiving folder from two resource strings and starts the file
        /// picker for the view behind the clicked menu item.
        /// </summary>
        private void OnAttachClicked(object sender, EventArgs e) {
            string sRootFolder = ItemNames.GetReceivingFolder();
            FileLocation location = new FileLocation(
                ConfiguredApplication.Instance.GetResourceString(2131427505), 
                sRootFolder, 
                ConfiguredApplication.Instance.GetResourceString(2131427525));
		    
		    View view = ViewHelpers.PassView(ViewHolder.GetViewOf(sender));
		    
		    StartFilePicker(view, location);
        }

        /// <summary>
        /// Disables MainView rather than clearing a stored value.
        /// </summary>
        public override void ResetValue() {
            MainView.Enabled = false;
        }
        
        public override void SetChildVisibility(View child) {
            // When MainView sits in its own container rather than directly in the root container,
            // that container is configured; otherwise the caption and MainView are configured
            // separately.
            if (ViewHelpers.FindParentViewGroup(MainView) != Root.ContainerView) {
                ViewHelpers.ConfigureTab((View)ViewHelpers.FindParentViewGroup(MainView), child);
            } else {
                ViewHelpers.ConfigureTab((View)PrefixView, child);
                ViewHelpers.ConfigureTab(MainView, child);
            }
        }
        
		public override void SetEnabledState(bool enabled) {
	        // Shows or hides the views; the caption is touched only when present.
	        if (PrefixView != null) {
                ViewHelpers.SetViewVisible((View)PrefixView, enabled);
            }
	        ViewHelpers.SetViewVisible(MainView, enabled);
	    }
	    
        public override void DetachViews() {
            ViewHelpers.DisableViewTree(PrefixView);
            ViewHelpers.DisableViewTree(MainView);
        }

		/// <summary>
		/// True when vw is MainView itself or lies inside it; the caption is not searched.
		/// </summary>
		public override bool ContainsView(View vw) {
	        if (MainView == vw) {
	            return true;
	        } else if (MainView != null) {
	            return ViewHelpers.ContainsView(MainView, vw);
	        } else {
	            return false;
	        }
	    }
	    
	    /// <summary>
	    /// Top positions stay fixed; only the left edges move, by an offset that may be negative.
	    /// </summary>
	    public void OffsetHorizontally(int offset) {
	        if (PrefixView != null) {
                ViewHelpers.SetPosition((View)PrefixView, ((View)PrefixView).Left + offset, ((View)PrefixView).Top);
            }
            ViewHelpers.SetPosition(MainView, MainView.Left + offset, MainView.Top);
        }
        
        /// <summary>
        /// Tells the section that owns Item that node moved.
        /// </summary>
        protected void SetSelectionObject(TabNode node) {
            ((FormSection)(object)Item.Parent).OnItemMoved(node);
        }

        public void Rebind(TabNode node) {
            // ContentView is captured before repositioning so focus can return to the same control
            // afterwards.
            View callControl = ContentView;
            FormSection section = (FormSection)(object)Item.Parent;
            // With a node the section repositions just that node; with null it rearranges
            // everything.
            if (node != null) {
                section.Reposition(node);
            } else {
                section.Arrange();
            }
            // Focus is restored only if the control still belongs to this field and is a text box,
            // a button, or a combo with buttons.
            if (ContainsView(callControl)) {
                if (callControl is nornedex.Android.UI.TextBox 
                        || callControl is nornedex.Android.UI.ButtonEx
                        || callControl is ComboBoxWithButtons) {
                    ViewHelpers.RequestFocusIfPresent(callControl);
                }
            }
        }

        protected void Rebind() {
            Rebind(null);
        }

		/// <summary>
		/// Shouldn't need to do much other than set focus
		/// </summary>
		/// <returns></returns>
		public override bool TakeFocus() {

	        // Reports success even when MainView cannot take focus.
	        ViewHelpers.RequestFocusIfPresent(MainView);
	        return true;
	    }

		/// <summary>
        /// Get the action control
        /// </summary>
        /// <returns>Control to perform action or null</returns>
        public override View ContentView {
            get {
                // Returns MainView when it has focus, otherwise the first matching child under it,
                // and null when there is no MainView.
                if (MainView != null) {
                    if (ViewHelpers.IsViewFocused(MainView)) {
                        return MainView;
                    } else {
                        return ViewHelpers.FindFirstMatchingChild(MainView);
                    }
                }
                return null;
            }
        }
		
		/// <summary>
        /// Text of the underlying control
        /// </summary>
        public string DisplayText {
            get {
                return ViewHelpers.GetViewText(MainView);
            }
        }
        
        /// <summary>
        /// visual element on screen to represent MainView
        /// </summary>
        public View Control {
            get {
                return MainView;
            }
        }

        /// <summary>
        /// Left corresponding to control rendered
        /// </summary>
        public int LeftEdge {
            get {
                // Takes the leftmost of the two views, or MainView alone without a caption.
                if (PrefixView == null) {
                    return MainView.Left;
                } else {
                    return Math.Min(((View)PrefixView).Left, MainView.Left);
                }
            }
        }

        /// <summary>
        /// Right corresponding to control rendered
        /// </summary>
        public int RightEdge {
            get {
                // Takes the rightmost of the two views, or MainView alone without a caption.
                if (PrefixView != null) {
                    return Math.Max(((View)PrefixView).Right, MainView.Right);
                } else {
                    return MainView.Right;
                }
            }
        }

        /// <summary>
        /// Spans both views: a caption from 0 to 80 and MainView from 90 to 300 give LeftEdge 0,
        /// RightEdge 300 and TotalWidth 300.
        /// </summary>
        public int TotalWidth {
            get {
                return RightEdge - LeftEdge;
            }
        }

        /// <summary>
        /// Bottom corresponding to control rendered
        /// </summary>
        public override int Width {
            // Returns the lowest bottom edge of the two views (the larger Bottom value), a
            // vertical coordinate; RealignLabel compares it before and after a resize.
            get {
                if (PrefixView != null) {
                    return Math.Max(((View)PrefixView).Bottom, MainView.Bottom);
                } else {
                    return MainView.Bottom;
                }
            }
        }

        /// <summary>
        /// Height corresponding to control rendered
        /// </summary>
        public int TotalHeight {
            // Lowest bottom minus highest top: tops 10 and 12 with bottoms 40 and 50 give 50 - 10
            // = 40.
            get {
                return Width - Height;
            }
        }

        /// <summary>
        /// Top corresponding to control rendered
        /// </summary>
        public override int Height {
            // Returns the highest top edge of the two views (the smaller Top value).
            get {                               
                if (PrefixView != null) {
                    return Math.Min(((View)PrefixView).Top, MainView.Top);
                } else {
                    return MainView.Top;
                }
            }
        }

        /// <summary>
        /// set bounds on the underlying control
        /// </summary>
        /// <param name="left">X position</param>
        /// <param name="top">Specification for top position</param>
		public override void LayoutItem(int left, int top) {
            // Positions the caption and MainView together, starting at left and top.
            arrangeCaptionedWidget(left, PrefixView, MainView, top);
        }
		
		/// <summary>
		/// Get the list id corresponding to the fill type
		/// </summary>
		/// <param name="fillType">Fill type of the list</param>
		/// <returns>List id</returns>
		protected int MapStatusCode(string fillType) {
		    // An empty fill type falls back to an integer attribute (default -1), each recognised
		    // name maps to a fixed negative code, and any other name is looked up by name in the
		    // config store. The comparisons are exact and case-sensitive.
		    int storageType = -1;
		    if (String.IsNullOrEmpty(fillType)) {
		        storageType = GetIntAttribute(StringDecoder.DecodeString(96558), -1);
		    } else if (fillType == StringDecoder.DecodeString(143203)) {
                storageType = -2;
            } else if (fillType == StringDecoder.DecodeString(114333)) {
            	storageType = -3;
        	} else if (fillType == StringDecoder.DecodeString(93424)) {
        		storageType = -4;
        	} else if (fillType == StringDecoder.DecodeString(135391)) {
        		storageType = -5;
			} else if (fillType == StringDecoder.DecodeString(143236)) {
				storageType = -13;
			} else if (fillType == StringDecoder.DecodeString(96663)) {
				storageType = -10;
			} else if (fillType == StringDecoder.DecodeString(168230)) {
				storageType = -11;
        	} else {
                storageType = ConfiguredApplication.Instance.Store.ConfigStore.GetCountByName(fillType);
            }
            return storageType;
		}

        /// <summary>
        /// set the Options in target underlying combo to default options
        /// </summary>
        /// <param name="comboBox">Underlying combo</param>
        public void FillOptions(ComboBoxEx comboBox) {
            FillOptions(comboBox, -1, "");
        }
        
        /// <summary>
        /// set the Options in target underlying combo to default options
        /// </summary>
        /// <param name="comboBox">Underlying combo</param>
        /// <param name="constId">Id of the constant list</param>
        /// <param name="constVal">Column of the constant list</param>
        public void FillOptions(ComboBoxEx comboBox, int constId, string constVal) {
            FillOptions(comboBox, constId, constVal, -1, null);
        }
		
		protected int ParseId(string text) {
	        // Empty or null text gives -1; any other text must be an integer, or int.Parse throws
	        // FormatException.
	        if (!String.IsNullOrEmpty(text)) {
		        return int.Parse(text);
		    } else {
		        return -1;
		    }
	    }

        /// <summary>
        /// set the Options in target underlying combo to default options
        /// </summary>
        /// <param name="comboHost">Underlying combo</param>
        public void PopulateOptions(IComboHost comboHost) {
            PopulateOptions(comboHost, null);
        }

        /// <summary>
        /// set the Options in target underlying combo to default options
        /// </summary>
        /// <param name="comboHost">Underlying combo</param>
        /// <param name="cacheItem">Cached list information</param>
        public void PopulateOptions(IComboHost comboHost, CacheItem cacheItem) {
            // The current value is read before the list is refilled and written back afterwards
            // with SetValue.
            string currentValue = GetValue();
            bool generateFullListCheck = true;
            // Attribute-driven sources are tried only with a Template or a cache item, in this
            // order: the column attribute, the condition attribute, then the script function. The
            // first non-empty one fills the list, and anything else falls through to the default
            // fill.
            if (Template != null || cacheItem != null) {
                string choosedCols = ReadAttribute(StringDecoder.DecodeString(159023), "");
                if (!String.IsNullOrEmpty(choosedCols)) {
                    // Template takes precedence over cacheItem. A list id of -1 falls back to the
                    // count configured under the endpoint path, then to the parent document's
                    // context list.
                    int choosedColl = Template != null 
                        ? Template.ListId 
                        : cacheItem.ListId;
                    if (choosedColl == -1) {
                        choosedColl = ConfiguredApplication.theApp.Store.ConfigStore.GetCountByName(ConfiguredApplication.theApp.EndpointPath);
                    }
                    if (choosedColl == -1) {
                        FormXmlProcessor processor = Layout != null
                            ? Layout.ParentDocument
                            : null;
                        if (processor != null) {
                            choosedColl = processor.Context.ListId;
                        }
                    }

                    FillOptions(comboHost.GetComboBox(), -1, null, choosedColl, choosedCols);
                    generateFullListCheck = false;
                } else {
                    string choosedCond = ReadAttribute(StringDecoder.DecodeString(158976), "");
                    if (!String.IsNullOrEmpty(choosedCond)) {
                        // A condition list id of -1 falls back to a setting read from the
                        // endpoint's list when that id is positive, then to the parent document's
                        // condition list.
                        int choosedColl = Template != null
                            ? Template.ConditionListId
                            : cacheItem.ConditionListId;
                        if (choosedColl == -1) {
                            int endpointListId = ConfiguredApplication.theApp.Store.ConfigStore.GetCountByName(ConfiguredApplication.theApp.EndpointPath);
                            if (endpointListId > 0) {
                                choosedColl = ConfiguredApplication.theApp.Store.ConfigStore.GetIntSetting(endpointListId);
                            }
                        }
                        if (choosedColl == -1) {
                            FormXmlProcessor processor = Layout != null
                                ? Layout.ParentDocument
                                : null;
                            if (processor != null) {
                                choosedColl = processor.Context.ConditionListId;
                            }
                        }
                        FillOptions(comboHost.GetComboBox(), choosedColl, choosedCond);
                        generateFullListCheck = false;
                    } else {
                        string runScriptFunction =
                            ReadAttribute(StringDecoder.DecodeString(168261), "");
                        if (!String.IsNullOrEmpty(runScriptFunction)) {
                            // The script branch passes the current user id and the function name
                            // as the condition pair.
                            FillOptions(comboHost.GetComboBox(), -1, null, -1, null, 
                                ConfiguredApplication.Instance.UserId, runScriptFunction);
                            generateFullListCheck = false;
                        }
                    }
                }
            }
            
            if (generateFullListCheck) {
                FillOptions(comboHost.GetComboBox());
            }
            
            SetValue(currentValue);
        }
        
		/// <summary>
        /// set the Options in target underlying combo to default options
        /// </summary>
        /// <param name="comboBox">Underlying combo</param>
        /// <param name="constId">Id of the constant list</param>
        /// <param name="constVal">Column of the constant list</param>
        /// <param name="scope">Id of the scope list</param>
        /// <param name="scopeCol">Column of the scope list</param>
		protected void FillOptions(ComboBoxEx comboBox, int constId, string constVal,
		        int scope, string scopeCol) {
		    FillOptions(comboBox, constId, constVal, scope, scopeCol, -1, null);
		}
		
		/// <summary>
        /// set the Options in target underlying combo to default options
        /// </summary>
        /// <param name="comboBox">Underlying combo</param>
        /// <param name="constId">Id of the constant list</param>
        /// <param name="constVal">Column of the constant list</param>
        /// <param name="scope">Id of the scope list</param>
        /// <param name="scopeCol">Column of the scope list</param>
        /// <param name="scope1">Id of the condition list</param>
        /// <param name="scope1Val">Column of the condition list</param>
		protected void FillOptions(ComboBoxEx comboBox, int constId, string constVal, int scope, 
		        string scopeCol, int scope1, string scope1Val) {
			// typeOfResult, the list id, comes from the first pair supplied: the constant list,
			// then the scope, then the condition list. If none resolves, MapStatusCode on the
			// fill-type attribute decides.
			string fillType = ReadAttribute(StringDecoder.DecodeString(96646), "");
			int typeOfResult = -1;
			string columnName = null;
			int choosedColl = -1;
			bool addCode;
			if (constId != -1) {
                // A value containing the marker text is split on '/' and used only if it has
                // exactly two parts: the first names a setting holding a list id, the second a
                // column of that item. For example, constId 5 with 'a/b', setting 'a' = '12' and
                // item 12's 'b' = '40', gives typeOfResult 40. Without the marker, the setting
                // itself holds the id.
                if (constVal.IndexOf(StringDecoder.DecodeString(3961)) != -1) {
                    string[] constTypeArray = constVal.Split('/');
                    if (constTypeArray.Length == 2) {
                        if (int.TryParse(Application.Store.GetSettingValue(constId, constTypeArray[0]), out choosedColl)) {
                            columnName = Application.Store.GetItemValue(choosedColl, constTypeArray[1]);
                        }
                    }
                } else {
                    columnName = Application.Store.GetSettingValue(constId, constVal);
                }
                // An empty stored value leaves -1 for the fallback; a non-numeric one makes
                // ParseId throw.
                typeOfResult = ParseId(columnName);            
			 } else if (scope != -1 && !String.IsNullOrEmpty(scopeCol)) {
                if (scopeCol.IndexOf(StringDecoder.DecodeString(3961)) != -1) {
                    string[] constTypeArray = scopeCol.Split('/');
                    if (constTypeArray.Length == 2) {
                        if (int.TryParse(Application.Store.GetSettingValue(scope, constTypeArray[0]), out choosedColl)) {
                            columnName = Application.Store.GetItemValue(choosedColl, constTypeArray[1]);
                        }
                    }
                } else {
                    columnName = Application.Store.GetSettingValue(scope, scopeCol);
                }
                typeOfResult = ParseId(columnName);            
			 } else if (scope1 != -1 && !String.IsNullOrEmpty(scope1Val)) {
                if (scope1Val.IndexOf(StringDecoder.DecodeString(3961)) != -1) {
                    string[] constTypeArray = scope1Val.Split('/');
                    if (constTypeArray.Length == 2) {
                        if (int.TryParse(Application.Store.GetSettingValue(scope1, constTypeArray[0]), out choosedColl)) {
                            columnName = Application.Store.GetItemValue(choosedColl, constTypeArray[1]);
                        }
                    }
                } else {
                    columnName = Application.Store.GetSettingValue(scope1, scope1Val);
                }
                typeOfResult = ParseId(columnName);            
            }
            if (typeOfResult == -1) {
                typeOfResult = MapStatusCode(fillType);
            }

			// addCode comes from a boolean attribute, default false, and is passed to both fill
			// paths.
			addCode = GetBoolAttribute(StringDecoder.DecodeString(93499), false);
			
			// Fixed list kinds bind through BindItems with a default key: four fill-type names, or
			// a resolved code of -3 or -15. Everything else goes through the generic path below.
			if (fillType == StringDecoder.DecodeString(143203)
                    || (fillType == StringDecoder.DecodeString(114333)
                    || (fillType == StringDecoder.DecodeString(135391)
                    || (fillType == StringDecoder.DecodeString(143236) 
                        || typeOfResult == -3 || typeOfResult == -15)))) {
                int defValKey = GetIntAttribute(StringDecoder.DecodeString(91101), -1);
                // -15 takes its default key from the host document's condition list instead of the
                // attribute.
                if (typeOfResult == -15) {
                    if (Activity is XmlDocumentActivity) {
                        defValKey = ((XmlDocumentActivity)(object)Activity).HandlerContext.Context.ConditionListId;
                    }
                }
                
                // The default value text is template-expanded through Layout when there is one,
                // otherwise through ComboBoxRow's static expander.
                string defVal = Layout != null 
                    ? Layout.ExpandTemplate(ReadAttribute(StringDecoder.DecodeString(93455), ""), null, Activity, null)
                    : ComboBoxRow.ExpandTemplate(
                        ReadAttribute(StringDecoder.DecodeString(93455), ""), null, null);

                Application.Store.BindItems(comboBox, typeOfResult, 
                    new ParameterResolver(Context.FindNodeByKey), 
                    defVal, addCode, defValKey, Source);

                // For one fill type, child items of a parent are also loaded when a boolean
                // attribute is set or the user is the default user. The parent is constId first,
                // then the default key, then the value of a node found by key. A parent value with
                // the marker prefix is parsed as a Guid, any other as an int, which throws on
                // non-numeric text.
                if (fillType == StringDecoder.DecodeString(114333) 
                        && (GetBoolAttribute(StringDecoder.DecodeString(94958), false)
                                || Application.IsDefaultUser)) {
                    object choosedOne = null;
                    if (constId != -1) {
                        Application.Store.LoadItemsForParent(comboBox, constId);
                        choosedOne = constId;
                    } else if (defValKey != -1) {
                        Application.Store.LoadItemsForParent(comboBox, defValKey);
                        choosedOne = defValKey;
                    } else {
                        UploadFieldBase myParent = (UploadFieldBase)(object)Context.FindNodeByKey(StringDecoder.DecodeString(75099));
                        if (myParent != null) {
                            string parentVal = myParent.GetValue();
                            if (!String.IsNullOrEmpty(parentVal)) {
                                if (parentVal.StartsWith(StringDecoder.DecodeString(69831))) {
                                    Guid guidParentVal = new Guid(parentVal);
                                    Application.Store.LoadItemsForParent(comboBox, guidParentVal);
                                    choosedOne = guidParentVal;
                                } else {
                                    int intParentVal = int.Parse(parentVal);
                                    Application.Store.LoadItemsForParent(comboBox, intParentVal);
                                    choosedOne = intParentVal;
                                }
                            }
                        }
                    }
                    
                    // The create-new entry, marked -102, is added only when the attribute is set
                    // and a parent was found.
                    if (GetBoolAttribute(StringDecoder.DecodeString(94958), false) && choosedOne != null) {
                        comboBox.AddCreateNewOption(choosedOne, -102);
                    }
                }
            } else {
				// Source is rebuilt here so a template filter is expanded again with current
				// values.
				Source = CreateSourceFilter();
				
				IComboHost mainParent = null;
				int condSubFilteringKey = -1;
                string targetType = getLookupTable();
                bool useFullList = false;
                string cond1CompFormId, defVal;
                if (!String.IsNullOrEmpty(targetType)) {
                    // The lookup field is searched at this field's sibling index first, then at
                    // index 0. When found, typeOfResult is reset to -1 and replaced by an id read
                    // from the selected item, or failing that from the lookup column. The lookup
                    // field then becomes mainParent and the list is later fitted to its widest
                    // entry.
                    IComboHost gen = (object)Activity.FindField(targetType, CountPreviousSiblings(), 
                        Root.Level) as IComboHost;
                    if (gen == null) {
                        gen = (object)Activity.FindField(targetType, 0, 
                            Root.Level) as IComboHost;
                    }
                    if (gen != null) {
                        typeOfResult = -1;
                        int selectedId = gen.GetComboBox().SelectedId();
                        if (selectedId != -1) {
                            string resultId = Application.Store.GetItemValue(selectedId, 
                                StringDecoder.DecodeString(168300));
                            int intResultId = ParseId(resultId);
                            if (intResultId != -1) {
                                typeOfResult = intResultId;
                            } else {
                                string resultIdCol = getLookupField();
                                if (!String.IsNullOrEmpty(resultIdCol)) {
                                    typeOfResult = Application.Store.GetItemInt(selectedId, 
                                        resultIdCol, -1);
                                }
                            }
                        } else {
                            // With no integer selection, a Guid selection is tried instead; any
                            // other selection leaves typeOfResult at -1.
                            object actualParameter = gen.GetComboBox().SelectedIdOrGuid();
                            if (actualParameter is Guid) {
                                string resultId = Application.Store.GetItemValue((Guid) actualParameter, 
                                    StringDecoder.DecodeString(168300));
                                int intResultId = ParseId(resultId);
                                if (intResultId != -1) {
                                    typeOfResult = intResultId;
                                } else {
                                    string resultIdCol = getLookupField();
                                    if (!String.IsNullOrEmpty(resultIdCol)) {
                                        typeOfResult = Application.Store.GetItemInt(selectedId, 
                                            resultIdCol, -1);
                                    }
                                }
                            }
                        }
                        mainParent = gen;
                        useFullList = true;
                    }
                }
                
                // A condition field, when found, supplies a key from its selected item that is
                // later set as the combo result. It also becomes mainParent, replacing any lookup
                // field.
                cond1CompFormId = ReadAttribute(StringDecoder.DecodeString(168327), "");
                if (!String.IsNullOrEmpty(cond1CompFormId)) {
	                IComboHost gen = (object)Activity.FindField(cond1CompFormId, CountPreviousSiblings(), 
	                    Root.Level) as IComboHost;
	                if (gen != null) {
                        if (gen.GetComboBox().SelectedId() != -1) {
                            string resultIdCol = ReadAttribute(StringDecoder.DecodeString(168368), "");
                            condSubFilteringKey = Application.Store.GetItemInt(gen.GetComboBox().SelectedId(), 
                                resultIdCol, -1);
                        }
                        mainParent = gen;
                        useFullList = true;
                    }
                }
                
                defVal = Layout != null 
                    ? Layout.ExpandTemplate(ReadAttribute(StringDecoder.DecodeString(93455), ""), null, Activity, null)
                    : ComboBoxRow.ExpandTemplate(
                        ReadAttribute(StringDecoder.DecodeString(93455), ""), null, null);
				// FillComboBox receives the type, the expanded default, addCode, mainParent and
				// the rebuilt Source, with -1 as the default key.
				Application.Store.FillComboBox(comboBox, typeOfResult, 
				    defVal, addCode, -1, mainParent, Source);

                // Precedence after filling: a create-new option when its attribute is set (or
                // another attribute is set and the user is the default user), else root items for
                // -4, else children unless the id is -6 or -11.
                if (GetBoolAttribute(StringDecoder.DecodeString(94958), false) 
                        || GetBoolAttribute(StringDecoder.DecodeString(168415), false) && Application.IsDefaultUser) {
                    AddCreateNewOption(typeOfResult, comboBox);
                    // A ListSettingEditor with a further attribute also gets an add button from
                    // its controller binding, when one exists.
                    if (this is ListSettingEditor && GetBoolAttribute(StringDecoder.DecodeString(168464), false)) {
                        ListSettingEditor editor = (ListSettingEditor)(object)this;
                        if (editor.Controller.Binding != null) {
                            editor.Controller.Binding.CreateAddButton();
                        }
                    }
                } else if (typeOfResult == -4) {
                    Application.Store.LoadRootItems(comboBox);
                } else if (typeOfResult != -6 && typeOfResult != -11) {
                    Application.Store.LoadChildren(comboBox, typeOfResult, Source);
                }
            
                // Set only when the condition field had a selection and its column yielded a key.
                if (condSubFilteringKey != -1) {
                    comboBox.SetResult(condSubFilteringKey.ToString());
                }
                
                // The minimum width is cleared before fitting so the combo can shrink to its
                // largest entry.
                if (useFullList) {
                    ViewHelpers.SetMinimumWidth(comboBox, 0);
                    ComboBoxEx.FitToLargest(comboBox, this);
                }
            }
            // Records which list id filled the combo, whichever branch ran.
            comboBox.ListIdInUse = typeOfResult;
		}
		
		public void AddCreateNewOption(int listId, ComboBoxEx comboBox) {
		    // For -4, root items are loaded and a create-new entry marked -101 is added. Its key
		    // comes from an attribute, defaulting to a setting read from the current user's key
		    // when that key is positive. Ids -6 and -11 get nothing, and any other id loads its
		    // children without a filter and adds an entry marked -100.
		    if (listId == -4) {
                Application.Store.LoadRootItems(comboBox);
                int defValKey = -1;
                int key = ConfiguredApplication.Instance.Store.GetCurrentUserKey();
                if (key > 0) {
                    defValKey = ConfiguredApplication.Instance.Store.ConfigStore.GetIntSetting(key);
                }
                comboBox.AddCreateNewOption(GetIntAttribute(StringDecoder.DecodeString(168501), defValKey), -101);
            } else if (listId != -6 && listId != -11) {
                Application.Store.LoadChildren(comboBox, listId, null);
                comboBox.AddCreateNewOption(listId, -100);
            }
        }
        
		public void ClearItems() {
            // Leaves Items null if it was never created.
            if (Items != null) {
                Items.Clear();
            }
        }
        
        public bool HasItems {
            get { 
                // False for both a null and an empty collection.
                if (Items != null) {
                    if (Items.Count > 0) {
                        return true;
                    }
                } 
                return false;
            }
        }

        protected void BindClearButton() {
            // Hooks OnSearchClicked, which opens the list editor, onto the caption view under a
            // resource-string name.
            ViewHelpers.AttachEventHandler(PrefixView, ConfiguredApplication.Instance.GetResourceString(2131427435), 
                new EventHandler(OnSearchClicked));
        }
        
		protected void AddItem(PackageManifest manifest) {
		    // Items is created on first use, so it stays null until a package is added. A null
		    // manifest is still added; the logging only runs for a manifest that has a Node.
		    if (Items == null) {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(168544));
                Items = new Collection<PackageManifest>();
            }
            Items.Add(manifest);
            if (manifest != null && manifest.Node != null) {
                string widget = StringDecoder.DecodeString(168607);
                Guid project = manifest.Id;
                ViewHelpers.LogInfo((widget + project.ToString() + StringDecoder.DecodeString(3961)) + manifest.Title);
                ViewHelpers.LogInfo(StringDecoder.DecodeString(168620) + manifest.Node.OuterXml);
            }
        }
		
		/// <summary>
		/// Open the list editor for the attached packages
		/// </summary>
        protected void OnSearchClicked(object sender, EventArgs e) {
				// Requires parent.Parent to be a FormSection with a PageLayout parent.
				PageLayout pageLayout = (PageLayout)(object)((FormSection)(object)parent.Parent).Parent;
				OpenListEditor(pageLayout);
		}

        protected void OpenListEditor(PageLayout pageLayout) {
            OpenListEditor(pageLayout, -1);
        }
        
		protected void OpenListEditor(PageLayout pageLayout, int mapGeometryId) {
            // Gathers display settings from the host document's configuration, resolves marker
            // ids, reads five expanded centre values, and records this field on the application
            // object before starting the list activity with request code 21. pageLayout.Host must
            // be an XmlDocumentActivity, or host is null and the first configuration read throws
            // NullReferenceException.
            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), 
                StringDecoder.DecodeString(168639));
            // Secondary documents are cleared before the editor opens.
            ConfiguredApplication.theApp.ClearSecondaryDocuments();
            string pageNameOfDetailsEntryPage = StringDecoder.DecodeString(168662);
            XmlDocumentActivity host = (object)pageLayout.Host as XmlDocumentActivity;
	        string text = GetSelectedText();
	        Android.Graphics.Color tvBackgroundColor = ViewHelpers.GetAccentColor(MainView);
            int numCols = host.HandlerContext.Configuration.ReadInt(StringDecoder.DecodeString(130937));
            // A column count of -1 in the configuration falls back to a count looked up by name.
            if (numCols == -1) {
                numCols = Application.Store.ConfigStore.GetCountByName(StringDecoder.DecodeString(166841));
            }
            int numRows = host.HandlerContext.Configuration.ReadInt(StringDecoder.DecodeString(130966));
            string captionName = host.HandlerContext.Configuration.ReadAttribute(StringDecoder.DecodeString(117146));
            string textBlankHintOut = host.HandlerContext.Configuration.ReadAttribute(StringDecoder.DecodeString(117185));
            string textBlankHintIn = host.HandlerContext.Configuration.ReadAttribute(StringDecoder.DecodeString(117228));
	        int nDataStorageType = host.ParseInt(StringDecoder.DecodeString(104715));

			Collection<int> defaultMarkersFromScriptCollection = null;
			// When the storage type parses as -1, every node under that name is scanned for an
			// integer. It is taken from an attribute for element nodes and parsed from text
			// otherwise; -1 and duplicates are skipped.
			if (nDataStorageType == -1) {
				defaultMarkersFromScriptCollection = new Collection<int>();
		    	for (int r = 0; r < host.HandlerContext.CountNodes(-1, StringDecoder.DecodeString(104715)); r++) {
                    int valueInt = -1;
					object pattern = host.HandlerContext.ReadNodeValue(-1, StringDecoder.DecodeString(104715), r);
                    if (pattern != null) {
                        XmlElement defVal = pattern as XmlElement;
                        if (defVal != null) {
                            valueInt = XmlHelper.GetIntAttribute(defVal,
                                StringDecoder.DecodeString(3100),
                                -1);
                        } else {
                            string valueString = pattern.ToString();
                            if (!String.IsNullOrEmpty(valueString)) {
                                Int32.TryParse(valueString, out valueInt);
                            }
                        }
                    }
                    if (valueInt != -1) {
                        if (defaultMarkersFromScriptCollection.IndexOf(valueInt) == -1) {
                            defaultMarkersFromScriptCollection.Add(valueInt);
                        }
                    }
                }
			}
			if (defaultMarkersFromScriptCollection != null) {
				// Exactly one distinct id replaces the storage type and the collection is dropped.
				// Zero or several ids leave the collection, possibly empty, to be passed on.
				if (defaultMarkersFromScriptCollection.Count == 1) {
					nDataStorageType = defaultMarkersFromScriptCollection[0];
					defaultMarkersFromScriptCollection = null;
				}
			}

            Collection<string> defaultCenterLatLongInTextFormatFromScriptCollection = new Collection<string>();
            // Always five entries, numbered 0 to 4 by appending the index to an attribute name. A
            // missing attribute contributes an empty string, and expansion happens only when the
            // host is an XmlDocumentActivity.
            for (int n = 0; n < 5; n++) {
                string defVal = ReadAttribute(
                    StringDecoder.DecodeString(168687) + n.ToString(), 
                    "");

                if (Activity is XmlDocumentActivity) {
                    defVal = ((XmlDocumentActivity)(object)Activity).HandlerContext.ExpandTemplate(
                        defVal, null, Activity, null);
				}
                defaultCenterLatLongInTextFormatFromScriptCollection.Add(defVal);
			}

            // Focus is cleared from the context's content view before the editor starts.
            if (Context != null) {
                if (Context.Content != null) {
                    ((View) Context.Content).ClearFocus();
                }
            }
			// The layout context id, field name, sibling index and root level are stored on the
			// application object before the activity starts.
			ConfiguredApplication.theApp.SetInvokingResult(Layout.ContextId,
                Name, CountPreviousSiblings(), Root.Level);
            Intent intent = ViewHelpers.CreateListIntent(
					ConfiguredApplication.Instance.Context, 
					pageNameOfDetailsEntryPage, 
					numCols, 
					FindSelfNode(),
					Items, 
					text, 
					tvBackgroundColor, 
					nDataStorageType, 
					mapGeometryId,
					defaultMarkersFromScriptCollection, 
					numRows, 
					captionName,
					textBlankHintOut,
					textBlankHintIn,
					defaultCenterLatLongInTextFormatFromScriptCollection);

            ((Android.App.Activity)host).StartActivityForResult(intent, 21);
	    }

        /// <summary>
        /// Virtual, so subclasses can pick a different node of the field's element. The cast throws
        /// InvalidCastException if the selected node is not an element.
        /// </summary>
        public virtual XmlElement FindSelfNode() {
			return (XmlElement) xmlElement.SelectSingleNode(
			        StringDecoder.DecodeString(168722));
        }

        public virtual string GetSelectedText() {
            // Caption text, or empty without a caption; virtual for subclasses.
            if (PrefixView != null) {
	            return ViewHelpers.GetTextViewContent(PrefixView);
	        }

	        return "";
        }

		public override XmlElement BuildXml(XmlDocument doc) {
		    // Writes an element named after the field with its value as an attribute, plus a
		    // formatted-text attribute for an IdentityTextBox when enabled. It then adds one child
		    // per package with its title, keyword attributes, id, optional metadata copy, and one
		    // child per property. SetValue(XmlElement) reads this same layout back.
		    XmlElement elem = doc.CreateElement(Name);
		    elem.SetAttribute(StringDecoder.DecodeString(3100), GetValue());
		    if (this is IdentityTextBox) {
                if (XmlHelper.GetBoolAttribute(xmlElement, StringDecoder.DecodeString(146976), false)) {
                    elem.SetAttribute(StringDecoder.DecodeString(168739), 
                        ((IdentityTextBox)(object)this).GetFormattedText());
                }
            }
            if (Items != null) {
                foreach (PackageManifest manifest in Items) {
                    XmlElement keyElem =
                        doc.CreateElement(StringDecoder.DecodeString(117778));
                    keyElem.SetAttribute(StringDecoder.DecodeString(68316), manifest.Title);
                    if (manifest.Dependencies != null) {
	                    for (int i = 0; i < manifest.Keywords.Count; i++) {
	                        keyElem.SetAttribute(manifest.Keywords[i], manifest.Dependencies[i]);
	                    }
	                }
                    keyElem.SetAttribute(StringDecoder.DecodeString(168762), manifest.Id.ToString());
                    if (manifest.Node != null) {
                        XmlElement metaParser = doc.CreateElement(StringDecoder.DecodeString(98128));
                        // If the stored node already has the wrapper's name, only its inner XML is
                        // copied so the wrapper is not nested twice.
                        metaParser.InnerXml = manifest.Node.Name == StringDecoder.DecodeString(98128) 
                            ? manifest.Node.InnerXml 
                            : manifest.Node.OuterXml;
                        keyElem.AppendChild(metaParser);
                    }
                    
                    foreach (PropertyEntry boNode in manifest.Properties) {
                        XmlElement boElem =
                            doc.CreateElement(StringDecoder.DecodeString(168785));
                        boElem.SetAttribute(StringDecoder.DecodeString(68316), boNode.Key);
                        boElem.SetAttribute(StringDecoder.DecodeString(93364), boNode.Value);
                        // A property without notes gets a new Guid on each call, so repeated
                        // builds write different values for it.
                        if (!String.IsNullOrEmpty(boNode.Notes)) {
                            boElem.SetAttribute(StringDecoder.DecodeString(131099), boNode.Notes);
                        } else {
                            boElem.SetAttribute(StringDecoder.DecodeString(131099), Guid.NewGuid().ToString());
			            }
			            if (!String.IsNullOrEmpty(boNode.Label)) {
			                boElem.SetAttribute(StringDecoder.DecodeString(168802), boNode.Label);
			            }
			            if (!String.IsNullOrEmpty(boNode.Description)) {
			                boElem.SetAttribute(StringDecoder.DecodeString(168821), boNode.Description);
			            }
                        keyElem.AppendChild(boElem);
                    }
                    elem.AppendChild(keyElem);
                }
            }
            return elem;
        }
        
		public override void SetValue(XmlElement configParent) {
            // Base handling runs first; then the package list is cleared and rebuilt from the
            // child elements, each becoming a PackageManifest added through AddItem.
            base.SetValue(configParent);
		    ClearItems();
		    
		    XmlNodeList colItems = configParent.SelectNodes(StringDecoder.DecodeString(109557));
		    foreach (XmlElement colItem in colItems) {
		        PackageManifest peHolder = new PackageManifest();
                peHolder.Title = XmlHelper.GetAttributeText(colItem, 
                    StringDecoder.DecodeString(68316), null, ConfiguredApplication.Instance.AppSettingValue);

                if (colItem != null) {
					peHolder.Keywords = new Collection<string>();
					peHolder.Dependencies = new Collection<string>();
                    // Every node the XPath selects must be an XmlAttribute. Its name and value go
                    // into the parallel Keywords and Dependencies lists, so index i of each stays
                    // paired.
                    foreach (XmlAttribute lookupcoladdinclude in colItem.SelectNodes(StringDecoder.DecodeString(131114))) {
                            peHolder.Keywords.Add(lookupcoladdinclude.Name);
                            peHolder.Dependencies.Add(lookupcoladdinclude.Value);
                    }
                }
		        string mapSrcIdStr = XmlHelper.ReadAttribute(colItem, 
		            StringDecoder.DecodeString(168762));
		        // A missing or empty id gets a new Guid, so that package's id changes on each
		        // load; a present but malformed id makes the Guid constructor throw
		        // FormatException.
		        if (String.IsNullOrEmpty(mapSrcIdStr)) {
		            mapSrcIdStr = Guid.NewGuid().ToString();
		        }
				peHolder.Id = new Guid(mapSrcIdStr);
                peHolder.Node =
                    colItem.SelectSingleNode(StringDecoder.DecodeString(98128)) as XmlElement;

                foreach (XmlNode colItemChild in colItem.SelectNodes(StringDecoder.DecodeString(168785))) {
                    PropertyEntry boNode = new PropertyEntry();
                    boNode.Key = XmlHelper.GetAttributeText((XmlElement) colItemChild, 
                        StringDecoder.DecodeString(68316), null, ConfiguredApplication.Instance.AppSettingValue);
                    boNode.Value = ((XmlElement) colItemChild).GetAttribute(StringDecoder.DecodeString(93364));
                    boNode.Label = ((XmlElement) colItemChild).GetAttribute(StringDecoder.DecodeString(168802));
                    boNode.Description = ((XmlElement) colItemChild).GetAttribute(StringDecoder.DecodeString(168821));
                    string notes = ((XmlElement) colItemChild).GetAttribute(StringDecoder.DecodeString(131099));
                    // Empty notes leave Notes unset, and BuildXml then writes a new Guid in their
                    // place.
                    if (!String.IsNullOrEmpty(notes)) {
                        boNode.Notes = notes;
                    }
                    peHolder.Properties.Add(boNode);
                }
                
                ViewHelpers.LogInfo(StringDecoder.DecodeString(168830));
		        AddItem(peHolder);
		    }
		}

		protected void RealignLabel(bool notifyParent) {
		    // MainView must be a SecondaryNuggetLabel or the casts throw. The bottom edge from
		    // Width is captured first; after remeasuring and animating to the field width,
		    // non-container items place the caption and MainView side by side at their current
		    // left edges. The root is told only when notifyParent is set and the bottom edge
		    // changed.
		    int height = Width;
            ((SecondaryNuggetLabel)(object)MainView).SetMeasuredSize(-1, -1);
            ((SecondaryNuggetLabel)(object)MainView).AnimateToHeight(App.Layout.FieldWidth);
            
            if (Item.IsContainer == false) {
                arrangeSideBySide(Height, PrefixView, 
                    MainView, ((View)PrefixView).Left, MainView.Left);
            }
            
            if (notifyParent) {
                if (Width != height) {
                    Root.OnItemMoved(this);
                }
            }
		}

		/// <summary>
		/// Empty override; nothing runs here after binding completes.
		/// </summary>
		public override void OnBindComplete() {
        }

		/// <summary>
		/// delegate used to load the choices asynchronously
		/// </summary>
        public delegate Task<Annotation.ScanStore> AsyncLoadHandler();
	}
}
