/*
 * Lets the current user, recorded as manager and creator, mark one employee absent for one day as
 * PL or LoP. PrepareImpl reads that employee's attendance log and the day from the navigation
 * parameters. DoLoadCommand then fetches the employee's leave summary, which both the
 * remaining-days text and validation depend on. Choosing a leave type sets LeaveType and the
 * remaining text. DoSubmitCommand validates, sends a LeaveRequestDto through MarkAbsent and, on
 * success, closes the screen with the returned DTO as its result.
 */
namespace MelneTix.Core.ViewModels.Employee
{
    using Attendance.Contract;
    using Attendance.Dto;
    using Common;
    using MvvmCross.Commands;
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using Calnetro.Core.Core;
    using Calnetro.Core.ExceptionHandling;
    using Security.Contract.Dto;
    using Calnetro.Core.Messages;

    /// <summary>
    /// Takes a parameter dictionary when opened and returns a LeaveRequestDto as its navigation
    /// result.
    /// </summary>
    public class MarkAbsentViewModel : BaseViewModel<Dictionary<string, object>, LeaveRequestDto>
    {
        public IAttendanceDelegate AttendanceDelegate { get; set; }
        /// <summary>
        /// The choices offered to the user; SelectedLeaveType maps only these exact strings onto
        /// LeaveType.
        /// </summary>
        public List<string> _leaveTypes = new List<string>{
            "PL",
            "LoP",
        };

        /// <summary>
        /// Comes from the "Log" parameter. Its UserId identifies the employee for both loading and
        /// submitting, so both need PrepareImpl to have supplied it.
        /// </summary>
        public ManagerAttendanceLogDto Log { get; set; }
        public DateTime Date { get; set; }

        private string _selectedLeavetype;
        private LeaveType _leaveType;
        private string _reason;
        private LeavesSummaryDto _leavesSummary;
        private string _remainingLeavesText;

        public MarkAbsentViewModel(IAttendanceDelegate attendanceDelegate)
        {
            this.Title = "Mark absent";

            this.AttendanceDelegate = attendanceDelegate;
        }
        /// <summary>
        /// A missing key leaves Log or Date unset. A value of the wrong type makes the cast throw
        /// an InvalidCastException.
        /// </summary>
        protected override void PrepareImpl(Dictionary<string, object> parameters)
        {
            if (parameters != null)
            {
                if (parameters.TryGetValue("Log", out var item))
                {
                    Log = (ManagerAttendanceLogDto)item;
                }
                if (parameters.TryGetValue("Date", out var date))
                {
                    // .Date drops the time of day, so any value within a day gives that day at
                    // midnight.
                    Date = ((DateTime)date).Date;
                }
            }
        }
        public List<string> LeaveTypes
        {
            get { return _leaveTypes; }
            set
            {
                _leaveTypes = value;
                RaisePropertyChanged(() => LeaveTypes);
            }
        }
        public string SelectedLeaveType
        {
            get
            {
                return _selectedLeavetype;
            }
            set
            {
                // Any value other than "PL" or "LoP" is stored but leaves LeaveType and
                // RemainingLeavesText as they were.
                _selectedLeavetype = value;
                // While DoLoadCommand has not loaded LeavesSummary, the remaining count is left
                // blank.
                if (_selectedLeavetype == "PL")
                {
                    LeaveType = LeaveType.PL;
                    // With RemainingPL at 5 this gives "Remaining : 5". The text is set only here,
                    // so a summary loaded after the choice shows only once a type is chosen again.
                    RemainingLeavesText = $"Remaining : {LeavesSummary?.RemainingPL}";
                }
                else if (_selectedLeavetype == "LoP")
                {
                    LeaveType = LeaveType.LoP;
                    RemainingLeavesText = $"Remaining : {LeavesSummary?.RemainingLoP}";
                }
                RaisePropertyChanged(() => SelectedLeaveType);
            }
        }
        public LeaveType LeaveType
        {
            get { return _leaveType; }
            set
            {
                _leaveType = value;
                RaisePropertyChanged(() => LeaveType);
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
        public LeavesSummaryDto LeavesSummary
        {
            get { return _leavesSummary; }
            set
            {
                _leavesSummary = value;
                RaisePropertyChanged(() => LeavesSummary);
            }
        }
        public string RemainingLeavesText
        {
            get { return _remainingLeavesText; }
            set
            {
                _remainingLeavesText = value;
                RaisePropertyChanged(() => RemainingLeavesText);
            }
        }
        /// <summary>
        /// Runs the checks in order and stops at the first one that fails, with an alert: a reason
        /// that is not blank, a loaded summary, then at least one remaining day of the chosen type.
        /// For example, LoP with RemainingLoP at 0 is refused.
        /// </summary>
        private bool IsValid()
        {
            if (string.IsNullOrWhiteSpace(Reason))
            {
                Prompt.Alert("Please enter reason");
                return false;
            }
            if (LeavesSummary == null)
            {
                // A null summary means it was never loaded, so the connection-error text is shown.
                Prompt.Alert(TextSource.GetText("msgConnectionError"));
                return false;
            }
            if (LeaveType == LeaveType.LoP && LeavesSummary.RemainingLoP < 1)
            {
                Prompt.Alert("No remaining LoP's");
                return false;
            }
            if (LeaveType == LeaveType.PL && LeavesSummary.RemainingPL < 1)
            {
                Prompt.Alert("No remaining PL's");
                return false;
            }
            return true;
        }
        private MvxCommand _submitCommand;
        public ICommand SubmitCommand
        {
            get
            {
                _submitCommand = _submitCommand ?? new MvxCommand(DoSubmitCommand);
                return _submitCommand;
            }
        }
        /// <summary>
        /// Validation runs before the indicator is shown, so a failed check shows only its own
        /// alert.
        /// </summary>
        public async void DoSubmitCommand()
        {
            if (!IsValid())
            {
                return;
            }
            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = true,
            });
            try
            {
                var requestDto = new LeaveRequestDto();
                // The leave belongs to the employee in Log, while the current user is stored as
                // both ManagerId and CreatedBy.
                requestDto.UserId = Log.UserId;
                requestDto.CycleId = CurrentCycleId;
                requestDto.ManagerId = CurrentUser.Id;
                requestDto.CreatedBy = CurrentUser.Id;
                // Only StartDate is set, taken from the single day passed in as the Date
                // parameter.
                requestDto.StartDate = Date.ToLocalUnSpecified();
                requestDto.LeaveType = LeaveType;
                requestDto.Reason = Reason;
                var response = await AttendanceDelegate.MarkAbsent(requestDto);
                if (response.IsValid)
                {
                    Messenger.Publish(new BackgroundActivityMessage(this)
                    {
                        MessageType = MessageType.Success,
                        IsActive = true,
                        Message = "Absent marked successfully.",
                    });
                    // Close passes the server's DTO back as this screen's result. The indicator is
                    // still turned off below once the close has been awaited.
                    await NavigationService.Close(this, response.Data);
                }
                else
                {
                    var errMsg = MelneTixHelper.GetErrorMessage(response.ErrorMessages);
                    Prompt.Alert(errMsg);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }
            // Reached after success, after a rejected response and after a caught exception.
            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = false,
            });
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
        /// Fetches the summary for the employee in Log, not for the current user, so the remaining
        /// counts shown and checked are that employee's.
        /// </summary>
        public async void DoLoadCommand(bool showProgress = true)
        {
            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this)
                {
                    IsActive = true,
                });
            }
            try
            {
                var searchDto = new UserSearchDto();
                searchDto.UserId = Log.UserId;
                searchDto.CycleId = CurrentCycleId;
                var response = await AttendanceDelegate.GetUserLeavesSummary(searchDto);
                if (response.IsValid)
                {
                    // The text set by SelectedLeaveType is not refreshed here, so it keeps what it
                    // showed before this load.
                    LeavesSummary = response.Data;
                }
                else
                {
                    var errMsg = MelneTixHelper.GetErrorMessage(response.ErrorMessages);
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
        }
    }
}
