/*
 * One page of NotificationDto items plus a count of the unseen ones.
 */
using System.Collections.Generic;

namespace MelneTix.Core.Notification.Contract.Dto
{
    public class NotificationSearchResultDto
    {
        public List<NotificationDto> Notifications { get; set; }
        public int UnseenCount { get; set; }
    }
}
