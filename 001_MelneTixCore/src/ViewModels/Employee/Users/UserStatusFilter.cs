/*
 * Filter choices for user lists; All is 0, the default value.
 */
namespace MelneTix.Core.ViewModels.Employee.Users
{
    public enum UserStatusFilter
    {
        All,
        Active,
        Inactive
    }
}
