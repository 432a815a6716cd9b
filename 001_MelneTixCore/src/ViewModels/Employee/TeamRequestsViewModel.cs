/*
 * Drives a manager's team screen. It loads counts of regularization, leave and expense requests
 * for the current user and cycle, and exposes commands that navigate to the team regularization,
 * leave, attendance log, expense and daily task screens. The navigation commands pass no
 * parameters and keep no state; only DoLoadCommand talks to the server, and the count properties
 * it sets raise change notifications. The busy indicator is published only on the first load, so
 * later loads update the counts without it.
 */
using System;
using System.Windows.Input;
using MvvmCross.Commands;
using MelneTix.Core.Attendance.Contract;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;

namespace MelneTix.Core.ViewModels.Employee
{
    public class TeamRequestsViewModel : BaseViewModel
    {
        /// <summary>
        /// Counts shown on this screen. They are set only from a valid GetTeamRequestsCount
        /// response and otherwise keep their last values, starting at zero.
        /// </summary>
        private int _regularizationCount;
        private int _leavesCount;
        private int _expenseCount;
        private bool _isRefreshing;
        private MvxCommand _regularizationRequestsCommand;
        private MvxCommand _leaveRequestsCommand;
        private MvxCommand _attendanceLogsCommand;
        private MvxCommand _expenseRequestsCommand;
        private MvxCommand _teamDailyTaskCommand;

        private IAttendanceDelegate _attendanceDelegate { get; set; }
        public int RegularizationCount
        {
            get => _regularizationCount;
            set
            {
                _regularizationCount = value;
                RaisePropertyChanged(() => RegularizationCount);
            }
        }

        public int LeavesCount
        {
            get => _leavesCount;
            set
            {
                _leavesCount = value;
                RaisePropertyChanged(() => LeavesCount);
            }
        }
        public int ExpenseCount
        {
            get => _expenseCount;
            set
            {
                _expenseCount = value;
                RaisePropertyChanged(() => ExpenseCount);
            }
        }

        public TeamRequestsViewModel(IAttendanceDelegate attendanceDelegate)
        {
            Title = "Team";
            _attendanceDelegate = attendanceDelegate;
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
                // Not cached, so each get builds a new command. The load runs on a thread-pool
                // task that is not awaited, so IsRefreshing is set back to false right after the
                // task is started.
                return new MvxCommand(() =>
                {
                    IsRefreshing = true;

                    System.Threading.Tasks.Task.Run(() => { DoLoadCommand(); });

                    IsRefreshing = false;
                });
            }
        }

        public ICommand RegularizationRequestsCommand
        {
            get
            {
                // Cached after first access, like the other navigation commands, so bindings
                // receive the same instance each time.
                _regularizationRequestsCommand = _regularizationRequestsCommand
                                                 ?? new MvxCommand(DoRegularizationRequestsCommand);
                return _regularizationRequestsCommand;
            }
        }

        public async void DoRegularizationRequestsCommand()
        {
            // Opens the team regularization list without passing any data. That view model gets
            // its list through its own load command.
            await NavigationService.Navigate<TeamRegularizationRequestsViewModel>();
        }

        public ICommand LeaveRequestsCommand
        {
            get
            {
                _leaveRequestsCommand = _leaveRequestsCommand
                                                 ?? new MvxCommand(DoLeaveRequestsCommand);
                return _leaveRequestsCommand;
            }
        }

        public async void DoLeaveRequestsCommand()
        {
           await NavigationService.Navigate<TeamLeaveRequestsViewModel>();
        }

        public ICommand AttendanceLogsCommand
        {
            get
            {
                _attendanceLogsCommand = _attendanceLogsCommand
                                     ?? new MvxCommand(DoAttendanceLogsCommand);
                return _attendanceLogsCommand;
            }
        }

        public async void DoAttendanceLogsCommand()
        {
            await NavigationService.Navigate<TeamAttendanceLogsViewModel>();
        }

        public ICommand ExpenseRequestsCommand
        {
            get
            {
                _expenseRequestsCommand = _expenseRequestsCommand
                                     ?? new MvxCommand(DoExpenseRequestsCommand);
                return _expenseRequestsCommand;
            }
        }

        public ICommand TeamDailyTaskCommand
        {
            get
            {
                _teamDailyTaskCommand = _teamDailyTaskCommand
                                        ?? new MvxCommand(DoTeamDailyTaskCommand);
                return _teamDailyTaskCommand;
            }
        }

        private async void DoTeamDailyTaskCommand()
        {
            await NavigationService.Navigate<Employee.DailyTask.TeamDailyTaskViewModel>();
        }
        public async void DoExpenseRequestsCommand()
        {
            await NavigationService.Navigate<Expense.TeamExpenseRequestsViewModel>();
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
        /// True until the first DoLoadCommand completes. It decides whether busy-indicator messages
        /// are published around the server call.
        /// </summary>
        private bool _isFirstLoad = true;

        public async void DoLoadCommand()
        {
            if (_isFirstLoad)
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });
            try
            {
                var request = new UserSearchDto
                {
                    UserId = CurrentUserId,
                    CycleId = CurrentCycleId
                };
                // Data is read without a null check when the response is valid, so a valid
                // response has to carry the counts object.
                var response = await _attendanceDelegate.GetTeamRequestsCount(request);

                if (response.IsValid)
                {
                    RegularizationCount = response.Data.RegularizationCount;
                    LeavesCount = response.Data.LeavesCount;
                    // The response field is named ExpensesCount while the bound property is
                    // ExpenseCount.
                    ExpenseCount = response.Data.ExpensesCount;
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
            if (_isFirstLoad)
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });

            // Cleared after the first attempt whether it succeeded, was refused or threw, so later
            // loads never show the busy indicator.
            _isFirstLoad = false;
        }
    }
}
