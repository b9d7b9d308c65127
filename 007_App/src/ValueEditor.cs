/*
 * Wraps a SemicolonListTextBox as an editable list of entries that page and report consumers can
 * read. Pressing Enter raises the Changed event, while losing focus notifies the owning form
 * instead. GetNames splits the text into names, CreateReport summarises it, and CheckValue and
 * Index expose entry removal and the entry count.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using nornedex.General;
using nornedex.General.Forms;
using Mono.Data.Sqlite;
using System.Xml;

namespace App
{
    public class ValueEditor : IdentityTextBox, IPageSource, IReportSource
    {
        /// <summary>
        /// Backing delegate for Changed; it is null until a handler is added, which OnEnterPressed
        /// checks.
        /// </summary>
        private EventHandler changed;

        public ValueEditor(ControlNode node, XmlElement element)
            : base(node, element, true, true, InputTypes.ClassText)
        {
            SemicolonListTextBox gridViewEx = (SemicolonListTextBox)base.MainView;
            gridViewEx.EnterPressed += OnEnterPressed;
            gridViewEx.FocusLost += OnFocusLost;
            ViewHelpers.ApplyTextBoxHint(this, gridViewEx);
        }

        public event EventHandler Changed
        {
            add
            {
                // Retries the combine until no other thread replaced the delegate between the read
                // and the CompareExchange, so concurrent subscriptions are not lost.
                EventHandler eventHandler = this.changed;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)System.Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.changed, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                // Same retry loop as add, removing the handler instead.
                EventHandler eventHandler = this.changed;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)System.Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.changed, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        private void OnFocusLost(object sender, System.EventArgs e)
        {
            // Focus loss goes to the owning form with -1 and does not raise Changed.
            OwnerForm.NotifyChanged(this, -1);
        }

        private void OnEnterPressed(object sender, System.EventArgs e)
        {
            if (this.changed != null)
            {
                this.changed(this, e);
            }
        }

        string[] IPageSource.GetNames()
        {
            // Strips every occurrence of the decoded string, the same one ListSelectorField uses
            // as a separator, then splits on carriage return while keeping empty entries; for
            // example, a\r\rb gives three names, one of them empty.
            return ViewHelpers.GetViewText(this.MainView).Replace(StringDecoder.DecodeString(59), "").Split('\r', StringSplitOptions.None);
        }

        string IPageSource.GetName()
        {
            return this.ReadAttribute(StringDecoder.DecodeString(135325), "");
        }

        public TextPair CreateReport()
        {
            SemicolonListTextBox textBox = (SemicolonListTextBox)(object)this.MainView;
            // CompleteCurrentWord runs first; if it returns true the report name is a fixed
            // resource string, otherwise it is the text box's count text.
            bool v = textBox.CompleteCurrentWord();
            TextPair report = new TextPair();
            if (v)
            {
                report.Name = 
                    ConfiguredApplication.Instance.GetResourceString(2131427488);
            }
            else
            {
                report.Name = textBox.BuildCountText();
            }
            return report;
        }

        public bool CheckValue(string value)
        {
            // Returns RemoveEntry's result directly.
            return ((SemicolonListTextBox)(object)this.MainView).RemoveEntry(value);
        }

        public int Index
        {
            get
            {
                // This is the text box's entry count, not a position within it.
                return ((SemicolonListTextBox)base.MainView).EntryCount;
            }
        }
    }
}
