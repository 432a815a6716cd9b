using System.Collections.Generic;
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.Organization;
using MelneTix.Core.Security.Contract.Dto;

namespace MelneTix.Core.Home.Dto
{
    /// <summary>
    /// Dashboard payload of "Attendance.GetEmployeeHomeData". Permissions are the modules of the
    /// user; those with IsHome show on the home grid.
    /// </summary>
    public class EmployeeHomeDto
    {
        public UserDto User { get; set; }
        public OrganizationDto Organization { get; set; }
        public List<PermissionDto> Permissions { get; set; }
        public int TotalDuration { get; set; }
        public bool HasPunchedInToday { get; set; }
        public AttendanceEntryDto LastEntry { get; set; }
    }
}
