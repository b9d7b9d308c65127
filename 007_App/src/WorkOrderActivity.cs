/*
 * Android screen that lists records from a SQLite query and lets the user open, select, sort and
 * bulk-process them, and that writes assignment links into per-record XML. It is built in one of
 * two ways. The parameterized constructor calls BuildView directly; on the Android path, OnCreate
 * first has SetupLayout read the intent parameters and then calls BuildView. BuildView picks the
 * list query and row filters from the Direction mode, merges stored setting values into the list's
 * row XML, and adds buttons, bindings and menu items. Clicks on list items, row buttons and
 * dialogs act through the shared ConfiguredApplication store, then call RefreshView or
 * Navigator.Synchronize to show or send the change. Starting a work order runs the static
 * SyncRecordXml, which derives child records and a link map from settings and saves the page XML
 * as text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using Mono.Data.Sqlite;
using nornedex.General.Forms;
using App.Configuration;
using Storage;
using Transfers;
using App.Files;

namespace App {
    /// <summary>
    /// The activity handles rotation, screen size, keyboard and locale changes itself, so those do
    /// not recreate it and re-run BuildView; recordId is still saved to the bundle for when the
    /// system does recreate it.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden | ConfigChanges.Locale)]
    public class WorkOrderActivity : LocationActivity {
        /// <summary>
        /// The query-backed list built in BuildView; most handlers use it without a null check, so
        /// they must not run before BuildView has finished.
        /// </summary>
        private CheckedListElement itemList;
        /// <summary>
        /// Chooses the list query, key column, filters, color scheme and what a list click does:
        /// None opens records, Ascending starts work orders, and Both and Random act as selection
        /// lists.
        /// </summary>
        private Direction mode;
        /// <summary>
        /// Optional prepared command; when set, CreateListCommand returns it in place of building a
        /// search command.
        /// </summary>
        private SqliteCommand command;
        private IdFilter idFilter;
        /// <summary>
        /// Holds one of two sort values that OnToggleClick flips between; CreateListCommand resets
        /// it to the first value when it holds neither.
        /// </summary>
        private String sortOrder;
        /// <summary>
        /// Column the list reads item keys from; set by mode in BuildView and reused by RefreshView
        /// when requerying.
        /// </summary>
        private String keyColumn;
        private CacheMode parameterSet;
        private Boolean includeClosed;
        /// <summary>
        /// The record opened or created last; kept across recreation through OnSaveInstanceState
        /// and OnCreate, and cleared when the record is removed or cancelled.
        /// </summary>
        private Guid recordId = Guid.Empty;
        /// <summary>
        /// Bundle key under which recordId is saved as a string.
        /// </summary>
        private String recordIdKey = StringDecoder.DecodeString(143976);
        /// <summary>
        /// Maps each row view added for a configured button element to that element, so
        /// OnRowButtonClick can find the element behind a clicked view; created when the first such
        /// row is added.
        /// </summary>
        private Hashtable buttonElements;
        /// <summary>
        /// Control node that holds the list, buttons and filter controls; RebuildItems inserts
        /// views into its container and removes them from it.
        /// </summary>
        private ControlNode controls;
        /// <summary>
        /// Field and value used by IsRowIncluded in Ascending mode; that filter is installed only
        /// when filterKey is non-empty.
        /// </summary>
        private String filterKey;
        private String filterValue;
        /// <summary>
        /// Activity settings element; supplies an extra attribute for the list and the options for
        /// the search command.
        /// </summary>
        private XmlElement settings;
        /// <summary>
        /// Built lazily by GetBindings and then reused; the entry at index 0 drives
        /// OnBindingChanged and OnApplyClick.
        /// </summary>
        private Collection<ElementBinding> bindings;
        /// <summary>
        /// Filter controls, apply buttons and select-all box, built once by RebuildItems; null
        /// until its first call.
        /// </summary>
        private Collection<TabNode> filterControls;
        /// <summary>
        /// Flipped on every RebuildItems call and applied to all filterControls, so repeated calls
        /// alternate between enabled and disabled.
        /// </summary>
        private Boolean controlsEnabled = false;

        /// <summary>
        /// Stores the parameters and builds the view at once; the Android path instead sets the
        /// same fields from intent parameters in SetupLayout before OnCreate calls BuildView.
        /// </summary>
        public WorkOrderActivity(String title, Direction mode, SqliteCommand command, IdFilter idFilter, String sortOrder, CacheMode parameterSet, String filterKey, String filterValue, Boolean includeClosed, XmlElement settings) : base(title) {
            this.mode = mode;
            this.idFilter = idFilter;
            this.command = command;
            this.sortOrder = sortOrder;
            this.parameterSet = parameterSet;
            this.filterKey = filterKey;
            this.filterValue = filterValue;
            this.includeClosed = includeClosed;
            this.settings = settings;

            BuildView();
        }

        /// <summary>
        /// Parameterless constructor the Android runtime uses to create the activity, kept from
        /// being linked away; the fields stay at their defaults until OnCreate runs SetupLayout.
        /// </summary>
        [Preserve]
        public WorkOrderActivity() {
        }

        public Direction Mode { get { return mode; } }

        public Boolean IncludeClosed { get { return includeClosed; } }

        /// <summary>
        /// Builds the screen in a fixed order: the tab bar and section, a first LoadItems pass
        /// (which also fills bindings), the filter controls for the first binding, the
        /// mode-specific query and filters, the configured buttons, the merged row XML, the list
        /// itself, a second LoadItems with the real item count, the sort state, the menu items and
        /// color scheme, and finally layout. Later steps read what earlier ones created, such as
        /// controls, bindings and itemList.
        /// </summary>
        private void BuildView() {
            ContentHost = CreateTabBar();

            FormSection section = Bridge.AddChild(ContentHost, null);

            controls = section.AddChild(MenuItem2.Format);
            // Runs before the list exists, so it is given a fixed count. GetBindings in the
            // argument list fills bindings, which OnBindingChanged reads just below.
            LoadItems(controls, 99, OnToggleClick, OnReverseClick, OnForwardClick, GetDeleteHandler(), GetBindings());
            Drawer = controls.AddTextItem(ConfigSource.SelectElement(StringDecoder.DecodeString(142760)));

            // Builds the filter controls for the first binding, if there is one; with no bindings
            // it does nothing.
            OnBindingChanged(null, null);

            ComboChangeHandler rowFilter = null;
            ComboChangeHandler rowInclusion = null;
            ItemChangedHandler itemChanged = null;
            SqliteCommand listCommand = null;

            // Both and Random share one query and add an activity filter plus selection handling.
            // None and Ascending differ in query and key column, and only Ascending can add the
            // row inclusion check.
            Direction currentMode = mode;
            if (currentMode == Direction.None) {
                listCommand = App.Store.GetListCommand(sortOrder);
                keyColumn = StringDecoder.DecodeString(3100);
            } else if (currentMode == Direction.Ascending) {
                listCommand = CreateListCommand(sortOrder);
                keyColumn = StringDecoder.DecodeString(68316);
                if (!String.IsNullOrEmpty(filterKey)) {
                    rowInclusion = new ComboChangeHandler(IsRowIncluded);
                }
            } else if (currentMode == Direction.Both || currentMode == Direction.Random) {
                listCommand = App.Store.ConfigStore.CreateMaintenanceCommand();
                rowFilter = new ComboChangeHandler(IsRowActive);
                itemChanged = new ItemChangedHandler(OnItemSelected);
                keyColumn = StringDecoder.DecodeString(3100);
            }
            // The id filter is a fallback that applies only when the mode set no row filter, so
            // idFilter is not consulted in Both and Random modes.
            if (rowFilter == null && idFilter != null) {
                rowFilter = new ComboChangeHandler(MatchesFilter);
            }

            List<Button> buttons = new List<Button>();
            Boolean allButtons = true;
            // Two element kinds become button rows. The first kind gets a click handler, with its
            // element as the tag, only when its flag attribute is true; the second kind is always
            // clickable. Every added row is mapped to its element in buttonElements.
            foreach (XmlElement element in ConfigSource.GetNodes(StringDecoder.DecodeString(122478))) {
                FormRowView row = null;
                if (element.Name == StringDecoder.DecodeString(122513)) {
                    Boolean clickable = XmlHelper.GetBoolAttribute(element, StringDecoder.DecodeString(137980), false);
                    EventHandler handler = clickable ? new EventHandler(OnRowButtonClick) : null;
                    Object tag = clickable ? element : null;
                    row = controls.AddButton(element, handler, tag);
                } else if (element.Name == StringDecoder.DecodeString(122928)) {
                    row = controls.AddButton(element, new EventHandler(OnRowButtonClick), (Object)element);
                }
                // Rows with no other content contribute their bare button; a single row that has
                // content stops the buttons from being grouped.
                if (row != null) {
                    if (row.IsEmpty) {
                        buttons.Add(row.ActionButton);
                    } else {
                        allButtons = false;
                    }
                    if (buttonElements == null) {
                        buttonElements = new Hashtable();
                    }
                    buttonElements.Add(row, element);
                }
            }

            // Buttons are laid out side by side only when at least one was added and every added
            // row was empty.
            if (buttons.Count > 0 & allButtons) {
                controls.CreateHorizontalStack(buttons.ToArray());
            }

            // Mode picks the setting name prefixes for row values and labels. In Both and Random
            // an offset of 1 shifts every value one row down and leaves row 0 as configured.
            XmlElement listXml = ConfigSource.SelectElement(StringDecoder.DecodeString(122635));
            String valuePrefix = "";
            String labelPrefix = "";
            Int32 offset = 0;
            currentMode = mode;
            if (currentMode == Direction.Ascending) {
                valuePrefix = SchemaConstants.SettingText06;
                labelPrefix = SchemaConstants.SettingText07;
            } else if (currentMode == Direction.None) {
                valuePrefix = SchemaConstants.SettingText10;
                labelPrefix = SchemaConstants.SettingText11;
            } else if (currentMode == Direction.Both || currentMode == Direction.Random) {
                valuePrefix = SchemaConstants.SettingText12;
                labelPrefix = SchemaConstants.SettingText13;
                offset = 1;
            }
            // The row XML is merged before AddQueryListElement reads listXml, so setting values
            // from pending groups, and then from all sections, end up as attributes on the rows.
            // Each merge can append rows, so rows is reassigned after every call.
            XmlElement rowsParent = listXml.SelectSingleNode(StringDecoder.DecodeString(114701)) as XmlElement;
            XmlNodeList rows = rowsParent.SelectNodes(StringDecoder.DecodeString(114737));
            String valuePattern = String.Format(StringDecoder.DecodeString(89187), valuePrefix);
            String labelPattern = String.Format(StringDecoder.DecodeString(89187), labelPrefix);
            // Each group writes under its own attribute name, formatted with its id, so values
            // from different groups do not overwrite each other on a row.
            foreach (Int32 groupId in ConfiguredApplication.Instance.Store.GetPendingIds()) {
                XmlNodeList values = ConfiguredApplication.Instance.Store.GetNodesByGroup(groupId, valuePattern);
                XmlNodeList labels = ConfiguredApplication.Instance.Store.GetNodesByGroup(groupId, labelPattern);
                rows = MergeRepeatedNodes(rows, values, valuePrefix, String.Format(StringDecoder.DecodeString(138198), groupId), labels, labelPrefix, offset, rowsParent);
            }
            foreach (Int32 sectionId in ConfiguredApplication.Instance.Store.GetAllIds()) {
                XmlNodeList values = ConfiguredApplication.Instance.Store.GetSettingNodes(sectionId, valuePattern);
                XmlNodeList labels = ConfiguredApplication.Instance.Store.GetSettingNodes(sectionId, labelPattern);
                rows = MergeRepeatedNodes(rows, values, valuePrefix, String.Format(StringDecoder.DecodeString(138223), sectionId), labels, labelPrefix, offset, rowsParent);
            }

            // The list receives the click handler, the mode's filters and selection handler, the
            // key column and an attribute from settings, and reads the merged listXml at this
            // point.
            itemList = controls.AddQueryListElement(listXml, listCommand, new EventHandler<AdapterView.ItemClickEventArgs>(OnListItemClick), rowFilter, itemChanged, keyColumn, rowInclusion, XmlHelper.ReadAttribute(settings, StringDecoder.DecodeString(156420), ""));

            // Second pass with the real number of entries, now that the list is loaded.
            LoadItems(controls, itemList.CountEntries(), OnToggleClick, OnReverseClick, OnForwardClick, GetDeleteHandler(), GetBindings());

            UpdateSortOrder();

            // Record-opening modes get the blue scheme and optional menu items; Both and Random
            // get amber and no menu items.
            if (mode != Direction.Both && mode != Direction.Random) {

                Initialize(ConfiguredApplication.theApp, ColorScheme.Blue);

                // In None mode the remove and cancel items appear unless their config flags are
                // true. The info item appears in any non-selection mode, but only when its flag is
                // true.
                if (mode == Direction.None) {
                    if (!XmlHelper.GetBoolAttribute((XmlElement)ConfigSource.Document.SelectSingleNode(StringDecoder.DecodeString(156449)), StringDecoder.DecodeString(156466), false)) {
                        Adapter.AddMenuItem(StringDecoder.DecodeString(122746), new EventHandler(OnRemoveClick));
                    }
                    if (!XmlHelper.GetBoolAttribute((XmlElement)ConfigSource.Document.SelectSingleNode(StringDecoder.DecodeString(156449)), StringDecoder.DecodeString(156503), false)) {
                        Adapter.AddMenuItem(StringDecoder.DecodeString(122783), new EventHandler(OnCancelClick));
                    }
                }
                if (XmlHelper.GetBoolAttribute((XmlElement)ConfigSource.Document.SelectSingleNode(StringDecoder.DecodeString(156449)), StringDecoder.DecodeString(156536), false)) {
                    Adapter.AddMenuItem(StringDecoder.DecodeString(156585), new EventHandler(OnInfoClick));
                }

            } else {
                Initialize(ConfiguredApplication.theApp, ColorScheme.Amber);
            }

            // Lays out and redraws the section after all children have been added.
            section.Arrange();
            section.Refresh();
        }

        /// <summary>
        /// Returns the delete-all handler only when its config flag is true; null tells LoadItems
        /// to leave that action out.
        /// </summary>
        private EventHandler GetDeleteHandler() {
            if (XmlHelper.GetBoolAttribute((XmlElement)ConfigSource.Document.SelectSingleNode(StringDecoder.DecodeString(156626)), StringDecoder.DecodeString(156655), false)) {
                return new EventHandler(OnDeleteAllClick);
            }
            return null;
        }

        /// <summary>
        /// Built on the first call and cached. Elements of the first kind become bindings only when
        /// they have a positive id attribute, and they react with OnBindingChanged. Elements of the
        /// second kind capture a location under their name attribute. Other kinds are ignored.
        /// </summary>
        private Collection<ElementBinding> GetBindings() {
            if (bindings == null) {
                bindings = new Collection<ElementBinding>();
                foreach (XmlElement element in ConfigSource.Document.SelectNodes(StringDecoder.DecodeString(156674))) {
                    String kind = XmlHelper.ReadAttribute(element, StringDecoder.DecodeString(7172), "");
                    if (kind == StringDecoder.DecodeString(156703)) {
                        if (XmlHelper.GetIntAttribute(element, StringDecoder.DecodeString(127797), -1) > 0) {
                            ElementBinding binding = new ElementBinding(element, new EventHandler(OnBindingChanged));
                            bindings.Add(binding);
                        }
                    } else if (kind == StringDecoder.DecodeString(156728)) {
                        String elementName = XmlHelper.ReadAttribute(element, StringDecoder.DecodeString(88990), "");
                        // The anonymous handler captures the loop's element and its name; in C# a
                        // foreach variable is a new variable on each iteration, so each binding
                        // keeps its own element.
                        ElementBinding binding = new ElementBinding(element, delegate(Object sender, EventArgs e) { CaptureLocation(element, elementName); });
                        bindings.Add(binding);
                    }
                }
            }
            return bindings;
        }

        /// <summary>
        /// If either of the two permissions is denied, the user is asked. A rationale dialog comes
        /// first when Android says one should be shown; otherwise the request is made directly by
        /// passing -1, the positive button, to the dialog handler. Both branches return without
        /// setting LocationService, so the current capture is skipped. Only when both permissions
        /// are granted does it fetch the location manager and reset LocationRequested.
        /// </summary>
        public void CheckLocationPermissions() {
            if (ContextCompat.CheckSelfPermission(this, StringDecoder.DecodeString(115027)) == Permission.Denied || ContextCompat.CheckSelfPermission(this, StringDecoder.DecodeString(115110)) == Permission.Denied) {
                if (ActivityCompat.ShouldShowRequestPermissionRationale(this, StringDecoder.DecodeString(115027)) || ActivityCompat.ShouldShowRequestPermissionRationale(this, StringDecoder.DecodeString(115110))) {
                    ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(115189), StringDecoder.DecodeString(115319), new EventHandler<DialogClickEventArgs>(OnPermissionDialogClick));
                    return;
                }
                OnPermissionDialogClick(null, new DialogClickEventArgs(-1));
                return;
            }
            LocationService = (LocationManager)GetSystemService(StringDecoder.DecodeString(115342));
            LocationRequested = false;
        }

        /// <summary>
        /// Requests both permissions with request code 31 when the positive button (-1) was
        /// pressed; other buttons do nothing.
        /// </summary>
        protected void OnPermissionDialogClick(Object sender, DialogClickEventArgs e) {
            if (e.Which == -1) {
                RequestPermissions(new String[] { StringDecoder.DecodeString(115027), StringDecoder.DecodeString(115110) }, 31);
            }
        }

        /// <summary>
        /// Creates the location document before permissions are checked. The coordinates, latitude
        /// then longitude joined by a separator, are written to a node only if that node exists,
        /// but once a location was found the document is saved and synchronized either way. Nothing
        /// is saved when there is no location service, no document or no known location.
        /// </summary>
        private void CaptureLocation(XmlElement element, String elementName) {
            XmlDocument document = ConfiguredApplication.Instance.Store.CreateLocationDocument(element, elementName);
            if (LocationService == null) {
                CheckLocationPermissions();
            }
            if (LocationService != null && document != null) {
                Location location = GetBestLocation();
                if (location != null) {
                    String coordinates = location.Latitude.ToString() + StringDecoder.DecodeString(74750) + location.Longitude.ToString();
                    if (document != null) {
                        if (document.SelectSingleNode(StringDecoder.DecodeString(156749)) != null) {
                            ((XmlElement)document.SelectSingleNode(StringDecoder.DecodeString(156749))).SetAttribute(StringDecoder.DecodeString(145648), coordinates);
                        }
                        ConfiguredApplication.Instance.Store.SaveDocument(document, ConfiguredApplication.Instance.UserId);
                        // HandleWebMessage receives the sync outcome and may export the ids it
                        // returns.
                        Navigator.Synchronize(ConfiguredApplication.Instance.AppState, this, new SyncUpdateHandler(HandleWebMessage));
                    }
                }
            }
        }

        /// <summary>
        /// Looks only at the last known fixes of enabled providers, so no new fix is requested, and
        /// returns null when none of them has one. Among several candidates, the one with the
        /// greater Accuracy value is kept.
        /// </summary>
        private Location GetBestLocation() {
            Location result = null;
            if (LocationService != null) {
                foreach (String provider in LocationService.GetProviders(true)) {
                    Location candidate = LocationService.GetLastKnownLocation(provider);
                    if (candidate != null) {
                        if (result == null || candidate.Accuracy > result.Accuracy) {
                            result = candidate;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Acts only when the sync has exited and the message carries the expected prefix. The
        /// prefix is removed and the rest is parsed as XML with no resolver, so external references
        /// are not fetched. Each element's id attribute other than -1 is collected, and names gets
        /// one fixed entry per id so that both lists line up index by index for Export. Any
        /// exception, including one from malformed XML, is logged and not rethrown.
        /// </summary>
        public void HandleWebMessage(String message, UiCallbackDispatcher status) {
            try {
                if (status.Status == ColumnKind.Exited) {
                    if (message.StartsWith(StringDecoder.DecodeString(106606))) {
                        String xml = message.Replace(StringDecoder.DecodeString(106606), "");
                        XmlDocument document = new XmlDocument();
                        document.XmlResolver = null;
                        document.LoadXml(xml);
                        Collection<String> names = new Collection<String>();
                        Collection<Int32> ids = new Collection<Int32>();
                        foreach (XmlElement element in document.SelectNodes(StringDecoder.DecodeString(156774))) {
                            Int32 id = XmlHelper.GetIntAttribute(element, StringDecoder.DecodeString(3934), -1);
                            if (id != -1) {
                                ids.Add(id);
                            }
                        }
                        if (ids.Count > 0) {
                            foreach (Int32 id in ids) {
                                names.Add(StringDecoder.DecodeString(156797));
                            }
                            Navigator.Export(ConfiguredApplication.Instance.AppState, this, new SyncUpdateHandler(ShowStatusToast), names, ids, 0);
                        }
                    }
                }
            } catch (Exception e) {
                nornedex.General.Utilities.Misc.WriteLog(ConfiguredApplication.Instance.DataDirectory, StringDecoder.DecodeString(106897) + e.ToString());
            }
        }

        /// <summary>
        /// Redraws the existing list data without requerying; RefreshView is the method that
        /// reloads it.
        /// </summary>
        public void RefreshFormView() {
            itemList.RefreshAdapter();
        }


        /// <summary>
        /// Uses the first binding's id to build the filter controls; a null or empty bindings
        /// collection is ignored. Called directly from BuildView and as the change handler of
        /// first-kind bindings.
        /// </summary>
        private void OnBindingChanged(Object sender, EventArgs e) {
            if (bindings != null) {
                if (bindings.Count > 0) {
                    RebuildItems(null, XmlHelper.GetIntAttribute(bindings[0].Element, StringDecoder.DecodeString(127797), -1), true);
                }
            }
        }

        /// <summary>
        /// The first call builds filter controls from the settings document with that id, but only
        /// when the id is positive and the document exists; it then adds the apply buttons and, if
        /// asked, a select-all checkbox. filterControls stops being null even when nothing is
        /// built, so later calls never build. Every call then flips controlsEnabled, applies it to
        /// all filter controls and to the first result renderer, and resets the list's select-all
        /// state.
        /// </summary>
        public void RebuildItems(ItemGroup group, Int32 settingsId, Boolean addSelectAll) {
            if (filterControls == null) {
                filterControls = new Collection<TabNode>();
                if (settingsId > 0) {
                    SettingsDocument2 settingsDocument = SettingsDocument2.FromId(settingsId);
                    if (settingsDocument != null) {
                        // Remembers how many views the container already holds, so new controls
                        // can be inserted after them and later moved out as a block.
                        Int32 firstIndex = ((LinearLayout)controls.Configuration.ContainerView).ChildCount;
                        Int32 added = 0;
                        foreach (XmlElement element in settingsDocument.SelectNodes(StringDecoder.DecodeString(114488))) {
                            TabNode control = group == null ? controls.ParseElement(element) : controls.CreateControls(element, firstIndex + added, false, 0);
                            filterControls.Add(control);
                            added++;
                        }
                        // With a group, the new views are detached one at a time from position
                        // firstIndex, because each removal shifts the next view into that slot,
                        // and then handed to the group together with the controls.
                        if (group != null) {
                            Collection<View> views = new Collection<View>();
                            while (firstIndex < ((LinearLayout)controls.Configuration.ContainerView).ChildCount) {
                                views.Add(((LinearLayout)controls.Configuration.ContainerView).GetChildAt(firstIndex));
                                ViewHelpers.RemoveFromParent(((LinearLayout)controls.Configuration.ContainerView).GetChildAt(firstIndex));
                            }
                            group.SetCollections(views, filterControls);
                        }

                        // The apply button's label comes from the first binding, or a fixed text
                        // when there is none; the buttons are laid out two per row.
                        XmlElement applyElement = GetConfigElement(StringDecoder.DecodeString(90966));
                        applyElement.SetAttribute(StringDecoder.DecodeString(68316), bindings.Count > 0 ? XmlHelper.ReadAttribute(bindings[0].Element, StringDecoder.DecodeString(68316), "") : StringDecoder.DecodeString(4936));
                        ButtonGrid applyButtons = controls.AddButtonElement(applyElement, new EventHandler(OnApplyClick));
                        applyButtons.LayoutButtons(2);
                        filterControls.Add(applyButtons);

                        // controlsEnabled is set to true here, so the flip below leaves a freshly
                        // built select-all screen with its controls disabled; the next call
                        // enables them.
                        if (addSelectAll) {
                            XmlElement selectAllElement = GetConfigElement(StringDecoder.DecodeString(90966));
                            selectAllElement.SetAttribute(StringDecoder.DecodeString(68316), StringDecoder.DecodeString(156818));
                            CheckBoxPreference selectAll = controls.AddDateField(selectAllElement);

                            CheckBox selectAllBox = selectAll.Control as CheckBox;
                            filterControls.Add(selectAll);
                            controlsEnabled = true;
                            ViewHelpers.BindCheckedChange(selectAllBox, new EventHandler<CompoundButton.CheckedChangeEventArgs>(OnSelectAllChanged));

                        }
                    }
                }
            }

            controlsEnabled = !controlsEnabled;
            foreach (TabNode control in filterControls) {
                control.SetEnabledState(controlsEnabled);
            }
            // Only the first item of the first result renderer reflects the enabled state.
            if (Results != null) {
                Results[0].Renderer.SetItemSelected(0, controlsEnabled);
            }
            if (itemList != null) {
                itemList.SetAllSelected(addSelectAll);
                itemList.RefreshAdapter();
            }
        }

        /// <summary>
        /// Copies the checkbox state to every item that is not a SortableItem and leaves
        /// SortableItem rows untouched, then calls SetAllSelected(true) and redraws.
        /// </summary>
        private void OnSelectAllChanged(Object sender, CompoundButton.CheckedChangeEventArgs e) {
            foreach (ItemGroup item in itemList.listView.Items) {
                if (!(item is SortableItem)) {
                    item.Checked = e.IsChecked;
                }
            }
            if (itemList != null) {
                itemList.SetAllSelected(true);
                itemList.RefreshAdapter();
            }

        }

        /// <summary>
        /// An order other than the two known sort values resets the sortOrder field to the first
        /// value; the parameter itself is not changed. A command passed in is returned as it is.
        /// Otherwise a search command is built for the user from sortOrder, parameterSet,
        /// includeClosed and the options read from settings.
        /// </summary>
        private SqliteCommand CreateListCommand(String order) {
            if (order != StringDecoder.DecodeString(156839)) {
                if (order != StringDecoder.DecodeString(156846)) {
                    sortOrder = StringDecoder.DecodeString(156839);
                }
            }

            ParsedSource options = new ParsedSource(settings);
            if (command != null) {
                return command;
            }
            return App.Store.ConfigStore.CreateSearchCommand(App.UserId, sortOrder, parameterSet, includeClosed, options);
        }

        /// <summary>
        /// Writes setting values onto row elements by index. A value node named valuePrefix
        /// followed by a number n goes to row n + offset. If a node named valuePrefix plus a fixed
        /// suffix has a non-empty value, only that node is used, and it goes to row offset. A
        /// non-empty value for the row just past the end appends a new row first; larger gaps and
        /// negative indexes are skipped. Example: with offset 1 and two rows, node P1 gives index
        /// 2, which equals rows.Count, so a third row is added and then written.
        /// </summary>
        public static XmlNodeList MergeRepeatedNodes(XmlNodeList rows, XmlNodeList values, String valuePrefix, String attributeName, XmlNodeList labels, String labelPrefix, Int32 offset, XmlElement parent) {
            Boolean valueSet = false;
            if (values != null) {
                String singleName = valuePrefix + StringDecoder.DecodeString(156855);
                Boolean single = false;
                // First pass only decides whether the single-value node is present with content.
                foreach (XmlNode value in values) {
                    if (value.Name == singleName && !String.IsNullOrEmpty(value.Value)) {
                        single = true;
                        break;
                    }
                }
                foreach (XmlNode value in values) {
                    if (single && value.Name != singleName) continue;

                    // Regex.Split treats valuePrefix as a pattern, and element [1] is the text
                    // after the first match. Text that is not a number gives -1 before the offset
                    // is added.
                    Int32 index = (single ? 0 : ViewHelpers.ParseIntOrDefault(Regex.Split(value.Name, valuePrefix)[1], -1)) + offset;
                    if (index == rows.Count) {
                        if (!String.IsNullOrEmpty(value.Value)) {
                            XmlHelper.AppendElementWithAttribute(parent.OwnerDocument, parent, StringDecoder.DecodeString(114737), StringDecoder.DecodeString(156862), StringDecoder.DecodeString(9280));
                            rows = parent.SelectNodes(StringDecoder.DecodeString(114737));
                        }
                    }
                    if (index >= 0 && index < rows.Count) {
                        if (!String.IsNullOrEmpty(value.Value)) {
                            ((XmlElement)rows[index]).SetAttribute(attributeName, value.Value);
                            // The label is matched by the index without the offset, and its value
                            // plus a fixed suffix is written to the row's label attribute.
                            if (labels != null) {
                                for (Int32 i = 0; i < labels.Count; i++) {
                                    if (labels[i].Name == labelPrefix + (index - offset).ToString()) {
                                        if (!String.IsNullOrEmpty(labels[i].Value)) {
                                            ((XmlElement)rows[index]).SetAttribute(StringDecoder.DecodeString(114750),
                                                labels[i].Value + StringDecoder.DecodeString(96932));
                                        }
                                    }
                                }
                            }
                            // In single mode the first row's label attribute is overwritten with a
                            // fixed text.
                            if (single) {
                                ((XmlElement)rows[0]).SetAttribute(StringDecoder.DecodeString(114750), StringDecoder.DecodeString(124952));
                            }
                            // After the first write, valueSet makes later empty values clear the
                            // attribute on their rows; empty values seen before that leave their
                            // rows alone.
                            valueSet = true;
                        } else if (valueSet) {
                            ((XmlElement)rows[index]).SetAttribute(attributeName, "");
                        }
                    }
                }
            }
            return rows;
        }
        #region Override methods

        protected override bool ShouldCloseOnBack { get { return false; } }
        /// <summary>
        /// Restores recordId before building, because SetupLayout and BuildView do not touch it; an
        /// empty or missing saved string keeps Guid.Empty. The intent parameters must be read
        /// before BuildView, which depends on mode and the other fields.
        /// </summary>
        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);
            if (bundle != null) {
                String savedId = bundle.GetString(recordIdKey);
                if (!String.IsNullOrEmpty(savedId)) {
                    recordId = new Guid(savedId);
                }
            }
            SetupLayout(ViewHelpers.GetIntentParameters(this));
            BuildView();
        }

        /// <summary>
        /// Only a non-empty recordId is saved, so OnCreate leaves Guid.Empty when no record was
        /// open.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState) {
            base.OnSaveInstanceState(outState);
            if (recordId != Guid.Empty) {
                outState.PutString(recordIdKey, recordId.ToString());
            }
        }

        protected override void OnResume() {
            base.OnResume();
        }

        /// <summary>
        /// Reads every setting from the intent's parameter table. mode, parameterSet and
        /// includeClosed are unboxed, so those entries must be present and of those types; the
        /// other entries may be absent and then become null. idFilter is created only when the
        /// filter node has the type attribute; otherwise the field keeps its earlier value.
        /// </summary>
        protected virtual void SetupLayout(Hashtable parameters) {
            if (parameters != null) {
                command = parameters[StringDecoder.DecodeString(128002)] as SqliteCommand;
                mode = (Direction)parameters[StringDecoder.DecodeString(128039)];
                XmlNode filterNode = (XmlNode)parameters[StringDecoder.DecodeString(128056)];
                if (filterNode != null) {
                    if (filterNode.Attributes[StringDecoder.DecodeString(7172)] != null) {
                        idFilter = new IdFilter(filterNode);
                    }
                }
                sortOrder = parameters[StringDecoder.DecodeString(128085)] as String;
                parameterSet = (CacheMode)(Int32)parameters[StringDecoder.DecodeString(128100)];
                filterKey = parameters[StringDecoder.DecodeString(128135)] as String;
                filterValue = parameters[StringDecoder.DecodeString(128160)] as String;
                includeClosed = (Boolean)parameters[StringDecoder.DecodeString(93499)];
                settings = (XmlElement)parameters[StringDecoder.DecodeString(128193)];
            }
        }
        #endregion Override methods

        /// <summary>
        /// The reverse and forward buttons set the Reversed flag on every SortableItem row through
        /// SetReversed.
        /// </summary>
        private void OnReverseClick(Object sender, EventArgs e) {
            SetReversed(true);
        }

        private void OnForwardClick(Object sender, EventArgs e) {
            SetReversed(false);
        }

        /// <summary>
        /// Asks for confirmation; OnDeleteConfirmed does the work when the positive button is
        /// pressed.
        /// </summary>
        private void OnDeleteAllClick(Object sender, EventArgs e) {
            ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(156869), Title, DialogTheme.YesNo, DialogKind.Question, DialogOptions.Button2, new EventHandler<DialogClickEventArgs>(OnDeleteConfirmed));
        }

        /// <summary>
        /// On the positive button (-1) it deletes everything in the store, uploads the document for
        /// the list label if there is one, reloads the list and recomputes the reversed state.
        /// </summary>
        public void OnDeleteConfirmed(Object sender, DialogClickEventArgs e) {
            if (e.Which == -1) {
                ConfiguredApplication.Instance.Store.DeleteAll();
                UploadPending();
                RefreshView(null, null);
                UpdateSortOrder();
            }
        }

        /// <summary>
        /// Acts only when every item is checked; reversed is then true when there is more than one
        /// header. Example: three headers give true and one header gives false. Otherwise the
        /// Reversed flags are left as they are.
        /// </summary>
        private void UpdateSortOrder() {
            if (itemList.AllChecked) {
                var reversed = itemList.CountHeaders() > 1;
                SetReversed(reversed);
            }
        }

        /// <summary>
        /// Only SortableItem rows carry the flag; the adapter is refreshed so the change shows.
        /// </summary>
        private void SetReversed(Boolean reversed) {
            foreach (var item in itemList.Items) {
                if (item is SortableItem) {
                    ((SortableItem)item).Reversed = reversed;
                }
            }
            itemList.RefreshAdapter();
        }

        /// <summary>
        /// One button does two jobs. When every item is checked it toggles select-all, and turning
        /// select-all off saves the selection and uploads. Otherwise it flips sortOrder between its
        /// two values and requeries, but only in Ascending and None modes; in Both and Random the
        /// new order is stored without a new command. In Ascending a command passed in is reused as
        /// it is.
        /// </summary>
        private void OnToggleClick(Object sender, EventArgs e) {
            if (itemList.AllChecked) {
                itemList.SelectAllEnabled = !itemList.SelectAllEnabled;
                if (!itemList.SelectAllEnabled) {
                    ConfiguredApplication.Instance.Store.SaveSelection();
                    UploadPending();
                }
                itemList.RefreshAdapter();
            } else {
                if (sortOrder == StringDecoder.DecodeString(156839)) {
                    sortOrder = StringDecoder.DecodeString(156846);
                } else {
                    sortOrder = StringDecoder.DecodeString(156839);
                }
                SqliteCommand listCommand = null;
                if (mode == Direction.Ascending) {
                    listCommand = CreateListCommand(sortOrder);
                } else if (mode == Direction.None) {
                    listCommand = App.Store.GetListCommand(sortOrder);
                }
                if (listCommand != null) {
                    itemList.SetCommand(listCommand);
                    RefreshView(null, null);
                }
            }
        }

        /// <summary>
        /// Uploads only when the list has a non-empty label and the store returns a document for
        /// it. The document is saved for the current user and synchronized, and a short toast is
        /// shown.
        /// </summary>
        private void UploadPending() {
            if (!string.IsNullOrEmpty(itemList.AdapterLabel)) {
                XmlDocument xmlDocument = ConfiguredApplication.Instance.Store.GetUploadDocument(itemList.AdapterLabel);
                if (xmlDocument != null) {
                    ConfiguredApplication.Instance.Store.SaveDocument(xmlDocument, ConfiguredApplication.Instance.UserId);
                    Navigator.Synchronize(ConfiguredApplication.Instance.AppState);
                    Toast.MakeText(this, StringDecoder.DecodeString(157011), ToastLength.Short).Show();
                }
            }
        }

        /// <summary>
        /// Needs a first binding with a positive target id; otherwise it returns silently. Checked
        /// items that are not SortableItem rows and have an int Tag form the selection. Checked
        /// items with other tag types are skipped but do not set hasUnchecked. With no selection, a
        /// message is shown. After the document is saved and synced, each selected id is linked
        /// when the binding has a link id. If anything was left unchecked the list is reloaded;
        /// otherwise the screen finishes with Result.Ok.
        /// </summary>
        private void OnApplyClick(Object sender, EventArgs e) {
            var binding = bindings[0];
            if (binding == null) {
                return;
            }
            int targetId = XmlHelper.GetIntAttribute(binding.Element, StringDecoder.DecodeString(157048), -1);
            if (targetId <= 0) {
                return;
            }
            Boolean hasUnchecked = false;
            Collection<int> selectedIds = new Collection<int>();
            foreach (var item in itemList.Items) {
                if (!(item is SortableItem)) {
                    if (item.Checked) {
                        if (item.Tag is int) {
                            selectedIds.Add((int)item.Tag);
                        }
                    } else {
                        hasUnchecked = true;
                    }
                }
            }
            if (selectedIds.Count == 0) {
                ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(157077));
                return;
            }
            // filterControls carries the current filter values into the document; a null document
            // stops here without a message.
            XmlDocument document = ConfiguredApplication.Instance.Store.CreateAssignmentDocument(selectedIds, targetId, filterControls);
            if (document != null) {
                ConfiguredApplication.Instance.Store.SaveDocument(document, ConfiguredApplication.Instance.UserId);
                Navigator.Synchronize(ConfiguredApplication.Instance.AppState);
                Toast.MakeText(this, StringDecoder.DecodeString(157011), ToastLength.Short).Show();
                int linkId = XmlHelper.GetIntAttribute(binding.Element, StringDecoder.DecodeString(157142), -1);
                if (linkId != -1) {
                    foreach (var selectedId in selectedIds) {
                        ConfiguredApplication.Instance.Store.HasLink(selectedId, linkId);
                    }
                }

                if (hasUnchecked) {
                    RefreshView(null, null);
                } else {
                    ViewHelpers.FinishActivity(this, Result.Ok);
                }
            }
        }

        /// <summary>
        /// Finds the clicked element by scanning every row of every group under the first section
        /// for the row that contains the sender view; if several match, the last one wins. A
        /// first-kind element with both an item id and a type id creates a new record under the
        /// optional parent id and opens it. Separately, an element whose action equals the
        /// processing value runs the processor for every item, then reloads, syncs and shows the
        /// element's message or a resource default.
        /// </summary>
        private void OnRowButtonClick(Object sender, EventArgs e) {
            XmlElement element = null;
            foreach (ConfigurableNode group in (Root.Children[0] as FormSection).Children) {
                foreach (TabNode child in ((ControlNode)group).Children) {
                    if (child is FormRowView) {
                        var row = child as FormRowView;
                        if (row.ContainsView((View)sender) && buttonElements != null && buttonElements[row] != null) {
                            element = buttonElements[row] as XmlElement;
                        }
                    }
                }
            }

            if (element != null) {
                if (element.Name == StringDecoder.DecodeString(122513)) {
                    Int32 itemId = XmlHelper.GetIntAttribute(element, StringDecoder.DecodeString(122624), -1);
                    if (itemId != -1) {
                        Int32 typeId = XmlHelper.GetIntAttribute(element, StringDecoder.DecodeString(91101), -1);
                        if (typeId != -1) {
                            Int32 parentId = XmlHelper.GetIntAttribute(element, StringDecoder.DecodeString(63562), -1);
                            recordId = ConfiguredApplication.Instance.GetNewGuid(this, typeId, itemId, parentId, DateTime.Now, Guid.Empty, Guid.Empty);
                            OpenRecord();
                        }
                    }
                }
                String action = XmlHelper.ReadAttribute(element, StringDecoder.DecodeString(122945), (String)null);
                if (!String.IsNullOrEmpty(action)) {
                    if (action == StringDecoder.DecodeString(122970)) {
                        Boolean processAll = XmlHelper.GetBoolAttribute(element, StringDecoder.DecodeString(125237), false);

                        foreach (ItemGroup item in itemList.Items) {
                            if (!(item is SortableItem)) {
                                // A tag that is not a Guid string becomes Guid.Empty and is still
                                // passed on.
                                Guid itemGuid = ViewHelpers.ParseGuidOrEmpty(item.Tag.ToString());
                                ConfiguredApplication.theApp.Store.LoadProcessor(itemGuid, element, null, null, processAll, null, this);
                            }
                        }
                        RefreshView(null, null);
                        Navigator.Synchronize(ConfiguredApplication.Instance.AppState);
                        ConfiguredApplication.ShowMessage(XmlHelper.GetAttributeText(element, StringDecoder.DecodeString(125260), ConfiguredApplication.Instance.GetResourceString(2131427546), ConfiguredApplication.Instance.AppSettingValue));
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on selections, not deselections, of rows that are not SortableItem; installed
        /// as the list's change handler in Both and Random modes.
        /// </summary>
        private void OnItemSelected(Object sender, SelectionEventArgs e) {
            ItemGroup item = e.Item;
            if (e.IsSelected) {
                if (!(item is SortableItem)) {
                    ApplyItemSelection(item);
                }
            }
        }

        /// <summary>
        /// In Both mode the store toggles the item's selection and no other item changes. In other
        /// modes the related ids are read, and every other item is checked exactly when its Guid is
        /// among them; the selected item keeps its own state.
        /// </summary>
        public void ApplyItemSelection(ItemGroup selected) {
            Guid selectedId = ViewHelpers.ParseGuidOrEmpty(selected.Tag.ToString());
            List<Guid> linkedIds = null;
            if (mode == Direction.Both) {
                ConfiguredApplication.Instance.Store.ToggleSelection(selectedId);
            } else {
                linkedIds = ConfiguredApplication.Instance.Store.GetRelatedIds(selectedId);
            }
            if (linkedIds != null) {
                foreach (ItemGroup item in itemList.Items) {
                    if (!(item is SortableItem)) {
                        Guid itemId = ViewHelpers.ParseGuidOrEmpty(item.Tag.ToString());
                        if (itemId != selectedId) {
                            item.Checked = !(linkedIds.IndexOf(itemId) == -1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A fixed filterValue lets every row through. Otherwise the row's id is used to read the
        /// filterKey field, and the row is kept when filterValue is found in that field.
        /// </summary>
        public bool IsRowIncluded(SqliteDataReader reader) {
            if (filterValue == StringDecoder.DecodeString(68224)) {
                return true;
            }

            int id = SqliteStore.ToInt32(reader[StringDecoder.DecodeString(3934)]);
            return (ConfiguredApplication.Instance.Store.ReadField(id, filterKey).IndexOfButton(filterValue) != -1);
        }

        /// <summary>
        /// Builds a processor for the row's Guid column and keeps the row only if all of its paths
        /// validate.
        /// </summary>
        public static bool IsRowActive(SqliteDataReader reader) {
            FormXmlProcessor processor = new FormXmlProcessor(SqliteStore.ToGuid(reader[StringDecoder.DecodeString(7309)]));
            return processor.ValidateAllPaths();
        }

        /// <summary>
        /// Keeps the row when no idFilter is set or when the row's id matches it.
        /// </summary>
        private bool MatchesFilter(SqliteDataReader reader) {
            if (idFilter != null) {
                Int32 id = SqliteStore.ToInt32(reader[StringDecoder.DecodeString(66353)]);
                return idFilter.Matches(id);
            }
            return true;
        }

        /// <summary>
        /// Confirms first. On the positive button the store removes the current record, recordId is
        /// cleared, and OnRecordClosed reloads the list.
        /// </summary>
        protected void OnRemoveClick(Object sender, EventArgs e) {
            ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(126147), Title, DialogTheme.YesNo, DialogKind.Question, DialogOptions.Button2, new EventHandler<DialogClickEventArgs>(OnRemoveConfirmed));
        }

        protected void OnRemoveConfirmed(Object sender, DialogClickEventArgs e) {
            if (e.Which == -1) {
                ConfiguredApplication.Instance.Store.RemoveCurrent();
                recordId = Guid.Empty;
                OnRecordClosed();
            }
        }

        /// <summary>
        /// Same flow as remove, except that the store cancels the current record.
        /// </summary>
        protected void OnCancelClick(Object sender, EventArgs e) {
            ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(157165), Title, DialogTheme.YesNo, DialogKind.Question, DialogOptions.Button2, new EventHandler<DialogClickEventArgs>(OnCancelConfirmed));
        }

        protected void OnCancelConfirmed(Object sender, DialogClickEventArgs e) {
            if (e.Which == -1) {
                ConfiguredApplication.Instance.Store.CancelCurrent();
                recordId = Guid.Empty;
                OnRecordClosed();
            }
        }

        /// <summary>
        /// Info also asks for confirmation; ShowInfo runs only on the positive button.
        /// </summary>
        protected void OnInfoClick(Object sender, EventArgs e) {
            ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(157260), Title, DialogTheme.YesNo, DialogKind.Question, DialogOptions.Button2, new EventHandler<DialogClickEventArgs>(OnInfoConfirmed));
        }

        protected void OnInfoConfirmed(Object sender, DialogClickEventArgs e) {
            if (e.Which == -1) {
                ConfiguredApplication.Instance.Store.ShowInfo();
            }
        }

        /// <summary>
        /// Ignores the click while progress is shown, while select-all is on, for positions past
        /// the end and for SortableItem rows. An item with Enabled set is refused with a message.
        /// The clicked position is remembered and the grid redrawn before the checks that follow.
        /// </summary>
        protected void OnListItemClick(Object sender, AdapterView.ItemClickEventArgs e) {
            if (ShowProgress) {
                return;
            }
            CheckableGridView grid = (CheckableGridView)sender;
            if (itemList.SelectAllEnabled) {
                return;
            }
            Int32 position = e.Position;
            if (position >= grid.Items.Count) {
                return;
            }
            if (grid.Items[position].Enabled) {
                ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(157357));
                return;
            }
            if (position != -1) {
                ItemGroup item = grid.Items[position];
                if (item is SortableItem) {
                    return;
                }
                grid.LastPosition = position;
                grid.InvalidateViews();
                // When a page id is configured, the click needs at least one page of that id.
                Int32 pageId = XmlHelper.GetIntAttribute(ConfigSource.SelectElement(StringDecoder.DecodeString(157458)), StringDecoder.DecodeString(6850), -1);
                if (pageId > 0) {
                    if (ConfiguredApplication.Instance.GetPageCount(pageId) <= 0) {
                        ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(157495));
                        return;
                    }
                }
                // When a search key is configured, a different active item that has a source stops
                // the click, and a message shows its source name, secondary name and description.
                // The tag must be an Int32 here, because it is unboxed.
                String searchKey = XmlHelper.ReadAttribute(ConfigSource.SelectElement(StringDecoder.DecodeString(157622)), StringDecoder.DecodeString(157647), "");
                if (!String.IsNullOrEmpty(searchKey)) {
                    Int32 id = (Int32)item.Tag;
                    Int32 activeId = ConfiguredApplication.Instance.Store.GetIntValue(ConfiguredApplication.Instance.KeySearch + searchKey);
                    if (activeId > 0 && activeId != id) {
                        CacheItem activeItem = ConfiguredApplication.Instance.Store.GetCacheItem(activeId);
                        if (activeItem.SourceId > 0) {
                            ConfiguredApplication.ShowMessage(
                                StringDecoder.DecodeString(157664) +
                                StringDecoder.DecodeString(5396) +
                                ConfiguredApplication.Instance.Store.GetRecordName(activeItem.SourceId) +
                                StringDecoder.DecodeString(132699) +
                                ConfiguredApplication.Instance.Store.GetRecordName(activeItem.SecondaryId) +
                                StringDecoder.DecodeString(132699) +
                                ConfiguredApplication.Instance.Store.GetDescription(activeItem.Description, null));
                            return;
                        }
                    }
                }
                // Both, Random and any other mode do nothing further. None sets recordId from a
                // Guid tag or from a parsable string, keeps the old recordId when parsing fails,
                // and opens the record. Ascending parses the tag as an int, -1 on failure, and
                // starts that work order.
                switch (mode) {
                    case Direction.Both:
                    case Direction.Random:
                        return;
                    default:
                        return;
                    case Direction.None:
                        if (item.Tag is Guid) {
                            recordId = ViewHelpers.ParseGuidOrEmpty(item.Tag.ToString());
                        } else {
                            Guid parsed = Guid.Empty;
                            Guid.TryParse(item.Tag.ToString(), out parsed);
                            if (parsed != Guid.Empty) {
                                recordId = parsed;
                            }
                        }
                        OpenRecord();
                        return;
                    case Direction.Ascending: {
                        Int32 workOrderId = ViewHelpers.ParseIntOrDefault(item.Tag.ToString(), -1);
                        StartWorkOrder(workOrderId);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A configured rule that evaluates true blocks the start and shows the configured message.
        /// Otherwise the import key is reset to -1, the record XML is synced, and the multiplicity
        /// handler is reset and run for the work order; it advances on its own only when
        /// AutoAdvance is true. An error outcome whose value is a string is shown.
        /// </summary>
        private void StartWorkOrder(Int32 workOrderId) {
            CacheItem item = ConfiguredApplication.Instance.Store.ConfigStore.GetPageRecord(workOrderId);
            String rule = ConfiguredApplication.Instance.Store.GetSetting(item.Key, StringDecoder.DecodeString(157854));
            if (!string.IsNullOrEmpty(rule)) {
                ConfiguredRule configuredRule = new ConfiguredRule(rule, item);
                if (configuredRule.Evaluate()) {
                    ConfiguredApplication.ShowMessage(ConfiguredApplication.Instance.Store.GetSetting(item.Key, StringDecoder.DecodeString(157905)));
                    return;
                }
            }
            ConfiguredApplication.theApp.Store.SetIntValue(ConfiguredApplication.theApp.KeyImport, -1);
            SyncRecordXml(workOrderId, item);
            ConfiguredApplication.theApp.MultiplicityHandler.Initialise();
            ConfiguredApplication.theApp.MultiplicityHandler.Process(workOrderId, this, AutoAdvance);
            if (ConfiguredApplication.theApp.MultiplicityHandler.InError) {
                string message = ConfiguredApplication.theApp.MultiplicityHandler.LastOutcome.Value as string;
                if (!string.IsNullOrEmpty(message)) {
                    ConfiguredApplication.ShowMessage(message);
                }
            }
        }

        /// <summary>
        /// Builds child records and a link map for a work order from two settings of its cache
        /// item. Nothing happens unless one of the two settings is non-empty and the cache item has
        /// a document. The page XML is loaded, or a new root is created, and the assignments
        /// container is found or appended. The first half creates records from parameterNames and
        /// the second applies the assignmentXml rules. The document is then saved as text even when
        /// the second half fails.
        /// </summary>
        public static void SyncRecordXml(Int32 workOrderId, CacheItem cacheItem) {
            string parameterNames = ConfiguredApplication.Instance.Store.GetSetting(cacheItem.Key, StringDecoder.DecodeString(157952));
            string assignmentXml = ConfiguredApplication.Instance.Store.GetSetting(cacheItem.Key, StringDecoder.DecodeString(157999));
            if (!string.IsNullOrEmpty(parameterNames) || !string.IsNullOrEmpty(assignmentXml)) {
                if (cacheItem.Document != null) {
                    XmlDocument xmlDocument = ConfiguredApplication.Instance.Store.GetPageXmlById(workOrderId);
                    XmlElement xmlElement;
                    if (xmlDocument == null) {
                        xmlDocument = new XmlDocument();
                        xmlElement = xmlDocument.CreateElement(StringDecoder.DecodeString(109944));
                        xmlDocument.AppendChild(xmlElement);
                    } else {
                        xmlElement = (XmlElement)xmlDocument.SelectSingleNode(StringDecoder.DecodeString(109944));
                    }
                    // flag goes to ReassignExisting. If the container already existed, the links
                    // are treated as current. If it is new, the links are rebuilt from the
                    // existing child records.
                    XmlElement xmlElement2 = xmlElement.SelectSingleNode(StringDecoder.DecodeString(158044)) as XmlElement;
                    Boolean flag = xmlElement2 != null;
                    if (xmlElement2 == null) {
                        xmlElement2 = xmlDocument.CreateElement(StringDecoder.DecodeString(158044));
                        xmlElement.AppendChild(xmlElement2);
                    }
                    // parameterNames is read as name:id pairs separated by ';' only when it splits
                    // into more than one part. Example: 'a:5;b:7' gives the pairs a with settings
                    // id 5 and b with settings id 7. A single 'a:5' takes the other branch, where
                    // the whole text names an attribute. Parts without ':' or with a non-numeric
                    // id are skipped.
                    if (!string.IsNullOrEmpty(parameterNames)) {
                        string[] array = parameterNames.Split(new char[] {
                            ';'
                        });
                        if (array.Length > 1) {
                            string[] array2 = array;
                            for (int i = 0; i < array2.Length; i++) {
                                string[] array3 = array2[i].Split(new char[] {
                                    ':'
                                });
                                if (array3.Length > 1) {
                                    int num = -1;
                                    if (int.TryParse(array3[1], out num)) {
                                        string value = array3[0];
                                        if (!string.IsNullOrEmpty(value)) {
                                            XmlElement xmlElement4 = null;
                                            // A node is used once any node so far has had an
                                            // attribute whose value is neither empty nor a fixed
                                            // text. The search stops at the first node for which a
                                            // new record is created. Guid.Empty from
                                            // CreateAssignmentRecord means that link already
                                            // existed, so the loop moves on to the next node.
                                            foreach (XmlElement xmlElement5 in cacheItem.Document.SelectNodes(StringDecoder.DecodeString(3107) + value + StringDecoder.DecodeString(158084))) {
                                                foreach (XmlAttribute xmlAttribute in xmlElement5.Attributes) {
                                                    if (!string.IsNullOrEmpty(xmlAttribute.Value) && xmlAttribute.Value != StringDecoder.DecodeString(2701)) {
                                                        xmlElement4 = xmlElement5;
                                                        break;
                                                    }
                                                }
                                                if (xmlElement4 != null) {
                                                    Guid text = CreateAssignmentRecord(workOrderId, xmlElement5, parameterNames, xmlElement2, xmlDocument, num);
                                                    if (text != default(Guid)) {
                                                        ApplyResultParameters(text, xmlElement5, assignmentXml, num);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        } else {
                            // Single-name form: each selected element has an attribute, named
                            // parameterNames plus a suffix, that holds a record id. Each property
                            // of that record whose key has a given prefix and whose integer value
                            // is not -1 is a settings id, and one record is created per such id.
                            // When none is found, the cache item's default settings id, if
                            // positive, is used once instead.
                            foreach (XmlElement xmlElement6 in cacheItem.Document.SelectNodes(StringDecoder.DecodeString(158093))) {
                                string attribute = xmlElement6.GetAttribute(parameterNames + StringDecoder.DecodeString(115655));
                                if (!string.IsNullOrEmpty(attribute)) {
                                    int num2 = -1;
                                    if (int.TryParse(attribute, out num2) && num2 != -1) {
                                        ItemRecord2 itemRecord = ConfiguredApplication.Instance.Store.FindRecordById(num2);
                                        bool flag2 = false;
                                        if (itemRecord != null) {
                                            if (itemRecord.Properties != null) {
                                                foreach (DictionaryEntry dictionaryEntry in itemRecord.Properties) {
                                                    if (dictionaryEntry.Key.ToString().StartsWith(StringDecoder.DecodeString(113560))) {
                                                        int num3 = -1;
                                                        if (int.TryParse(dictionaryEntry.Value.ToString(), out num3) && num3 != -1) {
                                                            Guid text2 = CreateAssignmentRecord(workOrderId, xmlElement6, parameterNames, xmlElement2, xmlDocument, num3);
                                                            if (text2 != default(Guid)) {
                                                                ApplyResultParameters(text2, xmlElement6, assignmentXml, num3);
                                                            }
                                                            flag2 = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        if (!flag2) {
                                            string defaultId = ConfiguredApplication.Instance.Store.GetSetting(cacheItem.Key, StringDecoder.DecodeString(158104));
                                            if (!string.IsNullOrEmpty(defaultId)) {
                                                int num4 = -1;
                                                if (int.TryParse(defaultId, out num4) && num4 > 0) {
                                                    Guid text3 = CreateAssignmentRecord(workOrderId, xmlElement6, parameterNames, xmlElement2, xmlDocument, num4);
                                                    if (text3 != default(Guid)) {
                                                        ApplyResultParameters(text3, xmlElement6, assignmentXml, num4);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    {
                        // Second half: assignmentXml holds question rules. storedDocument is a
                        // separate copy of the saved page XML, and entries already recorded in it
                        // are skipped.
                        if (!string.IsNullOrEmpty(assignmentXml)) {
                            XmlDocument storedDocument = ConfiguredApplication.Instance.Store.GetPageXmlById(workOrderId);

                            XmlDocument xmlDocument2 = new XmlDocument();
                            try {
                                xmlDocument2.LoadXml(assignmentXml);
                                // existingAssignmentGuids lists the work order's current child
                                // records. keptAssignmentGuids collects the ones still valid; the
                                // rest are deleted at the end, but only when assignmentRemoved is
                                // true.
                                List<Guid> existingAssignmentGuids = ConfiguredApplication.Instance.Store.ListChildIds(workOrderId);
                                bool assignmentRemoved = false;
                                var keptAssignmentGuids = new Collection<Guid>();

                                foreach (XmlElement questionAssignment in xmlDocument2.SelectNodes(StringDecoder.DecodeString(158143))) {
                                    ItemRecord2 itemRecord = ConfiguredApplication.theApp.Store.FindRecordById(cacheItem.SecondaryId);
                                    // The question id comes from a template expanded with the
                                    // secondary record's properties and document; a non-positive
                                    // or non-numeric result skips the rule.
                                    int questionId = ViewHelpers.ParseIntOrDefault(ComboBoxRow.ExpandTemplate(XmlHelper.ReadAttribute(questionAssignment, StringDecoder.DecodeString(158156), ""), itemRecord.Properties, itemRecord.Document), -1);
                                    if (questionId > 0) {
                                        foreach (XmlElement assignmentElement in questionAssignment.SelectNodes(StringDecoder.DecodeString(109557))) {
                                            // First kind: one child record per question, entry and
                                            // target. The key combines all three, so an entry that
                                            // already has a link does not get a second record.
                                            if (assignmentElement.Name == StringDecoder.DecodeString(158196)) {
                                                int targetId = XmlHelper.GetIntAttribute(assignmentElement, StringDecoder.DecodeString(127797), -1);
                                                if (targetId > 0) {
                                                    EntryList entries = ControlNode.CreateItemList(questionId, assignmentElement, StringDecoder.DecodeString(63596));
                                                    foreach (ConfigEntry entry in entries) {
                                                        if (storedDocument != null) {
                                                            if (storedDocument.SelectSingleNode(StringDecoder.DecodeString(158244) + entry.Id.ToString() + StringDecoder.DecodeString(2861)) != null) {
                                                                continue;
                                                            }
                                                        }
                                                        string key = string.Format(StringDecoder.DecodeString(158287), questionId, entry.Id, targetId);
                                                        if (!(xmlElement2.SelectSingleNode(string.Format(StringDecoder.DecodeString(158330), key)) is XmlElement)) {
                                                            Guid newId = ConfiguredApplication.Instance.GetNewGuid(workOrderId, targetId);
                                                            ApplyParameters(newId, assignmentElement, entry.Id, itemRecord);
                                                            XmlElement link = xmlDocument.CreateElement(StringDecoder.DecodeString(127818));
                                                            xmlElement2.AppendChild(link);
                                                            link.SetAttribute(StringDecoder.DecodeString(6761), key);
                                                            link.SetAttribute(StringDecoder.DecodeString(103872), newId.ToString());
                                                        }
                                                    }
                                                    // When the element's flag is set, excluded entries
                                                    // that are not in the current list lose their
                                                    // record, but only if GetRowCount for the linked
                                                    // record equals targetId. For each condition
                                                    // attribute whose rule evaluates false for the
                                                    // entry, a removal note is added first, holding the
                                                    // entry id, the record Guid, a type and a formatted
                                                    // description with the current timestamp.
                                                    if (XmlHelper.GetBoolAttribute(assignmentElement, StringDecoder.DecodeString(158359), false)) {
                                                        foreach (ConfigEntry excluded in ControlNode.BuildExcludedItemList(questionId, assignmentElement, StringDecoder.DecodeString(63596))) {
                                                            if (ConfigEntry.FindIndexById(entries, excluded.Id) == -1) {
                                                                string excludedKey = string.Format(StringDecoder.DecodeString(158287), questionId, excluded.Id, targetId);
                                                                XmlElement link = xmlElement2.SelectSingleNode(string.Format(StringDecoder.DecodeString(158330), excludedKey)) as XmlElement;
                                                                if (link != null) {
                                                                    Guid linkedId = XmlHelper.GetGuidAttribute(link, StringDecoder.DecodeString(103872));
                                                                    if (ConfiguredApplication.Instance.Store.GetRowCount(linkedId) == targetId) {
                                                                        foreach (XmlAttribute conditionAttribute in assignmentElement.SelectNodes(StringDecoder.DecodeString(158390))) {
                                                                            // The condition's suffix is the attribute name after
                                                                            // a prefix, and it picks the matching rule
                                                                            // attribute.
                                                                            string suffix = conditionAttribute.Name.Substring(StringDecoder.DecodeString(158463).Length);
                                                                            if (!string.IsNullOrEmpty(suffix)) {
                                                                                if (!new TokenResolver(XmlHelper.ReadAttribute(assignmentElement, StringDecoder.DecodeString(63596) + suffix), excluded.Id).Evaluate()) {
                                                                                    XmlElement removals = xmlElement.SelectSingleNode(StringDecoder.DecodeString(158482)) as XmlElement;
                                                                                    if (removals == null) {
                                                                                        removals = xmlDocument.CreateElement(StringDecoder.DecodeString(158482));
                                                                                        xmlElement.AppendChild(removals);
                                                                                    }
                                                                                    XmlElement removal = xmlDocument.CreateElement(StringDecoder.DecodeString(150654));
                                                                                    removals.AppendChild(removal);
                                                                                    removal.SetAttribute(StringDecoder.DecodeString(6761), excluded.Id.ToString());
                                                                                    removal.SetAttribute(StringDecoder.DecodeString(103872), linkedId.ToString());
                                                                                    removal.SetAttribute(StringDecoder.DecodeString(7172), StringDecoder.DecodeString(158503));
                                                                                    string recordName = ConfiguredApplication.Instance.Store.GetRecordName(targetId);
                                                                                    removal.SetAttribute(StringDecoder.DecodeString(68316), string.Format(StringDecoder.DecodeString(158520), new object[] { recordName, excluded.Name, conditionAttribute.Value, nornedex.General.Utilities.Misc.FormatTimestamp(DateTime.Now) }));
                                                                                }
                                                                            }
                                                                        }
                                                                        // The record is deleted whether or not any condition
                                                                        // failed.
                                                                        ConfiguredApplication.Instance.Store.DeleteRecord(linkedId);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            } else if (assignmentElement.Name == StringDecoder.DecodeString(158627)) {
                                                // Second kind: one child record per entry, keyed by
                                                // entry id alone, with reuse and replacement of
                                                // earlier records. assignmentRemoved keeps only the
                                                // result from the last such element.
                                                string keyName = XmlHelper.ReadAttribute(assignmentElement, StringDecoder.DecodeString(158229), "");
                                                EntryList entries = ControlNode.CreateItemList(questionId, assignmentElement, StringDecoder.DecodeString(63596));
                                                assignmentRemoved = ReassignExisting(flag, existingAssignmentGuids, keyName, xmlElement2, xmlDocument);
                                                EntryList pendingEntries = new EntryList();
                                                int targetId = XmlHelper.GetIntAttribute(assignmentElement, StringDecoder.DecodeString(127797), -1);
                                                if (targetId > 0) {
                                                    if (!string.IsNullOrEmpty(keyName)) {
                                                        Collection<Guid> replacedGuids = new Collection<Guid>();
                                                        foreach (ConfigEntry entry in entries) {
                                                            if (storedDocument != null) {
                                                                if (storedDocument.SelectSingleNode(StringDecoder.DecodeString(158244) + entry.Id.ToString() + StringDecoder.DecodeString(2861)) != null) {
                                                                    continue;
                                                                }
                                                            }
                                                            // An entry with no link gets a new record. A link to
                                                            // one of the current children is kept when
                                                            // GetRowCount matches targetId; otherwise that
                                                            // record is replaced. A link to anything else is
                                                            // redone only when the entry record's primary Guid
                                                            // attribute differs from the link and its secondary
                                                            // Guid is empty or also differs. With no primary
                                                            // attribute, the entry is left alone.
                                                            string key = string.Format(StringDecoder.DecodeString(158672), entry.Id);
                                                            XmlElement link = xmlElement2.SelectSingleNode(string.Format(StringDecoder.DecodeString(158330), key)) as XmlElement;
                                                            if (link == null) {
                                                                pendingEntries.Add(entry);
                                                            } else {
                                                                Guid linkedId = XmlHelper.GetGuidAttribute(link, StringDecoder.DecodeString(103872));
                                                                if (existingAssignmentGuids.IndexOf(linkedId) != -1) {
                                                                    if (ConfiguredApplication.Instance.Store.GetRowCount(linkedId) == targetId) {
                                                                        keptAssignmentGuids.Add(linkedId);
                                                                    } else {
                                                                        replacedGuids.Add(linkedId);
                                                                        pendingEntries.Add(entry);
                                                                    }
                                                                } else {
                                                                    ItemRecord2 entryRecord = ConfiguredApplication.Instance.Store.FindRecordById(entry.Id);
                                                                    string primaryId = entryRecord.ReadAttribute(StringDecoder.DecodeString(158687), "");
                                                                    string secondaryId = entryRecord.ReadAttribute(StringDecoder.DecodeString(158704), "");
                                                                    if (!string.IsNullOrEmpty(primaryId)) {
                                                                        if (linkedId != new Guid(primaryId)) {
                                                                            if (!string.IsNullOrEmpty(secondaryId)) {
                                                                                if (linkedId != new Guid(secondaryId)) {
                                                                                    pendingEntries.Add(entry);
                                                                                }
                                                                            } else {
                                                                                pendingEntries.Add(entry);
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        // Replaced records are deleted before the new ones
                                                        // are created. Each new record's Guid overwrites the
                                                        // old link or is added as a new link.
                                                        foreach (Guid replacedGuid in replacedGuids) {
                                                            ConfiguredApplication.Instance.Store.DeleteRecord(replacedGuid);
                                                        }
                                                        foreach (ConfigEntry entry in pendingEntries) {
                                                            string key = string.Format(StringDecoder.DecodeString(158672), entry.Id);
                                                            Guid newId = ConfiguredApplication.Instance.GetNewGuid(workOrderId, targetId);
                                                            ApplyParameters(newId, assignmentElement, entry.Id, itemRecord);
                                                            XmlElement link = xmlElement2.SelectSingleNode(string.Format(StringDecoder.DecodeString(158330), key)) as XmlElement;
                                                            if (link == null) {
                                                                XmlElement newLink = xmlDocument.CreateElement(StringDecoder.DecodeString(127818));
                                                                xmlElement2.AppendChild(newLink);
                                                                newLink.SetAttribute(StringDecoder.DecodeString(6761), key);
                                                                newLink.SetAttribute(StringDecoder.DecodeString(103872), newId.ToString());
                                                            } else {
                                                                link.SetAttribute(StringDecoder.DecodeString(103872), newId.ToString());
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Children that no element kept are deleted, but only when the
                                // container existed before this run; on a first run they were just
                                // relinked by ReassignExisting.
                                if (existingAssignmentGuids != null & assignmentRemoved) {
                                    foreach (Guid existingGuid in existingAssignmentGuids) {
                                        if (keptAssignmentGuids.IndexOf(existingGuid) == -1) {
                                            ConfiguredApplication.Instance.Store.DeleteRecord(existingGuid);
                                        }
                                    }
                                }
                            } catch (Exception e) {
                                // A failure in the rules is logged, and the page XML is still
                                // saved below with the parameterNames changes.
                                nornedex.General.Utilities.Misc.WriteLog(ConfiguredApplication.Instance.DataDirectory, StringDecoder.DecodeString(158748) + e.ToString());
                            }
                        }

                        // Saves the edited page document as text under the cache item's tag,
                        // including any links and removal notes added above.
                        ConfiguredApplication.Instance.Store.SaveText(cacheItem.Tag, xmlDocument.OuterXml);
                    }
                }
            }
        }

        /// <summary>
        /// When the container is new, each existing child record whose working document has an item
        /// id under keyName is linked by that id, creating or updating the link. The method then
        /// returns false, so nothing is deleted later. When the container already existed, it
        /// changes nothing and returns true.
        /// </summary>
        private static bool ReassignExisting(Boolean hadAssignments, List<Guid> existingIds, String keyName, XmlElement assignmentsElement, XmlDocument document) {
            if (!hadAssignments) {
                if (existingIds != null) {
                    foreach (var existingId in existingIds) {
                        var processor = new FormXmlProcessor(existingId);
                        if (processor.WorkingDocument != null) {
                            int itemId = XmlHelper.GetIntAttribute(processor.WorkingDocument.SelectSingleNode(StringDecoder.DecodeString(3107) + keyName) as XmlElement, StringDecoder.DecodeString(3100), -1);
                            if (itemId != -1) {
                                String key = string.Format(StringDecoder.DecodeString(158672), itemId);

                                var link = assignmentsElement.SelectSingleNode(string.Format(StringDecoder.DecodeString(158330), key)) as XmlElement;
                                if (link == null) {
                                    XmlElement newLink = document.CreateElement(StringDecoder.DecodeString(127818));
                                    assignmentsElement.AppendChild(newLink);
                                    newLink.SetAttribute(StringDecoder.DecodeString(6761), key);
                                    newLink.SetAttribute(StringDecoder.DecodeString(103872), existingId.ToString());
                                } else {
                                    link.SetAttribute(StringDecoder.DecodeString(103872), existingId.ToString());
                                }
                            }
                        }
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each selected attribute with a non-empty value names a target field. The rest of its
        /// name after a prefix picks the matching template attribute, which is expanded with the
        /// entry record's properties and the source record's document and then written to the new
        /// record. Example: an attribute with suffix X and value F reads the template attribute
        /// ending in X and stores the result in field F.
        /// </summary>
        private static void ApplyParameters(Guid recordGuid, XmlElement assignmentElement, Int32 itemId, ItemRecord2 sourceRecord) {
            foreach (XmlAttribute xmlAttribute in assignmentElement.SelectNodes(StringDecoder.DecodeString(158779))) {
                if (!string.IsNullOrEmpty(xmlAttribute.Value)) {
                    string text = xmlAttribute.Name.Substring(StringDecoder.DecodeString(158229).Length);
                    string attribute = assignmentElement.GetAttribute(StringDecoder.DecodeString(158848) + text, "");
                    ItemRecord2 itemRecord = ConfiguredApplication.Instance.Store.FindRecordById(itemId);
                    string text2 = ComboBoxRow.ExpandTemplate(attribute, itemRecord.Properties, sourceRecord.Document);
                    ConfiguredApplication.Instance.Store.SetRecordValue(recordGuid, xmlAttribute.Value, text2);
                }
            }
        }

        /// <summary>
        /// Does nothing for an empty resultXml. For each result element of this settings id, each
        /// parameter's template is expanded with the source element's attributes. If the field
        /// exists in the settings document, the result is an integer and the field names a mapping
        /// key, the integer is mapped through ResolveMapping. The id for that mapping comes from
        /// the page record's secondary item if configured, else its source item, and a non-positive
        /// id leaves the value unmapped. The value is then written to the record.
        /// </summary>
        private static void ApplyResultParameters(Guid recordGuid, XmlElement sourceElement, String resultXml, Int32 settingsId) {
            if (!string.IsNullOrEmpty(resultXml)) {
                SettingsDocument2 settingsDocument = SettingsDocument2.FromId(settingsId);
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(resultXml);
                foreach (XmlElement xmlElement in xmlDocument.SelectNodes(StringDecoder.DecodeString(158869) + settingsId.ToString() + StringDecoder.DecodeString(2861))) {
                    foreach (XmlAttribute xmlAttribute in xmlElement.SelectNodes(StringDecoder.DecodeString(158779))) {
                        if (!string.IsNullOrEmpty(xmlAttribute.Value)) {
                            string text = xmlAttribute.Name.Substring(StringDecoder.DecodeString(158229).Length);
                            string text2 = xmlElement.GetAttribute(StringDecoder.DecodeString(158848) + text, "");
                            Hashtable hashtable = new Hashtable();
                            foreach (XmlAttribute xmlAttribute2 in sourceElement.Attributes) {
                                hashtable.Add(xmlAttribute2.Name, xmlAttribute2.Value);
                            }
                            text2 = ComboBoxRow.ExpandTemplate(text2, hashtable, null);
                            XmlElement xmlElement2 = settingsDocument.SelectSingleNode(StringDecoder.DecodeString(2822) + xmlAttribute.Value + StringDecoder.DecodeString(2861)) as XmlElement;
                            if (xmlElement2 != null) {
                                int num = -1;
                                if (int.TryParse(text2, out num)) {
                                    int num2 = -1;
                                    string text3 = XmlHelper.ReadAttribute(xmlElement2, StringDecoder.DecodeString(158976), "");
                                    string text4 = XmlHelper.ReadAttribute(xmlElement2, StringDecoder.DecodeString(159023), "");
                                    ListItemRecord listItem = ConfiguredApplication.Instance.Store.GetPageRecord(recordGuid);
                                    if (!string.IsNullOrEmpty(text4)) {
                                        num2 = ConfiguredApplication.Instance.Store.GetItemInt(listItem.SecondaryId, text4, -1);
                                    } else if (!string.IsNullOrEmpty(text3)) {
                                        num2 = ConfiguredApplication.Instance.Store.GetItemInt(listItem.SourceId, text3, -1);
                                    }
                                    if (num2 > 0) {
                                        text2 = ConfiguredApplication.Instance.Store.ConfigStore.ResolveMapping(num, num2).ToString();
                                    }
                                }
                            }
                            ConfiguredApplication.Instance.Store.SetRecordValue(recordGuid, xmlAttribute.Value, text2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The link key joins the parent element name, parameterNames, every attribute value on its
        /// own line and the settings id, then removes a fixed text. The same source data gives the
        /// same key, so a repeat sync returns Guid.Empty instead of creating a second record. A new
        /// record gets a link and a device setting document with one element per source attribute,
        /// holding that attribute's value.
        /// </summary>
        private static Guid CreateAssignmentRecord(
            Int32 workOrderId,
            XmlElement sourceElement,
            String parameterNames,
            XmlElement assignmentsElement,
            XmlDocument document,
            Int32 settingsId
        ) {
            StringBuilder values = new StringBuilder();
            foreach (XmlAttribute xmlAttribute in sourceElement.Attributes) {
                values.AppendLine(xmlAttribute.Value);
            }
            string t = string.Format(StringDecoder.DecodeString(159070), new object[] {
                sourceElement.ParentNode.Name,
                parameterNames,
                values.ToString(),
                settingsId
            }).Replace(StringDecoder.DecodeString(65349), "");
            if (assignmentsElement.SelectSingleNode(string.Format(StringDecoder.DecodeString(158330), t)) == null) {
                Guid newId = ConfiguredApplication.Instance.GetNewGuid(workOrderId, settingsId);
                XmlElement xmlElement = document.CreateElement(StringDecoder.DecodeString(127818));
                assignmentsElement.AppendChild(xmlElement);
                xmlElement.SetAttribute(StringDecoder.DecodeString(6761), t);
                xmlElement.SetAttribute(StringDecoder.DecodeString(103872), newId.ToString());
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(StringDecoder.DecodeString(159129));
                foreach (XmlAttribute xmlAttribute2 in sourceElement.Attributes) {
                    XmlHelper.AppendElementWithAttribute(xmlDocument, xmlDocument.DocumentElement, xmlAttribute2.Name, StringDecoder.DecodeString(68316), xmlAttribute2.Value);
                }
                ConfiguredApplication.Instance.StoreDeviceSetting(newId, xmlDocument.OuterXml);
                return newId;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Only Ascending mode reads the config flag; the other modes never auto-advance.
        /// </summary>
        private bool AutoAdvance {
            get {
                if (mode == Direction.Ascending) {
                    return XmlHelper.GetBoolAttribute(ConfigSource.SelectElement(StringDecoder.DecodeString(159162)), StringDecoder.DecodeString(159197), false);
                }
                return false;
            }
        }

        /// <summary>
        /// The base class runs first. The request code then decides whether the screen closes or
        /// the record is treated as closed; the result code and data are not used.
        /// </summary>
        protected override void OnActivityResult(Int32 requestCode, Result resultCode, Intent data) {
            base.OnActivityResult(requestCode, resultCode, data);
            HandleActivityResult(requestCode);
        }

        /// <summary>
        /// Request 12 is the selection screen started by OnCompleted, and it closes this screen.
        /// Codes 6, 7 and 9 treat the record as closed.
        /// The chooser's outcome on 9 goes to the audit-work handler first, as the outcome of the
        /// work it chose.
        /// </summary>
        private void HandleActivityResult(Int32 requestCode) {
            if (requestCode == 9) {
                ConfiguredApplication.theApp.MultiplicityHandler.StoreLastOutcome(ConfiguredApplication.theApp.Callback);
            }
            switch (requestCode) {
                case 12:
                    ViewHelpers.FinishActivity(this);
                    break;
                case 6:
                case 7:
                case 9:
                    OnRecordClosed();
                    break;
            }
        }

        /// <summary>
        /// Reloads the list. In None mode it then saves the document of recordId; in other modes it
        /// resumes the multiplicity handler only while that handler is still processing a work
        /// order.
        /// </summary>
        private void OnRecordClosed() {
            RefreshView(null, null);
            if (mode == Direction.None) {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(159214));
                ConfiguredApplication.theApp.SaveDocument(recordId, this);
                return;
            }
            if (ConfiguredApplication.theApp.MultiplicityHandler.StillProcessingWorkOrder) {
                ConfiguredApplication.theApp.MultiplicityHandler.Process(this);
            }
        }

        /// <summary>
        /// Hands recordId to the application with all three flags set to false.
        /// </summary>
        private void OpenRecord() {
            ConfiguredApplication.theApp.UpdateMultiplicity(this, recordId, false, false, false);
        }

        /// <summary>
        /// Requeries the list by keyColumn, rebuilds the surrounding items with the new count, and
        /// repositions the first section around the list.
        /// </summary>
        public void RefreshView(object sender, EventArgs e) {
            Int32 count = itemList.LoadItems(keyColumn);
            LoadItems(controls, count, OnToggleClick, OnReverseClick, OnForwardClick, GetDeleteHandler(), GetBindings());
            ((FormSection)Bridge.Children[0]).Reposition(itemList);
        }

        /// <summary>
        /// Every checked item's tag is parsed as a Guid, with unparsable tags becoming Guid.Empty,
        /// and the list is sent to a selection screen started with request code 12. With nothing
        /// checked, a resource message is shown instead.
        /// </summary>
        public override void OnCompleted(Object sender, EventArgs e) {
            List<Guid> list = new List<Guid>();
            foreach (ItemGroup current in itemList.Items) {
                if (current.Checked) {
                    list.Add(ViewHelpers.ParseGuidOrEmpty(current.Tag.ToString()));
                }
            }
            if (list.Count == 0) {
                ConfiguredApplication.ShowMessage(ConfiguredApplication.Instance.GetResourceString(2131427559));
                return;
            }
            String target = StringDecoder.DecodeString(159249);
            Intent intent = ViewHelpers.CreateSelectionIntent(this, target, list);
            StartActivityForResult(intent, 12);
        }

        protected void OnDetailClick(Object sender, SelectionEventArgs e) {
        }
    }
}
