namespace MelneTix.Core.Organization
{
    /// <summary>
    /// Attendance features the organization has switched on.
    /// </summary>
    public class OrganizationPermissionDto
    {
        public bool UseImageForFR { get; set; }
        public bool UseVideoForFR { get; set; }
        public bool AllowFRBasedAttendance { get; set; }
        public bool UseLocationForAttendance { get; set; }
    }
}
