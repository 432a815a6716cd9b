/*
 * Returned by MarkAttendance: the total duration, the last recorded entry, any verification
 * result, and a flag for a check-in today.
 */
using MelneTix.Core.Home.Dto;

namespace MelneTix.Core.Attendance.Dto
{
    public class AttendanceResultDto
    {
        public int TotalDuration { get; set; }
        public AttendanceEntryDto LastEntry { get; set; }
        public VerifyUserResultDto VerifyResult { get; set; }
        public bool HasPunchedInToday { get; set; }
    }
}
