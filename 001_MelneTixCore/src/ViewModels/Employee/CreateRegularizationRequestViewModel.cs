/*
 * Backs a screen for correcting one day's attendance. Navigation passes in an attendance log, and
 * its date and stored check-in and check-out times are copied into bindable properties in local
 * time. The user edits the times and enters a reason. Submit validates the fields, puts the times
 * back on the log's day and sends them as UTC through the attendance delegate. On success it
 * announces the new request and closes the screen, returning that request.
 */
using System;
using System.Windows.Input;
using MelneTix.Core.Attendance.Contract;
using MelneTix.Core.Attendance.Dto;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using System.Collections.Generic;
using MelneTix.Core.ViewModels.Common;
using System.Linq;
using MelneTix.Core.Messages;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;

namespace MelneTix.Core.ViewModels.Employee
{
    /// <summary>
    /// Opens with a dictionary of named parameters and, when closed after a successful submit,
    /// returns the created RegularizationRequestDto.
    /// </summary>
    public class CreateRegularizationRequestViewModel : BaseViewModel<Dictionary<string, object>, RegularizationRequestDto>
    {
        AttendanceLogDto _log;
        DateTime _date;
        DateTime _checkInTime;
        DateTime _checkOutTime;
        string _reason;
        MvxCommand _submitCommand;
        MvxCommand _loadCommand;

        public CreateRegularizationRequestViewModel(IAttendanceDelegate attendanceDelegate)
        {
            Title = TextSource.GetText("msgRegularizeRequest");

            AttendanceDelegate = attendanceDelegate;
        }

        public IAttendanceDelegate AttendanceDelegate { get; set; }

        /// <summary>
        /// Only a "Log" entry is read. A null dictionary or a missing key leaves every field at its
        /// default, so IsValid later stops at the date check. The value is cast directly, so an
        /// object of any other type under that key throws.
        /// </summary>
        protected override void PrepareImpl(Dictionary<string, object> parameters)
        {

             if (parameters != null)
            {
                if (parameters.TryGetValue("Log", out object log))
                {
                    Log = (AttendanceLogDto)log;
                    Date = Log.Date;
                    if (Log.CheckInTime.HasValue)
                    {
                        // ToLocalTime treats an Unspecified kind as UTC, so the stored time is
                        // shown in the device's zone. A missing check-in or check-out is left at
                        // its default and fails validation.
                        CheckInTime = (Log.CheckInTime.Value).ToLocalTime();
                    }
                    if (Log.CheckOutTime.HasValue)
                    {
                        CheckOutTime = (Log.CheckOutTime.Value).ToLocalTime();
                    }
                }
            }


        }

        public AttendanceLogDto Log
        {
            get { return _log; }
            set
            {
                _log = value;
                RaisePropertyChanged(() => Log);
            }
        }

        public DateTime Date
        {
            get { return _date; }
            set
            {
                _date = value;
                RaisePropertyChanged(() => Date);
            }
        }

        public DateTime CheckInTime
        {
            get { return _checkInTime; }
            set
            {
                _checkInTime = value;
                RaisePropertyChanged(() => CheckInTime);
            }
        }
        public DateTime CheckOutTime
        {
            get { return _checkOutTime; }
            set
            {
                _checkOutTime = value;
                RaisePropertyChanged(() => CheckOutTime);
            }
        }

        public string Reason
        {
            get { return _reason; }
            set
            {
                _reason = value;
                RaisePropertyChanged(() => Reason);
            }
        }


        /// <summary>
        /// Fields are checked in a fixed order and only the first missing one is alerted.
        /// default(DateTime) counts as not entered, and a reason made only of whitespace is
        /// rejected.
        /// </summary>
        bool IsValid()
        {
            if (Date == default(DateTime))
            {
                Prompt.Alert("Please enter date");
                return false;
            }


            if (CheckInTime == default(DateTime))
            {
                Prompt.Alert("Please enter check in time");
                return false;
            }

            if (CheckOutTime == default(DateTime))
            {
                Prompt.Alert("Please enter check out time");
                return false;
            }

            if (string.IsNullOrWhiteSpace(Reason))
            {
                Prompt.Alert("Please enter reason");
                return false;
            }

            return true;
        }

        #region Commands

        public ICommand SubmitCommand
        {
            get
            {
                // Created on first read and then reused, so bindings always get the same command
                // instance.
                _submitCommand = _submitCommand ?? new MvxCommand(DoSubmitCommand);
                return _submitCommand;
            }
        }

        /// <summary>
        /// Validation runs before the busy indicator is shown, so an invalid form returns without
        /// publishing any activity message. The closing IsActive=false message is reached after a
        /// success, after a server error and after a caught exception.
        /// </summary>
        public async void DoSubmitCommand()
        {
            if (!IsValid())
            {
                return;
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                // Only the hour, minute and second of the edited values are kept, placed on the
                // log's day. A check-in picked as 09:30:15 becomes that day at 09:30:15, and
                // milliseconds are dropped.
                DateTime checkIn = new DateTime(Log.Date.Year, Log.Date.Month, Log.Date.Day, CheckInTime.Hour, CheckInTime.Minute, CheckInTime.Second);
                DateTime checkOut = new DateTime(Log.Date.Year, Log.Date.Month, Log.Date.Day, CheckOutTime.Hour, CheckOutTime.Minute, CheckOutTime.Second);

                RegularizationRequestDto regularizationRequest = new RegularizationRequestDto();
                regularizationRequest.User = CurrentUser;
                regularizationRequest.Cycle = new CycleDto() { Id = CurrentCycleId };
                regularizationRequest.Date = Date;
                // The combined values have Unspecified kind, which ToUniversalTime treats as local
                // time, reversing the local conversion done in PrepareImpl.
                regularizationRequest.InTime = checkIn.ToUniversalTime();
                regularizationRequest.OutTime = checkOut.ToUniversalTime();
                regularizationRequest.Reason = Reason;

                var response = await AttendanceDelegate.CreateRegularizationRequest(regularizationRequest);

                if (response.IsValid)
                {
                    // Listeners receive the created request before the screen closes, and the same
                    // response data is the close result.
                    Messenger.Publish(new RegularizationRequestAddedMessage(this, response.Data));
                    Messenger.Publish(new BackgroundActivityMessage(this) { MessageType = MessageType.Success, IsActive = true, Message = "Request sent successfully." });
                    await NavigationService.Close(this, response.Data);
                }
                else
                {
                    // When the server returns messages, only the first is shown, as an error
                    // banner; otherwise the helper builds the text for a modal alert.
                    if (response.ErrorMessages != null && response.ErrorMessages.Count > 0)
                    {
                        var message = response.ErrorMessages.FirstOrDefault();
                        Messenger.Publish(new BackgroundActivityMessage(this) { MessageType = MessageType.Error, IsActive = true, Message = message });
                    }
                    else
                    {
                        var error = MelneTixHelper.GetErrorMessage(response.ErrorMessages);
                        Prompt.Alert(error);
                    }
                }
            }
            catch (Exception ex)
            {
                // Network or delegate failures are reported with the connection-error text instead
                // of escaping this async void method.
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });

        }

        public ICommand LoadCommand
        {
            get
            {
                _loadCommand = _loadCommand ?? new MvxCommand(DoLoadCommand);
                return _loadCommand;
            }
        }

        public async void DoLoadCommand()
        {
        }


        #endregion

    }
}
