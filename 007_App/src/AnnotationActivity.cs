/*
 * Runs one vehicle-inspection step as an Android dialog activity, chosen by checkFormMode: damage
 * entry, fuel and mileage, free comments, image pages, checklist, or a read-only damage summary.
 * OnCreate reads the intent parameters in SetupLayout, then BuildLayout inflates the matching
 * layout, fills it from the shared LayeredResults (current values plus delivery values for
 * comparison) and wires the handlers. Edits stay in views and fields until SaveAnnotationResult
 * turns them into one XML element via BuildResultElement and hands it back to LayeredResults. That
 * save runs on pause, on Done, and before every image-capture request. The class also acts as an
 * IIdRegistry, collecting image ids and their buttons for the image-pages mode.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using App.Configuration;
using Storage;
using Annotation;

namespace App
{
    /// <summary>
    /// Listing orientation, screen size and keyboard changes means Android keeps this instance
    /// alive through them instead of recreating it, so field state and built views survive a
    /// rotation.
    /// </summary>
    [Activity(Theme = "@style/magic5Dialog", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden)]
    public class AnnotationActivity : SettingsActivity, IIdRegistry
    {
        /// <summary>
        /// Only matched against requestCode in HandleActivityResult; any value works as long as the
        /// image request uses the same one.
        /// </summary>
        private const int ImageRequestCode = 17;

        private LinearLayout contentLayout = null;
        private LinearLayout addDamagePanel = null;
        private LinearLayout damageListPanel = null;
        private LinearLayout damageSummaryPanel = null;
        private TextView mileageText = null;
        private TextView deliveryMileageText = null;
        private SeekBar fuelBar = null;
        private EditText commentsText = null;
        private TextView deliveryCommentsText = null;
        private LinearLayout checkListPanel = null;
        /// <summary>
        /// Copied from LayeredResults in BuildLayout; it decides which damage entries
        /// BuildResultElement writes and whether cost attributes are added.
        /// </summary>
        private JobMode jobMode;
        private nornedex.Android.UI.ComboBox damageTypeCombo = null;
        private TextView damageCountText = null;
        /// <summary>
        /// Set in SetupLayout; loads the damage definitions for the type combo and becomes the
        /// parent of every damage added here.
        /// </summary>
        private int areaId;
        /// <summary>
        /// Set in SetupLayout; selects the delivery and current damage results and becomes the id
        /// of the saved damage element.
        /// </summary>
        private int layoutId;
        /// <summary>
        /// Set in SetupLayout; passed with layoutId when the damage result is stored and when a
        /// damage photo is requested.
        /// </summary>
        private int listId;
        private XmlDocument damageDefinitionDoc = null;
        private XmlDocument layeredAnnotationResult = null;
        private XmlDocument deliveryResult = null;
        /// <summary>
        /// Chooses the panel: Equal is damage entry, Greater1 fuel and mileage, Greater2 comments,
        /// Greater3 image pages, Greater4 checklist, Greater5 damage summary.
        /// </summary>
        private CompareResult checkFormMode;
        private int checkListId;
        /// <summary>
        /// Filled through AddId and read back by position; OnDeleteImageClick assumes index i here
        /// matches index i in imageButtons.
        /// </summary>
        private Collection<long> imageIds = null;
        private long selectedImageId;
        /// <summary>
        /// Filled through Visit in the same order as imageIds so both lists can be trimmed at one
        /// index.
        /// </summary>
        private Collection<ActionButton> imageButtons = null;
        /// <summary>
        /// Holds every damage row on screen, delivery rows and current rows alike, plus rows added
        /// with the add button.
        /// </summary>
        private AnnotationDefinitionCollection damageEntries = null;
        /// <summary>
        /// Maps views to values for the image pages, filled through the SetTag callback given to
        /// the page loader and read in OnSelectedItemClick.
        /// </summary>
        private Hashtable tags = null;
        private PanelEditor panelEditor = null;
        /// <summary>
        /// Lets OnDoneClick tell a slider the user left at its starting 50 from one they set to 50
        /// on purpose.
        /// </summary>
        private bool fuelChanged = false;
        /// <summary>
        /// The three list ids below use -1 as "not yet looked up"; the properties fill the first
        /// two lazily.
        /// </summary>
        private int voidedImagesListId = -1;
        private int checklistPopupListId = -1;
        private int checklistImagesListId = -1;

        /// <summary>
        /// Passes the message id, language and filter ids to the base settings activity and builds
        /// the layout at once.
        /// </summary>
        public AnnotationActivity(string xmlMessageId, string callerLanguage, int filterResultObjectInstanceDataId, int callerResultObjectId)
            : base(xmlMessageId, null, callerLanguage, true, filterResultObjectInstanceDataId, callerResultObjectId)
        {
            BuildLayout();
        }

        /// <summary>
        /// Keeps the parameterless constructor from being removed by the linker, since Android
        /// creates activities through it before calling OnCreate.
        /// </summary>
        [Android.Runtime.Preserve]
        public AnnotationActivity()
        {
        }

        /// <summary>
        /// Creates the list on first use, so callers never receive null.
        /// </summary>
        public Collection<long> GetIds()
        {
            if (imageIds == null)
            {
                imageIds = new Collection<long>();
            }
            return imageIds;
        }

        /// <summary>
        /// Registers an image id; lazily creates the list so ids can arrive before GetIds is ever
        /// called.
        /// </summary>
        public void AddId(long id)
        {
            if (imageIds == null)
            {
                imageIds = new Collection<long>();
            }
            imageIds.Add(id);
        }

        /// <summary>
        /// Records the button shown for an image, in the same order as the ids registered through
        /// AddId.
        /// </summary>
        public void Visit(ActionButton button)
        {
            if (imageButtons == null)
            {
                imageButtons = new Collection<ActionButton>();
            }
            imageButtons.Add(button);
        }

        /// <summary>
        /// Detaches the bitmaps from every registered button, then drops both lists so the next
        /// round of registration starts empty.
        /// </summary>
        public void Clear()
        {
            if (imageButtons != null)
            {
                for (int i = 0; i < imageButtons.Count; i++)
                {
                    ViewHelpers.SetImageBitmapIfPresent(imageButtons[i], null);
                }
            }
            imageIds = null;
            imageButtons = null;
        }

        /// <summary>
        /// Reads the popup list id from the checklist record and caches it; an empty value leaves
        /// -1 and the lookup is retried on the next read, while a non-numeric value makes int.Parse
        /// throw.
        /// </summary>
        private int ChecklistPopupListId
        {
            get
            {
                if (checklistPopupListId == -1)
                {
                    string value = ConfiguredApplication.theApp.Store.GetText(checkListId, StringDecoder.DecodeString(118965));
                    if (!string.IsNullOrEmpty(value))
                    {
                        checklistPopupListId = int.Parse(value);
                    }
                }
                return checklistPopupListId;
            }
        }

        /// <summary>
        /// Reads from the cached checklistPopupListId field, not the property, so
        /// ChecklistPopupListId must be read first; the checklist branch of BuildLayout does so one
        /// line earlier.
        /// </summary>
        private int VoidedImagesListId
        {
            get
            {
                if (voidedImagesListId == -1)
                {
                    string value = ConfiguredApplication.theApp.Store.GetText(checklistPopupListId, StringDecoder.DecodeString(118980));
                    if (!string.IsNullOrEmpty(value))
                    {
                        voidedImagesListId = int.Parse(value);
                    }
                }
                return voidedImagesListId;
            }
        }

        /// <summary>
        /// Not cached: each read queries the store again; -1 is returned when the popup list has no
        /// value for this key.
        /// </summary>
        private int TankCapacity
        {
            get
            {
                int popupListId = ChecklistPopupListId;
                string value = ConfiguredApplication.theApp.Store.GetText(popupListId, StringDecoder.DecodeString(118993));
                if (!string.IsNullOrEmpty(value))
                {
                    return int.Parse(value);
                }
                return -1;
            }
        }

        /// <summary>
        /// Builds the whole screen for the current checkFormMode; OnCreate calls it only after
        /// SetupLayout has filled the mode and ids it branches on.
        /// </summary>
        private void BuildLayout()
        {
            // Takes the first child of the bridge and the first child of that section as the host
            // node for the image editor and the Done button.
            FormSection section = (FormSection)Bridge.Children[0];
            ControlNode node = (ControlNode)section.Children[0];
            // The image element is added with an empty value attribute; the resulting panelEditor
            // later issues every image-capture request.
            XmlElement imageElement = GetConfigElement(StringDecoder.DecodeString(119018));
            imageElement.SetAttribute(StringDecoder.DecodeString(68316), "");
            panelEditor = node.AddImageElement(imageElement);
            // Each of the six modes maps to its own layout resource; the value stays -1 only for a
            // mode outside those six.
            int layoutResourceId = -1;
            if (checkFormMode == CompareResult.Equal)
            {
                layoutResourceId = 2131361838;
            }
            else if (checkFormMode == CompareResult.Greater1)
            {
                layoutResourceId = 2131361842;
            }
            else if (checkFormMode == CompareResult.Greater2)
            {
                layoutResourceId = 2131361837;
            }
            else if (checkFormMode == CompareResult.Greater3)
            {
                layoutResourceId = 2131361844;
            }
            else if (checkFormMode == CompareResult.Greater4)
            {
                layoutResourceId = 2131361835;
            }
            else if (checkFormMode == CompareResult.Greater5)
            {
                layoutResourceId = 2131361840;
            }
            // Inflated without attaching to the container, then placed into the editor's panel by
            // ConfigureTab.
            contentLayout = LayoutInflater.From(this).Inflate(layoutResourceId, ContentContainer, false) as LinearLayout;
            ViewHelpers.ConfigureTab(contentLayout, panelEditor.Panel);
            // Snapshots of the shared results; later saves write through LayeredResults again
            // rather than through these fields.
            layeredAnnotationResult = ConfiguredApplication.theApp.LayeredResults.LayeredAnnotationResult;
            deliveryResult = ConfiguredApplication.theApp.LayeredResults.DeliveryResult;
            jobMode = ConfiguredApplication.theApp.LayeredResults.AnnotationJobMode;
            checklistImagesListId = ConfiguredApplication.theApp.LayeredResults.ChecklistImagesListId;
            // Damage mode: fill the type combo from the area's definitions, wire the count and add
            // buttons, then list existing damages.
            if (checkFormMode == CompareResult.Equal)
            {
                damageDefinitionDoc = ConfiguredApplication.theApp.Store.LoadDocument(areaId);
                addDamagePanel = contentLayout.FindViewById(2131230747) as LinearLayout;
                damageTypeCombo = addDamagePanel.FindViewById(2131230792) as nornedex.Android.UI.ComboBox;
                damageCountText = addDamagePanel.FindViewById(2131230789) as TextView;
                ViewHelpers.ClearItems(damageTypeCombo);
                // Each matched element becomes a combo item with its id, defaulting to -1, and its
                // description, defaulting to empty; OnAddDamageClick ignores a selection with id
                // -1.
                foreach (XmlElement damageType in damageDefinitionDoc.SelectNodes(StringDecoder.DecodeString(93910)))
                {
                    int damageTypeId = XmlHelper.GetIntAttribute(damageType, StringDecoder.DecodeString(6761), -1);
                    string description = XmlHelper.ReadAttribute(damageType, StringDecoder.DecodeString(73249), "");
                    ViewHelpers.AddItem(damageTypeCombo, new ConfigEntry(damageTypeId, description));
                }
                ViewHelpers.ConfigureComboBox(damageTypeCombo, DrawFlags.None);
                ImageView increaseButton = addDamagePanel.FindViewById(2131230867) as ImageView;
                if (increaseButton != null)
                {
                    increaseButton.Click += new EventHandler(OnIncreaseCountClick);
                }
                ImageView decreaseButton = addDamagePanel.FindViewById(2131230845) as ImageView;
                if (decreaseButton != null)
                {
                    decreaseButton.Click += new EventHandler(OnDecreaseCountClick);
                }
                // The add button sits inside a nested layout of the add panel, so it is looked up
                // in two steps.
                Button addButton = (addDamagePanel.FindViewById(2131230787) as LinearLayout).FindViewById(2131230762) as Button;
                if (addButton != null)
                {
                    addButton.Click += new EventHandler(OnAddDamageClick);
                }
                damageListPanel = contentLayout.FindViewById(2131230818) as LinearLayout;
                ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(119043));
                if (damageListPanel != null)
                {
                    // Lists delivery damages read-only and current damages as editable rows, both
                    // keyed by the area id.
                    SetupDamageListing(damageListPanel, areaId);
                }
            }
            else if (checkFormMode == CompareResult.Greater1)
            {
                // Fuel and mileage mode: a keypad builds the mileage, a slider and preset buttons
                // set the fuel level.
                mileageText = contentLayout.FindViewById(2131230844) as TextView;
                deliveryMileageText = contentLayout.FindViewById(2131230868) as TextView;
                fuelBar = contentLayout.FindViewById(2131230814) as SeekBar;
                if (fuelBar != null)
                {
                    // Reset before subscribing; since the handler is attached before
                    // RefreshFuelAndMileage sets Progress, restoring a saved level that differs
                    // from the slider's current value raises ProgressChanged and marks
                    // fuelChanged.
                    fuelChanged = false;
                    fuelBar.ProgressChanged += new EventHandler<SeekBar.ProgressChangedEventArgs>(OnFuelProgressChanged);
                }
                LinearLayout mileageKeys = contentLayout.FindViewById(2131230828) as LinearLayout;
                if (mileageKeys != null)
                {
                    // Only key views with an integer tag get the click handler; see
                    // AttachKeyHandlers and GetTagValue.
                    AttachKeyHandlers(mileageKeys, new EventHandler(OnMileageKeyClick));
                }
                LinearLayout fuelPresets = contentLayout.FindViewById(2131230815) as LinearLayout;
                if (fuelPresets != null)
                {
                    AttachKeyHandlers(fuelPresets, new EventHandler(OnFuelPresetClick));
                }
                ImageView photoButton = contentLayout.FindViewById(2131230805) as ImageView;
                if (photoButton != null)
                {
                    // This button starts image capture through OnPhotoCancel, which saves the
                    // current result first.
                    photoButton.Click += new EventHandler(OnPhotoCancel);
                }
                RefreshFuelAndMileage(fuelBar, mileageText, deliveryMileageText);
            }
            else if (checkFormMode == CompareResult.Greater2)
            {
                // Comments mode: the editable box takes the current comment, the read-only view
                // shows the delivery comment if there is one.
                commentsText = contentLayout.FindViewById(2131230781) as EditText;
                deliveryCommentsText = contentLayout.FindViewById(2131230796) as TextView;
                RefreshComments(commentsText, deliveryCommentsText);
            }
            else if (checkFormMode == CompareResult.Greater3)
            {
                // Image pages mode: LoadPages receives this activity as the id registry, a click
                // handler for thumbnails and SetTag for storing each thumbnail's value.
                LinearLayout pagesPanel = contentLayout.FindViewById(2131230865) as LinearLayout;
                if (pagesPanel != null)
                {
                    PageListBuilder.LoadPages(this, ConfiguredApplication.theApp.GetInvokingResultGuid(), ConfiguredApplication.theApp.GetInvokingNuggetUniqueName(), ConfiguredApplication.theApp.GetInvokingNuggetInstanceNum(), new EventHandler(OnSelectedItemClick), new ControlValueHandler(SetTag), null, pagesPanel, ConfiguredApplication.theApp.GetInvokingPageRepeatListItemId(), ImageViewFactory.DefaultThumbnailWidth, null);
                }
                // Shows the "no images" text when nothing was registered while the pages loaded.
                SetTextVisible(2131230851, imageIds == null || imageIds.Count == 0);
                // Starts on the thumbnail list with the single-image viewer hidden.
                SelectImage(-1L);
                LinearLayout imagePanel = contentLayout.FindViewById(2131230866) as LinearLayout;
                if (imagePanel != null)
                {
                    Button closeButton = imagePanel.FindViewById(2131230766) as Button;
                    if (closeButton != null)
                    {
                        closeButton.Click += new EventHandler(OnCloseImageClick);
                    }
                    Button deleteButton = imagePanel.FindViewById(2131230765) as Button;
                    if (deleteButton != null)
                    {
                        deleteButton.Click += new EventHandler(OnDeleteImageClick);
                    }
                }
            }
            else if (checkFormMode == CompareResult.Greater4)
            {
                // Checklist mode: entry ids come from three lookup tables in this order, with
                // duplicates dropped, so a question appears once at its first position.
                Collection<int> entryIds = new Collection<int>();
                AddCheckListEntryIds(entryIds, checkListId);
                // Must be read before VoidedImagesListId, which depends on the cached popup list
                // id.
                AddCheckListEntryIds(entryIds, ChecklistPopupListId);
                AddCheckListEntryIds(entryIds, VoidedImagesListId);
                checkListPanel = contentLayout.FindViewById(2131230775) as LinearLayout;
                if (checkListPanel != null)
                {
                    XmlElement currentCheckList = ConfiguredApplication.theApp.LayeredResults.CurrentChecklistResult();
                    XmlElement deliveryCheckList = ConfiguredApplication.theApp.LayeredResults.DeliveryChecklistResult();
                    foreach (int entryId in entryIds)
                    {
                        string question = ConfiguredApplication.theApp.Store.GetRecordDescription(entryId);
                        string answer = null;
                        if (currentCheckList != null)
                        {
                            // The formatted XPath locates this entry's answer node; its Value
                            // becomes the preselected answer of the row.
                            XmlNode currentEntry = currentCheckList.SelectSingleNode(string.Format(StringDecoder.DecodeString(119074), entryId));
                            if (currentEntry != null)
                            {
                                answer = currentEntry.Value;
                            }
                        }
                        if (deliveryCheckList != null)
                        {
                            XmlNode deliveryEntry = deliveryCheckList.SelectSingleNode(string.Format(StringDecoder.DecodeString(119074), entryId));
                            if (deliveryEntry != null)
                            {
                                // The delivery answer is appended to the question text between two
                                // fixed strings, so the inspector sees what was recorded at
                                // delivery.
                                question = question + StringDecoder.DecodeString(66374) + deliveryEntry.Value + StringDecoder.DecodeString(66379);
                            }
                        }
                        // Each row carries its entry id, which BuildResultElement reads back when
                        // saving.
                        ViewHelpers.ConfigureTab(ViewHelpers.CreateCheckListEntry(this, question, entryId, new EventHandler(OnCheckListEntryClick), answer, checklistImagesListId, new EventHandler(OnImageModeChanged)), checkListPanel);
                    }
                }
            }
            else if (checkFormMode == CompareResult.Greater5)
            {
                // Summary mode is display only; SaveAnnotationResult stores nothing for it.
                damageSummaryPanel = contentLayout.FindViewById(2131230790) as LinearLayout;
                if (damageSummaryPanel != null)
                {
                    SetupDamageSummary(damageSummaryPanel);
                }
            }
            // The Done button is added in every mode, after the mode-specific content, and then
            // the section is laid out and redrawn.
            XmlElement doneElement = GetConfigElement(StringDecoder.DecodeString(90966));
            doneElement.SetAttribute(StringDecoder.DecodeString(68316), StringDecoder.DecodeString(90979));
            node.AddButtonElement(doneElement, new EventHandler(OnDoneClick));
            section.Arrange();
            section.Refresh();
            // Styles the dialog title: the parent background is coloured only if it has none, and
            // the text gets a fixed 20sp size, colour and no padding.
            View titleView = ViewHelpers.FindViewByTag(Window.DecorView, BaseUrl);
            if (titleView != null)
            {
                ViewHelpers.SetBackgroundColorIfEmpty(titleView.Parent as View, new Android.Graphics.Color((int)titleView.Resources.GetColor(2130968631)));
                TextView titleText = titleView as TextView;
                if (titleText != null)
                {
                    titleText.SetTextSize(ComplexUnitType.Sp, 20f);
                    titleText.SetTextColor(new Android.Graphics.Color((int)titleText.Resources.GetColor(2130968633)));
                    titleText.SetPadding(0, 0, 0, 0);
                }
            }
        }

        /// <summary>
        /// Any progress change, whether by touch, preset or a programmatic set, counts as a change
        /// for the Done check.
        /// </summary>
        private void OnFuelProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            fuelChanged = true;
        }

        /// <summary>
        /// Deletes the cached file first; the button and id are removed only when the id is still
        /// registered, then the view returns to the thumbnail list.
        /// </summary>
        private void OnDeleteImageClick(object sender, EventArgs e)
        {
            if (selectedImageId != -1L)
            {
                ConfiguredApplication.theApp.Store.ConfigStore.DeleteCachedFile(selectedImageId);
                int index = imageIds.IndexOf(selectedImageId);
                if (index != -1)
                {
                    // imageIds and imageButtons are indexed together, so the same index removes
                    // the matching button and id.
                    ViewHelpers.RemoveFromParent(imageButtons[index]);
                    imageButtons.RemoveAt(index);
                    imageIds.RemoveAt(index);
                    SelectImage(-1L);
                }
            }
        }

        private void OnCloseImageClick(object sender, EventArgs e)
        {
            SelectImage(-1L);
        }

        /// <summary>
        /// -1 means no selection: the thumbnail list shows and the viewer hides; any other id swaps
        /// them and loads that image.
        /// </summary>
        private void SelectImage(long imageId)
        {
            selectedImageId = imageId;
            LinearLayout pagesPanel = contentLayout.FindViewById(2131230865) as LinearLayout;
            LinearLayout imagePanel = contentLayout.FindViewById(2131230866) as LinearLayout;
            if (pagesPanel != null)
            {
                ViewHelpers.SetViewVisible(pagesPanel, imageId == -1L);
            }
            if (imagePanel != null)
            {
                ViewHelpers.SetViewVisible(imagePanel, !(imageId == -1L));
                ImageView imageView = imagePanel.FindViewById(2131230863) as ImageView;
                if (imageView != null && imageId != -1L)
                {
                    // The stored bytes are decoded down-sampled against a 400 by 400 bound to keep
                    // the bitmap small.
                    imageView.SetImageBitmap(ViewHelpers.DecodeSampledBitmap(ConfiguredApplication.theApp.Store.ReadFileBytes(imageId), 400, 400));
                }
            }
        }

        /// <summary>
        /// The editable box gets the current comment; the delivery view stays hidden unless the
        /// delivery comment is non-empty, then shows it after a fixed prefix.
        /// </summary>
        private void RefreshComments(EditText comments, TextView deliveryComments)
        {
            XmlElement currentComments = ConfiguredApplication.theApp.LayeredResults.CurrentCommentsResult();
            if (currentComments != null)
            {
                ViewHelpers.SetViewText(comments, XmlHelper.ReadAttribute(currentComments, StringDecoder.DecodeString(68316), ""));
            }
            XmlElement deliveryCommentsResult = ConfiguredApplication.theApp.LayeredResults.DeliveryCommentsResult();
            if (deliveryCommentsResult != null)
            {
                string comment = XmlHelper.ReadAttribute(deliveryCommentsResult, StringDecoder.DecodeString(68316), "");
                if (!string.IsNullOrEmpty(comment))
                {
                    ViewHelpers.SetViewText(deliveryComments, StringDecoder.DecodeString(119137) + comment);
                    ViewHelpers.SetViewVisible(deliveryComments, true);
                }
            }
        }

        /// <summary>
        /// Walks every layer of the annotation definition and every entry of each layer, adding one
        /// summary row per current damage labelled with the layer caption and entry label.
        /// </summary>
        private void SetupDamageSummary(LinearLayout panel)
        {
            XmlDocument annotationDefinition = ConfiguredApplication.theApp.LayeredResults.AnnotationDefinition;
            bool hasDamages = false;
            foreach (XmlElement layerElement in annotationDefinition.SelectNodes(StringDecoder.DecodeString(94136)))
            {
                LayerDefinition layer = new LayerDefinition(layerElement);
                if (layer.Entries != null)
                {
                    foreach (LayerEntry entry in layer.Entries)
                    {
                        XmlNodeList damages = ConfiguredApplication.theApp.LayeredResults.CurrentDamageResult(entry.LayerId);
                        if (damages != null)
                        {
                            int sortOrder = entry.SortOrder;
                            foreach (XmlElement damage in damages)
                            {
                                // The entry's sort order is passed as the first constructor
                                // argument, where the damage list passes the parent id.
                                AnnotationDefinition annotation = new AnnotationDefinition(sortOrder, damage);
                                ViewHelpers.ConfigureTab(ViewHelpers.CreateDamageSummaryEntry(this, annotation, string.Format(StringDecoder.DecodeString(119182), layer.Caption, entry.Label), ConfiguredApplication.theApp.LayeredResults.SuppressDamageCharges), panel);
                                hasDamages = true;
                            }
                        }
                    }
                }
            }
            // The "no damages" text shows only when not a single row was added across all layers.
            SetTextVisible(2131230849, !hasDamages);
        }

        private void SetTextVisible(int viewId, bool visible)
        {
            TextView text = contentLayout.FindViewById(viewId) as TextView;
            if (text != null)
            {
                ViewHelpers.SetViewVisible(text, visible);
            }
        }

        /// <summary>
        /// Starts a fresh collection, then adds delivery damages read-only before current damages,
        /// so delivery rows appear first.
        /// </summary>
        private void SetupDamageListing(LinearLayout layout, int parentId)
        {
            damageEntries = new AnnotationDefinitionCollection();
            AddDamages(layout, ConfiguredApplication.theApp.LayeredResults.DeliveryDamageResult(layoutId), true, parentId);
            AddDamages(layout, ConfiguredApplication.theApp.LayeredResults.CurrentDamageResult(layoutId), false, parentId);
        }

        /// <summary>
        /// A null list adds nothing; otherwise each damage element becomes an entry in
        /// damageEntries and a row in the panel.
        /// </summary>
        private void AddDamages(LinearLayout layout, XmlNodeList damageList, bool readOnly, int parentId)
        {
            if (damageList != null)
            {
                foreach (XmlElement damage in damageList)
                {
                    AnnotationDefinition entry = new AnnotationDefinition(parentId, damage);
                    damageEntries.Add(entry);
                    AddDamage(layout, entry, readOnly);
                }
            }
        }

        /// <summary>
        /// Read-only rows get no delete or photo handlers; editable rows get both.
        /// </summary>
        private void AddDamage(LinearLayout layout, AnnotationDefinition entry, bool readOnly)
        {
            EventHandler deleteHandler = readOnly ? null : new EventHandler(OnDamageDeleteClick);
            EventHandler photoHandler = readOnly ? null : new EventHandler(OnDamageEntryClick);
            nornedex.Android.UI.AnnotationDamageEntry item = ViewHelpers.CreateDamageEntry(this, entry, deleteHandler, photoHandler, ConfiguredApplication.theApp.LayeredResults.SuppressDamageCharges);
            ViewHelpers.ConfigureTab(item, layout);
            if (!readOnly)
            {
                item.SetPhotoHandler(new EventHandler(OnDamageEntryClick));
            }
            else
            {
                // FindViewById on the panel returns the first matching descendant in the whole
                // list, not only in the new row.
                ImageView photo = layout.FindViewById<ImageView>(2131230769);
                if (photo != null)
                {
                    photo.Visibility = ViewStates.Invisible;
                }
                ImageView info = layout.FindViewById<ImageView>(2131230795);
                if (info != null)
                {
                    info.Visibility = ViewStates.Invisible;
                }
            }
        }

        /// <summary>
        /// Current fuel goes to the primary progress and delivery fuel to the secondary progress,
        /// so both levels show on one bar; a missing level (-1) leaves the bar untouched.
        /// </summary>
        private void RefreshFuelAndMileage(SeekBar bar, TextView mileageView, TextView deliveryMileageView)
        {
            XmlElement current = ConfiguredApplication.theApp.LayeredResults.CurrentFuelAndMileageResult();
            if (current != null)
            {
                int fuelLevel = XmlHelper.GetIntAttribute(current, StringDecoder.DecodeString(119207), -1);
                if (fuelLevel != -1)
                {
                    bar.Progress = fuelLevel;
                }
                ViewHelpers.SetViewText(mileageView, XmlHelper.ReadAttribute(current, StringDecoder.DecodeString(119216), ""));
            }
            XmlElement delivery = ConfiguredApplication.theApp.LayeredResults.DeliveryFuelAndMileageResult();
            if (delivery != null)
            {
                // Records the delivery element's XML, or a fixed text when there is none, through
                // SetProperty under the same key.
                SetProperty(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(119231) + delivery.OuterXml);
                string deliveryMileage = XmlHelper.ReadAttribute(delivery, StringDecoder.DecodeString(119216), "");
                if (!string.IsNullOrEmpty(deliveryMileage))
                {
                    // The delivery mileage view stays hidden unless a non-empty delivery mileage
                    // exists.
                    ViewHelpers.SetViewText(deliveryMileageView, StringDecoder.DecodeString(114530) + deliveryMileage + StringDecoder.DecodeString(66379));
                    ViewHelpers.SetViewVisible(deliveryMileageView, true);
                }
                int deliveryFuelLevel = XmlHelper.GetIntAttribute(delivery, StringDecoder.DecodeString(119207), -1);
                if (deliveryFuelLevel != -1)
                {
                    bar.SecondaryProgress = deliveryFuelLevel;
                }
            }
            else
            {
                SetProperty(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(119254));
            }
        }

        /// <summary>
        /// Finds the list row containing the clicked delete icon, removes it from the screen, then
        /// drops every damage entry whose ItemId equals the row's annotation id.
        /// </summary>
        private void OnDamageDeleteClick(object sender, EventArgs e)
        {
            ImageView image = sender as ImageView;
            if (image != null && damageListPanel != null)
            {
                for (int i = 0; i < damageListPanel.ChildCount; i++)
                {
                    nornedex.Android.UI.AnnotationDamageEntry item = damageListPanel.GetChildAt(i) as nornedex.Android.UI.AnnotationDamageEntry;
                    if (ViewHelpers.ContainsView(item, image))
                    {
                        damageListPanel.RemoveView(item);
                        // Without a collection there is nothing to remove from, so only the view
                        // is removed.
                        if (damageEntries == null)
                        {
                            break;
                        }
                        for (int j = 0; j < damageEntries.Count; j++)
                        {
                            if (damageEntries[j].ItemId == item.AnnotationId)
                            {
                                damageEntries.RemoveAt(j);
                            }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Needs a count above zero and a selected type whose id is not -1; otherwise the click
        /// does nothing.
        /// </summary>
        private void OnAddDamageClick(object sender, EventArgs e)
        {
            int count = GetDamageCount();
            if (count > 0)
            {
                ConfigEntry selected = ViewHelpers.GetSelectedEntry(damageTypeCombo);
                if (selected != null)
                {
                    int damageTypeId = selected.Id;
                    if (damageTypeId != -1)
                    {
                        // New damages always belong to the current area and job mode, so
                        // BuildResultElement includes them.
                        AnnotationDefinition entry = new AnnotationDefinition(areaId, damageTypeId, count, jobMode);
                        nornedex.Android.UI.AnnotationDamageEntry item = ViewHelpers.CreateDamageEntry(this, entry, new EventHandler(OnDamageDeleteClick), new EventHandler(OnDamageEntryClick), ConfiguredApplication.theApp.LayeredResults.SuppressDamageCharges);
                        if (damageEntries == null)
                        {
                            damageEntries = new AnnotationDefinitionCollection();
                        }
                        damageEntries.Add(entry);
                        ViewHelpers.ConfigureTab(item, damageListPanel);
                        // Clearing the selection matters because OnDoneClick refuses to finish
                        // while a type is still selected.
                        damageTypeCombo.SelectedIndex = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the group recursively; only leaf ImageViews whose tag reads as an integer other
        /// than -1 receive the handler.
        /// </summary>
        private void AttachKeyHandlers(ViewGroup group, EventHandler handler)
        {
            if (group != null)
            {
                int index = 0;
                while (index < group.ChildCount)
                {
                    View child = group.GetChildAt(index);
                    if (child is ViewGroup)
                    {
                        AttachKeyHandlers((ViewGroup)child, handler);
                    }
                    else if (child is ImageView && GetTagValue(child) != -1)
                    {
                        child.Click += handler;
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Returns -1 when the tag is missing or empty; a tag that is not an integer gives 0,
        /// because int.TryParse writes zero on failure.
        /// </summary>
        private int GetTagValue(View view)
        {
            int value = -1;
            Java.Lang.Object tag = view.Tag;
            if (tag != null)
            {
                string text = tag.ToString();
                if (!string.IsNullOrEmpty(text))
                {
                    int.TryParse(text, out value);
                }
            }
            return value;
        }

        /// <summary>
        /// A tag of -2 resets the mileage to a fixed text; any other digit is appended to the
        /// six-place display.
        /// </summary>
        private void OnMileageKeyClick(object sender, EventArgs e)
        {
            View key = sender as View;
            if (key != null)
            {
                int digit = GetTagValue(key);
                if (digit == -2)
                {
                    ViewHelpers.SetViewText(mileageText, StringDecoder.DecodeString(119287));
                }
                else if (digit != -1)
                {
                    // Example: "___123" trims to "123", becomes "1234" and pads back to "__1234";
                    // once six digits are present further keys are ignored.
                    string mileage = ViewHelpers.GetViewText(mileageText).Trim(new char[] { '_' });
                    if (mileage.Length < 6)
                    {
                        mileage += digit.ToString();
                        mileage = mileage.PadLeft(6, '_');
                        ViewHelpers.SetViewText(mileageText, mileage);
                    }
                }
            }
        }

        /// <summary>
        /// The preset's tag is parsed as a decimal and truncated to an int progress; a tag that
        /// fails to parse leaves the slider as it is.
        /// </summary>
        private void OnFuelPresetClick(object sender, EventArgs e)
        {
            View preset = sender as View;
            if (preset != null && preset.Tag != null)
            {
                Java.Lang.Object tag = preset.Tag;
                decimal value = decimal.MinusOne;
                if (ViewHelpers.TryParseDecimal(tag.ToString(), out value, null) && fuelBar != null)
                {
                    fuelBar.Progress = (int)value;
                    fuelChanged = true;
                }
            }
        }

        private void OnIncreaseCountClick(object sender, EventArgs e)
        {
            ChangeDamageCount(1);
        }

        private void OnDecreaseCountClick(object sender, EventArgs e)
        {
            ChangeDamageCount(-1);
        }

        /// <summary>
        /// The count text has the form number, then the letter x, then a suffix; example: "3x"
        /// splits into "3" and "", giving 3. Any other shape, or empty text, gives 0.
        /// </summary>
        private int GetDamageCount()
        {
            string text = ViewHelpers.GetViewText(damageCountText);
            int count = 0;
            if (!string.IsNullOrEmpty(text))
            {
                string[] parts = text.Split('x');
                if (parts.Length == 2)
                {
                    count = int.Parse(parts[0]);
                }
            }
            return count;
        }

        /// <summary>
        /// Clamps at zero, so pressing minus on 0 keeps 0, and writes the number back with the same
        /// suffix GetDamageCount parses.
        /// </summary>
        private void ChangeDamageCount(int change)
        {
            int count = GetDamageCount();
            count += change;
            if (count < 0)
            {
                count = 0;
            }
            ViewHelpers.SetViewText(damageCountText, count.ToString() + StringDecoder.DecodeString(102738));
        }

        /// <summary>
        /// Probes keys formed from a fixed prefix and 0 to 39 in the given table; each non-empty
        /// value is parsed, -1 is skipped and ids already present are not added again.
        /// </summary>
        private void AddCheckListEntryIds(Collection<int> entryIds, int lookupTableId)
        {
            for (int i = 0; i < 40; i++)
            {
                string value = ConfiguredApplication.theApp.Store.GetText(lookupTableId, StringDecoder.DecodeString(119300) + i.ToString());
                if (!string.IsNullOrEmpty(value))
                {
                    int entryId = int.Parse(value);
                    if (entryId != -1)
                    {
                        if (entryIds.IndexOf(entryId) == -1)
                        {
                            entryIds.Add(entryId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parameters must be read before BuildLayout, which branches on checkFormMode and uses the
        /// ids.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetupLayout(ViewHelpers.GetIntentParameters(this));
            BuildLayout();
        }

        /// <summary>
        /// Saving on pause keeps edits when the activity is left, including when the camera is
        /// opened.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            SaveAnnotationResult();
        }

        /// <summary>
        /// Stores the built element under a slot per mode; image pages and summary modes store
        /// nothing, and comments store without a cost update.
        /// </summary>
        protected void SaveAnnotationResult()
        {
            XmlElement result = BuildResultElement();
            bool update = false;
            switch (checkFormMode)
            {
                case CompareResult.Greater4:
                    ConfiguredApplication.theApp.LayeredResults.SetPopupResult_General(StringDecoder.DecodeString(94151), result);
                    update = true;
                    break;
                case CompareResult.Greater2:
                    ConfiguredApplication.theApp.LayeredResults.SetPopupResult_General(StringDecoder.DecodeString(94001), result);
                    break;
                case CompareResult.Greater1:
                    ConfiguredApplication.theApp.LayeredResults.SetPopupResult_General(StringDecoder.DecodeString(94022), result);
                    update = true;
                    break;
                case CompareResult.Equal:
                    ConfiguredApplication.theApp.LayeredResults.SetPopupResult_Damage(listId, layoutId, result);
                    update = true;
                    break;
                case CompareResult.Greater5:
                    break;
            }
            // Costs are recomputed only in Amend mode and only for the checklist, fuel and damage
            // results.
            if (jobMode == JobMode.Amend && update)
            {
                ConfiguredApplication.theApp.LayeredResults.UpdateCosts();
            }
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            HandleActivityResult(requestCode, resultCode);
        }

        /// <summary>
        /// On a successful image request, sends a report to a new temp file under the external
        /// files path with the invoking short file name, then clears that name so it is not reused.
        /// </summary>
        private void HandleActivityResult(int requestCode, Android.App.Result resultCode)
        {
            if (requestCode == ImageRequestCode)
            {
                if (resultCode == Android.App.Result.Ok)
                {
                    string filePath = string.Concat(ViewHelpers.GetExternalFilesPath(ConfiguredApplication.Instance.DataDirectory), Path.DirectorySeparatorChar.ToString(), Misc.NewTempFileName());
                    string shortFileName = ConfiguredApplication.theApp.GetInvokingShortFileName();
                    // The localized title is passed unless a configuration flag is set, in which
                    // case the title is null.
                    string title = !ConfiguredApplication.Instance.GetConfigBool(StringDecoder.DecodeString(117353), StringDecoder.DecodeString(7190), false) ? ConfiguredApplication.theApp.LocalizedTitle : null;
                    ConfiguredApplication.theApp.SendReport(filePath, shortFileName, true, this, title);
                    ConfiguredApplication.theApp.SetInvokingShortFileName(null);
                }
            }
        }

        /// <summary>
        /// Each value is unboxed directly, so a missing key yields null and the cast throws; a null
        /// parameter table leaves all fields at their defaults.
        /// </summary>
        protected virtual void SetupLayout(Hashtable parameters)
        {
            if (parameters != null)
            {
                areaId = (int)parameters[StringDecoder.DecodeString(119319)];
                checkFormMode = (CompareResult)parameters[StringDecoder.DecodeString(119340)];
                checkListId = (int)parameters[StringDecoder.DecodeString(94321)];
                layoutId = (int)parameters[StringDecoder.DecodeString(119361)];
                listId = (int)parameters[StringDecoder.DecodeString(119374)];
            }
        }

        /// <summary>
        /// Blocks finishing in two cases: damage mode with a type still selected but not added, and
        /// fuel mode with the slider at 50 that was never moved.
        /// </summary>
        private void OnDoneClick(object sender, EventArgs e)
        {
            if (checkFormMode == CompareResult.Equal)
            {
                if (ViewHelpers.GetSelectedEntry(damageTypeCombo) != null)
                {
                    ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(119389));
                    return;
                }
            }
            if (checkFormMode == CompareResult.Greater1 && fuelBar.Progress == 50 && !fuelChanged)
            {
                ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(119510));
                return;
            }
            // Saves before finishing so OnPause would save the same state a second time.
            SaveAnnotationResult();
            ViewHelpers.FinishActivity(this);
        }

        /// <summary>
        /// Builds the XML for the current mode; image pages and summary modes return null.
        /// </summary>
        private XmlElement BuildResultElement()
        {
            XmlElement result = null;
            if (checkFormMode == CompareResult.Equal)
            {
                // The damage root carries layoutId as its id; entries from a different job mode
                // than the current one are left out.
                result = layeredAnnotationResult.CreateElement(StringDecoder.DecodeString(119631));
                result.SetAttribute(StringDecoder.DecodeString(6761), layoutId.ToString());
                if (damageEntries != null)
                {
                    foreach (AnnotationDefinition entry in damageEntries)
                    {
                        if (entry.Mode == jobMode)
                        {
                            string modeName = AnnotationDefinition.ModeName(entry.Mode);
                            int itemId = entry.ItemId;
                            // Entries with the same mode and item id are merged into one child
                            // element.
                            XmlElement item = result.SelectSingleNode(string.Format(StringDecoder.DecodeString(119640), modeName, itemId)) as XmlElement;
                            int existing = 0;
                            if (item == null)
                            {
                                item = layeredAnnotationResult.CreateElement(modeName);
                                item.SetAttribute(StringDecoder.DecodeString(6761), itemId.ToString());
                                result.AppendChild(item);
                            }
                            else
                            {
                                existing = XmlHelper.GetIntAttribute(item, StringDecoder.DecodeString(119669), 0);
                            }
                            // Example: two entries with the same item id and factors 2 and 3 give
                            // one element; the second finds factor 2 already written, becomes 5
                            // and overwrites it. This changes the entry's own Factor.
                            entry.Factor += existing;
                            item.SetAttribute(StringDecoder.DecodeString(119669), entry.Factor.ToString());
                            item.SetAttribute(StringDecoder.DecodeString(119676), entry.FormatValue());
                            item.SetAttribute(StringDecoder.DecodeString(94536), entry.Label);
                            item.SetAttribute(StringDecoder.DecodeString(94713), entry.ParentId.ToString());
                            // Only Amend mode writes the amount, kind code and suffix, and the
                            // visibility flag when the entry is visible.
                            if (jobMode == JobMode.Amend)
                            {
                                item.SetAttribute(StringDecoder.DecodeString(94580), entry.ComputeAmount().ToString());
                                item.SetAttribute(StringDecoder.DecodeString(94734), entry.KindCode.ToString());
                                item.SetAttribute(StringDecoder.DecodeString(94755), entry.Suffix);
                                if (entry.IsVisible)
                                {
                                    item.SetAttribute(StringDecoder.DecodeString(94656), StringDecoder.DecodeString(119687));
                                }
                            }
                        }
                    }
                }
            }
            else if (checkFormMode == CompareResult.Greater1)
            {
                // The mileage is saved without the placeholder text removed by the Replace call.
                string fuelLevel = fuelBar.Progress.ToString();
                string mileage = ViewHelpers.GetViewText(mileageText);
                result = layeredAnnotationResult.CreateElement(StringDecoder.DecodeString(119696));
                result.SetAttribute(StringDecoder.DecodeString(119207), fuelLevel);
                result.SetAttribute(StringDecoder.DecodeString(119216), mileage.Replace(StringDecoder.DecodeString(3782), ""));
                int capacity = TankCapacity;
                // Litres are progress over slider maximum times tank capacity; example: 25 of 100
                // with capacity 60 gives 15.
                decimal litres = fuelBar.Progress / (decimal)fuelBar.Max * capacity;
                // Commas are turned into dots so the number is written the same way whatever the
                // device culture.
                result.SetAttribute(StringDecoder.DecodeString(119725), litres.ToString(StringDecoder.DecodeString(94708)).Replace(',', '.'));
                if (jobMode == JobMode.Amend)
                {
                    XmlElement delivery = ConfiguredApplication.theApp.LayeredResults.DeliveryFuelAndMileageResult();
                    if (delivery != null)
                    {
                        decimal deliveryLitres = XmlHelper.GetDecimalAttribute(delivery, StringDecoder.DecodeString(119725), decimal.MinusOne);
                        if (deliveryLitres >= decimal.Zero)
                        {
                            // The cast truncates toward zero; example: 40 delivery litres minus 15
                            // now gives a difference of 25.
                            int difference = (int)(deliveryLitres - litres);
                            result.SetAttribute(StringDecoder.DecodeString(119746), difference.ToString());
                            int pencePerLitre = ConfiguredApplication.theApp.LayeredResults.AnnotationFuelCostPencePerLitre;
                            // Example: a difference of 25 at 150 pence per litre writes a charge
                            // of 3750; a negative rate skips both attributes.
                            if (pencePerLitre >= 0)
                            {
                                result.SetAttribute(StringDecoder.DecodeString(119763), pencePerLitre.ToString());
                                result.SetAttribute(StringDecoder.DecodeString(94363), (difference * pencePerLitre).ToString());
                            }
                        }
                    }
                }
            }
            else if (checkFormMode == CompareResult.Greater2)
            {
                string comments = ViewHelpers.GetViewText(commentsText);
                result = layeredAnnotationResult.CreateElement(StringDecoder.DecodeString(119806));
                result.SetAttribute(StringDecoder.DecodeString(68316), comments);
            }
            else if (checkFormMode != CompareResult.Greater3 && checkFormMode != CompareResult.Greater5 && checkFormMode == CompareResult.Greater4)
            {
                XmlElement deliveryCheckList = ConfiguredApplication.theApp.LayeredResults.DeliveryChecklistResult();
                result = layeredAnnotationResult.CreateElement(StringDecoder.DecodeString(94082));
                int index = 0;
                // One item is appended per child of the panel, even for a child that is not a
                // checklist row, which then stays an empty element.
                while (index < checkListPanel.ChildCount)
                {
                    nornedex.Android.UI.AnnotationCheckListEntry entry = checkListPanel.GetChildAt(index) as nornedex.Android.UI.AnnotationCheckListEntry;
                    XmlElement item = layeredAnnotationResult.CreateElement(StringDecoder.DecodeString(94055));
                    if (entry != null)
                    {
                        int entryId = entry.CheckListEntryId;
                        item.SetAttribute(StringDecoder.DecodeString(6761), entryId.ToString());
                        item.SetAttribute(StringDecoder.DecodeString(94536), ConfiguredApplication.theApp.Store.GetRecordDescription(entryId));
                        string answer = GetCheckListAnswer(entry);
                        if (answer != null)
                        {
                            item.SetAttribute(StringDecoder.DecodeString(7190), answer);
                            // Charge data is copied only in Amend mode when the answer equals the
                            // entry's configured chargeable answer, ignoring case, and differs
                            // from a non-empty delivery answer.
                            if (jobMode == JobMode.Amend && deliveryCheckList != null)
                            {
                                string chargeableAnswer = ConfiguredApplication.theApp.Store.GetText(entryId, StringDecoder.DecodeString(119823));
                                if (!string.IsNullOrEmpty(chargeableAnswer))
                                {
                                    string answerLower = answer.ToLower();
                                    if (chargeableAnswer.ToLower() == answerLower)
                                    {
                                        XmlNode deliveryEntry = deliveryCheckList.SelectSingleNode(string.Format(StringDecoder.DecodeString(119846), entryId));
                                        if (deliveryEntry != null)
                                        {
                                            string deliveryAnswer = deliveryEntry.Value;
                                            if (!string.IsNullOrEmpty(deliveryAnswer))
                                            {
                                                if (answerLower != deliveryAnswer.ToLower())
                                                {
                                                    item.SetAttribute(StringDecoder.DecodeString(94580), ConfiguredApplication.theApp.Store.GetText(entryId, StringDecoder.DecodeString(94580)));
                                                    item.SetAttribute(StringDecoder.DecodeString(94734), ConfiguredApplication.theApp.Store.GetText(entryId, StringDecoder.DecodeString(94734)));
                                                    item.SetAttribute(StringDecoder.DecodeString(94713), ConfiguredApplication.theApp.Store.GetText(entryId, StringDecoder.DecodeString(94713)));
                                                    item.SetAttribute(StringDecoder.DecodeString(94755), ConfiguredApplication.theApp.Store.GetText(entryId, StringDecoder.DecodeString(94755)));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    result.AppendChild(item);
                    index++;
                }
            }
            return result;
        }

        /// <summary>
        /// When an images list is configured, an enabled yes toggle wins, then an enabled no
        /// toggle; otherwise the combo selection's text is used, and null means unanswered.
        /// </summary>
        private string GetCheckListAnswer(nornedex.Android.UI.AnnotationCheckListEntry entry)
        {
            if (checklistImagesListId != -1)
            {
                if (entry.ImageModeYes != null && ((TabPageItem)entry.ImageModeYes).IsEnabled)
                {
                    return StringDecoder.DecodeString(119913);
                }
                if (entry.ImageModeNo != null)
                {
                    if (((TabPageItem)entry.ImageModeNo).IsEnabled)
                    {
                        return StringDecoder.DecodeString(119920);
                    }
                }
            }
            object selected = ViewHelpers.GetSelectedItem(entry.FindViewById(2131230929) as nornedex.Android.UI.ComboBox);
            if (selected != null)
            {
                return selected.ToString();
            }
            return null;
        }

        /// <summary>
        /// Enables the toggle that was tapped and disables its partner in the same row, so at most
        /// one of yes or no stays enabled.
        /// </summary>
        public void OnImageModeChanged(object sender, EventArgs e)
        {
            TabPageItem item = sender as TabPageItem;
            if (item != null)
            {
                item.IsEnabled = true;
                nornedex.Android.UI.AnnotationCheckListEntry entry = ((View)item.Handle).Parent as nornedex.Android.UI.AnnotationCheckListEntry;
                if (entry != null)
                {
                    if (object.ReferenceEquals(item, entry.ImageModeYes))
                    {
                        ((TabPageItem)entry.ImageModeNo).IsEnabled = false;
                    }
                    else if (object.ReferenceEquals(item, entry.ImageModeNo))
                    {
                        ((TabPageItem)entry.ImageModeYes).IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Saves first so the row answers are kept, then asks the editor for an image tagged with
        /// this checklist entry's id.
        /// </summary>
        public void OnCheckListEntryClick(object sender, EventArgs e)
        {
            if (sender is View)
            {
                nornedex.Android.UI.AnnotationCheckListEntry entry = ViewHelpers.FindAncestorOfType((View)sender, typeof(nornedex.Android.UI.AnnotationCheckListEntry)) as nornedex.Android.UI.AnnotationCheckListEntry;
                if (entry != null)
                {
                    SaveAnnotationResult();
                    panelEditor.RequestMediaAccess(MessageKind.ImageCapture, StringDecoder.DecodeString(119925) + entry.CheckListEntryId.ToString());
                }
            }
        }

        /// <summary>
        /// Saves first, then requests an image with a fixed tag rather than one tied to a row.
        /// </summary>
        public void OnPhotoCancel(object sender, EventArgs e)
        {
            if (sender is View)
            {
                SaveAnnotationResult();
                panelEditor.RequestMediaAccess(MessageKind.ImageCapture, StringDecoder.DecodeString(119938));
            }
        }

        /// <summary>
        /// Saves first, then requests an image tagged with list id, layout id and the damage row's
        /// annotation id.
        /// </summary>
        public void OnDamageEntryClick(object sender, EventArgs e)
        {
            if (sender is View)
            {
                nornedex.Android.UI.AnnotationDamageEntry entry = ViewHelpers.FindAncestorOfType((View)sender, typeof(nornedex.Android.UI.AnnotationDamageEntry)) as nornedex.Android.UI.AnnotationDamageEntry;
                if (entry != null)
                {
                    SaveAnnotationResult();
                    panelEditor.RequestMediaAccess(MessageKind.ImageCapture, string.Format(StringDecoder.DecodeString(119947), listId, layoutId, entry.AnnotationId));
                }
            }
        }

        /// <summary>
        /// Only thumbnails that have a stored value open; the value is unboxed to a long and shown
        /// as the selected image.
        /// </summary>
        public void OnSelectedItemClick(object sender, EventArgs e)
        {
            ActionButton button = sender as ActionButton;
            if (button != null)
            {
                if (GetTag(button) != null)
                {
                    long imageId = (long)GetTag(button);
                    SelectImage(imageId);
                }
            }
        }

        /// <summary>
        /// Returns null until SetTag has stored at least one value.
        /// </summary>
        private object GetTag(View view)
        {
            if (tags != null)
            {
                return tags[view];
            }
            return null;
        }

        /// <summary>
        /// Creates the table on first use and stores the value for the view through ReplaceEntry.
        /// </summary>
        private void SetTag(View view, object value)
        {
            if (tags == null)
            {
                tags = new Hashtable();
            }
            ConfiguredApplication.Instance.ReplaceEntry(tags, view, value);
        }
    }
}
