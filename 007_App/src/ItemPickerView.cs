/*
 * Shows the files linked to a form control as a list of text buttons or image thumbnails, and can
 * also email matching stored files in a background batch. Initialize resolves an optional combo
 * source and registers this control as dependent on it. Refresh clears the views it built before,
 * calls LoadFiles for slots 0 and 1, and rebuilds the send button and status area when sending is
 * allowed. LoadFiles gathers FileEntry objects from one of four places: the activity's handler
 * context, a cached work order, the combo's selected id, or a fixed record id. It then filters and
 * caps them and inserts each view ahead of placeholderLabel. Entries flagged as linked get a
 * ThumbnailControl and share one overflow button, and OnItemHandleReleased tears that button down
 * and rebuilds once the last thumbnail is released.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using nornedex.Android.UI;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using nornedex.General;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using App.Files;
using Storage;


namespace App
{
    /// <summary>
    /// A button panel whose buttons are built from file entries rather than from static
    /// configuration; it also acts as a report source through CreateReport.
    /// </summary>
    public class ItemPickerView : ButtonPanel, IReportSource
    {
        /// <summary>
        /// Combo control whose selection drives the combo branch of LoadFiles; it stays null when
        /// no lookup table is named or the found field is not an IComboHost.
        /// </summary>
        private IComboHost comboSource;
        /// <summary>
        /// Read once in Initialize and defaulting to false; it picks text buttons or image buttons
        /// for every entry LoadFiles places.
        /// </summary>
        private bool showImages;
        /// <summary>
        /// Hidden label used only as a position anchor: PlaceView and the overflow row insert at
        /// its index, so every inserted view lands just before it.
        /// </summary>
        private SecondaryNuggetLabel placeholderLabel;
        /// <summary>
        /// Ids of entries shown as text buttons, in display order; entries shown in image mode are
        /// not added. BuildXml passes this list to SerializeItems.
        /// </summary>
        private Collection<string> fileIds;
        /// <summary>
        /// Views created in image mode; Refresh detaches them through RemoveImageViews before
        /// loading again.
        /// </summary>
        private Collection<View> imageViews;
        /// <summary>
        /// Created when the first linked entry is loaded and shared by all later ones;
        /// OnItemHandleReleased disposes it and sets it back to null.
        /// </summary>
        private ActionButton overflowButton;
        private Collection<ThumbnailControl> thumbnails;
        /// <summary>
        /// Set only by the three-argument constructor; when false, Refresh builds no send button or
        /// status area.
        /// </summary>
        private bool canSend;
        private ButtonEx sendButton;
        private LinearLayout statusLayout;
        private ProgressBar progressBar;
        private TextView statusText;
        /// <summary>
        /// Set once at the start of each SendFiles run, so every file sent in that run carries the
        /// same tag.
        /// </summary>
        private string batchTag;
        private object lastSelectedId = new object();
        public ItemPickerView(ControlNode owner, XmlElement element) : base(owner, element)
        {
            Initialize();
        }
        /// <summary>
        /// canSend is assigned after Initialize; Initialize never reads it, so this order does not
        /// change what Initialize does.
        /// </summary>
        public ItemPickerView(ControlNode owner, XmlElement element, bool allowSend) : base(owner, element)
        {
            Initialize();
            canSend = allowSend;
        }
        /// <summary>
        /// Runs once per construction, before any Refresh, so that comboSource and placeholderLabel
        /// exist when LoadFiles needs them.
        /// </summary>
        private void Initialize()
        {
            string sourceName = getLookupTable();
            if (!string.IsNullOrEmpty(sourceName))
            {
                // FindField is given this control's sibling count and the root level. The as-cast
                // leaves comboSource null for a field that does not implement IComboHost, and in
                // that case no dependency is registered.
                comboSource = Activity.FindField(sourceName, CountPreviousSiblings(), Root.Level) as IComboHost;
                if (comboSource != null)
                {
                    // The explicit cast requires the combo host to also be an UploadFieldBase; any
                    // other host throws InvalidCastException here.
                    ConfiguredApplication.Instance.Store.RegisterDependency((UploadFieldBase)comboSource, this);
                }
            }
            showImages = GetBoolAttribute(StringDecoder.DecodeString(135051), false);
            // The placeholder is added to View and then hidden, so it takes no space but keeps a
            // fixed index that later views are inserted in front of.
            placeholderLabel = ViewHelpers.CreateSecondaryLabel(this, AlertLevel.Info);
            ViewHelpers.ConfigureTab(placeholderLabel, View);
            ViewHelpers.SetViewVisible(placeholderLabel, false);
        }
        /// <summary>
        /// The incoming value is ignored; content always comes from LoadFiles, and the refresh runs
        /// without a redraw.
        /// </summary>
        public override void SetValue(string value)
        {
            Refresh(false);
        }
        public override void Refresh(bool redraw)
        {
            // Rebuilds only when there is no combo source or the selection differs from the id
            // stored by the last load. lastSelectedId starts as an object no id equals, so the
            // first refresh with a combo source always rebuilds.
            if (comboSource == null
             || !object.Equals(comboSource.GetComboBox().SelectedIdOrGuid(), lastSelectedId))
            {
                // Clears the items, image views, ids and thumbnails from the last load so the
                // following LoadFiles calls do not pile new entries onto old ones.
                RemoveAllItems();
                RemoveImageViews(null);
                if (fileIds != null) fileIds.Clear();
                if (thumbnails != null) thumbnails.Clear();
                // The send widgets are detached only if a previous refresh created them.
                // sendButton is then set to null so the block below creates a fresh set.
                if (canSend
                 && sendButton != null)
                {
                    ViewHelpers.RemoveFromParent(sendButton);
                    ViewHelpers.RemoveFromParent(statusLayout);
                    ViewHelpers.RemoveFromParent(progressBar);
                    ViewHelpers.RemoveFromParent(statusText);
                    sendButton = null;
                }
                // Slot 0 is loaded before slot 1. Each view goes in just before the placeholder,
                // so views appear in load order: all of slot 0, then all of slot 1.
                LoadFiles(0);
                LoadFiles(1);
                if (canSend)
                {
                    // The status layout holds an indeterminate progress bar above a text view and
                    // starts hidden. SendFiles later writes each send result into statusText.
                    sendButton = CreateButton(StringDecoder.DecodeString(135080), OnSendClicked, View);
                    statusLayout = new LinearLayout(Context)
                    {
                        Orientation = Android.Widget.Orientation.Vertical
                    };
                    progressBar = new ProgressBar(Context)
                    {
                        Indeterminate = true,
                    };
                    statusText = new TextView(Context);
                    ViewHelpers.ConfigureTab(progressBar, statusLayout);
                    ViewHelpers.ConfigureTab(statusText, statusLayout);
                    ViewHelpers.SetViewVisible(statusLayout, false);
                    ViewHelpers.ConfigureTab(statusLayout, View);
                }
                // With redraw, the root is moved before this control's item and its container is
                // invalidated so the rebuilt views are drawn.
                if (redraw)
                {
                    Root.MoveBefore(Item);
                    Root.ContainerView.Invalidate();
                }
            }
        }
        /// <summary>
        /// The container is inflated and attached on the UI thread. The sending itself runs on a
        /// thread-pool thread so the UI stays responsive, and the filter is read from the activity
        /// before the work is queued.
        /// </summary>
        private void OnSendClicked(object sender, EventArgs e)
        {
            LinearLayout container = ViewHelpers.InflateLinearLayout(this, (LinearLayout)View);
            ViewHelpers.ConfigureTab(container, View);
            ThreadPool.QueueUserWorkItem(state => SendFiles(
                container,
                Activity.ReadString(StringDecoder.DecodeString(207748))));
        }
        private void SendFiles(
            LinearLayout container,
            string filter)
        {
            // One AutoResetEvent paces the loop: each file is sent on the worker thread, its
            // result is posted to the UI thread, and the worker blocks until that UI update has
            // run before it moves on to the next file.
            AutoResetEvent completion = new AutoResetEvent(false);
            // Tick count of the current local time, turned into a string and shared by every file
            // in this run.
            batchTag = DateTime.Now.Ticks.ToString();
            foreach (FileEntry item in ConfiguredApplication.Instance.Store.ConfigStore.GetEntries(false, false))
            {
                // The filter match ignores case because both sides are lowercased, so a filter of
                // "Pdf" keeps "report.PDF". An empty or null filter keeps every entry.
                if (!string.IsNullOrEmpty(filter))
                    if (item.FileName.ToLower().IndexOf(
                        filter.ToLower()) == -1) continue;
                // SendFile runs on the worker thread; only the label update is posted back to the
                // UI thread.
                string labelText = SendFile(item);
                Activity.RunOnUiThread(() =>
                                                                {
                                                                    // Failures while updating the progress bar or text
                                                                    // are written to the log instead of being raised on
                                                                    // the UI thread.
                                                                    try
                                                                    {
                                                                        ViewHelpers.SetViewVisible(progressBar, false);
                                                                        statusText.Text = labelText;
                                                                    }
                                                                    catch (Exception ex)
                                                                    {
                                                                        Misc.WriteLog(
                                                                            ConfiguredApplication.Instance.DataDirectory,
                                                                            StringDecoder.DecodeString(106897) + ex.ToString());
                                                                    }
                                                                    // Set sits outside the try, so the worker is
                                                                    // released even when the UI update failed.
                                                                    completion.Set();
                                                                });
                completion.WaitOne();
            }
            // After all entries have been handled, the inflated container is hidden and a
            // completion message is shown on the UI thread.
            if (container != null)
            {
                Activity.RunOnUiThread(() =>
                                                                {
                                                                    container.Visibility = ViewStates.Gone;
                                                                    ConfiguredApplication.ShowMessage(
                                                                        StringDecoder.DecodeString(207763));
                                                                });
            }
        }
        /// <summary>
        /// Returns the text that SendFileEmail produces, which the caller shows in statusText. It
        /// returns an empty string when the combined path is empty or no file exists there. The
        /// entry's source id, record id and id are passed as strings, together with the current
        /// batchTag.
        /// </summary>
        private string SendFile(FileEntry item)
        {
            string fileName = item.FileName;
            string path = Misc.CombinePath(
                ConfiguredApplication.Instance.DataDirectory,
                fileName);
            if (!string.IsNullOrEmpty(path))
                if (File.Exists(path))
                    return ConfiguredApplication.Instance.SendFileEmail(
                        StringDecoder.DecodeString(135093),
                        StringDecoder.DecodeString(135150),
                        StringDecoder.DecodeString(135165),
                        path,
                        false,
                        batchTag,
                        "",
                        item.SourceId.ToString(),
                        item.RecordId,
                        item.Id.ToString());
            return "";
        }
        /// <summary>
        /// With keep null, every tracked image view is detached; otherwise every view except keep
        /// is detached. The collection itself is left as it is.
        /// </summary>
        private void RemoveImageViews(View keep)
        {
            if (imageViews != null)
            {
                foreach (View imageView in imageViews)
                {
                    if (imageView != keep || keep == null)
                        ViewHelpers.RemoveFromParent(imageView);
                }
            }
        }
        /// <summary>
        /// Serializes the panel's items together with the ids collected in fileIds; the false flag
        /// is passed through unchanged.
        /// </summary>
        public override XmlElement BuildXml(XmlDocument document)
        {
            return SerializeItems(document, false, fileIds);
        }
        /// <summary>
        /// Loads one slot. The attribute name is a decoded prefix with the slot index appended, so
        /// slots 0 and 1 read different attributes. An empty key loads nothing.
        /// </summary>
        private void LoadFiles(int index)
        {
            string fileKey =
                ReadAttribute(
                    StringDecoder.DecodeString(135182) + index,
                    "");
            // -1 means no fixed record id is configured; it is consulted only when the key is the
            // special one and no combo source exists.
            int fixedRecordId =
                GetIntAttribute(StringDecoder.DecodeString(135203), -1);
            if (!string.IsNullOrEmpty(fileKey))
            {
                // The value marks linked entries (true), which get a ThumbnailControl and the
                // overflow row. Dictionary.Add throws ArgumentException if the same FileEntry key
                // is added twice.
                Dictionary<FileEntry, bool> entries = new Dictionary<FileEntry, bool>();
                // A key equal to this decoded value picks the combo or fixed-record branch below;
                // any other key reads records from the activity.
                if (fileKey != StringDecoder.DecodeString(63949))
                {
                    if (Activity is XmlDocumentActivity)
                    {
                        // The one-argument call adds plain entries; the call with false adds
                        // entries that are then marked as linked.
                        foreach (FileEntry fileEntry in
                            ((XmlDocumentActivity)Activity).HandlerContext.GetRecords(
                                fileKey))
                            entries.Add(fileEntry, false);
                        foreach (FileEntry entry in
                            ((XmlDocumentActivity)Activity).HandlerContext.GetRecords(fileKey,
                                                                                                                                                                  false))
                        {
                            FileEntry linkedEntry = entry;
                            // The overflow row is built only for the first linked entry while
                            // overflowButton is null; later linked entries reuse it.
                            if (overflowButton == null)
                            {
                                int labelIndex = ViewHelpers.IndexOfView(View, placeholderLabel);
                                EventHandler handler = OnOverflowClicked;
                                Android.Graphics.Bitmap bitmap = Context.GetBitmap(
                                    Context.Resources,
                                    2131099855);
                                // Here the bitmap is scaled to 64 by 64 before use, and both the
                                // label and the button get the click handler.
                                overflowButton = ImageViewFactory.CreateImageViewFromBitmap(
                                    View,
                                    Android.Graphics.Bitmap.CreateScaledBitmap(bitmap, 64, 64, false),
                                    handler,
                                    64,
                                    64);
                                SecondaryNuggetLabel label = ViewHelpers.CreateSecondaryLabel(this, AlertLevel.Notice);
                                ViewHelpers.AttachClickHandler(
                                    label,
                                    handler);
                                ViewHelpers.AttachClickHandler(
                                    overflowButton,
                                    handler);
                                label.Text = StringDecoder.DecodeString(135224);
                                // The label and button share a horizontal row weighted 0.8 to 0.2,
                                // which is inserted at the placeholder's current index.
                                ViewHelpers.AddViewToParent(CreateHorizontalStack(new View[] { label, overflowButton },
                                                                                  new float[] { 0.8f, 0.2f },
                                                                                  new LinearLayout(Activity),
                                                                                  1),
                                                                                        View,
                                                                                        labelIndex);
                            }
                            entries.Add(linkedEntry, true);
                        }
                    }
                    else if (Activity is WorkOrderActivity2)
                    {
                        // Only a positive work order id loads anything. The two decoded keys
                        // choose the cached item's primary or secondary key for the lookup, and
                        // any other key adds no entries.
                        int workOrderId = ((WorkOrderActivity2)Activity).WorkOrderId;
                        if (workOrderId > 0)
                        {
                            CacheItem workOrder = ConfiguredApplication.Instance.Store.GetCacheItem(workOrderId);
                            if (fileKey == StringDecoder.DecodeString(74329))
                            {
                                foreach (FileEntry entry in
                                    ConfiguredApplication.Instance
                                    .Store
                                    .GetFilesByKey(fileKey,
                                                                                                    workOrder.
                                                                                                        PrimaryKey))
                                    entries.Add(entry, false);
                            }
                            else if (fileKey == StringDecoder.DecodeString(74293))
                            {
                                foreach (FileEntry entry in
                                    ConfiguredApplication.Instance
                                    .Store
                                    .GetFilesByKey(fileKey,
                                                                                                    workOrder.
                                                                                                        SecondaryKey))
                                    entries.Add(entry, false);
                            }
                        }
                    }
                }
                else if (comboSource != null)
                {
                    // The selection is stored before loading so Refresh can skip rebuilding while
                    // the selection stays the same. A null selection loads nothing.
                    lastSelectedId = comboSource.GetComboBox().SelectedIdOrGuid();
                    if (lastSelectedId != null)
                    {
                        foreach (FileEntry entry in
                            getLookupRecords(fileKey, lastSelectedId))
                            entries.Add(entry, false);
                        // Linked entries are merged by name only when the selection is an int; a
                        // selection of any other type, such as a Guid, loads plain entries only.
                        if (lastSelectedId is int)
                        {
                            foreach (FileEntry linkedEntry in
                                ConfiguredApplication
                                    .Instance.Store
                                    .ConfigStore.MergeEntriesByName(fileKey, (int)lastSelectedId))
                            {
                                // Unlike the activity branch, the bitmap is used at its loaded
                                // size and only the button, not the label, gets the click handler.
                                if (overflowButton == null)
                                {
                                    int labelIndex = ViewHelpers.IndexOfView(View, placeholderLabel);
                                    EventHandler handler = OnLinkedOverflowClicked;
                                    Android.Graphics.Bitmap bitmap = Context.GetBitmap(
                                        Context.Resources,
                                        2131099855);
                                    overflowButton = ImageViewFactory.CreateImageViewFromBitmap(
                                        View,
                                        bitmap,
                                        handler,
                                        64,
                                        64);
                                    SecondaryNuggetLabel label = ViewHelpers.CreateSecondaryLabel(this, AlertLevel.Notice);
                                    ViewHelpers.AttachClickHandler(
                                        overflowButton,
                                        handler);
                                    label.Text = StringDecoder.DecodeString(135224);
                                    ViewHelpers.AddViewToParent(CreateHorizontalStack(new View[] { label, overflowButton },
                                                                                      new float[] { 0.8f, 0.2f },
                                                                                      new LinearLayout(Activity),
                                                                                      1),
                                                                                        View,
                                                                                        labelIndex);
                                }
                                entries.Add(linkedEntry, true);
                            }
                        }
                    }
                }
                else if (fixedRecordId != -1)
                {
                    // Uses the configured record id as the lookup value in place of a combo
                    // selection.
                    foreach (FileEntry entry in
                        getLookupRecords(fileKey, fixedRecordId))
                        entries.Add(entry, false);
                }
                if (entries != null)
                {
                    if (fileIds == null) fileIds = new Collection<string>();
                    if (imageViews == null) imageViews = new Collection<View>();
                    // Newlines are removed from the filter. The match is a case-sensitive
                    // substring test, unlike the lowercased test in SendFiles.
                    string filterText = ReadAttribute(StringDecoder.DecodeString(135289), "").Replace(
                        System.Environment.NewLine,
                        "");
                    // -1 disables the cap, and limited then stays null.
                    int maxCount = GetIntAttribute(StringDecoder.DecodeString(135306), -1);
                    List<FileEntry> limited = null;
                    // Keeps at most maxCount matching entries. The first maxCount fill the list.
                    // Each later one replaces the last listed entry whose SortOrder is lower than
                    // its own, or is dropped if none is lower. Example with maxCount 2 and list
                    // [A(5), B(1)]: C(3) replaces B, giving [A(5), C(3)], and a later D(0) is
                    // dropped. The outcome depends on the dictionary's enumeration order.
                    if (maxCount != -1)
                    {
                        limited = new List<FileEntry>();
                        foreach (KeyValuePair<FileEntry, bool> candidate in entries)
                        {
                            if (!string.IsNullOrEmpty(filterText))
                                if (candidate.Key.FileName.IndexOf(filterText) == -1) continue;
                            if (limited.Count < maxCount)
                                limited.Add(candidate.Key);
                            else
                            {
                                int order = candidate.Key.SortOrder;
                                FileEntry replaced = null;
                                for (int i = 0; i < limited.Count; i++)
                                {
                                    if (limited[i].SortOrder < order)
                                        replaced = limited[i];
                                }
                                if (replaced != null)
                                {
                                    limited.Remove(replaced);
                                    limited.Add(candidate.Key);
                                }
                            }
                        }
                    }
                    // Views are created in dictionary order, not in the order of limited. The
                    // filter is applied again here because this loop also runs when there is no
                    // cap.
                    foreach (KeyValuePair<FileEntry, bool> pair in entries)
                    {
                        FileEntry entry = pair.Key;
                        View placedView = null;
                        if (!string.IsNullOrEmpty(filterText))
                            if (entry.FileName.IndexOf(filterText) == -1) continue;
                        if (limited != null)
                            if (!limited.Contains(pair.Key)) continue;
                        if (!showImages)
                        {
                            // Text mode: a button labelled with the entry description, attached to
                            // View through the final true argument.
                            ButtonEx button = CreateButton(entry.Description,
                                                                                                       OnItemClicked,
                                                                                                       View,
                                                                                                       true);
                            // A linked entry's button is handed to a ThumbnailControl together
                            // with this view, which later reports back through
                            // OnItemHandleReleased.
                            if (pair.Value)
                            {
                                ThumbnailControl thumbnail = new ThumbnailControl(Item,
                                                                                                    Element,
                                                                                                    button,
                                                                                                    entry,
                                                                                                    fileKey,
                                                                                                    this);
                                if (thumbnails == null)
                                    thumbnails = new Collection<ThumbnailControl>();
                                thumbnails.Add(thumbnail);
                            }
                            string displayName = entry.FileName;
                            // For the special key, the shown name is built from the file name and
                            // a decoded prefix plus the entry id.
                            if (fileKey == StringDecoder.DecodeString(63949))
                                displayName = Misc.BuildFileName(displayName,
                                                                 StringDecoder.DecodeString(3782) +
                                                                 entry.Id);
                            button.Name = displayName;
                            Items.Add(button);
                            fileIds.Add(entry.Id.ToString());
                            // For linked entries the button's parent is placed, so the container
                            // holding the button moves rather than the bare button.
                            if (pair.Value)
                                placedView = (View)button.Parent;
                            else
                                placedView = button;
                        }
                        else
                        {
                            string fileName = entry.FileName;
                            if (fileKey == StringDecoder.DecodeString(63949))
                                fileName = Misc.BuildFileName(fileName,
                                                              StringDecoder.DecodeString(3782) +
                                                              entry.Id);
                            string path =
                                Misc.CombinePath(ConfiguredApplication.Instance.DataDirectory, fileName);
                            // Twice the default thumbnail width, scaled for the display. A default
                            // width of 50 at scale 1.5 gives 150 pixels.
                            int size = (int)(ImageViewFactory.DefaultThumbnailWidth * 2 * Activity.DisplayScale);
                            ActionButton imageButton = null;
                            // A linked entry gets an empty context holder managed by its
                            // ThumbnailControl and no decoded bitmap. Other entries decode the
                            // file at path and use DeleteLinkedFile as the click handler.
                            if (pair.Value)
                            {
                                imageButton = ViewHelpers.CreateContextHolder(View);
                                ThumbnailControl thumbnail = new ThumbnailControl(Item,
                                                                                                    Element,
                                                                                                    imageButton,
                                                                                                    entry,
                                                                                                    fileKey,
                                                                                                    this);
                                if (thumbnails == null)
                                    thumbnails = new Collection<ThumbnailControl>();
                                thumbnails.Add(thumbnail);
                            }
                            else
                            {
                                Android.Graphics.Bitmap bitmap = Android.Graphics.BitmapFactory.DecodeFile(path);
                                imageButton = ImageViewFactory.CreateImageViewFromBitmap(View,
                                                                                                        bitmap,
                                                                                                        DeleteLinkedFile,
                                                                                                        size,
                                                                                                        size);
                            }
                            // Every image button is mapped to its file path, whether it is linked
                            // or not.
                            if (PageFiles == null)
                                PageFiles = new Dictionary<ActionButton, string>();
                            PageFiles.Add(imageButton, path);
                            imageButton.SetPadding(5, 4, 5, 4);
                            placedView = imageButton;
                            imageViews.Add(placedView);
                        }
                        // placedView is set in both modes, so every entry that passes both filters
                        // is moved to just before the placeholder.
                        if (placedView != null) PlaceView(placedView);
                    }
                }
            }
        }
        /// <summary>
        /// The view is detached first so it can be added again at the placeholder's index even if a
        /// helper already attached it elsewhere. Nothing happens while the placeholder is null.
        /// </summary>
        private void PlaceView(View view)
        {
            if (placeholderLabel != null)
            {
                if (view != null)
                {
                    ViewHelpers.RemoveFromParent(view);
                    int labelIndex = ViewHelpers.IndexOfView(View, placeholderLabel);
                    ViewHelpers.AddViewToParent(view, View, labelIndex);
                }
            }
        }
        /// <summary>
        /// Called by a ThumbnailControl; the thumbnail is dropped from the list only when remove is
        /// true. Once none are left, the overflow row (the button's parent) is removed and the
        /// button is disposed. lastSelectedId is then replaced by a fresh object so the following
        /// Refresh(true) does a full rebuild instead of seeing an unchanged selection.
        /// </summary>
        internal void OnItemHandleReleased(ThumbnailControl thumbnail, bool remove)
        {
            if (thumbnails.Contains(thumbnail) & remove)
            {
                thumbnails.Remove(thumbnail);
            }
            if (thumbnails.Count == 0)
            {
                ViewHelpers.RemoveFromParent((View)overflowButton.Parent);
                overflowButton.Dispose();
                overflowButton = null;
                lastSelectedId = new object();
                Refresh(true);
            }
        }
        /// <summary>
        /// Activates every thumbnail in the list and skips null entries.
        /// </summary>
        private void ActivateThumbnails()
        {
            foreach (ThumbnailControl thumbnail in thumbnails)
            {
                if (thumbnail != null) thumbnail.Activate();
            }
        }
        /// <summary>
        /// Every action index is given the same rank.
        /// </summary>
        protected override Rank GetActionKind(int index)
        {
            return Rank.Rank5;
        }
        /// <summary>
        /// Provides this panel's report as the result message built by the base panel.
        /// </summary>
        public TextPair CreateReport()
        {
            return BuildResultMessage();
        }
        /// <summary>
        /// The overflow handlers for activity-linked and combo-linked entries both activate all
        /// thumbnails.
        /// </summary>
        private void OnOverflowClicked(object sender, EventArgs e)
        {
            ActivateThumbnails();
        }
        private void OnLinkedOverflowClicked(object sender, EventArgs e)
        {
            ActivateThumbnails();
        }
    }
}
