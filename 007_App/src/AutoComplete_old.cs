/*
 * Builds a list field from XML configuration: a grid list with an optional search bar and count
 * label, plus a subclass that fills the list through an SQLite command. The constructor chain
 * reads heights and an option element from attributes, creates the list view, attaches click and
 * check handlers, then loads the columns. Typing a query tests every group against it, and if any
 * group's match state flips, the adapter is refreshed and then reloaded. The subclass populates
 * rows through the store, counts entries apart from SortableItem headers, and disposes its command
 * on Dispose.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using System.Xml;

using Mono.Data.Sqlite;

using nornedex.Android.UI;
using App.Configuration;
using Storage;

namespace App
{
    /// <summary>
    /// Field wrapping a SpacedGridView; whether its search bar is visible follows the number of
    /// groups in the list.
    /// </summary>
    public class SearchableListElement : DocumentField
    {
        /// <summary>
        /// Public so the subclass and callers can reach Items, Adapter and Columns directly.
        /// </summary>
        public SpacedGridView listView;

        /// <summary>
        /// Stays null unless CreateSearchBar runs, which happens only on request from the
        /// constructor argument or the XML attribute.
        /// </summary>
        private LinearLayout searchBar;
        private nornedex.General.Forms.SecondaryNuggetLabel countLabel;
        /// <summary>
        /// Chains with no check handler, an empty suffix and the cell element taken from the XML,
        /// then adds the search bar only after the chained constructor has created listView.
        /// </summary>
        public SearchableListElement(ControlNode node, XmlElement element, EventHandler<AdapterView.ItemClickEventArgs> itemClick, bool showSearch, bool checkable) : this(node, element, itemClick, null, (XmlElement)element.SelectSingleNode(StringDecoder.DecodeString(176370)), "", checkable)
        {
            if (showSearch)
            {
                CreateSearchBar();
            }
        }
        /// <summary>
        /// Appended to the option element path, so elements built with different suffixes read
        /// different option nodes.
        /// </summary>
        protected string elementSuffix = "";
        public SearchableListElement(ControlNode node, XmlElement element, EventHandler<AdapterView.ItemClickEventArgs> itemClick, ItemChangedHandler itemChanged, XmlElement cellElement, string suffix, bool checkable) : base(node, element)
        {
            // Cell and header heights default to 50 and are passed through ScaleHeight before the
            // list is created.
            int cellHeight = GetIntAttribute(StringDecoder.DecodeString(138175), 50);
            int headerHeight = GetIntAttribute(StringDecoder.DecodeString(176407), 50);
            if (GetBoolAttribute(StringDecoder.DecodeString(176434), false))
            {
                CreateSearchBar();
            }
            elementSuffix = suffix;
            // Flag and text both come from the same suffixed option element, with defaults of
            // false and an empty string.
            string optionPath = StringDecoder.DecodeString(176345) + elementSuffix;
            bool optionFlag = XmlHelper.GetBoolAttribute((XmlElement)element.SelectSingleNode(optionPath), StringDecoder.DecodeString(156655), false);
            string optionText = XmlHelper.ReadAttribute((XmlElement)element.SelectSingleNode(optionPath), StringDecoder.DecodeString(88874), "");
            listView = ViewHelpers.CreateCell(node, ScaleHeight(cellHeight), ScaleHeight(headerHeight), cellElement, this, optionFlag, optionText, checkable);
            ViewHelpers.ConfigureTab((View)listView, parent.View);
            // Each handler is attached only when supplied, so a null argument leaves that event
            // unbound.
            if (itemClick != null)
            {
                ViewHelpers.BindItemClick(listView, itemClick);
            }
            if (itemChanged != null)
            {
                listView.ItemChecked += itemChanged;
            }
            // Columns load after the handlers are bound, from the same decoded query that
            // LoadItems uses.
            XmlNodeList columnNodes = element.SelectNodes(StringDecoder.DecodeString(138023));
            listView.LoadColumns(columnNodes);
        }
        /// <summary>
        /// Inserts the bar at listView's current index in the parent, so it lands just before the
        /// list. Weights split the bar: the search view has 2 and the label 1 out of a sum of 4, so
        /// on a 400 px bar the query field gets 200 px, the label 100 px, and 100 px stays empty.
        /// </summary>
        private void CreateSearchBar()
        {
            searchBar = new LinearLayout((Context)Activity);
            ViewHelpers.AddViewToParent((View)searchBar, parent.View, ((ViewGroup)parent.View).IndexOfChild((View)listView));
            searchBar.Orientation = Orientation.Horizontal;
            searchBar.SetGravity(GravityFlags.CenterVertical);
            SearchView searchView = new SearchView((Context)Activity);
            ViewHelpers.ConfigureTab((View)searchView, (View)searchBar);
            // A width of 0 lets the weight decide the width; the height comes from the stored
            // application setting.
            searchView.LayoutParameters = new LinearLayout.LayoutParams(0, nornedex.General.Forms.ConfiguredApplication.theApp.StoredIntSetting, 2f);
            searchView.SubmitButtonEnabled = false;
            // Kept expanded so the query field is shown at once instead of a collapsed search
            // icon.
            searchView.Iconified = false;
            searchView.SetIconifiedByDefault(false);
            searchView.QueryTextChange += OnQueryTextChanged;
            searchView.SetQueryHint(StringDecoder.DecodeString(114602));
            searchView.Focusable = false;
            searchBar.FocusableInTouchMode = true;
            // Registers this search view with the hosting activity.
            Activity.SetSearchView(searchView);
            ViewHelpers.ApplyBackgroundKeepPadding(searchView, 2131099745);
            countLabel = ViewHelpers.CreateSecondaryLabel(this, AlertLevel.Severe);
            ViewHelpers.ConfigureTab((View)countLabel, (View)searchBar);
            // The -2 is Android's WRAP_CONTENT, so the label's height fits its text while the
            // weight sets its width.
            countLabel.LayoutParameters = new LinearLayout.LayoutParams(0, -2, 1f);
            searchBar.WeightSum = 4f;
        }
        /// <summary>
        /// Writes only while the label is visible, using the total group count on both sides of the
        /// separator.
        /// </summary>
        public void UpdateCountLabel()
        {
            if (((View)CountLabel).Visibility == ViewStates.Visible)
            {
                ViewHelpers.SetViewText((View)CountLabel, listView.Items.Count.ToString() + StringDecoder.DecodeString(3961) + listView.Items.Count.ToString());
            }
        }
        /// <summary>
        /// Ignores the width and only moves the list to the layout margin at the given top.
        /// </summary>
        public override void LayoutItem(int top, int width)
        {
            ViewHelpers.SetPosition((View)listView, App.Layout.Margin, top);
        }
        protected string AppendSuffix(string text)
        {
            return text + elementSuffix;
        }
        /// <summary>
        /// When deactivated, both list and search bar are hidden; when activated, the bar is shown
        /// again only if the item-count rule in UpdateSearchVisibility allows it.
        /// </summary>
        public override void SetEnabledState(bool active)
        {
            ViewHelpers.SetViewVisible((View)listView, active);
            if (active)
            {
                UpdateSearchVisibility();
                return;
            }
            ViewHelpers.SetViewVisible((View)searchBar, active);
        }
        public nornedex.General.Forms.SecondaryNuggetLabel CountLabel
        {
            get
            {
                return countLabel;
            }
        }
        public override int Width
        {
            get
            {
                return listView.Bottom;
            }
        }
        public override int Height
        {
            get
            {
                return listView.Top;
            }
        }
        /// <summary>
        /// Disables the list and search bar view trees.
        /// </summary>
        public override void DetachViews()
        {
            ViewHelpers.DisableViewTree(listView);
            ViewHelpers.DisableViewTree(searchBar);
        }
        /// <summary>
        /// Clears the list's items before the base class finishes binding.
        /// </summary>
        public override void OnBindComplete()
        {
            if (listView != null)
            {
                listView.ClearItems();
            }
            base.OnBindComplete();
        }
        internal void RefreshAdapter()
        {
            ((ClickRegisterableAdapter)listView.Adapter).RefreshAdapter();
        }
        /// <summary>
        /// Setting the adapter to null and back makes the list drop and rebuild its rows; column
        /// weights are reset first and the adapter refreshed after. Does nothing when listView is
        /// null.
        /// </summary>
        public void ReloadAdapter()
        {
            if (listView != null)
            {
                IListAdapter adapter = listView.Adapter;
                if (adapter is ClickRegisterableAdapter)
                {
                    ((ClickRegisterableAdapter)adapter).ResetColumnWeights();
                }
                listView.Adapter = null;
                listView.RequestLayout();
                listView.Adapter = adapter;
                listView.RequestLayout();
                if (adapter is ClickRegisterableAdapter)
                {
                    ((ClickRegisterableAdapter)listView.Adapter).RefreshAdapter();
                }
            }
        }
        /// <summary>
        /// Reports false when there is no list or the adapter is not a ClickRegisterableAdapter.
        /// </summary>
        public bool AllChecked
        {
            get
            {
                if (listView != null)
                {
                    ClickRegisterableAdapter adapter = listView.Adapter as ClickRegisterableAdapter;
                    if (adapter != null)
                    {
                        return adapter.AllChecked;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Returns null when there is no list or no ClickRegisterableAdapter.
        /// </summary>
        public string AdapterLabel
        {
            get
            {
                if (listView != null)
                {
                    ClickRegisterableAdapter adapter = listView.Adapter as ClickRegisterableAdapter;
                    if (adapter != null)
                    {
                        return adapter.TabText;
                    }
                }
                return null;
            }
        }
        public bool SelectAllEnabled
        {
            get
            {
                if (listView != null)
                {
                    ClickRegisterableAdapter adapter = listView.Adapter as ClickRegisterableAdapter;
                    if (adapter != null)
                    {
                        return adapter.SelectAllEnabled;
                    }
                }
                return false;
            }
            // Assignments are ignored when there is no ClickRegisterableAdapter to receive them.
            set
            {
                if (listView != null)
                {
                    ClickRegisterableAdapter adapter = listView.Adapter as ClickRegisterableAdapter;
                    if (adapter != null)
                    {
                        adapter.SelectAllEnabled = value;
                    }
                }
            }
        }
        /// <summary>
        /// Shows the bar only above five groups: five groups hide it, six show it. Every group in
        /// Items counts, headers included.
        /// </summary>
        protected void UpdateSearchVisibility()
        {
            ViewHelpers.SetViewVisible((View)searchBar, (listView.Items.Count > 5));
        }
        /// <summary>
        /// The sender may be a TextBox or a SearchView; either way its text is the query. The label
        /// then shows the match count, a separator and the total, so 3 matches out of 10 groups
        /// give 3, the separator, then 10.
        /// </summary>
        private void OnQueryTextChanged(object sender, EventArgs args)
        {
            View source = sender as nornedex.Android.UI.TextBox;
            if (source == null)
            {
                source = sender as SearchView;
            }
            string query = ViewHelpers.GetViewText(source);
            int matchCount = 0;
            bool changed = false;
            foreach (ItemGroup group in listView.Items)
            {
                bool wasHidden = group.IsHidden;
                bool matches = group.ContainsText(query);
                if (matches)
                {
                    matchCount++;
                }
                // A group counts as changed when it was hidden and now matches, or was shown and
                // now does not; any such group triggers a full adapter refresh and reload.
                if (wasHidden != !matches)
                {
                    changed = true;
                }
            }
            // The adapter is refreshed before the reload, so the rebuilt rows reflect the new
            // match state.
            if (changed)
            {
                RefreshAdapter();
                ReloadAdapter();
            }
            ViewHelpers.SetViewText((View)countLabel, matchCount.ToString() + StringDecoder.DecodeString(3961) + listView.Items.Count.ToString());
        }
    }
    /// <summary>
    /// List filled from an SQLite command; rows that are not SortableItem headers count as entries
    /// and can be selected as a whole.
    /// </summary>
    public class CheckedListElement : SearchableListElement, IDisposable
    {
        private SqliteCommand command;
        private ComboChangeHandler sourceHandler;
        private ComboChangeHandler filterHandler;
        private string suffix;
        /// <summary>
        /// Always non-checkable, and fills its rows immediately from the command and the initial
        /// filter text.
        /// </summary>
        public CheckedListElement(ControlNode node, XmlElement element, SqliteCommand command, EventHandler<AdapterView.ItemClickEventArgs> itemClick, ComboChangeHandler sourceHandler, ItemChangedHandler itemChanged, string filterText, ComboChangeHandler filterHandler, string suffix) : base(node, element, itemClick, itemChanged, (XmlElement)element.SelectSingleNode(StringDecoder.DecodeString(176370)), suffix, false)
        {
            this.command = command;
            this.sourceHandler = sourceHandler;
            this.filterHandler = filterHandler;
            this.suffix = suffix;
            int count = LoadItems(filterText);
        }
        /// <summary>
        /// Fills Items through the store using the command, columns, handlers, filter text,
        /// suffixed option element and cell element. It then updates search visibility, reloads the
        /// adapter, and returns the non-header count.
        /// </summary>
        public int LoadItems(string filterText)
        {
            XmlNodeList columnNodes = xmlElement.SelectNodes(StringDecoder.DecodeString(138023));
            Application.Store.PopulateRows(listView.Items, command, columnNodes, sourceHandler, filterText, null, (XmlElement)xmlElement.SelectSingleNode(AppendSuffix(StringDecoder.DecodeString(176345))), (XmlElement)xmlElement.SelectSingleNode(StringDecoder.DecodeString(176370)), listView.Columns, null, filterHandler);
            UpdateSearchVisibility();
            ReloadAdapter();
            return CountEntries();
        }
        /// <summary>
        /// Counts groups that are not SortableItem. With 2 headers and 7 rows it returns 7, and it
        /// returns 0 when the list or its items are null.
        /// </summary>
        public int CountEntries()
        {
            if (listView == null || listView.Items == null)
            {
                return 0;
            }
            int count = 0;
            foreach (ItemGroup group in listView.Items)
            {
                if (!(group is SortableItem))
                {
                    count++;
                }
            }
            return count;
        }
        /// <summary>
        /// Counterpart of CountEntries that counts only SortableItem groups, so the two always add
        /// up to Items.Count.
        /// </summary>
        public int CountHeaders()
        {
            if (listView == null || listView.Items == null)
            {
                return 0;
            }
            int count = 0;
            foreach (ItemGroup group in listView.Items)
            {
                if (group is SortableItem)
                {
                    count++;
                }
            }
            return count;
        }
        /// <summary>
        /// Sets the list's selected position directly.
        /// </summary>
        public void SetLimit(int position)
        {
            listView.SelectedPosition = position;
        }
        public System.Collections.ObjectModel.Collection<ItemGroup> Items
        {
            get
            {
                return listView.Items;
            }
        }
        /// <summary>
        /// Nulling the command after disposing makes repeated calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (command != null)
            {
                command.Dispose();
                command = null;
            }
        }
        /// <summary>
        /// Replaces the command reference; the next LoadItems queries through it.
        /// </summary>
        internal void SetCommand(SqliteCommand command)
        {
            this.command = command;
        }
        internal void RefreshAdapter()
        {
            ((ClickRegisterableAdapter)listView.Adapter).RefreshAdapter();
        }
        /// <summary>
        /// Marks a non-header group as selected by a SelectionEntry at index 0. Selecting inserts
        /// one only if it is absent and deselecting removes it only if present, so repeated calls
        /// never stack or over-remove entries.
        /// </summary>
        internal void SetAllSelected(bool selected)
        {
            if (listView != null)
            {
                if (listView.Items != null)
                {
                    foreach (ItemGroup group in listView.Items)
                    {
                        if (!(group is SortableItem))
                        {
                            // Requires each non-header group to have at least one entry.
                            bool hasSelection = group.Entries[0] is ItemGroup.SelectionEntry;
                            if (selected)
                            {
                                if (!hasSelection)
                                {
                                    group.InsertExpandedEntryFirst(false);
                                }
                            }
                            else if (hasSelection)
                            {
                                group.Entries.RemoveAt(0);
                            }
                        }
                    }
                }
            }
        }
    }
}
