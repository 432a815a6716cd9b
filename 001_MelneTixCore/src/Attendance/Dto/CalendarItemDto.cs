/*
 * One dated calendar entry with a name and a type that tells holidays, optional leaves and events
 * apart.
 */
using System;

namespace MelneTix.Core.Attendance.Dto
{
    public enum CalendarItemType
    {
        Holiday,
        OptionalLeave,
        Event
    }
    public class CalendarItemDto
    {
        public Guid Id { get; set; }
        public DateTime Date { get; set; }
        public string Name { get; set; }
        public CalendarItemType Type { get; set; }
    }
}
