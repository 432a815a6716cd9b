/*
 * Holds the current user's leave totals for the current cycle and keeps them in step with
 * leave-request messages. DoLoadCommand fetches the summary, sets LeavesSummary and also adds it
 * to Session under "LeavesSummary". Between loads, the handlers for LeaveRequestAddedMessage and
 * LeaveRequestCancelledMessage change the loaded object in place by the request's NoOfDays, so the
 * numbers move without a call to the server. DisposeImpl ends both subscriptions.
 */
namespace MelneTix.Core.ViewModels.Employee
{
    using Attendance.Contract;
    using Attendance.Dto;
    using Common;
    using MvvmCross.Commands;
    using MvvmCross.Plugin.Messenger;
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Security.Contract.Dto;
    using Calnetro.Core.ExceptionHandling;
    using Messages;
    using Calnetro.Core.Messages;

    public class LeavesSummaryViewModel : BaseViewModel
    {
        private IAttendanceDelegate _attendanceDelegate { get; set; }
        /// <summary>
        /// Tokens for the two subscriptions made in the constructor; DisposeImpl disposes both.
        /// </summary>
        private MvxSubscriptionToken _leaveRequestAddedToken;
        private MvxSubscriptionToken _leaveRequestCancelledToken;

        private LeavesSummaryDto _leavesSummary;
        public LeavesSummaryDto LeavesSummary
        {
            get { return _leavesSummary; }
            set
            {
                _leavesSummary = value;
                RaisePropertyChanged(() => LeavesSummary);
            }
        }
        public LeavesSummaryViewModel(IAttendanceDelegate attendanceDelegate)
        {
            _attendanceDelegate = attendanceDelegate;
            // A new request raises RequestedDays and PendingDays by its NoOfDays and lowers the
            // remaining count for its type. For example, a 2-day PL request with RemainingPL at 10
            // leaves 8. Any other type changes only the two totals.
            _leaveRequestAddedToken = Messenger.Subscribe<LeaveRequestAddedMessage>((message) =>
            {
                // Until the first load, LeavesSummary is null and the message is ignored, so the
                // numbers then come only from the loaded data.
                if (message.NewRequest != null && LeavesSummary != null)
                {
                    var noOfDays = message.NewRequest.NoOfDays;
                    LeavesSummary.RequestedDays += noOfDays;
                    LeavesSummary.PendingDays += noOfDays;
                    if (message.NewRequest.LeaveType == LeaveType.LoP)
                    {
                        LeavesSummary.RemainingLoP -= noOfDays;
                    }
                    else if (message.NewRequest.LeaveType == LeaveType.PL)
                    {
                        LeavesSummary.RemainingPL -= noOfDays;
                    }
                    else if (message.NewRequest.LeaveType == LeaveType.Optional)
                    {
                        LeavesSummary.RemainingOptional -= noOfDays;
                    }
                    // Only fields of the existing object were changed and the property setter
                    // never ran, so this call is what notifies bindings.
                    RaisePropertyChanged(() => LeavesSummary);
                }
            });
            // Reverses the add handler. A 2-day PL cancel lowers RequestedDays and PendingDays by
            // 2 and raises RemainingPL by 2.
            _leaveRequestCancelledToken = Messenger.Subscribe<LeaveRequestCancelledMessage>((message) =>
            {
                if (message.Request != null && LeavesSummary != null)
                {
                    var noOfDays = message.Request.NoOfDays;
                    LeavesSummary.RequestedDays -= noOfDays;
                    LeavesSummary.PendingDays -= noOfDays;
                    if (message.Request.LeaveType == LeaveType.LoP)
                    {
                        LeavesSummary.RemainingLoP += noOfDays;
                    }
                    else if (message.Request.LeaveType == LeaveType.PL)
                    {
                        LeavesSummary.RemainingPL += noOfDays;
                    }
                    else if (message.Request.LeaveType == LeaveType.Optional)
                    {
                        LeavesSummary.RemainingOptional += noOfDays;
                    }
                    RaisePropertyChanged(() => LeavesSummary);
                }
            });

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
        public ICommand ReloadCommand
        {
            get
            {
                // A new command is built on every read of this property.
                return new MvxCommand(() =>
                {
                    // The load is started without waiting; it sets IsRefreshing back to false
                    // when it ends.
                    IsRefreshing = true;
                    Task.Run(() =>
                    {
                        DoLoadCommand();
                    });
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
        /// Runs for LoadCommand and, on a worker thread, for ReloadCommand. A response that is not
        /// valid leaves the previous summary and Session entry as they were, with no alert.
        /// </summary>
        public async void DoLoadCommand()
        {
            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = true,
            });
            try
            {
                UserSearchDto searchRequest = new UserSearchDto()
                {
                    UserId = CurrentUserId,
                    CycleId = CurrentCycleId,
                };
                var reponse = await _attendanceDelegate.GetUserLeavesSummary(searchRequest);
                if (reponse.IsValid)
                {
                    LeavesSummary = reponse.Data;
                    Session.Add("LeavesSummary", LeavesSummary);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }
            // Placed after the try/catch, so both the indicator and IsRefreshing are reset whether
            // the call succeeded, was rejected or threw.
            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = false,
            });
            IsRefreshing = false;
        }

        public override void DisposeImpl()
        {
            _leaveRequestAddedToken.Dispose();
            _leaveRequestCancelledToken.Dispose();
            base.DisposeImpl();
        }
    }
}
