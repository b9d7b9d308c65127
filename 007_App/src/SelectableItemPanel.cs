/*
 * A form field with a header row of up to two picker buttons and an optional label, and below it a
 * list of page items that can be deleted. SetValue either stores a record count or calls
 * LoadPages, which passes this panel, the delete handler and SetTag to PageListBuilder. A delete
 * click reads the clicked view's tag as a record id and asks for confirmation. If the user
 * confirms, the cached file, the item view and its id are removed at one shared index, and the
 * list is reloaded. m_itemDefinition and ItemIds are parallel lists that must stay index-aligned.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;

using Android.Content;
using Android.Views;
using Android.Widget;

using nornedex.General.Forms;

namespace App
{
/// <summary>
/// Field listing selectable items with removable rows
/// </summary>
public abstract class SelectableItemPanel : PickerFieldBase, System.IDisposable, IIdRegistry
{
  #region [] fields
  /// <summary>
  /// Header buttons created by BindHandler and BindSource. They stay null when unbound, and every
  /// layout step checks for that.
  /// </summary>
  protected ActionButton LeftItem;
  protected ActionButton RightItem;
  /// <summary>
  /// Location handed to the file or document picker when RightItem is clicked. BindSource sets it
  /// before the button exists.
  /// </summary>
  protected FileLocation boundSource;
  protected SecondaryNuggetLabel Label;

  /// <summary>
  /// Item buttons in the order Visit received them. Deletion relies on index i here matching index
  /// i in ItemIds.
  /// </summary>
  private Collection<ActionButton> m_itemDefinition;
  protected Collection<long> ItemIds;
  /// <summary>
  /// Holds the record id between the delete click and the dialog answer.
  /// </summary>
  private long pendingRecIDForDeletion;
  private MemoryStream fileStream;
  /// <summary>
  /// Maps item views to their record ids. It is created on the first SetTag.
  /// </summary>
  private Hashtable tags;
  protected LinearLayout Container;
  protected FileBrowserView Details;
  protected Collection<ViewRow> Children = new System.Collections.ObjectModel.Collection<ViewRow>();
  /// <summary>
  /// A value of -1 means no count is known.
  /// </summary>
  private int md_count = -1;
  #endregion

  #region [-- Constructor --]
  public SelectableItemPanel(ControlNode curContext, XmlElement definitionNode)
      : base(curContext, definitionNode, ViewHelpers.CreateLinearLayout(curContext), true)
  {
    // MainView is configured before Container is built, and both get the same tab setup.
    InitializeContainer();

    Container = new LinearLayout((Context)curContext.OwnerForm.Host);
    Container.Orientation = Orientation.Vertical;
    ViewHelpers.ConfigureTab(Container, parent.View);
  }

  public Collection<ActionButton> Items2 { get { return m_itemDefinition; } }

  /// <summary>
  /// Creates the list lazily, so callers always get a non-null collection. AddId appends directly,
  /// so the list must already exist.
  /// </summary>
  public Collection<long> GetIds()
  {
    if (ItemIds == null)
      ItemIds = new Collection<long>();
    return ItemIds;
  }

  public void AddId(long sID)
  {
    ItemIds.Add(sID);
  }

  /// <summary>
  /// Appends in call order, and that order sets the index used to delete an item.
  /// </summary>
  public void Visit(ActionButton itemDefinition)
  {
    if (m_itemDefinition == null)
      m_itemDefinition = new System.Collections.ObjectModel.Collection<ActionButton>();

    m_itemDefinition.Add(itemDefinition);
  }

  public void Clear()
  {
    // Records the item count before the lists are dropped, so GetValue can still report it when
    // per-form counts are enabled.
    UpdateCount();

    if (m_itemDefinition != null)
      for (int i = 0; i < m_itemDefinition.Count; i++)
        ViewHelpers.SetImageBitmapIfPresent(m_itemDefinition[i], null);

    ItemIds = null;
    m_itemDefinition = null;
  }

  protected void BindHandler(string mapping, System.EventHandler onTextChanged)
  {
    // With no handler given, the left button falls back to OnCloseClicked.
    if (onTextChanged == null)
      onTextChanged = new System.EventHandler(OnCloseClicked);
    this.LeftItem = ImageViewFactory.CreateImageView(Activity, MainView, mapping, onTextChanged, true);
  }

  protected void BindSource(string mapping, FileLocation source)
  {
    BindSource(mapping, source, new System.EventHandler(onSource_click));
  }

  /// <summary>
  /// Same as BindSource, but the button opens the document picker instead of the file picker.
  /// </summary>
  protected void BindSourceReverse(string mapping, FileLocation source)
  {
    BindSource(mapping, source, new System.EventHandler(onPicker_click));
  }

  protected void BindSource(string mapping, FileLocation source, EventHandler onTextChanged)
  {
    boundSource = source;
    if (onTextChanged == null)
      onTextChanged = new System.EventHandler(onSource_click);
    this.RightItem = ImageViewFactory.CreateImageView(Activity, MainView, mapping, onTextChanged, true);
  }

  private void onSource_click(object sender, EventArgs e)
  {
    StartFilePicker(this.MainView, this.boundSource);
  }

  private void onPicker_click(object sender, EventArgs e)
  {
    StartDocumentPicker(this.MainView, this.boundSource);
  }
  #endregion

  #region [-- Layout Methods --]

  /// <summary>
  /// Each button that is present gets weight 0.5, so the weight sum is 0.5 or 1.0. A single button
  /// therefore fills the whole row.
  /// </summary>
  protected void ConfigureLayout()
  {
    ((LinearLayout)this.MainView).Orientation = Orientation.Horizontal;

    ((View)((LinearLayout)this.MainView)).LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);

    Single weightsum = 0;

    if (this.LeftItem != null)
    {
      ((View)this.LeftItem).LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent,
                                                                             LinearLayout.LayoutParams.WrapContent, 0.5f);
      weightsum += 0.5f;
    }

    if (this.RightItem != null)
    {
      ((View)this.RightItem).LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent,
                                                                              LinearLayout.LayoutParams.WrapContent, 0.5f);
      weightsum += 0.5f;
    }

    ((LinearLayout)this.MainView).WeightSum = weightsum;
  }

  /// <summary>
  /// Stacks rows from the top, adding each row's height plus RowSpacing. For example, rows of 40
  /// and 60 with spacing 8 return 116.
  /// </summary>
  protected int MeasureItems(int width)
  {
    int top = 0;
    foreach (ViewRow row in Children)
    {
      row.DrawViews((HostViewBase)MainView, top);
      top += row.Height;
      top += App.Layout.RowSpacing;
    }
    return top;
  }

  /// <summary>
  /// Intentionally empty; positioning is done in LayoutViews.
  /// </summary>
  public override void LayoutItem(int left, int top)
  {
  }

  private void LayoutViews()
  {
    int width = MainView.Width;

    int leftWidth = LeftItem != null ? LeftItem.Width : 0;
    int rightWidth = RightItem != null ? RightItem.Width : 0;
    int viewsCombinedWidth = leftWidth + rightWidth;

    // The gap starts at the right button's width and shrinks by a quarter until everything fits.
    // For width 300, two 80-wide buttons and a label, the gap goes 80, 60, 45, 33, 24, because 240
    // + 2 × 24 = 288 fits.
    int gap = rightWidth;
    int count = 1;
    if (Label != null)
    {
      // The label reserves another rightWidth, matching the minimum width it gets below.
      viewsCombinedWidth += rightWidth;
      count++;
    }

    while (gap > 0 && width < viewsCombinedWidth + count * gap)
    {
      gap = gap * 3 / 4;
    }

    // Splits the leftover space to centre the row. In the example above, (300 − 240 − 48) / 2 = 6.
    int buffer = ((width - viewsCombinedWidth - count * gap) / 2);

    ViewHelpers.SetPosition(LeftItem, buffer, 0);

    // RightItem follows LeftItem plus the gap, or starts at the buffer when there is no left
    // button.
    int gap_label = LeftItem != null ? LeftItem.Right + gap : buffer;

    ViewHelpers.SetPosition(RightItem, gap_label, 0);

    if (Label != null)
    {
      // Minimum label height is the measured text height plus scaled padding on both sides. The
      // label is then centred vertically.
      ViewHelpers.SetMinimumHeight(Label, (int)Annotation.TextMeasurer.MeasureViewInActivity((Android.App.Activity)OwnerForm.Host, Label, ViewHelpers.GetViewText(Label)).Height +
                                          ScaleWidth(2 * App.Layout.TextPadding));
      ViewHelpers.SetMinimumWidth(Label, rightWidth);

      int labelLeft = 0;
      if (RightItem != null)
        labelLeft = RightItem.Right;
      else if (LeftItem != null)
        labelLeft = LeftItem.Right;

      ViewHelpers.SetPosition(Label, labelLeft + gap, (MainView.Height - Label.Height) / 2);
    }

    // Bottom edge of the header row, taken from whichever button exists, or 0 if there is none.
    int bottomTopPart = 0;

    if (this.LeftItem != null)
      bottomTopPart = LeftItem.Bottom;
    else if (this.RightItem != null)
    {
      bottomTopPart = this.RightItem.Bottom;
    }

    int layoutTotalHeight = bottomTopPart + ScaleHeight(App.Layout.RowSpacing);

    if (this.m_itemDefinition != null)
    {
      if (this.m_itemDefinition.Count > 0)
      {
        // Items are gridded below the header, and the view's minimum height extends to the last
        // item's bottom.
        ArrangeInGrid(this.m_itemDefinition, width, 1, layoutTotalHeight, false);

        ViewHelpers.SetMinimumHeight(this.MainView, this.m_itemDefinition[this.m_itemDefinition.Count - 1].Bottom);

        return;
      }
    }

    // With no items, the height covers just the header and one row spacing.
    ViewHelpers.SetMinimumHeight(this.MainView, layoutTotalHeight);
  }

  public override int Width
  {
    get { return this.MainView.Bottom; }
  }

  #endregion

  #region [-- remove item functions --]
  public override void OnBindComplete()
  {
    // Items are released before the base class finishes binding.
    ReleaseItems();
    base.OnBindComplete();
  }

  /// <summary>
  /// Clears each item's image, detaches it from its parent, and drops both parallel lists.
  /// </summary>
  private void ReleaseItems()
  {
    if (m_itemDefinition != null)
    {
      foreach (ActionButton item in m_itemDefinition)
      {
        ImageViewFactory.LoadImageInto(Activity, item, null);
        ViewHelpers.RemoveFromParent(item);
      }
      m_itemDefinition = null;
    }
    ItemIds = null;
  }

  private void onDeleteRow_click(object sender, EventArgs e)
  {
    ActionButton onsRow = sender as ActionButton;
    if (onsRow != null)
    {
      // Acts only on ActionButton senders that carry a tag. The tag is cast to long as the record
      // id.
      if (GetTag(onsRow) != null)
      {
        this.pendingRecIDForDeletion = (long)GetTag(onsRow);
        ConfiguredApplication.ShowMessage(ConfiguredApplication.Instance.GetResourceString(2131427426),
                                          Activity.Title,
                                          DialogTheme.OkCancel,
                                          DialogKind.Warning,
                                          DialogOptions.Modal,
                                          new System.EventHandler<DialogClickEventArgs>(This_DialogClickEvent));
      }
    }
  }

  private void This_DialogClickEvent(object sender, DialogClickEventArgs e)
  {
    // Only the positive button deletes; cancel leaves everything unchanged.
    if (e.Which == (int)DialogButtonType.Positive)
    {
      Application.Store.ConfigStore.DeleteCachedFile(pendingRecIDForDeletion);

      // The id's position in ItemIds selects the matching view in m_itemDefinition, so both lists
      // shrink at the same index.
      int indexOfDeleted = ItemIds.IndexOf(pendingRecIDForDeletion);

      ViewHelpers.RemoveFromParent(m_itemDefinition[indexOfDeleted]);
      m_itemDefinition.RemoveAt(indexOfDeleted);
      ItemIds.RemoveAt(indexOfDeleted);

      // Both views are re-laid out and redrawn so the removed row disappears before the reload.
      MainView.RequestLayout();
      Container.RequestLayout();

      MainView.Invalidate();
      Container.Invalidate();

      Reload();

      ConfiguredApplication.ShowMessage(ConfiguredApplication.Instance.GetResourceString(2131427519));
    }
  }

  /// <summary>
  /// Returns null when no tag has been set yet.
  /// </summary>
  public object GetTag(View view)
  {
    if (this.tags != null)
    {
      return this.tags[view];
    }
    return null;
  }

  /// <summary>
  /// Creates the table on first use, then stores or replaces the view's entry.
  /// </summary>
  private void SetTag(View view, object viewTag)
  {
    if (this.tags == null)
    {
      this.tags = new Hashtable();
    }
    ConfiguredApplication.Instance.ReplaceEntry(this.tags, view, viewTag);
  }
  #endregion

  /// <summary>
  /// Counts the matching child nodes and returns 0 for a null element.
  /// </summary>
  public static int CountChildNodes(XmlElement repeatingElement)
  {
    if (repeatingElement != null)
    {
      return repeatingElement.SelectNodes(StringDecoder.DecodeString(63472)).Count;
    }
    return 0;
  }

  public void InitializeContainer()
  {
    ViewHelpers.ConfigureTab(MainView, parent.View);
  }

  public override void SetValue(XmlElement element)
  {
    // Reads one attribute and passes it to the string overload.
    string value = element.GetAttribute(StringDecoder.DecodeString(3100));
    SetValue(value);
  }

  /// <summary>
  /// An empty value is ignored. When per-form counts are disabled, pages load instead. Otherwise
  /// the value is parsed into md_count, and an unparsable value leaves it at 0.
  /// </summary>
  public override void SetValue(string value)
  {
    if (value != "")
    {
      if (!ConfiguredApplication.Instance.IsRecordsCountPerFormEnabled)
      {
        LoadPages();
        return;
      }
      int.TryParse(value, out md_count);
    }
  }

  private void LoadPages()
  {
    // Mode 1 is the default and gives one thumbnail width. Modes 2 and 3 multiply it, and mode 4
    // uses the screen width minus 10. For example, width 100 with scale 1.5 in mode 3 gives 450.
    int thumbnailMode = GetIntAttribute(StringDecoder.DecodeString(132584), 1);
    float thumbnailWidth = ImageViewFactory.DefaultThumbnailWidth;
    int itemWidth = -1;
    switch (thumbnailMode)
    {
      case 2:
        itemWidth = (int)(thumbnailWidth * 2f * Activity.DisplayScale);
        break;
      case 3:
        itemWidth = (int)(thumbnailWidth * 3f * Activity.DisplayScale);
        break;
      case 4:
        itemWidth = ViewHelpers.GetWidth(Activity) - 10;
        break;
      default:
        itemWidth = (int)(thumbnailWidth * Activity.DisplayScale);
        break;
    }

    string shortFileName = null;
    // A short file name is only looked up when there is no Layout and the activity is a
    // TabbedActivity2.
    if (Layout == null)
    {
      if (Activity is TabbedActivity2)
        shortFileName = ConfiguredApplication.Instance.GetInvokingShortFileName();
    }

    ViewHelpers.LogInfo(StringDecoder.DecodeString(132611) + Name +
                        StringDecoder.DecodeString(5396) + CountPreviousSiblings().ToString() +
                        StringDecoder.DecodeString(132658) + thumbnailMode.ToString() +
                        StringDecoder.DecodeString(132699) + itemWidth.ToString());

    // With a Layout, its context id and this field's sibling position identify the pages.
    // Otherwise the invoking result, nugget and repeat-list values from the application are used.
    if (Layout != null)
    {
      PageListBuilder.LoadPages(this, Layout.ContextId, Name, CountPreviousSiblings(), new System.EventHandler(onDeleteRow_click),
                                new ControlValueHandler(SetTag), MainView, Container, Root.Level, itemWidth, null);
      return;
    }

    Guid resultGuid = ConfiguredApplication.Instance.GetInvokingResultGuid();
    string nuggetName = ConfiguredApplication.Instance.GetInvokingNuggetUniqueName();
    int nuggetInstance = ConfiguredApplication.Instance.GetInvokingNuggetInstanceNum();
    int repeatListItemId = ConfiguredApplication.Instance.GetInvokingPageRepeatListItemId();
    PageListBuilder.LoadPages(this, resultGuid, nuggetName, nuggetInstance, new System.EventHandler(onDeleteRow_click),
                              new ControlValueHandler(SetTag), MainView, Container, repeatListItemId, itemWidth, shortFileName);
  }

  /// <summary>
  /// Pages are reloaded first, then positioned, then rebound.
  /// </summary>
  private void Reload()
  {
    LoadPages();
    LayoutViews();
    Rebind();
  }

  /// <summary>
  /// The live item count takes priority. The stored count is used only when per-form counts are
  /// enabled and a count is known; otherwise this returns null.
  /// </summary>
  public override string GetValue()
  {
    if (this.m_itemDefinition != null)
    {
      return this.m_itemDefinition.Count.ToString();
    }
    if (ConfiguredApplication.Instance.IsRecordsCountPerFormEnabled && md_count != -1)
    {
      return md_count.ToString();
    }
    return null;
  }

  public static string[] GetChildNode(XmlElement target, XmlElement node, int nOfItems)
  {
    XmlElement parent = (XmlElement)node.SelectNodes(StringDecoder.DecodeString(63472))[nOfItems];

    return null;
  }

  /// <summary>
  /// Shows or hides the prefix, the header view and the item container together.
  /// </summary>
  public override void SetEnabledState(bool show)
  {
    if (PrefixView != null)
      ViewHelpers.SetViewVisible((View)PrefixView, show);
    ViewHelpers.SetViewVisible(this.MainView, show);
    ViewHelpers.SetViewVisible(this.Container, show);
  }

  internal void RefreshInternal()
  {
    Reload();
  }

  public void Dispose()
  {
    // Disposing releases the item views and both lists.
    ReleaseItems();
  }

  internal void UpdateCount()
  {
    // Mirrors the current item count, or -1 when there are no items.
    md_count = m_itemDefinition == null ? -1 : m_itemDefinition.Count;
  }
}
}
