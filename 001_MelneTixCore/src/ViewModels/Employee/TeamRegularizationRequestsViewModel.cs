/*
 * Shows a manager the regularization requests of their team in three lists: pending, approved, and
 * rejected-or-cancelled. The manager can approve or reject one request, or approve all pending
 * ones. Every list is derived from AllRequests: DoLoadCommand assigns it from the server, and its
 * setter runs FilterRequests to rebuild and announce the three status lists. After the server
 * accepts an approve or reject call, the status is changed on the already-loaded objects and
 * FilterRequests runs again, so items move between lists without a reload. Each server call is
 * bracketed by busy-indicator messages published with IsActive true and then false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Commands;
using MelneTix.Core.Attendance.Contract;
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.Utils;
using MelneTix.Core.ViewModels.Common;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;

namespace MelneTix.Core.ViewModels.Employee
{
    public class TeamRegularizationRequestsViewModel : BaseViewModel
    {
        /// <summary>
        /// Full set returned by the last successful load. The three status lists below are
        /// projections of it and are only rebuilt through FilterRequests.
        /// </summary>
        private List<RegularizationRequestDto> _allRequests;
        private List<RegularizationRequestDto> _pendingRequests;
        private List<RegularizationRequestDto> _approvedRequests;
        private List<RegularizationRequestDto> _rejectedRequests;
        private MvxCommand _approveAllCommand;
        private MvxCommand<RegularizationRequestDto> _approveCommand;
        private MvxCommand<RegularizationRequestDto> _rejectCommand;
        private bool _isRefreshing;

        private IAttendanceDelegate AttendanceDelegate { get; set; }

        /// <summary>
        /// Assigning this replaces the source data and immediately re-partitions it. The property
        /// itself raises no change notification; the derived lists raise their own.
        /// </summary>
        public List<RegularizationRequestDto> AllRequests
        {
            get => _allRequests;
            set
            {
                _allRequests = value;
                FilterRequests();
            }
        }

        public List<RegularizationRequestDto> PendingRequests
        {
            get => _pendingRequests;
            set
            {
                _pendingRequests = value;
                RaisePropertyChanged(() => PendingRequests);
            }
        }

        public List<RegularizationRequestDto> ApprovedRequests
        {
            get => _approvedRequests;
            set
            {
                _approvedRequests = value;
                RaisePropertyChanged(() => ApprovedRequests);
            }
        }

        public List<RegularizationRequestDto> RejectedRequests
        {
            get => _rejectedRequests;
            set
            {
                _rejectedRequests = value;
                RaisePropertyChanged(() => RejectedRequests);
            }
        }

        public TeamRegularizationRequestsViewModel(IAttendanceDelegate attendanceDelegate)
        {
            Title = "Regularization Requests";
            AttendanceDelegate = attendanceDelegate;
        }

        /// <summary>
        /// Splits AllRequests by status into three new lists, each ordered newest CreatedDate
        /// first. Each list is assigned through its setter so it raises a change notification.
        /// Example: statuses Pending, Cancelled, Rejected, Approved give one pending, one approved
        /// and two rejected items, because cancelled requests are grouped with rejected ones.
        /// </summary>
        private void FilterRequests()
        {
            PendingRequests = AllRequests
                .Where(x => x.Status == RegularizationRequestStatus.Pending)
                .OrderByDescending(x => x.CreatedDate)
                .ToList();

            ApprovedRequests = AllRequests
                .Where(x => x.Status == RegularizationRequestStatus.Approved)
                .OrderByDescending(x => x.CreatedDate)
                .ToList();

            RejectedRequests = AllRequests
                .Where(x => x.Status == RegularizationRequestStatus.Rejected || x.Status == RegularizationRequestStatus.Cancelled)
                .OrderByDescending(x => x.CreatedDate)
                .ToList();
        }

        public ICommand ApproveAllCommand
        {
            get
            {
                // Created on first access and cached, so repeated reads by bindings return the
                // same command instance.
                _approveAllCommand = _approveAllCommand ?? new MvxCommand(DoApproveAllCommand);
                return _approveAllCommand;
            }
        }

        /// <summary>
        /// Runs as async void from the command, so failures after confirmation are caught here
        /// rather than propagated. The busy indicator is switched off after the try/catch whether
        /// the call succeeded, was refused or threw.
        /// </summary>
        private async void DoApproveAllCommand()
        {
            // With nothing to approve, it alerts and leaves before asking for confirmation or
            // touching the busy indicator.
            if (PendingRequests.IsNullOrEmpty())
            {
                Prompt.Alert("You have no pending requests");
                return;
            }

            var result = await Prompt.ConfirmAsync("Are you sure you want to approve all the requests?",
                TextSource.GetText("msgConfirm"), "Yes", "No");
            if (!result)
            {
                return;
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                // Only the acting user's id is sent, without the cycle id used when loading.
                var request = new UserSearchDto
                {
                    UserId = CurrentUserId,
                };
                var response = await AttendanceDelegate.ApproveAllRegularizationRequests(request);

                if (response.IsValid)
                {
                    // The pending requests are marked approved; rejected or cancelled ones keep
                    // their status.
                    foreach (var requestDto in PendingRequests)
                    {
                        requestDto.Status = RegularizationRequestStatus.Approved;
                    }

                    // Re-partitions the same objects, so the just-approved items move from the
                    // pending list to the approved list without another server call.
                    FilterRequests();

                    // The success notice goes out through the same BackgroundActivityMessage type
                    // with IsActive still true. The message at the end of the method then sets
                    // IsActive to false.
                    Messenger.Publish(new BackgroundActivityMessage(this)
                    {
                        MessageType = MessageType.Success,
                        IsActive = true,
                        Message = "All requests have been approved."
                    });
                }
                else
                {
                    // When the server refuses the batch, local statuses are left unchanged and the
                    // joined error messages are shown.
                    var description = MelneTixHelper.GetErrorMessage(response.ErrorMessages);
                    Prompt.Alert(description);
                }
            }
            catch (Exception exception)
            {
                // Network or service exceptions are reported with the connection-error text
                // instead of escaping the async void method, and the lists stay as they were.
                ExceptionHandler.HandleException(exception, TextSource.GetText("msgConnectionError"), false);
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }

        public ICommand ApproveCommand
        {
            get
            {
                _approveCommand = _approveCommand ?? new MvxCommand<RegularizationRequestDto>(DoApproveCommand);
                return _approveCommand;
            }
        }

        /// <summary>
        /// Approves one request after confirmation. It sends a new DTO holding only the request id,
        /// the acting user and the new status, not the bound object. The bound object's status is
        /// changed only once the server accepts.
        /// </summary>
        public async void DoApproveCommand(RegularizationRequestDto request)
        {
            var result = await Prompt.ConfirmAsync("Are you sure you want to approve this regularization request?",
                TextSource.GetText("msgConfirm"), "Yes", TextSource.GetText("msgCancel"));
            if (!result)
            {
                return;
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                var updateRequest = new RegularizationRequestDto
                {
                    Id = request.Id,
                    User = new UserDto { Id = CurrentUserId },
                    Status = RegularizationRequestStatus.Approved
                };
                var response = await AttendanceDelegate.UpdateRegularizationRequest(updateRequest);

                if (response.IsValid)
                {
                    // Changing the loaded instance and then refiltering moves it from the pending
                    // list to the approved list in place.
                    request.Status = RegularizationRequestStatus.Approved;
                    FilterRequests();
                }
                else
                {
                    var description = MelneTixHelper.GetErrorMessage(response.ErrorMessages);
                    Prompt.Alert(description);
                    // On a refused update, the whole list is fetched again so it reflects
                    // server-side statuses. The reload runs on a thread-pool task and is not
                    // awaited.
                    System.Threading.Tasks.Task.Run(() => { DoLoadCommand(); });
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, TextSource.GetText("msgConnectionError"), false);
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }

        public ICommand RejectCommand
        {
            get
            {
                _rejectCommand = _rejectCommand ?? new MvxCommand<RegularizationRequestDto>(DoRejectCommand);
                return _rejectCommand;
            }
        }

        /// <summary>
        /// Same flow as DoApproveCommand with Rejected as the target status. On success the item
        /// moves to RejectedRequests, the list that also holds cancelled requests.
        /// </summary>
        public async void DoRejectCommand(RegularizationRequestDto request)
        {
            var result = await Prompt.ConfirmAsync("Are you sure you want to reject this regularization request?",
                TextSource.GetText("msgConfirm"), "Yes", TextSource.GetText("msgCancel"));
            if (!result)
            {
                return;
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                var updateRequest = new RegularizationRequestDto
                {
                    Id = request.Id,
                    User = new UserDto { Id = CurrentUserId },
                    Status = RegularizationRequestStatus.Rejected
                };
                var response = await AttendanceDelegate.UpdateRegularizationRequest(updateRequest);

                if (response.IsValid)
                {
                    request.Status = RegularizationRequestStatus.Rejected;
                    FilterRequests();
                }
                else
                {
                    var description = MelneTixHelper.GetErrorMessage(response.ErrorMessages);
                    Prompt.Alert(description);
                    System.Threading.Tasks.Task.Run(() => { DoLoadCommand(); });
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, TextSource.GetText("msgConnectionError"), false);
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        public ICommand ReloadCommand
        {
            get
            {
                // A new command is built on every get, unlike the cached commands. The load is
                // queued on a thread-pool task and not awaited, so IsRefreshing returns to false
                // as soon as the task is started, not when data arrives.
                return new MvxCommand(() =>
                {
                    IsRefreshing = true;

                    System.Threading.Tasks.Task.Run(() => { DoLoadCommand(); });

                    IsRefreshing = false;
                });
            }
        }

        private MvxCommand _loadCommand;
        public ICommand LoadCommand
        {
            get
            {
                _loadCommand = _loadCommand ?? new MvxCommand(DoLoadCommand);
                return _loadCommand;
            }
        }

        /// <summary>
        /// Fetches the manager's requests for the current user and cycle. A valid response with
        /// null Data leaves the previous lists unchanged. Otherwise, assigning AllRequests rebuilds
        /// all three status lists.
        /// </summary>
        public async void DoLoadCommand()
        {
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                var request = new UserSearchDto
                {
                    UserId = CurrentUserId,
                    CycleId = CurrentCycleId
                };
                var response = await AttendanceDelegate.GetManagerRegularizationRequests(request);

                if (response.IsValid)
                {
                    if (response.Data != null)
                    {
                        AllRequests = response.Data;
                    }
                }
                else
                {
                    var description = MelneTixHelper.GetErrorMessage(response.ErrorMessages);
                    Prompt.Alert(description);
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException(exception, TextSource.GetText("msgConnectionError"), false);
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }
    }
}
