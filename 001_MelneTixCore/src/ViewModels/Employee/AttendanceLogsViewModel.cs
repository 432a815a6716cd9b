/*
 * Shows the signed-in user's attendance logs for the current cycle and lets the user start a
 * regularization request for one log. DoLoadCommand fetches the list through IAttendanceDelegate
 * and replaces AttendanceLogs. RegularizeCommand opens CreateRegularizationRequestViewModel and,
 * when that screen returns a request, marks the log's button as Waiting. A
 * RegularizationRequestCancelledMessage subscription, set up in the constructor and ended in
 * DisposeImpl, sets a matching log's button back to Visible. Status changes edit a log object in
 * place, so the code raises the AttendanceLogs change itself to make the view redraw.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MelneTix.Core.Attendance;
using MelneTix.Core.Attendance.Contract;
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.Messages;
using MelneTix.Core.Security.Contract;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;
using MvvmCross.Plugin.Messenger;


namespace MelneTix.Core.ViewModels.Employee
{
    public class AttendanceLogsViewModel : BaseViewModel
    {
        #region Atributes
        /// <summary>
        /// Holding this token keeps the messenger subscription in force; DisposeImpl disposes it to
        /// unsubscribe.
        /// </summary>
        MvxSubscriptionToken _reloadLogsToken;
        List<AttendanceLogDto> _attendanceLogs;
        bool _isRefreshing;

        private MvxCommand<AttendanceLogDto> _regularizeCommand;
        private MvxCommand<bool> _loadCommand;
        #endregion

        #region Constructors
        public AttendanceLogsViewModel(IAttendanceDelegate attendanceDelegate)
        {
            AttendanceDelegate = attendanceDelegate;
            // The handler changes a log that is already in the list, so the AttendanceLogs setter
            // never runs. The RaisePropertyChanged call after it is what redraws the view, and it
            // fires even when no log matched.
            _reloadLogsToken = Messenger.Subscribe<RegularizationRequestCancelledMessage>((message) =>
            {
                // The button comes back only for a log on the cancelled date and only if that date
                // is within the last 7 days by UTC. Logs not loaded yet have no such log.
                var selectedLog = AttendanceLogs?.FirstOrDefault(x => (x.Date == message.CancelledDate.Date && message.CancelledDate >= DateTime.UtcNow.Date.AddDays(-7)));
                if (selectedLog != null)
                {
                    selectedLog.RegularizationButtonStatus = RegularizationButtonStatus.Visible;
                }
                RaisePropertyChanged(() => AttendanceLogs);
            });
        }
        #endregion

        #region Properties
        private IAttendanceDelegate AttendanceDelegate { get; set; }
        public List<AttendanceLogDto> AttendanceLogs
        {
            get { return _attendanceLogs; }
            set
            {
                _attendanceLogs = value;
                RaisePropertyChanged(() => AttendanceLogs);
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
        #endregion

        #region Commands
        public ICommand RegularizeCommand
        {
            get
            {
                _regularizeCommand = _regularizeCommand ?? new MvxCommand<AttendanceLogDto>(DoRegularizeCommand);
                return _regularizeCommand;
            }
        }

        /// <summary>
        /// Passes the tapped log to the request screen under the key "Log" and waits for that
        /// screen's RegularizationRequestDto. A non-null result sets the log's button to Waiting; a
        /// null result leaves the status as it was.
        /// </summary>
        private async void DoRegularizeCommand(AttendanceLogDto log)
        {
            Dictionary<string, object> parameter = new Dictionary<string, object>
            {
                { "Log", log}
            };

            var result = await NavigationService.Navigate<CreateRegularizationRequestViewModel, Dictionary<string, object>, RegularizationRequestDto>(parameter);
            if (result != null)
            {
                log.RegularizationButtonStatus = RegularizationButtonStatus.Waiting;
                await RaisePropertyChanged(() => AttendanceLogs);
            }
        }

        public ICommand ReloadCommand
        {
            get
            {
                // A new command is built on every read. It runs DoLoadCommand on the thread pool
                // with the default showProgress of true, so the busy indicator messages are
                // published.
                return new MvxCommand(() => {
                    IsRefreshing = true;
                    Task.Run(() => {
                        DoLoadCommand();
                    });                
                    IsRefreshing = false;
                });
            }
        }

        public ICommand LoadCommand
        {
            get
            {
                _loadCommand = _loadCommand ?? new MvxCommand<bool>(DoLoadCommand);
                return _loadCommand;
            }
        }

        /// <summary>
        /// Publishes an IsActive=true BackgroundActivityMessage before the call and an
        /// IsActive=false one after it, but only when showProgress is true.
        /// </summary>
        public async void DoLoadCommand(bool showProgress = true)
        {
            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this)
                {
                    IsActive = true
                });
            }

            try
            {
                // CurrentCycleId is the value LoginViewModel copies from the signed-in user, so
                // the search is keyed to that user's current cycle.
                AttendanceLogSearchDto searchDto = new AttendanceLogSearchDto { UserId = this.CurrentUserId, CycleId = CurrentCycleId};
                var ret = await AttendanceDelegate.GetAttendanceLogs(searchDto);
                if (ret.IsValid)
                {
                    // The list is replaced as a whole, so Waiting or Visible states set locally
                    // give way to whatever the server returns.
                    AttendanceLogs = ret.Data;
                }
                else
                {
                    // On an invalid result the previous list stays and the helper's combined error
                    // text is shown in an alert.
                    string msg = MelneTixHelper.GetErrorMessage(ret.ErrorMessages);
                    Prompt.Alert(msg, null, "", "OK");
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
            }

            // Reached after a success, an invalid result or a caught exception, so a shown
            // indicator is turned off on each of these paths.
            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this)
                {
                    IsActive = false
                });
            }
        }

        public override void DisposeImpl()
        {
            _reloadLogsToken.Dispose();
            base.DisposeImpl();
        }
        #endregion
    }
}
