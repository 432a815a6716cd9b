/*
 * Collects a leave application from the user and submits it through the attendance service. Picker
 * lists hold display strings, and each Selected... setter maps its string onto the matching enum.
 * The setters for leave type, duration type and the two dates recompute NumberOfDays, so the shown
 * count follows every change. LoadCommand fetches the current cycle's optional holidays into
 * OptionalHolidays. SubmitCommand checks the remaining balance against the LeavesSummary read from
 * the session cache, validates the fields and builds a LeaveRequestDto. On success it announces
 * the new request, shows a success message and closes the view.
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
using Calnetro.Core.Core.Dto;
using System.Windows.Input;
using System.Collections.Generic;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.Security.Contract.Dto;
using Calnetro.Core.Core;
using System.Linq;
using MelneTix.Core.Attendance;

namespace MelneTix.Core.ViewModels.Employee
{
    public class CreateLeaveRequestViewModel : BaseViewModel
    {
        public CreateLeaveRequestViewModel(IAttendanceDelegate attendanceDelegate)
        {
            this.AttendanceDelegate = attendanceDelegate;

            this.Title = "Apply for leave";

            // Summary cached in the session under the key LeavesSummary. If nothing is stored it
            // stays null, and CheckPendingLeaves then stops every submit with a connection-error
            // alert.
            var leavesSummary = Session.Get<LeavesSummaryDto>("LeavesSummary");
            if (leavesSummary != null)
            {
                LeavesSummary = leavesSummary;
            }
        }

        LeavesSummaryDto _leavesSummary;

        /// <summary>
        /// Set from the constructor and used by both the holiday fetch and the submit.
        /// </summary>
        public IAttendanceDelegate AttendanceDelegate { get; set; }

        public LeavesSummaryDto LeavesSummary
        {
            get
            {
                return _leavesSummary;
            }
            set
            {
                _leavesSummary = value;
                RaisePropertyChanged(() => LeavesSummary);
            }
        }

        /// <summary>
        /// Display strings. SelectedLeaveType compares against these exact values, so changing one
        /// here needs the same change in that setter.
        /// </summary>
        public List<string> _leaveTypes = new List<string>() { "PL", "LoP", "Optional" };
        public List<string> LeaveTypes
        {
            get
            {
                return this._leaveTypes;
            }
            set
            {
                _leaveTypes = value;
                RaisePropertyChanged(() => LeaveTypes);
            }
        }

        string _selectedLeavetype;
        public string SelectedLeaveType
        {
            get
            {
                return _selectedLeavetype;
            }
            set
            {
                _selectedLeavetype = value;
                // Any value other than the two exact strings, null included, falls through to
                // Optional. Assigning LeaveType recomputes NumberOfDays, so that change
                // notification fires before this property's.
                if (_selectedLeavetype == "PL")
                {
                    LeaveType = MelneTix.Core.Attendance.Dto.LeaveType.PL;
                }
                else if (_selectedLeavetype == "LoP")
                {
                    LeaveType = MelneTix.Core.Attendance.Dto.LeaveType.LoP;
                }
                else
                {
                    LeaveType = MelneTix.Core.Attendance.Dto.LeaveType.Optional;
                }
                RaisePropertyChanged(() => SelectedLeaveType);
            }
        }

        MelneTix.Core.Attendance.Dto.LeaveType _leaveType;
        public MelneTix.Core.Attendance.Dto.LeaveType LeaveType
        {
            get
            {
                return _leaveType;
            }
            set
            {
                _leaveType = value;
                // Optional is always one day, so the count follows the type as well.
                CalculateNumberOfDays();
                RaisePropertyChanged(() => LeaveType);
            }
        }

        /// <summary>
        /// Display strings matched exactly by SelectedDurationType's setter.
        /// </summary>
        public List<string> _durationTypes = new List<string>() { "Full day", "Half day" };
        public List<string> DurationTypes
        {
            get
            {
                return this._durationTypes;
            }
            set
            {
                _durationTypes = value;
                RaisePropertyChanged(() => DurationTypes);
            }
        }

        string _selectedDurationType;
        public string SelectedDurationType
        {
            get
            {
                return _selectedDurationType;
            }
            set
            {
                _selectedDurationType = value;
                // Anything but the exact string Full day, null included, becomes HalfDay. That
                // sets NumberOfDays to 0.5 unless the leave type is Optional.
                if (_selectedDurationType == "Full day")
                {
                    DurationType = MelneTix.Core.Attendance.Dto.DurationType.FullDay;
                }
                else
                {
                    DurationType = MelneTix.Core.Attendance.Dto.DurationType.HalfDay;
                }
                RaisePropertyChanged(() => SelectedDurationType);
            }
        }

        MelneTix.Core.Attendance.Dto.DurationType _durationType;
        public MelneTix.Core.Attendance.Dto.DurationType DurationType
        {
            get
            {
                return _durationType;
            }
            set
            {
                _durationType = value;
                CalculateNumberOfDays();
                RaisePropertyChanged(() => DurationType);
            }
        }

        public List<string> _halfTypes = new List<string>() { "First half", "Second half" };
        public List<string> HalfTypes
        {
            get
            {
                return this._halfTypes;
            }
            set
            {
                _halfTypes = value;
                RaisePropertyChanged(() => HalfTypes);
            }
        }

        string _selectedHalfType;
        public string SelectedHalfType
        {
            get
            {
                return _selectedHalfType;
            }
            set
            {
                _selectedHalfType = value;
                // Any value other than First half, null included, maps to SecondHalf.
                if (_selectedHalfType == "First half")
                {
                    HalfType = MelneTix.Core.Attendance.Dto.HalfType.FirstHalf;
                }
                else
                {
                    HalfType = MelneTix.Core.Attendance.Dto.HalfType.SecondHalf;
                }
                RaisePropertyChanged(() => SelectedHalfType);
            }
        }

        MelneTix.Core.Attendance.Dto.HalfType _halfType;
        /// <summary>
        /// Unlike the other enum setters, this one does not recompute NumberOfDays, since the count
        /// of a half-day leave does not depend on which half.
        /// </summary>
        public MelneTix.Core.Attendance.Dto.HalfType HalfType
        {
            get
            {
                return _halfType;
            }
            set
            {
                _halfType = value;
                RaisePropertyChanged(() => HalfType);
            }
        }

        DateTime _fromDate;
        /// <summary>
        /// Setting either date recomputes NumberOfDays. For a full-day PL or LoP leave the count
        /// stays 0 until both dates are set.
        /// </summary>
        public DateTime FromDate
        {
            get
            {
                return _fromDate;
            }
            set
            {
                _fromDate = value;
                CalculateNumberOfDays();
                RaisePropertyChanged(() => FromDate);
            }
        }

        DateTime _toDate;
        public DateTime ToDate
        {
            get
            {
                return _toDate;
            }
            set
            {
                _toDate = value;
                CalculateNumberOfDays();
                RaisePropertyChanged(() => ToDate);
            }
        }

        double _numberOfDays;
        /// <summary>
        /// Derived by CalculateNumberOfDays and sent as the request's NoOfDays. It is a double so a
        /// half day can be 0.5.
        /// </summary>
        public double NumberOfDays
        {
            get
            {
                return _numberOfDays;
            }
            set
            {
                _numberOfDays = value;
                RaisePropertyChanged(() => NumberOfDays);
            }
        }

        string _reason;
        public string Reason
        {
            get
            {
                return _reason;
            }
            set
            {
                _reason = value;
                RaisePropertyChanged(() => Reason);
            }
        }

        /// <summary>
        /// Filled by GetOptionalHolidays; the user picks one of these into SelectedOptionalLeave.
        /// </summary>
        List<HolidayDto> _optionalHolidays;
        public List<HolidayDto> OptionalHolidays
        {
            get
            {
                return _optionalHolidays;
            }
            set
            {
                _optionalHolidays = value;
                RaisePropertyChanged(() => OptionalHolidays);
            }
        }

        HolidayDto _selectedOptionalLeave;
        /// <summary>
        /// Picking a holiday copies its date into LeaveDate and fixes the count at one day.
        /// </summary>
        public HolidayDto SelectedOptionalLeave
        {
            get
            {
                return _selectedOptionalLeave;
            }
            set
            {
                _selectedOptionalLeave = value;
                LeaveDate = _selectedOptionalLeave.Date;
                NumberOfDays = 1;
                RaisePropertyChanged(() => SelectedOptionalLeave);
            }
        }

        DateTime _leaveDate;
        /// <summary>
        /// Single date for a half-day leave; also filled from the chosen optional holiday.
        /// </summary>
        public DateTime LeaveDate
        {
            get
            {
                return _leaveDate;
            }
            set
            {
                _leaveDate = value;
                RaisePropertyChanged(() => LeaveDate);
            }
        }

        /// <summary>
        /// Balance check that shows an alert and returns false on the first failure. Example:
        /// RemainingPL 2 with NumberOfDays 2.5 gives the alert "You don't have 2.5 PL leaves".
        /// Optional leave checks only for a zero balance. A leave type outside the three passes.
        /// </summary>
        bool CheckPendingLeaves()
        {
            // With no summary in the session cache there is no balance to check against.
            if (LeavesSummary == null)
            {
                Prompt.Alert(TextSource.GetText("msgConnectionError"));
                return false;
            }
            if (LeaveType == MelneTix.Core.Attendance.Dto.LeaveType.PL)
            {
                if (LeavesSummary.RemainingPL == 0)
                {
                    Prompt.Alert("You don't have any PL leaves");
                    return false;
                }
                if (LeavesSummary.RemainingPL < NumberOfDays)
                {
                    Prompt.Alert("You don't have " + NumberOfDays + " PL leaves");
                    return false;
                }
                return true;
            }
            else if (LeaveType == MelneTix.Core.Attendance.Dto.LeaveType.LoP)
            {
                if (LeavesSummary.RemainingLoP == 0)
                {
                    Prompt.Alert("You don't have any LoP leaves");
                    return false;
                }
                if (LeavesSummary.RemainingLoP < NumberOfDays)
                {
                    Prompt.Alert("You don't have " + NumberOfDays + " LoP leaves");
                    return false;
                }
                return true;
            }
            else if (LeaveType == MelneTix.Core.Attendance.Dto.LeaveType.Optional)
            {
                if (LeavesSummary.RemainingOptional == 0)
                {
                    Prompt.Alert("You don't have any optional leaves");
                    return false;
                }
                return true;
            }
            return true;
        }


        /// <summary>
        /// Order matters: Optional wins over duration, and HalfDay wins over the dates. Otherwise
        /// both ends are counted: a from date two days before the to date, both at midnight, gives
        /// 2 + 1 = 3. A time of day on either date makes the result fractional.
        /// </summary>
        void CalculateNumberOfDays()
        {
            // Reset first so the early return for missing dates leaves 0, not a stale count.
            NumberOfDays = 0;
            if (LeaveType == MelneTix.Core.Attendance.Dto.LeaveType.Optional)
            {
                NumberOfDays = 1;
                return;
            }
            if (DurationType == MelneTix.Core.Attendance.Dto.DurationType.HalfDay)
            {
                NumberOfDays = 0.5;
                return;
            }
            // default(DateTime) marks a date that was never picked.
            if (ToDate == default(DateTime) || FromDate == default(DateTime))
            {
                return;
            }
            NumberOfDays = (ToDate - FromDate).TotalDays + 1;
        }

        /// <summary>
        /// Shows the first failing rule as an alert and returns false. Date-range rules apply only
        /// to full-day PL and LoP. Optional needs a chosen holiday, half day needs LeaveDate, and
        /// every type but Optional needs a non-blank reason.
        /// </summary>
        bool IsValid()
        {
            if (DurationType == MelneTix.Core.Attendance.Dto.DurationType.FullDay)
            {
                if (LeaveType == MelneTix.Core.Attendance.Dto.LeaveType.PL || LeaveType == MelneTix.Core.Attendance.Dto.LeaveType.LoP)
                {
                    if (FromDate == null || FromDate == default(DateTime))
                    {
                        Prompt.Alert("Please enter from date");
                        return false;
                    }
                    if (ToDate == null || ToDate == default(DateTime))
                    {
                        Prompt.Alert("Please enter to date");
                        return false;
                    }
                    // Equal dates pass, which makes a one-day leave.
                    if (ToDate < FromDate)
                    {
                        Prompt.Alert("To date should be greater than from date");
                        return false;
                    }
                }
            }
            if (LeaveType == MelneTix.Core.Attendance.Dto.LeaveType.Optional)
            {
                if (SelectedOptionalLeave == null)
                {
                    Prompt.Alert("Please select optional leave");
                    return false;
                }
            }
            if (DurationType == MelneTix.Core.Attendance.Dto.DurationType.HalfDay)
            {
                if (LeaveDate == null || LeaveDate == default(DateTime))
                {
                    Prompt.Alert("Please enter to date");
                    return false;
                }
            }
            if (LeaveType != MelneTix.Core.Attendance.Dto.LeaveType.Optional)
            {
                if (string.IsNullOrWhiteSpace(Reason))
                {
                    Prompt.Alert("Please enter reason");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Fetches the optional holidays for the current cycle; the search DTO carries only the
        /// cycle id. async void, so callers can't await it, and its own try/catch reports the
        /// failures.
        /// </summary>
        async void GetOptionalHolidays()
        {
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });
            try
            {
                UserSearchDto searchDto = new UserSearchDto();
                searchDto.CycleId = CurrentCycleId;
                
                var res = await AttendanceDelegate.GetOptionalLeaves(searchDto);
                // Unlike the calendar load, a valid response is stored even when Data is null.
                if (res.IsValid)
                {
                    OptionalHolidays = res.Data;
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

        MvxCommand _submitCommand;
        public ICommand SubmitCommand
        {
            get
            {
                _submitCommand = _submitCommand ?? new MvxCommand(DoSubmitCommand);
                return _submitCommand;
            }
        }

        /// <summary>
        /// The balance check runs before field validation, so an empty balance is reported even
        /// when fields are missing. Both checks return before the busy indicator is raised.
        /// </summary>
        async void DoSubmitCommand()
        {
            if (!CheckPendingLeaves())
            {
                return;
            }
            if (!IsValid())
            {
                return;
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });
            try
            {
                // User and cycle come from the base view model's current values; only the cycle id
                // is sent for the cycle.
                LeaveRequestDto leaveRequest = new LeaveRequestDto();
                leaveRequest.User = CurrentUser;
                leaveRequest.Cycle = new CycleDto { Id = CurrentCycleId };
                leaveRequest.LeaveType = LeaveType;
                leaveRequest.Reason = Reason; 
                // Optional leave ignores the duration and date pickers. The holiday date is both
                // start and end, counted as one full day with no half.
                if (leaveRequest.LeaveType == MelneTix.Core.Attendance.Dto.LeaveType.Optional)
                {
                    NumberOfDays = 1;
                    leaveRequest.NoOfDays =  NumberOfDays;
                    leaveRequest.StartDate = SelectedOptionalLeave.Date.ToLocalUnSpecified();
                    leaveRequest.EndDate = SelectedOptionalLeave.Date.ToLocalUnSpecified();
                    leaveRequest.DurationType = MelneTix.Core.Attendance.Dto.DurationType.FullDay;
                    leaveRequest.HalfType = null;

                }
                else
                {
                    leaveRequest.NoOfDays = NumberOfDays;
                    leaveRequest.DurationType = DurationType;
                    // Full day sends the picked range. Half day sends LeaveDate as both ends,
                    // together with the chosen half.
                    if (DurationType == MelneTix.Core.Attendance.Dto.DurationType.FullDay)
                    {
                        leaveRequest.HalfType = null;
                        leaveRequest.StartDate = FromDate.ToLocalUnSpecified();
                        leaveRequest.EndDate = ToDate.ToLocalUnSpecified();
                    }
                    else
                    {
                        leaveRequest.HalfType = HalfType;
                        leaveRequest.StartDate = LeaveDate.ToLocalUnSpecified();
                        leaveRequest.EndDate = LeaveDate.ToLocalUnSpecified();
                    }

                }
                var res = await AttendanceDelegate.CreateLeaveRequest(leaveRequest);
                if (res.IsValid)
                {
                    // Listeners get the created request from res.Data. The success message is
                    // published before the view closes.
                    Messenger.Publish(new LeaveRequestAddedMessage(this, res.Data));
                    Messenger.Publish(new BackgroundActivityMessage(this) { MessageType = MessageType.Success, IsActive = true, Message = "Request sent successfully." });
                    await NavigationService.Close(this);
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
            // Runs after success, an error response or a caught exception, clearing the busy
            // state.
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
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
        /// Raises and clears the busy indicator around starting GetOptionalHolidays, which
        /// publishes its own busy messages while the fetch runs.
        /// </summary>
        void DoLoadCommand()
        {
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });
            try
            {
                GetOptionalHolidays();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }
    }
}
