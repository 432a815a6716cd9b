/*
 * Defines a leave request and the enums it uses: the leave type, full or half day, which half, and
 * the approval state.
 */
using MelneTix.Core.Security.Contract.Dto;
using System;

namespace MelneTix.Core.Attendance.Dto
{
    public enum DurationType { FullDay, HalfDay }
    public enum HalfType { FirstHalf, SecondHalf }
    public enum LeaveType { LoP, PL, Optional }
    public enum LeaveRequestStatus
    {
        Pending, Approved, Rejected, Cancelled
    }

    public class LeaveRequestDto
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public UserDto User { get; set; }
        public Guid ManagerId { get; set; }
        public UserDto Manager { get; set; }
        public Guid CycleId { get; set; }
        public CycleDto Cycle { get; set; }
        /// <summary>
        /// HolidayId is nullable, so a leave that is not tied to a holiday can leave it unset.
        /// HolidayName holds the name separately as plain text.
        /// </summary>
        public Guid? HolidayId { get; set; }
        public HolidayDto Holiday { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// Stored as a double, so it can hold fractional counts such as 0.5.
        /// </summary>
        public double NoOfDays { get; set; }
        public LeaveType LeaveType { get; set; }
        public DurationType DurationType { get; set; }
        /// <summary>
        /// Nullable, so a full-day request can leave it unset.
        /// </summary>
        public HalfType? HalfType { get; set; }
        public DateTime CreatedDate { get; set; }
        public string Reason { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public LeaveRequestStatus Status { get; set; }
        /// <summary>
        /// ActionDate and ActionBy are both nullable and stay empty while no action has been
        /// recorded.
        /// </summary>
        public DateTime? ActionDate { get; set; }
        public Guid? ActionBy { get; set; }
        public string HolidayName { get; set; }
        public Guid CreatedBy { get; set; }
    }
}
