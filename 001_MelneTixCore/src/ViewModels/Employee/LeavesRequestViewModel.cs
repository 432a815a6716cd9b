/*
 * Keeps a paged list of the current user's leave requests for the current cycle, and lets the user
 * cancel one of them. DoLoadCommand fetches the page after LastLeaveDate, appends it to the list
 * and moves LastLeaveDate to the last item's CreatedDate. An empty page sets StopLoading.
 * LoadFromStart clears the list, the cursor and StopLoading under the same semaphore, then loads
 * again. A LeaveRequestAddedMessage subscription either puts the new request at the top or
 * reloads. A successful cancel publishes LeaveRequestCancelledMessage, which the summary view
 * model in this namespace uses to adjust its totals.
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
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Messages;
    using Calnetro.Core.ExceptionHandling;
    using Calnetro.Core.Messages;
    using Security.Contract.Dto;

    public class LeavesRequestViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as an empty list rather than null, so the first DoLoadCommand can call AddRange
        /// on it directly.
        /// </summary>
        private List<LeaveRequestDto> _leavesRequests = new List<LeaveRequestDto>();
        public LeavesRequestViewModel(IAttendanceDelegate attendanceDelegate)
        {
            AttendanceDelegate = attendanceDelegate;

            // The token is kept so that DisposeImpl can end this subscription.
            _reloadRequests = Messenger.Subscribe<LeaveRequestAddedMessage>((message) =>
            {
                // A request that arrives while a list exists goes to the top, so the newest shows
                // first without a round trip. Otherwise the list is loaded again from the first
                // page quietly, with no progress indicator.
                if (message.NewRequest != null && LeaveRequests != null)
                {
                    // Insert changes the existing List in place and raises no change event by
                    // itself, so the RaisePropertyChanged call below is what tells bindings to
                    // read it again.
                    LeaveRequests.Insert(0, message.NewRequest);
                }
                else
                {
                    Task.Run(() =>
                    {
                        LoadFromStart(showProgress: false);
                    });
                }
                RaisePropertyChanged(() => LeaveRequests);
            });
        }
        public IAttendanceDelegate AttendanceDelegate { get; set; }
        /// <summary>
        /// Only replacing the whole list raises a notification here. Callers that use AddRange or
        /// Insert on the current list raise LeaveRequests themselves.
        /// </summary>
        public List<LeaveRequestDto> LeaveRequests
        {
            get { return _leavesRequests; }
            set
            {
                _leavesRequests = value;
                RaisePropertyChanged(() => LeaveRequests);
            }
        }
        /// <summary>
        /// While this is true, DoLoadCommand returns before it takes the semaphore or calls the
        /// service.
        /// </summary>
        public bool StopLoading { get; set; }
        /// <summary>
        /// Lets one load run at a time, so each one reads the cursor the one before it left.
        /// </summary>
        private readonly SemaphoreSlim _loading = new SemaphoreSlim(1, 1);
        private MvxSubscriptionToken _reloadRequests;
        /// <summary>
        /// Paging cursor sent as LastDate. Null asks for the first page; after each non-empty page
        /// it holds that page's last CreatedDate.
        /// </summary>
        private DateTime? _lastLeaveDate;
        public DateTime? LastLeaveDate
        {
            get { return _lastLeaveDate; }
            set { _lastLeaveDate = value; }
        }
        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }
        private MvxCommand<LeaveRequestDto> _cancelRequestCommand;
        public ICommand CancelRequestCommand
        {
            get
            {
                // Built on the first read and reused after that, so every binding gets the same
                // command instance.
                _cancelRequestCommand = _cancelRequestCommand ?? new MvxCommand<LeaveRequestDto>(DoCancelRequestCommand);
                return _cancelRequestCommand;
            }
        }

        public ICommand ReloadCommand
        {
            get
            {
                // A new command is created on every read of this property. LoadFromStart is async
                // void, so Task.Run returns without waiting for the load, and IsRefreshing is set
                // back to false almost at once.
                return new MvxCommand(() =>
                {
                    IsRefreshing = true;
                    Task.Run(() =>
                    {
                        LoadFromStart(true);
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

        /// <summary>
        /// Sends a new DTO that carries only Id, User and the Cancelled status. The item from the
        /// list is changed only after the server accepts the update.
        /// </summary>
        private async void DoCancelRequestCommand(LeaveRequestDto req)
        {
            bool confirm = await Prompt.ConfirmAsync("Are you sure you want to cancel this leave request?", TextSource.GetText("msgConfirm"), "Yes", TextSource.GetText("msgCancel"));

            if (!confirm)
            {
                return;
            }
            // The indicator turned on here is turned off by the Publish after the try/catch, which
            // runs on success, on rejection and after a caught exception.
            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = true,
            });
            try
            {
                var leaveReq = new LeaveRequestDto();
                leaveReq.Id = req.Id;
                leaveReq.User = CurrentUser;
                leaveReq.Status = LeaveRequestStatus.Cancelled;
                var result = await AttendanceDelegate.UpdateLeaveRequest(leaveReq);
                if (result.IsValid)
                {
                    // Changing req updates the object already in LeaveRequests, so the list keeps
                    // its order and no reload is needed.
                    req.Status = LeaveRequestStatus.Cancelled;
                    await RaisePropertyChanged(() => LeaveRequests);
                    // The message carries the same req, so a listener can read its NoOfDays and
                    // LeaveType; LeavesSummaryViewModel uses them to add the days back.
                    Messenger.Publish(new LeaveRequestCancelledMessage(this, req));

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
                    // When the server rejects the change, the list is loaded again from the first
                    // page.
                    Task.Run(() =>
                    {
                        LoadFromStart(true);
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }

            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = false,
            });
        }

        /// <summary>
        /// Loads one page and appends it. The method is async void, so callers cannot wait for it;
        /// the order of loads comes only from _loading.
        /// </summary>
        public async void DoLoadCommand(bool showProgress = true)
        {
            if (StopLoading)
            {
                return;
            }
            // Waits for an earlier load or reset to finish, so LastLeaveDate is read only after
            // the previous step has moved or cleared it.
            await _loading.WaitAsync();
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
                searchRequest.CycleId = CurrentCycleId;
                searchRequest.LastDate = LastLeaveDate;
                var reponse = await AttendanceDelegate.GetUserLeaveRequests(searchRequest);
                if (reponse != null && reponse.IsValid)
                {
                    if (reponse.Data != null && reponse.Data.Count > 0)
                    {
                        LeaveRequests.AddRange(reponse.Data);
                        // The next page is asked for after whichever item the server returned last
                        // in this one.
                        LastLeaveDate = reponse.Data.Last().CreatedDate;
                    }
                    else
                    {
                        // An empty page marks the end of the data. From then on every call returns
                        // at once until LoadFromStart clears StopLoading.
                        StopLoading = true;
                    }
                    await RaisePropertyChanged(() => LeaveRequests);
                }
                else
                {
                    var errMsg = MelneTixHelper.GetErrorMessage(reponse.ErrorMessages);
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
            // Lets the next waiting load or LoadFromStart go on. It is reached after success, a
            // rejected response and a caught exception.
            _loading.Release();
        }

        /// <summary>
        /// Empties the list and loads it again from the first page, once a load under way has
        /// ended.
        /// </summary>
        private async void LoadFromStart(bool showProgress)
        {
            // Waiting here keeps a page that is still loading from being added to the new list
            // after the reset.
            await _loading.WaitAsync();
            LeaveRequests = new List<LeaveRequestDto>();
            LastLeaveDate = null;
            StopLoading = false;
            // The semaphore is released before DoLoadCommand is called, because that method takes
            // it again. With a count of one, holding it across the call would leave that wait
            // blocked for good.
            _loading.Release();

            DoLoadCommand(showProgress);
        }

        public override void DisposeImpl()
        {
            // Ends the LeaveRequestAddedMessage subscription before the base cleanup runs.
            _reloadRequests.Dispose();
            base.DisposeImpl();
        }
    }
}
