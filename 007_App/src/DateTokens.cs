using System;

namespace App
{
    /// <summary>
    /// The date values that templates expand: the start of today as the reference stamp, and
    /// today's date and the current time as texts.
    /// </summary>
    public static class DateTokens
    {
        public static DateTime ReferenceDate
        {
            get
            {
                return DateTime.Today;
            }
        }

        public static string PrimaryText
        {
            get
            {
                return DateTime.Now.ToShortDateString();
            }
        }

        public static string SecondaryText
        {
            get
            {
                return DateTime.Now.ToShortTimeString();
            }
        }
    }
}
