/*
 * Builds a form row of optional combo boxes (_md_cbPhotoZone, _md_cbTradingObjectPhoto), an
 * optional info label and a confirm button, then passes the selected ids to the hosting activity.
 * The constructor reads the XML element's attributes and the ViewState to decide which controls
 * exist. LayoutItem, the geometry properties, SetEnabledState and DetachViews then act on those
 * same four control fields. The button's default handler, also reached through NotifyChanged, is
 * Ok_Click. It validates the selections and dispatches on the activity type and the ViewState.
 * ParseFieldType turns a parameter string into the ViewState the constructor takes.
 */
using System;
using System.Xml;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;

using nornedex.General.Forms;
using Storage;

namespace App
{
    /// <summary>
    /// The ViewState passed in decides which combo boxes the constructor creates and which branch
    /// of Ok_Click runs. Visible, Disabled and Focused create the photo combo. Hidden and Disabled
    /// create the zone combo, but only when the element gives no zone id.
    /// </summary>
    public class FormRowView : DocumentField
    {
        /// <summary>
        /// Same as the full constructor with a null parent, so the controls are added to this
        /// field's own View.
        /// </summary>
        public FormRowView(ControlNode rManipulationDia, XmlElement rElement, ViewState eUitradingobjectphotos, EventHandler rEventHandlerOk,
                object rEventHandlerOkParam)
            : this(rManipulationDia, rElement, eUitradingobjectphotos, rEventHandlerOk, rEventHandlerOkParam, null)
        {

        }
        /// <summary>
        /// -1 means "no id chosen"; Ok_Click treats a combo selection of -1 as missing and stops
        /// with a message. The zone id may instead come preset from an element attribute.
        /// </summary>
        int _nZonePhotoId = -1;
        int _nTradingObjectPhotoId = -1;
        public FormRowView(ControlNode rManipulationDia, XmlElement rElement, ViewState eUitradingobjectphotos, EventHandler rEventHandlerOk,
                object rEventHandlerOkParam, View parent)
            : base(rManipulationDia, rElement)
        {
            // With no parent, the controls go into this field's own View. A parent that is not yet
            // attached is added to this View as a tab and is remembered, so SetEnabledState can
            // show or hide it too.
            if (parent == null)
                parent = View;
            else if (ViewHelpers.GetParentView(parent) == null)
            {
                ViewHelpers.ConfigureTab(parent, View);
                // A parent that is already attached is used as is and is not remembered here.
                _tradingObjectView = parent;
            }
            _eUitradingobjectphotos = eUitradingobjectphotos;
            _bUsePhotoZone = GetBoolAttribute(StringDecoder.DecodeString(137980), false);
            _bUsePhotoActions = GetBoolAttribute(StringDecoder.DecodeString(137995), false);
            // The label is created only when this attribute has non-empty text; otherwise
            // _md_txtTextDesignatingOT stays null and LayoutItem, Height and IsEmpty skip it.
            string sText = GetAttributeText(StringDecoder.DecodeString(68316), "");
            if (!string.IsNullOrEmpty(sText))
            {
                _md_txtTextDesignatingOT = this.createSecondaryNuggetLabel(AlertLevel.Info);
                ViewHelpers.ConfigureTab(_md_txtTextDesignatingOT, parent);
                _md_txtTextDesignatingOT.Text = sText;
            }
            // A zone id given by the element replaces the zone combo. Ok_Click then uses this
            // value unchecked, for example a preset of 5 in Hidden state goes straight to
            // SetTradingObjectPhotoZone(5).
            _nZonePhotoId = GetIntAttribute(StringDecoder.DecodeString(122624), -1);
            if (_eUitradingobjectphotos == ViewState.Hidden || _eUitradingobjectphotos == ViewState.Disabled)
            {
                if (_nZonePhotoId == -1)
                {
                    _md_cbPhotoZone = ViewHelpers.CreateComboBoxFromContext(Activity);
                    ViewHelpers.ConfigureTab(_md_cbPhotoZone, parent);
                    ConfiguredApplication.Instance.Store.FillComboBox(_md_cbPhotoZone, -2, null, false,
                        ComboBoxOptions.None);
                }
            }
            // Disabled satisfies both conditions, so it can have both combo boxes; Selected
            // satisfies neither and gets only the button.
            if (_eUitradingobjectphotos == ViewState.Visible || _eUitradingobjectphotos == ViewState.Disabled || 
                    _eUitradingobjectphotos == ViewState.Focused)
            {
                _md_cbTradingObjectPhoto = ViewHelpers.CreateComboBoxFromContext(Activity);
                ViewHelpers.ConfigureTab(_md_cbTradingObjectPhoto, parent);
                ConfiguredApplication.Instance.Store.FillComboBox(_md_cbTradingObjectPhoto, -6);
                ViewHelpers.SetSize((View)_md_cbTradingObjectPhoto, _md_cbTradingObjectPhoto.Width, _md_cbTradingObjectPhoto.Height);
            }
            // A caller-supplied handler replaces Ok_Click entirely, so none of its validation or
            // dispatch runs on a button press in that case.
            EventHandler fOk = rEventHandlerOk == null ? new EventHandler(Ok_Click) : rEventHandlerOk;
            _md_btnOk = CreateButton(GetAttributeText(StringDecoder.DecodeString(92520), ""), fOk, parent, rEventHandlerOkParam);
            // Inside a GridView the button's layout width is set to half its current width, e.g.
            // 200 becomes 100.
            if (parent is GridView)
                _md_btnOk.LayoutParameters.Width = (int)(_md_btnOk.Width * 0.5);
        }
        /// <summary>
        /// Each of the four control fields may be null, so a null view also returns true whenever
        /// the label or a combo box was not created.
        /// </summary>
        public override bool ContainsView(View view)
        {
            if (view == _md_cbPhotoZone || view == _md_txtTextDesignatingOT || 
                    (view == _md_cbTradingObjectPhoto || view == _md_btnOk))
            {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(137538));
                return true;
            }
            else
            {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(137611));
                return false;
            }
        }
        /// <summary>
        /// Runs the built-in Ok_Click even when the button was given a different handler.
        /// </summary>
        public void NotifyChanged()
        {
            Ok_Click(null, EventArgs.Empty);
        }
        private void Ok_Click(object sender, EventArgs e)
        {
            // The zone combo is checked before the photo combo, so in Disabled state with both
            // present an empty zone is reported first and the photo selection is not read.
            if (_md_cbPhotoZone != null)
            {
                _nZonePhotoId = _md_cbPhotoZone.SelectedId();
                if (_nZonePhotoId == -1)
                {
                    ConfiguredApplication.ShowMessage(ConfiguredApplication.Instance.GetResourceString(2131427490));
                    return;
                }
            }
            if (_md_cbTradingObjectPhoto != null)
            {
                _nTradingObjectPhotoId = _md_cbTradingObjectPhoto.SelectedId();
                if (_nTradingObjectPhotoId == -1)
                {
                    ConfiguredApplication.ShowMessage(ConfiguredApplication.Instance.GetResourceString(2131427491));
                    return;
                }
            }
            XmlDocumentActivity manipulationDia = Activity as XmlDocumentActivity;
            if (manipulationDia != null)
            {
                switch (_eUitradingobjectphotos)
                {
                    // Only the zone id is used here; no combo for photos exists in this state.
                    case ViewState.Hidden:
                        manipulationDia.HandlerContext.SetTradingObjectPhotoZone(_nZonePhotoId);
                        ConfiguredApplication.ShowMessage(ConfiguredApplication.Instance.GetResourceString(2131427577));
                        break;
                    // PrepareXmlDocument runs before SetupCurrentNugget, which receives both the
                    // photo id and the zone id.
                    case ViewState.Disabled:
                        manipulationDia.PrepareXmlDocument();
                        manipulationDia.HandlerContext.SetupCurrentNugget(_nTradingObjectPhotoId, _nZonePhotoId, false, Layout);
                        manipulationDia.HandlerContext.FillCurrentTradingObjectPhoto();
                        ConfiguredApplication.ShowMessage(ConfiguredApplication.Instance.GetResourceString(2131427537));
                        break;
                    case ViewState.Visible:
                    case ViewState.Focused:
                        // Only Focused sets up a new nugget first; Visible assumes one is already
                        // current. Both then store the photo id as the custom zone id and call
                        // OnCancelled.
                        if (_eUitradingobjectphotos == ViewState.Focused)
                        {
                            manipulationDia.PrepareXmlDocument();
                            manipulationDia.HandlerContext.SetupCurrentNugget(_nTradingObjectPhotoId, Layout.eCustomZone.CustomZoneFromCustomizationKey,
                                    true, Layout);
                        }
                        manipulationDia.HandlerContext.CurrentNuggetSetCustomZoneId(_nTradingObjectPhotoId);
                        manipulationDia.HandlerContext.FillCurrentTradingObjectPhoto();
                        ConfiguredApplication.ShowMessage(ConfiguredApplication.Instance.GetResourceString(2131427537));
                        manipulationDia.OnCancelled(this, null);
                        break;
                    // Selected, which ParseFieldType can return, reaches this branch and throws
                    // when the activity is an XmlDocumentActivity.
                    default:
                        throw new ApplicationException(StringDecoder.DecodeString(137694) + _eUitradingobjectphotos.ToString());
                }
            }
            else
            {
                // In this activity only Hidden state does anything; every other state returns
                // without action.
                WorkOrderActivity2 manipulationDiaForverif = Activity as WorkOrderActivity2;
                if (manipulationDiaForverif != null && _eUitradingobjectphotos == ViewState.Hidden)
                {
                    // When the flag attribute is true and a work order exists, an existing
                    // relation between that work order and the chosen zone stops the submit with a
                    // message.
                    if (GetBoolAttribute(StringDecoder.DecodeString(122528), false))
                    {
                        if (manipulationDiaForverif.WorkOrderId > 0)
                        {
                            if (ConfiguredApplication.Instance.Store.HasRelation(manipulationDiaForverif.WorkOrderId, _nZonePhotoId))
                            {
                                ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(137747));
                                return;
                            }
                        }
                    }
                    if (manipulationDiaForverif.WorkOrderId > 0)
                    {
                        CacheItem rDataNode = ConfiguredApplication.Instance.Store.GetCacheItem(manipulationDiaForverif.WorkOrderId);
                        int nNeeded = ConfiguredApplication.Instance.MultiplicityHandler.NeedStartOfDay(rDataNode);
                        // NeedStartOfDay returning -1 means no requirement; any other value must
                        // equal the chosen zone, e.g. needed 3 with zone 4 stops here.
                        if (nNeeded != -1 && nNeeded != _nZonePhotoId)
                        {
                            ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(125289));
                            return;
                        }
                    }
                    string sDateBeginStop = ReadAttribute(StringDecoder.DecodeString(124392), "");
                    string sDateEndStop = ReadAttribute(StringDecoder.DecodeString(124419), "");
                    int nDateDay = GetIntAttribute(StringDecoder.DecodeString(124452), -1);
                    // The day value is stored only when positive; the attribute's default of -1
                    // and zero leave the stored value untouched.
                    if (nDateDay > 0)
                    {
                        ConfiguredApplication.theApp.Store.SetIntValue(ConfiguredApplication.theApp.KeyImport, nDateDay);
                    }
                    // Reached only after every check above passed; the two strings are the raw
                    // attribute texts, empty when absent.
                    manipulationDiaForverif.SubmitResult(_nZonePhotoId, sDateBeginStop, sDateEndStop);
                }
            }
        }
        #region binding variables and methods
        SecondaryNuggetLabel _md_txtTextDesignatingOT = null;
        ComboBoxEx _md_cbPhotoZone = null;
        ComboBoxEx _md_cbTradingObjectPhoto = null;
        Button _md_btnOk = null;
        ViewState _eUitradingobjectphotos;
        bool _bUsePhotoZone = false;
        bool _bUsePhotoActions = false;
        View _tradingObjectView;
        /// <summary>
        /// Returns the button's bottom edge, which TotalHeight uses as the lower end of the row.
        /// </summary>
        public override int Width
        {
            get
            {
                return _md_btnOk.Bottom;
            }
        }
        public override int Height
        {
            get
            {
                // This picks the first control present, in the order LayoutChildren stacks them:
                // label, photo list, zone list, button.
                return _md_txtTextDesignatingOT != null ? _md_txtTextDesignatingOT.Top : _md_cbTradingObjectPhoto != null ?
                        _md_cbTradingObjectPhoto.Top : _md_cbPhotoZone != null ? _md_cbPhotoZone.Top : _md_btnOk.Top;
            }
        }
        /// <summary>
        /// The span from the top of the first present control to the bottom of the button, e.g.
        /// Height 40 and Width 300 give 260.
        /// </summary>
        public int TotalHeight
        {
            get
            {
                return Width - Height;
            }
        }
        /// <summary>
        /// The button is not counted, so a row with only the button is empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return _md_txtTextDesignatingOT == null && _md_cbTradingObjectPhoto == null && _md_cbPhotoZone == null;
            }
        }
        public Button ActionButton
        {
            get
            {
                return _md_btnOk;
            }
        }
        public override void SetEnabledState(bool bShow)
        {
            ViewHelpers.SetViewVisible(_md_txtTextDesignatingOT, bShow);
            ViewHelpers.SetViewVisible(_md_cbTradingObjectPhoto, bShow);
            ViewHelpers.SetViewVisible(_md_cbPhotoZone, bShow);
            ViewHelpers.SetViewVisible(_md_btnOk, bShow);
            // Only a remembered parent that is a GridView is shown or hidden along with the
            // controls.
            if (_tradingObjectView is GridView)
                ViewHelpers.SetViewVisible(_tradingObjectView, bShow);
        }
        public override void DetachViews()
        {
            ViewHelpers.DisableViewTree(_md_txtTextDesignatingOT);
            ViewHelpers.DisableViewTree(_md_cbTradingObjectPhoto);
            ViewHelpers.DisableViewTree(_md_cbPhotoZone);
            ViewHelpers.DisableViewTree(_md_btnOk);
        }
        /// <summary>
        /// Controls are stacked top-down from absoluteScrollPosition, each at least the parent
        /// width minus a margin on both sides. Each one advances the position by its height plus
        /// RelativeMargin.
        /// </summary>
        public override void LayoutItem(int absoluteScrollPosition, int parentResolutionWidth)
        {
            if (_md_txtTextDesignatingOT != null)
            {
                // With a parent width of 720 and a Margin of 16 the minimum width is 688.
                ViewHelpers.SetMinimumWidth(_md_txtTextDesignatingOT, parentResolutionWidth - 2 * App.Layout.Margin);
                _md_txtTextDesignatingOT.AnimateToHeight(parentResolutionWidth - 2 * App.Layout.Margin);
                ViewHelpers.SetPosition(_md_txtTextDesignatingOT, App.Layout.Margin, absoluteScrollPosition);
                absoluteScrollPosition += _md_txtTextDesignatingOT.Height + App.Layout.RelativeMargin;
            }
            if (_md_cbTradingObjectPhoto != null)
            {
                ViewHelpers.SetMinimumWidth(_md_cbTradingObjectPhoto, parentResolutionWidth - 2 * App.Layout.Margin);
                ViewHelpers.SetPosition(_md_cbTradingObjectPhoto, App.Layout.Margin, absoluteScrollPosition);
                absoluteScrollPosition += _md_cbTradingObjectPhoto.Height + App.Layout.RelativeMargin;
            }
            if (_md_cbPhotoZone != null)
            {
                ViewHelpers.SetMinimumWidth(_md_cbPhotoZone, parentResolutionWidth - 2 * App.Layout.Margin);
                ViewHelpers.SetPosition(_md_cbPhotoZone, App.Layout.Margin, absoluteScrollPosition);
                absoluteScrollPosition += _md_cbPhotoZone.Height + App.Layout.RelativeMargin;
            }
            // The button is centred horizontally and gets one extra RelativeMargin above it, e.g.
            // width 720 and button 200 put it at x = 260.
            ViewHelpers.SetPosition(_md_btnOk, (parentResolutionWidth - _md_btnOk.Width) / 2, absoluteScrollPosition + App.Layout.RelativeMargin);
        }
        /// <summary>
        /// A null or unmatched parameter falls through to Hidden.
        /// </summary>
        internal static ViewState ParseFieldType(string sParam)
        {
            ViewState eUitradingobjectphotos = ViewState.Hidden;
            if (sParam == StringDecoder.DecodeString(137895))
            {
                eUitradingobjectphotos = ViewState.Visible;
            }
            else if (sParam == StringDecoder.DecodeString(137918))
            {
                eUitradingobjectphotos = ViewState.Disabled;
            }
            else if (sParam == StringDecoder.DecodeString(137935))
            {
                eUitradingobjectphotos = ViewState.Focused;
            }
            else if (sParam == StringDecoder.DecodeString(122928))
            {
                eUitradingobjectphotos = ViewState.Selected;
            }
            return eUitradingobjectphotos;
        }
        #endregion
    }
}
