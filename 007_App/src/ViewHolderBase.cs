using System;

namespace App
{
    /// <summary>
    /// A pop-up menu held for a view: the view it opens on, its entries, and the events of its
    /// opening and closing. A picked entry closes the menu.
    /// </summary>
    public class ViewHolderBase
    {
        private MenuItemCollection items;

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

        public void OnMenuItemClick(object sender, EventArgs e)
        {
            if (Dismissed != null)
            {
                Dismissed(this, EventArgs.Empty);
            }
        }
    }
}
