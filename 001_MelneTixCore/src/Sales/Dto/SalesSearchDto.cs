/*
 * Wraps one sales entry id, which GetSalesInvoiceDetails sends as its request.
 */
using System;
using Newtonsoft.Json;

namespace MelneTix.Core.Sales.Dto
{
    public class SalesSearchDto
    {
        public Guid SalesEntryId { get; set; }
    }
}
