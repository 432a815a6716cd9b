/*
 * Declares user account status and gender enums, both numbered implicitly from zero, so Pending is
 * the default status and Male the default gender.
 */
using Calnetro.Core.Core.Dto;
using Realms;
using Calnetro.Core.CommonBusiness.Dto;
using Newtonsoft.Json;
using MelneTix.Core.Security.Contract.Dto;
using Calnetro.Core.CommonBusiness.Contract;
using MelneTix.Core.Security.Contract;
using MelneTix.Core.Tenant.Contract.Dto;

namespace MelneTix.Core.Security.Contract.Dto
{
    public enum UserStatus
    {
        Pending,
        Active,
        Rejected,
        Inactive
    }

    public enum UserGender
    {
        Male,
        Female
    }
}
