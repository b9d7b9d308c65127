/*
 * Holds the state of one group in a list: expanded, selected and hidden flags, a Tag, file
 * attributes, and an ordered list of mixed entries (selection entries, strings, XML documents and
 * key/value pairs). LoadItems reads the LayoutElement nodes of a layout document, has the owning
 * CheckedListElement create a control for each one, then detaches the views those controls
 * appended to the layout's LinearLayout and stores them with the controls through SetCollections.
 * ContainsText searches the string and XML entries and sets IsHidden from the result, so IsHidden
 * reflects only the most recent search. Checked reads and writes the first SelectionEntry in the
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Xml;
using System.Timers;

using nornedex.General;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using App.Files;
using Storage;

namespace App
{
    public class ItemGroup
    {

        /// <summary>
        /// In LoadItems the string form of this value is parsed with int.Parse to fetch a cache
        /// item, so it must hold an integer-looking value whenever a layout yields a
        /// ComboPreference, or a FormatException is thrown.
        /// </summary>
        private object mTag;

        private SortableItem mOwner;

        private bool mIsExpanded = false;

        private bool mIsSelected = false;

        /// <summary>
        /// Stays null until AddAttribute first runs, so the Attributes getter can return null.
        /// </summary>
        private Dictionary<string, string> mAttributes;
        private string mTitle;

        public Collection<View> Views;
        /// <summary>
        /// LoadItems builds controls only while this is null or empty, so a group that already has
        /// items is not loaded a second time.
        /// </summary>
        public Collection<TabNode> Items;
        private bool mIsHidden = false;

        public bool Enabled;

        internal Guid Identifier = Guid.Empty;

        // the entries of this item: selection entries, texts, xml documents and key/value pairs
        private Collection<object> mFormsElems = new Collection<object>();

        public string Label = "";

        public Guid ReferenceId = Guid.Empty;

        public ItemGroup()
        {
        }

        public SortableItem Owner
        {
            get
            {
                return mOwner;
            }
            set
            {
                mOwner = value;
            }
        }

        public bool IsExpanded
        {
            get
            {
                return mIsExpanded;
            }
            set
            {
                mIsExpanded = value;
            }
        }

        /// <summary>
        /// Flips only this group's own flag; the collection argument is not read.
        /// </summary>
        public void ToggleExpanded(Collection<ItemGroup> nItemGroups)
        {
            mIsExpanded = !mIsExpanded;
        }

        public bool IsSelected
        {
            get
            {
                return mIsSelected;
            }
            set
            {
                mIsSelected = value;
            }
        }

        public Dictionary<string, string> Attributes
        {
            get
            {
                return mAttributes;
            }

            set
            {
                mAttributes = value;
            }
        }

        public string Title
        {
            get
            {
                return mTitle;
            }
            set
            {
                mTitle = value;
            }
        }

        public Collection<object> Entries
        {
            get
            {
                return mFormsElems;
            }
        }

        // checked state of the first selection entry
        public bool Checked
        {
            get
            {
                // With no SelectionEntry among the entries the getter returns false and the setter
                // changes nothing.
                foreach (object elem in mFormsElems)
                {
                    if (elem is SelectionEntry)
                    {
                        SelectionEntry h = (SelectionEntry) elem;
                        return h.Checked;
                    }
                }
                return false;
            }

            set
            {
                foreach (object elem in mFormsElems)
                {
                    if (elem is SelectionEntry)
                    {
                        SelectionEntry h = (SelectionEntry) elem;
                        h.Checked = value;
                        // Stopping here keeps the setter on the same first selection entry that
                        // the getter reads.
                        break;
                    }
                }
            }
        }

        public void AddCollapsedEntry(bool nIsChecked)
        {
            mFormsElems.Add(new SelectionEntry(false, nIsChecked));
        }
        public void AddExpandedEntry(bool nIsChecked)
        {
            mFormsElems.Add(new SelectionEntry(true, nIsChecked));
        }
        /// <summary>
        /// Putting the entry at index 0 makes it the one the Checked property reads and writes.
        /// </summary>
        public void InsertExpandedEntryFirst(bool nIsChecked)
        {
            mFormsElems.Insert(0, new SelectionEntry(true, nIsChecked));
        }

        public void AddText(string nText)
        {
            mFormsElems.Add(nText);
        }
        public void AddXml(System.Xml.XmlDocument nXmlDocument)
        {
            mFormsElems.Add(nXmlDocument);
        }

        public void AddKeyValue(string nKey, string nValue)
        {
            mFormsElems.Add(new KeyValueEntry(nKey, nValue));
        }

        // LoadItems, builds the form elements of the layout, sets their
        // default values and moves the created views onto this item.
        public void LoadItems(int nLayoutID, WorkOrderActivity nActivity, CheckedListElement nLayout, int nColorChoice)
        {
            if (Items == null || Items.Count == 0)
            {
                Items = new Collection<TabNode>();

                if (nLayoutID > 0)
                {
                    SettingsDocument2 lNode = SettingsDocument2.FromId(nLayoutID);
                    if (!(lNode == null))
                    {
                        // The child count is taken before any controls are created, so every view
                        // at index lCount or above afterwards is one this call added.
                        int lCount = ViewHelpers.GetChildCount((LinearLayout)nLayout.Item.View);

                        ConfiguredApplication.Instance.SetInvokingOwnerDrawnListItem(this);
                        foreach (XmlElement lXmlElem in lNode.SelectNodes("LayoutElement"))
                        {
                            TabNode lElem = nLayout.Item.CreateControls(lXmlElem, -1, false, 0);

                            Items.Add(lElem);

                            if (lElem is ComboPreference)
                            {
                                // The Tag value picks the cache item whose options fill the combo.
                                CacheItem lSpr = ConfiguredApplication.Instance.Store.GetCacheItem(int.Parse(Tag.ToString()));
                                ((ComboPreference) lElem).PopulateOptions((IComboHost) lElem, lSpr);
                            }
                            else if (lElem is PageCache)
                            {
                                nLayout.Item.ApplyXmlBinding(lElem, nColorChoice, 0, false);
                            }

                            // An empty upload field takes the notDeveloped attribute text as its
                            // default, except for the literal "Full Development", which leaves the
                            // field empty.
                            if (lElem is UploadFieldBase && !string.IsNullOrEmpty(lXmlElem.GetAttribute("notDeveloped")) && string.IsNullOrEmpty(((UploadFieldBase) lElem).GetValue()))
                            {
                                if (!(lXmlElem.GetAttribute("notDeveloped") == "Full Development"))
                                {
                                    ((UploadFieldBase) lElem).SetValue(lXmlElem.GetAttribute("notDeveloped"));
                                }
                            }
                            else if (lElem is ButtonPanel)
                            {
                                ((ButtonPanel) lElem).SetValue("");
                            }
                            lElem.setOwner(this);
                        }

                        // get the view list
                        Collection<View> views = new Collection<View>();
                        // move the newly added views from the layout, later to be added to the item
                        int count = lCount;
                        // Removing a child shifts the later ones down, so reading index lCount
                        // repeatedly takes the new views in order; for example, with lCount 3 and
                        // two new views the count goes 5, 4, 3 and the loop ends.
                        while (count < ViewHelpers.GetChildCount((LinearLayout)nLayout.Item.View))
                        {
                            views.Add(ViewHelpers.GetChildView((LinearLayout)nLayout.Item.View, count));

                            ViewHelpers.RemoveFromParent(ViewHelpers.GetChildView((LinearLayout)nLayout.Item.View, count));

                            // The decrement and increment cancel out, so the index stays at lCount
                            // while the removals shrink the child count.
                            count--;
                            count++;
                        }

                        SetCollections(views, Items);

                        ConfiguredApplication.Instance.SetInvokingOwnerDrawnListItem(null);
                    }
                }
            }
            // The adapter is refreshed even when nothing was loaded, e.g. when Items was already
            // filled or the layout ID is zero.
            nLayout.RefreshAdapter();
        }

        public void SetCollections(Collection<View> nViewList, Collection<TabNode> nElemList)
        {
            Views = nViewList;
            Items = nElemList;
        }

        public object Tag
        {
            get
            {
                return mTag;
            }

            set
            {
                mTag = value;
            }
        }

        /// <summary>
        /// Stores the file's full path under its field name; a repeated name gets a bracketed
        /// counter, so with "Photo" and "Photo[2]" already present the next one becomes "Photo[3]".
        /// </summary>
        internal void AddAttribute(FileEntry nEntry)
        {
            if (mAttributes == null)
            {
                mAttributes = new Dictionary<string, string>();
            }
            string lName = nEntry.FieldName;
            if (mAttributes.ContainsKey(lName))
            {
                // Starting at 2 makes the first duplicate "[2]", treating the unsuffixed name as
                // the first.
                int lCtr = 2;
                while (mAttributes.ContainsKey(lName))
                {
                    lName = nEntry.FieldName + "[" + lCtr.ToString() + "]";
                    lCtr++;
                }
            }
            // The stored value is the data directory combined with the entry's file name, not the
            // bare file name.
            mAttributes.Add(lName, Misc.CombinePath(ConfiguredApplication.Instance.DataDirectory, nEntry.FileName));
        }

        public bool IsHidden
        {
            get
            {
                return mIsHidden;
            }
        }

        /// <summary>
        /// Entries are checked in order and the scan stops at the first match; selection and
        /// key/value entries never match, so a group without string or XML entries is always hidden
        /// by a search.
        /// </summary>
        internal bool ContainsText(string nKeyword)
        {
            bool lRetVal = false;
            int ctr = 0;
            while (ctr < mFormsElems.Count)
            {
                if (HasWordInsideElement(ctr, nKeyword))
                {
                    lRetVal = true;
                    break;
                }
                ctr++;
            }
            // The group is hidden when the search finds nothing in it.
            mIsHidden = !lRetVal;
            return lRetVal;
        }
        // HasWordInFieldValue
        private bool HasWordInFieldValue(string nText, string nKeyword)
        {
            // Because && binds tighter than ||, an empty or null keyword matches any value;
            // otherwise this is a case-insensitive substring test, e.g. "pump" matches "Main PUMP
            // room".
            if (string.IsNullOrEmpty(nKeyword) || !string.IsNullOrEmpty(nText) && nText.ToLower().IndexOf(nKeyword.ToLower()) != -1)
            {
                return true;
            }
            return false;
        }

        // HasWordInsideElement
        private bool HasWordInsideElement(int nElemIndex, string nKeyword)
        {
            if (nElemIndex < mFormsElems.Count)
            {
                object lst = mFormsElems[nElemIndex];
                if (lst is string)
                {
                    return HasWordInFieldValue((string) lst, nKeyword);
                }
                else if (lst is XmlDocument)
                {
                    // The path "//@*" selects every attribute at any depth, so only attribute
                    // values are searched, never element text.
                    foreach (XmlAttribute attr in ((XmlDocument)lst).SelectNodes("//@*"))
                    {
                
                        if (HasWordInFieldValue(attr.Value, nKeyword))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checked is the value the group's Checked property exposes; Expanded records whether the
        /// entry was added through the expanded or the collapsed method.
        /// </summary>
        public class SelectionEntry
        {

            public bool Checked;
            public bool Expanded;

            public SelectionEntry(bool nExpanded, bool nIsChecked)
            {
                Checked = nIsChecked;
                Expanded = nExpanded;
            }
        }

        /// <summary>
        /// ContainsText never searches these pairs, so their keys and values cannot make a group
        /// visible.
        /// </summary>
        public class KeyValueEntry
        {

            public string Key;
            public string Value;

            public KeyValueEntry(string nKey, string nValue)
            {
                Key = nKey;
                Value = nValue;
            }
        }


    }
}
