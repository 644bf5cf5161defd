using System;

namespace Common.Utils
{
    public static class DateUtils
    {
        /// <summary>
        /// The date that lies the given number of working days (Monday to Friday) after start;
        /// a negative number counts back.
        /// </summary>
        public static DateTime AddWeekdays(DateTime start, int days)
        {
            int step = days < 0 ? -1 : 1;
            DateTime date = start;
            for (int left = Math.Abs(days); left > 0;)
            {
                date = date.AddDays(step);
                if (date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday)
                {
                    left--;
                }
            }
            return date;
        }
    }
}
