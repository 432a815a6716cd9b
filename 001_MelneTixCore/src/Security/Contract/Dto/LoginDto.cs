using System;
using Calnetro.Core.CommonBusiness.Contract.Dto;
using MelneTix.Core.Security.RealmObjects.Contract;

namespace MelneTix.Core.Security.Contract.Dto
{
    /// <summary>
    /// Contains the data to be used for login service
    /// </summary>
    public class LoginDto
    {
        /// <summary>
        /// This holds the email or registered phone number of the user
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// This holds the password of the user.
        /// NOTE: this field is optional. When performing login from mobile app,
        /// user input will have the password and in that case, both password
        /// & passwordhash needs to be passed to login service as password field will contain
        /// user supplied password & password hash will have SHA256 hash of user supplied password
        /// This field is required to support login from user list screen where user
        /// clicks masquerade, in such cases this field will be null
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// This holds the password hash of the user.
        /// </summary>
        public string PasswordHash { get; set; }

        /// <summary>
        /// This holds the FcmToken of the User
        /// </summary>
        public string FcmToken { get; set; }

        /// <summary>
        /// This indicates the User is an object of LoggedIn User
        /// </summary>
        public UserDto User { get; set; }

        /// <summary>
        /// Set when the sign-in request comes from the admin tool rather than the mobile app.
        /// </summary>
        public bool IsAdminToolLogin { get; set; }

        /// <summary>
        /// Details of the device making the sign-in request, sent with the login.
        /// </summary>
        public AlneliaDeviceInfoDto DeviceInfo { get; set; }

        /// <summary>
        /// This indicates the unique code of the ResetPassword 
        /// </summary>
        public Guid PasswordCode { get; set; }
    }
}
