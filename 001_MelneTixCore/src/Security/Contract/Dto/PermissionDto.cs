using System;

namespace MelneTix.Core.Security.Contract.Dto
{
    /// <summary>
    /// Contains data related to permission entity
    /// </summary>
    public class PermissionDto
    {
        /// <summary>
        /// This holds the unique id for the permission
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// PermissionDto and UserPermissionDto both carry IsHome and Sorder, so changes to one
        /// should be made to the other as well.
        /// </summary>
        public bool IsHome { get; set; }

        public int Sorder { get; set; }
    }
}
