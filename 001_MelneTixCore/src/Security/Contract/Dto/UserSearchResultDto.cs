using System.Collections.Generic;
using Calnetro.Core.Core.Dto;

namespace MelneTix.Core.Security.Contract.Dto
{
    /// <summary>
    /// Contains the result user search service with list of users.
    /// </summary>
    public class UserSearchResultDto : ActionResultDto
    {
        /// <summary>
        /// The users under specified search criteria
        /// </summary>
        public List<UserDto> Users { get; set; }
    }
}
