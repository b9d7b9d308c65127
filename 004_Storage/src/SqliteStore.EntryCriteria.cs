/*
 * Stores and reads per-process version numbers in the viveprjvers table through the store's
 * connection. It also defines EntryCriteria, which turns an element's attributes into a validity
 * window and a text summary. SaveEntry deletes before inserting, so each call leaves that process
 * id with the single row it just wrote, and GetValue reads the number back. EntryCriteria measures
 * its dates from the current local day, so the same element gives different windows on different
 * days.
 */
using System.Data; using Mono.Data.Sqlite; using System.Xml;

using UtilitiesMD;

#nullable enable

namespace Storage
{
    public partial class SqliteStore
    : System.IDisposable,
    IQueryCache
    {
        public void SaveEntry(System.Guid processId, int versionId)
        {
            // Any row already stored for the process id is removed first, so one row is kept per
            // process id.
            using (var deleteCommand = new SqliteCommand("delete from [viveprjvers] where [procid] = @cd21b4c497c54e9c899054ffc829bcfd", connection))
            {
                AddGuidParameter(deleteCommand, "cd21b4c497c54e9c899054ffc829bcfd", processId);
                deleteCommand.Prepare();
                deleteCommand.ExecuteNonQuery();
            }
            // Named parameters are bound to the same placeholder names used in the SQL text, and
            // the delete and the insert share the process id placeholder.
            using (var command = new SqliteCommand("insert into [viveprjvers]([procid],[vertranid]) values ( @cd21b4c497c54e9c899054ffc829bcfd, @ccc8a19441234eed84678de870048b75 )", connection))
            {
                AddGuidParameter(command, "cd21b4c497c54e9c899054ffc829bcfd", processId);
                AddInt32Parameter(command, "ccc8a19441234eed84678de870048b75", versionId);
                command.Prepare();
                var rowsAffected = command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Reads the vertranid stored for the process id through ReadCommandInt, passing -1 along
        /// with the command.
        /// </summary>
        public int GetValue(System.Guid processId)
        {
            using (var command = new SqliteCommand("select vertranid from viveprjvers where procid = @cd21b4c497c54e9c899054ffc829bcfd", connection))
            {
                AddGuidParameter(command, "cd21b4c497c54e9c899054ffc829bcfd", processId);
                command.Prepare();
                var result = ReadCommandInt(command, -1);
                return result;
            }
        }
        public class EntryCriteria
        {
            private string summary;
            private System.DateTime validFrom = System.DateTime.MaxValue;

            private System.DateTime validTo = System.DateTime.MinValue;

            /// <summary>
            /// The dates start inverted, with ValidFrom at MaxValue and ValidTo at MinValue, and
            /// change only when the matching attribute is present. An element without those
            /// attributes, or a null element, leaves that inverted pair and an empty Summary.
            /// </summary>
            public EntryCriteria(XmlElement element, int id)
            {
                validFrom = System.DateTime.MaxValue;
                validTo = System.DateTime.MinValue;
                summary = "";
                if (null != element)
                {
                    // The id is used only in the summary text; it does not affect either date.
                    if (element.XmlAttributeExists("d49cfa82bc818c9ea59fc276606943b96", false))
                    {
                        if (!string.IsNullOrEmpty(summary))
                        {
                            summary += "; ";
                        }
                        summary = (summary + "Skipping one scene at id ") + id.ToString() + " because section deleted"; ;
                    }
                    var validFromText = element.XmlAttributeValue("dam", "");
                    var validToText = element.XmlAttributeValue("cbm", "");
                    if (!string.IsNullOrEmpty(validFromText))
                    {
                        if (!string.IsNullOrEmpty(summary))
                        {
                            summary += "; ";
                        }
                        summary += "Skipping one scene ";
                        // ValidFrom is the start of today's local date, shifted by the attribute
                        // text through DateFormatter.Offset.
                        validFrom = DateFormatter.Offset(DateFormatter.StartOfDay(System.DateTime.Now), validFromText);
                    }
                    if (!string.IsNullOrEmpty(validToText))
                    {
                        if (!string.IsNullOrEmpty(summary))
                        {
                            summary += "; ";
                        }
                        summary += "Update skipped section ";
                        // ValidTo is measured from the end of today rather than its start.
                        validTo = DateFormatter.Offset(DateFormatter.EndOfDay(System.DateTime.Now), validToText);
                    }
                    if (!string.IsNullOrEmpty(summary))
                    {
                        // For id 7 with the deletion marker and a dam attribute, Summary becomes
                        // "Problem accessing a section with id=Skipping one scene at id 7 because
                        // section deleted; Skipping one scene ", with the trailing space kept.
                        summary = "Problem accessing a section with id=" + summary;
                    }
                }
            }

            public string Summary { get => summary; set => summary = value; }
            public System.DateTime ValidFrom { get => validFrom; set => validFrom = value; }
            public System.DateTime ValidTo { get => validTo; set => validTo = value; }
        }
    }
}
