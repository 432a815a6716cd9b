using System;
using MelneTix.Core.Organization;
using Calnetro.Core.CommonBusiness.Dto;
using Calnetro.Core.Core.Dto;

namespace MelneTix.Core.Security.Contract.Dto
{
    /// <summary>
    /// Contains the data of the login service response.
    /// NOTE: Login service will be used when user performs login
    /// as well as when validating JWT token
    /// </summary>
    public class LoginResultDto : ActionResultDto
    {
        /// <summary>
        /// This property indicates if the user is authorized or not
        /// </summary>
        public bool IsAuthorized => Status == ResultStatus.OK;

        /// <summary>
        /// Specifies the Status of the operation result. ResultStatus value should be 0 if result is success.
        /// </summary>
        public ResultStatus Status { get; set; }

        /// <summary>
        /// In the login result, the token issued for the session; the same contract is also
        /// returned when a JWT token is validated.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// This holds the user information
        /// </summary>
        public UserDto User { get; set; }

        /// <summary>
        /// Nullable Guids in this result stay null when the server sends no value, so callers must
        /// check HasValue before using them.
        /// </summary>
        public Guid? UserPersonalDetailEntry { get; set; }

        public Guid? TenantId { get; set; }

        public Guid? PersonDetailsId { get; set; }

        public Guid? TransactionCode { get; set; }

        public Guid? PaymentId { get; set; }

        /// <summary>
        /// PaymentStatus is free text, unlike the Guid and numeric fields around it.
        /// </summary>
        public string PaymentStatus { get; set; }

        /// <summary>
        /// This holds the type of the program
        /// </summary>
        public int Type { get; set; }

        public Guid? Program { get; set; }

        /// <summary>
        /// RFlag is carried as the server sends it; this contract gives it no further meaning.
        /// </summary>
        public bool RFlag { get; set; }

        /// <summary>
        /// The organization of the signed-in user, returned together with the login result.
        /// </summary>
        public OrganizationDto Organization { get; set; } 
    }
}
