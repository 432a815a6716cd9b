using System;

namespace MelneTix.Core.Notification.Contract.Dto
{
    /// <summary>
    /// A page of a user's notifications: those created before LastDate (all when null).
    /// </summary>
    public class NotificationSearchDto
    {
        public Guid UserId { get; set; }
        public DateTime? LastDate { get; set; }
    }
}
