/*
 * Backs a screen that shows, creates, edits and deletes one user. Navigation hands in a parameter
 * dictionary, and its optional "User" entry decides the mode: with no user, or with one whose Id
 * is Guid.Empty, the screen acts as a new-user form. DoLoadCommand fetches the stored record into
 * the bindable form fields and loads the manager choices. DoSaveCommand copies those fields back
 * into User and UserEntry and sends them to the server. Save and delete close the screen with the
 * user as its result, and the caller uses that result as a signal to reload. Each server call sits
 * between busy-indicator messages published on the Messenger.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using MelneTix.Core.ViewModels.Employee.User;
using Calnetro.Core.Core.Dto;
using System.Linq;
using System.Windows.Input;
using Calnetro.Core.Messages;
using MvvmCross;
using Calnetro.Core.ExceptionHandling;

namespace MelneTix.Core.ViewModels.Employee.Users
{
    /// <summary>
    /// The Dictionary is the navigation parameter, and UserDto is the value handed back when the
    /// screen closes.
    /// </summary>
    public class UserDetailsViewModel : BaseViewModel<Dictionary<string, object>, UserDto>
    {
        private UserDto _user;
        /// <summary>
        /// This wrapper comes from GetUser in DoLoadCommand and goes to CreateUser in DoSaveCommand
        /// with User attached; for an existing user it is set only once a load has succeeded.
        /// </summary>
        private UserEntryDto _userEntry;
        /// <summary>
        /// These form fields are bound to the view and are copied into User only on save, so edits
        /// leave User unchanged until then.
        /// </summary>
        private string _name;
        private string _email;
        private string _address;
        private string _phoneNumber;
        /// <summary>
        /// On save, the selected manager's Id goes into User.ManagerId.
        /// </summary>
        private UserDto _manager;
        private List<UserDto> _managers;

        /// <summary>
        /// A missing "User" key, or a value that is not a UserDto, leaves User null, which makes
        /// IsNewUser true; the form fields are filled later by DoLoadCommand, not here.
        /// </summary>
        protected override void PrepareImpl(Dictionary<string, object> parameters)
        {
            Title = "User details";
            if (parameters.TryGetValue("User", out var parUser))
            {
                User = parUser as UserDto;
            }
        }

        /// <summary>
        /// Both load and save read this again, so the same answer switches the flow in each of
        /// them.
        /// </summary>
        public bool IsNewUser
        {
            get
            {
                return User == null || User.Id == Guid.Empty;
            }
        }

        public UserDto User
        {
            get
            {
                return _user;
            }
            set
            {
                _user = value;
                RaisePropertyChanged(() => User);
            }
        }

        public UserEntryDto UserEntry
        {
            get
            {
                return _userEntry;
            }
            set
            {
                _userEntry = value;
                RaisePropertyChanged(() => UserEntry);
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                _email = value;
                RaisePropertyChanged(() => Email);
            }
        }
        
        public string Address
        {
            get
            {
                return _address;
            }
            set
            {
                _address = value;
                RaisePropertyChanged(() => Address);
            }
        }

        public string PhoneNumber
        {
            get
            {
                return _phoneNumber;
            }
            set
            {
                _phoneNumber = value;
                RaisePropertyChanged(() => PhoneNumber);
            }
        }

        public UserDto Manager
        {
            get
            {
                return _manager;
            }
            set
            {
                _manager = value;
                RaisePropertyChanged(() => Manager);
            }
        }

        public List<UserDto> Managers
        {
            get
            {
                return _managers;
            }
            set
            {
                _managers = value;
                RaisePropertyChanged(() => Managers);
            }
        }

        private MvxCommand<UserDto> _selectedUserLeavesCommand;
        public ICommand SelectedUserLeavesCommand
        {
            get
            {
                _selectedUserLeavesCommand = _selectedUserLeavesCommand ?? new MvxCommand<UserDto>(DoSelectedUserLeavesCommand);
                return _selectedUserLeavesCommand;
            }
        }

        /// <summary>
        /// Opens the leave history for the user handed to the command, passing a clone under the
        /// same "User" key this screen reads; the navigation result is not used.
        /// </summary>
        private async void DoSelectedUserLeavesCommand(UserDto user)
        {
            await NavigationService.Navigate<UserLeavesHistoryViewModel, Dictionary<string, object>, UserDto>(new Dictionary<string, object>()
            {
                { "User", user.Clone() }
            });
        }

        private MvxCommand _deleteUserCommand;
        public ICommand DeleteUserCommand
        {
            get
            {
                _deleteUserCommand = _deleteUserCommand ?? new MvxCommand(DoDeleteUserCommand);
                return _deleteUserCommand;
            }
        }

        /// <summary>
        /// Declining the confirmation returns before any busy message is published; after that
        /// point the indicator is switched off below the try/catch, so it is cleared on success, on
        /// a server error and on an exception alike.
        /// </summary>
        private async void DoDeleteUserCommand()
        {
            var msgConfirm = "Are you sure you want to delete this user?";
            if (!await Prompt.ConfirmAsync(msgConfirm, TextSource.GetText("msgConfirm"), "Yes", TextSource.GetText("msgCancel")))
            {
                return;
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true, Message = TextSource.GetText("msgLoading") });

            try
            {
                // Deletes the currently held User; on success the screen closes with that user as
                // its result, which makes UserListViewModel reload.
                var result = await SecurityDelegate.DeleteUserEntry(User);
                
                if (result.IsValid)
                {
                    Messenger.Publish(new BackgroundActivityMessage(this) { MessageType = Calnetro.Core.Messages.MessageType.Info, IsActive = true, Message = "User deleted successfully." });
                    await NavigationService.Close(this, User);
                }
                else
                {
                    // A response that is not valid keeps the screen open and shows the server's
                    // messages.
                    var errorMessage = MelneTixHelper.GetErrorMessage(result.ErrorMessages);
                    Prompt.Alert(errorMessage, null);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e, TextSource.GetText("msgConnectionError"));
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false, Message = TextSource.GetText("msgLoading") });
        }

        /// <summary>
        /// Checks Name and then Email and alerts only for the first one that is missing;
        /// string.IsNullOrEmpty lets whitespace pass, so Name "  " with Email "a@b" returns true.
        /// </summary>
        private bool IsValid()
        {
            if (string.IsNullOrEmpty(Name))
            {
                Prompt.Alert("Please enter name", null);
                return false;
            }

            if (string.IsNullOrEmpty(Email))
            {
                Prompt.Alert("Please enter email", null);
                return false;
            }
            return true;
        }

        private MvxCommand _saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                _saveCommand = _saveCommand ?? new MvxCommand(DoSaveCommand);
                return _saveCommand;
            }
        }

        /// <summary>
        /// Validation runs before the busy message, so a rejected form shows no indicator; creating
        /// and updating both go through CreateUser, and on success the screen closes with User as
        /// its result.
        /// </summary>
        public async void DoSaveCommand()
        {
            if (!IsValid())
            {
                return;
            }
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                if (IsNewUser)
                {
                    // A new user gets fresh DTOs.
                    UserEntry = new UserEntryDto();
                    User = new UserDto();
                }
                // For an edit, the fields are copied onto the DTO that DoLoadCommand fetched, so
                // values that are not on the form, such as Id, keep their stored values.
                User.OrganizationId = CurrentOrganization.Id;
                User.Name = Name;
                User.Address = Address;
                User.Email = Email;
                User.PhoneNo = PhoneNumber;
                // ParentId is set to the signed-in user on every save, edits included.
                User.ParentId = CurrentUserId;
                // With no manager selected, ManagerId is left as it was: unset on a fresh DTO, the
                // stored value on an edit.
                if (Manager != null)
                {
                    User.ManagerId = Manager.Id;
                }

                // For an existing user, UserEntry comes from a successful DoLoadCommand; if it is
                // still null here, this line throws and the catch below handles it.
                UserEntry.User = User;

                var result = await SecurityDelegate.CreateUser(UserEntry);
                if (result.IsValid)
                {
                    string message = IsNewUser ? "User added successfully" : "User updated successfully";
                    await NavigationService.Close(this, User);
                }
                else
                {
                    var errorMessage = MelneTixHelper.GetErrorMessage(result.ErrorMessages);
                    Prompt.Alert(errorMessage, null);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e, TextSource.GetText("msgConnectionError"));
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }

        private MvxCommand _loadCommand;
        public ICommand LoadCommand
        {
            get
            {
                _loadCommand = _loadCommand ?? new MvxCommand(DoLoadCommand);
                return _loadCommand;
            }
        }

        /// <summary>
        /// Both server calls share one try, so an exception in the user fetch skips the manager
        /// fetch; a fetch that merely returns an invalid result does not stop the manager list from
        /// loading.
        /// </summary>
        public async void DoLoadCommand()
        {
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });
            try
            {
                // The stored record is fetched only for an existing user. If the fetch fails, the
                // form fields stay empty and the server's error is shown.
                if (!IsNewUser)
                {
                    // Only the Id and the organization are sent, and the server returns the full
                    // entry.
                    var dtoUser = new UserDto()
                    {
                        Id = User.Id,
                        OrganizationId = CurrentOrganizationId
                    };
                    var userEntryActionResult = await SecurityDelegate.GetUser(dtoUser);
                    if (userEntryActionResult.IsValid)
                    {
                        UserEntry = userEntryActionResult.Data;
                        User = UserEntry.User;
                        Name = User.Name;
                        Email = User.Email;
                        Address = User.Address;
                        PhoneNumber = User.PhoneNo;
                    }
                    else
                    {
                        var errorMessage = MelneTixHelper.GetErrorMessage(userEntryActionResult.ErrorMessages);
                        Prompt.Alert(errorMessage, null);
                    }
                }

                // Managers are requested for the current organization only.
                var dtoManager = new UserDto() { OrganizationId = CurrentOrganizationId };
                var userListDtoActionResult = await SecurityDelegate.GetManagers(dtoManager);
                if (userListDtoActionResult.IsValid)
                {
                    Managers = userListDtoActionResult.Data;
                    // A new user defaults to the first manager, and an empty list gives null; an
                    // existing user gets the manager whose Id equals User.ManagerId, so a
                    // ManagerId that is not in the list gives null, and a later save keeps the old
                    // ManagerId.
                    if (IsNewUser)
                    {
                        Manager = Managers.FirstOrDefault();
                    }
                    else
                    {
                        Manager = Managers.FirstOrDefault(x => x.Id == User.ManagerId);
                    }
                }
                else
                {
                    var errorMessage = MelneTixHelper.GetErrorMessage(userListDtoActionResult.ErrorMessages);
                    Prompt.Alert(errorMessage, null);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e, TextSource.GetText("msgConnectionError"));
            }

            // This is published after the try/catch, so the indicator goes off even when a call
            // fails.
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }
        
    }
}
