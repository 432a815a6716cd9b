/*
 * Turns a stored timestamp into a relative phrase such as "about 2 days ago". It first treats the
 * value as UTC, then measures the gap to local now and picks the first bucket the gap fits.
 */
using System;
using System.Globalization;

using MvvmCross.Converters;
namespace MelneTix.Droid.Converters {
    public class TimeAgoValueConverter : MvxValueConverter<DateTime, String> {
        protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo cultureInfo) {
            var result = string.Empty;
            // SpecifyKind relabels the value as UTC without shifting it, so even a Local-kind
            // input is read as UTC before conversion to local time.
            var theTime = DateTime.SpecifyKind(value, DateTimeKind.Utc);

            DateTime givenTime = theTime.ToLocalTime();
            TimeSpan difference = (DateTime.Now).Subtract(givenTime);

            // A gap of a minute or less reports its Seconds component; a future timestamp gives a
            // negative gap and also lands here.
            if(difference <= TimeSpan.FromSeconds(60)) {
                result = string.Format("{0} seconds ago", difference.Seconds);
            }
            else if(difference <= TimeSpan.FromMinutes(60)) {
                result = difference.Minutes > 1 ? string.Format("about {0} minutes ago", difference.Minutes) : "about a minute ago";
            }
            else if(difference <= TimeSpan.FromHours(24)) {
                result = difference.Hours > 1 ? string.Format("about {0} hours ago", difference.Hours) : "about an hour ago";
            }
            else if(difference <= TimeSpan.FromDays(30)) {
                // Only a Days count above 1 is printed; a gap between 24 and 48 hours reads as
                // "yesterday".
                result = difference.Days > 1 ? string.Format("about {0} days ago", difference.Days) : "yesterday";
            }
            else if(difference <= TimeSpan.FromDays(365)) {
                result = difference.Days > 30 ? string.Format("about {0} months ago", difference.Days / 30) : "about a month ago";
            }
            else {
                // Months and years count whole 30-day and 365-day blocks, e.g. 800 days gives 800
                // / 365 = 2, "about 2 years ago".
                result = difference.Days > 365 ? string.Format("about {0} years ago", difference.Days / 365) : "about a year ago";
            }

            return result;
        }
    }
}
