/*
 * Shows the current user's daily task list and lets the user open a task, add one, or toggle a
 * task's status. Every load goes through DoLoadCommand, which builds a search from the current
 * user, the organization and ShowAllEmployees, asks ITasksDelegate for tasks and replaces
 * DailyTasks. The constructor sets ShowAllEmployees, and that setter starts the first load. The
 * constructor also subscribes to DailyTaskUpdatedMessage, so any published task change reloads the
 * list, including this class's own status toggles. Add and select both navigate to
 * CreateTaskViewModel with a showAsPopup bundle entry, and DisposeImpl drops the subscription.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;
using MelneTix.Core.DailyTask.Contract;
using MelneTix.Core.DailyTask.Dto;
using MelneTix.Core.Messages;
using MelneTix.Core.ViewModels.Common;
using MelneTix.Core.ViewModels.Employee.DailyTask;
using MvvmCross.Navigation;

namespace MelneTix.Core.ViewModels.Employee.DailyTask
{
    public class TasksViewModel : BaseViewModel
    {
        /// <summary>
        /// Kept for the view model's lifetime because the MvvmCross messenger keeps a subscription
        /// only while its token is referenced; it is disposed in DisposeImpl.
        /// </summary>
        private MvxSubscriptionToken _reloadRequests;
        private bool _showAllEmployees;
        private List<DailyTaskDto> _dailyTasks;
        private bool _isRefreshing;
        private MvxCommand _taskHistoryCommand;
        private MvxCommand _addTaskCommand;
        private MvxCommand<DailyTaskDto> _taskSelectedCommand;
        private MvxCommand<DailyTaskDto> _updateStatusCommand;
        private MvxCommand<bool> _loadCommand;

        ITasksDelegate TasksDelegate { get; set; }

        public TasksViewModel(ITasksDelegate tasksDelegate)
        {
            TasksDelegate = tasksDelegate;

            Title = "Tasks";

            // The handler ignores the message payload and reloads the whole list with the progress
            // indicator shown.
            _reloadRequests = Messenger.Subscribe<DailyTaskUpdatedMessage>((message) =>
            {
                DoLoadCommand(true);
            });

            // Managers start with AllEmployees on and everyone else with it off; because the
            // setter reloads, this assignment also performs the first fetch.
            ShowAllEmployees = IsManager;
        }

        public bool IsManager { get { return CurrentUser.IsManager; } }

        public bool ShowAllEmployees
        {
            get { return _showAllEmployees; }
            set
            {
                _showAllEmployees = value;
                RaisePropertyChanged(() => ShowAllEmployees);

                // Every assignment reloads, even when the value is unchanged.
                DoLoadCommand(true);
            }
        }

        /// <summary>
        /// In this class the list is only replaced wholesale after a successful load, so the
        /// binding refreshes through this one property change.
        /// </summary>
        public List<DailyTaskDto> DailyTasks
        {
            get { return _dailyTasks; }
            set
            {
                _dailyTasks = value;
                RaisePropertyChanged(() => DailyTasks);
            }
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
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
                return new MvxCommand(() =>
                {
                    IsRefreshing = true;
                    IsRefreshing = false;
                });
            }
        }

        #region TaskHisotry Command
        public ICommand TaskHistoryCommand
        {
            get
            {
                // Commands are created lazily on first access and cached, so bindings get the same
                // instance each time.
                _taskHistoryCommand = _taskHistoryCommand ?? new MvxCommand(DoTaskhistoryCommand);
                return _taskHistoryCommand;
            }
        }

        async void DoTaskhistoryCommand()
        {
            await NavigationService.Navigate<TaskHistoryViewModel>();
        }

        #endregion

        #region AddTask Command
        public ICommand AddTaskCommand
        {
            get
            {
                _addTaskCommand = _addTaskCommand ?? new MvxCommand(DoAddTaskCommand);
                return _addTaskCommand;
            }
        }

        async void DoAddTaskCommand()
        {
            var parameters = new Dictionary<string, object>();
            var bundle = new MvxBundle();
            bundle.Data.Add("showAsPopup", "");

            // The parameter dictionary is empty, unlike TaskSelected, which passes the task under
            // "Task"; the bundle carries only the showAsPopup key with an empty value.
            await NavigationService.Navigate<CreateTaskViewModel, Dictionary<string, object>>(parameters, bundle);
        }
        #endregion

        #region TaskSelected Command
        public ICommand TaskSelectedCommand
        {
            get
            {
                _taskSelectedCommand = _taskSelectedCommand ?? new MvxCommand<DailyTaskDto>(TaskSelected);
                return _taskSelectedCommand;
            }
        }

        async void TaskSelected(DailyTaskDto dto)
        {
            var parameters = new Dictionary<string, object>();

            // A clone is passed so edits made on the next screen do not touch the instance held in
            // DailyTasks.
            parameters.Add("Task", MelneTixHelper.Clone(dto));

            var bundle = new MvxBundle();
            bundle.Data.Add("showAsPopup", "");

            await NavigationService.Navigate<CreateTaskViewModel, Dictionary<string, object>>(parameters, bundle);
        }
        #endregion

        #region UpdateStatus Command
        public ICommand UpdateStatusCommand
        {
            get
            {
                _updateStatusCommand = _updateStatusCommand ?? new MvxCommand<DailyTaskDto>(DoUpdateStatusCommand);
                return _updateStatusCommand;
            }
        }

        async void DoUpdateStatusCommand(DailyTaskDto task)
        {
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true, Message = TextSource.GetText("msgLoading") });

            try
            {
                // Works on a clone so the bound list item keeps its old status; the list changes
                // only when the update message triggers a reload.
                var dto = MelneTixHelper.Clone(task);
                // Only Added flips to Completed, and Completed or any other status becomes Added;
                // for example, Added gives Completed and Completed gives Added.
                dto.Status = dto.Status == DailyTaskStatus.Added ? DailyTaskStatus.Completed : DailyTaskStatus.Added;

                dto.UpdatedBy = CurrentUserId;

                var result = await TasksDelegate.UpdateTask(dto);

                if (result.IsValid)
                {
                    // This publish also reaches this class's own subscription, which reloads
                    // DailyTasks.
                    Messenger.Publish(new DailyTaskUpdatedMessage(this, result.Data));

                    // The notification text follows the status the server returned, not the one
                    // that was sent.
                    Messenger.Publish(new BackgroundActivityMessage(this) { MessageType = MessageType.Notify, IsActive = true, Message = result.Data.Status == DailyTaskStatus.Completed ? "Task completed successfully." : "Task added successfully." });
                }
                else
                {
                    var message = MelneTixHelper.GetErrorMessage(result.ErrorMessages);
                    Prompt.Alert(message);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are caught here because nothing awaits an async void method, so
                // anything that escaped would surface on the synchronization context.
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
            }

            // Runs after both the success and the failure paths, so the busy indicator started
            // above is cleared either way.
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false, Message = TextSource.GetText("msgLoading") });
        }
        #endregion

        #region Load Command
        public ICommand LoadCommand
        {
            get
            {
                _loadCommand = _loadCommand ?? new MvxCommand<bool>(DoLoadCommand);
                return _loadCommand;
            }
        }

        /// <summary>
        /// With showProgress false, no busy messages are sent; the fetch and the error alerts still
        /// happen.
        /// </summary>
        public async void DoLoadCommand(bool showProgress = true)
        {
            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });
            }

            try
            {
                // ShowAllEmployees is read at call time, so toggling it changes the next search.
                var search = new DailyReportSearchDto() { UserId = CurrentUserId, OrganizationId = CurrentOrganization.Id, AllEmployees = ShowAllEmployees };

                var result = await TasksDelegate.GetTasks(search);

                if (result.IsValid)
                {
                    // On failure DailyTasks keeps its previous value and the errors are shown in
                    // an alert.
                    this.DailyTasks = result.Data;
                }
                else
                {
                    var message = MelneTixHelper.GetErrorMessage(result.ErrorMessages);
                    Prompt.Alert(message);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
            }

            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
            }
        }
        #endregion

        public override void DisposeImpl()
        {
            // Disposing the token stops a disposed view model from reloading when tasks are
            // updated.
            _reloadRequests?.Dispose();
            base.DisposeImpl();
        }
    }
}
