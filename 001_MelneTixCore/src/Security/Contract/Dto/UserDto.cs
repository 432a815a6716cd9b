using System;
using System.Collections.Generic;
using MelneTix.Core.Contractor.Contract.Dto;
using MelneTix.Core.Home.Dto;
using MelneTix.Core.Group.Contract.Dto;
using MelneTix.Core.Organization;

namespace MelneTix.Core.Security.Contract.Dto
{
    /// <summary>
    /// Contains data related to User entity
    /// </summary>
    public class UserDto
    {
        /// <summary>
        /// This holds the unique id of the user.
        /// Favor using this field as a reference to a user
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// This holds the first name of the user
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// This indicates the Lastname of the User
        /// </summary>
        public string Lastname { get; set; }

        /// <summary>
        /// This holds the email of the user
        /// </summary>
        public string Email { get; set; }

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
        /// This holds the manager name of the user. 
        /// </summary>
        public string ManagerName { get; set; }

        /// <summary>
        /// This holds the status of the user. If status is Inactive (2)
        /// then user cannot login
        /// </summary>
        public UserStatus Status { get; set; }

        /// <summary>
        /// Date of birth of the user
        /// </summary>
        public DateTime? DOB { get; set; }

        /// <summary>
        /// Phone number of the user
        /// </summary>
        public string PhoneNo { get; set; }

        /// <summary>
        /// Gender of the user
        /// </summary>
        public UserGender? Gender { get; set; }

        /// <summary>
        /// This indicates the profile creation date of the user
        /// </summary>
        public DateTime? CreatedDate { get; set; }

        /// <summary>
        /// This holds the FcmToken of the User
        /// </summary>
        public string FcmToken { get; set; }

        /// <summary>
        /// This indicates the Bytes of the ProfilePicture
        /// </summary>
        public byte[] Bytes { get; set; }

        /// <summary>
        /// This indicates the Extension of the ProfilePicture
        /// </summary>
        public string Extension { get; set; }

        /// <summary>
        /// This indicates the ProfilePictureUrl of the User
        /// </summary>
        public string ProfileImageUrl { get; set; }

        /// <summary>
        /// This indicates the MobileNumber of the User
        /// </summary>
        public string MobileNo { get; set; }

        /// <summary>
        /// This indicates the Country of the User
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        /// This indicates the Picture of the User
        /// </summary>
        public string Picture { get; set; }

        /// <summary>
        /// This indicates the RoleId of User
        /// </summary>
        public Guid RoleId { get; set; }

        /// <summary>
        /// This indicates the Shift assigned to this person
        /// </summary>
        public ShiftDto Shift { get; set; }

        /// <summary>
        /// This indicates the FathersName of the User
        /// </summary>
        public string FathersName { get; set; }

        /// <summary>
        /// This indicates the Address of the User
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// This indicates the Taluka of the User
        /// </summary>
        public string Taluka { get; set; }

        /// <summary>
        /// This indicates the District of the User
        /// </summary>
        public string District { get; set; }

        /// <summary>
        /// This indicates the Education of the User
        /// </summary>
        public string Education { get; set; }

        /// <summary>
        /// This indicates the WorkExperience of the User
        /// </summary>
        public string WorkEx { get; set; }

        /// <summary>
        /// This indicates the Languages of the User
        /// </summary>
        public string Languages { get; set; }

        /// <summary>
        /// This indicates the Height of the User
        /// </summary>
        public string Height { get; set; }

        /// <summary>
        /// This indicates the Weight of the User
        /// </summary>
        public string Weight { get; set; }

        /// <summary>
        /// This indicates the OtherDetails of the User
        /// </summary>
        public string OtherDetails { get; set; }

        /// <summary>
        /// This indicates the EmergenyContactName of the User
        /// </summary>
        public string EmergencyContactName { get; set; }

        /// <summary>
        /// This indicates the EmergenyAddress of the User
        /// </summary>
        public string EmergencyAddress { get; set; }

        /// <summary>
        /// This indicates the EmergenyPhone of the User
        /// </summary>
        public string EmergencyPhoneNo { get; set; }

        /// <summary>
        /// This indicates the Uniqeu Id of the user
        /// </summary>
        public Guid ParentId { get; set; }

        /// <summary>
        /// This indicates the ManagerId of user
        /// </summary>
        public Guid ManagerId { get; set; }

        /// <summary>
        /// This indicates the Organization of User
        /// </summary>
        public List<OrganizationDto> Organizations { get; set; }

        /// <summary>
        /// This indicates the OrganizationId of User
        /// </summary>
        public Guid OrganizationId { get; set; }

        /// <summary>
        /// This indicates the Thumbnail Image of User
        /// </summary>
        public ImageDto ThumbnailImage { get; set; }

        /// <summary>
        /// This indicates the User video of User
        /// </summary>
        public VideoDto UserVideo { get; set; }

        /// <summary>
        /// This indicates the HasChanged Password of User
        /// </summary>
        public bool HasChangedPassword { get; set; }

        /// <summary>
        /// This indicates the HasAdded Face field of User
        /// </summary>
        public bool HasAddedFace { get; set; }

        /// <summary>
        /// This indicates user is manager or not
        /// </summary>
        public bool IsManager { get; set; }

        /// <summary>
        /// This indicates user is admin or not
        /// </summary>
        public bool IsAdmin { get; set; }

        /// <summary>
        /// This indicates the current cycle in which organization is running
        /// </summary>
        public Guid CurrentCycleId { get; set; }

        /// <summary>
        /// This indicates the total paid leaves of current user
        /// </summary>
        public double TotalPaidLeaves { get; set; }

        /// <summary>
        /// This indicates the total optional leaves of current user
        /// </summary>
        public double TotalOptionalLeaves { get; set; }

        /// <summary>
        /// This indicates the total LOP of current user
        /// </summary>
        public double TotalLOP { get; set; }

        /// <summary>
        /// This indicates the employee code of the user
        /// </summary>
        public string EmployeeCode { get; set; }

        /// <summary>
        /// Returns only the first name, so list and dropdown bindings that call ToString show just
        /// that name and never the last name.
        /// </summary>
        public override string ToString()
        {
            // Returns null when Name is not set, so bindings that rely on ToString show an empty
            // entry for such a user.
            return Name;
        }
    }
}
