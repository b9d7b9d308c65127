/*
 * Builds a horizontal Android row that edits one value of a form node. The row holds either an
 * editable text box or, in secondary label mode, a label, plus optional link, search and camera
 * icons and a link label, all chosen from the node's attributes in SetCard. Typing runs
 * OnValueTextChanged, which tries to select a matching combo box entry, can start a search through
 * SearchForMatches, and swaps the link icon when the match state changes. The camera path opens an
 * overlay scan and passes the result to ProcessResult, which records new choices, highlights
 * matching rows of a tracked option group and writes the label. The isUpdating flag keeps text set
 * by the code from re-entering the matching logic, and pendingGuid is a one-shot hint used by the
 * next SelectChoice.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;

using nornedex.Android.UI;
using nornedex.General.Forms;
using App.Configuration;
using Storage;

namespace App
{
  /// <summary>
  /// Nothing is built in the constructors; SetCard must be called before the row shows anything.
  /// </summary>
  public class ParameterEditorView : LinearLayout
  {
    /// <summary>
    /// Created by SetCard only when useSecondaryLabel is false; in the other mode secondaryLabel
    /// holds the value instead.
    /// </summary>
    private TextBox valueTextBox;
    private SecondaryNuggetLabel secondaryLabel;
    private LinkLabel linkLabel;
    private ActionButton linkIcon;
    /// <summary>
    /// Set by SetCard and by the DataHost setter; most methods cast it to a specific control type
    /// without checking.
    /// </summary>
    private TabNode node;
    /// <summary>
    /// Guards OnSizeAllocated against running again while it is already laying out.
    /// </summary>
    private bool isLayingOut;
    /// <summary>
    /// While true, OnValueTextChanged does nothing, so text or selection changes made by ApplyText
    /// and SearchForMatches are not matched again.
    /// </summary>
    private bool isUpdating;
    /// <summary>
    /// Last state passed to SetLinkState; OnValueTextChanged compares against it so ValueChanged
    /// fires only when the match state flips.
    /// </summary>
    private bool isLinked;
    /// <summary>
    /// When true, text is matched and searched as typed; when false, a fixed substring is removed
    /// from it before searching.
    /// </summary>
    private bool keepLinkMarkup;
    /// <summary>
    /// Fixed at construction; it selects which of the two value views exists.
    /// </summary>
    private bool useSecondaryLabel;
    private ActionButton searchIcon;
    private ActionButton cameraIcon;
    /// <summary>
    /// Field looked up by name from an attribute in SetCard; its rows are what scans are matched
    /// against.
    /// </summary>
    private TabNode trackedNode;
    /// <summary>
    /// Created only when the camera attribute is set, together with cameraIcon.
    /// </summary>
    private OverlayDialog overlay;

    /// <summary>
    /// -1 turns off searching while typing; it gets another value only when SetCard creates the
    /// search icon.
    /// </summary>
    int minSearchLength = -1;
    /// <summary>
    /// Entries collected from scan results; ProcessResult adds one only when no entry with the same
    /// Name is already present.
    /// </summary>
    List<ChildEntry> choices = new List<ChildEntry>();
    /// <summary>
    /// Index of the tracked group's column whose header matched; -1 means none matched and scan
    /// values are not checked against the group.
    /// </summary>
    int trackedColumn = -1;
    /// <summary>
    /// Guid.Empty means there is no hint; SelectChoice resets it to Guid.Empty after every call.
    /// </summary>
    Guid pendingGuid = Guid.Empty;

    /// <summary>
    /// Leaves useSecondaryLabel false, so this constructor always gives the text box mode.
    /// </summary>
    public ParameterEditorView(Context context) : base(context) { }
    public ParameterEditorView(Context context, bool secondaryLabel) : base(context)
    {
      this.useSecondaryLabel = secondaryLabel;
    }

    public nornedex.Android.UI.TextBox ValueTextBox
    {
      get { return this.valueTextBox; }
    }

    public nornedex.General.Forms.SecondaryNuggetLabel SecondaryLabel
    {
      get { return this.secondaryLabel; }
      set { this.secondaryLabel = value; }
    }

    /// <summary>
    /// Raised when the link state flips and after a combo box item is chosen.
    /// </summary>
    public event EventHandler ValueChanged;

    public List<ChildEntry> Choices
    {
      get { return this.choices; }
      set { this.choices = value; }
    }

    /// <summary>
    /// Lets the node's link attribute decide whether the link icon is hidden.
    /// </summary>
    public void SetCard(TabNode node)
    {
      SetCard(node, false);
    }

    /// <summary>
    /// Builds the child views from the node's attributes. Must run before Text, LayoutChildren or
    /// ContentHeight are used, because those read valueTextBox or secondaryLabel without null
    /// checks. In secondary label mode valueTextBox stays null, and the link branch below leaves
    /// it unstyled.
    /// </summary>
    public void SetCard(TabNode node, bool hideLinkIcon)
    {
      // Stored first because every later step reads this.node.
      this.node = node;
      keepLinkMarkup = node.GetBoolAttribute(StringDecoder.DecodeString(94820), false);
      bool hasLink = false;

      // Exactly one of the two value views is created here, and the rest of the class picks
      // between them with useSecondaryLabel.
      if (this.useSecondaryLabel)
      {
        secondaryLabel = ViewHelpers.CreateSecondaryLabel(node, AlertLevel.Severe);
        ViewHelpers.ConfigureTab(secondaryLabel, this);
      }
      else
      {
        valueTextBox = ViewHelpers.InflateTextBox(node.Activity);
        if (this.node.GetBoolAttribute(StringDecoder.DecodeString(94853), false))
        {
          ViewHelpers.SetUppercaseFilter(valueTextBox, true);
        }
        ViewHelpers.ConfigureTab(valueTextBox, this);
        // Every text edit in the box goes to OnValueTextChanged.
        ViewHelpers.BindTextChanged(valueTextBox, this.OnValueTextChanged);
      }

      if (null != this.node)
      {
        // A non-empty link attribute turns the value into a bold, disabled display: the link icon
        // is forced hidden and hasLink stops the search icon from being created below.
        if (false == string.IsNullOrEmpty(this.node.ReadAttribute(StringDecoder.DecodeString(94874), "")))
        {
          hideLinkIcon = true;
          hasLink = true;
          ViewHelpers.DisableViewTree2(valueTextBox);
          ViewHelpers.ClearViewLayout(valueTextBox);
          valueTextBox?.SetTypeface(Typeface.DefaultBold, TypefaceStyle.Bold);

          // The link label appears only when this integer attribute is above 0; OnLinkLabelClick
          // passes the same attribute to InvokeEdit.
          if (this.node.GetIntAttribute(StringDecoder.DecodeString(94905), -1) > 0)
          {
            linkLabel = ViewHelpers.InflateLinkLabel(node.Activity);
            ViewHelpers.ConfigureTab(linkLabel, this);
            ViewHelpers.SetViewText(linkLabel, StringDecoder.DecodeString(94930));
            linkLabel.Gravity = GravityFlags.Center;
            linkLabel.SetPadding(20, 2, 20, 2);
            linkLabel.Click += this.OnLinkLabelClick;
          }
        }
      }

      // Clicking the link icon runs OnValueTextChanged, which matches the current text again.
      if (false == hideLinkIcon)
      {
        linkIcon = ImageViewFactory.CreateImageView(this.node.Activity, this, StringDecoder.DecodeString(94939), this.OnValueTextChanged, true);
      }

      // Without this branch minSearchLength stays -1, so typing never starts a search.
      if (XmlHelper.GetBoolAttribute(node.Element, StringDecoder.DecodeString(94958), false) && false == hasLink)
      {
        minSearchLength = XmlHelper.GetIntAttribute(node.Element, StringDecoder.DecodeString(94987), -1);
        searchIcon = ImageViewFactory.CreateImageView(this.node.Activity, this, StringDecoder.DecodeString(95000), this.OnSearchRequested, true);
      }

      // The node's LoadHandler is pointed at ScanWithCameraAsync, so the node can start the same
      // scan as the camera icon; the cast requires the node to be a PickerFieldBase.
      if (XmlHelper.GetBoolAttribute(node.Element, StringDecoder.DecodeString(95015), false))
      {
        this.overlay = new OverlayDialog(this.Context);
        this.cameraIcon = ImageViewFactory.CreateImageView(this.node.Activity, this, StringDecoder.DecodeString(95042), null, true);
        ViewHelpers.SetClickableBackground(this.cameraIcon);
        ((PickerFieldBase)this.node).LoadHandler = new PickerFieldBase.AsyncLoadHandler(this.ScanWithCameraAsync);
        ViewHelpers.LogInfo(StringDecoder.DecodeString(95065));
        this.cameraIcon.Click += this.OnCameraButtonClick;

        if (false == useSecondaryLabel)
        {
          // Can rewrite the count attribute from the preceding option group before it is read on
          // the next line.
          UpdateTrackedCount();

          int value1 = XmlHelper.GetIntAttribute(this.node.Element, StringDecoder.DecodeString(95084), 1);
          int value2 = null != Choices && Choices.Count > 0 ? Choices.Count - 1 : 0;
          // Minimum lines are the count attribute minus one less than the number of choices; for
          // example a count of 3 and 2 choices give 3 - 1 = 2, and with no choices the count is
          // used unchanged (default 1).
          int items = value1 - value2;
          ViewHelpers.ApplyMinLines(valueTextBox, items);
        }
      }

      if (XmlHelper.ReadAttribute(node.Element, StringDecoder.DecodeString(95101), "") != "")
      {
        // The attribute is split into a field name, used to find trackedNode, and a column header
        // text, matched below.
        string[] triggerKeyValue = XmlHelper.ReadAttribute(node.Element, StringDecoder.DecodeString(95101), "").Split(StringDecoder.DecodeString(4050), StringSplitOptions.None);
        this.trackedNode = this.node.Activity.FindField(triggerKeyValue[0]);
        if (this.trackedNode is OptionGroupControl)
        {
          // Scans columns 0 to ColumnCount - 1 and keeps the first whose header attribute, after
          // line-break conversion, equals the second part; trackedColumn stays -1 if none does.
          for (int n = 0; n < ((OptionGroupControl)this.trackedNode).ColumnCount; n++)
          {
            if (ViewHelpers.ConvertLineBreaks(this.trackedNode.GetAttributeText(StringDecoder.DecodeString(64757) + n.ToString(), "")) == triggerKeyValue[1])
            {
              this.trackedColumn = n;
              break;
            }
          }
        }
      }

      // Sizes the row to the current heights of the value view and link icon, as ContentHeight
      // computes them.
      ViewHelpers.SetSize(this, this.Width, ContentHeight);

      this.Orientation = Orientation.Horizontal;
      this.SetGravity(GravityFlags.CenterVertical);

      // With a camera icon the label takes a 0.8 weight share next to it; without one it fills the
      // width, and its text auto-sizes uniformly in both cases.
      if (this.useSecondaryLabel)
      {
        if (null != this.cameraIcon)
        {
          this.secondaryLabel.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 0.8f);
        }
        else
        {
          this.secondaryLabel.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.WrapContent);
        }

        Android.Support.V4.Widget.TextViewCompat.SetAutoSizeTextTypeWithDefaults(this.secondaryLabel, Android.Support.V4.Widget.TextViewCompat.AutoSizeTextTypeUniform);
      }
      else
      {
        // Width 0 with weight 1, together with WeightSum 1 below, lets the text box take all space
        // left over by the wrap-content icons.
        this.valueTextBox.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);
      }

      if (null != this.linkIcon)
      {
        this.linkIcon.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
      }

      if (null != this.linkLabel)
      {
        this.linkLabel.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
      }

      if (null != this.searchIcon)
      {
        this.searchIcon.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
      }

      if (null != this.cameraIcon)
      {
        this.cameraIcon.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
      }

      this.LayoutParameters = new Android.Views.ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
      if (this.useSecondaryLabel == false)
      {
        this.WeightSum = 1;
      }
    }

    /// <summary>
    /// Publishes the selected entry to the store and opens the combo box editor; nothing happens
    /// when the node has no combo box.
    /// </summary>
    private void OnLinkLabelClick(object sender, EventArgs e)
    {
      ViewHelpers.LogInfo(StringDecoder.DecodeString(95142));

      ComboBoxEx comboBoxEx = ((ComboOptionControl)this.node).GetComboBox();
      if (null != comboBoxEx)
      {
        object selectedItem = comboBoxEx.SelectedItem;
        string val = "";
        ItemRecord2 record = null;
        // A ConfigEntry's record is looked up by Id and a ChildEntry's by GUID; for any other item
        // the name and XML stay empty strings.
        if (selectedItem is ConfigEntry)
        {
          var helper = (ConfigEntry)selectedItem;
          val = helper.Name;
          record = nornedex.General.Forms.ConfiguredApplication.Instance.Store.FindRecordById(helper.Id);
        }
        else if (selectedItem is ChildEntry)
        {
          var helper = (ChildEntry)selectedItem;
          val = helper.Name;
          record = nornedex.General.Forms.ConfiguredApplication.Instance.Store.FindRecordByGuid(helper.Id);
        }

        // These are the same store keys SearchForMatches fills, so the editor opened next can read
        // the chosen value, its record XML and the template source id.
        nornedex.General.Forms.ConfiguredApplication.theApp.Store.SetValue(nornedex.General.Forms.ConfiguredApplication.theApp.EndpointBase, val);
        nornedex.General.Forms.ConfiguredApplication.theApp.Store.SetValue(nornedex.General.Forms.ConfiguredApplication.theApp.EndpointVersion, null != record && null != record.Document ? record.Document.OuterXml : "");
        if (null != this.node.Template)
        {
          nornedex.General.Forms.ConfiguredApplication.theApp.Store.SetIntValue(nornedex.General.Forms.ConfiguredApplication.theApp.EndpointPath, this.node.Template.SourceId);
        }

        // Passes -200 and the same integer attribute that enabled the link label.
        comboBoxEx.InvokeEdit(-200, this.node.GetIntAttribute(StringDecoder.DecodeString(94905), -1));
        this.isUpdating = false;
      }
    }

    /// <summary>
    /// Removes the bitmaps from the link and search icons; the camera icon keeps its image.
    /// </summary>
    internal void ClearIcons()
    {
      if (null != this.linkIcon)
      {
        ViewHelpers.SetImageBitmapIfPresent(this.linkIcon, null);
      }

      if (null != this.searchIcon)
      {
        ViewHelpers.SetImageBitmapIfPresent(this.searchIcon, null);
      }
    }

    private async Task<bool> ValidateAsync()
    {
      return false;
    }

    private async Task<Annotation.ScanStore> ScanWithCameraAsync()
    {
      ViewHelpers.LogInfo(StringDecoder.DecodeString(204682));

      // The node cast here is the one SetCard set up with this method as its LoadHandler.
      PickerFieldBase wfc = node as PickerFieldBase;

      // When the checked permission is denied, no scan runs: either a rationale dialog is shown,
      // whose click goes to the node's handler, or that handler is called directly with button -1,
      // and null is returned in both cases.
      if (ContextCompat.CheckSelfPermission(node.Activity, StringDecoder.DecodeString(167287)) == Permission.Denied)
      {
        nornedex.General.Forms.ConfiguredApplication.Instance.SetInvokingNuggetSource(wfc);
        if (Android.Support.V4.App.ActivityCompat.ShouldShowRequestPermissionRationale(this.node.Activity, StringDecoder.DecodeString(167287)))
        {
          DialogHandle accessScanner = nornedex.General.Forms.ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(204713), StringDecoder.DecodeString(115319), new EventHandler<DialogClickEventArgs>(wfc.OnPermissionRationaleClicked));
          return null;
        }

        ViewHelpers.LogInfo(StringDecoder.DecodeString(204820));
        wfc.OnPermissionRationaleClicked(null, new DialogClickEventArgs(-1));
        return null;
      }

      ViewHelpers.LogInfo(StringDecoder.DecodeString(204891));
      ((OverlayOptions)this.overlay).UseCustomOverlay = false;
      ((OverlayOptions)this.overlay).TopText = StringDecoder.DecodeString(204954);
      ((OverlayOptions)this.overlay).BottomText = StringDecoder.DecodeString(205061);
      // Refreshes the count attribute from the preceding option group so the value read below is
      // current.
      UpdateTrackedCount();

      int ww = XmlHelper.GetIntAttribute(wfc.Element, StringDecoder.DecodeString(95084), 1);
      int hh = null != this.Choices && this.Choices.Count > 0 ? this.Choices.Count - 1 : 0;
      // Same arithmetic as in SetCard: a count of 4 with 3 choices gives 4 - 2 = 2, which is the
      // first argument of the scan.
      ww = ww - hh;
      Annotation.ScanStore presetResult = null;
      // When a cache key attribute is set and the cache holds text for it, that text becomes a
      // preset result handed to the scan.
      string cacheKey = XmlHelper.ReadAttribute(wfc.Element, StringDecoder.DecodeString(178716), null);
      if (false == string.IsNullOrEmpty(cacheKey))
      {
        string cached = nornedex.General.Forms.ConfiguredApplication.Instance.ReadCache(cacheKey, -1);
        if (false == string.IsNullOrEmpty(cached))
        {
          presetResult = new Annotation.ScanStore(cached);
        }
      }

      bool scanFlag = XmlHelper.GetBoolAttribute(wfc.Element, StringDecoder.DecodeString(205148), false);
      // The current text of whichever value view exists is handed to the scan as its starting
      // value.
      string value = ""; View oldcontrol = null != this.valueTextBox ? this.valueTextBox : (View)this.secondaryLabel;
      ViewHelpers.LogInfo(StringDecoder.DecodeString(205171) + oldcontrol);
      if (null != oldcontrol)
      {
        ViewHelpers.LogInfo(StringDecoder.DecodeString(205218) + ViewHelpers.GetViewText(oldcontrol));
        value = ViewHelpers.GetViewText(oldcontrol);
      }

      ViewHelpers.LogInfo(StringDecoder.DecodeString(205247));
      // The values of the tracked column are passed along so the overlay can compare against them.
      Annotation.ScanStore result = await this.overlay.ScanAsync(ww, presetResult, scanFlag, value, this.GetSearchValues());

      // A null result, as from a cancelled scan, is handled by ProcessResult and then returned to
      // the caller unchanged.
      this.ProcessResult(result);
      return result;
    }

    /// <summary>
    /// Copies a total from the option group just before this node into the count attribute read by
    /// SetCard and ScanWithCameraAsync.
    /// </summary>
    void UpdateTrackedCount()
    {
      var data = this.node.Parent;
      int iPos = data.Children.IndexOf(this.node);
      // Only nodes at index 2 or later look back; for example, at index 3 the sibling at index 2
      // is used, and if its total is 5 the attribute becomes "5".
      if (iPos > 1)
      {
        var trackedControl = data.Children[iPos - 1] as OptionGroupControl;
        if (null != trackedControl)
        {
          int ww = trackedControl.GetIntTotal(StringDecoder.DecodeString(95167));
          this.node.Element.SetAttribute(StringDecoder.DecodeString(95084), ww.ToString());
        }
      }
    }

    /// <summary>
    /// Same body as OnComboItemChosen. SearchForMatches adds this as the CreateNewHandler once,
    /// taking an earlier subscription off first. ValueChanged is called without a null check.
    /// </summary>
    public void OnComboItemSelected(object sender, EventArgs e)
    {
      // Text is applied only when the combo box has a selection, the sender is a ComboBoxEx and
      // the item is a ChildEntry; the steps after this block run in every case.
      if (((IComboHost)this.node).GetComboBox().SelectedIndex >= 0)
      {
        ComboBoxEx comboBoxEx = sender as ComboBoxEx;
        if (null != comboBoxEx)
        {
          object selectedItem = comboBoxEx.SelectedItem;
          if (selectedItem is ChildEntry)
          {
            string id = ((ChildEntry)selectedItem).Name;
            this.ApplyText(id);
          }
        }
      }

      this.isUpdating = false;
      // With isUpdating cleared, matching runs again on the applied text, which updates the link
      // state.
      this.OnValueTextChanged(null, null);
      ValueChanged(null, null);
      nornedex.General.Forms.ConfiguredApplication.Instance.ResetInvokingState();
    }

    void OnSearchRequested(object sender, EventArgs e)
    {
      // Searches the text box contents directly, without the minimum-length check used while
      // typing.
      string val = ViewHelpers.GetViewText(this.valueTextBox);
      string value = this.keepLinkMarkup ? val : val.Replace(StringDecoder.DecodeString(5396), "");
      this.SearchForMatches(value);
    }

    /// <summary>
    /// Runs the same search as the search icon, not OnValueTextChanged.
    /// </summary>
    public void RaiseTextChanged()
    {
      this.OnSearchRequested(null, EventArgs.Empty);
    }

    void OnValueTextChanged(object sender, EventArgs e)
    {
      // Text set by ApplyText or changes made during SearchForMatches arrive here with isUpdating
      // true and are ignored.
      if (false == isUpdating)
      {
        ComboBoxEx comboBoxEx = null;

        // Only these two node types supply a combo box; for any other node the method does
        // nothing.
        if (node is ComboOptionControl)
        {
          comboBoxEx = ((ComboOptionControl)this.node).GetComboBox();
        }
        else if (node is ComboBoxPreference)
        {
          comboBoxEx = ((ComboBoxPreference)this.node).GetComboBox();
        }

        if (null != comboBoxEx)
        {
          string val = this.useSecondaryLabel ? ViewHelpers.GetViewText(this.secondaryLabel) : ViewHelpers.GetViewText(this.valueTextBox);
          // SelectChoice also sets the combo box index (to -1 when nothing matches) and uses up
          // any pending GUID; keepLinkMarkup is passed as its exact-match flag.
          bool bFound = SelectChoice(comboBoxEx, val, this.keepLinkMarkup);

          if (false == bFound)
          {
            // A search starts only when a minimum length is set and the cleaned text reaches it;
            // with a minimum of 3, "ab" does not search and "abc" does.
            if (-1 != this.minSearchLength)
            {
              string searchText = this.keepLinkMarkup ? val : val.Replace(StringDecoder.DecodeString(5396), "");
              if (searchText.Length >= this.minSearchLength)
              {
                this.SearchForMatches(searchText);
              }
            }
          }

          // ValueChanged fires on transitions between matched and unmatched, not on every
          // keystroke.
          if (bFound != this.isLinked)
          {
            SetLinkState(bFound);
            if (null != ValueChanged)
            {
              ValueChanged(null, null);
            }
          }
        }
      }
    }

    public void OnComboItemChosen(object sender, EventArgs e)
    {
      // Differs from OnComboItemSelected only in casting the node to ComboOptionControl instead of
      // IComboHost.
      if (((ComboOptionControl)this.node).GetComboBox().SelectedIndex >= 0)
      {
        ComboBoxEx comboBoxEx = sender as ComboBoxEx;
        if (null != comboBoxEx)
        {
          object selectedItem = comboBoxEx.SelectedItem;
          if (selectedItem is ChildEntry)
          {
            string id = ((ChildEntry)selectedItem).Name;
            this.ApplyText(id);
          }
        }
      }

      this.isUpdating = false;
      this.OnValueTextChanged(null, null);
      ValueChanged(null, null);
      nornedex.General.Forms.ConfiguredApplication.Instance.ResetInvokingState();
    }

    /// <summary>
    /// returns the texts of the tracked column of the linked option group
    /// </summary>
    private List<string> GetSearchValues()
    {
      var searchValues = new List<string>();

      // Without a matched column or a tracked option group, the list stays empty.
      if (this.trackedColumn > -1 && this.trackedNode is OptionGroupControl)
      {
        foreach (var n in ((OptionGroupControl)this.trackedNode).Rows)
        {
          // Cells that are null, or whose text is null, add nothing.
          if (null != n.Cells[this.trackedColumn])
          {
            if (null != ViewHelpers.GetViewText(n.Cells[this.trackedColumn]))
              searchValues.Add(ViewHelpers.GetViewText(n.Cells[this.trackedColumn]));
          }
        }
      }

      return searchValues;
    }

    private void SearchForMatches(string searchText)
    {
      ViewHelpers.LogInfo(StringDecoder.DecodeString(95174) + searchText);

      ComboBoxEx comboBoxEx = ((IComboHost)this.node).GetComboBox();
      // Removing before adding keeps exactly one subscription however many searches run.
      comboBoxEx.CreateNewHandler -= this.OnComboItemSelected;
      comboBoxEx.CreateNewHandler += this.OnComboItemSelected;
      // Puts the search text on the store's endpoint keys, clears the version and sets the
      // template source id, the same keys OnLinkLabelClick fills.
      nornedex.General.Forms.ConfiguredApplication.theApp.Store.SetValue(nornedex.General.Forms.ConfiguredApplication.theApp.EndpointBase, searchText);
      nornedex.General.Forms.ConfiguredApplication.theApp.Store.SetValue(nornedex.General.Forms.ConfiguredApplication.theApp.EndpointVersion, "");

      if (null != this.node.Template)
      {
        nornedex.General.Forms.ConfiguredApplication.theApp.Store.SetIntValue(nornedex.General.Forms.ConfiguredApplication.theApp.EndpointPath, this.node.Template.SourceId);
      }

      // Set so the selection change and forced event below do not re-enter OnValueTextChanged.
      this.isUpdating = true;
      ViewHelpers.LogInfo(StringDecoder.DecodeString(95195));
      // Selects the item matching a resource string by name, then forces the index-changed event
      // so the combo box acts on that selection.
      bool value = this.SelectChoice(comboBoxEx, nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427412), false);
      comboBoxEx.ForceIndexChangedEventForSomeReason();

      ViewHelpers.LogInfo(StringDecoder.DecodeString(95248));
      this.isUpdating = false;
    }

    public void SetPendingGuid(Guid guid)
    {
      this.pendingGuid = guid;
    }

    internal bool SelectChoice(ComboBoxEx comboBox, string text, bool exactMatch)
    {
      ViewHelpers.LogInfo(StringDecoder.DecodeString(95311) + text);
      int res = -1;
      // A pending GUID sends the lookup through IndexOfChoice; otherwise both modes look up the
      // text with ConfigEntry.FindIndex.
      if (this.pendingGuid != Guid.Empty)
      {
        res = IndexOfChoice(ViewHelpers.GetItems(comboBox), text, this.pendingGuid);
      }
      else if (exactMatch)
      {
        res = ConfigEntry.FindIndex(ViewHelpers.GetItems(comboBox), text);
      }
      else
      {
        res = ConfigEntry.FindIndex(ViewHelpers.GetItems(comboBox), text);
      }

      // reset
      this.pendingGuid = Guid.Empty;

      ViewHelpers.LogInfo(StringDecoder.DecodeString(95374) + res.ToString());
      // Assigned even when it is -1, so a failed match clears the current selection.
      comboBox.SelectedIndex = res;
      if (this.node != null)
      {
        // Tells the activity this row was clicked after every selection attempt.
        this.node.Activity.OnViewClicked(this, null);
      }
      // True only when some item matched.
      return (-1 != res);
    }

    void SetLinkState(bool linked)
    {
      // Chooses between two cached images by match state and records that state in isLinked.
      string imageResource = linked ? StringDecoder.DecodeString(92761) : StringDecoder.DecodeString(92742);
      Bitmap image = nornedex.General.Forms.ConfiguredApplication.Instance.LoadCachedImage(node.Activity, true, imageResource, true);
      ViewHelpers.SetImageBitmapIfPresent(linkIcon, image);
      this.isLinked = linked;
    }

    public ComboOptionControl DataHost
    {
      // Replacing the node lays the row out again right away.
      set { this.node = value; this.OnSizeAllocated(null); }
    }

    int ContentHeight
    {
      get
      {
        View firstview;
        if (false == useSecondaryLabel)
        {
          firstview = this.valueTextBox;
        }
        else
        {
          firstview = this.secondaryLabel;
        }


        // The taller of the value view and the link icon, or just the value view when there is no
        // link icon.
        return null != linkIcon ? Math.Max(firstview.Height, this.linkIcon.Height) : firstview.Height;
      }
    }

    protected void OnSizeAllocated(EventArgs e)
    {
      if (!isLayingOut)
      {
        isLayingOut = true;
        // Layout and minimum sizes are applied only in text box mode.
        if (null != this.valueTextBox)
        {
          this.LayoutChildren();
          ViewHelpers.SetMinimumHeight(this, this.ContentHeight);
          // Minimum width reaches the right edge of the rightmost control: the search icon if
          // present, else the link icon, else the text box.
          if (null == this.searchIcon)
          {
            if (null != linkIcon)
            {
              ViewHelpers.SetMinimumWidth(this, this.linkIcon.Right);
            }
            else
            {
              ViewHelpers.SetMinimumWidth(this, this.valueTextBox.Right);
            }
          }
          else
          {
            ViewHelpers.SetMinimumWidth(this, this.searchIcon.Right);
          }
        }
        isLayingOut = false;
      }
    }

    public string Text
    {
      get
      {
        // Reads from and writes to whichever value view the mode created.
        View withtext;
        if (false == useSecondaryLabel)
        {
          withtext = this.valueTextBox;
        }
        else
        {
          withtext = this.secondaryLabel;
        }

        return ViewHelpers.GetViewText(withtext);
      }
      set
      {
        View withtext;
        if (false == useSecondaryLabel)
        {
          withtext = this.valueTextBox;
        }
        else
        {
          withtext = this.secondaryLabel;
        }

        ViewHelpers.SetViewText(withtext, value);
      }
    }

    public void LayoutChildren()
    {
      View firstview;
      if (false == useSecondaryLabel)
      {
        firstview = this.valueTextBox;
      }
      else
      {
        firstview = this.secondaryLabel;
      }

      // Centres the value view vertically; for example a content height of 60 and a view height of
      // 40 give y = 10.
      ViewHelpers.SetPosition(firstview, 0, (this.ContentHeight - firstview.Height) / 2);
      if (null != this.linkIcon)
      {
        // Icons follow to the right, each one scaled margin after the previous one, and both are
        // centred using the link icon's height.
        ViewHelpers.SetPosition(this.linkIcon, firstview.Right + this.node.ScaleWidth(App.Layout.Margin), (this.ContentHeight - this.linkIcon.Height) / 2);
        ViewHelpers.SetPosition(this.searchIcon, this.linkIcon.Right + this.node.ScaleWidth(App.Layout.Margin), (this.ContentHeight - this.linkIcon.Height) / 2);
      }
    }

    /// <summary>
    /// Removes the bitmaps from the link and search icons, as ClearIcons does.
    /// </summary>
    internal void ResetIcons()
    {
      if (null != this.linkIcon)
      {
        ViewHelpers.SetImageBitmapIfPresent(this.linkIcon, null);
      }
      if (null != this.searchIcon)
      {
        ViewHelpers.SetImageBitmapIfPresent(this.searchIcon, null);
      }
    }

    internal void ApplyText(string newValue)
    {
      if (false == String.IsNullOrEmpty(newValue))
      {
        // A value that starts with a fixed prefix but is longer than that prefix is replaced by a
        // fixed text.
        if (newValue.StartsWith(StringDecoder.DecodeString(95447)) && newValue != StringDecoder.DecodeString(95447))
          newValue = StringDecoder.DecodeString(95456);
      }

      // isUpdating is raised around the assignment so OnValueTextChanged ignores this text.
      this.isUpdating = true;
      this.Text = newValue;
      this.isUpdating = false;
      // Any non-empty value shows the linked image, an empty one the unlinked image.
      this.SetLinkState(false == string.IsNullOrEmpty(newValue));
    }

    private bool ProcessResult(string s, bool newSearch)
    {
      // The parsed entry's GUID becomes the pending hint, so the next SelectChoice prefers the
      // item with that GUID.
      ChildEntry selectedItem = ViewHelpers.ParseTarget(s, null);
      this.SetPendingGuid(selectedItem.Id);

      if (null != this.trackedNode)
      {
        if (this.trackedColumn > -1 && this.trackedNode is OptionGroupControl)
        {
          // Returns early when the raw value already names a choice, so repeated scans add
          // nothing.
          foreach (var item in this.choices)
            if (item.Name == s)
              return false;

          // Finding the rows also highlights and updates them as a side effect; with no matching
          // row the value is not recorded.
          List<FieldRowPanel> submissions = this.FindMatchingViews(s);
          if (submissions.Count < 1)
          {
            return false;
          }

          if (false == string.IsNullOrEmpty(selectedItem.Name))
          {
            bool found = false;
            foreach (var item in this.Choices)
              if (item.Name == selectedItem.Name)
              {
                found = true;
                break;
              }


            // A new choice is added only when no choice has the same name, and the document is
            // saved when the node's context is an XmlDocumentActivity.
            if (!found)
            {
              this.choices.Add(selectedItem);
              if (this.node.Context is XmlDocumentActivity)
              {
                ((XmlDocumentActivity)this.node.Context).PersistDocument();
              }
            }
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Splits the scan text into values and processes each one. If any choices exist, the label
    /// becomes all choices joined; otherwise it is the raw scan text. The label is set on the UI
    /// thread, then the node is updated and its configuration saved. A null result, a cancelled
    /// scan, changes nothing.
    /// </summary>
    private void ProcessResult(Annotation.ScanStore result)
    {
      // The label starts as the raw scan text and is replaced below when choices exist.
      string label = "";
      if (null != result)
      {
        if (false == string.IsNullOrEmpty(result.Value))
        {
          label = result.Value;
        }
      }

      Android.Views.View oldcontrol = null != this.valueTextBox ? this.valueTextBox : (Android.Views.View)this.secondaryLabel;
      if (null != oldcontrol && null != result)
      {
        // The scan text is split on a separator and each piece is matched against the tracked
        // group in turn.
        string[] values = result.Value.Split(StringDecoder.DecodeString(3888), StringSplitOptions.None);
        for (int v = 0; v < values.Length; v++)
        {
          this.ProcessResult(values[v], false);
        }

        // With choices A, B and C the label becomes "A", separator, "B", separator, "C", each from
        // the entry's ToString.
        if (this.choices.Count > 0)
        {
          label = "";
          for (int w = 0; w < this.choices.Count; w++)
          {
            if (w == 0)
            {
              label = this.choices[0].ToString();
            }
            else
            {
              label = label + StringDecoder.DecodeString(68040) + this.choices[w].ToString();
            }
          }
        }

        ((Activity)this.node.Activity).RunOnUiThread(() => { ViewHelpers.SetViewText(oldcontrol, label); });
        // If this runs off the UI thread the label write is queued, so these binding updates can
        // run before the label text changes.
        if (null != node && null != node.Activity)
        {
          if (node.Activity.Root != null)
          {
            node.Activity.Root.ApplyBindings(node);
            node.Activity.Root.NotifyTargetChanged(node.Root);
          }
        }
      }
    }

    public List<FieldRowPanel> FindMatchingViews(string value)
    {
      // Without a tracked node there is nothing to match, and an empty list is returned.
      if (null == this.trackedNode)
      {
        return new List<FieldRowPanel>();
      }

      // Asks the tracked group for rows whose tracked column holds the value; the result may be
      // null and is returned as it is.
      List<FieldRowPanel> result = ((OptionGroupControl)this.trackedNode).FindRowsByValue(value, this.trackedColumn);
      if (null != result)
      {
        foreach (var item in result)
        {
          // Highlights each matched row in a colour taken from an attribute, with a fixed default
          // colour.
          item.SetHighlight(Color.ParseColor(node.GetAttributeText(StringDecoder.DecodeString(95526), StringDecoder.DecodeString(95563))), true);

          string card = node.GetAttributeText(StringDecoder.DecodeString(95578), "");
          if (card != "")
          {
            // The attribute's second part names a column header; the first column whose header
            // equals it is filled in, and the loop stops there.
            string[] valueCommand = card.Split(StringDecoder.DecodeString(4050), StringSplitOptions.None);
            for (int n = 0; n < item.Cells.Length; n++)
            {
              string tabkey = StringDecoder.DecodeString(64757) + n.ToString();
              if (this.trackedNode.GetAttributeText(tabkey, "") == valueCommand[1])
              {
                View v = item.Cells[n];

                string delimValue = node.GetAttributeText(StringDecoder.DecodeString(95615), "");
                int position = -1;
                // The cell is written only when the attribute text parses as an integer; for
                // example "7" gives a combo box a single entry with id 7 and result "7", or puts
                // "7" into a text cell, while "x" leaves the cell alone.
                if (int.TryParse(delimValue, out position))
                {
                  if (v is ComboBoxEx)
                  {
                    ComboBoxEx comboBoxEx = (ComboBoxEx)v;
                    comboBoxEx.Items = new System.Collections.ObjectModel.Collection<object>();
                    comboBoxEx.Items.Add(new ConfigEntry(position, StringDecoder.DecodeString(95656)));
                    comboBoxEx.SetResult(delimValue);
                  }
                  else
                  {
                    ViewHelpers.SetViewText(v, delimValue);
                  }
                }

                // Marks the row with a fixed flag and the current timestamp.
                item.SetExtraAttribute(StringDecoder.DecodeString(95671), StringDecoder.DecodeString(9280), true);
                item.SetExtraAttribute(StringDecoder.DecodeString(95696), nornedex.General.Utilities.Misc.FormatTimestamp(DateTime.Now), false);
                break;
              }
            }
          }

          // A read-only group hides the row's children, and a group attribute can disable the row
          // as well.
          if (((OptionGroupControl)this.trackedNode).IsReadOnly)
          {
            ViewHelpers.SetChildrenVisible(item, false);
          }

          if (this.trackedNode.GetBoolAttribute(StringDecoder.DecodeString(95723), false))
          {
            ViewHelpers.DisableViewContainer(item);
          }
        }
      }

      return result;
    }

    public static int IndexOfChoice(System.Collections.IList comboBoxExItems, string s, Guid preferredSelection)
    {
      int firstMatch = -1;
      // The text is compared in lower case and also tried as a GUID; when parsing fails, search
      // stays Guid.Empty and the GUID check is skipped.
      string searchValue = s.ToLower();
      Guid search = Guid.Empty;
      System.Guid.TryParse(searchValue, out search);

      // For each item, a GUID match on either of two stored ids returns at once, while a name
      // match only records the first index; so with items [name "x", GUID match] and text "x", the
      // result is 1, not 0.
      foreach (var item in comboBoxExItems)
      {
        if (item is ConfigEntry)
        {
          if (preferredSelection != Guid.Empty)
          {
            if (nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetGuid(((ConfigEntry)item).Id, StringDecoder.DecodeString(95756)) == preferredSelection
              || nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetGuid(((ConfigEntry)item).Id, StringDecoder.DecodeString(95769)) == preferredSelection)
            {
              return comboBoxExItems.IndexOf(item);
            }
          }

          if (search != Guid.Empty)
          {
            if (nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetGuid(((ConfigEntry)item).Id, StringDecoder.DecodeString(95756)) == search
              || nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetGuid(((ConfigEntry)item).Id, StringDecoder.DecodeString(95769)) == search)
            {
              return comboBoxExItems.IndexOf(item);
            }
          }

          if ((((ConfigEntry)item).Name.ToLower() == searchValue) && firstMatch == -1)
          {
            firstMatch = comboBoxExItems.IndexOf(item);
          }
        }

        if (item is ChildEntry)
        {
          if (preferredSelection != Guid.Empty)
          {
            if (nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetGuid(((ChildEntry)item).Id, StringDecoder.DecodeString(95756)) == preferredSelection
              || nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetGuid(((ChildEntry)item).Id, StringDecoder.DecodeString(95769)) == preferredSelection)
            {
              return comboBoxExItems.IndexOf(item);
            }
          }

          if (search != Guid.Empty)
          {
            if (nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetGuid(((ChildEntry)item).Id, StringDecoder.DecodeString(95756)) == search
              || nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetGuid(((ChildEntry)item).Id, StringDecoder.DecodeString(95769)) == search)
            {
              return comboBoxExItems.IndexOf(item);
            }
          }

          if ((((ChildEntry)item).Name.ToLower() == searchValue) && firstMatch == -1)
          {
            firstMatch = comboBoxExItems.IndexOf(item);
          }
        }
      }

      // -1 when no item matched by GUID or name; items that are neither entry type are skipped.
      return firstMatch;
    }

    private void OnCameraButtonClick(object sender, EventArgs e)
    {
      // The task is not awaited: the click returns at once, and the result is handled inside
      // ScanWithCameraAsync through ProcessResult.
      this.ScanWithCameraAsync();
    }

    private delegate void VoidCallback();
  }
}
