/*
 * Fills combo boxes with id/text items read from the local SQLite store. LoadItems first works out
 * a record id and a classification id from the request, or from fields reached through the
 * resolver, and registers the combo as dependent on those fields. It then picks a query by list
 * type and turns each row into a ConfigEntry, with the text taken from a column, from an attribute
 * inside stored XML, or from a name joined to that text. The other Load methods run fixed queries
 * through FillItems, which adds ChildEntry items keyed by Guid. GetItems and GetEntries return
 * page results as collections instead of filling a combo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using Mono.Data.Sqlite;
using Storage;

namespace App
{
    public partial class PageRepository : IDocumentStore, IDocumentCache
    {
        public void LoadItems(nornedex.Android.UI.ComboBox comboBox, int listType, ParameterResolver resolver, string filter, bool includeAll, int startRecordId, bool clearFirst, int classificationId, IComboHost host, ComboChangeHandler rowFilter)
        {
            // recordId stays at startRecordId unless it is -1 and a resolver is given, in which
            // case it is read from a resolved field below.
            int recordId = startRecordId;

            Guid recordGuid = System.Guid.Empty;

            // The resolver is only consulted when the caller gave no record id. Otherwise the else
            // branch only registers dependencies and reads the classification.
            if ((recordId == -1) && resolver != null)
            {
                UploadFieldBase recordField = (UploadFieldBase)(resolver(StringDecoder.DecodeString(75099)));
                if ((recordField != null))
                {
                    string recordValue = recordField.GetValue();
                    if ((recordValue != null))
                    {
                        // A value with this prefix is treated as a Guid and mapped to an integer
                        // id by a parameterised lookup, with -1 as the fallback. Any other
                        // non-null value must be an integer string, or int.Parse throws.
                        if (recordValue.StartsWith(StringDecoder.DecodeString(69831)))
                        {
                            recordGuid = new Guid(recordValue);
                            var lookupCommand = database.CreateCommand(StringDecoder.DecodeString(75175));
                            database.AddGuidParameter(lookupCommand, StringDecoder.DecodeString(65035), recordGuid);
                            recordId = database.ReadCommandInt(lookupCommand, -1);
                        }
                        else
                        {
                            recordId = int.Parse(recordValue);
                        }
                    }

                    // Registering makes the combo a child of this field, so the field's Activity
                    // knows the combo depends on it. This happens even when the field's value is
                    // null.
                    RegisterNodeForCombo(recordField, comboBox);
                }

                // Only list types -2 and -13 are filtered by a classification, so only they read
                // the classification field.
                if (listType is -2 or -13 && resolver != null)
                {
                    UploadFieldBase classificationField = (UploadFieldBase)(resolver(StringDecoder.DecodeString(74733)));
                    if (classificationField != null)
                    {
                        string classificationValue = classificationField.GetValue();
                        if ((classificationValue != null))
                        {
                            // A prefixed classification value is ignored and classificationId
                            // keeps the passed-in value.
                            if (!classificationValue.StartsWith(StringDecoder.DecodeString(69831)))
                            {
                                classificationId = int.Parse(classificationValue);
                                // Only when no record field was resolved does a positive
                                // classification supply the record id. For example, classification
                                // 7 with no record field sets recordId from GetOptionalInt(7).
                                if ((classificationId > 0 && recordField == null))
                                {
                                    recordId = database.GetOptionalInt(classificationId);
                                }
                            }
                        }

                        RegisterNodeForCombo(classificationField, comboBox);
                    }
                }
            }
            else
            {
                // With a known record id, the classification is still read for -2 and -13, but it
                // never changes recordId here.
                if (listType is -2 or -13 && resolver != null)
                {
                    UploadFieldBase classificationField = (UploadFieldBase)(resolver(StringDecoder.DecodeString(74733)));
                    if (classificationField != null)
                    {
                        string classificationValue = classificationField.GetValue();
                        if ((classificationValue != null))
                        {
                            if (!classificationValue.StartsWith(StringDecoder.DecodeString(69831)))
                            {
                                classificationId = int.Parse(classificationValue);
                            }
                        }

                        RegisterNodeForCombo(classificationField, comboBox);
                    }
                }
                else
                {
                    // For other list types, the host itself is registered as the parent field,
                    // which requires the host to be an UploadFieldBase or the cast throws.
                    if (host != null)
                    {
                        RegisterNodeForCombo((UploadFieldBase)(host), comboBox);
                    }
                }
            }

            {
                // The switch sets these values. command stays null when no query applies. fromXml,
                // elementName and attributeName choose XML attribute text over a plain column.
                // appendName and nameFirst control how a name column is joined to that text.
                SqliteCommand command = null;
                bool fromXml = false;
                string attributeName = null;
                string elementName = null;
                int userId = nornedex.General.Forms.ConfiguredApplication.Instance.UserId;

                Collection<int> locationIds = null;
                bool appendName = false;
                bool nameFirst = true;
                switch (listType)
                {
                    case -4:
                        locationIds = nornedex.General.Forms.ConfiguredApplication.Instance.GetLocationIds(userId);
                        command = database.CreateFilteredInCommand(userId, locationIds, filter, includeAll);
                        break;

                    case -13:
                    case -2:
                        {
                            // A classificationId of -1 means no classification filter, so the
                            // unfiltered page query is used. When the app setting is non-empty it
                            // is passed as an extra argument, otherwise null is passed.
                            if (classificationId == -1)
                            {
                                if ((!string.IsNullOrEmpty(nornedex.General.Forms.ConfiguredApplication.theApp.AppSettingValue)))
                                {
                                    command = database.CreatePageCommand(recordId, filter, nornedex.General.Forms.ConfiguredApplication.theApp.AppSettingValue);
                                }
                                else
                                {
                                    command = database.CreatePageCommand(recordId, filter, null);
                                }
                            }
                            else if ((!string.IsNullOrEmpty(nornedex.General.Forms.ConfiguredApplication.theApp.AppSettingValue)))
                            {
                                command = database.CreateFilteredPageCommand(classificationId, recordId, filter, nornedex.General.Forms.ConfiguredApplication.theApp.AppSettingValue);
                            }
                            else
                            {
                                command = database.CreateFilteredPageCommand(classificationId, recordId, filter, null);
                            }
                        }
                        break;

                    case -15:
                    case -3:
                        locationIds = nornedex.General.Forms.ConfiguredApplication.Instance.GetLocationIds(userId);
                        // These types need an integer record id. If the id came from a Guid, or is
                        // negative such as an unresolved -1, no command is built and no rows are
                        // added.
                        if (((recordGuid == Guid.Empty) && recordId >= 0))
                        {
                            command = database.CreateSelectPagesByIdsCommand(recordId, locationIds);
                        }

                        break;

                    case -5:
                        {
                            locationIds = nornedex.General.Forms.ConfiguredApplication.Instance.GetLocationIds(userId);

                            command = database.CreateInCommand(recordId, locationIds);

                            // The item text for -5 comes from an attribute of an XML element
                            // stored in the row, not from a plain text column.
                            fromXml = true;
                            elementName = StringDecoder.DecodeString(74733);
                            attributeName = StringDecoder.DecodeString(68714);
                        }

                        break;

                    case -6:
                        {
                            command = database.CreateUserCommand(userId);

                            fromXml = true;
                            elementName = StringDecoder.DecodeString(6342);
                            attributeName = StringDecoder.DecodeString(75325);

                            // -6 is the only type that sets nameFirst to false. The name goes
                            // after the XML text and the finished list is sorted after loading.
                            appendName = true;
                            nameFirst = false;
                        }

                        break;

                    case -11:
                        {
                            locationIds = nornedex.General.Forms.ConfiguredApplication.Instance.GetLocationIds(userId);

                            command = database.CreateSelectByIdsCommand(locationIds);

                            fromXml = true;
                            elementName = StringDecoder.DecodeString(74733);
                            attributeName = StringDecoder.DecodeString(68714);

                            // -11 prefixes each item with the row's name column, followed by the
                            // XML attribute text if there is any.
                            appendName = true;
                        }

                        break;

                    // Types -7, -8 and -9 share one query builder and differ only in the two flags
                    // passed with the classification.
                    case -7:
                        command = database.BuildFilteredCommand(classificationId, false, false);
                        break;

                    case -8:
                        command = database.BuildFilteredCommand(classificationId, true, false);
                        break;

                    case -9:
                        command = database.BuildFilteredCommand(classificationId, false, true);
                        break;

                    case -12:
                    case -10:
                        // Types -10 and -12 run a query built from the filter, and their rows are
                        // read by column position further down.
                        command = database.CreateQuery(filter);
                        break;

                    default:
                        {
                            // A non-empty app setting replaces the filter as the argument for
                            // list-type queries, so the filter is then ignored.
                            if ((!string.IsNullOrEmpty(nornedex.General.Forms.ConfiguredApplication.theApp.AppSettingValue)))
                            {
                                command = database.CreateCommandWithId(listType, nornedex.General.Forms.ConfiguredApplication.theApp.AppSettingValue);
                            }
                            else
                            {
                                command = database.CreateCommandWithId(listType, filter);
                            }
                        }

                        break;
                }

                // Clearing comes after the command is chosen. A null command still clears the
                // combo when clearFirst is set, leaving it empty.
                if (clearFirst)
                {
                    ViewHelpers.ClearItems(comboBox);
                }

                if ((command != null))
                {
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // rowFilter can drop a row before any of its columns are read. A null
                            // filter keeps every row.
                            if ((rowFilter == null || rowFilter(reader)))
                            {
                                bool hasText = false;
                                int id = -1;
                                string text = null;

                                if (!fromXml)
                                {
                                    // Named columns give the id and the text, and a DBNull text
                                    // becomes an empty string.
                                    if (listType != -10 && listType != -12)
                                    {
                                        id = SqliteStore.ToInt32(reader[StringDecoder.DecodeString(3934)]);

                                        text = (reader[StringDecoder.DecodeString(70074)] == DBNull.Value ? "" : reader[StringDecoder.DecodeString(70074)].ToString());
                                    }
                                    else
                                    {
                                        // Positional rows must hold an integer-parsable value in
                                        // column 0 and the display text in column 1.
                                        id = int.Parse(reader[0].ToString());
                                        text = reader[1].ToString();
                                    }

                                    hasText = true;
                                }
                                else
                                {
                                    // In XML mode the id still comes from the id column. A DBNull
                                    // or empty XML column gives an empty text, but the row is
                                    // still added.
                                    id = SqliteStore.ToInt32(reader[StringDecoder.DecodeString(3934)]);

                                    if (!(reader[StringDecoder.DecodeString(64615)] == DBNull.Value))
                                    {
                                        var xml = (string)(reader[StringDecoder.DecodeString(64615)]);
                                        if ((!string.IsNullOrEmpty(xml)))
                                        {
                                            var xmlReader = new XmlTextReader(new StringReader(xml));
                                            // With no resolver, the reader does not fetch external
                                            // DTDs or entities, and whitespace nodes are skipped
                                            // so only elements and text are returned.
                                            xmlReader.XmlResolver = null;
                                            xmlReader.WhitespaceHandling = WhitespaceHandling.None;
                                            while (xmlReader.Read())
                                            {
                                                if ((xmlReader.NodeType == XmlNodeType.Element))
                                                {
                                                    // Only the first element with the expected name is
                                                    // used, and the loop stops there. If no such element
                                                    // exists, hasText stays false and the row is
                                                    // skipped, unless appendName adds it below.
                                                    if ((xmlReader.Name.Equals(elementName)))
                                                    {
                                                        var attributeValue = xmlReader.GetAttribute(attributeName);
                                                        if ((!string.IsNullOrEmpty(attributeValue)))
                                                        {
                                                            // A non-empty attribute value has one substring
                                                            // replaced before use. A missing or empty attribute
                                                            // gives empty text.
                                                            attributeValue = attributeValue.Replace(StringDecoder.DecodeString(3888), StringDecoder.DecodeString(74750));
                                                        }
                                                        else
                                                        {
                                                            attributeValue = "";
                                                        }

                                                        text = attributeValue;

                                                        hasText = true;
                                                        break;
                                                    }
                                                }
                                            }

                                            xmlReader.Close();
                                        }
                                        else
                                        {
                                            text = "";
                                            hasText = true;
                                        }
                                    }
                                    else
                                    {
                                        text = "";
                                        hasText = true;
                                    }
                                }

                                // When appendName is set, the row is always added. For example,
                                // with nameFirst, name "A" and text "B", the result is "A", the
                                // first separator, "B", then the closing separator. With empty
                                // text it is just "A". With nameFirst false the order is swapped,
                                // so the text comes first and the name is wrapped.
                                if ((appendName))
                                {
                                    var name = reader[StringDecoder.DecodeString(70074)].ToString();
                                    if ((!string.IsNullOrEmpty(name)))
                                    {
                                        if ((nameFirst))
                                        {
                                            text = name + (!string.IsNullOrEmpty(text) ? StringDecoder.DecodeString(66374) + text + StringDecoder.DecodeString(66379) : "");
                                        }
                                        else if ((!string.IsNullOrEmpty(text)))
                                        {
                                            text = text + StringDecoder.DecodeString(66374) + name + StringDecoder.DecodeString(66379);
                                        }
                                        else
                                        {
                                            text = name;
                                        }
                                    }

                                    hasText = true;
                                }

                                if (hasText)
                                {
                                    var item = new ConfigEntry(id, text);
                                    ViewHelpers.AddItem(comboBox, item);
                                }
                            }
                        }

                        // The -6 items are re-sorted by ConfigEntry's own ordering. The sort takes
                        // in every item in the combo, including any kept because clearFirst was
                        // false.
                        if (!nameFirst)
                        {
                            var sortedItems = new List<ConfigEntry>();
                            foreach (ConfigEntry entry in comboBox.Items)
                            {
                                sortedItems.Add(entry);
                            }

                            sortedItems.Sort();

                            comboBox.Items.Clear();
                            foreach (var entry in sortedItems)
                            {
                                comboBox.Items.Add(entry);
                            }
                        }

                        // The combo is configured only when a command ran, after every item has
                        // been added and sorted.
                        ViewHelpers.ConfigureComboBox(comboBox);

                        reader.Close();
                    }

                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// The combo must be a ComboBoxEx, because its OwningNugget is the node registered as the
        /// field's dependent.
        /// </summary>
        void RegisterNodeForCombo(UploadFieldBase field, global::nornedex.Android.UI.ComboBox comboBox)
        {
            RegisterDependency(field, ((nornedex.General.Forms.ComboBoxEx)(comboBox)).OwningNugget);
        }

        /// <summary>
        /// Keeps, per field, a list of dependent TabNodes in the field's Activity. Nothing is
        /// recorded when that map is null.
        /// </summary>
        public void RegisterDependency(UploadFieldBase field, TabNode node)
        {
            if (field.Activity.ChildrenByParent != null)
            {
                Collection<TabNode> nodes = null;
                if (!(field.Activity.ChildrenByParent.TryGetValue(field, out nodes)))
                {
                    nodes = new Collection<TabNode>();
                }

                // Repeated registration of the same node is ignored, so each node appears at most
                // once per field.
                if ((nodes.IndexOf(node) == -1))
                {
                    nodes.Add(node);
                }

                // Writing back is needed when the list was just created. For an existing list it
                // stores the same collection again.
                field.Activity.ChildrenByParent[field] = nodes;
            }
        }

        public void LoadChildren(nornedex.Android.UI.ComboBox comboBox, int listType, ComboChangeHandler rowFilter)
        {
            // The integer list type is joined into the SQL text rather than passed as a parameter.
            using (var command = database.CreateCommand(StringDecoder.DecodeString(75348) + listType + StringDecoder.DecodeString(75484)))
            {
                FillItems(command, comboBox, rowFilter);
            }
        }

        public void LoadRootItems(nornedex.Android.UI.ComboBox comboBox)
        {
            using (var command = database.CreateCommand(StringDecoder.DecodeString(75656)))
            {
                FillItems(command, comboBox, null);
            }
        }

        public void LoadItemsForParent(nornedex.Android.UI.ComboBox comboBox, int parentId)
        {
            // The parent id is joined into the SQL text as digits. The Guid overload below uses a
            // parameter instead.
            using (var command = database.CreateCommand(StringDecoder.DecodeString(75848) + parentId + StringDecoder.DecodeString(76034)))
            {
                FillItems(command, comboBox, null);
            }
        }

        public void LoadItemsForParent(nornedex.Android.UI.ComboBox comboBox, Guid parentGuid)
        {
            // The Guid is bound as a named parameter and the command is prepared before FillItems
            // runs it. The using block disposes the command afterwards.
            var command = database.CreateCommand(StringDecoder.DecodeString(76077));
            database.AddGuidParameter(command, StringDecoder.DecodeString(76339), parentGuid);
            command.Prepare();
            using (command)
            {
                FillItems(command, comboBox, null);
            }
        }

        /// <summary>
        /// Adds one ChildEntry per row, keyed by the Guid column and labelled by the name column,
        /// which is cast straight to string. Existing items are not cleared first.
        /// </summary>
        void FillItems(SqliteCommand command, global::nornedex.Android.UI.ComboBox comboBox, ComboChangeHandler rowFilter)
        {
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    if (rowFilter != null)
                    {
                        if (!rowFilter(reader))
                        {
                            continue;
                        }
                    }

                    ViewHelpers.AddItem(comboBox,
                        new ChildEntry(SqliteStore.ToGuid(reader[StringDecoder.DecodeString(7309)]), (string)(reader[StringDecoder.DecodeString(70074)])));
                }

                ViewHelpers.ConfigureComboBox(comboBox);
            }

            // The refresh runs after the reader is disposed so that the newly added items are
            // shown.
            comboBox.ForceRefreshOtherwiseItWontDisplayNewlyAdded();
        }

        /// <summary>
        /// Returns pages first, then page infos, in one untyped collection. Both lookups get the
        /// same list type and row filter.
        /// </summary>
        public Collection<object> GetItems(int listType, ComboChangeHandler rowFilter)
        {
            var items = new Collection<object>();

            foreach (var page in FindPages(listType, null, rowFilter))
            {
                items.Add(page);
            }

            foreach (var info in FindPageInfos(listType, rowFilter))
            {
                items.Add(info);
            }

            return items;
        }

        /// <summary>
        /// Like GetItems, but only the pages, with no second argument and no row filter.
        /// </summary>
        public EntryList GetEntries(int listType)
        {
            return FindPages(listType, null, null);
        }
    }
}
