using Calnetro.Core.Core.Dto;
using System.Collections.Generic;

namespace MelneTix.Core.Security.Contract.Dto
{
    /// <summary>
    /// This class contains the information about user activities such as add or edit
    /// </summary>
    public class UserActionResultDto : ActionResultDto
    {
        /// <summary>
        /// This holds the user information
        /// </summary>
        public UserDto User { get; set; }

        /// <summary>
        /// This property specifies if the provided email is valid or not
        /// </summary>
        public bool IsValidEmail { get; set; }

        /// <summary>
        /// This property specifies if the user is new or existing user
        /// </summary>
        public bool IsNewUser { get; set; }

        /// <summary>
        /// The users under specified search criteria
        /// </summary>
        public List<UserDto> Users { get; set; }

        /// <summary>
        /// This indicates the picture url of the User
        /// </summary>
        public string PictureUrl { get; set; }
    }
}
