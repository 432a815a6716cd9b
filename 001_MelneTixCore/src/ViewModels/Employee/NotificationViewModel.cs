/*
 * Loads notifications with cursor paging: each DoLoadCommand call sends CurrentUserId and the
 * CreatedDate of the last loaded item through SecurityDelegate.GetUserNotifications, appends the
 * returned page to the same list and moves the cursor forward, until an empty page sets
 * StopLoading. ReloadCommand clears the list, the cursor and the stop flag and then starts a fresh
 * load on a worker thread. The busy indicator is published on the messenger only when showProgress
 * is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using MelneTix.Core.Notification.Contract.Dto;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;

namespace MelneTix.Core.ViewModels.Employee
{
    /// <summary>
    /// The current user's notifications, newest first, a page at a time: the adapter asks for the
    /// next page when the last row binds.
    /// </summary>
    public class NotificationViewModel : BaseViewModel
    {
        /// <summary>
        /// Pages are appended to this one instance with AddRange, so the setter's change
        /// notification fires only on reload; appends depend on the explicit raise after each load.
        /// </summary>
        private List<NotificationDto> _notifications = new List<NotificationDto>();
        private bool _isRefreshing;

        public NotificationViewModel()
        {
            Title = "Notifications";
        }

        public List<NotificationDto> Notifications
        {
            get { return _notifications; }
            set
            {
                _notifications = value;
                RaisePropertyChanged(() => Notifications);
            }
        }

        /// <summary>
        /// Set once an empty page comes back; LastNotificationDate is the paging cursor (the
        /// CreatedDate of the last item loaded).
        /// </summary>
        public bool StopLoading { get; set; }
        public DateTime? LastNotificationDate { get; set; }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        /// <summary>
        /// Starts again from the first page.
        /// </summary>
        public ICommand ReloadCommand
        {
            get
            {
                // A new command object is built on every get, unlike LoadCommand, which is cached.
                return new MvxCommand(() =>
                {
                    IsRefreshing = true;
                    Notifications = new List<NotificationDto>();
                    LastNotificationDate = null;
                    StopLoading = false;
                    // Task.Run is not awaited, so IsRefreshing drops back to false right away,
                    // before the first page has arrived.
                    Task.Run(() =>
                    {
                        DoLoadCommand();
                    });
                    IsRefreshing = false;
                });
            }
        }

        private MvxCommand<bool> _loadCommand;
        public ICommand LoadCommand
        {
            get
            {
                _loadCommand = _loadCommand ?? new MvxCommand<bool>(DoLoadCommand);
                return _loadCommand;
            }
        }

        public async void DoLoadCommand(bool showProgress = true)
        {
            // Once an empty page has been seen, every further call returns without a request until
            // ReloadCommand resets the flag.
            if (StopLoading)
            {
                return;
            }
            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this)
                {
                    IsActive = true,
                });
            }
            try
            {
                UserSearchDto searchRequest = new UserSearchDto();
                searchRequest.UserId = CurrentUserId;
                // Null asks for the first page; afterwards it holds the CreatedDate of the last
                // loaded item.
                searchRequest.LastDate = LastNotificationDate;
                var response = await SecurityDelegate.GetUserNotifications(searchRequest);
                if (response != null && response.IsValid)
                {
                    if (response.Data != null && response.Data.Count > 0)
                    {
                        Notifications.AddRange(response.Data);
                        // The last item of the page becomes the cursor, so the order in which the
                        // server returns items decides where the next page starts.
                        LastNotificationDate = response.Data.Last().CreatedDate;
                    }
                    else
                    {
                        // An empty or null page ends paging; a refused response does not, so the
                        // next call retries with the same cursor.
                        StopLoading = true;
                    }
                    await RaisePropertyChanged(() => Notifications);
                }
                else
                {
                    // A refusal from the server is alerted, and the list and cursor stay as they
                    // were.
                    var errMsg = MelneTixHelper.GetErrorMessage(response.ErrorMessages);
                    Prompt.Alert(errMsg);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }
            // The indicator is cleared only when this call raised it, so silent loads stay silent.
            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this)
                {
                    IsActive = false,
                });
            }
        }
    }
}
