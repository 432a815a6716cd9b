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
}
