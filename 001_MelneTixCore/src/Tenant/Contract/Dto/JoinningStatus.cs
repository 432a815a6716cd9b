/*
 * Joining states with explicit values 10 through 50 in steps of ten; the default value 0 matches
 * no member, so an unset value is no named state.
 */
using Calnetro.Core.Core.Dto;
using Realms;
using Newtonsoft.Json;
using MelneTix.Core.Security.Contract.Dto;
using Calnetro.Core.CommonBusiness.Contract.Dto;
using Calnetro.Core.CommonBusiness.Contract;
using MelneTix.Core.Security.Contract;
using Calnetro.Core.CommonBusiness.Dto;


namespace MelneTix.Core.Tenant.Contract.Dto
{
    public enum JoinningStatus
    {
        Guest = 10,
        Requested = 20,
        Approved = 30,
        Active = 40,
        Inactive = 50,
    }
}
