/*
 * Counts a transfer run's added, updated and deleted records, pauses and retries. The start time
 * is stamped at construction and the end time by MarkEnded. Merge folds in another run's counters,
 * and BuildReport turns the totals into labelled text.
 */
using System;
using System.Text;

using Android.Content.Res;

using nornedex.General;

namespace Transfers
{
	public  class TransferStatistics
    {
		/// <summary>
		/// These ids are passed to Resources.GetString to fetch the report labels.
		/// </summary>
		const int StartTimeLabel = 2131427362;
		const int EndTimeLabel = 2131427339;
		const int AddedLabel = 2131427352;
		const int DeletedLabel = 2131427376;
		const int UpdatedLabel = 2131427337;
		
		int added = 0;
		int deleted = 0;
		int updated = 0;
		int retries = 0;
		int pauses = 0;
		/// <summary>
		/// ended keeps its default value until MarkEnded is called.
		/// </summary>
		DateTime started;
		DateTime ended;
		
		public TransferStatistics()
        {
			started = DateTime.Now;
		}
		
		public void MarkEnded()
        {
			ended = DateTime.Now;
		}
		/// <summary>
		/// The outcome is matched against three strings from the table. Any other value changes no
		/// counter.
		/// </summary>
		public void RecordOutcome(String outcome)
        {
			if (outcome == StringTable.ReadString(624))
				added ++;
			else if (outcome == StringTable.ReadString(627))
				updated ++;
			else if (outcome == StringTable.ReadString(630))
				deleted ++;
		}
		public void RecordPause()
        {
			pauses ++;
		}
		
		public void RecordRetry()
        {
			retries ++;
		}
		
		/// <summary>
		/// Only the counters are added. The other run's start and end times are ignored.
		/// </summary>
		public void Merge(TransferStatistics other)
        {
			added += other.added;
			deleted += other.deleted;
			updated += other.updated;
			retries += other.retries;
			pauses += other.pauses;
		}
		
		/// <summary>
		/// Retries and pauses are not counted here.
		/// </summary>
		public Int32 TotalOutcomes
		{
			get
			{
				return added + deleted + updated;
			}
		}
		
		/// <summary>
		/// With null resources this returns an empty string. Retries are never written, and each
		/// entry ends with the same table string at offset 633.
		/// </summary>
		public String BuildReport(Resources resources)
        {
			StringBuilder report = new StringBuilder();
			if (resources != null)
			{
report.Append(resources.GetString(StartTimeLabel) + nornedex.General.Utilities.Misc.FormatDateTime(started) + StringTable.ReadString(633));
			report.Append(resources.GetString(EndTimeLabel) + nornedex.General.Utilities.Misc.FormatDateTime(ended) + StringTable.ReadString(633));
			report.Append(resources.GetString(AddedLabel) + added.ToString() + StringTable.ReadString(633));
			report.Append(resources.GetString(DeletedLabel) + deleted.ToString() + StringTable.ReadString(633));
			report.Append(resources.GetString(UpdatedLabel) + updated.ToString() + StringTable.ReadString(633));
			
			report.Append(StringTable.ReadString(636) + pauses.ToString() + StringTable.ReadString(633));
			}
			string result = report.ToString();
			return result;
		}
	}
}
