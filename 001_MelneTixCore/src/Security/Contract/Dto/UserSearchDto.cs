using System;
using Calnetro.Core.CommonBusiness.Dto;

namespace MelneTix.Core.Security.Contract.Dto
{
    /// <summary>
    /// Contains the search criteria used when fetching users
    /// </summary>
    public class UserSearchDto : BaseSearchDto
    {
        /// <summary>
        /// This property is used to filter users based on the manager
        /// If the parent is admin, the gkprofiles will be returned
        /// if the paretn is gk user, the related gkusers will be returned
        /// If ParentId is not specified all users are returned when called by an admin user
        /// When called by a gk user, the user will receive data related to that user only
        /// </summary>
        public Guid? ParentId { get; set; }

        /// <summary>
        /// This property is used to filter users based on the Logged In User
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// This property is used to filter users based on Organization
        /// </summary>
        public Guid? OrganizationId { get; set; }
        /// <summary>
        /// This property is used to filter users based on Cycle
        /// </summary>
        public Guid CycleId { get; set; }

        /// <summary>
        /// This property is used to filter users based on SelectedDateTime
        /// </summary>
        public DateTime DateTime { get; set; }

        /// <summary>
        /// LastDate is nullable, unlike DateTime above, so it can be left unset; DateTime itself is
        /// always sent and defaults to DateTime.MinValue when not assigned.
        /// </summary>
        public DateTime? LastDate { get; set; }
    }
}
