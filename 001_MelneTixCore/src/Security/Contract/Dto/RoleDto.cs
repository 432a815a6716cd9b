using System;

namespace MelneTix.Core.Security.Contract.Dto
{
    /// <summary>
    /// Contains data for role entity
    /// </summary>
    public class RoleDto
    {
        /// <summary>
        /// This indicates the unique Id of the Role
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// This indicates the name of the Role
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// This indicates the status of the Role
        /// </summary>
        public RoleStatus Status { get; set; }

        /// <summary>
        /// This indicates the tenant id of the Role 
        /// </summary>
        public Guid TenantId { get; set; }

        /// <summary>
        /// This indicates the field is seclected by user or not 
        /// </summary>
        public bool IsSelected { get; set; }
    }
}
