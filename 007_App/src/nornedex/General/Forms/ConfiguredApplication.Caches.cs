/*
 * Builds a summary XML element from the configuration document and the store, and reads single
 * attributes back out of that configuration document. Keeps an in-memory cache of edit values that
 * belongs to one assessment Guid at a time. Keys per-day page counters and access dates. Writes
 * several helper objects to the store as XmlSerializer strings, and clears them with empty
 * strings. Named hashtables go to the store under a "COLLECTION_" prefix and are mirrored in
 * resourceMap, which both the save and load paths check first, so memory wins over the store once
 * a table is present.
 */
using System;
using System.Text;
using App;
using App.Configuration;
using Storage;

namespace nornedex.General.Forms
{
    public partial class ConfiguredApplication
    {
        #region		BuildPagesElement ***************************************************************
        /// <summary>
        /// Creates a new "xList" element in the configuration document and returns it without
        /// attaching it, so the caller decides where it goes. It holds an "xOwner" header, an
        /// optional "xWork" entry, and an "Option_NotInUse" group of option ids that the store no
        /// longer knows.
        /// </summary>
        private System.Xml.XmlElement BuildPagesElement()
        {
            System.Xml.XmlElement returnValue = ConfigDocument.Document.CreateElement("xList");
            System.Xml.XmlElement xOwner = ConfigDocument.Document.CreateElement("xOwner");
            // The owner attributes hold DataDirectory, the version and release channel joined by
            // one space, and the store's integer under configKey written as text.
            xOwner.SetAttribute("userId", DataDirectory);
            xOwner.SetAttribute("date", AppVersion + " " + ReleaseChannel);
            xOwner.SetAttribute("miscData", theApp.Store.GetIntValue(configKey).ToString());
            System.Xml.XmlNode n = returnValue.AppendChild(xOwner);

            // Store the work SIU
            string work = Store.GetValue("workName");
            int siuWorkSIU = Store.GetIntValue("siuWorkId");
            int lineItemLevelsWorkSIU = Store.GetIntValue("lineItemLevelsWorkSIU");
            // xWork is written only when the work name is non-empty and both ids are above zero.
            // If either id is zero or negative, for example lineItemLevelsWorkSIU = 0, the element
            // is left out.
            if (!string.IsNullOrEmpty(work))
            {
                if (lineItemLevelsWorkSIU > 0)
                {
                    if (siuWorkSIU > 0)
                    {
                        System.Xml.XmlElement xWork = ConfigDocument.Document.CreateElement("xWork");
                        xWork.SetAttribute("workName", work);
                        xWork.SetAttribute("lineItemLevelsWorkSIU", lineItemLevelsWorkSIU.ToString());
                        xWork.SetAttribute("siuWorkId", siuWorkSIU.ToString());
                        // The Guid attribute is the store value looked up with siuWorkSIU as its
                        // index.
                        xWork.SetAttribute("Guid", Instance.Store.GetValueByIndex(siuWorkSIU));
                        System.Xml.XmlNode n1 = returnValue.AppendChild(xWork);
                    }
                }
            }
            // The container is created lazily on the first stale option, so a list with no stale
            // options has no Option_NotInUse child at all.
            System.Xml.XmlElement nwo = null;
            foreach (System.Xml.XmlElement x in ConfigDocument.Document.SelectNodes("xList/xOption"))
            {
                // Passing -1 as the default and then checking for > 0 means only options with a
                // positive workSIU are tested against the store.
                int akId = XmlHelper.GetIntAttribute(x, "workSIU", -1);
                if (akId > 0)
                {
                    // Options whose id still has a store entry are left out. Each unknown id is
                    // copied as a new xOption carrying only workSIU, so its other attributes are
                    // not kept, and a repeated id is copied once per occurrence.
                    if (!theApp.Store.HasEntry(akId))
                    {
                        if (nwo == null)
                        {
                            nwo = ConfigDocument.Document.CreateElement("Option_NotInUse");
                            System.Xml.XmlNode n2 = returnValue.AppendChild(nwo);
                        }
                        System.Xml.XmlElement xOption = ConfigDocument.Document.CreateElement("xOption");
                        xOption.SetAttribute("workSIU", akId.ToString());
                        System.Xml.XmlNode n3 = nwo.AppendChild(xOption);
                    }
                }
            }

            return returnValue;
        }
        #endregion
        #region RecordCount ***************************************************************
        /// <summary>
        /// Reads the lineItemLevelsWorkSIU attribute of the first xWork under an xList anywhere in
        /// the configuration document, passing -1 as the default.
        /// </summary>
        public int RecordCount
        {
            get
            {
                return XmlHelper.GetIntAttribute(ConfigDocument.Document.SelectSingleNode(@"//xList/xWork") as System.Xml.XmlElement, "lineItemLevelsWorkSIU", -1);
            }
        }
        #endregion
        #region RecordLimit ***************************************************************
        /// <summary>
        /// Reads the siuWorkId attribute of the same first xWork match, passing -1 as the default.
        /// </summary>
        public int RecordLimit
        {
            get
            {
                return XmlHelper.GetIntAttribute(ConfigDocument.Document.SelectSingleNode(@"//xList/xWork") as System.Xml.XmlElement, "siuWorkId", -1);
            }
        }
        #endregion
        #region function methods ***************************************************************
        /// <summary>
        /// The "as" cast turns a match that is not an element, such as an attribute or text node,
        /// into null, the same as no match. The three GetConfig helpers pass that possibly null
        /// element to XmlHelper together with the caller's default.
        /// </summary>
        public System.Xml.XmlElement SelectConfigElement(string xPathQuery)
        {
            return ConfigDocument.Document.SelectSingleNode(xPathQuery) as System.Xml.XmlElement;
        }
        public string GetConfigString(string xPathQuery, string attName, string defaultValue)
        {
            return XmlHelper.ReadAttribute(this.SelectConfigElement(xPathQuery), attName, defaultValue);
        }
        public bool GetConfigBool(string xPathQuery, string attName, bool defaultValue)
        {
            return XmlHelper.GetBoolAttribute(this.SelectConfigElement(xPathQuery), attName, defaultValue);
        }
        public int GetConfigInt(string xPathQuery, string attName, int defaultValue)
        {
            return XmlHelper.GetIntAttribute(this.SelectConfigElement(xPathQuery), attName, defaultValue);
        }
        #endregion

        /// <summary>
        /// Creates the notifier on first read and keeps it in popupManager, so later reads return
        /// the same instance.
        /// </summary>
        private StatusNotifier Handlers
        {
            get
            {
                if (popupManager == null)
                    popupManager = new StatusNotifier();
                return popupManager;
            }
        }
        internal System.Guid ResolveGuid(int siu, ContextInfo act)
        {
            return Store.StoreItem(siu, act);
        }

        /// <summary>
        /// Joins the three parts with four underscores: ("photo", 12, 0) gives "photo____12____0".
        /// </summary>
        private string BuildCacheKey(string dataKey, int work_SIU, int relWork_SIU)
        {
            return string.Format("{0}____{1}____{2}", dataKey, work_SIU, relWork_SIU);
        }
        /// <summary>
        /// The cache holds values for one assessment at a time. A Guid that differs from
        /// currentGuid replaces the whole table before the store. So storing for A, then B, then A
        /// again loses A's first entries.
        /// </summary>
        public void StoreCacheValue(Guid assessmentContext, string dataKey, int work_SIU, int relWork_SIU, object assessmentEditObj)
        {
            if (assessmentContext != this.currentGuid)
                this.cachedValues = new System.Collections.Hashtable();
            this.currentGuid = assessmentContext;

            string key = this.BuildCacheKey(dataKey, work_SIU, relWork_SIU);
            // Removing first lets the later Add act as an overwrite instead of throwing on a key
            // that is already present.
            if (this.cachedValues.ContainsKey(key)) this.cachedValues.Remove(key);
            this.cachedValues.Add(key, assessmentEditObj);
        }
        public object FetchCacheValue(Guid assessmentContext, string dataKey, int work_SIU, int relWork_SIU)
        {
            // Any other assessment gets null. An unknown key also gets null, because the Hashtable
            // indexer returns null for missing keys, so a stored null cannot be told apart from no
            // entry.
            if (assessmentContext != this.currentGuid) return null;
            if (this.cachedValues == null) return null;
            string key = this.BuildCacheKey(dataKey, work_SIU, relWork_SIU);
            return this.cachedValues[key];
        }
        /// <summary>
        /// Wraps the processor's working document in an element named keyName, built in a throwaway
        /// XmlDocument so it belongs to that document. It stamps the current time as lastAccessTime
        /// and puts the element into hash under key.
        /// </summary>
        internal void StoreXmlRecord(System.Collections.Hashtable hash, object key, string keyName, FormXmlProcessor processor)
        {
            System.Xml.XmlDocument dummyXDoc = new System.Xml.XmlDocument();
            System.Xml.XmlElement ae = dummyXDoc.CreateElement(keyName);
            ae.InnerXml = processor.WorkingDocument.OuterXml;
            ae.SetAttribute("lastAccessTime", nornedex.General.Utilities.Misc.FormatTimestamp(DateTime.Now));
            ReplaceEntry(hash, key, ae);
        }
        public void ReplaceEntry(System.Collections.Hashtable hash, object key, object val)
        {
            if (hash[key] != null) hash.Remove(key);
            hash[key] = val;
        }
        public void IncrementPageCount(int page)
        {
            Instance.Store.SetIntValue(BuildPageKey(page), 1);
        }
        public int GetPageCount(int page)
        {
            return Instance.Store.GetIntValue(BuildPageKey(page));
        }
        /// <summary>
        /// The key is built from a decoded format string with the application name, today's
        /// start-of-day date in ISO 8601, the current user id and the page number. A new day
        /// therefore gives a new key and a fresh count.
        /// </summary>
        private string BuildPageKey(int page)
        {
            string date = DateFormatter.ConvertDateTimeStringToISO8601(DateFormatter.StartOfDay(DateTime.Now));
            return string.Format(StringDecoder.DecodeString(6980), new object[] { ApplicationName, date, CurrentUser.UserId, page });
        }
        /// <summary>
        /// Stores today's start-of-day ISO date under a per-application key, overwriting any
        /// earlier date.
        /// </summary>
        public void LogAccess()
        {
            string date = DateFormatter.ConvertDateTimeStringToISO8601(DateFormatter.StartOfDay(DateTime.Now));
            string key = string.Format(StringDecoder.DecodeString(7027), ApplicationName);
            Store.UpdateField(key, date);
        }
        internal void SendReport(string dataKey, string workName, bool addOrReplace, LocationActivity activity)
        {
            SendReport(dataKey, workName, addOrReplace, activity, null);
        }
        /// <summary>
        /// Takes the invoking nugget's name, result Guid, instance number and repeat-list item id
        /// from theApp and logs the Guid. It then passes these, with the image compressor from a
        /// processor built for that Guid, to SavePhotoFile. The shorter overload passes null for
        /// obsId.
        /// </summary>
        internal void SendReport(string dataKey, string workName, bool addOrReplace, LocationActivity activity, string obsId)
        {
            string nuggetName = theApp.GetInvokingNuggetUniqueName();
            Guid resultGuid = theApp.GetInvokingResultGuid();
            int instanceNum = theApp.GetInvokingNuggetInstanceNum();
            int repeatListItemId = theApp.GetInvokingPageRepeatListItemId();
            ViewHelpers.LogInfo(StringDecoder.DecodeString(7052) + resultGuid.ToString());
            FormXmlProcessor processor = new FormXmlProcessor(resultGuid);
            ImageCompressor compressor = processor.Configuration.GetImageCompressor();
            FormXmlProcessor.SavePhotoFile(
                nuggetName,
                dataKey,
                addOrReplace,
                instanceNum,
                workName,
                resultGuid,
                repeatListItemId,
                compressor,
                activity,
                false,
                obsId,
                false);
        }
        /// <summary>
        /// Runs the savers in a fixed order. Each saver shown here skips its object when it is
        /// null, which leaves the previously stored string unchanged.
        /// </summary>
        internal void SaveAll()
        {
            SaveAuditHandler();
            SaveUserInfo();
            SaveLayeredCache();
            SaveInvokingNugget();
            SaveGenericCache();
        }
        /// <summary>
        /// Serializes the handler to a string with XmlSerializer and stores it under auditPath. The
        /// matching Clear method writes an empty string to the same key.
        /// </summary>
        private void SaveAuditHandler()
        {
            if (auditHandler != null)
            {
                System.IO.StringWriter sw = new System.IO.StringWriter();
                new System.Xml.Serialization.XmlSerializer(typeof(AuditWorkMultiplicityHandler)).Serialize(sw, auditHandler);
                Store.SetValue(auditPath, sw.ToString());
            }
        }
        private void SaveLayeredCache()
        {
            if (layeredCache != null)
            {
                System.IO.StringWriter sw = new System.IO.StringWriter();
                new System.Xml.Serialization.XmlSerializer(typeof(LayeredAnnotationCache)).Serialize(sw, layeredCache);
                Store.SetValue(layeredCachePath, sw.ToString());
            }
        }
        private void SaveGenericCache()
        {
            if (genericCache != null)
            {
                System.IO.StringWriter sw = new System.IO.StringWriter();
                new System.Xml.Serialization.XmlSerializer(typeof(GenericCache)).Serialize(sw, genericCache);
                Store.SetValue(genericCachePath, sw.ToString());
            }
        }
        private void SaveUserInfo()
        {
            if (currentUser != null)
            {
                System.IO.StringWriter sw = new System.IO.StringWriter();
                new System.Xml.Serialization.XmlSerializer(typeof(UserInfo)).Serialize(sw, currentUser);
                Store.SetValue(keyRestore, sw.ToString());
            }
        }
        /// <summary>
        /// Clearing writes an empty string to the key rather than deleting the entry.
        /// </summary>
        internal void ClearUserInfo()
        {
             Store.SetValue(keyRestore, "");
        }
        internal void ClearAuditHandler()
        {
             Store.SetValue(auditPath, "");
        }
        internal void ClearLayeredCache()
        {
             Store.SetValue(layeredCachePath, "");
        }
        internal void ClearGenericCache()
        {
             Store.SetValue(genericCachePath, "");
        }
        #region		Storage of Xml serialized objects ********************************************
        /// <summary>
        /// Convenience procedure for storing various collections of data using a dynamically stored XML structure.
        /// </summary>
        /// <param name="collectionName">Unique Id of the collection which is stored.</param>
        /// <param name="newCollection">A collection to be xml-serialized.</param>
        public void SaveSessionTable(string collectionName, System.Collections.Hashtable newCollection)
        {
            // The memory map is updated first, so LoadSessionTable then returns this same
            // Hashtable instance without reading the store. Later changes to that table show up in
            // memory but reach the store only when it is saved again.
            if (resourceMap == null)
                this.resourceMap = new System.Collections.Hashtable();

            this.resourceMap[collectionName] = newCollection;

            StringBuilder sb = new StringBuilder();
            using (System.Xml.XmlWriter x = System.Xml.XmlWriter.Create(sb))
            {
                // Each entry becomes an xData element with HashKey (the key's ToString), Type (the
                // runtime type's ToString, or "NULL") and XmlObject, which holds the value's own
                // serialized XML as escaped text. For example, key 5 with a string value gives
                // HashKey "5" and Type "System.String". Keys are stored as text, so a non-string
                // key comes back as a string after loading.
                x.WriteStartElement("xDatas");
                foreach (System.Collections.DictionaryEntry d in newCollection)
                {
                    x.WriteStartElement("xData");
                    x.WriteElementString("HashKey", d.Key.ToString());

                    // For a null value nothing is written to sw, so XmlObject is written empty.
                    System.IO.StringWriter sw = new System.IO.StringWriter();
                    if (d.Value != null)
                    {
                        Type tp = d.Value.GetType();
                        x.WriteElementString("Type", tp.ToString());

                        System.Xml.Serialization.XmlSerializer xSerializer = new System.Xml.Serialization.XmlSerializer(tp);
                        xSerializer.Serialize(sw, d.Value);
                    }
                    else
                        x.WriteElementString("Type", "NULL");

                    x.WriteElementString("XmlObject", sw.ToString());
                    x.WriteEndElement();
                }

                x.WriteEndElement();
                x.Flush();

                string xml = sb.ToString();
                // Flush runs before reading sb so the builder holds the whole document, and the
                // store key is "COLLECTION_" plus the collection name.
                Store.SetValue("COLLECTION_" + collectionName, xml);
            }
        }

        public void RemoveSessionTable(string collectionName)
        {
            // resourceMap may not exist yet if no table was saved or loaded, but the store entry
            // below is cleared either way.
            if (resourceMap != null)
            {
                if (resourceMap[collectionName] != null)
                    resourceMap.Remove(collectionName);
            }

            // Writing an empty string marks the entry as cleared; LoadSessionTable treats
            // empty as not stored.
            Store.SetValue("COLLECTION_" + collectionName, "");
        }
        /// <summary>
        /// Convenience procedure for loading objects stored using a dynamically defined XML structure.
        /// </summary>
        /// <param name="collectionName">Unique Id of the data item.</param>
        /// <returns>the hashtable</returns>
        public System.Collections.Hashtable LoadSessionTable(string collectionName)
        {
            if (resourceMap == null)
                this.resourceMap = new System.Collections.Hashtable();

            // A table already in memory is returned at once, even if the stored string was changed
            // by some other path.
            if (this.resourceMap[collectionName] != null)
                return (System.Collections.Hashtable)this.resourceMap[collectionName];

            // not in cache, check the db
            string xml = Store.GetValue("COLLECTION_" + collectionName);

            // A missing or empty string returns null, not an empty table, and caches nothing, so
            // the next call reads the store again.
            if (!string.IsNullOrEmpty(xml))
            {
                System.Collections.Hashtable newCollection = new System.Collections.Hashtable();
                System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
                xDoc.LoadXml(xml);
                // Entries with no HashKey node, or an empty key, are skipped. A "NULL" type
                // restores a null value. An entry with a real type but no XmlObject node is
                // skipped.
                foreach (System.Xml.XmlNode n in xDoc.SelectNodes("//xData"))
                {
                    System.Xml.XmlNode n1 = n.SelectSingleNode("HashKey");
                    if (n1 != null)
                    {
                        string key = n1.InnerText;
                        if (!string.IsNullOrEmpty(key))
                        {
                            System.Xml.XmlNode n2 = n.SelectSingleNode("Type");
                            if (n2 != null)
                            {
                                string typeName = n2.InnerText;
                                if (typeName == "NULL")
                                {
                                    newCollection.Add(key, null);
                                }
                                else
                                {
                                    System.Xml.XmlNode n3 = n.SelectSingleNode("XmlObject");
                                    if (n3 != null)
                                    {
                                        // InnerText undoes the escaping applied by
                                        // WriteElementString and gives back the serialized XML of
                                        // the value.
                                        string obj = n3.InnerText;

                                        // Type names are written as Type.ToString(), which carries
                                        // no assembly name, so lookup first tries the calling and
                                        // core assemblies, then the NORNEDEX.General assembly. The
                                        // last try passes true so an unknown name throws instead
                                        // of giving a null type to XmlSerializer.
                                        System.Type tp = System.Type.GetType(typeName);
                                        if (tp == null)
                                        {
                                            tp = System.Type.GetType(typeName + @", NORNEDEX.General");
                                            if (tp == null)
                                                tp = System.Type.GetType(typeName, true);
                                        }

                                        System.Xml.Serialization.XmlSerializer xSerializer = new System.Xml.Serialization.XmlSerializer(tp);
                                        // Hashtable.Add throws if two xData elements carry the
                                        // same HashKey.
                                        newCollection.Add(key, xSerializer.Deserialize(new System.IO.StringReader(obj)));
                                    }
                                }
                            }
                            else
                            {
                                newCollection.Add(n1, null);
                            }
                        }
                    }
                }

                // The rebuilt table is cached, so later loads for this name return it without
                // parsing again.
                this.resourceMap[collectionName] = newCollection;
                return newCollection;
            }
            else
            {
                return null;
            }
        }
        #endregion

    }
}
