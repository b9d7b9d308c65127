/*
 * Resolves named fields of a page record into MenuItemList values and offers typed lookups over
 * the database member and the configured application store. ReadField loads the record by id, then
 * compares the requested field against a fixed sequence of decoded names, and the first match
 * wins. A match returns either a single-text list or a list of coded menu items, and a field
 * matching none of them is run as an XPath query on the record's document. Menu items are built
 * through two CreateMenuItem overloads that put the numeric code in front of the text. The
 * remaining getters forward a key to a database or store call, parse the result where needed, and
 * fall back to a caller-supplied default, an empty Guid or an empty string.
 */
#pragma warning disable 1591

namespace App
{
    using System;
    using System.Xml;
    using Mono.Data.Sqlite;
    using nornedex.General.Forms;
    using App.Configuration;
    using Storage;

    public partial class PageRepository
    {
        /// <summary>
        /// The name checks run top to bottom. The equality tests accept a null field, but once the
        /// prefix test is reached, field.StartsWith needs a non-null field.
        /// </summary>
        internal MenuItemList ReadField(int recordId, string field)
        {
            CacheItem record = database.GetPageRecord(recordId);
            if (field == StringDecoder.DecodeString(67943))
            {
                return MenuItemList.FromText(DescribeDate(record.Modified, null));
            }
            if (field == StringDecoder.DecodeString(67954))
            {
                return MenuItemList.FromText(record.Modified.Year.ToString());
            }
            if (field == StringDecoder.DecodeString(67965))
            {
                return MenuItemList.FromText(GetLabel(record.PageId));
            }
            if (field == StringDecoder.DecodeString(67984))
            {
                return MenuItemList.FromText(GetAccountName(record.AccountId));
            }
            if (field == StringDecoder.DecodeString(68003))
            {
                // The separator decoded from 68040 joins account name and label here, and the next
                // branch uses it in the same way.
                return MenuItemList.FromText(GetAccountName(record.AccountId)
                    + StringDecoder.DecodeString(68040)
                    + GetLabel(record.PageId));
            }
            if (field == StringDecoder.DecodeString(68045))
            {
                // Builds one string in this order: the formatted date, the date description, the
                // account name and the label, with separators decoded from 3782, 5396 and 68040
                // between them.
                return MenuItemList.FromText(nornedex.General.Utilities.Misc.FormatDate(record.Modified)
                    + StringDecoder.DecodeString(3782)
                    + DescribeDate(record.Modified, null)
                    + StringDecoder.DecodeString(5396)
                    + GetAccountName(record.AccountId)
                    + StringDecoder.DecodeString(68040)
                    + GetLabel(record.PageId));
            }
            if (field == StringDecoder.DecodeString(68092))
            {
                MenuItemList items = new MenuItemList();
                // Only the record's owner, compared against the current user's id, can get a
                // leading time-based item. Other users get just the folder entry and the 999
                // entry.
                if (record.OwnerId == ConfiguredApplication.Instance.CurrentUser.UserId)
                {
                    // A Modified time of exactly 00:00 adds no time-based item at all.
                    bool atMidnight = record.Modified.Hour == 0 && record.Modified.Minute == 0;
                    if (!atMidnight)
                    {
                        // Two windows are checked. The first is an earlier calendar day within the
                        // last 30 days, which gives item 110. The second is today or later but
                        // less than 14 days ahead, which gives the default item 100. Example with
                        // now at day 20, 10:00: Modified at day 5, 09:00 gives 110; Modified at
                        // day 20, 15:00 gives 100; Modified at day 40 or day -15 gives neither.
                        if (DateFormatter.StartOfDay(record.Modified) < DateFormatter.StartOfDay(DateTime.Now)
                            && record.Modified >= DateTime.Now.AddDays(-30d))
                        {
                            items.Add(CreateMenuItem(
                                110,
                                StringDecoder.DecodeString(68111),
                                MenuItemKind.Link,
                                StringDecoder.DecodeString(4827),
                                StringDecoder.DecodeString(68148),
                                ""));
                        }
                        else if (DateTime.Now.AddDays(14d) > record.Modified
                            && DateFormatter.StartOfDay(record.Modified) >= DateFormatter.StartOfDay(DateTime.Now))
                        {
                            items.Add(CreateDefaultItem());
                        }
                    }
                }

                // -1 marks that no folder setting was found or parsed. In that case the entry uses
                // a fixed decoded title and code 510 instead of the folder page's name with code
                // 500.
                int folderId = GetInt(record.PageId, StringDecoder.DecodeString(68155), -1);
                string title = "";
                int code = 500;
                if (folderId == -1)
                {
                    title = StringDecoder.DecodeString(68188);
                    code = 510;
                }
                else
                {
                    title = GetPageNameById(folderId);
                }
                // The list always ends with the folder entry followed by the 999 entry, so it
                // holds two or three items.
                items.Add(CreateMenuItem(code, title, MenuItemKind.Plain, StringDecoder.DecodeString(68213)));
                items.Add(CreateMenuItem(999, StringDecoder.DecodeString(68224), MenuItemKind.Plain, StringDecoder.DecodeString(68233)));
                return items;
            }
            if (field == StringDecoder.DecodeString(68242))
            {
                MenuItemList items = new MenuItemList();
                // This field yields a fixed menu with codes 110, 120 and 999, independent of the
                // record's contents.
                items.Add(CreateMenuItem(110, StringDecoder.DecodeString(68253), MenuItemKind.Plain,
                    StringDecoder.DecodeString(68264), StringDecoder.DecodeString(68269), ""));
                items.Add(CreateMenuItem(120, StringDecoder.DecodeString(68276), MenuItemKind.Plain,
                    StringDecoder.DecodeString(68293), StringDecoder.DecodeString(68298), ""));
                items.Add(CreateMenuItem(999, StringDecoder.DecodeString(68224), MenuItemKind.Plain,
                    StringDecoder.DecodeString(68233)));
                return items;
            }
            // The part of the field after the first colon is the key, and anything after a second
            // colon is dropped. The field must contain a colon for index 1 to exist.
            if (field.StartsWith(StringDecoder.DecodeString(68303)))
            {
                XmlDocument pageXml = ConfiguredApplication.Instance.Store.GetPageXmlById(record.PageXmlId);
                if (pageXml != null)
                {
                    string key = field.Split(':', StringSplitOptions.None)[1];
                    if (!string.IsNullOrEmpty(key))
                    {
                        // Builds an XPath from the decoded prefix and the key, then reads one
                        // decoded attribute from the matched element, defaulting to empty text. A
                        // missing page XML or an empty key also yields empty text.
                        return MenuItemList.FromText(XmlHelper.ReadAttribute(
                            pageXml.SelectSingleNode(StringDecoder.DecodeString(3107) + key) as XmlElement,
                            StringDecoder.DecodeString(68316),
                            ""));
                    }
                }
                return MenuItemList.FromText("");
            }
            // For any other name, the field itself is used as an XPath expression. For an element
            // node, XmlNode.Value is null, so attribute or text nodes are what carry a value here.
            XmlNode node = record.Document.SelectSingleNode(field);
            if (node != null)
            {
                return MenuItemList.FromText(node.Value);
            }
            return MenuItemList.FromText("");
        }

        /// <summary>
        /// Builds the same default item as ReadField without needing a record, but only for the
        /// decoded menu field name; any other field gives an empty list.
        /// </summary>
        internal MenuItemList CreateMenu(string field)
        {
            MenuItemList items = new MenuItemList();
            if (field == StringDecoder.DecodeString(68092))
            {
                items.Add(CreateDefaultItem());
            }
            return items;
        }

        /// <summary>
        /// Code 100 link item, shared with ReadField's today-or-later branch.
        /// </summary>
        internal MenuItem CreateDefaultItem()
        {
            return CreateMenuItem(100, StringDecoder.DecodeString(68325), MenuItemKind.Link,
                StringDecoder.DecodeString(68374), StringDecoder.DecodeString(4827), "");
        }

        private MenuItem CreateMenuItem(int code, string text, MenuItemKind kind, string style, string action, string tag)
        {
            // The display text is the code, the separator decoded from 3782, then the text; for
            // example, code 510 gives "510", the separator, then the title.
            return new MenuItem(code.ToString() + StringDecoder.DecodeString(3782) + text, kind, style, action, tag);
        }

        private MenuItem CreateMenuItem(int code, string text, MenuItemKind kind, string tag)
        {
            // Shorthand for items without style or action: both are passed as empty strings.
            return CreateMenuItem(code, text, kind, "", "", tag);
        }

        public string GetString(Guid id, string key)
        {
            return database.GetItemValueById(id, key);
        }

        public Guid GetGuid(Guid id, string key)
        {
            return ViewHelpers.ParseGuidOrEmpty(database.GetItemValueById(id, key));
        }

        public string GetText(int textId, string key)
        {
            return database.GetNodeValue(textId, key);
        }

        /// <summary>
        /// Reads setting text through the application store, not the database member used by
        /// GetBool, and returns defaultValue when parsing fails.
        /// </summary>
        public int GetInt(int pageId, string key, int defaultValue)
        {
            return ViewHelpers.ParseIntOrDefault(ConfiguredApplication.Instance.Store.GetSettingText(pageId, key), defaultValue);
        }

        public decimal GetDecimal(int pageId, string key, decimal defaultValue)
        {
            return ViewHelpers.ParseDecimalOrDefault(ConfiguredApplication.Instance.Store.GetSettingText(pageId, key), defaultValue);
        }

        public Guid GetGuid(int pageId, string key)
        {
            return ViewHelpers.ParseGuidOrEmpty(ConfiguredApplication.Instance.Store.GetSettingText(pageId, key));
        }

        public bool GetBool(int pageId, string key, bool defaultValue)
        {
            // Two accepted spellings per outcome are compared after ToLower, and a third is
            // compared with exact case. Null, empty or unmatched text returns defaultValue.
            string value = database.GetPageValue(pageId, key);
            if (!string.IsNullOrEmpty(value))
            {
                if (value.ToLower() == StringDecoder.DecodeString(2359)
                    || (value.ToLower() == StringDecoder.DecodeString(9280)
                        || value == StringDecoder.DecodeString(4830)))
                {
                    return true;
                }
                if (value.ToLower() == StringDecoder.DecodeString(67916)
                    || (value.ToLower() == StringDecoder.DecodeString(67921)
                        || value == StringDecoder.DecodeString(4827)))
                {
                    return false;
                }
            }
            return defaultValue;
        }

        public string GetItemValue(Guid id, string key)
        {
            return database.GetItemValueById(id, key);
        }

        public string GetRawValue(XmlDocument document, int pageId, string key)
        {
            return database.GetFieldFromDocument(document, pageId, key);
        }

        /// <summary>
        /// Looks up a text blob keyed by a decoded prefix plus the page id. It returns the
        /// characters between the first occurrence of tag and the next decoded terminator. A
        /// missing tag, a missing terminator, or a terminator directly after the tag (end of 0) all
        /// give "".
        /// </summary>
        public string GetTaggedValue(int pageId, string tag)
        {
            string text = database.Lookup(StringDecoder.DecodeString(68381) + pageId.ToString());
            if (!string.IsNullOrEmpty(text))
            {
                int start = text.IndexOf(tag);
                if (start != -1)
                {
                    string rest = text.Substring(start + tag.Length);
                    int end = rest.IndexOf(StringDecoder.DecodeString(68484));
                    if (end > 0)
                    {
                        return rest.Substring(0, end);
                    }
                }
            }
            return "";
        }

        public string GetSetting(int accountId, string key)
        {
            return database.GetRowValue(accountId, key);
        }

        public int GetSettingInt(int accountId, string key, int defaultValue)
        {
            // Unlike GetSetting(int, string), which uses database.GetRowValue, this parses text
            // from the application store's GetSetting.
            return ViewHelpers.ParseIntOrDefault(ConfiguredApplication.Instance.Store.GetSetting(accountId, key), defaultValue);
        }

        public string GetSetting(Guid accountId, string key)
        {
            return database.GetIdValue(accountId, key);
        }

        public string GetDisplayName(int unitId, string key)
        {
            return database.GetCellValue(unitId, key);
        }

        public string GetDisplayName(Guid unitId, string key)
        {
            return database.GetCellValueById(unitId, key);
        }

        public string GetItemValue(int itemId, string key)
        {
            return database.GetItemValue(itemId, key);
        }

        /// <summary>
        /// Runs the visibility command as a scalar query and converts the result to int. A null
        /// scalar result converts to 0, and when no command is created the method returns -1.
        /// </summary>
        public int GetSessionState(Guid id, Visibility kind)
        {
            SqliteCommand command = database.CreateSetVisibilityCommand(id, kind);
            if (command != null)
            {
                object result = command.ExecuteScalar();
                command.Dispose();
                return Convert.ToInt32(result);
            }
            return -1;
        }

        /// <summary>
        /// The int overloads of GetAccountName, GetLabel and GetEmail go through key-based lookups.
        /// The Guid overloads build a command and bind the id to the parameter decoded from 65035.
        /// </summary>
        public string GetAccountName(int accountId)
        {
            return database.Lookup(StringDecoder.DecodeString(68487) + accountId.ToString());
        }

        public string GetAccountName(Guid accountId)
        {
            SqliteCommand command = database.CreateCommand(StringDecoder.DecodeString(68584));
            database.AddGuidParameter(command, StringDecoder.DecodeString(65035), accountId);
            return database.ReadCommandString(command);
        }

        public string GetEmail(int accountId)
        {
            // The column decoded from 68714 is also the column that the Guid overloads of GetEmail
            // and GetUnit select from their command results.
            return GetSetting(accountId, StringDecoder.DecodeString(68714));
        }

        public string GetEmail(Guid accountId)
        {
            SqliteCommand command = database.CreateCommand(StringDecoder.DecodeString(68729));
            database.AddGuidParameter(command, StringDecoder.DecodeString(65035), accountId);
            return database.SelectValueFromCommand(command, StringDecoder.DecodeString(68714));
        }

        public string GetLabel(int unitId)
        {
            return database.Lookup(StringDecoder.DecodeString(68859) + unitId.ToString());
        }

        public string GetLabel(Guid unitId)
        {
            SqliteCommand command = database.CreateCommand(StringDecoder.DecodeString(68956));
            database.AddGuidParameter(command, StringDecoder.DecodeString(65035), unitId);
            return database.ReadCommandString(command);
        }

        /// <summary>
        /// Delegates to GetDisplayName with the same decoded column key that GetEmail uses.
        /// </summary>
        public string GetUnit(int unitId)
        {
            return GetDisplayName(unitId, StringDecoder.DecodeString(68714));
        }

        public string GetUnit(Guid unitId)
        {
            SqliteCommand command = database.CreateCommand(StringDecoder.DecodeString(69086));
            database.AddGuidParameter(command, StringDecoder.DecodeString(65035), unitId);
            return database.SelectValueFromCommand(command, StringDecoder.DecodeString(68714));
        }
    }
}
#pragma warning restore 1591
