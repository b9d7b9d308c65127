/*
 * Copies values from one form element into a stored record, which is another FormXmlProcessor
 * loaded by GUID, and reads section values back as display text. ProcessElement resolves ids and a
 * timestamp from element flags and the current Context, then calls WriteRecord once for each
 * timestamp it picks. WriteRecord finds or creates the record and its target section element,
 * using EnsureElement to build missing ancestor elements. It then merges counts, adds to a keyed
 * aggregate row, or replaces a row keyed by ContextId, and finally refreshes the record. ReadValue
 * parses a colon path, and FormatValue2 turns stored ids into labels through the application
 * Store.
 */
using System;
using nornedex.General.Forms;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.XPath;
using System.Linq;
using System.Text;
using System.Data.Common;
using Mono.Data.Sqlite;
using App.Configuration;
using Storage;

namespace App
{
	public partial class FormXmlProcessor : IPageProvider
	{
/// <summary>
/// Picks the timestamps to write under from decoded boolean attributes. The first flag returns at
/// once, but the second and third flags are independent, so one element can write two records: one
/// at the context timestamp and one at the week-start timestamp.
/// </summary>
private void ProcessElement(System.Xml.XmlElement element, int pageId, LocationActivity activity) 
{
	 int sourceId = ReadIntAttribute(element, StringDecoder.DecodeString(91101));
	 int secondaryId = ReadIntAttribute(element, StringDecoder.DecodeString(63562));
	 System.Guid primaryKey = System.Guid.Empty;
	 System.Guid secondaryKey = System.Guid.Empty;
// A -1 from ReadIntAttribute counts as unset. The Guid keys are only filled when the id falls back
// to Context; an id named on the element keeps an empty key.
if (sourceId == -1) 
{
	 sourceId = Context.SourceId;
	 primaryKey = Context.PrimaryKey;
}
if (secondaryId == -1) 
{
	 secondaryId = Context.SecondaryId;
	 secondaryKey = Context.SecondaryKey;
}
	 int contextId = -1;
// contextId stays -1 unless the element asks for it and ContextId2 is itself set.
if (XmlHelper.GetBoolAttribute(element, StringDecoder.DecodeString(178924), false)) 
{
if (ContextId2 != -1) 
{
	 contextId = ContextId2;
}
}
if (IsTrueAttribute(element, StringDecoder.DecodeString(178961), false)) 
{
	 System.DateTime timestamp = System.DateTime.Now;
	 // A non-empty GUID from SavePage makes the record reuse that saved page's own context
	 // timestamp instead of the current time.
	 System.Guid existingId = nornedex.General.Forms.ConfiguredApplication.Instance.Store.SavePage(pageId, sourceId, secondaryId, contextId, primaryKey, secondaryKey);
if (existingId != System.Guid.Empty) 
{
	 FormXmlProcessor existing = new FormXmlProcessor(existingId);
	 timestamp = existing.Context.Timestamp;
}
	WriteRecord(element, activity, timestamp, pageId, sourceId, secondaryId, contextId, primaryKey, secondaryKey);
	return;
}
if (IsTrueAttribute(element, StringDecoder.DecodeString(178990), false)) 
{
	WriteRecord(element, activity, Context.Timestamp, pageId, sourceId, secondaryId, contextId, primaryKey, secondaryKey);
}
if (IsTrueAttribute(element, StringDecoder.DecodeString(179015), false)) 
{
	// The timestamp passed is the one DateFormatter.StartOfWeek derives from the context
	// timestamp, with Monday as the first day of the week.
	WriteRecord(element, activity, DateFormatter.StartOfWeek(Context.Timestamp, System.DayOfWeek.Monday), pageId, sourceId, secondaryId, contextId, primaryKey, secondaryKey);
}
}
private void WriteRecord(System.Xml.XmlElement element, LocationActivity activity, System.DateTime timestamp, int pageId, int sourceId, int secondaryId, int contextId, System.Guid primaryKey, System.Guid secondaryKey) 
{
	 System.Guid recordId = nornedex.General.Forms.ConfiguredApplication.Instance.Store.SavePageVersion(pageId, sourceId, secondaryId, timestamp, contextId, primaryKey, secondaryKey);
	 FormXmlProcessor record;
	 string sectionName;
// If SavePageVersion gives no id, a new one is requested for the date part of the timestamp only;
// for example, 14:35 on a given day becomes midnight of that day.
if (recordId == System.Guid.Empty) 
{
	ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(179042));
	 System.DateTime day = new System.DateTime(timestamp.Year, timestamp.Month, timestamp.Day);
	 recordId = nornedex.General.Forms.ConfiguredApplication.Instance.GetNewGuid(activity, sourceId, pageId, secondaryId, day, primaryKey, secondaryKey, contextId);
}
	 record = new FormXmlProcessor(recordId);
	 sectionName = element.GetAttribute(StringDecoder.DecodeString(179055));
// With no section name nothing is merged, but the record is still logged and refreshed below.
if (!string.IsNullOrEmpty(sectionName)) 
{
	record.Initialize(sectionName);
	 System.Xml.XmlElement target = record.ReadNodeValue(-1, sectionName, 0) as System.Xml.XmlElement;
if (target == null) 
{
	target = record.GetOrCreateElement(sectionName);
}
// For this one section, items are merged from this processor's own section into the record's. For
// each item with a key and a positive count, the count is added to the total attribute of the
// target item with the same key. For example, a count of 3 onto a total of 5 gives 8. A missing or
// non-positive total counts as 0, and int.Parse throws on non-numeric text.
if (sectionName == StringDecoder.DecodeString(96999)) 
{
	 System.Xml.XmlElement source = ReadNodeValue(-1, sectionName, 0) as System.Xml.XmlElement;
if (source != null) 
{
foreach (System.Xml.XmlElement item in source.SelectNodes(StringDecoder.DecodeString(63472))) 
{
	 string key = item.GetAttribute(StringDecoder.DecodeString(136034));
	 string countText = item.GetAttribute(StringDecoder.DecodeString(169549));
if (!string.IsNullOrEmpty(key)) 
{
if (!string.IsNullOrEmpty(countText)) 
{
	 int count = int.Parse(countText);
	 int existingCount = 0;
if (count > 0) 
{
	 System.Xml.XmlElement targetItem = target.SelectSingleNode(StringDecoder.DecodeString(179100) + key + StringDecoder.DecodeString(2861)) as System.Xml.XmlElement;
if (targetItem == null) 
{
	// A new target item copies the key and two other attributes from the source item, so later
	// merges find it by key.
	targetItem = record.WorkingDocument.CreateElement(StringDecoder.DecodeString(63472));
	targetItem.SetAttribute(StringDecoder.DecodeString(136034), key);
	targetItem.SetAttribute(StringDecoder.DecodeString(7156), item.GetAttribute(StringDecoder.DecodeString(7156)));
	targetItem.SetAttribute(StringDecoder.DecodeString(135896), item.GetAttribute(StringDecoder.DecodeString(135896)));
	target.AppendChild(targetItem);
}
	 string existingText = targetItem.GetAttribute(StringDecoder.DecodeString(179133));
if (!string.IsNullOrEmpty(existingText)) 
{
	 int parsed = int.Parse(existingText);
if (parsed > 0) 
{
	existingCount = parsed;
}
}
	 int total = count + existingCount;
	targetItem.SetAttribute(StringDecoder.DecodeString(179133), total.ToString());
}
}
}
}
}
}
else 
{
	 // Finds the first index i whose name attribute is present and whose flag attribute, numbered
	 // i+1, is true. Names 0 to i-1 then form the row key and the later names are counters. For
	 // example, names 0 to 2 with the flag at index 3 give keyCount 2. If no flag is found, the
	 // replace branch runs instead.
	 int keyCount = -1;
for (int i = 0; i < PageRepository.MaxItems; i++) 
{
if (!string.IsNullOrEmpty(element.GetAttribute(StringDecoder.DecodeString(64757) + i.ToString()))) 
{
if (XmlHelper.GetBoolAttribute(element, StringDecoder.DecodeString(179154) + (i + 1).ToString(), false)) 
{
	keyCount = i;
	break;
}
}
}
if (keyCount != -1) 
{
// Each pass sets the depth before expanding templates. The loop stops at the first pass where
// every key template expands empty, or after 100 passes.
for (int depth = 0; depth < 100; depth++) 
{
	SetDepth(depth);
	 System.Text.StringBuilder keyBuilder = new System.Text.StringBuilder();
	 bool hasValue = false;
for (int k = 0; k < keyCount; k++) 
{
if (!string.IsNullOrEmpty(element.GetAttribute(StringDecoder.DecodeString(64757) + k.ToString()))) 
{
	 string template = element.GetAttribute(StringDecoder.DecodeString(64786) + (k + 1).ToString());
	 string expanded = ExpandTemplate(template, null, activity, null);
	keyBuilder.Append(expanded);
	// The separator follows every key part, empty ones included, so the parts "A" and "" still
	// make a distinct key ending in two separators.
	keyBuilder.Append(StringDecoder.DecodeString(126483));
if (!string.IsNullOrEmpty(expanded)) 
{
	hasValue = true;
}
}
}
if (hasValue == false) 
{
	break;
}
	 string rowKey = keyBuilder.ToString();
	 bool created = false;
	 System.Xml.XmlElement row = target.SelectSingleNode(StringDecoder.DecodeString(179185) + rowKey + StringDecoder.DecodeString(2861)) as System.Xml.XmlElement;
if (row == null) 
{
	row = record.WorkingDocument.CreateElement(StringDecoder.DecodeString(63472));
	target.AppendChild(row);
	row.SetAttribute(StringDecoder.DecodeString(7165), rowKey);
	created = true;
}
// Key field values are written only when the row is first created; later passes only add to its
// counters.
if (created == true) 
{
for (int n = 0; n < keyCount; n++) 
{
	 string attributeName = element.GetAttribute(StringDecoder.DecodeString(64757) + n.ToString());
if (!string.IsNullOrEmpty(attributeName)) 
{
	 string valueTemplate = element.GetAttribute(StringDecoder.DecodeString(64786) + (n + 1).ToString());
	row.SetAttribute(attributeName, ExpandTemplate(valueTemplate, null, activity, null));
}
}
}
for (int j = keyCount; j < PageRepository.MaxItems; j++) 
{
	 string attributeName = element.GetAttribute(StringDecoder.DecodeString(64757) + j.ToString());
if (!string.IsNullOrEmpty(attributeName)) 
{
	 string valueTemplate = element.GetAttribute(StringDecoder.DecodeString(64786) + (j + 1).ToString());
	 // A counter template that does not parse as an integer adds the fallback 1. For example, an
	 // existing 4 plus an expansion of "3" gives 7.
	 int increment = ViewHelpers.ParseIntOrDefault(ExpandTemplate(valueTemplate, null, activity, null), 1);
	 int newValue = XmlHelper.GetIntAttribute(row, attributeName, 0) + increment;
	row.SetAttribute(attributeName, newValue.ToString());
}
}
}
}
else 
{
	 // Without key fields, the row for the current ContextId is rebuilt from scratch: the first
	 // matching row is removed and a fresh one holding every expanded field is appended.
	 System.Xml.XmlNode existingNode = target.SelectSingleNode(StringDecoder.DecodeString(179206) + ContextId.ToString() + StringDecoder.DecodeString(2861));
if (existingNode != null) 
{
	target.RemoveChild(existingNode);
}
	 System.Xml.XmlElement newNode = record.WorkingDocument.CreateElement(StringDecoder.DecodeString(63472));
	newNode.SetAttribute(StringDecoder.DecodeString(65035), ContextId.ToString());
for (int m = 0; m < PageRepository.MaxItems; m++) 
{
	 string attributeName = element.GetAttribute(StringDecoder.DecodeString(64757) + m.ToString());
if (!string.IsNullOrEmpty(attributeName)) 
{
	 string valueTemplate = element.GetAttribute(StringDecoder.DecodeString(64786) + (m + 1).ToString());
	newNode.SetAttribute(attributeName, ExpandTemplate(valueTemplate, null, activity, null));
}
}
	target.AppendChild(newNode);
}
}
ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(179233) + record.WorkingDocument.OuterXml);
	// The whole working document is logged before the record is refreshed from the activity.
	record.RefreshFromContext(activity);
}
}
/// <summary>
/// Returns null when FindSectionDeep has no section definition of that name; otherwise returns the
/// document element for it, creating it if needed.
/// </summary>
public System.Xml.XmlElement GetOrCreateElement(string name) 
{
	 System.Xml.XmlElement section = FindSectionDeep(name);
if (section != null) 
{
	return EnsureElement(section);
}
	return null;
}
/// <summary>
/// Looks up the document element named by the section's decoded name attribute. When it is missing,
/// the parent section's element is ensured first, recursively, until a section whose parent node
/// has the decoded top-level name, whose element goes under the document root. For example, section
/// C inside B creates B under the root, then C under B.
/// </summary>
private System.Xml.XmlElement EnsureElement(System.Xml.XmlElement section) 
{
	 string name = section.GetAttribute(StringDecoder.DecodeString(63451));
	 System.Xml.XmlNode node = document.SelectSingleNode(StringDecoder.DecodeString(3107) + name);
if (node == null) 
{
	 System.Xml.XmlElement parent;
if (section.ParentNode.Name == StringDecoder.DecodeString(179298)) 
{
	parent = document.DocumentElement;
}
else 
{
	parent = EnsureElement((System.Xml.XmlElement)section.ParentNode);
}
	 System.Xml.XmlElement created = document.CreateElement(name);
	parent.AppendChild(created);
	return created;
}
	return (System.Xml.XmlElement)node;
}
public void Initialize(string sectionName) 
{
// Only builds the document when none exists, so repeated calls keep existing content. The root
// gets the app setting attribute only when that value is non-empty.
if (this.document == null) 
{
	document = new System.Xml.XmlDocument();
	 System.Xml.XmlElement root = document.CreateElement(StringDecoder.DecodeString(115579));
if (!string.IsNullOrEmpty(nornedex.General.Forms.ConfiguredApplication.theApp.AppSettingValue)) 
{
	root.SetAttribute(StringDecoder.DecodeString(3147), nornedex.General.Forms.ConfiguredApplication.theApp.AppSettingValue);
}
	this.document.AppendChild(root);
}
}
/// <summary>
/// The path is "section", "section:attribute" or "section:child:attribute", with a decoded default
/// attribute. In the three-part form the child's attribute is returned raw, without FormatValue2.
/// If that child is missing, the attribute named by the second part is read from the section
/// element itself.
/// </summary>
public string ReadValue(string path, int index, int level) 
{
	 string[] parts = path.Split(':', System.StringSplitOptions.None);
	 string sectionName = parts[0];
	 string attributeName = StringDecoder.DecodeString(3100);
if (parts.Length > 1) 
{
	attributeName = parts[1];
}
	 object value = ReadNodeValue(level, sectionName, index);
	 string text = "";
if (value is System.Xml.XmlElement) 
{
if (parts.Length > 2) 
{
	 System.Xml.XmlElement child = ((System.Xml.XmlElement)value).SelectSingleNode(attributeName) as System.Xml.XmlElement;
if (child != null) 
{
	return child.GetAttribute(parts[2]);
}
}
	text = ((System.Xml.XmlElement)value).GetAttribute(attributeName);
}
else if (value != null) 
{
	text = value.ToString();
}
	return FormatValue2(sectionName, text);
}
/// <summary>
/// Empty values are returned unchanged. For primary kinds, the section's decoded sub-type, default
/// -1, chooses how a stored id becomes a label. Unparsable ids become 0, not -1, because TryParse
/// overwrites its out value.
/// </summary>
public string FormatValue2(string sectionName, string value) 
{
if (!string.IsNullOrEmpty(value)) 
{
	 string kind = GetSectionName(sectionName);
if (SchemaConstants.IsPrimaryKind(kind)) 
{
	 int subType = XmlHelper.GetIntAttribute(FindSectionDeep(sectionName), StringDecoder.DecodeString(96558), -1);
if (kind == StringDecoder.DecodeString(62) && subType == -11) 
{
	 int id = -1;
	int.TryParse(value, out id);
	 string label = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetLabel(id);
	 int accountId = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetScalarById(id);
	 string accountName = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetAccountName(accountId);
// The account name is prefixed to the label only when the label does not already start with it.
if (label.StartsWith(accountName)) 
{
	value = label;
}
else 
{
	value = string.Format(StringDecoder.DecodeString(120659), accountName, label);
}
}
else if (subType == -6) 
{
	 int index = -1;
	int.TryParse(value, out index);
	value = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetValueByIndex(index);
}
else 
{
	value = nornedex.General.Forms.ConfiguredApplication.Instance.Store.ResolvePage(value);
}
}
else if (kind == StringDecoder.DecodeString(231)) 
{
	value = nornedex.General.Utilities.Misc.ToDisplayText(nornedex.General.Utilities.Misc.FromStoredText(value));
}
else if (kind == StringDecoder.DecodeString(216)) 
{
	value = nornedex.General.Forms.ConfiguredApplication.Instance.Store.ResolvePageName(value);
}
}
	return value;
}
/// <summary>
/// One decoded action name syncs span nodes directly. Every other action goes to
/// XmlParser.InvokeHandler with the document and Store as arguments. The method returns true in
/// both cases.
/// </summary>
private bool InvokeAction(System.Xml.XmlElement element) 
{
	 string actionName = element.GetAttribute(StringDecoder.DecodeString(88990));
	 string handlerName = element.GetAttribute(StringDecoder.DecodeString(179315));
	 object[] arguments = new object[]{Document, nornedex.General.Forms.ConfiguredApplication.Instance.Store};
if (actionName == StringDecoder.DecodeString(179356)) 
{
	ViewHelpers.SyncSpanNodes(this, Document, nornedex.General.Forms.ConfiguredApplication.Instance.Store);
}
else 
{
	XmlParser.InvokeHandler(actionName, handlerName, arguments);
}
	return true;
}
/// <summary>
/// Passes the element's decoded action attribute value to ShareFiles and reports success.
/// </summary>
public bool ProcessAction(System.Xml.XmlElement element, LocationActivity activity) 
{
	 string value = element.GetAttribute(StringDecoder.DecodeString(88990));
	ShareFiles(value, activity);
	return true;
}
}
}
