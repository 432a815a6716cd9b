/*
 * One team member's row in a manager's attendance view: the name, optional check-in and check-out
 * times, and the kind of day.
 */
using System;

namespace MelneTix.Core.Attendance.Dto
{
    public class ManagerAttendanceLogDto
    {
        public Guid UserId { get; set; }
        public string Username { get; set; }
        public DateTime? CheckInTime { get; set; }
        public DateTime? CheckOutTime { get; set; }
        public AttendanceLogType Type { get; set; }
    }
}
