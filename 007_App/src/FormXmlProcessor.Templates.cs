/*
 * Expands a template string by copying its literal text and replacing each placeholder, found
 * between the instance markers placeholderText and endMarker, with a value chosen by the token's
 * leading prefix. Field tokens read through the activity or through the processor's own ReadValue,
 * ReadNodeValue and GetIntValue, and can be turned into store lookups, links, item tables,
 * repeated sections or configuration lists. Other prefixes pull entries from the values hashtable,
 * delegate to AppendTable, AppendHeaderRows, AppendList or ResolveValue, or match fixed tokens for
 * dates, user, settings and version. A repeated section calls ExpandTemplate recursively after
 * swapping the shared fields depth, placeholderText and endMarker, then restores them before the
 * outer scan continues.
 */
using System;
using System.Xml;
using System.Collections;
using System.Text;
using SUtil = nornedex.General.Utilities.Misc;
using App.Configuration;

namespace App
{
    public partial class FormXmlProcessor : IPageProvider
    {
        /// <summary>
        /// Returns the expanded text. values may be null; when present it supplies row indexes, an
        /// activity index and the entries for the value tokens. activity may be null, in which case
        /// field reads fall back to this processor's own readers. document is only passed on to the
        /// table, header-row and list helpers.
        /// </summary>
        public string ExpandTemplate(string template, Hashtable values, LocationActivity activity, XmlDocument document)
        {
            StringBuilder result = new StringBuilder();
            // Both stamps are formatted once per call, so every date token in one expansion uses
            // the same instant. The fixed substring offsets used further down depend on the layout
            // that SUtil.FormatTimestamp produces.
            string referenceStamp = SUtil.FormatTimestamp(DateTokens.ReferenceDate);
            string currentStamp = SUtil.FormatTimestamp(DateTime.Now);
            int position = 0;
            // The opening marker is captured on entry. A nested section reassigns placeholderText
            // while it runs, but restores it before this frame reads the field again.
            string openMarker = placeholderText;
            // Each pass consumes one placeholder and moves position past its end marker, and an
            // empty template returns "". For example, with markers "[" and "]", "A[x]B" appends
            // "A", expands "x", sets position to 4, then copies "B" when no further opening marker
            // is found.
            while (position <= template.Length - 1)
            {
                int start = template.IndexOf(openMarker, position);
                if (start == -1)
                {
                    // With no placeholder at all, the template is copied unchanged. Otherwise only
                    // the tail after the last placeholder is copied.
                    if (position == 0)
                    {
                        result.Append(template);
                        break;
                    }
                    result.Append(template.Substring(position));
                    break;
                }
                // The search for the end marker starts after the opening marker, so an end marker
                // that shares characters with the opening one cannot match the opening itself.
                int end = template.IndexOf(endMarker, start + placeholderText.Length);
                if (end == -1)
                {
                    // An unterminated placeholder is not expanded. The rest of the template,
                    // opening marker included, is copied verbatim.
                    result.Append(template.Substring(position));
                    break;
                }
                // The literal text between the previous placeholder and this one is copied before
                // the token is evaluated.
                result.Append(template.Substring(position, start - position));
                // The token is the text strictly between the two markers.
                string token = template.Substring(start + openMarker.Length, end - start - openMarker.Length);
                // The token is split at the first occurrence of the modifier separator. Taking S
                // as the separator for illustration, "fieldSname" leaves the token "field" and the
                // modifier "name". Without the separator, modifier stays null.
                int modifierIndex = token.IndexOf(StringDecoder.DecodeString(187512));
                string modifier = null;
                if (modifierIndex != -1)
                {
                    modifier = token.Substring(modifierIndex + StringDecoder.DecodeString(187512).Length);
                    token = token.Substring(0, modifierIndex);
                }
                // Field tokens: the expression is everything after the token's one-character
                // prefix.
                if (token.StartsWith(StringDecoder.DecodeString(75074)))
                {
                    // The row defaults to depth, which a repeated section sets to 0, 1, … count-1.
                    // This way, fields inside a section's inner template read the row of the
                    // current iteration.
                    int rowIndex = depth;
                    int columnIndex = -1;
                    string expression = token.Substring(1);
                    string indexMarker = StringDecoder.DecodeString(97161);
                    // An index marker inside the expression can select a different row than the
                    // current depth.
                    int indexStart = (string.IsNullOrEmpty(expression)) ? -1 : expression.IndexOf(indexMarker);
                    if (indexStart != -1)
                    {
                        // The text after the index marker is lower-cased and split on the
                        // separator. Its first part is the key that names the row source.
                        string indexText = expression.Substring(indexStart + indexMarker.Length).ToLower();
                        if (!string.IsNullOrEmpty(indexText))
                        {
                            string[] indexParts = indexText.Split(new string[] { StringDecoder.DecodeString(4050) }, StringSplitOptions.None);
                            string indexKey = indexParts[0];
                            // Only these four keys switch the row. For any other key the
                            // expression keeps its index marker and the row stays at depth.
                            if (indexKey == StringDecoder.DecodeString(187433) || indexKey == StringDecoder.DecodeString(187450) || indexKey == StringDecoder.DecodeString(187463) || indexKey == StringDecoder.DecodeString(187474))
                            {
                                if (values != null)
                                {
                                    // With a values table, the row is read from it under that key,
                                    // and the stored value must be a boxed int. Without one, the
                                    // key text itself is parsed, and a failed parse leaves
                                    // rowIndex at 0.
                                    rowIndex = (int)values[indexKey];
                                }
                                else
                                {
                                    int.TryParse(indexKey, out rowIndex);
                                }
                                // Only the index marker and its key are removed, and any remaining
                                // split parts are re-joined with the separator. Taking S as the
                                // separator, "pathMkeySrest" (M being the index marker) becomes
                                // "pathSrest".
                                expression = expression.Substring(0, indexStart);
                                if (indexParts.Length > 1)
                                {
                                    for (int i = 1; i < indexParts.Length; i++)
                                    {
                                        expression += StringDecoder.DecodeString(4050);
                                        expression += indexParts[i];
                                    }
                                }
                            }
                        }
                    }
                    // Negative rows, including the -1 a caller may pass as depth, are clamped to
                    // 0.
                    if (rowIndex < 1)
                    {
                        rowIndex = 0;
                    }
                    // An expression without the separator is a plain field reference. With it, the
                    // expression is split on colons and the second part picks a sub-command, so
                    // that branch expects at least two colon parts.
                    if (expression.IndexOf(StringDecoder.DecodeString(4050)) == -1)
                    {
                        // Only the text before the first colon is used as the path for the
                        // activity read.
                        string fieldPath = expression.Split(new char[] { ':' })[0];
                        string fieldValue = null;
                        // Only an XmlDocumentActivity is read here. Any other activity, or none,
                        // leaves fieldValue null so that the fallback further down reads the value
                        // instead.
                        if (activity != null && activity is XmlDocumentActivity)
                        {
                            fieldValue = activity.ReadString(fieldPath, rowIndex, columnIndex);
                            // This modifier replaces a non-empty raw value with the store's
                            // ResolvePage result before any further handling.
                            if (modifier == StringDecoder.DecodeString(187535))
                            {
                                if (!string.IsNullOrEmpty(fieldValue))
                                {
                                    fieldValue = nornedex.General.Forms.ConfiguredApplication.Instance.Store.ResolvePage(fieldValue);
                                }
                            }
                            if (!string.IsNullOrEmpty(fieldValue))
                            {
                                // These three modifiers build a link string from the value. The
                                // prefix starts from the application's first address for two of
                                // them and from a fixed string for the third.
                                if (modifier == StringDecoder.DecodeString(187554) || modifier == StringDecoder.DecodeString(187567) || modifier == StringDecoder.DecodeString(187574))
                                {
                                    ArrayList addresses = nornedex.General.Forms.ConfiguredApplication.Instance.Addresses;
                                    string prefix = "";
                                    // When Addresses is null or empty for the first two modifiers,
                                    // the prefix stays empty and receives only the trailing
                                    // separator added below.
                                    if (modifier != StringDecoder.DecodeString(187574) && addresses != null && addresses.Count > 0)
                                    {
                                        prefix += addresses[0].ToString();
                                    }
                                    else if (modifier == StringDecoder.DecodeString(187574))
                                    {
                                        prefix += StringDecoder.DecodeString(187597);
                                    }
                                    // The separator is appended only if it is missing, so the
                                    // prefix never ends with it twice.
                                    if (!prefix.EndsWith(StringDecoder.DecodeString(3961)))
                                    {
                                        prefix += StringDecoder.DecodeString(3961);
                                    }
                                    // Each of the first two link modifiers has its own suffix, and
                                    // only its first character goes into the format below. The
                                    // third modifier uses a different format and leaves the suffix
                                    // empty.
                                    string suffix = "";
                                    if (modifier == StringDecoder.DecodeString(187554))
                                    {
                                        suffix = StringDecoder.DecodeString(187676);
                                    }
                                    else if (modifier == StringDecoder.DecodeString(187567))
                                    {
                                        suffix = StringDecoder.DecodeString(187681);
                                    }
                                    // The value is resolved through the store and percent-encoded
                                    // with Uri.EscapeDataString, so reserved characters cannot
                                    // break the link.
                                    string escapedIdentifier = Uri.EscapeDataString(nornedex.General.Forms.ConfiguredApplication.Instance.Store.ResolvePage(fieldValue));
                                    Guid recordGuid = Guid.Empty;
                                    // The 16 bytes of documentKey encode to 24 base64 characters
                                    // ending in "==". Trimming the padding leaves a 22-character
                                    // token.
                                    string documentToken = Convert.ToBase64String(documentKey.ToByteArray());
                                    documentToken = documentToken.TrimEnd('=');
                                    // For the third link modifier, the value is treated as a
                                    // record number or a Guid rather than as a page.
                                    if (modifier == StringDecoder.DecodeString(187574))
                                    {
                                        int recordNumber = -1;
                                        // A value that is not an integer leaves recordNumber at 0,
                                        // which skips the count lookup below and tries the Guid
                                        // parse instead.
                                        int.TryParse(fieldValue, out recordNumber);
                                        // Identifier information stored on the record is
                                        // preferred. When present, its first three colon-separated
                                        // parts fill the link after a fixed substring is removed
                                        // from each.
                                        string identifierInfo = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetRecordValue(recordNumber, StringDecoder.DecodeString(97146));
                                        if (!string.IsNullOrEmpty(identifierInfo))
                                        {
                                            string[] infoParts = identifierInfo.Split(new char[] { ':' });
                                            string thirdPart = "";
                                            string secondPart = "";
                                            string firstPart = "";
                                            // With fewer than three parts, all three pieces stay
                                            // empty and the link is still formatted.
                                            if (infoParts.Length > 2)
                                            {
                                                firstPart = infoParts[0].Replace(StringDecoder.DecodeString(109557), "");
                                                secondPart = infoParts[1].Replace(StringDecoder.DecodeString(109557), "");
                                                thirdPart = infoParts[2].Replace(StringDecoder.DecodeString(109557), "");
                                            }
                                            string linkType = StringDecoder.DecodeString(187688);
                                            fieldValue = string.Format(StringDecoder.DecodeString(187721), prefix, linkType, firstPart, secondPart, thirdPart);
                                        }
                                        else
                                        {
                                            // Without stored identifier information, the link is
                                            // built from an index found either by record number or
                                            // by Guid. If that index is not positive, fieldValue
                                            // keeps its raw text.
                                            int recordIndex = -1;
                                            string linkType = StringDecoder.DecodeString(187688);
                                            if (recordNumber > 0)
                                            {
                                                recordIndex = nornedex.General.Forms.ConfiguredApplication.Instance.Store.ConfigStore.GetCountByName(recordNumber.ToString());
                                                if (recordIndex > 0)
                                                {
                                                    fieldValue = string.Format(StringDecoder.DecodeString(187786), prefix, linkType, "", recordIndex, recordNumber.ToString(), escapedIdentifier);
                                                }
                                            }
                                            else if (Guid.TryParse(fieldValue, out recordGuid))
                                            {
                                                recordIndex = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetIdByGuid(recordGuid);
                                                if (recordIndex > 0)
                                                {
                                                    fieldValue = string.Format(StringDecoder.DecodeString(187786), prefix, linkType, "", recordIndex, recordGuid.ToString(), escapedIdentifier);
                                                }
                                            }
                                            else
                                            {
                                                // A value that is neither a positive number nor a
                                                // Guid aborts the whole expansion with an exception
                                                // that carries the value.
                                                throw new Exception(String.Concat(StringDecoder.DecodeString(187867), fieldValue));
                                            }
                                        }
                                    }
                                    else if (Guid.TryParse(fieldValue, out recordGuid))
                                    {
                                        // A Guid value is written as its 22-character padding-free
                                        // base64 form, matching how the document token is encoded.
                                        fieldValue = string.Format(StringDecoder.DecodeString(187938), prefix,
                                            Convert.ToBase64String(recordGuid.ToByteArray()).TrimEnd('='), documentToken, escapedIdentifier, suffix.Substring(0, 1));
                                    }
                                    else
                                    {
                                        // A non-Guid value goes into the link unchanged.
                                        fieldValue = string.Format(StringDecoder.DecodeString(187938), prefix, fieldValue, documentToken, escapedIdentifier, suffix.Substring(0, 1));
                                    }
                                }
                                else if (!string.IsNullOrEmpty(modifier))
                                {
                                    if (!string.IsNullOrEmpty(fieldValue))
                                    {
                                        // This sentinel value and anything that does not parse to
                                        // a positive integer keep the raw field value.
                                        if (fieldValue != StringDecoder.DecodeString(2701))
                                        {
                                            int recordId = ViewHelpers.ParseIntOrDefault(fieldValue, -1);
                                            if (recordId > 0)
                                            {
                                                fieldValue = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetRecordValue(recordId, modifier);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // This fallback runs when no activity read produced a value. With a
                        // modifier, GetIntValue supplies a record index: one modifier outputs the
                        // index itself, while any other looks up that field of the record.
                        if (fieldValue == null)
                        {
                            if (!string.IsNullOrEmpty(modifier))
                            {
                                int fieldIndex = GetIntValue(-1, expression, rowIndex);
                                if (modifier == StringDecoder.DecodeString(3934))
                                {
                                    fieldValue = fieldIndex.ToString();
                                }
                                else
                                {
                                    fieldValue = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetRecordValue(fieldIndex, modifier);
                                }
                            }
                            else
                            {
                                // Without a modifier, the whole expression, not just the part
                                // before the first colon, is passed to ReadValue.
                                fieldValue = ReadValue(expression, rowIndex, columnIndex);
                            }
                        }
                        // A null value appends nothing, so an unresolved field simply disappears
                        // from the output.
                        result.Append(fieldValue);
                    }
                    else
                    {
                        // This sub-command renders an item table. The name before the first colon
                        // selects the items node, and a companion node named with an extra suffix
                        // supplies per-item notes.
                        if (expression.Split(new char[] { ':' })[1] == StringDecoder.DecodeString(188013))
                        {
                            string fieldName = expression.Split(new char[] { ':' })[0];
                            XmlElement itemsElement = ReadNodeValue(-1, fieldName, 0) as XmlElement;
                            XmlElement choicesElement = ReadNodeValue(-1, string.Concat(fieldName, StringDecoder.DecodeString(4827)), 0) as XmlElement;
                            // The running total of row amounts, which is used for the closing
                            // total row.
                            decimal total = default(decimal);
                            if (itemsElement != null)
                            {
                                string rows = "";
                                // This records whether the items node contains entries matching
                                // this XPath. It only matters later, when the item amounts add up
                                // to zero.
                                bool hasFixedChoices = itemsElement.SelectNodes(StringDecoder.DecodeString(188034)).Count > 0;
                                int itemPosition = 0;
                                // itemPosition counts every child, keyed or not, so a note from
                                // the companion node is taken from the child at the same position.
                                foreach (XmlElement item in itemsElement.SelectNodes(StringDecoder.DecodeString(63472)))
                                {
                                    // The item key is the first non-empty value of four
                                    // attributes. An item with none of them produces no row.
                                    string itemKey = item.GetAttribute(StringDecoder.DecodeString(188149));
                                    if (string.IsNullOrEmpty(itemKey))
                                    {
                                        itemKey = item.GetAttribute(StringDecoder.DecodeString(7156));
                                    }
                                    if (string.IsNullOrEmpty(itemKey))
                                    {
                                        itemKey = item.GetAttribute(StringDecoder.DecodeString(188158));
                                    }
                                    if (string.IsNullOrEmpty(itemKey))
                                    {
                                        itemKey = item.GetAttribute(StringDecoder.DecodeString(188183));
                                    }
                                    if (!string.IsNullOrEmpty(itemKey))
                                    {
                                        // The first column is the value and its suffix joined by a
                                        // separator, or whichever of the two is present.
                                        string firstValue = item.GetAttribute(StringDecoder.DecodeString(119669));
                                        string firstSuffix = item.GetAttribute(StringDecoder.DecodeString(188192));
                                        string firstText = firstValue;
                                        if (!string.IsNullOrEmpty(firstSuffix))
                                        {
                                            if (!string.IsNullOrEmpty(firstText))
                                            {
                                                firstText += StringDecoder.DecodeString(5396);
                                            }
                                            firstText += firstSuffix;
                                        }
                                        // The second column is built the same way from its own
                                        // pair of attributes.
                                        string secondValue = item.GetAttribute(StringDecoder.DecodeString(95167));
                                        string secondSuffix = item.GetAttribute(StringDecoder.DecodeString(188207));
                                        string secondText = secondValue;
                                        if (!string.IsNullOrEmpty(secondSuffix))
                                        {
                                            if (!string.IsNullOrEmpty(secondText))
                                            {
                                                secondText += StringDecoder.DecodeString(5396);
                                            }
                                            secondText += secondSuffix;
                                        }
                                        string note = item.GetAttribute(StringDecoder.DecodeString(188222));
                                        // The price is the first non-empty value of three
                                        // alternative attributes.
                                        string price = item.GetAttribute(StringDecoder.DecodeString(136287));
                                        if (string.IsNullOrEmpty(price))
                                        {
                                            price = item.GetAttribute(StringDecoder.DecodeString(137123));
                                        }
                                        if (string.IsNullOrEmpty(price))
                                        {
                                            price = item.GetAttribute(StringDecoder.DecodeString(188229));
                                        }
                                        string amount = item.GetAttribute(StringDecoder.DecodeString(137258));
                                        // A missing amount is derived as price times the first
                                        // column's text. For example, a price of 2.5 with a first
                                        // value of 4 and no suffix gives 10, formatted with the
                                        // decoded format string.
                                        if (string.IsNullOrEmpty(amount))
                                        {
                                            if (!string.IsNullOrEmpty(price))
                                            {
                                                if (!string.IsNullOrEmpty(firstValue))
                                                {
                                                    amount = (ViewHelpers.ParseDecimalOrDefault(price, decimal.Zero) * ViewHelpers.ParseDecimalOrDefault(firstText, decimal.Zero)).ToString(StringDecoder.DecodeString(94708));
                                                }
                                            }
                                        }
                                        if (choicesElement != null)
                                        {
                                            // The companion node may have fewer children than the
                                            // items node. Positions beyond its count add no note.
                                            if (itemPosition < choicesElement.SelectNodes(StringDecoder.DecodeString(63472)).Count)
                                            {
                                                note += ((XmlElement)(choicesElement.SelectNodes(StringDecoder.DecodeString(63472))[itemPosition])).GetAttribute(StringDecoder.DecodeString(188222));
                                            }
                                        }
                                        // Fallback attributes fill the first column and the note
                                        // only when they are still empty.
                                        if (string.IsNullOrEmpty(firstText))
                                        {
                                            firstText = item.GetAttribute(StringDecoder.DecodeString(188248));
                                        }
                                        if (string.IsNullOrEmpty(note))
                                        {
                                            note = item.GetAttribute(StringDecoder.DecodeString(104053));
                                        }
                                        // Each row is built by formatting key, first column,
                                        // second column, note, price and amount in that order, and
                                        // a separator string follows each row.
                                        rows += String.Format(StringDecoder.DecodeString(188261),
                                            itemKey, firstText, secondText, note,
                                            price, amount);
                                        rows += StringDecoder.DecodeString(3888);
                                        // Only amounts that ViewHelpers.TryParseDecimal accepts
                                        // are added to the total. Others still appear in their
                                        // row.
                                        if (!string.IsNullOrEmpty(amount))
                                        {
                                            decimal parsedAmount;
                                            if (ViewHelpers.TryParseDecimal(amount, out parsedAmount, null))
                                            {
                                                total += parsedAmount;
                                            }
                                        }
                                    }
                                    itemPosition++;
                                }
                                // When the items node has matching entries and the amounts sum to
                                // zero, the total is read from a configured field instead, after
                                // removing a fixed substring before parsing.
                                if (hasFixedChoices)
                                {
                                    if (total == decimal.Zero)
                                    {
                                        total = ViewHelpers.ParseDecimalOrDefault(ReadValue(StringDecoder.DecodeString(188336), rowIndex, columnIndex).Replace(StringDecoder.DecodeString(119984), ""), decimal.Zero);
                                    }
                                }
                                // The total row is added only for a positive total. It leaves the
                                // first four columns empty and carries a fixed label in the price
                                // column.
                                if (total > decimal.Zero)
                                {
                                    rows += String.Format(StringDecoder.DecodeString(188261),
                                        "", "", "", "", StringDecoder.DecodeString(133662), total);
                                }
                                result.Append(rows);
                            }
                        }
                        else if (expression.Split(new char[] { ':' })[1] == StringDecoder.DecodeString(188359))
                        {
                            // This sub-command repeats a section. Its colon parts are the node
                            // path, the command, an inner opening marker, an inner end marker and
                            // the inner template, so five parts are needed, and the inner template
                            // itself cannot contain a colon.
                            int savedDepth = depth;
                            string savedPlaceholder = placeholderText;
                            string savedEndMarker = endMarker;
                            string[] parts = expression.Split(new char[] { ':' });
                            string sectionPath = parts[0];
                            string innerTemplate = parts[4];
                            // The inner template lies inside the outer placeholder, so it uses its
                            // own markers, since the outer end marker would have cut the token
                            // short. depth then runs from 0 to count-1 while the recursive calls
                            // read it as their default row.
                            int count = CountNodes(-1, sectionPath);
                            placeholderText = parts[2];
                            endMarker = parts[3];
                            depth = 0;
                            while (depth < count)
                            {
                                string expanded = ExpandTemplate(innerTemplate, values, activity, document);
                                if (!string.IsNullOrEmpty(expanded))
                                {
                                    result.Append(expanded);
                                }
                                depth++;
                            }
                            // The saved values are restored so the outer scan continues with its
                            // own markers and row, and the end-marker length used to advance
                            // position is the outer one.
                            depth = savedDepth;
                            placeholderText = savedPlaceholder;
                            endMarker = savedEndMarker;
                        }
                        else if (expression.Split(new char[] { ':' })[1] == StringDecoder.DecodeString(188402))
                        {
                            // This sub-command lists configuration details. Part 0 is an optional
                            // filter key, part 2 is an optional condition whose parts are
                            // separated by semicolons, and part 3 is the line format.
                            string[] parts = expression.Split(new char[] { ':' });
                            string filterKey = parts[0];
                            string condition = "";
                            string lineFormat = "";
                            if (parts.Length >= 3)
                            {
                                condition = parts[2];
                            }
                            if (parts.Length >= 4)
                            {
                                lineFormat = parts[3];
                            }
                            string[] conditionParts = condition.Split(new char[] { ';' });
                            // Groups, their elements and the elements' details are walked in
                            // document order. A non-empty filter key must match the key attribute
                            // at every level, and an empty one includes everything.
                            foreach (XmlElement group in Configuration.SelectNodes(StringDecoder.DecodeString(104003)))
                            {
                                if (string.IsNullOrEmpty(filterKey) || filterKey == XmlHelper.ReadAttribute(group, StringDecoder.DecodeString(63451), ""))
                                {
                                    string groupTitle = XmlHelper.ReadAttribute(group, StringDecoder.DecodeString(73249), "");
                                    foreach (XmlElement element in group.SelectNodes(StringDecoder.DecodeString(117974)))
                                    {
                                        if (!string.IsNullOrEmpty(filterKey))
                                        {
                                            if (filterKey != XmlHelper.ReadAttribute(element, StringDecoder.DecodeString(63451), ""))
                                            {
                                                continue;
                                            }
                                        }
                                        string elementTitle = XmlHelper.ReadAttribute(element, StringDecoder.DecodeString(2305), "");
                                        foreach (XmlElement detail in element.SelectNodes(StringDecoder.DecodeString(109557)))
                                        {
                                            string detailKey = XmlHelper.ReadAttribute(detail, StringDecoder.DecodeString(63451), "");
                                            if (string.IsNullOrEmpty(filterKey) || filterKey == detailKey)
                                            {
                                                bool include = true;
                                                if (!string.IsNullOrEmpty(condition))
                                                {
                                                    // The condition applies only when its first part is
                                                    // one of two modes. The mode picks a state string,
                                                    // and the detail key, the condition's operands and
                                                    // that state are formatted into an expression for
                                                    // TokenResolver.
                                                    if (conditionParts[0] == StringDecoder.DecodeString(188415) || conditionParts[0] == StringDecoder.DecodeString(188430))
                                                    {
                                                        if (conditionParts.Length >= 2)
                                                        {
                                                            string state = (conditionParts[0] == StringDecoder.DecodeString(188415)) ? StringDecoder.DecodeString(62890) : StringDecoder.DecodeString(62835);
                                                            // A detail whose expression evaluates to false is
                                                            // left out of the list.
                                                            if (!(new TokenResolver(String.Format(StringDecoder.DecodeString(188443), detailKey, conditionParts[1], conditionParts[2], state), this, null, 0, -1).Evaluate()))
                                                            {
                                                                include = false;
                                                            }
                                                        }
                                                    }
                                                }
                                                if (include)
                                                {
                                                    string detailTitle = XmlHelper.ReadAttribute(detail, StringDecoder.DecodeString(68316), "");
                                                    // Detail values are always read at row 0, whatever
                                                    // the current depth.
                                                    string detailValue = ReadValue(detailKey, 0, -1);
                                                    // The line format receives group title, element
                                                    // title, detail title and value as arguments 0 to 3,
                                                    // and each line is prefixed with the same separator
                                                    // string used between table rows.
                                                    string line = String.Format(StringDecoder.DecodeString(3888) + lineFormat, groupTitle, elementTitle, detailTitle, detailValue);
                                                    if (!string.IsNullOrEmpty(line))
                                                    {
                                                        result.Append(line);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (GetSectionName(expression.Split(new char[] { ':' })[0]) == StringDecoder.DecodeString(404) && activity != null)
                        {
                            int activityIndex = -1;
                            if (values != null)
                            {
                                if (values.ContainsKey(StringDecoder.DecodeString(187499)))
                                {
                                    activityIndex = (int)values[StringDecoder.DecodeString(187499)];
                                }
                            }
                            string activityText = activity.ReadString(expression, rowIndex, columnIndex, activityIndex);
                            result.Append(activityText);
                        }
                        else
                        {
                            // By default the expression is a reference: part 0 names the field
                            // holding a record reference, and part 1 names the record field to
                            // output.
                            string[] parts = expression.Split(new char[] { ':' });
                            string path = parts[0];
                            object source = null;
                            if (activity != null)
                            {
                                // The activity's string is preferred. Only when it returns null,
                                // or there is no activity, is the node read directly, and that
                                // read can return an XmlElement.
                                source = activity.ReadString(path, rowIndex, columnIndex);
                            }
                            if (source == null)
                            {
                                source = ReadNodeValue(columnIndex, path, rowIndex);
                            }
                            if (source != null)
                            {
                                string fieldKey = parts[1];
                                string text = "";
                                if (source is XmlElement)
                                {
                                    // For an element, the reference is held in an attribute. When
                                    // the attribute contains this marker it is parsed as a Guid,
                                    // and new Guid throws on malformed text.
                                    string reference = ((XmlElement)source).GetAttribute(StringDecoder.DecodeString(3100));
                                    if (!string.IsNullOrEmpty(reference) && reference.IndexOf(StringDecoder.DecodeString(3964)) != -1)
                                    {
                                        Guid referenceGuid = new Guid(reference);
                                        text = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetRecordValue(referenceGuid, fieldKey);
                                    }
                                    else
                                    {
                                        // Any other reference text is treated like a plain value:
                                        // it must parse to a positive record id, and the sentinel
                                        // value is skipped.
                                        string referenceText = reference.ToString();
                                        if (!string.IsNullOrEmpty(referenceText))
                                        {
                                            if (referenceText != StringDecoder.DecodeString(2701))
                                            {
                                                int recordId = ViewHelpers.ParseIntOrDefault(referenceText, -1);
                                                if (recordId > 0)
                                                {
                                                    text = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetRecordValue(recordId, fieldKey);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A plain value is taken as a record id. Non-numeric values,
                                    // non-positive ids and the sentinel all leave the text empty.
                                    string sourceText = source.ToString();
                                    if (!string.IsNullOrEmpty(sourceText))
                                    {
                                        if (sourceText != StringDecoder.DecodeString(2701))
                                        {
                                            int recordId = ViewHelpers.ParseIntOrDefault(sourceText, -1);
                                            if (recordId > 0)
                                            {
                                                text = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetRecordValue(recordId, fieldKey);
                                            }
                                        }
                                    }
                                }
                                // Nothing is appended for a reference that matched no record, but
                                // the placeholder is still consumed.
                                result.Append(text);
                            }
                        }
                    }
                }
                else if (token.StartsWith(StringDecoder.DecodeString(113767)))
                {
                    // The table, header-row and list prefixes hand the whole token, prefix
                    // included, to their helpers, which append directly to result.
                    AppendTable(result, token, document);
                }
                else if (token.StartsWith(StringDecoder.DecodeString(188474)))
                {
                    AppendHeaderRows(result, token, document);
                }
                else if (token.StartsWith(StringDecoder.DecodeString(113792)))
                {
                    AppendList(result, token, document);
                }
                else if (token.StartsWith(StringDecoder.DecodeString(91903)))
                {
                    // This prefix resolves the name after its one-character prefix through
                    // ResolveValue, and an empty result appends nothing.
                    string valueName = token.Substring(1);
                    string resolved = ResolveValue(valueName);
                    if (!string.IsNullOrEmpty(resolved))
                    {
                        result.Append(resolved);
                    }
                }
                else if (token.StartsWith(StringDecoder.DecodeString(113838)) || token.StartsWith(StringDecoder.DecodeString(73355)) || token.StartsWith(StringDecoder.DecodeString(113841)) || token.StartsWith(StringDecoder.DecodeString(109557)))
                {
                    // These four prefixes read an entry from values under the key after the
                    // prefix. A non-string entry is converted with ToString, and a null or empty
                    // entry appends nothing.
                    string valueKey = token.Substring(1);
                    if (values != null && !string.IsNullOrEmpty(valueKey))
                    {
                        string entry = values[valueKey] as string;
                        if (entry == null)
                        {
                            if (values[valueKey] != null)
                            {
                                entry = values[valueKey].ToString();
                            }
                        }
                        if (!string.IsNullOrEmpty(entry))
                        {
                            // One prefix appends the entry as is, and another converts it with
                            // SUtil.ConvertRichText. The remaining two treat it as a record number
                            // and append the record's name or its description.
                            if (token.StartsWith(StringDecoder.DecodeString(113838)))
                            {
                                result.Append(entry);
                            }
                            else if (token.StartsWith(StringDecoder.DecodeString(113841)))
                            {
                                if (!string.IsNullOrEmpty(entry))
                                {
                                    result.Append(SUtil.ConvertRichText(entry));
                                }
                            }
                            else if (entry != StringDecoder.DecodeString(2701))
                            {
                                int number = -1;
                                // Record lookups need a positive integer. Other entries that start
                                // with a given prefix are resolved as pages, and all other entries
                                // produce no output.
                                if (int.TryParse(entry, out number) && number > 0)
                                {
                                    if (token.StartsWith(StringDecoder.DecodeString(109557)))
                                    {
                                        string title = nornedex.General.Forms.ConfiguredApplication.theApp.Store.GetRecordName(number);
                                        result.Append(title);
                                    }
                                    else
                                    {
                                        string description = nornedex.General.Forms.ConfiguredApplication.theApp.Store.GetRecordDescription(number);
                                        result.Append(description);
                                    }
                                }
                                else if (entry.StartsWith(StringDecoder.DecodeString(69831)))
                                {
                                    result.Append(nornedex.General.Forms.ConfiguredApplication.theApp.Store.ResolvePage(entry));
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Remaining tokens must match one of the fixed names exactly. An unknown
                    // token, or one whose value comes back empty, is dropped from the output.
                    string value = null;
                    if (token == StringDecoder.DecodeString(188497))
                    {
                        value = DateTokens.PrimaryText;
                    }
                    else if (token == StringDecoder.DecodeString(188514))
                    {
                        value = DateTokens.SecondaryText;
                    }
                    else if (token == StringDecoder.DecodeString(113861))
                    {
                        value = StringDecoder.DecodeString(59);
                    }
                    else if (token == StringDecoder.DecodeString(188531))
                    {
                        value = ReadConfiguredPath();
                    }
                    else if (token == StringDecoder.DecodeString(188548))
                    {
                        value = ReadConfiguredSize();
                    }
                    else if (token == StringDecoder.DecodeString(113878))
                    {
                        value = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetSetting(nornedex.General.Forms.ConfiguredApplication.Instance.CurrentUser.UserId, StringDecoder.DecodeString(114291));
                    }
                    else if (token == StringDecoder.DecodeString(113895))
                    {
                        value = ResolveValue(StringDecoder.DecodeString(138364));
                    }
                    else if (token == StringDecoder.DecodeString(113920))
                    {
                        // The reference stamp is parsed back into a date and re-rendered in the
                        // compact short-date form.
                        value = SUtil.ToShortDateCompact(SUtil.ParseDate(referenceStamp));
                    }
                    else if (token == StringDecoder.DecodeString(113945))
                    {
                        value = currentStamp;
                    }
                    else if (token == StringDecoder.DecodeString(113970))
                    {
                        // These tokens take fixed-position slices of the stamps: four characters
                        // from the start, or two characters at offsets 2, 5 and 8. They depend on
                        // the stamp layout staying fixed.
                        value = currentStamp.Substring(0, 4);
                    }
                    else if (token == StringDecoder.DecodeString(113995))
                    {
                        value = nornedex.General.Forms.ConfiguredApplication.theApp.ReleaseChannel;
                    }
                    else if (token == StringDecoder.DecodeString(114035))
                    {
                        value = referenceStamp;
                    }
                    else if (token == StringDecoder.DecodeString(114044))
                    {
                        value = referenceStamp.Substring(0, 4);
                    }
                    else if (token == StringDecoder.DecodeString(114053))
                    {
                        // The document key is rendered with the Guid format specifier given by the
                        // decoded string.
                        value = documentKey.ToString(StringDecoder.DecodeString(104855));
                    }
                    else if (token == StringDecoder.DecodeString(114062))
                    {
                        // This token yields the reference stamp up to the first occurrence of a
                        // separator.
                        value = referenceStamp.Substring(0, referenceStamp.IndexOf(StringDecoder.DecodeString(114288)));
                    }
                    else if (token == StringDecoder.DecodeString(114083))
                    {
                        value = currentStamp.Substring(2, 2);
                    }
                    else if (token == StringDecoder.DecodeString(114104))
                    {
                        value = currentStamp.Substring(5, 2);
                    }
                    else if (token == StringDecoder.DecodeString(114125))
                    {
                        value = currentStamp.Substring(8, 2);
                    }
                    else if (token == StringDecoder.DecodeString(114244))
                    {
                        value = referenceStamp.Substring(2, 2);
                    }
                    else if (token == StringDecoder.DecodeString(114249))
                    {
                        value = referenceStamp.Substring(5, 2);
                    }
                    else if (token == StringDecoder.DecodeString(114254))
                    {
                        value = referenceStamp.Substring(8, 2);
                    }
                    else if (token == StringDecoder.DecodeString(114020) || token == StringDecoder.DecodeString(188565))
                    {
                        // Two token names both produce the current user's id.
                        value = nornedex.General.Forms.ConfiguredApplication.Instance.CurrentUser.UserId.ToString();
                    }
                    else if (token == StringDecoder.DecodeString(114146))
                    {
                        // These tokens yield the first seven characters of the reference stamp or
                        // the current stamp.
                        value = referenceStamp.Substring(0, 7);
                    }
                    else if (token == StringDecoder.DecodeString(114157))
                    {
                        value = currentStamp.Substring(0, referenceStamp.IndexOf(StringDecoder.DecodeString(114288)));
                    }
                    else if (token == StringDecoder.DecodeString(114194))
                    {
                        value = currentStamp.Substring(0, 7);
                    }
                    else if (token == StringDecoder.DecodeString(114221))
                    {
                        value = nornedex.General.Forms.ConfiguredApplication.theApp.AppVersion;
                    }
                    else if (token == StringDecoder.DecodeString(114259))
                    {
                        // This token and another one above read per-user settings from the store
                        // under two different setting names.
                        value = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetSetting(nornedex.General.Forms.ConfiguredApplication.Instance.CurrentUser.UserId, StringDecoder.DecodeString(114308));
                    }
                    if (!string.IsNullOrEmpty(value))
                    {
                        result.Append(value);
                    }
                }
                // Scanning resumes right after this placeholder's end marker.
                position = end + endMarker.Length;
            }
            // The literal text and every expansion are returned as one string, and nested section
            // calls return their part to be appended by the caller.
            return result.ToString();
        }
    }
}
