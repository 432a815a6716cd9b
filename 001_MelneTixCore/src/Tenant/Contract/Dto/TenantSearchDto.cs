/*
 * Pairs a tenant id with a user id; both are non-nullable Guids, so an unset one is Guid.Empty.
 */
using System;

namespace MelneTix.Core.Tenant.Contract.Dto
{
    public class TenantSearchDto
    { 
        public Guid TenantId { get; set; }

        public Guid UserId { get; set; }
    }
}
