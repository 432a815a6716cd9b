namespace MelneTix.Core.Organization
{
    /// <summary>
    /// Pending is 0, the default for an unset value.
    /// </summary>
    public enum OrgranizationStatus
    {
        Pending,
        Active,
        Inactive
    }

    public enum OrganizationType
    {
        Owner,
        Organization,
        Client
    }

    /// <summary>
    /// The employer. Latitude and Longitude are the office position (null when not set);
    /// MinWorkingTime is the minimum working time of a day.
    /// </summary>
    public class OrganizationDto
    {
        public System.Guid Id { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public int MinWorkingTime { get; set; }
        public OrganizationPermissionDto Permissions { get; set; }
    }
}
