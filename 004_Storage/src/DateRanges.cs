using System;
using nornedex.General.Utilities;

namespace Storage
{
    /// <summary>
    /// Day bounds and dates given as text against a base date, for the date filters of searches
    /// and entry criteria.
    /// </summary>
    public class DateRanges
    {
        public static DateTime StartOfDay(DateTime date)
        {
            return date.Date;
        }

        public static DateTime EndOfDay(DateTime date)
        {
            return date.Date.AddDays(1).AddTicks(-1);
        }

        /// <summary>
        /// A whole number counts days from the base, e.g. "-7" is a week before it. Other text is
        /// read as a date; a date without a time of day takes the base's time, so an end date
        /// based on the end of today covers its whole day.
        /// </summary>
        public static DateTime Offset(DateTime baseDate, string text)
        {
            int days;
            if (int.TryParse(text, out days))
            {
                return baseDate.AddDays(days);
            }
            DateTime date = Misc.ParseDate(text);
            return date.TimeOfDay == TimeSpan.Zero ? date.Date + baseDate.TimeOfDay : date;
        }
    }
}
