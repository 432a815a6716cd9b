using System;

namespace MelneTix.Core.Security.Contract.Dto
{
    /// <summary>
    /// Contains data related to user permission entity
    /// </summary>
    public class UserPermissionDto
    {
        /// <summary>
        /// The bool flags below default to false, so a permission that the server leaves out is
        /// read as not granted.
        /// </summary>
        public bool ManageSlots { get; set; }

        public bool ManageScheduler { get; set; }

        public bool AppointmentPermission { get; set; }

        public bool QuestionApproval { get; set; }

        public bool NutritionDdPermission { get; set; }

        public bool ApprovalPermission { get; set; }

        /// <summary>
        /// This holds the unique id for the user
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// Together with UserId, this links one user to one permission.
        /// </summary>
        public Guid PermissionId { get; set; }

        /// <summary>
        /// IsHome and Sorder mirror the same fields on PermissionDto.
        /// </summary>
        public bool IsHome { get; set; }

        /// <summary>
        /// Sort order for the permission, matching Sorder on PermissionDto.
        /// </summary>
        public int Sorder { get; set; }
    }
}
