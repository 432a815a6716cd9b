/*
 * A request to correct one day's attendance. It names the user, manager and cycle, and holds the
 * proposed in and out times, a reason and the approval state.
 */
using MelneTix.Core.Security.Contract.Dto;
using System;

namespace MelneTix.Core.Attendance.Dto
{
    public enum RegularizationRequestStatus
    {
        Pending,
        Approved,
        Rejected,
        Cancelled
    }
    public class RegularizationRequestDto
    {
        public Guid Id { get; set; }
        public UserDto User { get; set; }
        public UserDto Manager { get; set; }
        public CycleDto Cycle { get; set; }
        public DateTime Date { get; set; }
        public DateTime InTime { get; set; }
        public DateTime OutTime { get; set; }
        public string Reason { get; set; }
        public RegularizationRequestStatus Status { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? ActionDate { get; set; }
        /// <summary>
        /// RecordedInTime and RecordedOutTime are nullable, unlike the proposed InTime and OutTime,
        /// so a request can carry no recorded time for that day.
        /// </summary>
        public DateTime? RecordedInTime { get; set; }
        public DateTime? RecordedOutTime { get; set; }
    }
}
