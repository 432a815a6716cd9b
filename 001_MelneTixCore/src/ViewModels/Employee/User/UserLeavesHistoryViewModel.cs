/*
 * Lists the leave history of one user passed in at navigation. PrepareImpl takes the UserDto from
 * the parameters, and DoLoadCommand fetches that user's leave requests for the current cycle into
 * UserLeaves. Load and reload both go through DoLoadCommand, which publishes busy-indicator
 * messages around the server call and reports problems through an alert or the exception handler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using MvvmCross.Commands;
using MelneTix.Core.Attendance.Contract;
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;

namespace MelneTix.Core.ViewModels.Employee.User
{
    public class UserLeavesHistoryViewModel : BaseViewModel<Dictionary<string, object>, UserDto>
    {
        private UserDto _user;
        /// <summary>
        /// Prepare runs after the constructor, so this title replaces the one set there. The as
        /// cast leaves User null when the entry is not a UserDto. User must be set before
        /// DoLoadCommand runs, because the load reads User.Id.
        /// </summary>
        protected override void PrepareImpl(Dictionary<string, object> parameters)
        {
            Title = "Leaves History";
            if (parameters.TryGetValue("User", out var userObj))
            {
                User = userObj as UserDto;
            }
        }

        private IAttendanceDelegate AttendanceDelegate { get; set; }

        public UserDto User
        {
            get => _user;
            set
            {
                _user = value;
                RaisePropertyChanged(() => User);
            }
        }

        public UserLeavesHistoryViewModel(IAttendanceDelegate attendanceDelegate)
        {
            AttendanceDelegate = attendanceDelegate;
            Title = "User Leaves History";
        }

        private List<LeaveRequestDto> _userLeaves;
        public List<LeaveRequestDto> UserLeaves
        {
            get => _userLeaves;
            set
            {
                _userLeaves = value;
                RaisePropertyChanged(() => UserLeaves);
            }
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

        public ICommand ReloadCommand
        {
            get
            {
                // Not cached, so each get builds a new command. The load runs on a thread-pool
                // task that is not awaited, so IsRefreshing is set back to false as soon as the
                // task is queued.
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
        /// Requests the selected user's leaves for the current cycle, not the signed-in user's. A
        /// valid response with null Data keeps the previous list; a refused one alerts the joined
        /// error messages and also keeps it. Exceptions are handled here, and the busy indicator is
        /// cleared on every path.
        /// </summary>
        public async void DoLoadCommand()
        {
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                var request = new UserSearchDto
                {
                    UserId = User.Id,
                    CycleId = CurrentCycleId
                };
                var response = await AttendanceDelegate.GetUserLeavesHistory(request);

                if (response.IsValid)
                {
                    if (response.Data != null)
                    {
                        UserLeaves = response.Data;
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
