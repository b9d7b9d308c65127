/*
 * Part of the location activity that handles results from child screens and builds its dialogs,
 * menus and root layout. HandleActivityResult gets the field that started the child screen through
 * the application object. It applies the returned selection to that field according to the request
 * code (and, for one code, the current tier), then clears that shared invoking state. Context
 * menus combine the touched view's own menu with phrase lists read from the field's XML
 * attributes, and the context-item handler uses the holder, text box and command-id state set
 * while that menu was built. SetupLayout picks the root container by activity type and loads the
 * configuration source and base URL; the options menu is built from the adapter's menu items.
 */
using App.Configuration;
using Storage;
using Annotation;
namespace App
{


    public partial class LocationActivity : ActivityBase, Android.Locations.ILocationListener
    {
        /// <summary>
        /// Each handled branch reads the invoking field from the application object with
        /// FindInvokingNugget(this), and most end with ResetInvokingState, so the next child screen
        /// starts with no leftover invoking field or combo values. A result code that a case does
        /// not handle reaches break and leaves that state as it is.
        /// </summary>
        private void HandleActivityResult(int requestCode, Android.App.Result resultCode)
        {
            switch (requestCode) {
                // For this request the handling depends on the sub-document multiplicity mode read
                // when the result arrives, not on the field's own type; each tier casts the
                // invoking field to the control type it expects.
                case 7:
                    if (resultCode == Android.App.Result.Ok) {
                        Tier tier = nornedex.General.Forms.ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler.Mode;
                        UploadFieldBase uploadField = nornedex.General.Forms.ConfiguredApplication.theApp.FindInvokingNugget(this);
                        switch (tier) {
                            case Tier.Tier1:
                                // Tier1 only asks the field to reload itself from the session; no
                                // value from the invoking state is applied here.
                                if (uploadField != null) {
                                    ((ButtonPanel)uploadField).RefreshFromSession();
                                }
                                break;
                            case Tier.Tier2:
                                ViewHelpers.LogInfo(StringDecoder.DecodeString(146502));
                                // The selected id, generic tag and custom mapping are read from
                                // the application object's invoking state rather than from a
                                // result intent, which is why that state is reset only after this
                                // branch has used it.
                                PickerFieldBase pickerField = (PickerFieldBase)uploadField;
                                if (pickerField != null) {
                                    nornedex.General.Forms.ComboBoxEx comboBox = pickerField.ResolveComboBox();
                                    ViewHelpers.LogInfo(string.Format(StringDecoder.DecodeString(146549), comboBox));
                                    RefreshEntryFromRequest(comboBox, nornedex.General.Forms.ConfiguredApplication.theApp.GetInvokingComboSelectedId(), nornedex.General.Forms.ConfiguredApplication.theApp.GetInvokingComboGenericTag(), nornedex.General.Forms.ConfiguredApplication.theApp.GetInvokingCustomMapping());
                                    ViewHelpers.LogInfo(string.Format(StringDecoder.DecodeString(146598), comboBox));
                                }
                                break;
                            case Tier.Tier6:
                                ViewHelpers.LogInfo(StringDecoder.DecodeString(146683));
                                PickerFieldBase lookupField = (PickerFieldBase)uploadField;
                                if (lookupField != null) {
                                    nornedex.General.Forms.ComboBoxEx lookupCombo = lookupField.ResolveComboBox();
                                    ViewHelpers.LogInfo(string.Format(StringDecoder.DecodeString(146549), lookupCombo));
                                    // Same flow as Tier2, but the entry is resolved with the fixed
                                    // value -200 and with the selected GUID as well as the id; a
                                    // ComboOptionControl then has its inner control refresh its
                                    // nested content.
                                    ResolveEntryFromRequest(lookupCombo, -200, nornedex.General.Forms.ConfiguredApplication.theApp.GetInvokingComboSelectedId(), nornedex.General.Forms.ConfiguredApplication.theApp.GetInvokingComboSelectedGuid(), nornedex.General.Forms.ConfiguredApplication.theApp.GetInvokingComboGenericTag(), nornedex.General.Forms.ConfiguredApplication.theApp.GetInvokingCustomMapping());
                                    ViewHelpers.LogInfo(string.Format(StringDecoder.DecodeString(146598), lookupCombo));
                                    if (lookupField is ComboOptionControl optionControl) {
                                        optionControl.Inner.RefreshNested();
                                    }
                                }
                                break;
                            case Tier.Tier3:
                                ViewHelpers.LogInfo(StringDecoder.DecodeString(146732));
                                OptionGroupControl optionGroup = (OptionGroupControl)uploadField;
                                if (optionGroup != null) {
                                    ViewHelpers.LogInfo(StringDecoder.DecodeString(146803));
                                    // The selection is saved only when invoking-nugget details
                                    // exist, because they supply the table column and row passed
                                    // to SaveSelectedNode; without them this tier only writes log
                                    // lines.
                                    nornedex.General.Forms.InvokingNuggetDetails details = nornedex.General.Forms.ConfiguredApplication.theApp.InvokingNugget;
                                    if (details != null) {
                                        ViewHelpers.LogInfo(StringDecoder.DecodeString(146870));
                                        SaveSelectedNode(optionGroup, details.InvokingTableColumn, details.InvokingTableRow);
                                    }
                                }
                                break;
                        }
                        // Reached after any Ok result for this request, including tiers with no
                        // case of their own, so the invoking state is cleared in all of them.
                        nornedex.General.Forms.ConfiguredApplication.theApp.ResetInvokingState();
                        return;
                    } else {
                        // Only a cancel in Tier2 does anything beyond clearing state; result codes
                        // other than Ok and Canceled skip both and reach the break.
                        if (resultCode == Android.App.Result.Canceled) {
                            Tier canceledTier = nornedex.General.Forms.ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler.Mode;
                            UploadFieldBase canceledField = nornedex.General.Forms.ConfiguredApplication.theApp.FindInvokingNugget(this);
                            if (canceledTier == Tier.Tier2) {
                                if (canceledField != null) {
                                    // On cancel, Proceed runs only when the invoking field has a
                                    // non-empty value for this attribute.
                                    if (!string.IsNullOrEmpty(canceledField.ReadAttribute(StringDecoder.DecodeString(94874), ""))) {
                                        Proceed();
                                    }
                                } else {
                                    // Without an invoking field, Proceed runs when this activity
                                    // is a LocationTabActivity whose handler context has a
                                    // configuration.
                                    LocationTabActivity tabActivity = this as LocationTabActivity;
                                    if (tabActivity != null) {
                                        if (tabActivity.HandlerContext != null) {
                                            if (tabActivity.HandlerContext.Configuration != null) {
                                                System.Xml.XmlNode node = tabActivity.HandlerContext.Configuration.SelectSingleNode(StringDecoder.DecodeString(116392));
                                                Proceed();
                                            }
                                        }
                                    }
                                }
                            }
                            nornedex.General.Forms.ConfiguredApplication.theApp.ResetInvokingState();
                            return;
                        }
                    }

                    break;
                case 13:
                    if (resultCode == Android.App.Result.Ok) {
                        PageLinkItem linkItem = null;
                        // Only a PageLinkItem invoking field is passed on; any other field type
                        // gives null to UpdateSelection, which still receives the log text and
                        // logging flag.
                        if (nornedex.General.Forms.ConfiguredApplication.theApp.FindInvokingNugget(this) is PageLinkItem) {
                            linkItem = (PageLinkItem)nornedex.General.Forms.ConfiguredApplication.theApp.FindInvokingNugget(this);
                        }

                        UpdateSelection(linkItem, nornedex.General.Forms.ConfiguredApplication.theApp.GetLogText(), nornedex.General.Forms.ConfiguredApplication.theApp.GetLoggingEnabled());
                        // When the invoking field is a ScribbleElement the invoking state is kept
                        // instead of reset, so it is still set after this handler returns.
                        if (nornedex.General.Forms.ConfiguredApplication.theApp.FindInvokingNugget(this) is ScribbleElement) {
                            return;
                        }

                        nornedex.General.Forms.ConfiguredApplication.theApp.ResetInvokingState();
                        return;
                    } else if (resultCode == Android.App.Result.Canceled && nornedex.General.Forms.ConfiguredApplication.theApp.GetDebugMode()) {
                        nornedex.General.Forms.ConfiguredApplication.theApp.ResetInvokingState();
                        Proceed();
                        return;
                    }

                    break;
                // Both request codes are handled the same way: the picker's combo box is resolved
                // and passed with the picker to ApplyPickedResult.
                case 19:
                case 23:
                    if (resultCode == Android.App.Result.Ok) {
                        PickerFieldBase picker = (PickerFieldBase)nornedex.General.Forms.ConfiguredApplication.theApp.FindInvokingNugget(this);
                        nornedex.General.Forms.ComboBoxEx pickerCombo = picker.ResolveComboBox();
                        ApplyPickedResult(picker, pickerCombo);
                        nornedex.General.Forms.ConfiguredApplication.theApp.ResetInvokingState();
                        return;
                    }

                    break;
                // For this code and for code 14 the invoking state is cleared whatever the result
                // code, so a cancel also releases the invoking field.
                case 25:
                    if (resultCode == Android.App.Result.Ok) {
                        ScribbleElement scribble = (ScribbleElement)nornedex.General.Forms.ConfiguredApplication.theApp.FindInvokingNugget(this);
                        HandleGenericResult(scribble);
                    }

                    nornedex.General.Forms.ConfiguredApplication.theApp.ResetInvokingState();
                    return;
                case 37:
                    if (resultCode == Android.App.Result.Ok) {
                        nornedex.General.Forms.ComboBoxEx linkedCombo = ((PickerFieldBase)nornedex.General.Forms.ConfiguredApplication.theApp.FindInvokingNugget(this)).ResolveComboBox();
                        // Like the Tier6 branch of code 7, the value is applied with -200, the
                        // selected id and the selected GUID, but through ApplyLinkedValue and with
                        // no nested refresh.
                        ApplyLinkedValue(linkedCombo, -200, nornedex.General.Forms.ConfiguredApplication.theApp.GetInvokingComboSelectedId(), nornedex.General.Forms.ConfiguredApplication.theApp.GetInvokingComboSelectedGuid());
                        nornedex.General.Forms.ConfiguredApplication.theApp.ResetInvokingState();
                        return;
                    }

                    break;
                case 14:
                    if (resultCode == Android.App.Result.Ok) {
                        AnnotationPanel annotationPanel = (AnnotationPanel)nornedex.General.Forms.ConfiguredApplication.theApp.FindInvokingNugget(this);
                        ShowAnnotationResult(annotationPanel);
                    }

                    nornedex.General.Forms.ConfiguredApplication.theApp.ResetInvokingState();
                    return;
                case 5:
                    if (resultCode == Android.App.Result.Ok) {
                        nornedex.General.Forms.ComboBoxEx lookupSelectionCombo = ((PickerFieldBase)nornedex.General.Forms.ConfiguredApplication.theApp.FindInvokingNugget(this)).ResolveComboBox();
                        // Only the selected id and generic tag are applied here; unlike the Tier2
                        // path of code 7, no custom mapping is passed.
                        ApplyLookupSelection(lookupSelectionCombo, nornedex.General.Forms.ConfiguredApplication.theApp.GetInvokingComboSelectedId(), nornedex.General.Forms.ConfiguredApplication.theApp.GetInvokingComboGenericTag());
                        nornedex.General.Forms.ConfiguredApplication.theApp.ResetInvokingState();
                        return;
                    }

                    break;
            }
        }

        /// <summary>
        /// Android creates a managed dialog once per id with OnCreateDialog and calls
        /// OnPrepareDialog before each showing, so this dialog is built with placeholder text and
        /// gets its real title, message and button in OnPrepareDialog. When DialogInfo is null, id
        /// 1 falls through to the base implementation.
        /// </summary>
        protected override Android.App.Dialog OnCreateDialog(int id)
        {
            if (id == 1) {
                if (DialogInfo != null) {
                    return new Android.App.AlertDialog.Builder(this).SetMessage(StringDecoder.DecodeString(3117)).SetTitle(StringDecoder.DecodeString(3117)).SetPositiveButton(nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427464), (System.EventHandler<Android.Content.DialogClickEventArgs>)null).Create();
                }
            }

            return base.OnCreateDialog(id);
        }

        protected override void OnPrepareDialog(int id, Android.App.Dialog dialog)
        {
            base.OnPrepareDialog(id, dialog);
            if (id == 1) {
                if (DialogInfo != null) {
                    Android.App.AlertDialog alertDialog = (Android.App.AlertDialog)dialog;
                    // Runs on every showing, so the reused dialog reflects the current DialogInfo:
                    // Id becomes the title, Path the message and Label the button text.
                    alertDialog.SetTitle(DialogInfo.Id);
                    alertDialog.SetMessage(DialogInfo.Path);
                    alertDialog.SetButton(DialogInfo.Label, (System.EventHandler<Android.Content.DialogClickEventArgs>)null);
                }
            }
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // The locale override is applied after the base call and only when the app setting is
            // non-empty; it changes the newConfig object that ConfigurationChanged subscribers
            // then receive.
            if (!string.IsNullOrEmpty(nornedex.General.Forms.ConfiguredApplication.Instance.AppSettingValue)) {
                newConfig.Locale = new Java.Util.Locale(nornedex.General.Forms.ConfiguredApplication.Instance.AppSettingValue);
            }
            if (ConfigurationChanged != null) {
                ConfigurationChanged(this, System.EventArgs.Empty);
            }
        }

        public void RefreshPages()
        {
            // With no items, a message is shown and nothing is activated; null entries in Items
            // are skipped in the loop.
            if (Items == null || Items.Count == 0) {
                DialogHandle dialog = nornedex.General.Forms.ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(146945));
                return;
            }

            foreach (ThumbnailControl thumbnail in Items) {
                if (thumbnail != null) {
                    thumbnail.Activate();
                }
            }
        }

        public override void OnCreateContextMenu(Android.Views.IContextMenu menu, Android.Views.View v, Android.Views.IContextMenuContextMenuInfo menuInfo)
        {
            base.OnCreateContextMenu(menu, v, menuInfo);
            // The menu of the field's view (ViewHolder) comes first, then the phrases.
            ContextHolder = ViewHelpers.ResolveResult(v);
            if (ContextHolder != null) {
                ContextHolder.ShowIn(menu);
            }
            // The phrase lists need the XML node behind the view; when none is found, no phrases
            // are added and ActiveTextBox is not reassigned here.
            ContextTarget = FindNodeForView(v);
            // When this flag attribute on the node is true, AddContextMenuItems renders phrase
            // names as markup instead of plain text.
            IsInputFocused = ContextTarget != null && XmlHelper.GetBoolAttribute(ContextTarget.Element, StringDecoder.DecodeString(146976), false);
            if (ContextTarget != null) {
                ActiveTextBox = v as nornedex.Android.UI.TextBox;
                if (ActiveTextBox != null) {
                    // The running order is threaded through the five calls, so the phrases from
                    // each attribute follow those of the previous one.
                    int order = 0;
                    order = AddContextMenuItems(menu, StringDecoder.DecodeString(136394), order);
                    order = AddContextMenuItems(menu, StringDecoder.DecodeString(147015), order);
                    order = AddContextMenuItems(menu, StringDecoder.DecodeString(147046), order);
                    order = AddContextMenuItems(menu, StringDecoder.DecodeString(147077), order);
                    order = AddContextMenuItems(menu, StringDecoder.DecodeString(147108), order);
                }
            }
        }

        /// <summary>
        /// Adds the entries and child entries listed under one attribute of the context node and
        /// returns the next free order value. The attribute holds an integer key into the store,
        /// and a missing attribute yields -1. Entries with an empty name are skipped and take no
        /// order slot. Example: startOrder 3 with two named entries and one named child gives
        /// orders 3, 4 and 5 and returns 6.
        /// </summary>
        private int AddContextMenuItems(Android.Views.IContextMenu menu, string attributeName, int startOrder)
        {
            int order = startOrder;
            EntryList entries = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetEntries(XmlHelper.GetIntAttribute(ContextTarget.Element, attributeName, -1));
            if (entries != null) {
                foreach (ConfigEntry entry in entries) {
                    if (!string.IsNullOrEmpty(entry.Name)) {
                        if (IsInputFocused) {
                            // Plain entries keep their own Id as the menu item id.
                            menu.Add(0, entry.Id, order, ViewHelpers.FromMarkup(entry.Name));
                        } else {
                            menu.Add(0, entry.Id, order, new Java.Lang.String(entry.Name));
                        }

                        order++;
                    }
                }
            }

            System.Collections.ObjectModel.Collection<ChildEntry> childEntries = nornedex.General.Forms.ConfiguredApplication.Instance.Store.FindPageInfos(XmlHelper.GetIntAttribute(ContextTarget.Element, attributeName, -1), null);
            if (childEntries != null) {
                foreach (ChildEntry childEntry in childEntries) {
                    if (!string.IsNullOrEmpty(childEntry.Name)) {
                        // CommandIds is created once and then only grows here, so the generated
                        // ids keep decreasing across menus, and each id maps back to the child's
                        // Guid.
                        if (CommandIds == null) {
                            CommandIds = new System.Collections.Generic.Dictionary<int, System.Guid>();
                        }

                        // Example: with 0 ids stored the first child gets -10000, with 1 stored
                        // the next gets -10001.
                        int commandId = -1 * (CommandIds.Count + 10000);
                        CommandIds.Add(commandId, childEntry.Id);
                        if (IsInputFocused) {
                            menu.Add(0, commandId, order, ViewHelpers.FromMarkup(childEntry.Name));
                        } else {
                            menu.Add(0, commandId, order, new Java.Lang.String(childEntry.Name));
                        }

                        order++;
                    }
                }
            }

            return order;
        }

        /// <summary>
        /// A picked entry of the view's menu runs its action; a picked phrase goes into the text
        /// box at the caret.
        /// </summary>
        public override bool OnContextItemSelected(Android.Views.IMenuItem item)
        {
            // The group check comes first, so items from the holder's menu are never inserted into
            // the text box as phrases.
            if (item.GroupId == ViewHolderBase.MenuGroup && ContextHolder != null) {
                ContextHolder.Select(item.ItemId);
                return true;
            }
            if (ActiveTextBox != null) {
                // The phrase goes in at SelectionStart without replacing any selected text; the
                // item's title is used, so markup-rendered phrases are inserted as their displayed
                // text.
                ViewHelpers.SetViewText(ActiveTextBox, ViewHelpers.GetViewText(ActiveTextBox).Insert(ActiveTextBox.SelectionStart, item.TitleFormatted.ToString()));
                return true;
            }
            return base.OnContextItemSelected(item);
        }

        public override bool OnTouchEvent(Android.Views.MotionEvent e)
        {
            return base.OnTouchEvent(e);
        }

        protected virtual void SetupLayout(System.Collections.Hashtable parameters)
        {
            // A null table is only logged: the root layout is still created and set, while
            // ConfigSource and BaseUrl keep their earlier values.
            if (parameters == null) {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(147164));
            }

            // Activities that allow up navigation, except SqlListActivity, get a FormLayout (tab
            // and page activities) or a ScrollView as root; all others get a vertical LinearLayout
            // that fills its parent (-1 is match_parent).
            if (AllowsUpNavigation && !(this is SqlListActivity)) {
                if (this is LocationTabActivity || this is PageActivity2) {
                    RootLayout = new FormLayout(this);
                } else {
                    RootLayout = new Android.Widget.ScrollView(this);
                }
            } else {
                RootLayout = new Android.Widget.LinearLayout(this);
                RootLayout.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(-1, -1);
                ((Android.Widget.LinearLayout)RootLayout).Orientation = Android.Widget.Orientation.Vertical;
            }

            // The root is set as content before any configuration is read, so it exists even when
            // no configuration is found.
            this.SetContentView(RootLayout);
            if (parameters != null) {
                string configXml = parameters[StringDecoder.DecodeString(128226)] as string;
                // Inline XML from the parameters takes precedence; otherwise the current
                // multiplicity record's configuration is used, and if there is no record
                // ConfigSource is left unchanged.
                if (!string.IsNullOrEmpty(configXml)) {
                    ConfigSource = new XmlSettings(configXml);
                } else {
                    FormXmlProcessor processor = nornedex.General.Forms.ConfiguredApplication.theApp.MultiplicityHandler.SubDocMultiplicityHandler.CurrentRecord;
                    if (processor != null) {
                        ConfigSource = new XmlSettings(processor.Configuration);
                    }
                }

                BaseUrl = parameters[StringDecoder.DecodeString(127975)] as string;
            }
        }

        public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
        {
            // Menu item ids and orders equal each entry's position in Adapter.Menu.Items. The base
            // result is ignored and true is returned, so the menu is shown.
            bool baseResult = base.OnCreateOptionsMenu(menu);
            if (Adapter != null) {
                if (Adapter.Menu != null) {
                    Android.Views.ISubMenu overflowMenu = null;
                    for (int index = 0; index < Adapter.Menu.Items.Count; index++) {
                        MenuItem menuEntry = Adapter.Menu.Items[index];
                        // In these two activity types, three specific entries become action-bar
                        // buttons with fixed system icons and skip the search and overflow
                        // handling below.
                        if (this is XmlDocumentActivity || this is TabbedActivity2) {
                            if (menuEntry.Text == StringDecoder.DecodeString(147207) || (menuEntry.Text == StringDecoder.DecodeString(129486) || menuEntry.Text == StringDecoder.DecodeString(114774))) {
                                Android.Views.IMenuItem actionItem = menu.Add(0, index, index, new Java.Lang.String(menuEntry.Text));
                                Android.Support.V4.View.MenuItemCompat.SetShowAsAction(actionItem, (int)Android.Views.ShowAsAction.Always);
                                if (menuEntry.Text == StringDecoder.DecodeString(147207)) {
                                    actionItem.SetIcon(17301582);
                                } else if (menuEntry.Text == StringDecoder.DecodeString(114774)) {
                                    actionItem.SetIcon(17301568);
                                } else {
                                    actionItem.SetIcon(17301560);
                                }

                                continue;
                            }
                        }

                        // The search entry becomes an always-visible SearchView that starts
                        // collapsed to its icon, shows a submit button and raises OnDataReset on
                        // submit.
                        if (menuEntry.Text == StringDecoder.DecodeString(114602)) {
                            Android.Views.IMenuItem searchItem = menu.Add(0, index, index, new Java.Lang.String(menuEntry.Text));
                            Android.Support.V4.View.MenuItemCompat.SetShowAsAction(searchItem, (int)Android.Views.ShowAsAction.Always);
                            Android.Widget.SearchView searchView = new Android.Widget.SearchView(this);
                            Android.Support.V4.View.MenuItemCompat.SetActionView(searchItem, searchView);
                            searchView.Iconified = true;
                            searchView.SetIconifiedByDefault(true);
                            searchView.SubmitButtonEnabled = true;
                            searchView.QueryTextSubmit += OnDataReset;
                            searchView.SetQueryHint(StringDecoder.DecodeString(147216));
                        } else {
                            // All remaining entries go into one overflow submenu created at the
                            // first such entry; its id is 1000 plus that entry's index, which
                            // stays distinct from the item ids while there are fewer than 1000
                            // entries.
                            if (overflowMenu == null) {
                                overflowMenu = menu.AddSubMenu(0, 1000 + index, 1000 + index, StringDecoder.DecodeString(147239));
                                Android.Support.V4.View.MenuItemCompat.SetShowAsAction(overflowMenu.Item, (int)Android.Views.ShowAsAction.Always);
                                overflowMenu.SetIcon(2131099770);
                            }

                            Android.Views.IMenuItem overflowItem = overflowMenu.Add(0, index, index, new Java.Lang.String(menuEntry.Text));
                        }
                    }
                }
            }

            return true;
        }
    }
}
