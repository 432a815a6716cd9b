/*
 * Groups users and their check-in times for one month, year and date string, within an optional
 * organization. UserCheckIn pairs a user with a time that is kept as text.
 */
using MelneTix.Core.Security.Contract.Dto;
using System;
using System.Collections.Generic;

namespace MelneTix.Core.Attendance.Dto
{
    public class LateAttendanceDto
    {
        public List<UserDto> Users { get; set; }
        public int Month { get; set; }
        public int Year { get; set; }
        public string Date { get; set; }
        public List<UserCheckIn> CheckedInUsers { get; set; }
        public Guid? OrganizationId { get; set; }
        /// <summary>
        /// Both lists are created here, so callers can add to them at once without null checks.
        /// </summary>
        public LateAttendanceDto()
        {
            Users = new List<UserDto>();
            CheckedInUsers = new List<UserCheckIn>();
        }
    }
    public class UserCheckIn
    {
        public UserDto User { get; set; }
        public string Time { get; set; }
    }
}
