/*
 * Shows the daily-task history and opens the screens that create or edit tasks, and it also
 * toggles a task between added and completed. DoLoadCommand fetches the list through
 * TasksDelegate.GetTasksHistory into DailyTasks. The load runs on construction through the
 * ShowAllEmployees setter, again on every ShowAllEmployees change, and whenever a
 * DailyTaskUpdatedMessage arrives. CreateTaskViewModel and DoUpdateStatusCommand both publish that
 * message after a successful change, so the list reloads each time. The subscription token is kept
 * for the view model's lifetime and released in DisposeImpl.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MelneTix.Core.DailyTask.Dto;
using MelneTix.Core.DailyTask.Contract;
using MelneTix.Core.Messages;
using MelneTix.Core.ViewModels.Common;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;

namespace MelneTix.Core.ViewModels.Employee.DailyTask
{
    public class TaskHistoryViewModel : BaseViewModel
    {
        private MvxSubscriptionToken _reloadRequests;

        ITasksDelegate TasksDelegate { get; set; }

        public TaskHistoryViewModel(ITasksDelegate tasksDelegate)
        {
            TasksDelegate = tasksDelegate;
            Title = "Completed tasks";

            // The token is kept in a field so the subscription lasts; updates published by this
            // view model itself also arrive here.
            _reloadRequests = Messenger.Subscribe<DailyTaskUpdatedMessage>(message =>
            {
                DoLoadCommand(true);
            });

            // This assignment goes through the setter, so constructing the view model starts the
            // first load, and managers start with all employees shown.
            ShowAllEmployees = IsManager;
        }

        #region Properties

        public bool IsManager => CurrentUser.IsManager;

        private bool _showAllEmployees;
        /// <summary>
        /// Every assignment reloads the list, even one that repeats the current value.
        /// </summary>
        public bool ShowAllEmployees { get => _showAllEmployees; set { _showAllEmployees = value; RaisePropertyChanged(() => ShowAllEmployees); DoLoadCommand(true); } }

        private List<DailyTaskDto> _dailyTasks;
        public List<DailyTaskDto> DailyTasks { get => _dailyTasks; set { _dailyTasks = value; RaisePropertyChanged(() => DailyTasks); } }

        private bool _isRefreshing = false;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { _isRefreshing = value; RaisePropertyChanged(() => IsRefreshing); }
        }

        #endregion

        #region Commands
        public ICommand ReloadCommand
        {
            get
            {
                // A new command is created on each read, unlike the cached commands below.
                return new MvxCommand(() =>
                {
                    IsRefreshing = true;
                    IsRefreshing = false;
                });
            }
        }

        public ICommand AddTaskCommand
        {
            get
            {
                _addTaskCommand = _addTaskCommand ?? new MvxCommand(AddTask);
                return _addTaskCommand;
            }
        }
        private MvxCommand _addTaskCommand;
        private async void AddTask()
        {
            // No parameters are passed, so Task stays null and CreateTaskViewModel opens in create
            // mode.
            await NavigationService.Navigate<CreateTaskViewModel>();
        }

        public ICommand TaskSelectedCommand
        {
            get
            {
                _taskSelectedCommand = _taskSelectedCommand ?? new MvxCommand<DailyTaskDto>(TaskSelected);
                return _taskSelectedCommand;
            }
        }
        private MvxCommand<DailyTaskDto> _taskSelectedCommand;
        private async void TaskSelected(DailyTaskDto dto)
        {
            // "Task" is the key that PrepareImpl looks up, and the value passed is dto.Clone()
            // rather than the list item itself.
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "Task", dto.Clone() } };
            var bundle = new MvxBundle();
            // The bundle carries a "showAsPopup" entry alongside the parameters.
            bundle.Data.Add("showAsPopup", "");
            await NavigationService.Navigate<CreateTaskViewModel, Dictionary<string, object>>(parameters, bundle);
        }

        public ICommand UpdateStatusCommand
        {
            get
            {
                _updateStatusCommand = _updateStatusCommand ?? new MvxCommand<DailyTaskDto>(DoUpdateStatusCommand);
                return _updateStatusCommand;
            }
        }

        private MvxCommand<DailyTaskDto> _updateStatusCommand;
        /// <summary>
        /// Flips the status on a clone: Added becomes Completed, and any other status becomes
        /// Added. The toast text is chosen from the status in the returned data, not the one sent.
        /// </summary>
        private async void DoUpdateStatusCommand(DailyTaskDto task)
        {
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true, Message = TextSource.GetText("msgLoading") });

            try
            {
                DailyTaskDto dto = task.Clone();
                dto.Status = dto.Status == DailyTaskStatus.Added ? DailyTaskStatus.Completed : DailyTaskStatus.Added;

                var result = await TasksDelegate.UpdateTask(dto);
                if (result.IsValid)
                {
                    // This also reaches this view model's own subscription, so the list reloads
                    // after the toggle.
                    Messenger.Publish(new DailyTaskUpdatedMessage(this, result.Data));
                    Messenger.Publish(new BackgroundActivityMessage(this) { MessageType = MessageType.Toast, IsActive = true, Message = result.Data.Status == DailyTaskStatus.Completed ? "Task completed successfully." : "Task marked as incomplete successfully." });
                }
                else
                {
                    string errorMessage = result.ErrorMessages.GetErrorMessage();
                    Prompt.Alert(errorMessage);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false, Message = TextSource.GetText("msgLoading") });
        }

        public ICommand LoadCommand
        {
            get
            {
                _loadCommand = _loadCommand ?? new MvxCommand<bool>(DoLoadCommand);
                return _loadCommand;
            }
        }
        private MvxCommand<bool> _loadCommand;

        /// <summary>
        /// The subscription and the setter call this with true; with false the indicator messages
        /// are skipped, and here those messages carry no text.
        /// </summary>
        public async void DoLoadCommand(bool showProgress = true)
        {
            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });
            }

            try
            {
                // The current user's tasks, or with ShowAllEmployees those of the whole organization.
                DailyReportSearchDto dto = new DailyReportSearchDto { UserId = CurrentUserId, OrganizationId = CurrentOrganization.Id, AllEmployees = ShowAllEmployees };
                
                var result = await TasksDelegate.GetTasksHistory(dto);
                if (result.IsValid)
                {
                    this.DailyTasks = result.Data;
                }
                else
                {
                    string errorMessage = result.ErrorMessages.GetErrorMessage();
                    Prompt.Alert(errorMessage);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }

            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
            }
        }

        #endregion

        /// <summary>
        /// Disposing the token ends the DailyTaskUpdatedMessage subscription, so a disposed screen
        /// stops reloading.
        /// </summary>
        public override void DisposeImpl()
        {
            _reloadRequests?.Dispose();
            base.DisposeImpl();
        }
    }
}
