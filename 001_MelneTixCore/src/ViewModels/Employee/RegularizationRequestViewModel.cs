/*
 * Pages through the current user's regularization requests for CurrentCycleId via
 * IAttendanceDelegate, using the CreatedDate of the last loaded item as the cursor and setting
 * StopLoading when an empty page arrives. A messenger subscription taken in the constructor puts
 * newly added requests at the top of the list, and DisposeImpl releases that subscription.
 * Cancelling asks for confirmation, sends a minimal update, marks the listed item Cancelled in
 * place and publishes RegularizationRequestCancelledMessage with the request's Date; when the
 * server refuses, it alerts and loads again. The busy indicator travels as
 * BackgroundActivityMessage, and loads started from the subscription run without it.
 */
namespace MelneTix.Core.ViewModels.Employee
{
    using Attendance.Contract;
    using Attendance.Dto;
    using Common;
    using MvvmCross.Commands;
    using MvvmCross.Plugin.Messenger;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Messages;
    using Calnetro.Core.ExceptionHandling;
    using Calnetro.Core.Messages;
    using Security.Contract.Dto;

    /// <summary>
    /// Shows the current user's regularization requests a page at a time, keeps the list in step
    /// with requests added elsewhere, and lets pending ones be cancelled. Mirrors
    /// LeavesRequestViewModel.
    /// </summary>
    public class RegularizationRequestViewModel : BaseViewModel
    {
        private List<RegularizationRequestDto> _regularizationRequests = new List<RegularizationRequestDto>();
        /// <summary>
        /// Keeps the subscription alive, since the MvvmCross messenger drops weakly held
        /// subscriptions once their token is gone; DisposeImpl disposes it.
        /// </summary>
        private MvxSubscriptionToken _reloadRequests;
        private bool _isRefreshing;

        public RegularizationRequestViewModel(IAttendanceDelegate attendanceDelegate)
        {
            AttendanceDelegate = attendanceDelegate;

            // Subscribed in the constructor so the list also follows requests added from another
            // screen while this view model lives.
            _reloadRequests = Messenger.Subscribe<RegularizationRequestAddedMessage>((message) =>
            {
                // A request in the message goes to index 0, as the newest; a null one instead
                // starts DoLoadCommand without the indicator, which continues from the current
                // cursor rather than starting over.
                if (message.NewRequest != null && RegularizationRequests != null)
                {
                    RegularizationRequests.Insert(0, message.NewRequest);
                }
                else
                {
                    Task.Run(() =>
                    {
                        DoLoadCommand(showProgress: false);
                    });
                }
                // Raised in both branches; in the load branch it fires before the background load
                // ends, and that load raises again itself.
                RaisePropertyChanged(() => RegularizationRequests);
            });
        }

        public IAttendanceDelegate AttendanceDelegate { get; set; }
        public List<RegularizationRequestDto> RegularizationRequests
        {
            get { return _regularizationRequests; }
            set
            {
                _regularizationRequests = value;
                RaisePropertyChanged(() => RegularizationRequests);
            }
        }

        /// <summary>
        /// Set once an empty page comes back; LastRequestDate is the paging cursor (the
        /// CreatedDate of the last item loaded).
        /// </summary>
        public bool StopLoading { get; set; }
        public DateTime? LastRequestDate { get; set; }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        private MvxCommand<RegularizationRequestDto> _cancelRequestCommand;
        public ICommand CancelRequestCommand
        {
            get
            {
                _cancelRequestCommand = _cancelRequestCommand ?? new MvxCommand<RegularizationRequestDto>(DoCancelRequestCommand);
                return _cancelRequestCommand;
            }
        }

        /// <summary>
        /// Leaves the list, LastRequestDate and StopLoading as they are, so it fetches only the
        /// page after the current cursor, and nothing once StopLoading is set; IsRefreshing resets
        /// at once because Task.Run is not awaited.
        /// </summary>
        public ICommand ReloadCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    IsRefreshing = true;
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
                // Cached on first use; the bool parameter is passed to DoLoadCommand as its
                // showProgress flag.
                _loadCommand = _loadCommand ?? new MvxCommand<bool>(DoLoadCommand);
                return _loadCommand;
            }
        }

        /// <summary>
        /// Sends only the Id, the user and the Cancelled status. On success the item in the list is
        /// changed and the cancelled date is announced, so the logs and the summary give the day
        /// back.
        /// </summary>
        private async void DoCancelRequestCommand(RegularizationRequestDto req)
        {
            // Declining the confirmation returns before any indicator is shown or any request is
            // sent.
            bool confirm = await Prompt.ConfirmAsync("Are you sure you want to cancel this regularization request?", TextSource.GetText("msgConfirm"), "Yes", TextSource.GetText("msgCancel"));

            if (!confirm)
            {
                return;
            }
            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = true,
            });
            try
            {
                var request = new RegularizationRequestDto();
                request.Id = req.Id;
                request.User = CurrentUser;
                request.Status = RegularizationRequestStatus.Cancelled;
                var result = await AttendanceDelegate.UpdateRegularizationRequest(request);
                if (result.IsValid)
                {
                    // The listed item is changed in place, so the list keeps its order and length,
                    // and the raise makes bindings redraw the new status.
                    req.Status = RegularizationRequestStatus.Cancelled;
                    await RaisePropertyChanged(() => RegularizationRequests);
                    // Carries req.Date, the day the request was for, not its CreatedDate.
                    Messenger.Publish(new RegularizationRequestCancelledMessage(this, req.Date));

                    Messenger.Publish(new BackgroundActivityMessage(this)
                    {
                        MessageType = MessageType.Success,
                        IsActive = true,
                        Message = "Request cancelled successfully.",
                    });
                }
                else
                {
                    var errMsg = MelneTixHelper.GetErrorMessage(result.ErrorMessages);
                    Prompt.Alert(errMsg);
                    // After a refusal a load runs in the background with the indicator; it appends
                    // the page after the cursor and does not replace the item that was tapped.
                    Task.Run(() =>
                    {
                        DoLoadCommand();
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }

            // Reached on every path after the confirmation, including exceptions, because the
            // catch does not rethrow.
            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = false,
            });
        }

        public async void DoLoadCommand(bool showProgress = true)
        {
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
                // Unlike the notification list, requests are also filtered by CurrentCycleId.
                searchRequest.CycleId = CurrentCycleId;
                searchRequest.LastDate = LastRequestDate;
                var response = await AttendanceDelegate.GetUserRegularizationRequests(searchRequest);
                if (response != null && response.IsValid)
                {
                    if (response.Data != null && response.Data.Count > 0)
                    {
                        RegularizationRequests.AddRange(response.Data);
                        // The last item of each page becomes the cursor for the next call, so the
                        // server's ordering decides where paging continues.
                        LastRequestDate = response.Data.Last().CreatedDate;
                    }
                    else
                    {
                        // An empty or null page ends paging for the rest of this view model's
                        // life, since nothing here clears the flag.
                        StopLoading = true;
                    }
                    await RaisePropertyChanged(() => RegularizationRequests);
                }
                else
                {
                    // A refusal is alerted, and the list and cursor stay as they were, so the next
                    // call retries the same page.
                    var errMsg = MelneTixHelper.GetErrorMessage(response.ErrorMessages);
                    Prompt.Alert(errMsg);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }
            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this)
                {
                    IsActive = false,
                });
            }
        }

        public override void DisposeImpl()
        {
            // Disposing the token unsubscribes, so a disposed view model no longer changes its
            // list when requests are added.
            _reloadRequests.Dispose();
            base.DisposeImpl();
        }
    }
}
