/*
 * Shows the signed-in user's attendance summary and keeps its count of remaining regularization
 * requests up to date. DoLoadCommand fetches the summary through IAttendanceDelegate. Two
 * messenger subscriptions set up in the constructor adjust the loaded count locally when a request
 * is added or cancelled, or reload the summary in the background when they cannot. Both handlers
 * raise the AttendanceSummary change themselves, because they alter a field of the same object and
 * do not assign a new one.
 */
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MelneTix.Core.Attendance.Contract;
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.Messages;
using MelneTix.Core.Security;
using MelneTix.Core.Security.Contract;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Calnetro.Core.Core;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;
using MvvmCross.Plugin.Messenger;

namespace MelneTix.Core.ViewModels.Employee
{
    public class AttendanceSummaryViewModel : BaseViewModel
    {
        #region Atributes
        /// <summary>
        /// Both tokens are held so the two subscriptions stay in force for the life of this view
        /// model.
        /// </summary>
        MvxSubscriptionToken _requestAddedToken;
        MvxSubscriptionToken _requestCancelledToken;

        AttendanceSummaryDto _attendanceSummary;
        bool _isRefreshing;

        private MvxCommand<bool> _loadCommand;
        #endregion

        #region Constructors
        public AttendanceSummaryViewModel(IAttendanceDelegate attendanceDelegate)
        {
            AttendanceDelegate = attendanceDelegate;
            _requestAddedToken = Messenger.Subscribe<RegularizationRequestAddedMessage>((message) =>
            {
                // A known new request lowers the count of a loaded summary locally, with no
                // reload. A message without a request, or with no summary yet, reloads the summary
                // without the busy indicator.
                if (message.NewRequest != null && AttendanceSummary != null)
                {
                    // Nothing limits the count at zero.
                    AttendanceSummary.RemainingRegularizationRequests--;
                    // Example: a count of 3 becomes 2. This call is what redraws the view, since
                    // the summary object itself is unchanged.
                    RaisePropertyChanged(() => AttendanceSummary);
                }
                else {
                    // Started on the thread pool with showProgress false, so this reload runs with
                    // no busy indicator.
                    Task.Run(() => {
                        DoLoadCommand(false);
                    });
                }
            });
            _requestCancelledToken = Messenger.Subscribe<RegularizationRequestCancelledMessage>((message) =>
            {
                // Only a cancellation inside the current local month returns a request to the
                // count of a loaded summary, which suggests the allowance is per month. Other
                // dates, or no summary yet, trigger a full reload.
                DateTime startDate = DateTime.Now.Date.StartOfMonth();
                DateTime endDate = DateTime.Now.Date.EndOfMonth();
                if (AttendanceSummary != null && message.CancelledDate >= startDate && message.CancelledDate <= endDate)
                {
                    // Example: a cancellation dated earlier this month takes a count of 2 to 3. A
                    // cancellation dated last month goes to the reload instead.
                    AttendanceSummary.RemainingRegularizationRequests++;
                    RaisePropertyChanged(() => AttendanceSummary);
                }
                else {
                    Task.Run(() => {
                        DoLoadCommand(false);
                    });
                }
            });
        }
        #endregion

        #region Properties
        public IAttendanceDelegate AttendanceDelegate { get; set; }
        public AttendanceSummaryDto AttendanceSummary
        {
            get { return _attendanceSummary; }
            set
            {
                _attendanceSummary = value;
                RaisePropertyChanged(() => AttendanceSummary);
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
        public ICommand ReloadCommand
        {
            get
            {
                // Built anew on each read. It starts DoLoadCommand(true) on the thread pool, so
                // the busy indicator is shown.
                return new MvxCommand(() => {
                    IsRefreshing = true;
                    Task.Run(() => {
                        DoLoadCommand(true);
                    });
                    IsRefreshing = false;
                });
            }
        }

        public ICommand LoadCommand
        {
            get
            {
                // Built once and cached; the bool from the binding becomes showProgress.
                _loadCommand = _loadCommand ?? new MvxCommand<bool>(DoLoadCommand);
                return _loadCommand;
            }
        }

        /// <summary>
        /// Publishes IsActive=true before the call and IsActive=false after it only when
        /// showProgress is true, so the reloads started by the message handlers show no indicator.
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
                // The summary is requested by user id alone, with no cycle id.
                UserSearchDto userSearch = new UserSearchDto();
                userSearch.UserId = this.CurrentUserId;
                var ret = await AttendanceDelegate.GetUserAttendanceSummary(userSearch);
                if (ret.IsValid)
                {
                    // Replacing the summary discards any count changes the message handlers made
                    // locally.
                    AttendanceSummary = ret.Data;
                }
                else
                {
                    // On an invalid result the old summary stays and the combined error text is
                    // shown.
                    string msg = MelneTixHelper.GetErrorMessage(ret.ErrorMessages);
                    Prompt.Alert(msg, null, "", "OK");
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
            }

            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this)
                {
                    IsActive = false
                });
            }
        }
        #endregion
    }
}
