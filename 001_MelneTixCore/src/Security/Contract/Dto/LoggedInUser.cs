/*
 * Groups a UserDto with an OrganizationDto in one object; either may be null until set.
 */
using MelneTix.Core.Organization;

namespace MelneTix.Core.Security.Contract.Dto
{
    public class LoggedInUser
    {
        public UserDto User { get; set; }

        public OrganizationDto Organization { get; set; }
    }
}
