/*
 * Fills a searchable list of contact rows for one table from a set of selected record Guids, and
 * lets a row's remove action delete its record. The constructor stores the table id, the caller's
 * Guid list and the hide flag, then Reload builds a lookup command and calls PopulateSelection.
 * PopulateSelection merges name columns into the element's Contacts cells, drops Guids the store
 * can't place in a table, may add a one-time Lost Contacts group, fills the rows, optionally
 * reorders them, and attaches the remove handler. A removal deletes through the store and runs
 * Reload again.
 */
using Android.Widget;
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using nornedex.General.DataTransfer;
using App.Configuration;
using Storage;


namespace App
{
    public class SelectionListAdapter : SearchableListElement
    {
        /// <summary>
        /// Rebuilt on every Reload and handed to PopulateRows to fetch the row data.
        /// </summary>
        SqliteCommand command;
        int tableId;

        /// <summary>
        /// Holds the caller's own list; PopulateSelection removes unplaceable Guids from it, so the
        /// caller sees those removals too.
        /// </summary>
        List<Guid> selectedGuids;

        /// <summary>
        /// Set after the first pass that clears the hide check, whether or not a group was added,
        /// so later reloads never add the Lost Contacts cell again.
        /// </summary>
        private bool lostContactsAdded;

        private bool hideLostContacts;


        public SelectionListAdapter (ControlNode node, XmlElement element, EventHandler<AdapterView.ItemClickEventArgs> itemClick, List<System.Guid> selectedGuids, int tableId, bool hideLostContacts) : base (node, element, itemClick, true, false)
        {
            this.tableId = tableId;

            this.selectedGuids = selectedGuids;

            this.hideLostContacts = hideLostContacts;

            Reload  ();
        }

        /// <summary>
        /// Also runs after each removal, so the command and rows reflect the store's current state
        /// before the count label updates.
        /// </summary>
        public void Reload()
        {
            this.command = Application.Store.ConfigStore.CreateLookupCommand (tableId, null);

            PopulateSelection( selectedGuids);



            UpdateCountLabel();
        }

        /// <summary>
        /// The sender carries the row's record Guid, boxed; a null sender does nothing, and a
        /// sender that isn't a Guid fails the cast.
        /// </summary>
        public void OnRemoveRequested (object sender, EventArgs e)
        {
            if (sender != null)
            {
                ConfiguredApplication.Instance.Store.DeleteRecord ((Guid)sender);
                Reload();
            }
        }

        public void PopulateSelection (List<System.Guid> guids)
        {
            // Expects a Contacts child element; its Cell children are the column definitions the
            // merges below extend.
            XmlElement contactsEl = xmlElement.SelectSingleNode ("Contacts") as XmlElement;
            XmlNodeList cellEls = contactsEl.SelectNodes ("Cell");

            // Keys are Handle followed by the constant, and the first name nodes come from the
            // table's parent, not from tableId itself.
            string firstNameRoot = string.Format ("Handle{0}", SchemaConstants.SettingText08);
            string lastNameRoot = string.Format ("Handle{0}", SchemaConstants.SettingText09);
            int linkedTableId = ConfiguredApplication.Instance.Store.GetCacheItem (tableId).ParentIndex;



            
            var firstNameNodes = ConfiguredApplication.Instance.Store.GetSettingNodes(linkedTableId, firstNameRoot);
            var lastNameNodes = ConfiguredApplication.Instance.Store.GetSettingNodes(linkedTableId, lastNameRoot);



            // Merged columns are keyed Cell plus the table id, e.g. linked table 12 gives Cell12;
            // the result replaces cellEls for the next merge.
            cellEls = WorkOrderActivity.MergeRepeatedNodes(cellEls, firstNameNodes, SchemaConstants.SettingText08, $"Cell{linkedTableId}", lastNameNodes, SchemaConstants.SettingText09, 0, contactsEl);
            

            List<Guid> lostContactGuids = new List<Guid> ();
            List<int> tableIds = new List<int> ();
            List<int> badRefTableIds = new List<int> ();

            if (guids != null)
            {
                foreach (var guidItem in guids)
                {
                    Guid contactGuid = guidItem;

                    // The result is used as the Guid's table id, -1 meaning the store can't place
                    // it. Example: A and B in table 5 and C unknown give tableIds [5] and lost
                    // [C].
                    int contactTableId = ConfiguredApplication.Instance.Store.GetRowCount (contactGuid);
                    if (contactTableId == -1)
                    {
                        lostContactGuids.Add (contactGuid);
                    }
                    else if (tableIds.IndexOf (contactTableId) == -1)
                    {
                        tableIds.Add (contactTableId);
                    }
                }
            }

            // Removed after the loop so the list isn't changed while being enumerated; this also
            // trims the shared selectedGuids.
            foreach (var lostGuid in lostContactGuids)
            {
                guids.Remove (lostGuid);
            }

            // Each distinct table gets its own name columns merged in, and tables whose settings
            // document reports IsPrimary are kept for the Lost Contacts group.
            foreach (int badTableId in tableIds)
            {
                {
                    firstNameNodes  = ConfiguredApplication.Instance.Store.GetNodesByGroup (badTableId, firstNameRoot);
                    lastNameNodes = ConfiguredApplication.Instance.Store.GetNodesByGroup (badTableId, lastNameRoot);

                    cellEls = WorkOrderActivity.MergeRepeatedNodes (cellEls, firstNameNodes, SchemaConstants.SettingText08, $"Cell{badTableId}", lastNameNodes, SchemaConstants.SettingText09, 0, contactsEl);


                    SettingsDocument2 ot = SettingsDocument2.FromId(badTableId);
                    
                    if (ot != null)
                    {
                        if (ot.IsPrimary())
                        {
                            badRefTableIds.Add(badTableId);
                        }
                    }
                    
                }
            }

            if (!this.lostContactsAdded && !this.hideLostContacts)
            {
                if (badRefTableIds.Count > 0)
                {
                    XmlElement lostContactsEl = XmlHelper.AppendElement (contactsEl.OwnerDocument,contactsEl, "Cell");
                    lostContactsEl.SetAttribute ("FirstName", "Lost Contacts");
                    lostContactsEl.SetAttribute ("OrderAlphabetically", "False");
                    lostContactsEl.SetAttribute (StringDecoder.DecodeString (7172), StringDecoder.DecodeString (73602));
                    foreach (var refTableId in badRefTableIds)
                    {
                        // One CalculationValue child per collected table, with n set to its id.
                        XmlElement newCell = XmlHelper.AppendElement (contactsEl.OwnerDocument,lostContactsEl, "CalculationValue");
                        newCell.SetAttribute ("n", refTableId.ToString ());
                    }

                    // Re-read so the new cell is part of what the list reloads with.
                    cellEls = contactsEl.SelectNodes ("Cell");

                    listView.Columns.Add (new ProgressLimit ("Lost Contacts", "Cell", "Contacts"));
                }


                this.lostContactsAdded = true;
            }

            listView.Reload (cellEls);

            Application.Store.PopulateRows (listView.Items, this.command, cellEls, null, StringDecoder.DecodeString (3100), null, null, null, listView.Columns, null, null);



            // With a GUID attribute, rows are reordered: their Guid tags are sorted by a comparer
            // built from that value, then Items is rebuilt by taking, for each sorted Guid, the
            // first row whose tag matches.
            string startGuid = ReadAttribute ("GUID", "");
            if (!string.IsNullOrEmpty (startGuid))
            {


                var list =  this.Items.ToList<ItemGroup> ();
                var sortedGuids = new List<Guid> ();
                foreach (var item in list)
                {
                    sortedGuids.Add ((Guid)item.Tag);
                }
                var comparer = new GuidStringComparer (new ResourceResolver (startGuid));
                sortedGuids.Sort (comparer);
                this.Items.Clear ();
                foreach (var o in sortedGuids)
                {
                    Guid guid = o;
                    for (int j = 0; j < list.Count; j++)
                    {
                        if ((Guid)list [j].Tag == guid)
                        {
                            this.Items.Add (list [j]);
                            break;
                        }
                    }
                }
            }



            // Runs after any reordering so search and the bound adapter see the final order; the
            // remove handler is attached only if the adapter supports it.
            UpdateSearchVisibility ();
            ReloadAdapter();

            if (listView.Adapter is ClickRegisterableAdapter adapter)
            {
                adapter.SetActionHandler (OnRemoveRequested);
            }
        }

        /// <summary>
        /// Returns the list view's own collection, so changes through it change the displayed rows.
        /// </summary>
        public Collection<ItemGroup> Items
        {
            get
            {
                return listView.Items;
            }
        }
    }
}
