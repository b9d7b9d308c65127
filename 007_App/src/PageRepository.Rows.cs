/*
 * Turns the rows of a SQLite query into a flat list of row containers and group headers for
 * display, driven by an XML list of column definitions. Each row that passes the optional row
 * checks becomes an ItemGroup with one entry per column definition, built from dates, resolved
 * field text or XML cell templates. When a grouping element is supplied, header items
 * (SortableItem) are inserted before rows whenever the date bucket or group title changes, and
 * each row records its header as Owner. After reading, token placeholders are replaced in the
 * containers collected by the field helpers, rules are applied, columns that are empty in every
 * row are dropped, and the headers can be sorted and merged by SortKey.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using nornedex.General.Utilities;
using nornedex.General.Forms;
using Mono.Data.Sqlite;
using App.Configuration;
using Storage;

namespace App
{
    public partial class PageRepository : IDocumentStore, IDocumentCache
    {
        public void PopulateRows(Collection<ItemGroup> containerCollection, SqliteCommand cmd, XmlNodeList keepColumns, ComboChangeHandler reportCondition, String footerText, String filterText, XmlElement groupingElement, XmlElement rulesElement, Collection<ProgressLimit> groupingFields, String noGroupFooterText, ComboChangeHandler footerTotalUpdateCondition)
        {
            // The collection is cleared up front, so it always holds only the result of this call,
            // even when cmd is null and nothing is read.
            containerCollection.Clear();
            // lastNotice starts at DateTime.MinValue, which the grouping code below treats as "no
            // header created yet".
            DateNotice lastNotice = new DateNotice(DateTime.MinValue);
            // Shared with BuildPageContent and ResolveFieldText across all rows; its keys are
            // later cast to ItemGroup, and each of those containers gets its placeholder tokens
            // replaced after reading.
            Hashtable dailyTotalsToIndexes = new Hashtable();

            // Both flags are computed once from the column definitions and passed to BuildCacheKey
            // for every row.
            bool dateFlag = HasAttributeStartingWith(keepColumns, StringDecoder.DecodeString(73209));
            bool dateTimeFlag = HasAttributeStartingWith(keepColumns, StringDecoder.DecodeString(73230));

            // With no command, no rows are read, but the clean-up steps below still run, so
            // noGroupFooterText can still yield a single placeholder container.
            if (cmd != null)
            {
                SqliteDataReader reader = cmd.ExecuteReader();
                // Ordinals are looked up once per reader; -1 means the column is absent, as the
                // tag check below relies on.
                int tagColumnOrdinal = FindColumnOrdinal(reader);
                int keyColumnOrdinal = GetKeyColumnOrdinal(reader);
                int secondaryColumnOrdinal = GetSecondaryColumnOrdinal(reader);
                int thirdColumnOrdinal = GetThirdColumnOrdinal(reader);
                SortableItem currentGroup = null;
                int noOfGroups = 0;

                while (reader.Read())
                {
                    // A row must pass both optional checks; if either delegate returns false the
                    // row is skipped entirely and creates neither a container nor a group header.
                    if (reportCondition != null && !reportCondition(reader))
                        continue;

                    if (footerTotalUpdateCondition != null && !footerTotalUpdateCondition(reader))
                        continue;

                    ItemGroup newContainer = new ItemGroup();

                    if (tagColumnOrdinal != -1)
                        newContainer.Tag = reader[tagColumnOrdinal];

                    // Per-row state: the two XML documents are parsed at most once per row, and
                    // notice is reset so a date from the previous row cannot leak into this row's
                    // grouping.
                    XmlDocument dateColumnsDoc = null;
                    XmlDocument keepColumnsDoc = null;
                    DateNotice notice = new DateNotice(DateTime.MinValue);
                    // The attribute name used to read each column definition depends on the
                    // current row; any definition lacking that attribute falls back to a fixed
                    // default attribute.
                    String columnAttribute = BuildCacheKey(reader, keepColumns, keyColumnOrdinal, dateFlag, dateTimeFlag, secondaryColumnOrdinal, thirdColumnOrdinal);

                    foreach (XmlElement keepColumn in keepColumns)
                    {
                        String attributeName = columnAttribute;

                        if (!keepColumn.HasAttribute(attributeName))
                            attributeName = StringDecoder.DecodeString(73249);

                        String columnName = keepColumn.GetAttribute(attributeName).Trim();
                        String type = keepColumn.GetAttribute(StringDecoder.DecodeString(7172));
                        String output = keepColumn.GetAttribute(StringDecoder.DecodeString(73258));
                        bool doInclude = true;

                        // The output attribute is lowercased before the comparison, so its match
                        // is case-insensitive; a match only clears doInclude, which is passed on
                        // to the field helpers.
                        if (!String.IsNullOrEmpty(output))
                        {
                            if (output.ToLower() == StringDecoder.DecodeString(67916))
                                doInclude = false;
                        }

                        String format = XmlHelper.GetBaseXmlChildElementText(keepColumn, StringDecoder.DecodeString(73273), StringDecoder.DecodeString(5396));

                        // The row's XML is parsed lazily, the first time a column name contains
                        // the marker text and the row's source column is non-empty; a null
                        // XmlResolver keeps LoadXml from resolving external resources.
                        if (dateColumnsDoc == null)
                        {
                            if (columnName.IndexOf(StringDecoder.DecodeString(73296)) != -1)
                            {
                                String dateColumnESC = reader[StringDecoder.DecodeString(64615)].ToString();

                                if (!String.IsNullOrEmpty(dateColumnESC))
                                {
                                    dateColumnsDoc = new XmlDocument();
                                    dateColumnsDoc.XmlResolver = null;
                                    dateColumnsDoc.LoadXml(dateColumnESC);
                                }
                            }
                        }

                        // Same lazy parsing as above, for a second marker and a different source
                        // column of the row.
                        if (keepColumnsDoc == null)
                        {
                            if (columnName.IndexOf(StringDecoder.DecodeString(73305)) != -1)
                            {
                                String dateTimeColumnESC = reader[StringDecoder.DecodeString(73322)].ToString();

                                if (!String.IsNullOrEmpty(dateTimeColumnESC))
                                {
                                    keepColumnsDoc = new XmlDocument();
                                    keepColumnsDoc.XmlResolver = null;
                                    keepColumnsDoc.LoadXml(dateTimeColumnESC);
                                }
                            }
                        }

                        // The separator position splits a column name into a prefix, read as the
                        // date column, and a remainder, passed to the field helpers; -1 means the
                        // whole name is one column.
                        int index = columnName.IndexOf(StringDecoder.DecodeString(73355));
                        String switchType = type;

                        // When the type contains the marker but the column prefix does not start
                        // with it, only switchType is replaced, so the branch chosen below changes
                        // while the weekday and extra-content checks still test the original type.
                        if (type.IndexOf(StringDecoder.DecodeString(231)) != -1)
                        {
                            String columnPrefix = index == -1 ? columnName : columnName.Substring(0, index);

                            if (!columnPrefix.StartsWith(StringDecoder.DecodeString(231)))
                                switchType = StringDecoder.DecodeString(73358);
                        }

                        // Date branch: three type values share it, and two of them prefix the
                        // weekday name to the formatted date.
                        if (switchType == StringDecoder.DecodeString(73371) || switchType == StringDecoder.DecodeString(73396) || switchType == StringDecoder.DecodeString(73462))
                        {
                            // A name without a separator is read as a single date column; continue
                            // moves to the next definition so the AddText after this block does
                            // not add a second entry.
                            if (index == -1)
                            {
                                notice = new DateNotice(SqliteStore.ToDateTime(reader[columnName]));
                                String dateText = Misc.FormatDate(notice.Date);

                                if (type == StringDecoder.DecodeString(73396) || type == StringDecoder.DecodeString(73462))
                                    dateText = notice.Date.DayOfWeek.ToString() + StringDecoder.DecodeString(5396) + dateText;

                                newContainer.AddText(dateText);
                                continue;
                            }

                            notice = new DateNotice(SqliteStore.ToDateTime(reader[columnName.Substring(0, index)]));
                            String id0 = Misc.FormatDate(notice.Date);

                            if (type == StringDecoder.DecodeString(73396) || type == StringDecoder.DecodeString(73462))
                                id0 = notice.Date.DayOfWeek.ToString() + StringDecoder.DecodeString(5396) + id0;

                            if (type == StringDecoder.DecodeString(73462))
                            {
                                // For this type the output of BuildPageContent for the remainder
                                // is appended after a separator, instead of a second date.
                                id0 += StringDecoder.DecodeString(59) + BuildPageContent(reader, dateColumnsDoc, keepColumnsDoc, doInclude, dailyTotalsToIndexes, newContainer, format, footerText, columnName.Substring(index + 1));
                            }
                            else
                            {
                                // Non-empty resolved text must parse as a date, because
                                // DateTime.Parse throws on anything else; the reformatted date is
                                // appended to the first one.
                                String fieldText = ResolveFieldText(reader, dateColumnsDoc, keepColumnsDoc, columnName.Substring(index + 1), doInclude, StringDecoder.DecodeString(73634), dailyTotalsToIndexes, newContainer, format);

                                if (!String.IsNullOrEmpty(fieldText))
                                {
                                    DateTime fieldDate = DateTime.Parse(fieldText);
                                    id0 += StringDecoder.DecodeString(73651) + Misc.FormatDate(fieldDate);
                                }
                            }

                            newContainer.AddText(id0);
                        }
                        else if (switchType == StringDecoder.DecodeString(73429) || switchType == StringDecoder.DecodeString(73503) || switchType == StringDecoder.DecodeString(73544))
                        {
                            if (index == -1)
                            {
                                notice = new DateNotice(SqliteStore.ToDateTime(reader[columnName]));
                                String dateTimeText = Misc.FormatDateTime(notice.Date);

                                if (type == StringDecoder.DecodeString(73503) || type == StringDecoder.DecodeString(73544))
                                    dateTimeText = notice.Date.DayOfWeek.ToString() + StringDecoder.DecodeString(5396) + dateTimeText;

                                newContainer.AddText(dateTimeText);
                                continue;
                            }

                            notice = new DateNotice(SqliteStore.ToDateTime(reader[columnName.Substring(0, index)]));
                            String id1 = Misc.FormatDateTime(notice.Date);

                            if (type == StringDecoder.DecodeString(73503) || type == StringDecoder.DecodeString(73544))
                                id1 = notice.Date.DayOfWeek.ToString() + StringDecoder.DecodeString(5396) + id1;

                            if (type == StringDecoder.DecodeString(73544))
                            {
                                id1 += StringDecoder.DecodeString(59) + BuildPageContent(reader, dateColumnsDoc, keepColumnsDoc, doInclude, dailyTotalsToIndexes, newContainer, format, footerText, columnName.Substring(index + 1));
                            }
                            else
                            {
                                String fieldText = ResolveFieldText(reader, dateColumnsDoc, keepColumnsDoc, columnName.Substring(index + 1), doInclude, StringDecoder.DecodeString(73634), dailyTotalsToIndexes, newContainer, format);

                                if (!String.IsNullOrEmpty(fieldText))
                                {
                                    DateTime fieldDate = DateTime.Parse(fieldText);
                                    id1 += StringDecoder.DecodeString(73651) + Misc.FormatDate(fieldDate);
                                }
                                else
                                {
                                    // This fallback is resolved with a different text argument and
                                    // appended as is, without date parsing.
                                    String otherText = ResolveFieldText(reader, dateColumnsDoc, keepColumnsDoc, columnName.Substring(index + 1), doInclude, StringDecoder.DecodeString(68316), dailyTotalsToIndexes, newContainer, format);

                                    if (!String.IsNullOrEmpty(otherText))
                                        id1 += StringDecoder.DecodeString(73651) + otherText;
                                }
                            }

                            newContainer.AddText(id1);
                        }
                        else if (switchType == StringDecoder.DecodeString(73593))
                        {
                            // An expanded-entry marker takes this column's place, so entry
                            // positions stay aligned with the column definitions.
                            newContainer.AddExpandedEntry(false);
                        }
                        else if (switchType == StringDecoder.DecodeString(73602))
                        {
                            // The status text is set only if the definition has a child node
                            // matching an XPath built from the row's count column, and the flag
                            // column is null or false; otherwise an empty entry keeps the
                            // position.
                            String statusText = "";
                            int entryCount = SqliteStore.ToInt32(reader[StringDecoder.DecodeString(66353)]);

                            if (keepColumn.SelectNodes(String.Format(StringDecoder.DecodeString(73658), entryCount)).Count > 0)
                            {
                                if (reader[StringDecoder.DecodeString(69351)] == DBNull.Value || !SqliteStore.ToBoolean(reader[StringDecoder.DecodeString(69351)]))
                                    statusText = StringDecoder.DecodeString(73701);
                            }

                            newContainer.AddText(statusText);
                        }
                        else if (switchType == StringDecoder.DecodeString(73613))
                        {
                            newContainer.AddText(StringDecoder.DecodeString(73714));
                        }
                        else if (!columnName.StartsWith(StringDecoder.DecodeString(73737)))
                        {
                            String textOut = "";

                            if (columnName == StringDecoder.DecodeString(73701))
                            {
                                if (reader[StringDecoder.DecodeString(69351)] == DBNull.Value || !SqliteStore.ToBoolean(reader[StringDecoder.DecodeString(69351)]))
                                    textOut = StringDecoder.DecodeString(73701);
                            }
                            else if (columnName == StringDecoder.DecodeString(73714))
                            {
                                textOut = StringDecoder.DecodeString(73714);
                            }
                            else
                            {
                                // Names containing a separator go through BuildPageContent, single
                                // names through ResolveFieldText with footerText.
                                if (index != -1)
                                    textOut = BuildPageContent(reader, dateColumnsDoc, keepColumnsDoc, doInclude, dailyTotalsToIndexes, newContainer, format, footerText, columnName);
                                else
                                    textOut = ResolveFieldText(reader, dateColumnsDoc, keepColumnsDoc, columnName, doInclude, footerText, dailyTotalsToIndexes, newContainer, format);

                                // If the text ends with the separator, everything from its last
                                // occurrence on is cut, leaving a single trailing separator
                                // removed.
                                if (textOut.EndsWith(StringDecoder.DecodeString(59)))
                                    textOut = textOut.Substring(0, textOut.LastIndexOf(StringDecoder.DecodeString(59)));
                            }

                            newContainer.AddText(textOut);
                        }
                        else
                        {
                            // Here the column name itself is XML markup: every matched cell gets
                            // an attribute holding BuildPageContent's result for the column named
                            // in the cell's child text, and the whole document becomes one entry.
                            XmlDocument columnDoc = new XmlDocument();
                            columnDoc.XmlResolver = null;
                            columnDoc.LoadXml(columnName);

                            foreach (XmlElement rowElement in columnDoc.SelectNodes(StringDecoder.DecodeString(73746)))
                            {
                                foreach (XmlElement cellElement in rowElement.SelectNodes(StringDecoder.DecodeString(73757)))
                                {
                                    String cellColumn = XmlHelper.GetBaseXmlChildElementText(cellElement, StringDecoder.DecodeString(73771), "");
                                    cellElement.SetAttribute(StringDecoder.DecodeString(73764), BuildPageContent(reader, dateColumnsDoc, keepColumnsDoc, doInclude, dailyTotalsToIndexes, newContainer, format, footerText, cellColumn));
                                }
                            }

                            newContainer.AddXml(columnDoc);
                        }
                    }

                    // Every entry's ToString() is lowercased and checked for filterText as given;
                    // a row with no matching entry is dropped before it can create a group header.
                    if (!String.IsNullOrEmpty(filterText))
                    {
                        bool found = false;

                        foreach (Object entry in newContainer.Entries)
                        {
                            if (entry.ToString().ToLower().Contains(filterText))
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                            continue;
                    }

                    if (groupingElement != null)
                    {
                        // Grouping falls back to a configured column only when no date column set
                        // this row's notice.
                        if (notice.Date == DateTime.MinValue)
                        {
                            String groupColumn = XmlHelper.GetBaseXmlChildElementText(groupingElement, StringDecoder.DecodeString(73778), null);

                            if (!String.IsNullOrEmpty(groupColumn))
                            {
                                // One specific column name is read as a date; any other column is
                                // read as a string, and `as String` turns null, DBNull or
                                // non-string values into "".
                                if (groupColumn == StringDecoder.DecodeString(69258))
                                {
                                    notice = new DateNotice(SqliteStore.ToDateTime(reader[groupColumn]));
                                }
                                else
                                {
                                    String groupValue = reader[groupColumn] as String;

                                    if (groupValue == null)
                                        groupValue = "";

                                    notice = new DateNotice(groupValue, groupValue, null, groupValue);
                                    String partIndexes = XmlHelper.GetBaseXmlChildElementText(groupingElement, StringDecoder.DecodeString(73799), "");

                                    // Part indexes select parts of the value to form the title:
                                    // with separator '-' and indexes "0,2", "x-y-z" gives "x-z";
                                    // an index past the end adds only the separator, so "0,5" on
                                    // "x-y" gives "x-". Each index must parse as an int.
                                    if (!String.IsNullOrEmpty(partIndexes))
                                    {
                                        String separator = XmlHelper.GetBaseXmlChildElementText(groupingElement, StringDecoder.DecodeString(73840), StringDecoder.DecodeString(3782));
                                        // Only the separator's first character is used to split
                                        // the group value.
                                        String[] parts = notice.Title.Split(separator[0]);
                                        String[] indexes = partIndexes.Split(',');
                                        String title = "";

                                        for (int i = 0; i < indexes.Length; i++)
                                        {
                                            if (i > 0)
                                                title += separator;

                                            int partIndex = int.Parse(indexes[i]);

                                            if (partIndex < parts.Length)
                                            {
                                                String part = parts[partIndex];

                                                if (!String.IsNullOrEmpty(part))
                                                {
                                                    // With this flag set, each selected non-empty part
                                                    // is cut at its first 'T', keeping the text before
                                                    // it.
                                                    if (XmlHelper.GetBoolAttribute(groupingElement, StringDecoder.DecodeString(73877), false))
                                                        part = part.Split('T')[0];
                                                }

                                                title += part;
                                            }
                                        }

                                        String subtitle = title;
                                        // The subtitle defaults to the title; a valid subtitle
                                        // index replaces it with one part, and a valid second
                                        // index appends another part after a fixed joiner.
                                        int subtitleIndex = XmlHelper.GetIntAttribute(groupingElement, StringDecoder.DecodeString(73920), -1);

                                        if (subtitleIndex != -1 && subtitleIndex < parts.Length)
                                        {
                                            subtitle = parts[subtitleIndex];
                                            int secondIndex = XmlHelper.GetIntAttribute(groupingElement, StringDecoder.DecodeString(73961), -1);

                                            if (secondIndex != -1 && secondIndex < parts.Length)
                                                subtitle += StringDecoder.DecodeString(5396) + parts[secondIndex];
                                        }

                                        // The footer is the second part when the value has at
                                        // least two parts, otherwise empty; it becomes the
                                        // header's Title and the row's Title.
                                        String footer = parts.Length > 1 ? parts[1] : "";
                                        notice = new DateNotice(title, subtitle, footer, groupValue);
                                    }
                                }
                            }
                        }

                        if (notice.IsDateBased)
                        {
                            // Rows in the "older" bucket share one header: it is created only when
                            // no header exists yet or the previous header's date was not in that
                            // bucket.
                            if (IsOlderThanLimitDays(notice.Date, groupingElement))
                            {
                                if (lastNotice.Date == DateTime.MinValue || !IsOlderThanLimitDays(lastNotice.Date, groupingElement))
                                {
                                    currentGroup = new SortableItem();
                                    currentGroup.AddText(XmlHelper.GetAttributeText(groupingElement, StringDecoder.DecodeString(74004), StringDecoder.DecodeString(74043), ConfiguredApplication.Instance.AppSettingValue));
                                    containerCollection.Add(currentGroup);
                                    lastNotice = notice;
                                    noOfGroups++;
                                }
                            }
                            else if (IsNewerThanMaxDays(notice.Date, groupingElement))
                            {
                                if (lastNotice.Date == DateTime.MinValue || !IsNewerThanMaxDays(lastNotice.Date, groupingElement))
                                {
                                    currentGroup = new SortableItem();
                                    currentGroup.AddText(XmlHelper.GetAttributeText(groupingElement, StringDecoder.DecodeString(74054), StringDecoder.DecodeString(74097), ConfiguredApplication.Instance.AppSettingValue));
                                    containerCollection.Add(currentGroup);
                                    lastNotice = notice;
                                    noOfGroups++;
                                }
                            }
                            else if (notice.Date != DateTime.MinValue)
                            {
                                // Between the two buckets a new header starts whenever the
                                // calendar day differs from the last header's day, so consecutive
                                // rows of one day share a header.
                                if (notice.Date.Date != lastNotice.Date.Date)
                                {
                                    currentGroup = new SortableItem();
                                    String dateDescription = DescribeDate(notice.Date, groupingElement);
                                    currentGroup.AddText(dateDescription);
                                    containerCollection.Add(currentGroup);
                                    lastNotice = notice;
                                    noOfGroups++;

                                    // Day headers that also pass the max-days or limit-days checks
                                    // are marked Reversed.
                                    if (IsOlderThanMaxDays(notice.Date, groupingElement))
                                        currentGroup.Reversed = true;
                                    else if (IsNewerThanLimitDays(notice.Date, groupingElement))
                                        currentGroup.Reversed = true;
                                }
                            }
                        }
                        else if (!String.IsNullOrEmpty(notice.Title))
                        {
                            // A change of title starts a new group; titles starting with the given
                            // prefix always start one, even when equal to the previous title.
                            if (notice.Title != lastNotice.Title || notice.Title.StartsWith(StringDecoder.DecodeString(2701)))
                            {
                                currentGroup = new SortableItem();
                                currentGroup.AddText(notice.Subtitle);
                                currentGroup.Title = notice.Footer;
                                containerCollection.Add(currentGroup);
                                lastNotice = notice;
                                noOfGroups++;
                            }
                        }

                        if (currentGroup != null)
                        {
                            // This attribute forces the current header to Reversed on every row
                            // that reaches here, regardless of the bucket rules above.
                            if (XmlHelper.GetBoolAttribute(groupingElement, StringDecoder.DecodeString(74110), false))
                                currentGroup.Reversed = true;
                        }
                    }

                    // Each row is added after its header, with Owner pointing at the most recent
                    // header, or null when grouping is off or no header was created yet.
                    newContainer.Title = notice.Footer;
                    newContainer.Owner = currentGroup;
                    containerCollection.Add(newContainer);
                }

                // A header marked Reversed is reset when it turned out to be the only header.
                if (noOfGroups == 1 && currentGroup != null)
                    currentGroup.Reversed = false;

                reader.Close();
            }

            // Post-pass over the containers collected by the field helpers: placeholder tokens are
            // replaced in the values of attributes selected from XML entries and in non-empty
            // string entries; the third replacement pair differs between the two kinds.
            if (dailyTotalsToIndexes.Count > 0)
            {
                foreach (DictionaryEntry tokenEntry in dailyTotalsToIndexes)
                {
                    ItemGroup group = (ItemGroup)tokenEntry.Key;

                    for (int i = 0; i < group.Entries.Count; i++)
                    {
                        if (group.Entries[i] is XmlDocument)
                        {
                            XmlDocument entryDoc = group.Entries[i] as XmlDocument;

                            if (entryDoc != null)
                            {
                                foreach (XmlAttribute attribute in entryDoc.SelectNodes(StringDecoder.DecodeString(74137)))
                                {
                                    String value = attribute.Value;
                                    value = ReplaceTokens(value, StringDecoder.DecodeString(74150), StringDecoder.DecodeString(74155));
                                    value = ReplaceTokens(value, StringDecoder.DecodeString(74160), StringDecoder.DecodeString(74165));
                                    value = ReplaceTokens(value, StringDecoder.DecodeString(74170), StringDecoder.DecodeString(74187));
                                    value = ReplaceTokens(value, StringDecoder.DecodeString(74204), StringDecoder.DecodeString(74209));
                                    value = ReplaceTokens(value, StringDecoder.DecodeString(3107), StringDecoder.DecodeString(74214));
                                    value = ReplaceTokens(value, StringDecoder.DecodeString(74219), StringDecoder.DecodeString(74224));
                                    attribute.Value = value;
                                }
                            }
                        }
                        else
                        {
                            String text = group.Entries[i] as String;

                            if (!String.IsNullOrEmpty(text))
                            {
                                text = ReplaceTokens(text, StringDecoder.DecodeString(74150), StringDecoder.DecodeString(74155));
                                text = ReplaceTokens(text, StringDecoder.DecodeString(74160), StringDecoder.DecodeString(74165));
                                text = ReplaceTokens(text, StringDecoder.DecodeString(74229), StringDecoder.DecodeString(74234));
                                text = ReplaceTokens(text, StringDecoder.DecodeString(74204), StringDecoder.DecodeString(74209));
                                text = ReplaceTokens(text, StringDecoder.DecodeString(3107), StringDecoder.DecodeString(74214));
                                text = ReplaceTokens(text, StringDecoder.DecodeString(74219), StringDecoder.DecodeString(74224));
                                group.Entries[i] = text;
                            }
                        }
                    }
                }
            }

            // An empty result gets one placeholder container with Tag -1, but only when
            // noGroupFooterText is non-empty.
            if (containerCollection.Count == 0)
            {
                if (!String.IsNullOrEmpty(noGroupFooterText))
                {
                    ItemGroup emptyContainer = new ItemGroup();
                    emptyContainer.Tag = -1;
                    emptyContainer.AddText(noGroupFooterText);
                    containerCollection.Add(emptyContainer);
                }
            }

            // Rows whose header is not Reversed get the page rules applied; every owned row,
            // reversed or not, increments its header's SortOrder, which ends as the row count of
            // that group.
            for (int i = 0; i < containerCollection.Count; i++)
            {
                if (!(containerCollection[i] is SortableItem))
                {
                    SortableItem owner = containerCollection[i].Owner;

                    if (owner != null)
                    {
                        if (!owner.Reversed)
                            ApplyPageRules(rulesElement, containerCollection[i]);

                        owner.SortOrder++;
                    }
                }
            }

            // Column 0 is always kept; any later column is kept if at least one container has a
            // non-empty string at that position. XML and other non-string entries count as empty,
            // and positions at or beyond the number of definitions are never kept.
            int noOfElements = keepColumns.Count;
            Collection<int> includeColumnsOld = new Collection<int>();

            includeColumnsOld.Add(0);

            for (int i = 1; i < noOfElements; i++)
            {
                for (int k = 0; k < containerCollection.Count; k++)
                {
                    if (i < containerCollection[k].Entries.Count)
                    {
                        if (!String.IsNullOrEmpty(containerCollection[k].Entries[i] as String))
                        {
                            includeColumnsOld.Add(i);
                            break;
                        }
                    }
                }
            }

            // Every container, header or row, loses its entries at positions not kept, so
            // remaining entries stay aligned across rows.
            for (int i = 0; i < containerCollection.Count; i++)
            {
                int k = containerCollection[i].Entries.Count;

                // Entries are removed by position, from the last index down, so the indices of
                // entries not yet visited stay valid.
                for (int j = 0; j < k; j++)
                {
                    int z = k - j - 1;

                    if (includeColumnsOld.IndexOf(z) == -1)
                    {
                        containerCollection[i].Entries.RemoveAt(z);
                    }
                }
            }

            // Grouping fields are matched to columns by position; a field without a DataColumn
            // whose column was dropped is collected first and removed afterwards, so the
            // collection is not changed during its own loop.
            Collection<ProgressLimit> removeGroupFields = new Collection<ProgressLimit>();

            for (int i = 0; i < groupingFields.Count; i++)
            {
                if (String.IsNullOrEmpty(groupingFields[i].DataColumn))
                {
                    if (includeColumnsOld.IndexOf(i) == -1)
                    {
                        removeGroupFields.Add(groupingFields[i]);
                    }
                }
            }

            foreach (ProgressLimit remove in removeGroupFields)
                groupingFields.Remove(remove);

            // With this attribute set, headers are deduplicated by SortKey, keeping the first one,
            // sorted, and the list is rebuilt as each header followed by the rows owned by it or
            // by any header with the same SortKey.
            if (XmlHelper.GetBoolAttribute(groupingElement, StringDecoder.DecodeString(74239), false))
            {
                List<SortableItem> list = new List<SortableItem>();

                for (int i = 0; i < containerCollection.Count; i++)
                {
                    SortableItem group = containerCollection[i] as SortableItem;

                    if (group != null)
                    {
                        bool add = true;

                        for (int k = 0; k < list.Count; k++)
                        {
                            if (group.SortKey == list[k].SortKey)
                            {
                                add = false;
                                break;
                            }
                        }

                        if (add)
                            list.Add(group);
                    }
                }

                list.Sort();

                Collection<ItemGroup> temp = new Collection<ItemGroup>();

                foreach (SortableItem group in list)
                {
                    temp.Add(group);

                    // Rows of duplicate headers are merged under the kept header; rows with no
                    // Owner match no header and are not carried into the rebuilt list.
                    foreach (ItemGroup container in containerCollection)
                    {
                        if (container != group)
                        {
                            if (container.Owner == group || (container.Owner != null && container.Owner.SortKey == group.SortKey))
                                temp.Add(container);
                        }
                    }
                }

                containerCollection.Clear();

                foreach (ItemGroup container in temp)
                {
                    containerCollection.Add(container);
                }
            }
        }
    }
}
