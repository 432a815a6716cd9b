/*
 * Holds a user's attendance summary and derives display strings from it. The raw values serialize
 * to JSON. Each Display property is JsonIgnore, so it is computed when read and is never written
 * or parsed. Any missing value renders as "NA".
 */
using Newtonsoft.Json;
using System;

namespace MelneTix.Core.Attendance.Dto
{
    public enum BarChartType
    {
        Days,
        Months
    }
    public class AttendanceSummaryDto
    {
        public DateTime? LastCheckIn { get; set; }
        public DateTime? LastCheckOut { get; set; }
        public int AverageInTime { get; set; }
        public int AverageOutTime { get; set; }
        public int AverageWorkingTime { get; set; }
        public double? TotalRegularizationRequests { get; set; }
        public double? RemainingRegularizationRequests { get; set; }
        public DateTime InTime { get; set; }
        public DateTime OutTime { get; set; }
        [JsonIgnore]
        public string DisplayLastCheckInTime
        {
            get
            {
                // ToLocalTime treats a DateTime of Unspecified kind as UTC. For example, 14:30 UTC
                // in a UTC+5:30 zone shows as 08:00 PM. The month name and the AM/PM marker follow
                // the current culture.
                if (LastCheckIn.HasValue)
                    return LastCheckIn.Value.ToLocalTime().ToString("dd MMM yyyy hh:mm tt");
                else
                    return "NA";
            }
        }
        [JsonIgnore]
        public string DisplayLastCheckOutTime
        {
            get
            {
                if (LastCheckOut.HasValue)
                    return LastCheckOut.Value.ToLocalTime().ToString("dd MMM yyyy hh:mm tt");
                else
                    return "NA";
            }
        }
        [JsonIgnore]
        public string DisplayAvgWorkingTime
        {
            get
            {
                // The value is read as seconds: 30600 shows 08:30. The hh format shows only the
                // hours part of the day, so 90000 seconds (25 hours) shows 01:00.
                if (AverageWorkingTime == 0)
                    return "NA";
                return TimeSpan.FromSeconds(AverageWorkingTime).ToString(@"hh\:mm");
            }
        }
        [JsonIgnore]
        public string DisplayInTime
        {
            get
            {
                // InTime and OutTime are not nullable like LastCheckIn, so default(DateTime) is
                // the value that stands for unset.
                if (InTime == default(DateTime))
                    return "NA";
                return InTime.ToLocalTime().ToString("hh:mm tt");
            }
        }
        [JsonIgnore]
        public string DisplayOutTime
        {
            get
            {
                if (OutTime == default(DateTime))
                    return "NA";
                return OutTime.ToLocalTime().ToString("hh:mm tt");
            }
        }
    }
}
