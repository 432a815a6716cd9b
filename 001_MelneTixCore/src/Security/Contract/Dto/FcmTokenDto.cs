using System;

namespace MelneTix.Core.Security.Contract.Dto
{
    /// <summary>
    /// Contains data to be used for managing FcmToken
    /// </summary>
    public class FcmTokenDto
    {
        /// <summary>
        /// This indicates the FcmToken of the User
        /// </summary>
        public string FcmToken { get; set; }

        /// <summary>
        /// This indicates the unique Id of the User
        /// </summary>
        public Guid UserId { get; set; }
    }
}
