/*
 * Turns a condition definition into a context code and a subject value that the inherited
 * `Context` and `Subject` members hold. The definition comes either as two XML attributes or as
 * semicolon-separated text. Each constructor works out the condition type, the expression, and
 * which record, item, activity or processor applies, then passes all of it to `Initialize`.
 * `Initialize` compares the type against a chain of decoded names, and the matching branch reads a
 * value from the configured store, from the live activity's fields, or from the processor's XML.
 * When both an activity and a processor are given, the activity is tried first. `IsRepeatingField`
 * decides whether the caller's row index and group index apply or reads fall back to row 0 of
 * group -1.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using App.Configuration;

namespace App
{
	/// <summary>
	/// Condition whose subject is resolved once, at construction. The five constructors differ only
	/// in how they supply the record or item ids and the activity or processor that `Initialize`
	/// reads from.
	/// </summary>
	public class TokenResolver : ConditionBase
		{
			
			/// <summary>
			/// Takes the condition type and the expression from two attributes of the element, with
			/// a missing attribute read as an empty string. No activity or processor is passed, so
			/// only the branches that read the store by `parentId`, `itemId` or their GUIDs can
			/// give a subject here.
			/// </summary>
			public TokenResolver(XmlElement element, int parentId, int itemId, Guid parentGuid, Guid itemGuid, int index, int groupIndex) : base(element)
			{
				Initialize(element.GetAttribute(StringDecoder.DecodeString(63596), ""), element.GetAttribute(StringDecoder.DecodeString(63615), ""), parentId, itemId, parentGuid, itemGuid, null, null, index, groupIndex, -1, Guid.Empty);
			}
			
			/// <summary>
			/// Splits the text on ';': the first part is the condition type and the second is the
			/// expression. Missing parts become empty strings, so "abc" gives type "abc" and
			/// expression "". The record id is kept only for the branches that read a record
			/// directly, such as the `Code7` fallback and `Code67`.
			/// </summary>
			public TokenResolver(string text, int recordId) : base(text)
			{
				string[] words = text.Split(';');
				SetFromParts(words);
				string src = words.Length > 0 ? words[0] : "";
				string value = words.Length > 1 ? words[1] : "";
				Initialize(src, value, -1, -1, Guid.Empty, Guid.Empty, null, null, 0, -1, recordId, Guid.Empty);
			}
			
			/// <summary>
			/// Same split as the record-id constructor, but the record is identified by GUID. It
			/// passes -1 as the record id, so branches that use `recordId` treat the id as absent.
			/// </summary>
			public TokenResolver(string text, Guid recordGuid) : base(text)
			{
				string[] words = text.Split(';');
				SetFromParts(words);
				string src = words.Length > 0 ? words[0] : "";
				string value = words.Length > 1 ? words[1] : "";
				Initialize(src, value, -1, -1, Guid.Empty, Guid.Empty, null, null, 0, -1, -1, recordGuid);
			}
			
			/// <summary>
			/// Parent and item ids and GUIDs come from the processor's context. A null processor
			/// gives -1 and `Guid.Empty`, so store lookups then fall to the GUID overloads with an
			/// empty GUID.
			/// </summary>
			public TokenResolver(string text, FormXmlProcessor processor, LocationActivity activity, int index, int groupIndex) : base(text)
			{
				string[] words = text.Split(';');
				SetFromParts(words);
				string src = words.Length > 0 ? words[0] : "";
				string value = words.Length > 1 ? words[1] : "";
				int parentId = processor == null ? -1 : processor.Context.SecondaryId;
				int itemId = processor == null ? -1 : processor.Context.SourceId;
				Guid parentGuid = processor == null ? Guid.Empty : processor.Context.SecondaryKey;
				Guid itemGuid = processor == null ? Guid.Empty : processor.Context.PrimaryKey;
				Initialize(src, value, parentId, itemId, parentGuid, itemGuid, activity, processor, index, groupIndex, -1, Guid.Empty);
			}
			
			/// <summary>
			/// For callers that have a live activity and numeric ids but no processor. Every
			/// processor-only branch is therefore skipped, and the GUIDs stay empty.
			/// </summary>
			public TokenResolver(string text, LocationActivity activity, int parentId, int itemId) : base(text)
			{
				string[] words = text.Split(';');
				SetFromParts(words);
				string src = words.Length > 0 ? words[0] : "";
				string value = words.Length > 1 ? words[1] : "";
				Initialize(src, value, parentId, itemId, Guid.Empty, Guid.Empty, activity, null, 0, -1, -1, Guid.Empty);
			}
			
        /// <summary>
        /// Dispatches on `conditionType`, sets `Context` to the matching `ProductCode`, and fills
        /// `Subject` where a value can be found. A branch that finds nothing usually leaves
        /// `Subject` as it was, unless the branch first assigns a default.
        /// </summary>
        private void Initialize(string conditionType, string expression, int parentId, int itemId, Guid parentGuid, Guid itemGuid, LocationActivity activity, FormXmlProcessor processor, int index, int groupIndex, int recordId, Guid recordGuid)
        {
            // `currentIndex` and `currentGroup` start as the caller's position and are reset to
            // row 0 of group -1 when the field is not repeating. Several list branches later
            // recompute them for each field.
            int currentIndex = index;
            int currentGroup = groupIndex;
            if (!IsRepeatingField(activity, processor, expression))
            {
                currentIndex = 0;
                currentGroup = -1;
            }
            // When the type carries the decoded suffix, the suffix is removed before any
            // comparison below, and `ExpectedValue` is template-expanded through the processor if
            // there is one, otherwise through `ComboBoxRow`. Without the stripping, no branch name
            // would match and the type would fall through to `Code0`.
            if (conditionType.EndsWith(StringDecoder.DecodeString(62496)))
            {
                conditionType = conditionType.Replace(StringDecoder.DecodeString(62496), "");
                ExpectedValue = processor != null ? processor.ExpandTemplate(ExpectedValue, null, activity as XmlDocumentActivity, null) : ComboBoxRow.ExpandTemplate(ExpectedValue, null, null);
            }
            // Cleared by a branch once the activity has supplied the value. The later processor
            // path then checks the flag and is skipped, so the activity always wins when it knows
            // the field.
            bool useProcessor = true;
            if (conditionType == StringDecoder.DecodeString(62537))
            {
                Context = ProductCode.Code1;
                // -1 means no numeric parent id was given, so the record is looked up by the
                // parent GUID instead.
                if (parentId != -1)
                {
                    Subject = ConfiguredApplication.Instance.Store.GetRecordValue(parentId, expression);
                }
                else
                {
                    Subject = ConfiguredApplication.Instance.Store.GetRecordValue(parentGuid, expression);
                }
            }
            else if (conditionType == StringDecoder.DecodeString(62572))
            {
                Context = ProductCode.Code2;
                // Same rule as the parent lookup: an item id of -1 switches to the GUID overload.
                if (itemId != -1)
                {
                    Subject = ConfiguredApplication.Instance.Store.GetItemValue(itemId, expression);
                }
                else
                {
                    Subject = ConfiguredApplication.Instance.Store.GetItemValue(itemGuid, expression);
                }
            }
            else if (conditionType == StringDecoder.DecodeString(62712))
            {
                Context = ProductCode.Code37;
                // Reads the expression as a setting of the current user.
                Subject = ConfiguredApplication.Instance.Store.GetSetting(ConfiguredApplication.Instance.CurrentUser.UserId, expression);
            }
            else if (conditionType == StringDecoder.DecodeString(62766) || conditionType == StringDecoder.DecodeString(62835) || conditionType == StringDecoder.DecodeString(62840) || conditionType == StringDecoder.DecodeString(62883))
            {
                // Four type names share this branch. The expression may be "field:fallback", and
                // only the last two of the four names use the fallback part.
                Context = ProductCode.Code3;
                if (activity != null)
                {
                    // Only the part before the first ':' names the field. The full expression is
                    // still what gets read below.
                    string[] parts = expression.Split(':');
                    string fieldName = parts[0];
                    // The result of `FindField` is cast to `UploadFieldBase`. A null result means
                    // the activity does not know the field, and the processor path is then left to
                    // run.
                    UploadFieldBase field = (UploadFieldBase)activity.FindField(fieldName);
                    if (field != null)
                    {
                        // For the two fallback types, an invalid field with exactly one fallback
                        // part yields the fallback text. For example, "Amount:0" on an invalid
                        // field gives `Subject` "0", and the substitution is logged.
                        if ((conditionType == StringDecoder.DecodeString(62840) || conditionType == StringDecoder.DecodeString(62883)) && parts.Length == 2 && !field.IsValid)
                        {
                            Subject = parts[1];
                            ViewHelpers.LogInfo(StringDecoder.DecodeString(63315) + Subject + StringDecoder.DecodeString(63344) + expression);
                        }
                        else
                        {
                            Subject = activity.ReadString(expression, currentIndex, currentGroup);
                        }

                        // Set only inside the found-field block. If the activity lacks the field,
                        // the processor below gets its turn.
                        useProcessor = false;
                    }
                }

                if (useProcessor && processor != null)
                {
                    bool readValue = true;
                    if (conditionType == StringDecoder.DecodeString(62840) || conditionType == StringDecoder.DecodeString(62883))
                    {
                        string[] parts = expression.Split(':');
                        // In the processor path, the fallback is taken when the field's node
                        // carries the decoded boolean attribute set to true. A missing node or
                        // attribute reads as false, so the value is read normally.
                        if (XmlHelper.GetBoolAttribute(processor.ReadNodeValue(groupIndex, parts[0], currentIndex) as XmlElement, StringDecoder.DecodeString(63373), false))
                        {
                            Subject = parts[1];
                            readValue = false;
                        }
                    }

                    if (readValue)
                    {
                        Subject = processor.ReadValue(expression, currentIndex, currentGroup);
                    }
                }
            }
            else if (conditionType == StringDecoder.DecodeString(62739) || conditionType == StringDecoder.DecodeString(62890) || conditionType == StringDecoder.DecodeString(62897) || conditionType == StringDecoder.DecodeString(62947))
            {
                // In these four types the raw field value is either turned into a page name
                // (`Code21`) or used as it is (`Code24`).
                string fieldValue = "";
                if (activity != null)
                {
                    string fieldName = expression.Split(':')[0];
                    if ((UploadFieldBase)activity.FindField(fieldName) != null)
                    {
                        fieldValue = activity.ReadString(expression, currentIndex, currentGroup);
                        useProcessor = false;
                    }
                }

                if (useProcessor && processor != null)
                {
                    // An `XmlElement` node contributes an integer attribute. When that attribute
                    // is absent, the value becomes "-1", which is non-empty, so the `Code21` path
                    // will look up page id -1. Any other non-null node contributes its
                    // `ToString()` value.
                    object node = processor.ReadNodeValue(currentGroup, expression, currentIndex);
                    if (node is XmlElement)
                    {
                        fieldValue = XmlHelper.GetIntAttribute((XmlElement)node, StringDecoder.DecodeString(3100), -1).ToString();
                    }
                    else if (node != null)
                    {
                        fieldValue = node.ToString();
                    }
                }

                // Two of the four names give `Code21`. An empty or non-numeric value leaves
                // `Subject` untouched, while a value such as "12" becomes the name of page 12.
                if (conditionType == StringDecoder.DecodeString(62897) || conditionType == StringDecoder.DecodeString(62890))
                {
                    Context = ProductCode.Code21;
                    if (!string.IsNullOrEmpty(fieldValue))
                    {
                        int n = -1;
                        if (int.TryParse(fieldValue, out n))
                        {
                            Subject = ConfiguredApplication.Instance.Store.GetPageNameById(n);
                        }
                    }
                }
                else
                {
                    Context = ProductCode.Code24;
                    Subject = fieldValue;
                }
            }
            else if (conditionType == StringDecoder.DecodeString(62956))
            {
                // `Code28` gives the weekday of a date field as a number, using .NET's `DayOfWeek`
                // where Sunday is 0. A date on a Wednesday gives "3".
                Context = ProductCode.Code28;
                string dateText = null;
                if (activity != null)
                {
                    string fieldName = expression.Split(':')[0];
                    if ((UploadFieldBase)activity.FindField(fieldName) != null)
                    {
                        dateText = activity.ReadString(expression, currentIndex, currentGroup);
                        useProcessor = false;
                    }
                }

                if (useProcessor && processor != null)
                {
                    dateText = processor.ReadValue(expression, currentIndex, currentGroup);
                }

                if (!string.IsNullOrEmpty(dateText))
                {
                    DateTime date = DateTime.Now;
                    // Parsing uses the current culture. Text that does not parse leaves `Subject`
                    // unchanged rather than setting a default.
                    if (DateTime.TryParse(dateText, out date))
                    {
                        Subject = ((int)date.DayOfWeek).ToString();
                    }
                }
            }
            else if (conditionType == StringDecoder.DecodeString(62997))
            {
                // `Code19` joins the values of every upload field in a group. `Subject` starts
                // with the separator and each value is followed by one, so values "a" and "b" give
                // sep+"a"+sep+"b"+sep. A group that is not found leaves `Subject` as just the
                // separator.
                Context = ProductCode.Code19;
                string groupName = expression;
                Subject = ConditionBase.ValueSeparator;
                if (activity != null)
                {
                    ControlNode group = activity.FindGroup(groupName);
                    if (group != null)
                    {
                        // The `foreach` casts every child to `TabNode`. Only children that are
                        // `UploadFieldBase` contribute values.
                        foreach (TabNode node in group.Children)
                        {
                            if (node is UploadFieldBase)
                            {
                                // Repetition is decided per field, so within one group some fields
                                // are read at the caller's row and others at row 0 of group -1.
                                if (!IsRepeatingField(activity, processor, node.Name))
                                {
                                    currentIndex = 0;
                                    currentGroup = -1;
                                }
                                else
                                {
                                    currentIndex = index;
                                    currentGroup = groupIndex;
                                }

                                Subject = Subject + activity.ReadString(node.Name, currentIndex, currentGroup) + ConditionBase.ValueSeparator;
                            }
                        }

                        useProcessor = false;
                    }
                }

                if (useProcessor && processor != null)
                {
                    // Without a usable activity, the group's fields come from the processor
                    // configuration. The group name is formatted into a decoded XPath, each match
                    // gives a field name through a decoded attribute, and matches with an empty
                    // name are skipped.
                    foreach (XmlElement element in processor.Configuration.SelectNodes(string.Format(StringDecoder.DecodeString(63386), groupName)))
                    {
                        string fieldName = XmlHelper.ReadAttribute(element, StringDecoder.DecodeString(63451), "");
                        if (!string.IsNullOrEmpty(fieldName))
                        {
                            if (!IsRepeatingField(activity, processor, fieldName))
                            {
                                currentIndex = 0;
                                currentGroup = -1;
                            }
                            else
                            {
                                currentIndex = index;
                                currentGroup = groupIndex;
                            }

                            Subject = Subject + processor.ReadValue(fieldName, currentIndex, currentGroup) + ConditionBase.ValueSeparator;
                        }
                    }
                }
            }
            else if (conditionType == StringDecoder.DecodeString(63034))
            {
                Context = ProductCode.Code17;
                // `bool.ToString` gives "True" or "False". This is "True" only when a processor
                // exists and its `ContextId2` is positive.
                Subject = (processor != null && processor.ContextId2 > 0).ToString();
            }
            else if (conditionType == StringDecoder.DecodeString(62467))
            {
                // `Code6` needs a processor. Without one, `Subject` is not set.
                Context = ProductCode.Code6;
                if (processor != null)
                {
                    Subject = PageCache.ResolveText(expression, processor.Document, processor.ContextId2);
                }
            }
            else if (conditionType == StringDecoder.DecodeString(62607))
            {
                // `Code27` starts from a decoded default and, when the expression names a node the
                // processor can find, becomes the count of that node's matches for a decoded
                // XPath.
                Context = ProductCode.Code27;
                Subject = StringDecoder.DecodeString(4827);
                if (processor != null)
                {
                    XmlElement node = processor.FindNode(expression);
                    if (node != null)
                    {
                        Subject = node.SelectNodes(StringDecoder.DecodeString(63472)).Count.ToString();
                    }
                }
            }
            else if (conditionType == StringDecoder.DecodeString(63047))
            {
                // The activity takes precedence over the processor. When neither exists, the check
                // counts as filled and the branch yields the decoded "filled" string.
                Context = ProductCode.Code4;
                bool filled = true;
                if (activity != null)
                {
                    filled = activity.AreRequiredEntriesFilled();
                }
                else if (processor != null)
                {
                    filled = processor.IsEnabled2();
                }

                Subject = filled ? StringDecoder.DecodeString(4830) : StringDecoder.DecodeString(4827);
            }
            else if (conditionType == StringDecoder.DecodeString(62642))
            {
                // `Code7` follows a reference. The expression is "field[:column[:secondId]]": the
                // field holds a record id or GUID, and the column is then read from that record.
                // With only the field part, the field value itself is the subject.
                Context = ProductCode.Code7;
                bool resolved = false;
                string[] parts = expression.Split(':');
                if (parts.Length > 0)
                {
                    string fieldName = parts[0];
                    string fieldValue = null;
                    if (activity != null)
                    {
                        if ((UploadFieldBase)activity.FindField(fieldName) != null)
                        {
                            fieldValue = activity.ReadString(fieldName, currentIndex, currentGroup);
                            useProcessor = false;
                        }
                    }

                    if (useProcessor && processor != null)
                    {
                        fieldValue = processor.ReadValue(fieldName, currentIndex, currentGroup);
                    }

                    // With neither activity nor processor, as in the record-id and GUID
                    // constructors, the given record stands in as the field value. A non-empty
                    // GUID is preferred over the id.
                    if (activity == null && processor == null)
                    {
                        if (recordGuid != Guid.Empty)
                        {
                            fieldValue = recordGuid.ToString();
                        }
                        else
                        {
                            fieldValue = recordId.ToString();
                        }
                    }

                    if (!string.IsNullOrEmpty(fieldValue))
                    {
                        // Worked case: with "Owner:Name" and a field value of "42", `Subject` is
                        // record 42's "Name". With "Owner:Name:7", id 42 is first remapped through
                        // `ResolveMapping(42, 7)`. A third part that does not parse leaves the id
                        // as 42.
                        if (parts.Length > 1)
                        {
                            string column = parts[1];
                            int id = ViewHelpers.ParseIntOrDefault(fieldValue, -1);
                            if (id != -1)
                            {
                                if (parts.Length > 2)
                                {
                                    int secondId = ViewHelpers.ParseIntOrDefault(parts[2], -1);
                                    if (secondId != -1)
                                    {
                                        id = ConfiguredApplication.Instance.Store.ConfigStore.ResolveMapping(id, secondId);
                                    }
                                }

                                Subject = ConfiguredApplication.Instance.Store.GetRecordValue(id, column);
                                resolved = true;
                            }
                            else if (fieldValue != null)
                            {
                                // When the value is not an integer, it is tried as a GUID. A value
                                // that is neither leaves the condition unresolved.
                                Guid guid = Guid.Empty;
                                if (Guid.TryParse(fieldValue.ToString(), out guid))
                                {
                                    Subject = ConfiguredApplication.Instance.Store.GetRecordValue(guid, column);
                                    resolved = true;
                                }
                            }
                        }
                        else if (parts.Length == 1)
                        {
                            Subject = fieldValue;
                            resolved = true;
                        }
                    }
                }

                // Any path that did not resolve clears `Subject` to null, so a value set earlier
                // in this call is not kept.
                if (!resolved)
                {
                    Subject = null;
                }
            }
            else if (conditionType == StringDecoder.DecodeString(63140))
            {
                // `Code20` defaults to "False" and reflects the activity's `IsUpdating` when there
                // is an activity.
                Context = ProductCode.Code20;
                Subject = false.ToString();
                if (activity != null)
                {
                    Subject = activity.IsUpdating.ToString();
                }
            }
            else if (conditionType == StringDecoder.DecodeString(62677) || conditionType == StringDecoder.DecodeString(63174))
            {
                // Two names share this branch: `Code30` turns each value into a page name, while
                // `Code29` keeps the raw value.
                if (conditionType == StringDecoder.DecodeString(63174))
                {
                    Context = ProductCode.Code29;
                }
                else if (conditionType == StringDecoder.DecodeString(62677))
                {
                    Context = ProductCode.Code30;
                }

                // The expression is a comma-separated list of "field[:fallback]" tokens, each read
                // at one row. The result is separator-joined and begins with the separator.
                string[] tokens = expression.Split(',');
                Subject = ConditionBase.ValueSeparator;
                if (activity != null)
                {
                    foreach (string token in tokens)
                    {
                        string[] parts = token.Split(':');
                        string fieldName = parts[0];
                        string text = "";
                        // The whole token is passed, and `IsRepeatingField` reduces it to the
                        // field name itself. The row and group are set again for each token, so an
                        // earlier token's setting does not carry over.
                        if (!IsRepeatingField(activity, processor, token))
                        {
                            currentIndex = 0;
                            currentGroup = -1;
                        }
                        else
                        {
                            currentIndex = index;
                            currentGroup = groupIndex;
                        }

                        string fieldValue = activity.ReadString(fieldName, currentIndex, currentGroup);
                        if (parts.Length == 2)
                        {
                            // When the field at that row does not meet its condition, the token's
                            // fallback replaces the value read.
                            if (!activity.FindField(fieldName, currentIndex, currentGroup).IsConditionMet)
                            {
                                fieldValue = parts[1];
                            }
                        }

                        // Example for `Code30` with tokens "A,B" whose values are "5" and "x": the
                        // result is sep + name of page 5 + sep + "" + sep. A non-numeric value
                        // still adds an empty slot.
                        if (Context == ProductCode.Code30)
                        {
                            if (!string.IsNullOrEmpty(fieldValue))
                            {
                                int n = -1;
                                if (int.TryParse(fieldValue, out n))
                                {
                                    text = ConfiguredApplication.Instance.Store.GetPageNameById(n);
                                }
                            }
                        }
                        else
                        {
                            text = fieldValue;
                        }

                        Subject = Subject + text + ConditionBase.ValueSeparator;
                    }

                    useProcessor = false;
                }

                // Mirrors the activity loop using processor reads. The fallback depends on the
                // node's decoded boolean attribute instead of `IsConditionMet`.
                if (useProcessor && processor != null)
                {
                    foreach (string token in tokens)
                    {
                        string[] parts = token.Split(':');
                        string fieldName = parts[0];
                        string text = "";
                        if (!IsRepeatingField(activity, processor, token))
                        {
                            currentIndex = 0;
                            currentGroup = -1;
                        }
                        else
                        {
                            currentIndex = index;
                            currentGroup = groupIndex;
                        }

                        object value = processor.ReadValue(fieldName, currentIndex, currentGroup);
                        string fieldValue = "";
                        if (value != null)
                        {
                            fieldValue = value.ToString();
                        }

                        if (parts.Length == 2)
                        {
                            if (XmlHelper.GetBoolAttribute(processor.ReadNodeValue(groupIndex, fieldName, currentIndex) as XmlElement, StringDecoder.DecodeString(63373), false))
                            {
                                fieldValue = parts[1];
                            }
                        }

                        if (Context == ProductCode.Code30)
                        {
                            if (!string.IsNullOrEmpty(fieldValue))
                            {
                                int n = -1;
                                if (int.TryParse(fieldValue, out n))
                                {
                                    text = ConfiguredApplication.Instance.Store.GetPageNameById(n);
                                }
                            }
                        }
                        else
                        {
                            text = fieldValue;
                        }

                        Subject = Subject + text + ConditionBase.ValueSeparator;
                    }
                }
            }
            else if (conditionType == StringDecoder.DecodeString(63207) || conditionType == StringDecoder.DecodeString(63260))
            {
                // Like the previous list branch, but every row of each field is read, not just the
                // current one. `Code40` maps values to page names and `Code39` keeps them raw.
                if (conditionType == StringDecoder.DecodeString(63207))
                {
                    Context = ProductCode.Code39;
                }
                else if (conditionType == StringDecoder.DecodeString(63260))
                {
                    Context = ProductCode.Code40;
                }

                string[] tokens = expression.Split(',');
                Subject = ConditionBase.ValueSeparator;
                if (activity != null)
                {
                    foreach (string token in tokens)
                    {
                        string[] parts = token.Split(':');
                        string fieldName = parts[0];
                        // The row count comes from the activity within `currentGroup`, and `i`
                        // walks rows 0 to count-1. A field with no rows adds nothing, not even a
                        // separator.
                        int count = activity.CountFields(fieldName, currentGroup);
                        for (int i = 0; i < count; i++)
                        {
                            string text = "";
                            string fieldValue = activity.ReadString(fieldName, i, currentGroup);
                            if (parts.Length == 2)
                            {
                                if (!activity.FindField(fieldName, i, currentGroup).IsConditionMet)
                                {
                                    fieldValue = parts[1];
                                    ViewHelpers.LogInfo(StringDecoder.DecodeString(63315) + Subject + StringDecoder.DecodeString(63344) + expression);
                                }
                            }

                            // An empty value skips the page lookup and is appended as an empty
                            // slot.
                            if (Context == ProductCode.Code40 && !string.IsNullOrEmpty(fieldValue))
                            {
                                int n = -1;
                                if (int.TryParse(fieldValue, out n))
                                {
                                    text = ConfiguredApplication.Instance.Store.GetPageNameById(n);
                                }
                            }
                            else
                            {
                                text = fieldValue;
                            }

                            Subject = Subject + text + ConditionBase.ValueSeparator;
                        }
                    }

                    useProcessor = false;
                }

                if (useProcessor && processor != null)
                {
                    foreach (string token in tokens)
                    {
                        string[] parts = token.Split(':');
                        string fieldName = parts[0];
                        // In the processor path, rows are counted as the field's nodes in
                        // `currentGroup`.
                        int count = processor.CountNodes(currentGroup, fieldName);
                        for (int i = 0; i < count; i++)
                        {
                            object value = processor.ReadValue(fieldName, i, currentGroup);
                            string text = "";
                            string fieldValue = "";
                            if (value != null)
                            {
                                fieldValue = value.ToString();
                            }

                            if (parts.Length == 2)
                            {
                                if (XmlHelper.GetBoolAttribute(processor.ReadNodeValue(groupIndex, fieldName, currentIndex) as XmlElement, StringDecoder.DecodeString(63373), false))
                                {
                                    fieldValue = parts[1];
                                }
                            }

                            if (Context == ProductCode.Code40 && !string.IsNullOrEmpty(fieldValue))
                            {
                                int n = -1;
                                if (int.TryParse(fieldValue, out n))
                                {
                                    text = ConfiguredApplication.Instance.Store.GetPageNameById(n);
                                }
                            }
                            else
                            {
                                text = fieldValue;
                            }

                            Subject = Subject + text + ConditionBase.ValueSeparator;
                        }
                    }
                }
            }
            else if (conditionType == StringDecoder.DecodeString(63078))
            {
                // `Code50` checks that the listed fields are filled on the same rows. The first
                // field's filled rows become the reference. Each later field must be non-empty on
                // every reference row and empty on every other row it has. Rows beyond a later
                // field's count are not checked.
                Context = ProductCode.Code50;
                bool consistent = true;
                List<int> filledRows = new List<int>();
                bool first;
                if (activity != null)
                {
                    string[] fieldNames = expression.Split(',');
                    first = true;
                    foreach (string fieldName in fieldNames)
                    {
                        int count = activity.CountFields(fieldName, currentGroup);
                        for (int i = 0; i < count; i++)
                        {
                            string fieldValue = activity.ReadString(fieldName, i, currentGroup);
                            if (!string.IsNullOrEmpty(fieldValue))
                            {
                                // While scanning the first field, a row is only ever added. An
                                // empty row cannot be in the list yet, so the first field never
                                // fails the check.
                                if (first)
                                {
                                    filledRows.Add(i);
                                }
                                else if (!filledRows.Contains(i))
                                {
                                    consistent = false;
                                    // This `break` leaves only the row loop, and the check after
                                    // the loop leaves the field loop. For example, if A is filled
                                    // on rows 0 and 2 and B only on row 0 of 3 rows, row 2 of B is
                                    // empty but listed, so the check fails.
                                    break;
                                }
                            }
                            else if (filledRows.Contains(i))
                            {
                                consistent = false;
                                break;
                            }
                        }

                        if (!consistent)
                        {
                            break;
                        }

                        first = false;
                    }

                    useProcessor = false;
                }

                if (useProcessor && processor != null)
                {
                    string[] fieldNames = expression.Split(',');
                    first = true;
                    foreach (string fieldName in fieldNames)
                    {
                        int count = processor.CountNodes(currentGroup, fieldName);
                        for (int i = 0; i < count; i++)
                        {
                            object value = processor.ReadValue(fieldName, i, currentGroup);
                            string fieldValue = "";
                            if (value != null)
                            {
                                fieldValue = value.ToString();
                            }

                            if (!string.IsNullOrEmpty(fieldValue))
                            {
                                if (first)
                                {
                                    filledRows.Add(i);
                                }
                                else if (!filledRows.Contains(i))
                                {
                                    consistent = false;
                                    break;
                                }
                            }
                            else if (filledRows.Contains(i))
                            {
                                consistent = false;
                                break;
                            }
                        }

                        if (!consistent)
                        {
                            break;
                        }

                        first = false;
                    }
                }

                // No activity and no processor leaves `consistent` true.
                Subject = consistent ? StringDecoder.DecodeString(4830) : StringDecoder.DecodeString(4827);
            }
            else if (conditionType == StringDecoder.DecodeString(62789))
            {
                Context = ProductCode.Code51;
                Subject = false.ToString();
                // Case-insensitive on the expression side only: the expression is lowercased and
                // compared with the decoded text.
                if (expression.ToLower() == StringDecoder.DecodeString(63479))
                {
                    Subject = true.ToString();
                }
            }
            else if (conditionType == StringDecoder.DecodeString(62812))
            {
                Context = ProductCode.Code52;
                // The app's version code is read through the Android package manager. The activity
                // supplies the manager when present, otherwise the application's global context
                // does.
                LocationActivity context = activity;
                if (context == null)
                {
                    context = ConfiguredApplication.Instance.Context;
                }

                Subject = context.PackageManager.GetPackageInfo(ConfiguredApplication.theApp.Context.PackageName, 0).VersionCode.ToString();
            }
            else if (conditionType == StringDecoder.DecodeString(63109))
            {
                // `Code53` counts the items of a named list. An empty name, an element that is not
                // found, or a non-positive list id leaves the count at 0.
                Context = ProductCode.Code53;
                string listName = expression;
                int count = 0;
                if (!string.IsNullOrEmpty(listName))
                {
                    // The XPath is built by wrapping the list name in two decoded fragments. It is
                    // looked up in the activity if there is one, otherwise in the processor's
                    // configuration root.
                    string xpath = StringDecoder.DecodeString(2822) + listName + StringDecoder.DecodeString(2861);
                    XmlElement listElement = null;
                    if (activity != null)
                    {
                        listElement = activity.SelectElement(xpath);
                    }
                    else if (processor != null)
                    {
                        listElement = processor.Configuration.DocumentElement.SelectSingleNode(xpath) as XmlElement;
                    }

                    if (listElement != null)
                    {
                        // `itemId` is passed along with the list element. Only an id greater than
                        // zero builds the item list that is counted.
                        int listId = ControlNode.ParseAttributeInt(listElement, itemId);
                        if (listId > 0)
                        {
                            count = ControlNode.CreateItemList(listId, listElement).Count;
                        }
                    }
                }

                Subject = count.ToString();
            }
            else if (conditionType == StringDecoder.DecodeString(63157))
            {
                Context = ProductCode.Code55;
                // `Code55` formats the processor context's timestamp.
                Subject = Misc.FormatDateTime(processor.Context.Timestamp);
            }
            else if (conditionType == StringDecoder.DecodeString(62922))
            {
                // `Code67` evaluates a date rule. The expression's second ':' part is a prefix,
                // and the prefix plus decoded suffixes gives the record fields for the start date,
                // the lower and upper bounds, and a setting.
                Context = ProductCode.Code67;
                string prefix = expression.Split(':')[1];
                DateTime startDate = DateTime.MinValue;
                string startText = ConfiguredApplication.Instance.Store.GetRecordValue(recordId, prefix + StringDecoder.DecodeString(63486));
                if (!string.IsNullOrEmpty(startText))
                {
                    startDate = Misc.ParseDate(startText);
                }

                // The defaults of -1 and 1 matter: a lower bound of -1 means the record does not
                // define the rule, which triggers the form lookup below.
                int lowerBound = ConfiguredApplication.Instance.Store.GetRecordInt(recordId, prefix + StringDecoder.DecodeString(63519), -1);
                int upperBound = ConfiguredApplication.Instance.Store.GetRecordInt(recordId, prefix + StringDecoder.DecodeString(63532), 1);
                string setting = ConfiguredApplication.Instance.Store.GetRecordValue(recordId, prefix + StringDecoder.DecodeString(63551));
                if (lowerBound == -1)
                {
                    // The form id comes from the processor context. Failing that, it is read from
                    // another record, whose key is found by looking up the record id's text as a
                    // name.
                    int formId = processor != null && processor.Context != null ? processor.Context.SourceId : -1;
                    if (formId <= 0)
                    {
                        int recordKey = ConfiguredApplication.Instance.Store.ConfigStore.GetCountByName(recordId.ToString());
                        formId = ViewHelpers.ParseIntOrDefault(ConfiguredApplication.Instance.Store.GetRecordValue(recordKey, StringDecoder.DecodeString(63562)), -1);
                    }

                    if (formId > 0)
                    {
                        // Both bounds are replaced from the form. The record's setting is kept
                        // when it is non-empty, and the form's setting is used only when the
                        // record has none.
                        lowerBound = ConfiguredApplication.Instance.Store.GetItemInt(formId, prefix + StringDecoder.DecodeString(63519), -1);
                        upperBound = ConfiguredApplication.Instance.Store.GetItemInt(formId, prefix + StringDecoder.DecodeString(63532), 1);
                        if (string.IsNullOrEmpty(setting))
                        {
                            setting = ConfiguredApplication.Instance.Store.GetItemValue(formId, prefix + StringDecoder.DecodeString(63551));
                        }
                    }
                }

                Subject = DateRules.IsAllowed(recordId, expression, startDate, false, lowerBound, upperBound, setting).ToString();
            }
            else
            {
                // Unknown types get `Code0`, and `Subject` is left as it was.
                Context = ProductCode.Code0;
            }
        }

			/// <summary>
			/// Decides whether a field is read at the caller's row and group. When there is an
			/// activity, only the activity is asked, and a field it does not find counts as not
			/// repeating even if a processor is also given.
			/// </summary>
			private bool IsRepeatingField(LocationActivity activity, FormXmlProcessor processor, string fieldExpression)
			{
				string fieldName = fieldExpression;
				// When the expression contains the decoded marker, only the part before the first
				// ':' is treated as the field name, so "Amount:0" is checked as "Amount".
				if (fieldExpression.IndexOf(StringDecoder.DecodeString(4050)) != -1)
				{
					fieldName = fieldExpression.Split(':')[0];
				}
				if (activity != null)
				{
					TabNode node = activity.FindField(fieldName);
					if (node != null)
					{
						// A field repeats if it has content itself or if its parent has content.
						if (node.HasContent)
						{
							return true;
						}
						if (node.Parent.HasContent)
						{
							return true;
						}
					}
				}
				else if (processor != null)
				{
					XmlElement element = processor.FindSectionDeep(fieldName);
					if (element != null)
					{
						// In the processor path, the decoded boolean attribute is checked first on
						// the section found by the deep search, then on the one found by
						// `FindSection`. Either being true makes the field repeating.
						if (XmlHelper.GetBoolAttribute(element, StringDecoder.DecodeString(63583), false))
						{
							return true;
						}
						if (XmlHelper.GetBoolAttribute(processor.FindSection(fieldName), StringDecoder.DecodeString(63583), false))
						{
							return true;
						}
					}
				}
				// Returning false makes callers read row 0 of group -1.
				return false;
			}
			
		}
}
