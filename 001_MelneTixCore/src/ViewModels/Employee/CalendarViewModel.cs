/*
 * Loads the current user's calendar items for the current cycle and exposes them to the view as
 * two bindable lists. LoadCommand runs DoLoadCommand, which wraps the attendance service call in
 * busy-indicator messages on the messenger. On a good response it stores the full list in
 * AllEvents and a filtered, date-ordered copy in UpcomingEvents. Service errors are shown as an
 * alert, and exceptions go to the shared exception handler with a localized connection-error text.
 */
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using MvvmCross.Plugin.JsonLocalization;
using Calnetro.Core.Cache;
using System;
using MelneTix.Core.ViewModels.Common;
using MelneTix.Core.Attendance.Contract;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Commands;
using MelneTix.Core.Messages;
using System.Windows.Input;
using Calnetro.Core.Core;
using Calnetro.Core;
using Calnetro.Core.ExceptionHandling;
using System.Collections.Generic;
using Calnetro.Core.Messages;
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.Security;
using System.Linq;
using MelneTix.Core.Security.Contract.Dto;

namespace MelneTix.Core.ViewModels.Employee
{
    public class CalendarViewModel : BaseViewModel
    {
        /// <summary>
        /// Service given through the constructor; the load in this class goes through it.
        /// </summary>
        private IAttendanceDelegate AttendanceDelegate { get; set; }

        public CalendarViewModel(IAttendanceDelegate attendanceDelegate)
        {
            this.AttendanceDelegate = attendanceDelegate;
        }

         List<CalendarItemDto> _allEvents;
        
        /// <summary>
        /// The list exactly as the service returned it, neither filtered nor sorted. Setting it
        /// raises a change notification so bound views refresh.
        /// </summary>
        public List<CalendarItemDto> AllEvents
        {
            get
            {
                return _allEvents;
            }
            set
            {
                _allEvents = value;
                RaisePropertyChanged(() => AllEvents);
            }
        }

        List<CalendarItemDto> _upComingEvents;

        /// <summary>
        /// Subset of AllEvents built by DoLoadCommand; it is replaced as a whole on each load,
        /// never edited in place.
        /// </summary>
        public List<CalendarItemDto> UpcomingEvents
        {
            get
            {
                return _upComingEvents;
            }

            set
            {
                _upComingEvents = value;
                RaisePropertyChanged(() => UpcomingEvents);
            }
        }

        MvxCommand<CalendarItemDto> _selectedEventsCommand;

        public ICommand SelectedEventsCommand
        {
            get
            {
                // Created on first read and then reused, so bindings always get the same command
                // instance.
                _selectedEventsCommand = _selectedEventsCommand ?? new MvxCommand<CalendarItemDto>(DoSelectedEventsCommand);
                return _selectedEventsCommand;
            }
        }

        void DoSelectedEventsCommand(CalendarItemDto obj)
        {
           
        }

        MvxCommand _loadCommand;

        public ICommand LoadCommand
        {
            get
            {
                _loadCommand = _loadCommand ?? new MvxCommand(DoLoadCommand);
                return _loadCommand;
            }
        }

        /// <summary>
        /// async void so the command can start it without awaiting. The busy message is raised
        /// first and cleared at the end, after either branch or a caught exception.
        /// </summary>
        public async void DoLoadCommand()
        {
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });
            try
            {
                var search = new UserSearchDto() { UserId = CurrentUserId, CycleId = CurrentCycleId };
                var res = await AttendanceDelegate.GetUpcomingEvents(search);
                // A valid response with null Data is treated as a failure and goes to the error
                // alert.
                if (res.IsValid && res.Data != null)
                {
                    AllEvents = res.Data;
                    var from = DateTime.UtcNow.StartOfMonth();
                    // Keeps items whose calendar date is today or later in local time. Only date
                    // parts are compared, so an event earlier today still counts. Sorted oldest
                    // first.
                    UpcomingEvents = res.Data.Where(x => x.Date.Date >= DateTime.Now.Date).OrderBy(x => x.Date).ToList();
                }
                else
                {
                    string errorMessage = MelneTixHelper.GetErrorMessage(res.ErrorMessages);
                    Prompt.Alert(errorMessage);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }
    }
}
