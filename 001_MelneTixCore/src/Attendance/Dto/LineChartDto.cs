/*
 * Data for a line chart of check-ins and check-outs on one date. Times holds the labels, and
 * InCount and OutCount hold the counts at the same index. The constructor starts all three lists
 * empty.
 */
using System;
using System.Collections.Generic;

namespace MelneTix.Core.Attendance.Dto
{
    public class LineChartDto
    {
        public string Date { get; set; }
        public List<string> Times { get; set; }
        public List<int> InCount { get; set; }
        public List<int> OutCount { get; set; }
        public Guid? OrganizationId { get; set; }
        public LineChartDto()
        {
            Times = new List<string>();
            InCount = new List<int>();
            OutCount = new List<int>();
        }
    }
}
