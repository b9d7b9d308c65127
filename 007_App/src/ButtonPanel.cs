/*
 * Builds a row of up to four configured buttons from an XML form element and runs a configurable
 * action when one is pressed. The panel reads each button's action kind from its attributes and
 * dispatches on it in OnItemClicked. Pressing a button can record an XML entry for it in a
 * hashtable keyed by the button's view, and SerializeItems and SetValue(XmlElement) write and
 * restore those entries. The index of the last pressed button is kept in a field, and
 * ExecuteAction and RefreshFromSession read it later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Xml;
using Android.Content;
using Android.Views;
using Android.Widget;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using nornedex.Android.UI;
using App.Configuration;
using App.Files;
using Storage;
using Transfers;

namespace App
{
    public class ButtonPanel : UploadFieldBase
    {
        /// <summary>
        /// Upper bound on the Button0..Button3 attributes the constructor reads.
        /// </summary>
        private static int MAX_BUTTONS = 4;
        /// <summary>
        /// Top coordinate passed to LayoutItem while the panel has no buttons; Width and Height
        /// return it when Items is empty.
        /// </summary>
        private int fallbackOffset;
        /// <summary>
        /// When set, buttons are unlocked one at a time by EnableNextItem, and SerializeItems
        /// writes a Status attribute.
        /// </summary>
        bool _Hide;
        /// <summary>
        /// Per-button entries keyed by the button's control view, not by the ControlItem. Created
        /// lazily by StoreObject or the processor overload of MarkButtonAsChecked.
        /// </summary>
        private Hashtable storedObjects;
        /// <summary>
        /// Maps a button to a file path for DeleteLinkedFile. This class only reads it and never
        /// assigns it, so it stays null unless set elsewhere.
        /// </summary>
        protected Dictionary<ActionButton, string> PageFiles;
        /// <summary>
        /// Zero-based index of the last clicked button, or -1 if the sender matched no item.
        /// ExecuteAction and RefreshFromSession index with it later, so OnItemClicked must have run
        /// first.
        /// </summary>
        private int _ButtonPressed;
        /// <summary>
        /// Exposed as AllowNext. With _Hide set, it is false while later buttons remain to be
        /// unlocked and true once the last one is pressed.
        /// </summary>
        private bool _AlignToCenter = true;
        public List<ControlItem> Items = new List<ControlItem>();

        /// <summary>
        /// Creates buttons for Button0, Button1 and so on, stopping at the first empty attribute.
        /// For example, if Button0 and Button1 are set and Button2 is empty, two buttons are
        /// created even if Button3 is set. Each button's caption comes from a separate numbered
        /// attribute, with line breaks converted. All buttons share OnItemClicked.
        /// </summary>
        public ButtonPanel(ControlNode parent, XmlElement element)
            : base(parent, element)
        {
            for (int i = 0; i < MAX_BUTTONS; i++)
            {
                if (string.IsNullOrEmpty(ReadAttribute("Button" + i.ToString(), "")))
                    break;

                ButtonEx theButton = CreateButton(ViewHelpers.ConvertLineBreaks(GetAttributeText(StringDecoder.DecodeString(130747) + i.ToString(), "")), OnItemClicked, View, true);
                Items.Add(theButton);
            }

            _Hide = GetBoolAttribute(StringDecoder.DecodeString(130764), false);

            // Stacking is skipped when no buttons were configured, leaving Items empty.
            if (Items.Count > 0)
                CreateHorizontalStack(Items, 2);
        }

        /// <summary>
        /// The record whose values the panel's texts are expanded against, when it is bound to one.
        /// </summary>
        public RecordBinding Binding { get; set; }

        public bool AllowNext
        {
            get { return _AlignToCenter; }
            set { _AlignToCenter = value; }
        }

        /// <summary>
        /// Reads the numbered kind attribute for a zero-based index and maps its string onto a Rank
        /// value. Any string that matches no branch, including a missing attribute, yields Rank1.
        /// This method never returns Rank5, Rank18, Rank19 or Rank20, so OnItemClicked reaches
        /// those cases only through an override.
        /// </summary>
        protected virtual Rank GetActionKind(int index)
        {
            string kind = ReadAttribute(StringDecoder.DecodeString(129419) + index.ToString(), StringDecoder.DecodeString(129454));
            if (kind == StringDecoder.DecodeString(90554))
                return Rank.Rank2;
            if (kind == StringDecoder.DecodeString(129473))
                return Rank.Rank3;
            if (kind == StringDecoder.DecodeString(129512))
                return Rank.Rank4;
            if (kind == StringDecoder.DecodeString(129541))
                return Rank.Rank7;
            if (kind == StringDecoder.DecodeString(129562))
                return Rank.Rank8;
            if (kind == StringDecoder.DecodeString(129577))
                return Rank.Rank9;
            if (kind == StringDecoder.DecodeString(129486))
                return Rank.Rank10;
            if (kind == StringDecoder.DecodeString(129604))
                return Rank.Rank11;
            if (kind == StringDecoder.DecodeString(95904))
                return Rank.Rank12;
            if (kind == StringDecoder.DecodeString(129499))
                return Rank.Rank13;
            if (kind == StringDecoder.DecodeString(129645))
                return Rank.Rank14;
            if (kind == StringDecoder.DecodeString(75099))
                return Rank.Rank15;
            if (kind == StringDecoder.DecodeString(74733))
                return Rank.Rank16;
            if (kind == StringDecoder.DecodeString(114774))
                return Rank.Rank17;
            if (kind == StringDecoder.DecodeString(129664))
                return Rank.Rank21;
            return Rank.Rank1;
        }

        /// <summary>
        /// Builds a text from attributes, expands it against the best available data source, and
        /// stores it as the application's secondary text. The Rank21 case reads that text back and
        /// shows it.
        /// </summary>
        public void ExecuteAction()
        {
            string sText = ReadAttribute(StringDecoder.DecodeString(65227), "");
            // The fallback attribute is numbered from one. Pressing button index 0 reads the
            // attribute with suffix "1".
            if (string.IsNullOrEmpty(sText))
                sText = ReadAttribute(StringDecoder.DecodeString(129683) + (_ButtonPressed + 1).ToString(), "");

            Guid recordId = Binding != null ? Binding.RecordId : Guid.Empty;
            FormXmlProcessor processor = Layout;
            // A bound record replaces the layout's processor with one built for that record id.
            // The layout itself still takes priority in the branch below.
            if (recordId != Guid.Empty)
                processor = new FormXmlProcessor(recordId);

            if (Layout != null)
            {
                sText = Layout.ExpandTemplate(sText, null, Context, null);
            }
            else if (processor != null && string.IsNullOrEmpty(Binding.SourceKind))
            {
                sText = processor.ExpandTemplate(sText, null, Context, null);
            }
            else if (Binding != null)
            {
                Hashtable values = new Hashtable();
                // The configured page record supplies three keys. The binding's source kind
                // selects which key's record provides the property values.
                CacheItem entry = ConfiguredApplication.Instance.Store.ConfigStore.GetPageRecord(int.Parse(Binding.ConfigId.ToString()));
                string sourceKind = Binding.SourceKind;
                if (sourceKind == StringDecoder.DecodeString(106168))
                    values = ConfiguredApplication.theApp.Store.FindRecordByGuid(entry.PrimaryKey).Properties;
                else if (sourceKind == StringDecoder.DecodeString(106203))
                    values = ConfiguredApplication.theApp.Store.FindRecordByGuid(entry.SecondaryKey).Properties;
                else if (sourceKind == StringDecoder.DecodeString(106238))
                    values = ConfiguredApplication.theApp.Store.FindRecordByGuid(entry.TertiaryKey).Properties;
                // If the source kind matches none of the three strings, the template is expanded
                // against an empty hashtable.
                sText = ComboBoxRow.ExpandTemplate(sText, values, null);
            }

            ConfiguredApplication.Instance.SetSecondaryText(sText);
        }

        /// <summary>
        /// Removes each button's view from its parent before dropping it from Items.
        /// </summary>
        public void RemoveAllItems()
        {
            while (Items.Count > 0)
                RemoveItemAt(0);
            Items.Clear();
        }

        /// <summary>
        /// Returns the index of the first button whose text equals the given text exactly, or -1 if
        /// none does. With duplicate texts, only the first is found.
        /// </summary>
        public int IndexOfText(string text)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].GetText() == text)
                    return i;
            }
            return -1;
        }

        public void RemoveItem(string text)
        {
            // A missing text gives -1 and leaves the panel unchanged.
            int index = IndexOfText(text);
            if (index != -1)
                RemoveItemAt(index);
        }

        private void RemoveItemAt(int index)
        {
            ViewHelpers.RemoveFromParent(Items[index].GetControl());
            Items.RemoveAt(index);
        }

        /// <summary>
        /// Compares each button's control by reference, so only the exact view instance matches.
        /// </summary>
        public override bool ContainsView(View view)
        {
            if (Items != null)
            {
                foreach (ControlItem item in Items)
                {
                    if (item.GetControl() == view)
                        return true;
                }
            }
            return false;
        }

        public override int Width
        {
            get
            {
                if (Items.Count > 0)
                    return Items[Items.Count - 1].GetControl().Bottom;
                return fallbackOffset;
            }
        }

        public override int Height
        {
            get
            {
                if (Items.Count > 0)
                    return Items[0].GetControl().Top;
                return fallbackOffset;
            }
        }

        /// <summary>
        /// Changes each button's visibility rather than its Enabled flag.
        /// </summary>
        public override void SetEnabledState(bool enabled)
        {
            foreach (ControlItem item in Items)
                ViewHelpers.SetViewVisible(item.GetControl(), enabled);
        }

        /// <summary>
        /// Applies DisableViewTree to each button's control.
        /// </summary>
        public override void DetachViews()
        {
            foreach (ControlItem item in Items)
                ViewHelpers.DisableViewTree(item.GetControl());
        }

        /// <summary>
        /// With a single button, the button is centred. For example, a width of 400 and a button
        /// 100 wide give left = 150. With several buttons, they are placed left to right with a
        /// scaled margin between them, so widths 100 and 120 with spacing 10 give lefts 0 and 110.
        /// With no buttons, only the top is remembered.
        /// </summary>
        public override void LayoutItem(int top, int width)
        {
            if (Items.Count == 1)
            {
                ViewHelpers.SetPosition(Items[0].GetControl(), (width - Items[0].GetControl().Width) / 2, top);
                return;
            }

            if (Items.Count > 0)
            {
                int left = 0;
                int spacing = ScaleWidth(global::App.Layout.Margin);
                for (int i = 0; i < Items.Count; i++)
                {
                    ViewHelpers.SetPosition(Items[i].GetControl(), left, top);
                    left += Items[i].GetControl().Width + spacing;
                }
                return;
            }

            fallbackOffset = top;
        }

        /// <summary>
        /// Clears the stored entry so the button is left out of the serialized XML. The name
        /// argument is not used.
        /// </summary>
        private void ResetItemState(ControlItem item, string name)
        {
            StoreObject(item, null);
        }

        /// <summary>
        /// Stamps the caller's element with the current time under the timestamp attribute and
        /// stores it as this button's entry.
        /// </summary>
        private void MarkButtonAsChecked(ControlItem item, string name, XmlElement node)
        {
            node.SetAttribute(StringDecoder.DecodeString(73634), Misc.FormatDateTime(DateTime.Now));
            StoreObject(item, node);
        }

        /// <summary>
        /// Records a fresh element named after the button, carrying the given time. When skipped is
        /// true, it also carries the skip-flag attribute.
        /// </summary>
        private void MarkButtonAsChecked(ControlItem item, string name, DateTime pressedAt, bool skipped)
        {
            XmlElement node = new XmlDocument().CreateElement(name);
            node.SetAttribute(StringDecoder.DecodeString(73634), Misc.FormatDateTime(pressedAt));
            if (skipped)
                node.SetAttribute(StringDecoder.DecodeString(129704), StringDecoder.DecodeString(2359));
            StoreObject(item, node);
        }

        /// <summary>
        /// Same as the time overload, but stores an arbitrary value attribute instead of a time.
        /// </summary>
        private void MarkButtonAsChecked(ControlItem item, string name, string value, bool skipped)
        {
            XmlElement node = new XmlDocument().CreateElement(name);
            node.SetAttribute(StringDecoder.DecodeString(129733), value);
            if (skipped)
                node.SetAttribute(StringDecoder.DecodeString(129704), StringDecoder.DecodeString(2359));
            StoreObject(item, node);
        }

        /// <summary>
        /// The sender may be either the button's view or the ControlItem itself, so both are
        /// compared. Returns -1 when neither matches.
        /// </summary>
        private int _FindButtonPressed(object sender)
        {
            if (Items != null)
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    if (Items[i].GetControl() == sender || Items[i] == sender)
                        return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Delegates storage of a processor-based record to the application, using the same lazily
        /// created table.
        /// </summary>
        private void MarkButtonAsChecked(ControlItem item, string name, FormXmlProcessor processor)
        {
            if (storedObjects == null)
                storedObjects = new Hashtable();
            ConfiguredApplication.Instance.StoreXmlRecord(storedObjects, item, name, processor);
        }

        /// <summary>
        /// Replaces any earlier entry for the item's control. A null value clears it, as
        /// ResetItemState relies on. A null item produces a null key.
        /// </summary>
        protected void StoreObject(ControlItem item, object value)
        {
            if (storedObjects == null)
                storedObjects = new Hashtable();
            object key = item == null ? null : item.GetControl();
            ConfiguredApplication.Instance.ReplaceEntry(storedObjects, key, value);
        }

        /// <summary>
        /// Acts only when the sender is an ActionButton with a non-empty path in PageFiles that
        /// exists on disk. It then passes that path to EnsureLocationPermission.
        /// </summary>
        protected void DeleteLinkedFile(object sender, EventArgs e)
        {
            ActionButton aControl = sender as ActionButton;
            if (aControl != null)
            {
                if (PageFiles != null)
                {
                    if (PageFiles.ContainsKey(aControl))
                    {
                        string sPath = PageFiles[aControl];
                        if (!string.IsNullOrEmpty(sPath) && File.Exists(sPath))
                        {
                            Activity.EnsureLocationPermission(sPath);
                        }
                    }
                }
            }
        }

        protected void OnItemClicked(object sender, System.EventArgs e)
        {
            ButtonPanel aForm = this;

            // Stored in a field because ExecuteAction and RefreshFromSession use this index after
            // the click handler returns.
            _ButtonPressed = _FindButtonPressed(sender);
            if (_ButtonPressed != -1)
            {
                Rank kind = GetActionKind(_ButtonPressed);
                ControlItem item = Items[_ButtonPressed];
                XmlDocumentActivity activity = Activity as XmlDocumentActivity;
                // The button name is the Button{index} attribute. It names the stored entry and
                // forms part of the import key.
                string sButtonName = GetButtonName(_ButtonPressed);

                switch (kind)
                {
                    case Rank.Rank1:
                        {
                            // Records the press time without the skip flag and unlocks the next
                            // button. The import key is the panel name, a separator and the button
                            // name. The button is disabled only if the import succeeds.
                            MarkButtonAsChecked(item, sButtonName, DateTime.Now, false);
                            EnableNextItem(_ButtonPressed);
                            if (activity.TryImportFile(Name + StringDecoder.DecodeString(4050) + sButtonName))
                                item.Disable();
                            break;
                        }
                    case Rank.Rank2:
                        {
                            // This attribute is numbered from zero, unlike the one-based text
                            // attributes. The default -1 means no record is created.
                            int idRes = GetIntAttribute(StringDecoder.DecodeString(129746) + _ButtonPressed.ToString(), -1);
                            if (idRes != -1)
                            {
                                ConfiguredApplication.theApp.SetInvokingPopupGuid(Layout.ContextId);
                                ConfiguredApplication.theApp.SetInvokingNuggetSource(this);
                                ConfiguredApplication.Instance.CreateRecord(Activity, idRes, Tier.Tier1, Layout.ContextId);
                            }
                            break;
                        }
                    case Rank.Rank4:
                        {
                            // Records the press with the skip flag before committing. If the
                            // commit fails, the entry is removed so the press is not saved.
                            MarkButtonAsChecked(item, sButtonName, DateTime.Now, true);
                            if (!activity.TryCommitDocument())
                                ResetItemState(item, sButtonName);
                            break;
                        }
                    case Rank.Rank9:
                        {
                            // When the activity is an XmlDocumentActivity, it handles cancellation
                            // itself. Otherwise the press is recorded and the activity is finished
                            // directly.
                            if (activity != null)
                            {
                                activity.OnCancelled(null, null);
                                break;
                            }
                            MarkButtonAsChecked(item, sButtonName, DateTime.Now, true);
                            ViewHelpers.FinishActivity(Activity);
                            break;
                        }
                    case Rank.Rank7:
                        {
                            // Only asks for confirmation. The fields are cleared in
                            // OnClearConfirmed.
                            ConfiguredApplication.ShowMessage(ConfiguredApplication.Instance.GetResourceString(2131427398), Activity.Caption, DialogTheme.YesNo, DialogKind.Question, DialogOptions.Button2, new EventHandler<DialogClickEventArgs>(OnClearConfirmed));
                            break;
                        }
                    case Rank.Rank10:
                        {
                            activity.ConfirmExit(null, null, null);
                            break;
                        }
                    case Rank.Rank11:
                        {
                            activity.Proceed();
                            break;
                        }
                    case Rank.Rank13:
                        {
                            activity.ShowConfirmDialog(null, null);
                            break;
                        }
                    case Rank.Rank12:
                        {
                            // The identity is ensured before the document is loaded. After a
                            // successful load, only the first configuration node matching the
                            // selector is processed.
                            activity.EnsureUserIdentity();
                            if (activity.TryLoadDocument())
                            {
                                activity.HandlerContext.RefreshFromContext(Activity);
                                XmlNodeList aList = activity.HandlerContext.Configuration.SelectNodes(StringDecoder.DecodeString(129785));
                                if (aList.Count > 0)
                                {
                                    XmlElement actionElement = aList[0] as XmlElement;
                                    activity.HandlerContext.ProcessAction(actionElement, activity);
                                }
                            }
                            else
                            {
                                ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(129812));
                            }
                            break;
                        }
                    case Rank.Rank18:
                        {
                            bool bModified = false;
                            XmlElement newNode = new XmlDocument().CreateElement("TextBoxReference");
                            // The export text comes from a spec built around a numeric attribute.
                            // It is written to initmain.html in the storage directory, replacing
                            // any older copy.
                            string sContent = activity.HandlerContext.ParseExportSpec(StringDecoder.DecodeString(129933) + GetIntAttribute(StringDecoder.DecodeString(95869), -1).ToString() + StringDecoder.DecodeString(129948), Activity);
                            string sFilePath = Path.Combine(Misc.GetStoragePath(ConfiguredApplication.Instance.DataDirectory), "initmain.html");
                            FileHelper.DeleteFile(sFilePath);
                            FileHelper.WriteAllText(sFilePath, sContent);
                            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(129976) + sFilePath);
                            // The result of EnsureLocationPermission becomes the Checked attribute
                            // of the recorded element, along with the button's item name.
                            bModified = Activity.EnsureLocationPermission(sFilePath);
                            newNode.SetAttribute(StringDecoder.DecodeString(130011), item.GetName());
                            newNode.SetAttribute("Checked", bModified.ToString());
                            MarkButtonAsChecked(item, sButtonName, newNode);
                            break;
                        }
                    case Rank.Rank19:
                        {
                            bool bModified = false;
                            XmlElement newNode = new XmlDocument().CreateElement(StringDecoder.DecodeString(95788));
                            // Text1 must hold a package name, or nothing happens. If Text2 expands
                            // to a URI, a view intent for that URI is used. Otherwise the
                            // package's launch intent is used.
                            string sAppPackage = ReadAttribute("Text1", "");
                            if (!string.IsNullOrEmpty(sAppPackage))
                            {
                                Intent i = null;
                                string sURI = activity.HandlerContext.ExpandTemplate(ReadAttribute("Text2", ""), null, activity, null);
                                if (!string.IsNullOrEmpty(sURI))
                                {
                                    Android.Net.Uri uri = Android.Net.Uri.Parse(sURI);
                                    i = new Intent(Intent.ActionView, uri);
                                }
                                else
                                {
                                    i = ((Android.Content.Context)Activity).PackageManager.GetLaunchIntentForPackage(sAppPackage);
                                }

                                // A package with no launch intent ends the case without recording
                                // anything.
                                if (i == null)
                                    break;
                                StringBuilder sLog = new StringBuilder();
                                i.SetFlags(ActivityFlags.ClearTop);
                                // Each non-empty attribute of ExtraParameters becomes an intent
                                // extra keyed by its value. An attribute named Value pairs with
                                // File, and ValueN pairs with FileN. For example, Value2="key"
                                // reads File2, expands it, and puts the result under "key".
                                foreach (XmlAttribute anAtt in Element.SelectNodes("ExtraParameters/@*"))
                                {
                                    sLog.AppendLine("Values to pass to the extra param for " + anAtt.Name + " - " + anAtt.Value);
                                    if (!string.IsNullOrEmpty(anAtt.Value))
                                    {
                                        String sNum = anAtt.Name == "Value" ? "" : anAtt.Name.Substring("Value".Length);
                                        string sFile = ReadAttribute("File" + sNum, "");
                                        string sLocalPath = activity.HandlerContext.ExpandTemplate(sFile, null, activity, null);
                                        i.PutExtra(anAtt.Value, sLocalPath);
                                        sLog.Append(sLocalPath + @"/");
                                    }
                                }

                                // Without ConstParams, the activity is started and the press is
                                // recorded at once, and the method returns. With ConstParams, it
                                // is started for a result with request code 36, the panel is
                                // registered as the invoking source, and nothing is recorded here.
                                XmlNodeList aList = Element.SelectNodes("ConstParams");
                                if ((aList == null) || (aList.Count == 0))
                                {
                                    ((Android.Content.Context)Activity).StartActivity(i);
                                    newNode.SetAttribute("Checked", bModified.ToString());
                                    MarkButtonAsChecked(item, sButtonName, newNode);
                                    sLog.AppendLine("I passed an intent with no constant parameters");
                                    return;
                                }
                                else
                                {
                                    ConfiguredApplication.theApp.SetInvokingNuggetSource(this);
                                    ((Android.App.Activity)Activity).StartActivityForResult(i, 36);
                                    sLog.AppendLine("I passed an intent with constant parameters");
                                }
                            }
                            break;
                        }
                    case Rank.Rank14:
                    case Rank.Rank15:
                    case Rank.Rank16:
                        {
                            // Each of the three kinds selects its own configuration node and
                            // handler. Only the first matching node is used. A load failure, no
                            // matching node, or a handler returning false all fall through to the
                            // message below.
                            if (activity.TryLoadDocument())
                            {
                                activity.HandlerContext.RefreshFromContext(activity);
                                string sSelector = "";
                                if (kind == Rank.Rank14)
                                    sSelector = StringDecoder.DecodeString(130298);
                                else if (kind == Rank.Rank15)
                                    sSelector = StringDecoder.DecodeString(130341);
                                else if (kind == Rank.Rank16)
                                    sSelector = StringDecoder.DecodeString(130382);

                                XmlNodeList aList = activity.HandlerContext.Configuration.SelectNodes(StringDecoder.DecodeString(3107) + sSelector);
                                if (aList.Count > 0)
                                {
                                    XmlElement actionElement = aList[0] as XmlElement;
                                    bool bHandled = false;
                                    if (kind == Rank.Rank14)
                                        bHandled = activity.HandlerContext.ValidatePageRange(actionElement, activity);
                                    else if (kind == Rank.Rank15)
                                        bHandled = activity.HandlerContext.BindPageIndex(actionElement, activity);
                                    else if (kind == Rank.Rank16)
                                        bHandled = activity.HandlerContext.BindKeyValue(actionElement, activity);

                                    if (bHandled)
                                    {
                                        // On success, shows a toast only when the read value is
                                        // non-empty, then registers the session and navigates,
                                        // returning before the failure message.
                                        string sValue = Layout.ReadValue(StringDecoder.DecodeString(73249), 0, -1);
                                        if (!string.IsNullOrEmpty(sValue))
                                            Toast.MakeText((Android.Content.Context)Activity, StringDecoder.DecodeString(130423) + sValue, ToastLength.Short).Show();
                                        activity.RegisterSession(activity.HandlerContext.ContextId, false, DisplayMode2.Mode9);
                                        Navigator.Navigate(ConfiguredApplication.Instance.AppState);
                                        return;
                                    }
                                }
                            }
                            ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(130440));
                            break;
                        }
                    case Rank.Rank17:
                        {
                            activity.ToggleAndRefresh();
                            break;
                        }
                    case Rank.Rank3:
                        {
                            // The field name comes from the one-based attribute. An empty string
                            // read from it shows no dialog.
                            string sField = ReadAttribute(StringDecoder.DecodeString(129683) + (_ButtonPressed + 1).ToString(), "");
                            string sText = Activity.ReadString(sField, 0, -1);
                            if (!string.IsNullOrEmpty(sText))
                                Activity.ShowDialog(ConfiguredApplication.Instance.GetResourceString(2131427535) + sText + ConfiguredApplication.Instance.GetResourceString(2131427571));
                            break;
                        }
                    case Rank.Rank8:
                        {
                            string sField = ReadAttribute(StringDecoder.DecodeString(129683) + (_ButtonPressed + 1).ToString(), "");
                            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(130590) + sField);
                            string sTarget = "";
                            if (!string.IsNullOrEmpty(sField))
                            {
                                // One prefix marks text to resolve from the page cache, with its
                                // first character dropped. Two other prefixes mark a value used as
                                // the target directly. Anything else is looked up as a field name,
                                // and that field's value is used.
                                if (sField.StartsWith(StringDecoder.DecodeString(91903)))
                                {
                                    sTarget = PageCache.ResolveText(sField.Substring(1), activity.HandlerContext.Document, activity.HandlerContext.ContextId2);
                                }
                                else if (sField.StartsWith(StringDecoder.DecodeString(4018)) || sField.StartsWith(StringDecoder.DecodeString(4033)))
                                {
                                    sTarget = sField;
                                }
                                else
                                {
                                    TabNode field = Activity.FindField(sField);
                                    if (field != null)
                                        sTarget = ((UploadFieldBase)field).GetValue();
                                }

                                ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(130633) + sTarget);
                                // Sharing happens only when a non-empty target was resolved.
                                if (!string.IsNullOrEmpty(sTarget))
                                    FileActions.ShareFile((Android.Content.Context)Activity, sTarget);
                            }
                            break;
                        }
                    case Rank.Rank5:
                        {
                            // The file is looked up by the item's name in the data directory. The
                            // recorded element notes the name, whether the file existed, and
                            // whether opening it succeeded, so a missing file records both as
                            // False.
                            string sFilePath = Misc.CombinePath(ConfiguredApplication.Instance.DataDirectory, item.GetName());
                            bool bFileExists = false;
                            bool bOpened = false;
                            XmlElement newNode = new XmlDocument().CreateElement("TextBoxReference");
                            if (File.Exists(sFilePath))
                            {
                                bFileExists = true;
                                bOpened = Activity.EnsureLocationPermission(sFilePath);
                            }
                            else
                            {
                                bFileExists = false;
                                ConfiguredApplication.ShowMessage(ConfiguredApplication.Instance.GetResourceString(2131427402));
                            }
                            newNode.SetAttribute(StringDecoder.DecodeString(130011), item.GetName());
                            newNode.SetAttribute(StringDecoder.DecodeString(130642), bFileExists.ToString());
                            newNode.SetAttribute("Checked", bOpened.ToString());
                            MarkButtonAsChecked(item, sButtonName, newNode);
                            break;
                        }
                    case Rank.Rank20:
                        {
                            ConfiguredApplication.Instance.SetInvokingNuggetSource(this);
                            // A NuggetListField loads its options instead of showing the secondary
                            // text.
                            if (this is NuggetListField)
                            {
                                ((NuggetListField)this).LoadOptions();
                                break;
                            }
                            string sSecondary = ConfiguredApplication.Instance.GetSecondaryText();
                            if (!string.IsNullOrEmpty(sSecondary))
                                Annotation.Dialogs.ShowAlert((Android.Content.Context)Activity, sSecondary, "");
                            break;
                        }
                    case Rank.Rank21:
                        {
                            ConfiguredApplication.Instance.SetInvokingNuggetSource(this);
                            // ExecuteAction sets the secondary text, which is read back
                            // immediately and shown if non-empty.
                            aForm.ExecuteAction();
                            string sSecondary = ConfiguredApplication.Instance.GetSecondaryText();
                            if (!string.IsNullOrEmpty(sSecondary))
                                Annotation.Dialogs.ShowAlert((Android.Content.Context)Activity, sSecondary, "");
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Walks sections, then controls, then fields under the activity root. It clears every
        /// UploadFieldBase except two named fields, then reloads the document. This panel's own
        /// SetValue(string) does nothing, so its recorded presses are not cleared.
        /// </summary>
        private void OnClearConfirmed(object sender, DialogClickEventArgs e)
        {
            foreach (FormSection section in Activity.Root.Children)
            {
                foreach (ControlNode control in section.Children)
                {
                    foreach (TabNode field in control.Children)
                    {
                        if (field is UploadFieldBase)
                        {
                            if (field.Name != StringDecoder.DecodeString(130661) && field.Name != StringDecoder.DecodeString(130684))
                                ((UploadFieldBase)field).SetValue("");
                        }
                    }
                }
            }

            ((XmlDocumentActivity)Activity).ReloadDocument();
        }

        /// <summary>
        /// Uses the processor held in the application's callback to record the last pressed
        /// button's entry, then retries that button's import. On success it disables the button and
        /// unlocks the next one. It requires a valid _ButtonPressed from a prior click.
        /// </summary>
        public void RefreshFromSession()
        {
            if (ConfiguredApplication.theApp.Callback?.Value != null)
            {
                FormXmlProcessor processor = (FormXmlProcessor)ConfiguredApplication.theApp.Callback.Value;
                ControlItem item = Items[_ButtonPressed];
                XmlDocumentActivity activity = Activity as XmlDocumentActivity;
                string sButtonName = GetButtonName(_ButtonPressed);
                MarkButtonAsChecked(Items[_ButtonPressed], sButtonName, processor);
                if (activity.TryImportFile(Name + StringDecoder.DecodeString(4050) + sButtonName))
                {
                    item.Disable();
                    EnableNextItem(_ButtonPressed);
                }
            }
        }

        /// <summary>
        /// With three buttons, pressing index 0 enables index 1 and sets AllowNext to false.
        /// Pressing index 2 sets it to true. The owner form is notified whether or not _Hide is
        /// set.
        /// </summary>
        private void EnableNextItem(int index)
        {
            if (_Hide)
            {
                if (Items.Count > index + 1)
                {
                    Items[index + 1].GetControl().Enabled = true;
                    _AlignToCenter = false;
                }
                else
                {
                    _AlignToCenter = true;
                }
            }

            OwnerForm.NotifyChanged(this, 0);
        }

        /// <summary>
        /// The panel's state is kept as XML through BuildXml and SetValue(XmlElement), not as a
        /// string, so GetValue returns null and SetValue(string) ignores its input.
        /// </summary>
        public override string GetValue()
        {
            return null;
        }

        public override void SetValue(string value)
        {
        }

        /// <summary>
        /// Disables every button except those of kinds Rank4, Rank9, Rank10 and Rank11, which keep
        /// their current state.
        /// </summary>
        public override void ResetValue()
        {
            int i = 0;
            while (i < Items.Count)
            {
                if (GetActionKind(i) != Rank.Rank4 && GetActionKind(i) != Rank.Rank9 && GetActionKind(i) != Rank.Rank10 && GetActionKind(i) != Rank.Rank11)
                { Items[i].GetControl().Enabled = false; }
                i += 1;
            }
        }

        public override void SetChildVisibility(View view)
        {
            if (Items.Count > 0)
            {
                // When the first button's parent is not the root container, the buttons sit in a
                // shared group, and the group is configured once instead of each button.
                if (ViewHelpers.FindParentViewGroup(Items[0].GetControl()) != Root.ContainerView)
                {
                    ViewHelpers.ConfigureTab(ViewHelpers.FindParentViewGroup(Items[0].GetControl()), view);
                    return;
                }

                for (int i = 0; i < Items.Count; i++)
                    ViewHelpers.ConfigureTab(Items[i].GetControl(), view);
            }
        }

        /// <summary>
        /// Restores state written by SerializeItems. For each button, the child element named after
        /// the button is stored again, and that button is disabled unless its kind is one of the
        /// four left active. If a button name occurs twice, SelectSingleNode returns the first
        /// match.
        /// </summary>
        public override void SetValue(XmlElement value)
        {
            _AlignToCenter = true;
            if (value != null)
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    string sButtonName = GetButtonName(i);
                    XmlElement node = value.SelectSingleNode(sButtonName) as XmlElement;
                    if (node != null)
                    {
                        StoreObject(Items[i], node);
                        if (GetActionKind(i) != Rank.Rank4 && GetActionKind(i) != Rank.Rank9 && GetActionKind(i) != Rank.Rank10 && GetActionKind(i) != Rank.Rank11)
                        { Items[i].GetControl().Enabled = false; }
                    }
                }

                // The Status value matched here is the one SerializeItems writes when AllowNext is
                // false. Without a Status attribute, AllowNext stays true.
                if (value.GetAttribute("Status") == StringDecoder.DecodeString(4827))
                    _AlignToCenter = false;
            }
        }

        /// <summary>
        /// Reads the same Button{index} attribute the constructor checked, so every created item
        /// has a non-empty name.
        /// </summary>
        private string GetButtonName(int index)
        {
            return xmlElement.GetAttribute("Button" + index.ToString());
        }

        protected object FindStoredObject(ControlItem item)
        {
            if (item != null)
                return FindStoredObject(item.GetControl());
            return null;
        }

        /// <summary>
        /// Returns null when the table has not been created yet or has no entry for the view.
        /// </summary>
        protected object FindStoredObject(View view)
        {
            if (storedObjects != null)
            {
                if (storedObjects.ContainsKey(view))
                    return storedObjects[view];
            }
            return null;
        }

        public override XmlElement BuildXml(XmlDocument MyDocumentContainer)
        {
            return SerializeItems(MyDocumentContainer, true, null);
        }

        /// <summary>
        /// Emits one child per button that has a stored element. Buttons without one are omitted.
        /// The child is named after the button, or TextBoxReference when naming is off or the name
        /// is empty. Its inner XML and attributes are copied from the stored element.
        /// SpecialValueRender is added only when the value list has exactly one entry per button.
        /// </summary>
        protected XmlElement SerializeItems(XmlDocument MyDocumentContainer, bool bTryAssignName, Collection<string> ListOfValues)
        {
            XmlElement aControlRender = base.BuildXml(MyDocumentContainer);
            for (int index = 0; index < Items.Count; index++)
            {
                string theElementName = null;
                if (bTryAssignName)
                    theElementName = GetButtonName(index);
                if (string.IsNullOrEmpty(theElementName))
                    theElementName = "TextBoxReference";
                XmlElement theCustomButton = FindStoredObject(Items[index]) as XmlElement;
                if (theCustomButton != null)
                {
                    XmlElement myNewElement = aControlRender.OwnerDocument.CreateElement(theElementName);
                    myNewElement.InnerXml = theCustomButton.InnerXml;
                    foreach (XmlAttribute XAtt in theCustomButton.Attributes)
                    { myNewElement.SetAttribute(XAtt.Name, XAtt.Value); }
                    if (ListOfValues != null)
                        if (ListOfValues.Count == Items.Count)
                            myNewElement.SetAttribute("SpecialValueRender", ListOfValues[index]);

                    aControlRender.AppendChild(myNewElement);
                }
            }

            // Status is written only when _Hide is set, recording AllowNext so that
            // SetValue(XmlElement) can restore it.
            if (_Hide)
                aControlRender.SetAttribute("Status", _AlignToCenter ? StringDecoder.DecodeString(4830) : StringDecoder.DecodeString(4827));

            return aControlRender;
        }

        /// <summary>
        /// When the controlling boolean attribute is set, lists the text of each button without a
        /// stored entry or whose entry lacks Checked="true". Entries recorded by the time and value
        /// overloads carry no Checked attribute, so they are listed too. Returns null when the
        /// attribute is off or every button is checked.
        /// </summary>
        protected TextPair BuildResultMessage()
        {
            if (GetBoolAttribute(StringDecoder.DecodeString(92910), false))
            {
                System.Text.StringBuilder theMessage = new System.Text.StringBuilder();
                for (int index = 0; index < Items.Count; index++)
                {
                    XmlElement theCustomButton = FindStoredObject(Items[index]) as XmlElement;
                    if (theCustomButton == null || !XmlHelper.GetBoolAttribute(theCustomButton, "Checked", false))
                        theMessage.AppendLine(Items[index].GetText());
                }

                if (theMessage.Length > 0)
                {
                    return new TextPair() { Name = ConfiguredApplication.Instance.GetResourceString(2131427472) + theMessage.ToString() };
                }
            }

            return null;
        }
    }
}
