/*
 * Extends a choice collection with an optional free-text box whose text counts as one more choice
 * and is saved to and restored from XML. The constructor subscribes each editor's CheckedChanged
 * to OnTextChanged when a click handler is given. ApplyView sets the box up against the parent
 * and, given a handler, binds its text changes too. LoadFromXml raises isLoading so that changes
 * made while loading never reach the handler. SaveToXml and CheckedCount ignore the box when its
 * trimmed text is empty or still equals the resource text.
 */
using System;
using System.Xml;

using Android.Util;
using Android.Content;
using Android.Views;
using Android.App;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Text.Method;
using Android.Views.InputMethods;
using Android.Widget;
using Android.OS;
using Android.Runtime;


using nornedex.Android.UI;
using nornedex.Android;
using nornedex.General.Forms;

namespace App
{
    public class TextBoxItem : ViewItemCollection
    {
        /// <summary>
        /// Resource text the box starts with; an unchanged box matching it counts as empty in
        /// SaveToXml and CheckedCount.
        /// </summary>
        private static string otherItemText = ConfiguredApplication.Instance.GetResourceString(2131427430);
        private EventHandler postClickHandler;
        private TextBox otherTextBox;

        public TextBoxItem(int id, bool isMultiple, bool hasOtherItem, ChoiceNugget nugget) : this(id, isMultiple, hasOtherItem, null, nugget)
        {
        }
        public TextBoxItem(int id, bool isMultiple, bool hasOtherItem, EventHandler clickHandler, ChoiceNugget nugget) : base(id, isMultiple, nugget)
        {
            // Without a handler, neither the editors nor the box are wired to OnTextChanged.
            if (clickHandler != null)
            {
                foreach (ValueEditor2 editor in Items)
                {
                    editor.CheckedChanged += new EventHandler(OnTextChanged);
                }
                postClickHandler = clickHandler;
            }
            if (hasOtherItem)
            {
                CreateOtherTextBox(otherItemText);
            }
        }

        public override int ApplyView(View parent, int position, int width)
        {
            position = base.ApplyView(parent, position, width);

            // Null when no other item was requested or loaded, or after ClearAll.
            if (otherTextBox != null)
            {
                ViewHelpers.ConfigureTab(otherTextBox, parent);

                if (postClickHandler != null)
                {
                    ViewHelpers.BindTextChanged(otherTextBox, OnTextChanged);
                }
            }

            return position;
        }

        public override void ClearAll()
        {
            base.ClearAll();

            if (otherTextBox != null)
            {
                ViewHelpers.RemoveFromParent(otherTextBox);
                // Nulling the field makes later ApplyView, SaveToXml and CheckedCount skip the
                // box.
                otherTextBox = null;
            }
        }

        public override void SaveToXml(XmlDocument document, XmlElement parentElement, string itemName)
        {
            base.SaveToXml(document, parentElement, itemName);

            if (otherTextBox != null)
            {
                string value = ViewHelpers.GetViewText(otherTextBox).Trim();
                if (value != "")
                {
                    // A box still showing the resource text is not written, so it is not reloaded
                    // as a real value.
                    if (value != otherItemText)
                    {
                        // add new Item
                        XmlElement newItemElement = document.CreateElement(itemName);
                        // No key attribute is set, which is how LoadFromXml later recognises this
                        // element as the free-text entry.
                        newItemElement.SetAttribute(StringDecoder.DecodeString(68316), value);
                        parentElement.AppendChild(newItemElement);
                    }
                }
            }
        }

        private bool isLoading = false;

        public override void LoadFromXml(XmlNodeList nodes)
        {
            // Suppresses OnTextChanged while the base load and box creation change state.
            isLoading = true;

            base.LoadFromXml(nodes);

            foreach (XmlNode node in nodes)
            {
                XmlElement element = (XmlElement)node;
                string key = element.GetAttribute(StringDecoder.DecodeString(74677));
                // Only the first element without a key is used; the loop stops there even when its
                // text is empty.
                if (key == "")
                {
                    // add Item
                    string displayText = element.GetAttribute(StringDecoder.DecodeString(68316));
                    if (string.IsNullOrEmpty(displayText))
                    {
                        break;
                    }

                    // The new box is configured and bound only when ApplyView runs afterwards.
                    CreateOtherTextBox(displayText);

                    break;
                }
            }

            isLoading = false;
        }

        private void CreateOtherTextBox(string text)
        {
            otherTextBox = ViewHelpers.InflateTextBox(null);
            // Width is twice the default layout width and height three times the inflated height.
            ViewHelpers.SetSize(otherTextBox, Layout.DefaultWidth * 2, otherTextBox.Height * 3);
            ViewHelpers.ApplyMinLines(otherTextBox, -1);
            ViewHelpers.SetViewText(otherTextBox, text);
        }

        public void OnTextChanged(object sender, EventArgs e)
        {
            if (postClickHandler != null && !isLoading)
            {
                // Subscribers receive this collection as sender and null event args, whatever
                // raised the change.
                postClickHandler(this, null);
            }
        }

        public override int CheckedCount
        {
            get
            {
                // For example, two checked editors plus a box reading "blue" give 3, while an
                // empty or unchanged box leaves 2.
                int count = base.CheckedCount;
                if (otherTextBox != null)
                {
                    string text = ViewHelpers.GetViewText(otherTextBox).Trim();
                    if (!string.IsNullOrEmpty(text))
                    {
                        if (text != otherItemText)
                        {
                            count++;
                        }
                    }
                }

                return count;
            }
        }
    }
}
