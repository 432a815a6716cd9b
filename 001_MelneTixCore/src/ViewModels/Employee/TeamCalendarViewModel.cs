/*
 * Loads a team calendar view: upcoming events plus the team's leave requests for a chosen date,
 * both fetched through the attendance delegate. LoadCommand runs Load, which fetches events and
 * then leaves using one shared search request. SelectedDateCommand fetches only the leaves again
 * for the current SelectedDate. Each operation wraps its work between a busy-on and a busy-off
 * background activity message. Invalid responses are shown to the user as an alert, and thrown
 * exceptions go to the exception handler.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Commands;
using MelneTix.Core.Attendance.Contract;
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using Calnetro.Core.Core;
using Calnetro.Core.ExceptionHandling;

namespace MelneTix.Core.ViewModels.Employee
{
    public class TeamCalendarViewModel : BaseViewModel
    {
        public IAttendanceDelegate AttendanceDelegate { get; set; }

        public TeamCalendarViewModel(IAttendanceDelegate attendanceDelegate)
        {
            AttendanceDelegate = attendanceDelegate;
            Title = "Team calendar";
        }

        /// <summary>
        /// Both fetches send this date through ToLocalUnSpecified; until the view assigns it, the
        /// date is default(DateTime).
        /// </summary>
        private DateTime _selectedDate;
        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                _selectedDate = value;
                RaisePropertyChanged(() => SelectedDate);
            }
        }

        private List<LeaveRequestDto> _teamLeaveRequests;
        public List<LeaveRequestDto> TeamLeaveRequests
        {
            get => _teamLeaveRequests;
            set
            {
                _teamLeaveRequests = value;
                RaisePropertyChanged(() => TeamLeaveRequests);
            }
        }

        private MvxCommand _selectedDateCommand;
        public System.Windows.Input.ICommand SelectedDateCommand
        {
            get
            {
                // The command is built on first read and the same instance is returned afterwards.
                _selectedDateCommand = _selectedDateCommand ?? new MvxCommand(DoSelectedDateCommand);
                return _selectedDateCommand;
            }
        }

        private List<CalendarItemDto> _allEvents;
        public List<CalendarItemDto> AllEvents
        {
            get => _allEvents;
            set
            {
                _allEvents = value;
                RaisePropertyChanged(() => AllEvents);
            }
        }

        /// <summary>
        /// Refreshes only TeamLeaveRequests for the current SelectedDate; AllEvents keeps whatever
        /// Load last set.
        /// </summary>
        private async void DoSelectedDateCommand()
        {
            Messenger.Publish(new Calnetro.Core.Messages.BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                // The current user, the selected date and the current cycle together pick which
                // team leaves come back.
                UserSearchDto searchRequest = new UserSearchDto { UserId = CurrentUser.Id, DateTime = SelectedDate.ToLocalUnSpecified(), CycleId = CurrentCycleId };
                var response = await AttendanceDelegate.GetTeamLeavesByDate(searchRequest);
                if (response.IsValid)
                {
                    TeamLeaveRequests = response.Data;
                }
                else
                {
                    // On an invalid response TeamLeaveRequests keeps its previous value, and the
                    // server's error messages are shown in a single alert.
                    var errorMessage = MelneTixHelper.GetErrorMessage(response.ErrorMessages);
                    Prompt.Alert(errorMessage, null, "", "OK");
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
            }

            // This is outside the try, so the busy indicator is switched off after success, an
            // invalid response, or a caught exception alike.
            Messenger.Publish(new Calnetro.Core.Messages.BackgroundActivityMessage(this) { IsActive = false });
        }

        private MvxCommand _loadCommand;
        public System.Windows.Input.ICommand LoadCommand
        {
            get
            {
                _loadCommand = _loadCommand ?? new MvxCommand(Load);
                return _loadCommand;
            }
        }

        private async void Load()
        {
            Messenger.Publish(new Calnetro.Core.Messages.BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                UserSearchDto searchRequest = new UserSearchDto { UserId = CurrentUser.Id, DateTime = SelectedDate.ToLocalUnSpecified(), CycleId = CurrentCycleId };
                var eventsResponse = await AttendanceDelegate.GetUpcomingEvents(searchRequest);
                // If the response is invalid or carries no data, AllEvents is left as it was and
                // no alert is shown.
                if (eventsResponse.IsValid && eventsResponse.Data != null)
                {
                    AllEvents = eventsResponse.Data;
                }

                // The same search request is reused. The leaves call still runs when the events
                // response was invalid, but not when GetUpcomingEvents threw, because the catch
                // skips the rest of the try.
                var leavesResponse = await AttendanceDelegate.GetTeamLeavesByDate(searchRequest);
                if (leavesResponse.IsValid)
                {
                    TeamLeaveRequests = leavesResponse.Data;
                }
                else
                {
                    var errorMessage = MelneTixHelper.GetErrorMessage(leavesResponse.ErrorMessages);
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
