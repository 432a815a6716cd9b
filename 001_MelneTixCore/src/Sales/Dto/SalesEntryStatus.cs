/*
 * Sales entry states numbered implicitly from zero, so Open is 0 and is the value of an unset
 * status.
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
    public enum SalesEntryStatus
    {
        Open,
        Closed,
        Deleted
    }
}
