namespace App
{
    /// <summary>
    /// A menu's first level: the entries HomeScreen fills and the activity shows, each picked by
    /// its position. Written from its callers.
    /// </summary>
    public class MenuModel
    {
        internal MenuItemCollection m_menuItems = new MenuItemCollection();

        public MenuItemCollection Items
        {
            get
            {
                return m_menuItems;
            }
        }
    }
}
