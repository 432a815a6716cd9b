/*
 * Shows the current user's team tasks for one chosen date and lets the user filter, open, add and
 * tick off tasks. DoLoadCommand builds a search from the current user, organization, SelectedDate
 * and ShowAllEmployees, then replaces DailyTasks with the server result. Changing SelectedDate or
 * ShowAllEmployees reloads at once. Any DailyTaskUpdatedMessage also reloads, including the one
 * this class publishes after a status flip. The messenger subscription is taken in the constructor
 * and released in DisposeImpl.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using System.Windows.Input;
using MvvmCross.Commands;
using MelneTix.Core.DailyTask.Contract;
using MelneTix.Core.DailyTask.Dto;
using Calnetro.Core.Core;
using MelneTix.Core.Messages;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.Messages;
using MelneTix.Core.ViewModels.Common;
using Calnetro.Core.ExceptionHandling;

namespace MelneTix.Core.ViewModels.Employee.DailyTask
{
    public class TeamDailyTaskViewModel : BaseViewModel
    {
        /// <summary>
        /// Token for the DailyTaskUpdatedMessage subscription, held in a field for the view model's
        /// lifetime.
        /// </summary>
        MvxSubscriptionToken _reloadRequests;
        List<DailyTaskDto> _dailyTasks;
        bool _isRefreshing;
        /// <summary>
        /// Holds the date part only; loads start from today until another day is picked.
        /// </summary>
        private DateTime _selectedDate = DateTime.Now.Date;
        /// <summary>
        /// Defaults to the whole team; the flag is sent as AllEmployees in the search and passed on
        /// when a task is opened.
        /// </summary>
        private bool _showAllEmployees = true;

        private ITasksDelegate TasksDelegate { get; set; }

        public TeamDailyTaskViewModel(ITasksDelegate tasksDelegate)
        {
            this.TasksDelegate = tasksDelegate;
            this.Title = "Tasks";
            // Any DailyTaskUpdatedMessage reloads the list with the busy indicator, whoever
            // published it.
            this._reloadRequests = Messenger.Subscribe<DailyTaskUpdatedMessage>(message =>
            {
                this.DoLoadCommand(true);
            });
        }
        public List<DailyTaskDto> DailyTasks
        {
            get
            {
                return _dailyTasks;
            }
            set
            {
                this._dailyTasks = value;
                this.RaisePropertyChanged(() => this.DailyTasks);
            }
        }

        public DateTime SelectedDate
        {
            get
            {
                return _selectedDate;
            }
            set
            {
                _selectedDate = value;
                this.RaisePropertyChanged(() => this.SelectedDate);
                // Every set reloads through LoadCommand, even when the same date is set again.
                this.LoadCommand.Execute(true);
            }
        }

        public bool IsRefreshing
        {
            get
            {
                return this._isRefreshing;
            }
            set
            {
                this._isRefreshing = value;

                this.RaisePropertyChanged(() => this.IsRefreshing);
            }
        }

        public bool ShowAllEmployees
        {
            get
            {
                return _showAllEmployees;
            }
            set
            {
                _showAllEmployees = value;
                this.RaisePropertyChanged(() => this.ShowAllEmployees);

                // Reloads by calling DoLoadCommand directly rather than through LoadCommand; the
                // effect is the same load with progress shown.
                this.DoLoadCommand(true);
            }
        }

        public ICommand ReloadCommand
        {
            get
            {
                // A new command object is built on every get, unlike the cached commands below.
                return new MvxCommand(() =>
                {
                    IsRefreshing = true;

                    // The load is started on a pool thread and is not awaited, so IsRefreshing
                    // goes back to false as soon as the load is launched, not when it finishes.
                    Task.Run(() =>
                    {
                        DoLoadCommand(true);
                    });

                    IsRefreshing = false;
                });
            }
        }

        private MvxCommand _addTaskCommand;
        public ICommand AddTaskCommand
        {
            get
            {
                _addTaskCommand = _addTaskCommand ?? new MvxCommand(AddTask);
                return _addTaskCommand;
            }
        }
        private async void AddTask()
        {
            // Opens the create screen with no parameters, unlike TaskSelected, which passes the
            // task.
            await NavigationService.Navigate<TeamCreateDailyTaskViewModel>();
        }

        private MvxCommand<DailyTaskDto> _taskSelectedCommand;
        public ICommand TaskSelectedCommand
        {
            get
            {
                _taskSelectedCommand = _taskSelectedCommand ?? new MvxCommand<DailyTaskDto>(TaskSelected);
                return _taskSelectedCommand;
            }
        }
        private async void TaskSelected(DailyTaskDto dto)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // The task goes under the key Task and the current filter under AllEmployees for
            // TeamCreateDailyTaskViewModel.
            parameters.Add("Task", MelneTixHelper.Clone(dto));
            parameters.Add("AllEmployees", ShowAllEmployees);

            await NavigationService.Navigate<TeamCreateDailyTaskViewModel, Dictionary<string, object>>(parameters);
        }

        private MvxCommand<DailyTaskDto> _updateStatusCommand;
        public ICommand UpdateStatusCommand
        {
            get
            {
                _updateStatusCommand = _updateStatusCommand ?? new MvxCommand<DailyTaskDto>(DoUpdateStatusCommand);
                return _updateStatusCommand;
            }
        }
        /// <summary>
        /// Flips a task between Added and Completed on a clone. The list only changes once
        /// the server accepts the update, through the DailyTaskUpdatedMessage reload.
        /// </summary>
        private async void DoUpdateStatusCommand(DailyTaskDto task)
        {
            // The busy indicator carries the loading text; the matching off message after the try
            // runs on success, server error and exception alike.
            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = true,
                Message = TextSource.GetText("msgLoading")
            });

            try
            {
                var dto = MelneTixHelper.Clone(task);
                // Any status other than Added, not just Completed, becomes Added.
                dto.Status = (dto.Status == DailyTaskStatus.Added ? DailyTaskStatus.Completed : DailyTaskStatus.Added);

                var result = await TasksDelegate.UpdateTask(dto);
                if (result.IsValid)
                {
                    // Publishing the updated task triggers this view model's own subscription,
                    // which reloads the whole list.
                    Messenger.Publish(new DailyTaskUpdatedMessage(this, result.Data));
                }
                else
                {
                    var error = MelneTixHelper.GetErrorMessage(result.ErrorMessages);
                    // Server errors are joined into one alert, and no reload is triggered, so the
                    // shown status stays as it was.
                    Prompt.Alert(error, null);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
            }

            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = false,
                Message = TextSource.GetText("msgLoading")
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
        /// Every call inside this class passes true; false only skips the busy indicator, and the
        /// load itself is the same.
        /// </summary>
        public async void DoLoadCommand(bool showProgress = true)
        {
            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });
            }

            try
            {
                // The search is scoped to the current user as manager and the current
                // organization; Date is SelectedDate at midnight, converted with
                // ToLocalUnSpecified before sending.
                var searchObj = new DailyReportSearchDto
                {
                    ManagerId = CurrentUserId,
                    OrganizationId = CurrentOrganization.Id,
                    Date = this.SelectedDate.Date.ToLocalUnSpecified(),
                    AllEmployees = ShowAllEmployees,
                };

                var result = await TasksDelegate.GetTeamTasks(searchObj);
                if (result.IsValid)
                {
                    // A valid result replaces the whole list; on a server error or an exception,
                    // DailyTasks keeps its previous contents.
                    this.DailyTasks = result.Data;
                }
                else
                {
                    var error = MelneTixHelper.GetErrorMessage(result.ErrorMessages);
                    Prompt.Alert(error, null);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
            }

            // The indicator is hidden only if it was shown, so the on and off messages stay
            // paired.
            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
            }
        }
        public override void DisposeImpl()
        {
            // Disposing the token removes the subscription, so later update messages no longer
            // trigger loads.
            this._reloadRequests?.Dispose();

            base.DisposeImpl();
        }
    }
}
