/*
 * Form for adding or editing a daily task for the current user or one of their team members.
 * PrepareImpl reads an optional existing task ("Task") and an optional ShowAllEmployees flag
 * ("AllEmployees") from the navigation parameters and copies the task's values into the form
 * fields. Without a task the form stays in new-task mode, which is keyed off Task being null.
 * DoLoadCommand fetches the team members, puts the current user at the top labelled "Me" and
 * chooses the selected user. DoSubmitCommand builds a DailyTaskDto from the fields and sends it
 * through ITasksDelegate.UpdateTask, which DoDeleteCommand also uses with a Deleted status; both
 * publish DailyTaskUpdatedMessage and close the view on success.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MelneTix.Core.DailyTask.Contract;
using MelneTix.Core.DailyTask.Dto;
using MelneTix.Core.Messages;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;

namespace MelneTix.Core.ViewModels.Employee.DailyTask
{
    public class TeamCreateDailyTaskViewModel : BaseViewModel<Dictionary<string, object>>
    {
        List<UserDto> _users;
        UserDto _selectedUser;

        bool _showAllEmployees;

        /// <summary>
        /// New tasks default to today's UTC date with no time part.
        /// </summary>
        DateTime _date = DateTime.UtcNow.Date;
        string _taskTitle;
        string _description;
        int _hours;
        int _minutes;
        /// <summary>
        /// These strings must match the case labels in SelectedStatus; any other string leaves
        /// TaskStatus unchanged.
        /// </summary>
        List<string> _statuses = new List<string> { "Added", "Completed" };
        string _selectedStatus;
        DailyTaskStatus _taskStatus;

        MvxCommand _submitCommand;
        MvxCommand _deleteCommand;

        MvxCommand<bool> _loadCommand;

        public TeamCreateDailyTaskViewModel(ITasksDelegate tasksDelegate)
        {
            Title = "Add task";
            TasksDelegate = tasksDelegate;
        }

        protected override void PrepareImpl(Dictionary<string, object> parameters)
        {
            if (parameters != null)
            {
                if (parameters.TryGetValue("Task", out object vTask))
                {
                    // The task object is kept as passed in, and a non-null Task switches the form
                    // into edit mode (IsNewTask becomes false).
                    Task = (DailyTaskDto)vTask;

                    Date = Task.Date;
                    TaskTitle = Task.Title;
                    Description = Task.Description;
                    TaskStatus = Task.Status;

                    // Duration is in minutes and may be null, in which case both fields become 0;
                    // for example, 135 minutes gives Hours 2 and Minutes 15.
                    Hours = (Task.Duration / 60) ?? 0;
                    Minutes = (Task.Duration % 60) ?? 0;

                    Title = "Update task";
                }

                // The entry is optional, but if present it must hold a bool, because the direct
                // cast throws on any other type.
                if (parameters.TryGetValue("AllEmployees", out object vAllEmployees))
                {
                    ShowAllEmployees = (bool)vAllEmployees;
                }
            }
        }

        public ITasksDelegate TasksDelegate { get; set; }

        public DailyTaskDto Task { get; set; }

        /// <summary>
        /// Whether the form is new or editing depends only on whether PrepareImpl received a task;
        /// the button text and delete availability follow from that.
        /// </summary>
        public bool IsNewTask { get { return Task == null; } }
        public string SubmitButtonText { get { return IsNewTask ? "Submit" : "Update"; } }
        public bool CanDeleteTask { get { return !IsNewTask; } }

        public bool IsDurationLayoutVisible
        {
            get
            {
                // Hidden while the chosen status is Added, because Added tasks are saved without a
                // duration, and hidden for a loaded task already marked Deleted; for a new task,
                // Task is null, so only the status counts.
                return TaskStatus != DailyTaskStatus.Added && Task?.Status != DailyTaskStatus.Deleted;
            }
        }

        public List<UserDto> Users
        {
            get { return _users; }
            set
            {
                _users = value;
                RaisePropertyChanged(() => Users);
            }
        }

        public UserDto SelectedUser
        {
            get { return _selectedUser; }
            set
            {
                _selectedUser = value;
                RaisePropertyChanged(() => SelectedUser);
            }
        }

        public bool ShowAllEmployees
        {
            get { return _showAllEmployees; }
            set
            {
                _showAllEmployees = value;
                RaisePropertyChanged(() => ShowAllEmployees);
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

        public string TaskTitle
        {
            get { return _taskTitle; }
            set
            {
                _taskTitle = value;
                RaisePropertyChanged(() => TaskTitle);
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        public int Hours
        {
            get { return _hours; }
            set
            {
                _hours = value;
                RaisePropertyChanged(() => Hours);
            }
        }

        public int Minutes
        {
            get { return _minutes; }
            set
            {
                _minutes = value;
                RaisePropertyChanged(() => Minutes);
            }
        }

        public List<string> Statuses
        {
            get { return _statuses; }
            set
            {
                _statuses = value;
                RaisePropertyChanged(() => Statuses);
            }
        }

        public string SelectedStatus
        {
            get { return _selectedStatus; }
            set
            {
                _selectedStatus = value;

                // Maps the picker string onto the enum; an unmatched string is still stored and
                // announced but keeps the previous TaskStatus.
                switch (_selectedStatus)
                {
                    case "Added":
                        TaskStatus = DailyTaskStatus.Added;
                        break;
                    case "Completed":
                        TaskStatus = DailyTaskStatus.Completed;
                        break;
                }

                RaisePropertyChanged(() => SelectedStatus);
                // IsDurationLayoutVisible has no setter, so its change is raised here after
                // TaskStatus may have changed.
                RaisePropertyChanged(() => IsDurationLayoutVisible);
            }
        }

        public DailyTaskStatus TaskStatus
        {
            get { return _taskStatus; }
            set
            {
                _taskStatus = value;
                RaisePropertyChanged(() => TaskStatus);
            }
        }

        /// <summary>
        /// Only the title is required; a null or empty title shows an alert and stops the submit.
        /// </summary>
        public bool IsValid()
        {
            if (string.IsNullOrEmpty(TaskTitle))
            {
                Prompt.Alert("Please enter title");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Converts the two fields into total minutes through TimeSpan, which carries overflow:
        /// Hours 1 with Minutes 75 gives 135, the same as Hours 2 with Minutes 15.
        /// </summary>
        int CalulateDuration()
        {
            TimeSpan span = new TimeSpan(Hours, Minutes, 0);
            return (int)span.TotalMinutes;
        }

        #region Submit Command
        public ICommand SubmitCommand
        {
            get
            {
                _submitCommand = _submitCommand ?? new MvxCommand(DoSubmitCommand);
                return _submitCommand;
            }
        }

        async void DoSubmitCommand()
        {
            if (!IsValid())
            {
                return;
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true, Message = TextSource.GetText("msgLoading") });

            try
            {
                var dto = new DailyTaskDto();

                // Only an edit carries the existing Id; a new DTO leaves Id at its default value.
                if (!IsNewTask)
                {
                    dto.Id = Task.Id;
                }

                dto.Date = Date;
                // SelectedUser is set by DoLoadCommand; it stays null until the team members load.
                dto.UserId = SelectedUser.Id;
                // CreatedBy is set to the current user on both create and update.
                dto.CreatedBy = CurrentUser.Id;
                dto.OrganizationId = CurrentOrganization.Id;
                dto.Title = TaskTitle;
                dto.Description = Description;
                dto.Status = TaskStatus;
                dto.Duration = CalulateDuration();

                // Added tasks are saved with no duration, whatever Hours and Minutes hold, which
                // matches the duration layout being hidden for Added.
                if (TaskStatus == DailyTaskStatus.Added)
                {
                    dto.Duration = null;
                }

                var result = await TasksDelegate.UpdateTask(dto);

                if (result.IsValid)
                {
                    // TasksViewModel reloads its list when it receives this message.
                    Messenger.Publish(new DailyTaskUpdatedMessage(this, result.Data));
                    // The same text is used for both creates and updates.
                    Messenger.Publish(new BackgroundActivityMessage(this) { MessageType = MessageType.Notify, IsActive = true, Message = "Task added successfully." });
                    // The form closes only on success; on a server error it stays open behind the
                    // alert so the user can correct the fields and resubmit.
                    await NavigationService.Close(this);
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

            // Cleared in both outcomes; on success it runs after the view has been closed.
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false, Message = TextSource.GetText("msgLoading") });
        }
        #endregion

        #region Delete Command
        public ICommand DeleteCommand
        {
            get
            {
                _deleteCommand = _deleteCommand ?? new MvxCommand(DoDeleteCommand);
                return _deleteCommand;
            }
        }

        async void DoDeleteCommand()
        {
            var message = $"Are you sure you want to delete this task?";
            // Nothing is sent to the server unless the user confirms.
            var result = await Prompt.ConfirmAsync(message, TextSource.GetText("msgConfirm"), "Yes", TextSource.GetText("msgCancel"));

            if (!result)
            {
                return;
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true, Message = TextSource.GetText("msgLoading") });

            try
            {
                // The Task instance itself receives the Deleted status rather than a copy built
                // from the form, so any unsaved edits in the form fields are not sent.
                var dto = Task;
                dto.Status = DailyTaskStatus.Deleted;
                
                // Deleting is done as an update with status Deleted, through the same UpdateTask
                // call that submit uses.
                var deleteResult = await TasksDelegate.UpdateTask(dto);

                if (deleteResult.IsValid)
                {
                    Messenger.Publish(new DailyTaskUpdatedMessage(this, deleteResult.Data));
                    Messenger.Publish(new BackgroundActivityMessage(this) { MessageType = MessageType.Notify, IsActive = true, Message = "Task deleted successfully." });

                    await NavigationService.Close(this);
                }
                else
                {
                    var errorMessage = MelneTixHelper.GetErrorMessage(deleteResult.ErrorMessages);
                    Prompt.Alert(errorMessage);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
            }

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

        async void DoLoadCommand(bool showProgress = true)
        {
            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true, Message = TextSource.GetText("msgLoading") });
            }

            try
            {
                // Asks for every member under the current user as manager, regardless of the
                // ShowAllEmployees value.
                var search = new DailyReportSearchDto() { ManagerId = CurrentUser.Id, AllEmployees = true };

                var membersResult = await TasksDelegate.GetTeamMembers(search);

                if (membersResult.IsValid)
                {
                    var users = membersResult.Data;

                    var me = CurrentUser;
                    // CurrentUser is read afresh from the store on each get, so only this list's
                    // copy is renamed "Me".
                    me.Name = "Me";

                    // The current user goes first so it becomes the default choice for a new task.
                    users.Insert(0, me);

                    this.Users = users;

                    // In edit mode the task's own member is preselected.
                    if (IsNewTask)
                    {
                        // First cannot fail here, because the list holds at least the current user
                        // inserted above.
                        _selectedUser = this.Users.First();
                        RaisePropertyChanged(() => SelectedUser);
                    }
                    else
                    {
                        // Yields null if the task's user is not among the returned members.
                        SelectedUser = this.Users.FirstOrDefault(u => u.Id == Task.UserId);
                    }
                }
                else
                {
                    var message = MelneTixHelper.GetErrorMessage(membersResult.ErrorMessages);
                    Prompt.Alert(message);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
            }

            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false, Message = TextSource.GetText("msgLoading") });
            }
        }
        #endregion
    }
}
