/*
 * A named holiday within a cycle, either regular or optional.
 */
using System;

namespace MelneTix.Core.Attendance.Dto
{
    public enum HolidayType
    {
        Regular,
        Optional
    }
    public class HolidayDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid CycleId { get; set; }
        public CycleDto Cycle { get; set; }
        public DateTime Date { get; set; }
        public HolidayType Type { get; set; }

        public override string ToString()
        {
            // Returns the name followed by the day, the short month name and the year in
            // parentheses. The month name follows the current culture.
            return $"{Name} ({Date.ToString("dd MMM yyyy")})";
        }
    }
}
