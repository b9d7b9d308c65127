namespace App
{
    using System;
    using Storage;

    /// <summary>
    /// Settings and values: the app's own values kept by name in the store's settings, and the
    /// values kept per page, item or user.
    /// </summary>
    public partial class PageRepository : IDocumentStore, IDocumentCache
    {
        /// <summary>
        /// The name the counter of SetCounter and GetCounter is kept under.
        /// </summary>
        internal static readonly string counterKey = "Counter";

        /// <summary>
        /// The numbered items a form element may configure (item0, item1, ...).
        /// </summary>
        internal const int MaxItems = 10;

        /// <summary>
        /// The stored value, or the empty string when there is none.
        /// </summary>
        public string GetValue(string key)
        {
            return database.GetSetting(key);
        }

        public void SetValue(string key, string value)
        {
            database.SaveSetting(key, value ?? "");
        }

        /// <summary>
        /// The stored whole number, or 0 when there is none.
        /// </summary>
        public int GetIntValue(string key)
        {
            return ViewHelpers.ParseIntOrDefault(GetValue(key), 0);
        }

        public void SetIntValue(string key, int value)
        {
            database.SaveSettingInt(key, value);
        }

        public void DeleteSetting(string key)
        {
            database.DeleteSetting(key);
        }

        /// <summary>
        /// The name of the account that last signed in.
        /// </summary>
        public string GetLastUser()
        {
            return GetValue(StringDecoder.DecodeString(6601));
        }

        /// <summary>
        /// The unit that prices are given in unless a field names another.
        /// </summary>
        public int DefaultSpacing
        {
            get
            {
                return GetIntValue("DefaultSpacing");
            }
        }

        public string GetSettingText(int pageId, string key)
        {
            return database.GetPageValue(pageId, key);
        }

        public int GetItemInt(int itemId, string key, int defaultValue)
        {
            return ViewHelpers.ParseIntOrDefault(GetItemValue(itemId, key), defaultValue);
        }

        public decimal GetDecimalAttribute(int itemId, string key, decimal defaultValue)
        {
            return ViewHelpers.ParseDecimalOrDefault(GetItemValue(itemId, key), defaultValue);
        }

        public bool GetEntryBool(int itemId, string key, bool defaultValue)
        {
            string value = GetItemValue(itemId, key);
            bool result;
            return bool.TryParse(value, out result) ? result : defaultValue;
        }

        /// <summary>
        /// The value a table (a list of records) is configured with.
        /// </summary>
        public string GetTableSetting(int tableId, string key)
        {
            return database.GetSlotValue(tableId, key);
        }
    }
}
