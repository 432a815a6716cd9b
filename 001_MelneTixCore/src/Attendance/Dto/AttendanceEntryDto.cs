/*
 * Defines one attendance punch. It records whether the punch is a check-in or a check-out, how it
 * was captured, its approval status, and the coordinates and address for each side.
 * AttendanceStatus is declared beside it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using MelneTix.Core.Home.Dto;
using MelneTix.Core.Security.Contract.Dto;
using System;

namespace MelneTix.Core.Attendance.Dto
{
    public enum AttendanceType
    {
        CheckIn,
        CheckOut
    }
    public enum AttendanceMode
    {
        /// <summary>
        /// None is the first member, so an AttendanceMode field that was never set reads as None.
        /// </summary>
        None,
        FR,
        QRCode
    }
    public enum AttendanceEntryStatus
    {
        Pending,
        Approved,
        Rejected
    }

    public enum AttendanceStatus
    {
        CheckedIn,
        CheckedOut,
    }
    public class AttendanceEntryDto
    {
        public Guid Id { get; set; }
        public Guid OrganizationId { get; set; }
        public UserDto CreatedBy { get; set; }
        public UserDto User { get; set; }
        /// <summary>
        /// Both times are nullable, so an entry can carry only one side. The fields of the missing
        /// side, such as its coordinates and address, can then stay empty.
        /// </summary>
        public DateTime? CheckInTime { get; set; }
        public DateTime? CheckOutTime { get; set; }
        public DateTime CreatedDate { get; set; }
        public AttendanceMode AttendanceMode { get; set; }
        public AttendanceType AttendanceType { get; set; }
        public UserDto ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public AttendanceEntryStatus Status { get; set; }
        public double? CheckInLatitude { get; set; }
        public double? CheckInLongitude { get; set; }
        public string CheckInAddress { get; set; }
        public double? CheckOutLatitude { get; set; }
        public double? CheckOutLongitude { get; set; }
        public string CheckOutAddress { get; set; }
        public int Duration { get; set; }
        public double? DistanceFromOffice { get; set; }
        /// <summary>
        /// Optional request object sent together with the punch.
        /// </summary>
        public VerifyUserRequestDto VerifyRequest { get; set; }
        public Guid CycleId { get; set; }
    }
}
