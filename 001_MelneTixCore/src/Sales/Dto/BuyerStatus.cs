/*
 * Buyer states with implicit values Pending 0, Active 1 and Inactive 2, so a default-initialized
 * status is Pending.
 */
using Calnetro.Core.Core.Dto;
using Realms;
using Newtonsoft.Json;
using MelneTix.Core.Security.Contract.Dto;
using Calnetro.Core.CommonBusiness.Contract.Dto;
using MelneTix.Core.Sales.Contract;
using Calnetro.Core.CommonBusiness.Contract;
using MelneTix.Core.Security.Contract;
using Calnetro.Core.CommonBusiness.Dto;

namespace MelneTix.Core.Sales.Dto
{
    public enum BuyerStatus
    {
        Pending,
        Active,
        Inactive
    }
}
