using System;

namespace MelneTix.Core.Security.Contract.Dto
{
    /// <summary>
    /// Contains the data to be used for change password service
    /// </summary>
    public class ChangePasswordDto
    {
        /// <summary>
        /// This indicates the unique Id of the User
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// This indicates the Password of the User
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// This indicates the OldPasswordHash of the User
        /// </summary>
        public string OldPasswordHash { get; set; }

        /// <summary>
        /// This indicates the NewPassword of the User
        /// </summary>
        public string NewPassword { get; set; }

        /// <summary>
        /// This indicates the NewPasswordHash of the User
        /// </summary>
        public string NewPasswordHash { get; set; }
    }
}
