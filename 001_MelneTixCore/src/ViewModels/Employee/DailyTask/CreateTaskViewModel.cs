/*
 * Backs a screen that creates a daily task, edits an existing one, or deletes it. PrepareImpl
 * fills the bound fields from a DailyTaskDto passed under the "Task" key. Without that entry Task
 * stays null and the screen works in create mode, which drives IsNewTask, the title and the submit
 * text. Submit and delete both send a DailyTaskDto through TasksDelegate.UpdateTask; on success
 * they publish DailyTaskUpdatedMessage, show a toast and close the screen. For managers,
 * LoadCommand fills Users so a task can be assigned to a team member, and SelectedUser then
 * decides UserId on submit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Commands;
using MelneTix.Core.DailyTask.Dto;
using MelneTix.Core.DailyTask.Contract;
using MelneTix.Core.Messages;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;

namespace MelneTix.Core.ViewModels.Employee.DailyTask
{
    /// <summary>
    /// The navigation parameter is a string-keyed dictionary, and only its "Task" entry is read, in
    /// PrepareImpl.
    /// </summary>
    public class CreateTaskViewModel : BaseViewModel<Dictionary<string, object>>
    {
        public CreateTaskViewModel(ITasksDelegate tasksDelegate)
        {
            TasksDelegate = tasksDelegate;
            Title = "Add task";
        }

        #region Control Variables

        private List<UserDto> _users;
        private UserDto _selectedUser;
        private bool _showAllEmployees;

        /// <summary>
        /// These are the only two texts that SelectedStatus maps to DailyTaskStatus values.
        /// </summary>
        private List<string> _statuses = new List<string> { "Added", "Completed" };

        /// <summary>
        /// Defaults to today's UTC date, taken when the view model is constructed; PrepareImpl
        /// overwrites it for an edited task.
        /// </summary>
        private DateTime _date = DateTime.UtcNow.Date;
        private string _taskTitle;
        private string _description;
        private string _selectedStatus;
        private DailyTaskStatus _taskStatus;
        /// <summary>
        /// Hours and Minutes keep the raw text from the view, and CalulateDuration parses them into
        /// a minute count only on submit.
        /// </summary>
        private string _hours;
        private string _minutes;

        #endregion

        #region Parameters

        /// <summary>
        /// A null dictionary or a missing "Task" key leaves Task null and every field at its
        /// default, so the screen stays in create mode.
        /// </summary>
        protected override void PrepareImpl(Dictionary<string, object> parameters)
        {
            if (parameters != null && parameters.TryGetValue("Task", out object task))
            {
                // The entry must be a DailyTaskDto, because any other type makes this cast throw.
                this.Task = (DailyTaskDto)task;
                this.Date = Task.Date;
                this.TaskTitle = Task.Title;
                this.Description = Task.Description;
                this.TaskStatus = Task.Status;

                // A null or zero duration leaves Hours and Minutes null, and CalulateDuration
                // later reads them as 0.
                if (Task.Duration != null && Task.Duration != 0)
                {
                    // Duration is nullable, so the division yields int? and ?? 0 unwraps it. For
                    // 135 minutes this gives 2 hours and 15 minutes; for 60 it gives 1 and 0,
                    // which are shown as "1" and "00".
                    int hours = Task.Duration / 60 ?? 0;
                    int minutes = Task.Duration % 60 ?? 0;

                    this.Hours = hours == 0 ? "00" : hours.ToString();
                    this.Minutes = minutes == 0 ? "00" : minutes.ToString();
                }

                Title = "Update task";
            }
        }

        #endregion

        #region Public Properties

        public ITasksDelegate TasksDelegate { get; set; }
        public DailyTaskDto Task { get; set; }
        public bool IsNewTask => Task == null;
        public string SubmitButtonText => (IsNewTask ? "Submit" : "Update");

        /// <summary>
        /// Only an existing task that the current user created can be deleted, since a new task has
        /// nothing to delete yet.
        /// </summary>
        public bool CanDeleteTask => !IsNewTask && IsCreatedByCurrentUser;

        public List<UserDto> Users { get => _users; set { _users = value; RaisePropertyChanged(() => Users); } }

        public UserDto SelectedUser { get => _selectedUser; set { _selectedUser = value; RaisePropertyChanged(() => SelectedUser); } }

        public bool ShowAllEmployees { get => _showAllEmployees; set { _showAllEmployees = value; RaisePropertyChanged(() => ShowAllEmployees); } }

        #endregion

        #region Visibility

        /// <summary>
        /// New tasks count as created by the current user; for existing ones the task itself is
        /// asked, using the current user's Id.
        /// </summary>
        public bool IsCreatedByCurrentUser => IsNewTask ? true : Task.IsCreatedByCurrentUser(CurrentUser.Id);
        public bool IsManager => CurrentUser.IsManager;

        /// <summary>
        /// The TaskStatus setter does not raise this or IsCompletedTaskVisible, so both refresh
        /// only through the SelectedStatus setter.
        /// </summary>
        public bool IsDurationLayoutVisible => TaskStatus != DailyTaskStatus.Added;

        public bool IsCompletedTaskVisible => TaskStatus == DailyTaskStatus.Completed;

        #endregion

        #region Bindings

        public DateTime Date
        {
            get => _date;
            set
            {
                _date = value;
                RaisePropertyChanged(() => Date);
            }
        }

        public string TaskTitle
        {
            get => _taskTitle;
            set
            {
                _taskTitle = value;
                RaisePropertyChanged(() => TaskTitle);
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        public List<string> Statuses { get => _statuses; set { _statuses = value; RaisePropertyChanged(() => Statuses); } }

        /// <summary>
        /// Setting the text also sets TaskStatus and raises IsDurationLayoutVisible and
        /// IsCompletedTaskVisible, whose values depend on TaskStatus.
        /// </summary>
        public string SelectedStatus
        {
            set
            {
                _selectedStatus = value;
                // Any text other than the two known statuses leaves TaskStatus unchanged, although
                // the visibility changes are still raised.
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
                RaisePropertyChanged(() => IsDurationLayoutVisible);
                RaisePropertyChanged(() => IsCompletedTaskVisible);
            }
            get => _selectedStatus;
        }

        public DailyTaskStatus TaskStatus
        {
            get => _taskStatus;
            set
            {
                _taskStatus = value;
                RaisePropertyChanged(() => TaskStatus);
            }
        }

        public string Hours { get => _hours; set { _hours = value; RaisePropertyChanged(() => Hours); } }

        public string Minutes { get => _minutes; set { _minutes = value; RaisePropertyChanged(() => Minutes); } }

        #endregion

        #region Helpers

        /// <summary>
        /// Null or unparsable text counts as 0, and TimeSpan normalises the total. For example, "2"
        /// and "15" give 135, and "1" with "90" gives 150.
        /// </summary>
        private int CalulateDuration()
        {
            bool success = int.TryParse(Hours, out int hours);
            int h = success ? hours : 0;
            success = int.TryParse(Minutes, out int minutes);
            int m = success ? minutes : 0;

            TimeSpan span = new TimeSpan(h, m, 0);
            return (int)span.TotalMinutes;
        }

        #endregion

        #region validation

        /// <summary>
        /// The title is the only required field; when it is empty the user is alerted and submit
        /// stops.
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

        #endregion

        #region Commands

        public ICommand SubmitCommand
        {
            get
            {
                // The command is built on first read and cached, so every later read returns the
                // same instance.
                _submitCommand = _submitCommand ?? new MvxCommand(DoSubmitCommand);
                return _submitCommand;
            }
        }
        private MvxCommand _submitCommand;
        /// <summary>
        /// Errors from an async void handler cannot reach the caller, so the try/catch sends them
        /// to ExceptionHandler. Once validation passes, the indicator is turned off after the try
        /// whatever the outcome.
        /// </summary>
        private async void DoSubmitCommand()
        {
            // Validation runs before the busy indicator starts, so a failed check never leaves the
            // indicator on.
            if (!IsValid()) { return; }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true, Message = TextSource.GetText("msgLoading") });

            try
            {
                // A fresh DTO is built rather than editing Task. Only the Id is carried over, in
                // edit mode, so a new task is sent without one.
                DailyTaskDto dto = new DailyTaskDto();

                if (!IsNewTask)
                {
                    dto.Id = Task.Id;
                }
                dto.UpdatedBy = CurrentUserId;
                // Non-managers never load Users, so SelectedUser stays null and the task goes to
                // the current user; a manager's choice assigns the task to that member.
                dto.UserId = SelectedUser == null ? CurrentUserId : SelectedUser.Id;
                dto.CreatedBy = CurrentUser.Id;
                dto.OrganizationId = CurrentOrganization.Id;

                dto.Date = Date;
                dto.Title = TaskTitle;
                dto.Status = TaskStatus;
                dto.Duration = CalulateDuration();
                // An empty description is left unset on the DTO, and any other description is
                // trimmed.
                if (!string.IsNullOrEmpty(Description))
                {
                    dto.Description = Description.Trim();
                }

                var result = await TasksDelegate.UpdateTask(dto);
                if (result.IsValid)
                {
                    // TaskHistoryViewModel subscribes to this message and reloads its list when it
                    // arrives.
                    Messenger.Publish(new DailyTaskUpdatedMessage(this, result.Data));
                    if (IsNewTask)
                    {
                        Messenger.Publish(new BackgroundActivityMessage(this) { MessageType = MessageType.Toast, IsActive = true, Message = "Task added successfully." });
                    }
                    else
                    {
                        Messenger.Publish(new BackgroundActivityMessage(this) { MessageType = MessageType.Toast, IsActive = true, Message = "Task updated successfully." });
                    }

                    // The screen closes only on success; after a rejected result it stays open
                    // behind the alert.
                    await NavigationService.Close(this);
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

        public ICommand DeleteCommand
        {
            get
            {
                _deleteCommand = _deleteCommand ?? new MvxCommand(DoDeleteCommand);
                return _deleteCommand;
            }
        }
        private MvxCommand _deleteCommand;
        /// <summary>
        /// Deleting is a status change: the task is sent through UpdateTask with status Deleted
        /// rather than through a separate call.
        /// </summary>
        private async void DoDeleteCommand()
        {
            string msg = "Are you sure you want to delete this task?";
            // If the user declines the prompt, the method returns before any indicator or request.
            bool confirmed = await Prompt.ConfirmAsync(msg, TextSource.GetText("msgConfirm"), "Yes", TextSource.GetText("msgCancel"));
            if (!confirmed)
            {
                return;
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true, Message = TextSource.GetText("msgLoading") });

            try
            {
                // The method works on Task itself, which TaskHistoryViewModel passes in as
                // dto.Clone() of the selected item.
                DailyTaskDto dto = Task;
                dto.Status = DailyTaskStatus.Deleted;
                var result = await TasksDelegate.UpdateTask(dto);
                if (result.IsValid)
                {
                    Messenger.Publish(new DailyTaskUpdatedMessage(this, result.Data));
                    Messenger.Publish(new BackgroundActivityMessage(this) { MessageType = MessageType.Toast, IsActive = true, Message = "Task deleted successfully." });
                    await NavigationService.Close(this);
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
                // MvxCommand<bool> passes the bound parameter on as showProgress, so the caller
                // decides whether the indicator appears.
                _loadCommand = _loadCommand ?? new MvxCommand<bool>(DoLoadCommand);
                return _loadCommand;
            }
        }
        private MvxCommand<bool> _loadCommand;

        private async void DoLoadCommand(bool showProgress = true)
        {
            // Only managers get the member list; for everyone else Users stays null.
            if (!IsManager) { return; }

            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true, Message = TextSource.GetText("msgLoading") });
            }

            try
            {
                DailyReportSearchDto dto = new DailyReportSearchDto { ManagerId = CurrentUser.Id, AllEmployees = true };

                var result = await TasksDelegate.GetTeamMembers(dto);
                if (result.IsValid)
                {
                    List<UserDto> list = result.Data;
                    UserDto user = CurrentUser;
                    // The current user is inserted at index 0 and labelled "Me", so the first
                    // entry is the self-assignment choice.
                    user.Name = "Me";
                    list.Insert(0, user);
                    this.Users = list;

                    // A new task starts on the current user, with the backing field set directly
                    // and the change raised by hand; an edited task starts on its own member.
                    if (IsNewTask)
                    {
                        _selectedUser = Users.First();
                        RaisePropertyChanged(() => SelectedUser);
                    }
                    else
                    {
                        // If the task's user is not among the team members this yields null, and
                        // submit then falls back to the current user.
                        SelectedUser = Users.FirstOrDefault(u => u.Id == Task.UserId);
                    }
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
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false, Message = TextSource.GetText("msgLoading") });
            }
        }

        #endregion
    }
}
