/*
 * Carries the filters for attendance log queries: a user, or a manager with a show-all flag,
 * within an organization, a cycle and a date.
 */
using System;

namespace MelneTix.Core.Attendance.Dto
{
    public class AttendanceLogSearchDto
    {
        public Guid UserId { get; set; }
        public Guid OrganizationId { get; set; }
        public Guid CycleId { get; set; }
        public DateTime Date { get; set; }
        public Guid ManagerId { get; set; }
        public bool ShowAllEmployees { get; set; }

    }
}
