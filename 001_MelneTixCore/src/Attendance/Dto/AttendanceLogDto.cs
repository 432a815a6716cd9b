/*
 * Describes one day of a user's attendance log: its punch times, its duration, what kind of day it
 * was, and which state the regularization button shows. The two booleans are kept beside
 * RegularizationButtonStatus as separate flags.
 */
using System;

namespace MelneTix.Core.Attendance.Dto
{
    public enum AttendanceLogType
    {
        Normal,
        Holiday,
        LeaveRequested,
        OptionalLeave
    }
    public enum RegularizationButtonStatus
    {
        Visible,
        Waiting,
        Hide,
        Regularized
    }
    public class AttendanceLogDto
    {
        public DateTime Date { get; set; }
        public DateTime? CheckInTime { get; set; }
        public DateTime? CheckOutTime { get; set; }
        public int Duration { get; set; }
        public bool IsRegularizationRequested { get; set; }
        public bool CanRegularize { get; set; }
        public AttendanceLogType Type { get; set; }
        public RegularizationButtonStatus RegularizationButtonStatus { get; set; }
    }
}
