using System;
using System.Collections.ObjectModel;

namespace App
{
    public enum MenuItemKind
    {
        Plain,
        Link,
    }

    /// <summary>
    /// One entry of a pop-up menu: its text, whether it can be picked, what a pick runs, and the
    /// entries under it. The owner is the menu holder or the entry it was added to.
    /// </summary>
    public class MenuItem
    {
        private MenuItemCollection items;

        public MenuItem()
        {
            Enabled = true;
        }

        public MenuItem(string text, MenuItemKind kind, string style, string action, string key) : this()
        {
            Text = text;
            Kind = kind;
            Style = style;
            Action = action;
            Key = key;
        }

        public event EventHandler Click;

        public string Text { get; set; }

        public bool Enabled { get; set; }

        public MenuItemKind Kind { get; set; }

        public string Style { get; set; }

        public string Action { get; set; }

        public string Key { get; set; }

        public object Owner { get; set; }

        /// <summary>
        /// Runs the entry as if it was picked.
        /// </summary>
        public void Execute(EventArgs e)
        {
            if (Click != null)
            {
                Click(this, e ?? EventArgs.Empty);
            }
        }

        public MenuItemCollection Items
        {
            get
            {
                if (items == null)
                {
                    items = new MenuItemCollection();
                    items.Owner = this;
                }
                return items;
            }
        }
    }

    /// <summary>
    /// The entries of one menu level; each entry added is owned by the level's owner.
    /// </summary>
    public class MenuItemCollection : Collection<MenuItem>
    {
        public object Owner { get; set; }

        protected override void InsertItem(int index, MenuItem item)
        {
            item.Owner = Owner;
            base.InsertItem(index, item);
        }
    }

    /// <summary>
    /// Menu entries built from a stored record, in the order they are shown.
    /// </summary>
    public class MenuItemList : Collection<MenuItem>
    {
        public static MenuItemList FromText(string text)
        {
            MenuItemList list = new MenuItemList();
            list.Add(new MenuItem(text, MenuItemKind.Plain, "", "", ""));
            return list;
        }

        /// <summary>
        /// The position of the first entry with the text, or -1.
        /// </summary>
        public int IndexOfButton(string text)
        {
            for (int i = 0; i < Count; i++)
            {
                if (Items[i].Text == text)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
