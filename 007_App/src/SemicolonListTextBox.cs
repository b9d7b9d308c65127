/*
 * Text box whose text holds a list of entries. Each entry is checked against a length rule and
 * against an attribute read through TextSource. Entries are read by deleting the DecodeString(59)
 * string and splitting on carriage returns. They are written back joined by that string, with one
 * more at the end. ValidateEntries runs on every focus change, on Enter through HandleEnterKey,
 * and from CompleteCurrentWord. The showingMessage and handlingKey flags link those paths: one
 * stops validation from re-entering while a message shows, the other stops RemoveEntry adding the
 * trailing string during key handling.
 */
using App;
using Android.Content;
using Android.Views;
using System;

namespace App
{
    public class SemicolonListTextBox : nornedex.Android.UI.TextBox
    {
        /// <summary>
        /// True only for the span of a ShowMessage call.
        /// </summary>
        private bool showingMessage;
        private string searchTerm;
        private string lookupKey;
        private int lookupIndex;
        private int lookupOffset;
        private TabNode textSource;
        /// <summary>
        /// True for the span of HandleEnterKey; RemoveEntry reads it to decide whether to add the
        /// trailing string.
        /// </summary>
        private bool handlingKey;

        public SemicolonListTextBox(Context context) : base(context)
        {
            // Registers OnFocusChange for focus changes on this box.
            ViewHelpers.BindFocusChange(this, OnFocusChange);
        }

        public int LookupOffset
        {
            get
            {
                return lookupOffset;
            }
            set
            {
                lookupOffset = value;
            }
        }

        public event EventHandler EnterPressed;

        public event EventHandler FocusLost;

        public string LookupKey
        {
            get
            {
                return lookupKey;
            }
            set
            {
                lookupKey = value;
            }
        }

        public string SearchTerm
        {
            get
            {
                return searchTerm;
            }
            set
            {
                searchTerm = value;
            }
        }

        public int LookupIndex
        {
            get
            {
                return lookupIndex;
            }
            set
            {
                lookupIndex = value;
            }
        }

        public TabNode TextSource
        {
            get
            {
                return textSource;
            }
            set
            {
                textSource = value;
            }
        }

        /// <summary>
        /// e is not inspected, so this runs on focus gain as well as loss, and raises FocusLost
        /// either way. A focus change that arrives while ShowMessage is running skips both steps.
        /// </summary>
        private void OnFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (!showingMessage)
            {
                ValidateEntries();
                if (FocusLost != null)
                {
                    FocusLost(this, null);
                }
            }
        }

        public bool CompleteCurrentWord()
        {
            return ValidateEntries();
        }

        /// <summary>
        /// Returns true only when an entry was rejected and the text rewritten. Returns false when
        /// TextSource is null, SearchTerm is empty, the length spec is zero or negative, or every
        /// entry passes.
        /// </summary>
        private bool ValidateEntries()
        {
            if (textSource != null && !string.IsNullOrEmpty(searchTerm))
            {
                // Two allowed lengths are packed into this number as two-digit parts: 1208 allows
                // entries of 8 or 12 characters.
                int lengthSpec = textSource.Activity.ReadInt(searchTerm, lookupIndex, this.lookupOffset);
                // Wraps the lowercased attribute in the DecodeString(74750) string. Each entry is
                // wrapped the same way before the IndexOf below, so the match ignores case.
                string knownValues = StringDecoder.DecodeString(74750) + textSource.ReadAttribute(StringDecoder.DecodeString(114533), "").ToLower() + StringDecoder.DecodeString(74750);
                if (lengthSpec > 0)
                {
                    string[] entries = ViewHelpers.GetViewText(this).Replace(StringDecoder.DecodeString(59), "").Split('\r');
                    if (entries.Length != 0)
                    {
                        string rejected = "";
                        for (int i = 0; i < entries.Length; i++)
                        {
                            string entry = entries[i];
                            // Empty pieces are skipped; only the first failing entry is recorded,
                            // because both checks break out of the loop.
                            if (entry.Length > 0)
                            {
                                if (entry.Length != lengthSpec % 100 && entry.Length != lengthSpec / 100 % 100)
                                {
                                    ShowMessage(nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427448) + entry + StringDecoder.DecodeString(105967));
                                    rejected = entry;
                                    break;
                                }
                                if (knownValues.IndexOf(StringDecoder.DecodeString(74750) + entry.ToLower() + StringDecoder.DecodeString(74750)) != -1)
                                {
                                    ShowMessage(nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427452) + entry + StringDecoder.DecodeString(105967));
                                    rejected = entry;
                                    break;
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(rejected))
                        {
                            // Rebuilds the text from every entry not equal to the rejected one, so
                            // duplicates of it are dropped too. Entries are joined with the
                            // DecodeString(59) string.
                            ViewHelpers.SetViewText(this, "");
                            for (int j = 0; j < entries.Length; j++)
                            {
                                string entry = entries[j];
                                if (!(entry == rejected))
                                {
                                    string current = ViewHelpers.GetViewText(this);
                                    if (current != "")
                                    {
                                        ViewHelpers.SetViewText(this, current + StringDecoder.DecodeString(59));
                                    }
                                    ViewHelpers.SetViewText(this, ViewHelpers.GetViewText(this) + entry);
                                }
                            }
                            string result = ViewHelpers.GetViewText(this);
                            if (result.Length > 0 && !result.EndsWith(StringDecoder.DecodeString(59)))
                            {
                                ViewHelpers.SetViewText(this, ViewHelpers.GetViewText(this) + StringDecoder.DecodeString(59));
                            }
                            ViewHelpers.ClearTextBox(this);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Holds showingMessage true across the call so OnFocusChange does not validate again while
        /// the message is shown.
        /// </summary>
        private void ShowMessage(string message)
        {
            showingMessage = true;
            nornedex.General.Forms.ConfiguredApplication.ShowMessage(message);
            showingMessage = false;
        }

        /// <summary>
        /// Only a carriage return is acted on. If validation rejected an entry, the key is marked
        /// handled; otherwise EnterPressed is raised.
        /// </summary>
        protected void HandleEnterKey(Annotation.CharEventArgs e)
        {
            handlingKey = true;
            if (e.Character == '\r')
            {
                if (ValidateEntries())
                {
                    e.Handled = true;
                }
                else if (EnterPressed != null)
                {
                    EnterPressed(this, null);
                }
            }
            handlingKey = false;
        }

        /// <summary>
        /// Rebuilds the text from last entry to first by prepending, which keeps the original
        /// order. Only the first match met (the last one in the text) is dropped. For entries A, B,
        /// A, removing A leaves A then B. Returns whether anything was removed.
        /// </summary>
        internal bool RemoveEntry(string value)
        {
            bool result = false;
            string[] entries = ViewHelpers.GetViewText(this).Replace(StringDecoder.DecodeString(59), "").Split('\r');
            if (entries.Length != 0)
            {
                base.Text = "";
                for (var i = 0; i < entries.Length; i++)
                {
                    string entry = entries[entries.Length - 1 - i];
                    if (entry != value)
                    {
                        if (base.Text != "")
                        {
                            base.Text = StringDecoder.DecodeString(59) + base.Text;
                        }
                        base.Text = entry + base.Text;
                    }
                    else if (!result)
                    {
                        result = true;
                    }
                    else
                    {
                        if (base.Text != "")
                        {
                            base.Text = StringDecoder.DecodeString(59) + base.Text;
                        }
                        base.Text = entry + base.Text;
                    }
                }
                // Skips the trailing string while an Enter key is being handled.
                if (!handlingKey && ViewHelpers.GetViewText(this).Length > 0 && !ViewHelpers.GetViewText(this).EndsWith(StringDecoder.DecodeString(59)))
                {
                    ViewHelpers.SetViewText(this, ViewHelpers.GetViewText(this) + StringDecoder.DecodeString(59));
                }
                ViewHelpers.ClearTextBox(this);
            }
            return result;
        }

        /// <summary>
        /// Counts only non-empty pieces; empty text splits into one empty piece and gives 0.
        /// </summary>
        public int EntryCount
        {
            get
            {
                string[] entries = ViewHelpers.GetViewText(this).Replace(StringDecoder.DecodeString(59), "").Split('\r');
                int count = 0;
                for (int i = 0; i < entries.Length; i++)
                {
                    if (!string.IsNullOrEmpty(entries[i]))
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Needs TextSource to be non-null, since it is read without a check. A missing count
        /// string leaves expected at -1, which never equals EntryCount, so the message is returned.
        /// A non-numeric string makes int.Parse throw. Returns null when the counts agree.
        /// </summary>
        internal string BuildCountText()
        {
            string text = textSource.Activity.ReadString(lookupKey, lookupIndex, this.lookupOffset);
            int expected = -1;
            if (!string.IsNullOrEmpty(text))
            {
                expected = int.Parse(text);
            }
            if (expected != EntryCount)
            {
                // The second format argument is a resource string unless the count is exactly 1,
                // when it is empty.
                return string.Format(nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427556), EntryCount, (EntryCount != 1) ? nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427514) : "");
            }
            return null;
        }
    }
}
