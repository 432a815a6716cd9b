/*
 * Invoice states numbered implicitly from zero: Unpaid 0, Paid 1, Deleted 2, so an unset value
 * reads as Unpaid.
 */
using Calnetro.Core.Core.Dto;
using Realms;
using Newtonsoft.Json;
using Calnetro.Core.CommonBusiness.Contract.Dto;
using MelneTix.Core.Sales.Contract;
using Calnetro.Core.CommonBusiness.Contract;
using MelneTix.Core.Security.Contract;
using Calnetro.Core.CommonBusiness.Dto;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.Tenant.Contract.Dto;

namespace MelneTix.Core.Sales.Dto
{
    public enum SalesInvoiceStatus
    {
        Unpaid,
        Paid,
        Deleted
    }
}
