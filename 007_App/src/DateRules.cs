/*
 * Decides whether something tied to an owner and a field key is allowed for the current period. A
 * stored status setting can settle the answer at once. Otherwise the answer comes from comparing
 * week, month or year indices of a start date, an optional end date and now. The unit comes from
 * an interval field. The start date is stepped forward by the interval until it reaches the
 * current period, falls within the end date's period, or passes now.
 */
using System;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using Storage;

namespace App
{
    public class DateRules
    {
        public DateRules()
        {
        }

        public static bool IsAllowed(int ownerId, 
            string fieldKey,
            DateTime date, bool skipStatus,
            int intervalFieldId, int intervalCount,
            string endDateText)
        {
            // fieldKey must contain a colon, or indexing keyParts[1] throws; only the text after
            // the first colon is used.
            var keyParts = fieldKey.Split(':');
            var key = keyParts[1];
            if (!skipStatus)
            {
                // A missing setting yields -1, which is handled like 594804 and 594806: all three
                // go on to the date checks.
                var status =
                    ConfiguredApplication.Instance.Store.GetSettingInt(ownerId,
                        key + StringDecoder.DecodeString(62385), -1);
                // Status 594805 refuses at once, and any unlisted status allows at once.
                if (status == 594804 || status == -1)
                {
                }
                else if (status == 594805)
                    return false;
                else if (status == 594806)
                {
                }
                else return true;
            }

            // With no interval field the unit is empty, so none of the unit branches below match.
            var unit = intervalFieldId > 0
                ? ConfiguredApplication.Instance.Store.GetItemValue(intervalFieldId, StringDecoder.DecodeString(62404))
                : "";
            // Two unit values are folded into a single unit by scaling the count, so a count of 2
            // becomes 12 or 6.
            if (unit == StringDecoder.DecodeString(62423))
            {
                unit = StringDecoder.DecodeString(62428);
                intervalCount *= 6;
            }
            else if (unit == StringDecoder.DecodeString(62431))
            {
                unit = StringDecoder.DecodeString(62428);
                intervalCount *= 3;
            }

            // With no start date, only the end date is checked, and a missing end date allows. A
            // refusal comes only when the end date's period lies after the current one.
            if (DateFormatter.IsUnset(date))
            {
                if (string.IsNullOrEmpty(endDateText)) return true;
                var endDate = Misc.ParseDate(endDateText);

                if (unit == StringDecoder.DecodeString(62434))
                {
                    if (DateFormatter.WeekIndex(endDate, DayOfWeek.Monday) >
                        DateFormatter.WeekIndex(DateTime.Now, DayOfWeek.Monday))
                        return false;
                }
                else if (unit == StringDecoder.DecodeString(62428))
                {
                    if (DateFormatter.MonthIndex(endDate) > DateFormatter.MonthIndex(DateTime.Now))
                        return false;
                }
                else if (unit == StringDecoder.DecodeString(62437))
                {
                    if (DateFormatter.YearIndex(endDate) >
                        DateFormatter.YearIndex(DateTime.Now))
                        return false;
                }

                return true;
            }

            // A start date in the current period or later refuses before any stepping.
            if (unit == StringDecoder.DecodeString(62434))
            {
                if (DateFormatter.WeekIndex(date, DayOfWeek.Monday) >=
                    DateFormatter.WeekIndex(DateTime.Now, DayOfWeek.Monday))
                    return false;
            }
            else if (unit == StringDecoder.DecodeString(62428))
            {
                if (DateFormatter.MonthIndex(date) >= DateFormatter.MonthIndex(DateTime.Now))
                    return false;
            }
            else if (unit == StringDecoder.DecodeString(62437))
            {
                if (DateFormatter.YearIndex(date) >= DateFormatter.YearIndex(DateTime.Now))
                    return false;
            }

            // MinValue marks "no end date", so the end-date test in the loop is skipped.
            var lastDate = !string.IsNullOrEmpty(endDateText)
                ? Misc.ParseDate(endDateText)
                : DateTime.MinValue;
            // For example, with month indices 10 for the date and 14 for now, no end date, and a
            // step that advances three indices, the loop checks 10, then 13, then 16 and returns
            // false.
            for (var i = 0; i < 1000; i++)
            {
                if (unit == StringDecoder.DecodeString(62434))
                {
                    if (DateFormatter.WeekIndex(date, DayOfWeek.Monday) ==
                        DateFormatter.WeekIndex(DateTime.Now, DayOfWeek.Monday)) return true;
                    if (lastDate != DateTime.MinValue)
                        if (DateFormatter.WeekIndex(date, DayOfWeek.Monday) <=
                            DateFormatter.WeekIndex(lastDate, DayOfWeek.Monday))
                            return true;
                    if (DateFormatter.WeekIndex(date, DayOfWeek.Monday) >
                        DateFormatter.WeekIndex(DateTime.Now, DayOfWeek.Monday)) return false;
                }
                else if (unit == StringDecoder.DecodeString(62428))
                {
                    if (DateFormatter.MonthIndex(date) ==
                        DateFormatter.MonthIndex(DateTime.Now)) return true;
                    if (lastDate != DateTime.MinValue)
                        if (DateFormatter.MonthIndex(date) <= DateFormatter.MonthIndex(lastDate))
                            return true;
                    if (DateFormatter.MonthIndex(date) >
                        DateFormatter.MonthIndex(DateTime.Now)) return false;
                }
                else if (unit == StringDecoder.DecodeString(62437))
                {
                    if (DateFormatter.YearIndex(date) ==
                        DateFormatter.YearIndex(DateTime.Now)) return true;
                    if (lastDate != DateTime.MinValue)
                        if (DateFormatter.YearIndex(date) <= DateFormatter.YearIndex(lastDate))
                            return true;
                    if (DateFormatter.YearIndex(date) >
                        DateFormatter.YearIndex(DateTime.Now)) return false;
                }

                // The interval text is the count followed by the unit text.
                date = DateFormatter.AddInterval(date,
                    intervalCount + unit);
            }

            // Reached after 1000 steps without a decision, or when the unit matched no branch, so
            // the loop only kept stepping.
            return true;
        }
    }
}
