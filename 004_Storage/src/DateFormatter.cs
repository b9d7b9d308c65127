using System;
using System.Globalization;
using nornedex.General.Utilities;

namespace Storage
{
    /// <summary>
    /// Day, week, month and year bounds, and dates given as text against a base date: for the date
    /// filters of searches and entry criteria, and the app's recurrence rules.
    /// </summary>
    public class DateFormatter
    {
        public static DateTime StartOfDay(DateTime date)
        {
            return date.Date;
        }

        public static DateTime EndOfDay(DateTime date)
        {
            return date.Date.AddDays(1).AddTicks(-1);
        }

        public static DateTime StartOfWeek(DateTime date, DayOfWeek firstDay)
        {
            return date.Date.AddDays(-(((int)date.DayOfWeek - (int)firstDay + 7) % 7));
        }

        /// <summary>
        /// Counts weeks, months and years from a fixed start, so two dates fall in the same period
        /// when their indexes are equal and a later period has a higher index.
        /// </summary>
        public static int WeekIndex(DateTime date, DayOfWeek firstDay)
        {
            return (int)(StartOfWeek(date, firstDay) - DateTime.MinValue).TotalDays / 7;
        }

        public static int MonthIndex(DateTime date)
        {
            return date.Year * 12 + date.Month - 1;
        }

        public static int YearIndex(DateTime date)
        {
            return date.Year;
        }

        /// <summary>
        /// A date that was never set.
        /// </summary>
        public static bool IsUnset(DateTime date)
        {
            return date == DateTime.MinValue;
        }

        /// <summary>
        /// Adds a count of days, weeks, months or years given as text, e.g. "6m" or "2 weeks": the
        /// leading number is the count and the first letter of the rest names the unit.
        /// </summary>
        public static DateTime AddInterval(DateTime date, string interval)
        {
            string text = interval.Trim();
            int length = 0;
            while (length < text.Length && (char.IsDigit(text[length]) || (length == 0 && text[0] == '-')))
            {
                length++;
            }
            int count = int.Parse(text.Substring(0, length));
            string unit = text.Substring(length).Trim().ToLowerInvariant();
            switch (unit.Length > 0 ? unit[0] : 'd')
            {
                case 'w':
                    return date.AddDays(7 * count);
                case 'm':
                    return date.AddMonths(count);
                case 'y':
                    return date.AddYears(count);
                default:
                    return date.AddDays(count);
            }
        }

        /// <summary>
        /// A date read from text as a day index (days from the same fixed start as WeekIndex).
        /// </summary>
        public static int ParseDate(string text)
        {
            return (int)(Misc.ParseDate(text).Date - DateTime.MinValue).TotalDays;
        }

        /// <summary>
        /// The date and time as ISO 8601 text, e.g. 2024-03-01T00:00:00.
        /// </summary>
        public static string ConvertDateTimeStringToISO8601(DateTime date)
        {
            return date.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        // Times of day picked in the forms are indexed by their minute of the day: "08:30" is 510.

        public static int ToIndex(string time)
        {
            return (int)TimeSpan.Parse(time, CultureInfo.InvariantCulture).TotalMinutes;
        }

        /// <summary>
        /// Minutes as clock text by 003's NumberText rule, hours not wrapped at a day (1500 is
        /// "25:00"), as a time span shows them; a missing time (below 0) is "".
        /// </summary>
        public static string Format(int minutes)
        {
            return minutes < 0 ? "" : (minutes / 60).ToString("00", CultureInfo.InvariantCulture) + ":" + (minutes % 60).ToString("00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The time of day in hours, e.g. 8.5 for 08:30; 0 for no time (-1).
        /// </summary>
        public static decimal ToDecimal(int minuteOfDay)
        {
            return minuteOfDay < 0 ? 0m : minuteOfDay / 60m;
        }

        /// <summary>
        /// A running time given in seconds, as hours, minutes and seconds: 3725 is "1:02:05".
        /// </summary>
        public static string cf3e3ca3c6d000ee36be196cb249b06d2(int seconds)
        {
            TimeSpan elapsed = TimeSpan.FromSeconds(seconds);
            return ((int)elapsed.TotalHours).ToString(CultureInfo.InvariantCulture) + elapsed.ToString(@"\:mm\:ss", CultureInfo.InvariantCulture);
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
