/*
 * Declares notification calls: fetch a user's notifications, update a batch of them, and get the
 * unseen count. The fetch returns a NotificationSearchResultDto directly, while the other two wrap
 * their results in ActionResultDto.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelneTix.Core.Notification.Contract.Dto;
using Calnetro.Core.Core.Dto;

namespace MelneTix.Core.Notification.Contract
{
    public interface INotificationDelegate
    {
        Task<NotificationSearchResultDto> GetUserNotifications(NotificationSearchDto notification);
        Task<ActionResultDto> UpdateNotifications(List<NotificationDto> notifications);
        Task<ActionResultDto<NotificationSearchResultDto>> GetUnseenNotificationCount(NotificationSearchDto search);
    }
}
