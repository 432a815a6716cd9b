/*
 * Manages a manager's view of team leave requests. It loads them from the attendance delegate,
 * splits them by status, and lets the manager approve or reject one request or approve all of
 * them. Loading assigns AllRequests, whose setter runs FilterRequests to rebuild the Pending,
 * Approved and Rejected lists. A successful approve or reject changes the status of the local item
 * and filters again, without reloading from the server. A failed update shows an alert and then
 * starts a background reload. Commands also navigate to the team calendar and to one user's leave
 * history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MelneTix.Core.Attendance.Contract;
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.Utils;
using MelneTix.Core.ViewModels.Common;
using Calnetro.Core;
using Calnetro.Core.ExceptionHandling;

namespace MelneTix.Core.ViewModels.Employee
{
    public class TeamLeaveRequestsViewModel : BaseViewModel
    {
        private IAttendanceDelegate AttendanceDelegate { get; set; }

        /// <summary>
        /// Holds the full unfiltered list. Its setter raises no change notice for itself; the views
        /// only see the three derived lists.
        /// </summary>
        private List<LeaveRequestDto> _allRequests;

        public List<LeaveRequestDto> AllRequests
        {
            get => _allRequests;
            set
            {
                _allRequests = value;
                FilterRequests();
            }
        }

        private List<LeaveRequestDto> _pendingRequests;

        public List<LeaveRequestDto> PendingRequests
        {
            get => _pendingRequests;
            set
            {
                _pendingRequests = value;
                RaisePropertyChanged(() => PendingRequests);
            }
        }

        private List<LeaveRequestDto> _approvedRequests;

        public List<LeaveRequestDto> ApprovedRequests
        {
            get => _approvedRequests;
            set
            {
                _approvedRequests = value;
                RaisePropertyChanged(() => ApprovedRequests);
            }
        }

        private List<LeaveRequestDto> _rejectedRequests;

        public List<LeaveRequestDto> RejectedRequests
        {
            get => _rejectedRequests;
            set
            {
                _rejectedRequests = value;
                RaisePropertyChanged(() => RejectedRequests);
            }
        }

        public TeamLeaveRequestsViewModel(IAttendanceDelegate attendanceDelegate)
        {
            Title = "Leave Requests";
            AttendanceDelegate = attendanceDelegate;
        }

        /// <summary>
        /// Rebuilds each list from AllRequests, newest CreatedDate first, and raises a change for
        /// all three. Rejected and Cancelled both land in RejectedRequests. For example, items with
        /// statuses Pending, Cancelled and Approved give one entry in each of the three lists.
        /// </summary>
        private void FilterRequests()
        {
            PendingRequests = AllRequests.Where(x => x.Status == LeaveRequestStatus.Pending).OrderByDescending(x => x.CreatedDate).ToList();
            ApprovedRequests = AllRequests.Where(x => x.Status == LeaveRequestStatus.Approved).OrderByDescending(x => x.CreatedDate).ToList();
            RejectedRequests = AllRequests.Where(x => x.Status == LeaveRequestStatus.Rejected || x.Status == LeaveRequestStatus.Cancelled).OrderByDescending(x => x.CreatedDate).ToList();
        }

        private MvxCommand _teamCalendarCommand;
        public System.Windows.Input.ICommand TeamCalendarCommand
        {
            get
            {
                _teamCalendarCommand = _teamCalendarCommand ?? new MvxCommand(DoTeamCalendarCommand);
                return _teamCalendarCommand;
            }
        }

        private async void DoTeamCalendarCommand()
        {
            // Opens the team calendar without a parameter; that view model fetches its own data.
            await NavigationService.Navigate<TeamCalendarViewModel>();
        }

        private MvxCommand _approveAllCommand;
        public System.Windows.Input.ICommand ApproveAllCommand
        {
            get
            {
                _approveAllCommand = _approveAllCommand ?? new MvxCommand(DoApproveAllCommand);
                return _approveAllCommand;
            }
        }

        private async void DoApproveAllCommand()
        {
            // Stops before asking for confirmation when there is nothing pending, so no request is
            // sent.
            if (PendingRequests.IsNullOrEmpty())
            {
                Prompt.Alert("You have no pending requests", null, "", "OK");
                return;
            }
            var confirmed = await Prompt.ConfirmAsync("Are you sure you want to approve all the requests?", TextSource.GetText("msgConfirm"), "Yes", "No");
            if (!confirmed)
            {
                return;
            }


            Messenger.Publish(new Calnetro.Core.Messages.BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                // Only the current user's id is sent, so the server decides which requests count
                // as pending for this manager.
                var response = await AttendanceDelegate.ApproveAllLeaveRequests(new UserSearchDto { UserId = CurrentUserId });
                if (response.IsValid)
                {
                    // On success the pending items are marked Approved; rejected or cancelled
                    // items keep their status.
                    foreach (var leaveRequest in PendingRequests)
                    {
                        leaveRequest.Status = LeaveRequestStatus.Approved;
                    }
                    // Moves the requests that were just approved out of PendingRequests and into
                    // ApprovedRequests.
                    FilterRequests();

                    // The success notice goes out as a background activity message with IsActive
                    // true and type Success. The IsActive false message published after the try
                    // block follows it.
                    Messenger.Publish(new Calnetro.Core.Messages.BackgroundActivityMessage(this) { MessageType = Calnetro.Core.Messages.MessageType.Success, IsActive = true, Message = "All requests have been approved." });
                }
                else
                {
                    // On failure the local lists are left unchanged and no reload is started,
                    // unlike the single approve and reject commands.
                    var errorMessage = MelneTixHelper.GetErrorMessage(response.ErrorMessages);
                    Prompt.Alert(errorMessage, null, "", "OK");
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
            }
            Messenger.Publish(new Calnetro.Core.Messages.BackgroundActivityMessage(this) { IsActive = false });
        }

        private MvxCommand<LeaveRequestDto> _approveCommand;
        public System.Windows.Input.ICommand ApproveCommand
        {
            get
            {
                _approveCommand = _approveCommand ?? new MvxCommand<LeaveRequestDto>(DoApproveCommand);
                return _approveCommand;
            }
        }

        /// <summary>
        /// The flow is confirm, then send the update, then apply the new status locally. Cancelling
        /// the confirmation returns before the busy indicator is shown.
        /// </summary>
        public async void DoApproveCommand(LeaveRequestDto request)
        {
            var confirmed = await Prompt.ConfirmAsync("Are you sure you want to approve this leave request?", TextSource.GetText("msgConfirm"), "Yes", TextSource.GetText("msgCancel"));
            if (!confirmed)
            {
                return;
            }
            Messenger.Publish(new Calnetro.Core.Messages.BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                // The update carries only the request id, the owner's id, the current user as
                // manager, and the new status; none of the other fields of the request are copied.
                LeaveRequestDto dto = new LeaveRequestDto { Id = request.Id, User = new UserDto { Id = request.User.Id }, Manager = new UserDto { Id = CurrentUserId }, Status = LeaveRequestStatus.Approved };
                var response = await AttendanceDelegate.UpdateLeaveRequest(dto);
                if (response.IsValid)
                {
                    // Changing the passed item in place works because it is the same object held
                    // in AllRequests, so FilterRequests moves it between lists.
                    request.Status = LeaveRequestStatus.Approved;
                    FilterRequests();
                }
                else
                {
                    var errorMessage = MelneTixHelper.GetErrorMessage(response.ErrorMessages);
                    Prompt.Alert(errorMessage, null, "", "OK");
                    // The alert is not awaited, and the reload runs on the thread pool without
                    // being awaited, so the lists are refreshed from the server after a failed
                    // update.
                    _ = Task.Run(() => { DoLoadCommand(); });
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
            }
            Messenger.Publish(new Calnetro.Core.Messages.BackgroundActivityMessage(this) { IsActive = false });
        }

        private MvxCommand<LeaveRequestDto> _rejectCommand;
        public System.Windows.Input.ICommand RejectCommand
        {
            get
            {
                _rejectCommand = _rejectCommand ?? new MvxCommand<LeaveRequestDto>(DoRejectCommand);
                return _rejectCommand;
            }
        }

        /// <summary>
        /// Same flow as DoApproveCommand, but it sends and applies Rejected, so the item moves into
        /// RejectedRequests.
        /// </summary>
        public async void DoRejectCommand(LeaveRequestDto request)
        {
            var confirmed = await Prompt.ConfirmAsync("Are you sure you want to reject this leave request?", TextSource.GetText("msgConfirm"), "Yes", TextSource.GetText("msgCancel"));
            if (!confirmed)
            {
                return;
            }
            Messenger.Publish(new Calnetro.Core.Messages.BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                LeaveRequestDto dto = new LeaveRequestDto { Id = request.Id, User = new UserDto { Id = request.User.Id }, Manager = new UserDto { Id = CurrentUserId }, Status = LeaveRequestStatus.Rejected };
                var response = await AttendanceDelegate.UpdateLeaveRequest(dto);
                if (response.IsValid)
                {
                    request.Status = LeaveRequestStatus.Rejected;
                    FilterRequests();
                }
                else
                {
                    var errorMessage = MelneTixHelper.GetErrorMessage(response.ErrorMessages);
                    Prompt.Alert(errorMessage, null, "", "OK");
                    _ = Task.Run(() => { DoLoadCommand(); });
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
            }
            Messenger.Publish(new Calnetro.Core.Messages.BackgroundActivityMessage(this) { IsActive = false });
        }

        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        /// <summary>
        /// A new command object is created each time this property is read.
        /// </summary>
        public System.Windows.Input.ICommand ReloadCommand => new MvxCommand(() =>
        {
            IsRefreshing = true;
            _ = Task.Run(() => { DoLoadCommand(); });
            // IsRefreshing drops back to false as soon as the load has been started, not when it
            // finishes; the load's own busy messages cover the actual fetch.
            IsRefreshing = false;
        });

        private MvxCommand<LeaveRequestDto> _selectedUserLeavesCommand;
        public System.Windows.Input.ICommand SelectedUserLeavesCommand
        {
            get
            {
                _selectedUserLeavesCommand = _selectedUserLeavesCommand ?? new MvxCommand<LeaveRequestDto>(DoSelectedUserLeavesCommand);
                return _selectedUserLeavesCommand;
            }
        }

        private async void DoSelectedUserLeavesCommand(LeaveRequestDto leaves)
        {
            // Passes the request's owner under the "User" key. The UserDto result of the
            // navigation is awaited but not used.
            var parameter = new Dictionary<string, object> { { "User", leaves.User } };
            await NavigationService.Navigate<ViewModels.Employee.User.UserLeavesHistoryViewModel, Dictionary<string, object>, UserDto>(parameter);
        }

        private MvxCommand _loadCommand;
        public System.Windows.Input.ICommand LoadCommand
        {
            get
            {
                _loadCommand = _loadCommand ?? new MvxCommand(DoLoadCommand);
                return _loadCommand;
            }
        }

        /// <summary>
        /// The search uses only the current user and cycle, with no date. It is called by
        /// LoadCommand, by ReloadCommand, and after a failed approve or reject.
        /// </summary>
        public async void DoLoadCommand()
        {
            Messenger.Publish(new Calnetro.Core.Messages.BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                UserSearchDto searchRequest = new UserSearchDto { UserId = CurrentUserId, CycleId = CurrentCycleId };
                var response = await AttendanceDelegate.GetManagerLeaveRequests(searchRequest);
                if (response.IsValid)
                {
                    // A valid response with null data leaves AllRequests and the three lists as
                    // they were.
                    if (response.Data != null)
                    {
                        AllRequests = response.Data;
                    }
                }
                else
                {
                    var errorMessage = MelneTixHelper.GetErrorMessage(response.ErrorMessages);
                    Prompt.Alert(errorMessage, null, "", "OK");
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
            }

            Messenger.Publish(new Calnetro.Core.Messages.BackgroundActivityMessage(this) { IsActive = false });
        }
    }
}
