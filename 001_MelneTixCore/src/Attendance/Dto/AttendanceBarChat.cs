/*
 * Holds the data shapes for attendance charts. These are a per-day headcount snapshot whose Date
 * defaults to today's date as text, and a bar-chart series of day labels and values with its
 * average, peak and lowest figures. The last is the search that asks for one chart type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MelneTix.Core.Attendance.Dto
{
    public class Attendance
    {
        public int TotalUsers { get; set; }
        public int InUsers { get; set; }
        public int AbsentUsers { get; set; }
        public int LateUsers { get; set; }

        public string Date { get; set; }

        public Attendance()
        {
            // The invariant culture keeps the "/" separator and the Gregorian calendar whatever the
            // device's culture.
            Date = DateTime.Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }
    }

    public class AttendanceBarChat {

        public List<string> Days { get; set; }
        public List<double> Attandance { get; set; }

        public decimal AvgAttendance { get; set; }
        public string MaxAttendanceDay { get; set; }
        public decimal MaxAttendancePercentage { get; set; }
        public string LowestAttendanceDay { get; set; }
        public decimal LowestAttendancePercentage { get; set; }

        public BarChartType Type { get; set; }

        /// <summary>
        /// Both lists start empty, so callers can Add to them at once. Only the code that fills
        /// them keeps them in step.
        /// </summary>
        public AttendanceBarChat()
        {
            Days = new List<string>();
            Attandance = new List<double>();
        }
    }

    public class BarChartSearchResultDto
    {
        public Guid? OrganizationId { get; set; }
        public BarChartType Type { get; set; }
        public string SearchDate { get; set; }
    }
}
