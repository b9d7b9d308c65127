/*
 * Holds one list row's ids, Guid keys, timestamp, active flag and order, and turns them into
 * display text for placeholder tokens. The name and detail properties ask the application's store
 * for a record name, using the integer id and falling back to the Guid key only when the id is -1.
 * ResolveToken maps a token to one of those names, a formatted time, the current user or a store
 * value named by the text after a prefix. ResolveTemplate first asks the store which field a
 * template stands for and then returns the same kinds of values. Every lookup goes through the
 * ConfiguredApplication singleton, so it must be set up before these getters run.
 */
using System;
using nornedex.General.DataTransfer;
using nornedex.General.Forms;
using nornedex.General.Utilities;

namespace App
{
    public class ListItemRecord
    {
        public ListItemRecord ()
        {
        }

        /// <summary>
        /// Never initialised, so a new record holds 0 here, not -1; PrimaryName and PrimaryDetail
        /// then look up record 0 until SourceId is set to -1.
        /// </summary>
        int sourceId;
        public int SourceId
        {
            get
            {
                return sourceId;
            }
            set
            {
                sourceId = value;
            }
        }

        /// <summary>
        /// Like sourceId it starts at 0, so SecondaryId must be set to -1 before SecondaryName and
        /// SecondaryDetail use secondaryKey.
        /// </summary>
        int secondaryId;
        public int SecondaryId
        {
            get
            {
                return secondaryId;
            }
            set
            {
                secondaryId = value;
            }
        }

        DateTime timestamp;
        public DateTime Timestamp
        {
            get
            {
                return timestamp;
            }
            set
            {
                timestamp = value;
            }
        }

        Guid primaryKey;
        public Guid PrimaryKey
        {
            get
            {
                return primaryKey;
            }
            set
            {
                primaryKey = value;
            }
        }

        Guid secondaryKey;
        public Guid SecondaryKey
        {
            get
            {
                return secondaryKey;
            }
            set
            {
                secondaryKey = value;
            }
        }

        bool isActive;
        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                isActive = value;
            }
        }



        int ordinal;
        public int Ordinal
        {
            get
            {
                return ordinal;
            }
            set
            {
                ordinal = value;
            }
        }

        /// <summary>
        /// Reads the store on every call, with nothing cached; only -1 switches the lookup to
        /// primaryKey, e.g. SourceId 7 looks up record 7 whatever PrimaryKey holds.
        /// </summary>
        public string PrimaryName
        {
            get
            {
                if (sourceId != -1)
                {
                    return ConfiguredApplication.Instance.Store.GetRecordName (sourceId);
                }
                return ConfiguredApplication.Instance.Store.GetRecordName (primaryKey);
            }
        }

        public string SecondaryName
        {
            get
            {
                if (secondaryId != -1)
                {
                    return ConfiguredApplication.Instance.Store.GetRecordName (secondaryId);
                }
                return ConfiguredApplication.Instance.Store.GetRecordName (secondaryKey);
            }
        }

        /// <summary>
        /// Reads the id through the SecondaryId property, which returns the same field, so this
        /// gives the same text as SecondaryName.
        /// </summary>
        public string SecondaryDetail
        {
            get
            {
                if (secondaryId != -1)
                {
                    return ConfiguredApplication.Instance.Store.GetRecordName (SecondaryId);
                }
                return ConfiguredApplication.Instance.Store.GetRecordName (secondaryKey);
            }
        }

        /// <summary>
        /// Same lookup as PrimaryName; the table token reads this one while the guid token reads
        /// PrimaryName.
        /// </summary>
        public string PrimaryDetail
        {
            get
            {
                if (sourceId != -1)
                {
                    return ConfiguredApplication.Instance.Store.GetRecordName (SourceId);
                }
                return ConfiguredApplication.Instance.Store.GetRecordName (primaryKey);
            }
        }

        // The stored row carries only the ids, keys, time, state and order above. What a form
        // adds around its record (the lists its pickers fill from, the dialog range, the upload
        // folders, whether rebuilding keeps attributes) has no column there and nothing sets it,
        // so the ids read -1 (none), the folders empty and Options false.

        /// <summary>The list the form's pickers fill from; -1 for none.</summary>
        public int ListId { get; set; } = -1;

        /// <summary>The list of conditions the form's pickers filter by; -1 for none.</summary>
        public int ConditionListId { get; set; } = -1;

        /// <summary>The list a field takes when its element names none; -1 for none.</summary>
        public int DefaultListId { get; set; } = -1;

        /// <summary>Whether the page is rebuilt keeping the attributes of its old element.</summary>
        public bool Options { get; set; }

        /// <summary>First and last index a dialog of the form offers; -1 for no bound.</summary>
        public int StartIndex { get; set; } = -1;

        public int EndIndex { get; set; } = -1;

        /// <summary>Folder and subfolder uploads of the form go to, under the app's title.</summary>
        public string Folder { get; set; } = "";

        public string SubFolder { get; set; } = "";


        /// <summary>
        /// The fixed names are matched against the lowercased token, so Updated, UPDATED and
        /// updated all format Timestamp; a null token throws on ToLower before any case is tried.
        /// </summary>
        public string ResolveToken (string token)
        {
            switch (token.ToLower ())
            {
                case "guid":
                    return PrimaryName;
                case "login":
                // A second spelling for the login token, compared against the lowercased token, so
                // it matches only if the decoded text is itself lowercase.
                case string loginAlias when loginAlias == StringDecoder.DecodeString (138308):
                    return SecondaryName;
                case "tableid":
                    return SecondaryDetail;
                case "table":
                    return PrimaryDetail;
                case "updated":
                    return Misc.FormatDateTime (Timestamp);
                // Reads the clock at call time; utcnow and utcloading both pass DateTime.Now to
                // the UTC formatter and so give the same kind of text.
                case "now":
                    return Misc.FormatDateTime (DateTime.Now);
                case "utcnow":
                    return Misc.FormatUtcDateTime (DateTime.Now);
                case "utcupdated":
                    return Misc.FormatUtcDateTime (Timestamp);
                case "utcloading":
                    return Misc.FormatUtcDateTime (DateTime.Now);
                case "user":
                    return ConfiguredApplication.Instance.CurrentUser.Username;
            }

            // The prefix checks use the original token, so lowercase parentguid falls through.
            // ParentGUIDAmount reads Amount from record SecondaryId; a bare ParentGUID leaves an
            // empty suffix and drops to the next checks.
            if (token.StartsWith ("ParentGUID"))
            {
                var refGuidValue = token.Substring ("ParentGUID".Length);
                if (!string.IsNullOrEmpty (refGuidValue))
                {
					return ConfiguredApplication.Instance.Store.GetRecordValue (SecondaryId, refGuidValue);
                }
            }

            // Same pattern keyed by SourceId: ChildGUIDStatus reads Status from record SourceId.
            if (token.StartsWith ("ChildGUID"))
            {
                var refGuidValue = token.Substring ("ChildGUID".Length);
                if (!string.IsNullOrEmpty (refGuidValue))
                {
					return ConfiguredApplication.Instance.Store.GetRecordValue (SourceId, refGuidValue);
                }
            }

            // The suffix names a setting read for the current user's id, e.g. GUID_USERTheme reads
            // Theme.
            if (token.StartsWith ("GUID_USER"))
            {
                var userName = token.Substring ("GUID_USER".Length);
                if (!string.IsNullOrEmpty (userName))
                {
					return ConfiguredApplication.Instance.Store.GetSetting (ConfiguredApplication.Instance.CurrentUser.UserId, userName);
                }
            }

            // Unknown tokens and bare prefixes give an empty string, not null.
            return "";
        }

        /// <summary>
        /// The store maps the template to a field name under the AppContactsTableId key; matching
        /// is exact and case-sensitive, and any name not listed leaves the result null.
        /// </summary>
        public string ResolveTemplate(string template)
        {
            var ct = ConfiguredApplication.Instance.Store.GetValue ("AppContactsTableId", template);

            string str = null;
            switch (ct)
            {
                case "GUID":
                    str = PrimaryName;
                    break;
                case "Login":
                    str = SecondaryName;
                    break;
                case "Updated":
                    str =  Misc.FormatDateTime (Timestamp);
                    break;
                case "UTCUpdated":
                    str = Misc.FormatUtcDateTime (Timestamp);
                    break;
                case "TableId":
                    str = SecondaryDetail;
                    break;
                case "Table":
                    str = PrimaryDetail;
                    break;
                case "User":
                    str = ConfiguredApplication.Instance.CurrentUser.Username;
                    break;
            }

            return str;
        }
    }
}
