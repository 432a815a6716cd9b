/*
 * Loads the manager's team attendance logs for one day through IAttendanceDelegate and keeps them
 * in AttendanceLogs for the screen to bind to. Setting SelectedDate or running LoadCommand or
 * ReloadCommand calls DoLoadCommand, which builds a search from the current user, organization,
 * cycle and date. Marking a member absent opens MarkAbsentViewModel and waits for its result. When
 * that result is a leave, the day is loaded again without the busy overlay.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using MelneTix.Core.Attendance.Contract;
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.ViewModels.Common;
using Calnetro.Core.Core;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;

namespace MelneTix.Core.ViewModels.Employee
{
    /// <summary>
    /// A manager's team on one day: who checked in and out, who is on leave, and marking a member
    /// absent.
    /// </summary>
    public class TeamAttendanceLogsViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as an empty list, so a binding made before the first load gets no null.
        /// </summary>
        private List<ManagerAttendanceLogDto> _attendanceLogs = new List<ManagerAttendanceLogDto>();
        /// <summary>
        /// Starts as today with no time part, which the setter also keeps.
        /// </summary>
        private DateTime _selectedDate = DateTime.Today;
        private bool _isRefreshing;
        private MvxCommand<ManagerAttendanceLogDto> _markAsAbsentCommand;
        private MvxCommand<bool> _loadCommand;

        private IAttendanceDelegate AttendanceDelegate { get; set; }

        public TeamAttendanceLogsViewModel(IAttendanceDelegate attendanceDelegate)
        {
            Title = "Attendance Logs";
            AttendanceDelegate = attendanceDelegate;
        }

        public List<ManagerAttendanceLogDto> AttendanceLogs
        {
            get => _attendanceLogs;
            set
            {
                _attendanceLogs = value;
                RaisePropertyChanged(() => AttendanceLogs);
            }
        }

        /// <summary>
        /// The day shown, local; setting it loads that day.
        /// </summary>
        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                // Only the date is kept, e.g. a value at 14:30 becomes that day at 00:00.
                _selectedDate = value.Date;
                RaisePropertyChanged(() => SelectedDate);
                // Each set reloads with the overlay, even when the day is unchanged.
                DoLoadCommand();
            }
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

        public ICommand MarkAsAbsentCommand
        {
            get
            {
                // Created on first read and reused after that.
                _markAsAbsentCommand = _markAsAbsentCommand ?? new MvxCommand<ManagerAttendanceLogDto>(DoMarkAsAbsentCommand);
                return _markAsAbsentCommand;
            }
        }

        /// <summary>
        /// A non-null result is the leave the manager recorded; the day is loaded again so the row
        /// shows the member on leave.
        /// </summary>
        private async void DoMarkAsAbsentCommand(ManagerAttendanceLogDto log)
        {
            // The target view model gets the tapped row under "Log" and the shown day under
            // "Date".
            var parameter = new Dictionary<string, object>
            {
                { "Log", log },
                { "Date", SelectedDate }
            };
            var result = await NavigationService.Navigate<MarkAbsentViewModel, Dictionary<string, object>, LeaveRequestDto>(parameter);
            if (result != null)
            {
                // Passes false, so the reload shows no busy overlay over the returning screen.
                DoLoadCommand(false);
            }
        }

        public ICommand ReloadCommand
        {
            get
            {
                // A new command is built on each read of this property.
                return new MvxCommand(() =>
                {
                    IsRefreshing = true;
                    Task.Run(() => { DoLoadCommand(); });
                    IsRefreshing = false;
                });
            }
        }

        public ICommand LoadCommand
        {
            get
            {
                // The bool parameter is showProgress, so a binding can load with or without the
                // overlay.
                _loadCommand = _loadCommand ?? new MvxCommand<bool>(DoLoadCommand);
                return _loadCommand;
            }
        }

        public async void DoLoadCommand(bool showProgress = true)
        {
            if (showProgress)
            {
                // Paired with the publish at the end, which checks the same flag.
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });
            }
            try
            {
                var search = new AttendanceLogSearchDto
                {
                    ManagerId = CurrentUserId,
                    OrganizationId = CurrentOrganizationId,
                    CycleId = CurrentCycleId,
                    Date = SelectedDate.ToLocalUnSpecified()
                };
                var response = await AttendanceDelegate.GetManagerAttendanceLogs(search);
                if (response.IsValid)
                {
                    // A valid response with no data shows an empty list, not a null one.
                    AttendanceLogs = response.Data ?? new List<ManagerAttendanceLogDto>();
                }
                else
                {
                    // An invalid response keeps the logs already shown, and the server's error
                    // messages become one alert.
                    var description = MelneTixHelper.GetErrorMessage(response.ErrorMessages);
                    Prompt.Alert(description);
                }
            }
            catch (Exception exception)
            {
                // Any exception from the call is shown with the connection-error text, and the
                // logs already shown stay.
                ExceptionHandler.HandleException(exception, TextSource.GetText("msgConnectionError"), false);
            }
            // Runs after a valid response, an invalid one or a caught exception, so an overlay
            // turned on above is always turned off.
            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
            }
        }
    }
}
