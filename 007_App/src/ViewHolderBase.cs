using System;
using System.Collections.Generic;

namespace App
{
    /// <summary>
    /// A pop-up menu held for a view: the view it opens on, its entries, and the events of its
    /// opening and closing. A picked entry closes the menu. On Android it opens as the activity's
    /// context menu of the view.
    /// </summary>
    public class ViewHolderBase
    {
        /// <summary>
        /// The group of the entries in the activity's context menu; its phrases take group 0.
        /// </summary>
        public const int MenuGroup = 1;

        private MenuItemCollection items;

        private List<MenuItem> shown;

        public event EventHandler PrepareMenu;

        public event EventHandler Dismissed;

        public Android.Views.View HostedView { get; set; }

        public MenuItemCollection Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
                if (items != null)
                {
                    items.Owner = this;
                }
            }
        }

        /// <summary>
        /// Prepares the menu (PrepareMenu), then adds its entries to the context menu, a branch as
        /// a submenu of its children; each entry's id is its place among those added.
        /// </summary>
        public void ShowIn(Android.Views.IMenu menu)
        {
            if (PrepareMenu != null)
            {
                PrepareMenu(this, EventArgs.Empty);
            }
            shown = new List<MenuItem>();
            if (items != null)
            {
                AddEntries(menu, items);
            }
        }

        private void AddEntries(Android.Views.IMenu menu, MenuItemCollection entries)
        {
            foreach (MenuItem entry in entries)
            {
                shown.Add(entry);
                if (entry.Items.Count > 0)
                {
                    AddEntries(menu.AddSubMenu(MenuGroup, shown.Count - 1, 0, entry.Text), entry.Items);
                }
                else
                {
                    menu.Add(MenuGroup, shown.Count - 1, 0, new Java.Lang.String(entry.Text)).SetEnabled(entry.Enabled);
                }
            }
        }

        /// <summary>
        /// Runs the entry picked from the context menu by its id.
        /// </summary>
        public void Select(int id)
        {
            shown[id].Execute(EventArgs.Empty);
        }

        public void OnMenuItemClick(object sender, EventArgs e)
        {
            if (Dismissed != null)
            {
                Dismissed(this, EventArgs.Empty);
            }
        }
    }
}
