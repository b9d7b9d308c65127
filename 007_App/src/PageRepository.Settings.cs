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

        public string GetValue(string key, string defaultValue)
        {
            string value = GetValue(key);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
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
        /// The unit that prices are given in unless a field names another. Nothing in the app
        /// stores one, so there is none (0).
        /// </summary>
        public int DefaultSpacing
        {
            get
            {
                return 0;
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

        /// <summary>
        /// The id kept for the user who signed in last.
        /// </summary>
        public int GetCurrentUserKey()
        {
            return GetIntValue(StringDecoder.DecodeString(6630));
        }

        /// <summary>
        /// The text stored as the translation of the given text, or the text itself.
        /// </summary>
        public string Translate(string text)
        {
            string translated = GetValue(text);
            return string.IsNullOrEmpty(translated) ? text : translated;
        }

        /// <summary>
        /// An answer in the form numbers are compared in: trimmed, with a decimal comma read as a
        /// point.
        /// </summary>
        public string NormalizeAnswerValue(string value)
        {
            return value.Trim().Replace(',', '.');
        }

        /// <summary>
        /// An amount kept in hundredths, shown with two decimals.
        /// </summary>
        public object FormatAmount(int amount)
        {
            return (amount / 100m).ToString("0.00", System.Globalization.CultureInfo.CurrentCulture);
        }

        public object FormatSequenceValue(int number)
        {
            return number.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// A value of a custom list is shown as the name of its entry.
        /// </summary>
        public object FormatCustomValue(int value)
        {
            return GetPageNameById(value);
        }

        /// <summary>
        /// The flags as a string of bits, lowest flag last.
        /// </summary>
        public object FormatFlags(int flags)
        {
            return Convert.ToString(flags, 2);
        }

        /// <summary>
        /// The forms of a name that texts use (as a phrase, with the definite article, plural and
        /// singular) are kept per field; a form that is not kept is the name itself.
        /// </summary>
        public string FormatPhrase(string name, string field)
        {
            return ReadNameForm(name, field, "Phrase");
        }

        public string FormatDefinite(string name, string field)
        {
            return ReadNameForm(name, field, "Definite");
        }

        public string FormatPlural(string name, string field)
        {
            return ReadNameForm(name, field, "Plural");
        }

        public string FormatSingular(string name, string field)
        {
            return ReadNameForm(name, field, "Singular");
        }

        private string ReadNameForm(string name, string field, string form)
        {
            string text = GetValue(field + "." + form + "." + name);
            return string.IsNullOrEmpty(text) ? name : text;
        }

        /// <summary>
        /// The folder files are sent from, the licence holder and serial number, and the gallery's
        /// display mode: nothing in the app stores them, so each is empty (0).
        /// </summary>
        public string GetPayloadSource()
        {
            return "";
        }

        public string GetLicenseeName()
        {
            return "";
        }

        public string GetLicenseeCompany()
        {
            return "";
        }

        public string GetSerialNumber()
        {
            return "";
        }

        public int GetDisplayMode()
        {
            return 0;
        }

        /// <summary>
        /// The numeric value of an item (its "value" attribute), 0 when it has none.
        /// </summary>
        public int GetItemValue(int itemId)
        {
            return GetItemInt(itemId, "value", 0);
        }

        /// <summary>
        /// The value of the list entry a picker holds (its id, or its Guid as text); empty when
        /// the text names no entry.
        /// </summary>
        public string GetValueText(string entry)
        {
            int entryId;
            if (int.TryParse(entry, out entryId))
            {
                return GetItemValue(entryId, "value");
            }
            Guid entryGuid;
            if (Guid.TryParse(entry, out entryGuid))
            {
                return GetItemValue(entryGuid, "value");
            }
            return "";
        }

        public decimal GetDefaultPrice(int priceId)
        {
            return GetDecimalAttribute(priceId, "value", 0m);
        }

        /// <summary>
        /// The name of the record whose code is given.
        /// </summary>
        public string GetItemNameByCode(string code)
        {
            return GetRecordName(database.GetCountByName(code));
        }

        /// <summary>
        /// Puts the texts of a menu in the app's language and lets each pick go to the handler.
        /// </summary>
        public void TranslateMenu(ViewHolder holder, int position, EventHandler handler)
        {
            if (holder.Items != null)
            {
                foreach (MenuItem item in holder.Items)
                {
                    item.Text = Translate(item.Text);
                    item.Click += handler;
                }
            }
        }

        /// <summary>
        /// The categories of the settings page of the form with the name.
        /// </summary>
        public CategoryList GetCategories(string formName)
        {
            return LoadCategoryList(database.GetCountByName(formName));
        }

        /// <summary>
        /// The name of a form, in the app's language when asked for the localized one.
        /// </summary>
        public string GetFormName(Guid formGuid, bool localized)
        {
            return localized ? Translate(GetRecordName(formGuid)) : GetRecordName(formGuid);
        }
    }
}
