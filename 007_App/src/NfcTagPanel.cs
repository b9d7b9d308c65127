/*
 * Turns a configured form field into an NFC tag reader or writer. Depending on the writer flag,
 * the constructor builds a start button and subscribes to the CrossNFC events. A writer publishes
 * the expanded template text to a discovered tag and records it once publishing is confirmed. A
 * reader takes the first well-known record of a received tag and may also push it into another
 * field's combo box. GetValue reports the captured text only after one of these paths has set
 * valueCaptured.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using System.Linq;
using System.Collections.Specialized;
using System.Web;
using nornedex.Android.UI;
using nornedex.General;
using nornedex.General.Forms;
using nornedex.Android;
using Android.Views;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.OS;
using Android.Content.Res;
using Android.App;
using Android.Views.InputMethods;
using Java.IO;
using Plugin.NFC;
using Storage;
namespace App
{
    #pragma warning disable
    public class NfcTagPanel : UploadFieldBase
    {
        /// <summary>
        /// Stands in for the button positions in Width and Height when there are no buttons;
        /// LayoutItem sets it to the top it was given.
        /// </summary>
        private int fallbackOffset = 0;
        /// <summary>
        /// Gates GetValue: tagValue is reported only after a read succeeds, a publish is confirmed,
        /// or an already written tag is matched.
        /// </summary>
        private bool valueCaptured = false;
        /// <summary>
        /// Set once in the constructor. Each NFC event handler checks it and returns early when it
        /// fires in the other mode.
        /// </summary>
        private bool isWriter = false;
        private string tagValue = null;
        /// <summary>
        /// True from the moment PublishMessage is called until the publish callback or a tag
        /// disconnect clears it. OnNfcTagDisconnected uses it to tell whether a write was cut off.
        /// </summary>
        private bool isWriting = false;
        /// <summary>
        /// Hint shown only in writer mode, between pressing the button and the start of a write or
        /// a prefix match.
        /// </summary>
        private Annotation.StyledTextView hintLabel = null;
        /// <summary>
        /// Assigned only in StartPublishing, and always to WellKnown.
        /// </summary>
        private NFCNdefTypeFormat typeFormat;
        public List<ButtonEx> buttons = new List<ButtonEx>();
        /// <summary>
        /// When set, a writer leaves alone any tag whose first record already contains this text,
        /// and checks it against the expected value instead of writing it again.
        /// </summary>
        private string tagPrefix = "";


        /// <summary>
        /// The click handler is chosen before any button exists, so the button created below starts
        /// writing or reading to match the mode. A reader gets no button when the attribute that
        /// OnNfcMessageReceived reads as its target field name is set. In that case the listener is
        /// registered on the activity instead.
        /// </summary>
        public NfcTagPanel(ControlNode parent, System.Xml.XmlElement element, bool writer)
            : base(parent, element)
        {
            isWriter = writer;
            System.EventHandler clickHandler = writer ? new System.EventHandler(OnStartWritingClicked) : new System.EventHandler(OnStartReadingClicked);
            if (isWriter || string.IsNullOrEmpty(ReadAttribute(StringDecoder.DecodeString(96218), "")))
            {
                string text = ReadAttribute(StringDecoder.DecodeString(68316), "");
                ButtonEx button = CreateButton(text, clickHandler, View, true);
                buttons.Add(button);
            }
            else
            {
                Activity.MarkListenerRegistered();
            }
            if(!string.IsNullOrEmpty(ReadAttribute(StringDecoder.DecodeString(96251), "")))
            {
                tagPrefix = ReadAttribute(StringDecoder.DecodeString(96251), "");
            }
            // Handlers are attached for both modes. Each handler filters by isWriter, and
            // OnBindComplete removes the same four.
            CrossNFC.Current.OnMessagePublished += new NdefMessagePublishedEventHandler(OnNfcMessagePublished);
            CrossNFC.Current.OnTagDiscovered += new TagDiscoveredEventHandler(OnNfcTagDiscovered);
            CrossNFC.Current.OnMessageReceived += new NdefMessageReceivedEventHandler(OnNfcMessageReceived);
            CrossNFC.Current.OnTagDisconnected += new System.EventHandler(OnNfcTagDisconnected);
            if (buttons.Count > 0)
            {
                // Two is passed alongside the button array to CreateHorizontalStack.
                Android.Views.View[] array = buttons.ToArray();
                CreateHorizontalStack(array, 2);
                if (isWriter)
                {
                    hintLabel = new Annotation.StyledTextView(this.Activity);
                    hintLabel.Text = StringDecoder.DecodeString(96300);
                    hintLabel.SetTextColor(Color.Red);
                    // Places the hint directly after the child of View that holds the first
                    // button, so it appears under the button row. It starts hidden and is shown by
                    // OnStartWritingClicked.
                    int index = ((ViewGroup)View).IndexOfChild((Android.Views.View)buttons[0].Parent) + 1;
                    ViewHelpers.AddViewToParent(hintLabel, View, index);
                    ViewHelpers.SetViewVisible(hintLabel, false);
                }
            }
        }


        /// <summary>
        /// Delegates built from the same instance method compare equal, so these newly created
        /// handlers remove the subscriptions made in the constructor.
        /// </summary>
        public override void OnBindComplete()
        {
            CrossNFC.Current.OnMessagePublished -= new NdefMessagePublishedEventHandler(OnNfcMessagePublished);
            CrossNFC.Current.OnTagDiscovered -= new TagDiscoveredEventHandler(OnNfcTagDiscovered);
            CrossNFC.Current.OnMessageReceived -= new NdefMessageReceivedEventHandler(OnNfcMessageReceived);
            CrossNFC.Current.OnTagDisconnected -= new System.EventHandler(OnNfcTagDisconnected);
        }


        /// <summary>
        /// A disconnect only produces a message while isWriting is still true, that is, after
        /// PublishMessage but before OnNfcMessagePublished has run.
        /// </summary>
        private void OnNfcTagDisconnected(object sender, EventArgs e)
        {
            if( isWriting )
            {
                isWriting = false;
                nornedex.General.Forms.ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(95938));
            }
        }


        /// <summary>
        /// RemoveButtonAt takes each button out of both its parent view and the list, so the loop
        /// ends when the list is empty.
        /// </summary>
        public void ClearButtons()
        {
            while (buttons.Count > 0)
            {
                RemoveButtonAt(0);
            }
            buttons.Clear();
        }


        /// <summary>
        /// Returns the index of the first button whose text matches exactly, or -1 when none does.
        /// </summary>
        public int IndexOfText(string text)
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                if (((TextView)buttons[i]).Text == text)
                {
                    return i;
                }
            }
            return -1;
        }


        public void RemoveByText(string text)
        {
            int index = this.IndexOfText(text);
            if (index != -1)
            {
                RemoveButtonAt(index);
            }
        }


        private void RemoveButtonAt(int index)
        {
            ViewHelpers.RemoveFromParent(this.buttons[index]);
            this.buttons.RemoveAt(index);
        }


        /// <summary>
        /// True only for a ButtonEx that is held in this panel's list.
        /// </summary>
        public override bool ContainsView(Android.Views.View view)
        {
            return view is ButtonEx && this.buttons != null && this.buttons.IndexOf((ButtonEx)view) != -1;
        }
        /// <summary>
        /// Reports the Bottom of the last button rather than a width; with no buttons it returns
        /// the top recorded by LayoutItem.
        /// </summary>
        public override int Width
        {
            get
            {
                if (buttons.Count > 0)
                {
                    return (buttons[buttons.Count - 1]).Bottom;
                }
                return fallbackOffset;
            }
        }
        /// <summary>
        /// Reports the Top of the first button; with no buttons it returns the top recorded by
        /// LayoutItem.
        /// </summary>
        public override int Height
        {
            get
            {
                if (buttons.Count > 0)
                {
                    return (buttons[0]).Top;
                }
                return fallbackOffset;
            }
        }
        /// <summary>
        /// Shows or hides the buttons rather than changing their Enabled flag.
        /// </summary>
        public override void SetEnabledState(bool enabled)
        {
            using (List<ButtonEx>.Enumerator enumerator = this.buttons.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ButtonEx current = enumerator.Current;
                    ViewHelpers.SetViewVisible(current, enabled);
                }
            }
        }
        public override void DetachViews()
        {
            using (List<ButtonEx>.Enumerator enumerator = this.buttons.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ViewHelpers.DisableViewTree(enumerator.Current);
                }
            }
        }
        /// <summary>
        /// A single button is centred: with width 300 and a 100-wide button, it is placed at left
        /// 100. Several buttons are laid left to right with a scaled margin between them: widths 80
        /// and 90 with a margin of 10 give lefts 0 and 90. With no buttons, only the top is
        /// remembered.
        /// </summary>
        public override void LayoutItem(int top, int width)
        {
            if (this.buttons.Count == 1)
            {
                ViewHelpers.SetPosition(this.buttons[0], (width - this.buttons[0].Width) / 2, top);
                return;
            }
            if (this.buttons.Count > 0)
            {
                int left = 0;
                int margin = base.ScaleWidth(App.Layout.Margin);
                for (int i = 0; i < this.buttons.Count; i++)
                {
                    ViewHelpers.SetPosition(this.buttons[i], left, top);
                    left += this.buttons[i].Width + margin;
                }
                return;
            }
            this.fallbackOffset = top;
        }


        /// <summary>
        /// Creates the shared tag table on first use, then stores data for the view through
        /// ReplaceEntry.
        /// </summary>
        protected void StoreViewData(Android.Views.View view, object data)
        {
            if (base.tags == null)
            {
                base.tags = new System.Collections.Hashtable();
            }
            ConfiguredApplication.Instance.ReplaceEntry(base.tags, view, data);
        }


        private void ResetButtonData(ButtonEx button, string text)
        {
            StoreViewData(button, null);
        }

        /// <summary>
        /// isWriting is cleared first, so a later disconnect no longer shows the interrupted-write
        /// message. A publish counts as done only when the returned tag has at least one record.
        /// The value was already stored in tagValue by OnNfcTagDiscovered; this marks it captured,
        /// disables and relabels the button, and stops publishing.
        /// </summary>
        private async void OnNfcMessagePublished(ITagInfo tagInfo)
        {
            isWriting = false;
            if (!isWriter)
            {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(205308));
                return;
            }
            if (tagInfo != null && tagInfo.SerialNumber != null)
            {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(205417) + tagInfo.SerialNumber);
            }
            else
            {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(205472));
            }
            if (tagInfo != null && tagInfo.Records != null && tagInfo.Records.Length != 0)
            {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(205547) + tagInfo.Records.GetValue(0)?.ToString());
                valueCaptured = true;
                if (this.buttons != null && this.buttons.Count > 0)
                {
                    ViewHelpers.DisableViewTree2(this.buttons[0]);
                    ViewHelpers.SetViewText(this.buttons[0], StringDecoder.DecodeString(205624));
                }
                CrossNFC.Current.StopPublishing();
            }
            else
            {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(205647));
            }
        }

        /// <summary>
        /// Reader path. Only the first record is used, and only when its type format is WellKnown.
        /// Its Message becomes the field value. Without such a record, message stays null and
        /// nothing beyond a log entry happens.
        /// </summary>
        private async void OnNfcMessageReceived(ITagInfo tagInfo)
        {
            if (isWriter)
            {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(205722));
                return;
            }
            if (tagInfo != null)
            {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(205827) + tagInfo.SerialNumber);
                string message = null;
                if (tagInfo.Records != null && tagInfo.Records.Length != 0)
                {
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(205880));
                    NFCNdefRecord ndefRecord = (NFCNdefRecord)tagInfo.Records.GetValue(0);
                    if (ndefRecord != null && ndefRecord.TypeFormat == NFCNdefTypeFormat.WellKnown)
                    {
                        message = ndefRecord.Message;
                        this.valueCaptured = true;
                        this.tagValue = message;
                        ViewHelpers.LogInfo(StringDecoder.DecodeString(205957) + message);
                    }
                }
                if (message == null)
                {
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(206036));
                }
                else
                {
                    // The same attribute that decides in the constructor whether a reader gets a
                    // button. Here it names the form field that the tag content is pushed into.
                    string text = ReadAttribute(StringDecoder.DecodeString(96218), "");
                    if (!string.IsNullOrEmpty(text))
                    {
                        ViewHelpers.LogInfo(StringDecoder.DecodeString(206109) + text);
                        TabNode target = Activity.FindField(text);
                        ChildEntry entry = ViewHelpers.ParseTarget(message, target);
                        // A non-empty Id means ParseTarget resolved the message to an entry
                        // directly, and that entry is handed to the target combo. Otherwise, the
                        // entry name is examined as a query string.
                        if (entry.Id != Guid.Empty)
                        {
                            ViewHelpers.LogInfo(StringDecoder.DecodeString(206180) + entry.Name);
                            if (target != null)
                            {
                                ViewHelpers.LogInfo(StringDecoder.DecodeString(206247) + entry.Name);
                                ComboOptionControl combo = (object)target as ComboOptionControl;
                                if (combo != null)
                                {
                                    ViewHelpers.LogInfo(StringDecoder.DecodeString(206324) + entry.Name);
                                    combo.SetHandler(entry);
                                }
                            }
                        }
                        else if (entry.Name.Contains(StringDecoder.DecodeString(206476)))
                        {
                            // ParseQueryString splits the name into key/value pairs. Three named
                            // values are read, plus the value of whichever key comes first, which
                            // SelectByKeyValue uses when the list-switching attribute is off.
                            NameValueCollection nameValueCollection = HttpUtility.ParseQueryString(entry.Name);
                            string itemValue = nameValueCollection.Get(StringDecoder.DecodeString(6761));
                            string listIdText = nameValueCollection.Get(StringDecoder.DecodeString(206537));
                            string typeText = nameValueCollection.Get(StringDecoder.DecodeString(3100));
                            string firstValue = nameValueCollection.Get(nameValueCollection.GetKey(0));
                            if (target != null)
                            {
                                ViewHelpers.LogInfo(StringDecoder.DecodeString(206247) + entry.Name);
                                if ((object)target is ComboOptionControl)
                                {
                                    ViewHelpers.LogInfo(StringDecoder.DecodeString(206324) + entry.Name);
                                    ComboOptionControl combo = (ComboOptionControl)(object)target;
                                    // When the boolean attribute is on, the combo is first
                                    // switched to the list whose id the tag carries and refilled
                                    // from the store. The tag's type and item values are then
                                    // formatted and parsed again against that list. A list id that
                                    // does not parse, or equals -1, leaves the combo unchanged.
                                    if (this.GetBoolAttribute(StringDecoder.DecodeString(206546), false))
                                    {
                                        int listId = -1;
                                        if (int.TryParse(listIdText, out listId) && listId != -1)
                                        {
                                            combo.GetComboBox().ListIdInUse = listId;
                                            Application.Store.FillComboBox((ComboBox)combo.GetComboBox(), listId);
                                            entry = ViewHelpers.ParseTarget(string.Format(StringDecoder.DecodeString(206593), typeText, itemValue), target);
                                            if (entry.Id != Guid.Empty)
                                            {
                                                combo.SetHandler(entry);
                                            }
                                            else
                                            {
                                                // Fallback when the reformatted value does not
                                                // resolve: itemValue is treated as an index, and a
                                                // non-numeric value becomes -1.
                                                bool selected = combo.SelectByIndex(ViewHelpers.ParseIntOrDefault(itemValue, -1));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        bool selected = combo.SelectByKeyValue(firstValue, listIdText, itemValue);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Shown when the tag content neither resolves to an entry nor contains
                            // the query-string marker.
                            DialogHandle dialog = nornedex.General.Forms.ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(206610));
                        }
                    }
                }
            }
            else
            {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(206651));
            }
        }

        /// <summary>
        /// Writer path, run when a tag comes into range. The value to write comes from a template
        /// attribute expanded against the activity. Every exception, including one from a null
        /// tagInfo reaching the Records assignment, is caught and only logged.
        /// </summary>
        private async void OnNfcTagDiscovered(ITagInfo tagInfo, bool formatting)
        {
            if (!isWriter)
            {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(206724));
                return;
            }
            try
            {
                if (tagInfo != null)
                {
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(206827) + tagInfo.SerialNumber);
                }
                else
                {
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(206876));
                }
                string text = this.ReadAttribute(StringDecoder.DecodeString(104481), "");
                ViewHelpers.LogInfo(StringDecoder.DecodeString(206945) + text);
                text = this.Layout.ExpandTemplate(text, null, this.Activity, null);
                // Stops before touching the tag when the device cannot write; the same decoded
                // text is used for both the log and the dialog.
                if (!CrossNFC.Current.IsWritingTagSupported)
                {
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(206982));
                    DialogHandle dialog = nornedex.General.Forms.ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(206982));
                    return;
                }
                // With a prefix configured, a tag whose first record already contains it is never
                // rewritten. If its message equals the expanded text, it counts as captured
                // exactly as after a confirmed publish. Otherwise, a wrong-tag message is shown.
                // Either way the method returns. Tags without the prefix fall through and are
                // written.
                if (!string.IsNullOrEmpty(tagPrefix))
                {
                     if (tagInfo != null && tagInfo.Records != null)
                     {
                          if (tagInfo.Records.Length != 0)
                          {
                               if (tagInfo.Records[0].Message.Contains(tagPrefix))
                               {
                                    if (tagInfo.Records[0].Message == text)
                                    {
                                         valueCaptured = true;
                                         if (this.buttons != null && this.buttons.Count > 0)
                                         {
                                              ViewHelpers.DisableViewTree2(this.buttons[0]);
                                              ViewHelpers.SetViewText(this.buttons[0], StringDecoder.DecodeString(205624));
                                              tagValue = text;
                                              if (this.hintLabel != null)
                                              {
                                                   ViewHelpers.SetViewVisible(hintLabel, false);
                                              }
                                         }
                                    }
                                    else
                                    {
                                         DialogHandle wrongTagDialog = nornedex.General.Forms.ConfiguredApplication.ShowMessage(StringDecoder.DecodeString(207031));
                                    }
                                    return;
                               }
                          }
                     }
                }
                // The record is built before the text is checked; with empty text nothing is
                // assigned or published, and tagValue keeps its previous value.
                Plugin.NFC.NFCNdefRecord ndefRecord = new Plugin.NFC.NFCNdefRecord();
                ndefRecord.TypeFormat = Plugin.NFC.NFCNdefTypeFormat.WellKnown;
                ViewHelpers.LogInfo(StringDecoder.DecodeString(207110) + text);
                if (!string.IsNullOrEmpty(text))
                {
                    this.tagValue = text;
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(207151) + this.tagValue);
                    // The text is stored before publishing, but GetValue returns it only once
                    // OnNfcMessagePublished or a prefix match sets valueCaptured.
                    ndefRecord.Payload = Plugin.NFC.NFCUtils.EncodeToByteArray(this.tagValue);
                    ndefRecord.MimeType = this.ReadAttribute(StringDecoder.DecodeString(207170), "");
                    // Replaces any records the tag already had with the single new record, and
                    // then publishes the same tagInfo.
                    tagInfo.Records = new Plugin.NFC.NFCNdefRecord[]{ndefRecord};
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(207187));
                    isWriting = true;
                    if (this.hintLabel != null)
                    {
                        ViewHelpers.SetViewVisible(this.hintLabel, false);
                    }
                    CrossNFC.Current.PublishMessage(tagInfo);
                }
            }
            catch (Exception ex)
            {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(207224) + ex.ToString());
            }
        }
        /// <summary>
        /// Shows the hint, starts listening, and switches to publish mode, so the next discovered
        /// tag goes through OnNfcTagDiscovered. Only clicks from a ButtonEx are acted on.
        /// </summary>
        protected void OnStartWritingClicked(object sender, System.EventArgs e)
        {
            if (sender is ButtonEx)
            {
                if (this.hintLabel != null)
                {
                    ViewHelpers.SetViewVisible(this.hintLabel, true);
                }
                ViewHelpers.LogInfo(StringDecoder.DecodeString(96017) + CrossNFC.Current.IsAvailable.ToString());
                ViewHelpers.LogInfo(StringDecoder.DecodeString(96060) + CrossNFC.Current.IsEnabled.ToString());
                ViewHelpers.LogInfo(StringDecoder.DecodeString(96099));
                CrossNFC.Current.StartListening();
                StartPublishing(NFCNdefTypeFormat.WellKnown);
            }
        }
        /// <summary>
        /// Reading only needs listening; records arrive through OnNfcMessageReceived.
        /// </summary>
        protected void OnStartReadingClicked(object sender, System.EventArgs e)
        {
            if (sender is ButtonEx)
            {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(96140) + CrossNFC.Current.IsAvailable.ToString());
                ViewHelpers.LogInfo(StringDecoder.DecodeString(96181) + CrossNFC.Current.IsEnabled.ToString());
                CrossNFC.Current.StartListening();
            }
        }

        /// <summary>
        /// Nothing happens when no format is given. On this path, the argument passed to
        /// StartPublishing is the negation of HasValue, so it is false. Failures are logged, not
        /// rethrown.
        /// </summary>
        private async void StartPublishing(NFCNdefTypeFormat? format = null)
        {
            try
            {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(207285));
                if (format.HasValue)
                {
                    typeFormat = Plugin.NFC.NFCNdefTypeFormat.WellKnown;
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(207300));
                    CrossNFC.Current.StartPublishing(!format.HasValue);
                }
            }
            catch (Exception ex)
            {
                ViewHelpers.LogInfo(StringDecoder.DecodeString(207331) + ex.ToString());
            }
        }
        /// <summary>
        /// Returns null until a value has been captured, even though a writer may already have
        /// stored tagValue before the publish is confirmed.
        /// </summary>
        public override string GetValue()
        {
            if (valueCaptured)
            {
                return this.tagValue;
            }
            return null;
        }
        public override void SetValue(string value)
        {
        }
        /// <summary>
        /// Only disables the buttons; valueCaptured and tagValue are left as they are.
        /// </summary>
        public override void ResetValue()
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                (buttons[i]).Enabled = false;
            }
        }
        /// <summary>
        /// When the first button sits inside a parent view group, only that group is configured and
        /// the buttons are not visited one by one; otherwise each button is configured.
        /// </summary>
        public override void SetChildVisibility(Android.Views.View view)
        {
            if (buttons.Count > 0)
            {
				if( ViewHelpers.FindParentViewGroup(this.buttons[0]) != null )
				{
					ViewHelpers.ConfigureTab(ViewHelpers.FindParentViewGroup(this.buttons[0]), view);
                    return;
                }
                for (int i = 0; i < this.buttons.Count; i++)
                {
						ViewHelpers.ConfigureTab(this.buttons[i], view);
                }
            }
        }
    }
    #pragma warning restore
}
