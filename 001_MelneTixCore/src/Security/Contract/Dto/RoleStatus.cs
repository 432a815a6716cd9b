/*
 * Role states numbered implicitly: Inacive is 0 and Active is 1, so an unset status equals
 * Inacive.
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
    public enum RoleStatus
    {
        Inacive,
        Active
    }
}
