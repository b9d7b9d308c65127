/*
 * Reads a settings XML string from the application store, finds elements in XML documents and
 * fetches record collections for a record type and an owner id. It also resolves tokens to text
 * and removes or reloads record elements in the processor's document. The shared
 * ConfiguredApplication store is the source for settings and records, and record removal also goes
 * through it. The GetRecords overloads that take only a type pick the owner id from Context or the
 * current user, then delegate to overloads that query ConfigStore.
 */
using System;
using System.Collections.ObjectModel;
using nornedex;
using nornedex.General;
using App.Configuration;
using App.Files;

namespace App
{
    public partial class FormXmlProcessor : IPageProvider
    {
        /// <summary>
        /// The values start at 1, so a zero or default-initialized value matches no named member.
        /// </summary>
        public enum SectionStatus
        {
            Empty = 1,
            Invalid = 2,
            Valid = 3
        }


        /// <summary>
        /// Loads the XML stored under KeyHelp. When that string is null or empty, the document
        /// stays null and GetAttributeValue receives null.
        /// </summary>
        public static string ReadSetting(string name)
        {
            var settingsXml = nornedex.General.Forms.ConfiguredApplication.Instance
                .Store.GetValue(
                    nornedex.General.Forms.ConfiguredApplication.Instance.KeyHelp);
            System.Xml.XmlDocument settingsDocument = null;
            if (!string.IsNullOrEmpty(settingsXml))
            {
                settingsDocument = new System.Xml.XmlDocument();
                settingsDocument.LoadXml(settingsXml);
            }
            return GetAttributeValue(settingsDocument, name);

        }
        /// <summary>
        /// Returns null when source is null or when the first node matched by the built XPath is
        /// not an element. Only the first match is used.
        /// </summary>
        public static System.Xml.XmlElement FindElement(System.Xml.XmlDocument source, string name)
        {
            if (source != null)
                return
                    source.SelectSingleNode(
                        StringDecoder.DecodeString(3107) + name)
                        as System.Xml.XmlElement;
            return null;
        }

        /// <summary>
        /// Returns false as soon as any selected element leads to a node whose checked attribute
        /// has the decoded value. Otherwise it returns true, including when nothing is selected.
        /// </summary>
        internal bool IsEnabled2()
        {
            foreach (System.Xml.XmlElement element in rootNode.SelectNodes(
                StringDecoder.DecodeString(189373)))
            {
                // A node that ReadNodeValue returns but that is not an element becomes null here
                // and is skipped.
                var node = ReadNodeValue(-1,
                        element.GetAttribute(StringDecoder.DecodeString(63451)), 0) as
                    System.Xml.XmlElement;
                if (node != null)
                {
                    if (node.GetAttribute(StringDecoder.DecodeString(130699)) ==
                        StringDecoder.DecodeString(4827)) return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Maps the record type to an owner id: one type uses Context.SourceId, a second
        /// Context.SecondaryId and a third the current user's id. Any other type keeps -1.
        /// </summary>
        internal System.Collections.ObjectModel.Collection<FileEntry> GetRecords(
            string recordType, bool live)
        {
            var ownerId = -1;
            if (recordType ==
                StringDecoder.DecodeString(74329))
            {
                ownerId = Context.SourceId;
            }
            else if (
                recordType ==
                StringDecoder.DecodeString(74293))
            {
                ownerId = Context.SecondaryId;
            }
            else if (
                recordType ==
                StringDecoder.DecodeString(104782))
            {
                ownerId = nornedex.General.Forms.ConfiguredApplication.theApp.CurrentUser.UserId;
            }
            return GetRecords(recordType, ownerId, live);
        }

        internal System.Collections.ObjectModel.Collection<FileEntry> GetRecords(
            string recordType, int ownerId, bool live)
        {
            // When live is true, entries come from MergeEntriesByName; otherwise they come from
            // GetEntriesByName. Both are keyed by type and owner id.
            if (live)
                return
                    nornedex.General.Forms.ConfiguredApplication.Instance
                        .Store.ConfigStore.MergeEntriesByName(
                            recordType, ownerId);
            return
                nornedex.General.Forms.ConfiguredApplication.Instance.Store.
                    ConfigStore.GetEntriesByName(recordType,
                        ownerId);
        }
        /// <summary>
        /// Uses the same owner-id mapping as the overload with live, but delegates to the
        /// two-argument overload, so the result is always merged entries.
        /// </summary>
        internal System.Collections.ObjectModel.Collection<FileEntry> GetRecords(
            string recordType)
        {
            var ownerId = -1;
            if (recordType ==
                StringDecoder.DecodeString(74329))
            {
                ownerId = Context.SourceId;
            }
            else if (
                recordType ==
                StringDecoder.DecodeString(74293))
            {
                ownerId = Context.SecondaryId;
            }
            else if (
                recordType ==
                StringDecoder.DecodeString(104782))
            {
                ownerId = nornedex.General.Forms.ConfiguredApplication.theApp.CurrentUser.UserId;
            }
            return GetRecords(recordType, ownerId);
        }
        internal System.Collections.ObjectModel.Collection<FileEntry> GetRecords(
            string recordType, int ownerId)
        {
            return
                nornedex.General.Forms.ConfiguredApplication.Instance.Store.
                    ConfigStore.MergeEntriesByName(recordType,
                        ownerId);
        }

        /// <summary>
        /// Drops the store's document held for this processor's ContextId.
        /// </summary>
        internal void ResetSession()
        {
            nornedex.General.Forms.ConfiguredApplication.theApp.Store.ConfigStore.DropDocument(
                ContextId);
        }

        /// <summary>
        /// False when document is null; otherwise true when the XPath selects at least one node.
        /// </summary>
        public bool HasEntries
        {
            get
            {
                if (document != null)
                    return
                        document.SelectNodes(
                            StringDecoder.DecodeString(189484)).Count > 0;
                return false;
            }
        }

        /// <summary>
        /// Has three cases. A token equal after lowering to one decoded value returns the formatted
        /// ContextId. A token starting with a decoded prefix has that many leading characters cut
        /// and resolves the rest through PageCache, returning "" when nothing is left. Any other
        /// token goes to Context.ResolveToken.
        /// </summary>
        internal string ResolveValue(string token)
        {
            if (token.ToLower() ==
                StringDecoder.DecodeString(103872))
            {
                var contextId = ContextId;
                return contextId.ToString(StringDecoder.DecodeString(104855));
            }
            else if (token.ToLower().StartsWith(
                StringDecoder.DecodeString(189529)))
            {
                var key = token.Substring(
                    StringDecoder.DecodeString(189536).Length);
                if (!string.IsNullOrEmpty(key))
                {
                    return PageCache.ResolveText(key, Document,
                        ContextId2);
                }
                return "";
            }
            else
            {
                return Context.ResolveToken(token);
            }
        }

        internal void RemoveElements(string elementName, int id)
        {
            // Matches are collected into a separate list first, so the removals run only after the
            // selection is complete rather than while its node list is enumerated.
            Collection<System.Xml.XmlElement> elements = new Collection<System.Xml.XmlElement>();
            if (document != null)
            {
                foreach (System.Xml.XmlElement element in document.SelectNodes(
                    string.Format(
                        StringDecoder.DecodeString(189545), elementName,
                        id)))
                {
                    elements.Add(element);
                }
                foreach (var element in elements)
                {
                    var name = element.Name;
                    // 0 is passed as the fallback when the id attribute cannot be read as an
                    // integer.
                    var recordId = XmlHelper.GetIntAttribute(element,
                        StringDecoder.DecodeString(109598), 0);
                    // Only elements still attached to a parent are detached, and only then is the
                    // store entry with that record id removed.
                    if (element.ParentNode != null)
                    {
                        var removed = element.ParentNode.RemoveChild(element);
                        nornedex.General.Forms.ConfiguredApplication.Instance.Store
                            .RemoveEntry(recordId);
                    }
                }
            }
        }

        /// <summary>
        /// For each configured setting whose id the processor has a node for, entries are selected.
        /// Any result whose IsQuoted is false is serialized and shown as a message.
        /// </summary>
        public void ReloadEntries()
        {
            foreach (System.Xml.XmlElement setting in Configuration.SelectNodes(
                SchemaConstants.SettingText01))
            {
                var settingId = setting.GetAttribute(StringDecoder.DecodeString(63451));
                if (HasNode(settingId))
                {
                    var entries = SelectEntries(settingId, false, true);
                    if (!entries.IsQuoted)
                    {
                        nornedex.General.Forms.ConfiguredApplication.ShowMessage(entries.Serialize());
                    }
                }
            }
        }
    }
}
