using System;

namespace Calnetro.Core.Core
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Marks the value as UTC without shifting it.
        /// </summary>
        public static DateTime ToUTCKind(this DateTime date)
        {
            return DateTime.SpecifyKind(date, DateTimeKind.Utc);
        }

        /// <summary>
        /// Local time of the value (a UTC value is converted) with an unspecified kind, so it is
        /// sent as it reads.
        /// </summary>
        public static DateTime ToLocalUnSpecified(this DateTime date)
        {
            var local = date.Kind == DateTimeKind.Utc ? date.ToLocalTime() : date;
            return DateTime.SpecifyKind(local, DateTimeKind.Unspecified);
        }

        public static DateTime StartOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1, 0, 0, 0, date.Kind);
        }

        public static DateTime EndOfMonth(this DateTime date)
        {
            return date.StartOfMonth().AddMonths(1).AddTicks(-1);
        }
    }
}
