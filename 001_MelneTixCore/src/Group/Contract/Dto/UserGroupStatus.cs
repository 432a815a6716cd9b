/*
 * Active flag of a user group; Inactive, value 0, is the default.
 */
namespace MelneTix.Core.Group.Contract.Dto
{
    public enum UserGroupStatus
    {
        Inactive,
        Active
    }
}
