/*
 * Shows the organization's employees as a list that can be narrowed by status and by a name
 * search. DoLoadCommand fetches the employees into AllUsers. FilterUsers then builds Users, the
 * bound list, by applying the status filter first and the search text second. The SearchString and
 * StatusFilter setters both rerun it. Picking a user or adding one opens UserDetailsViewModel, and
 * a non-null result from that screen triggers a reload.
 */
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Calnetro.Core.Messages;
using System.Linq;
using MelneTix.Core.ViewModels.Employee.User;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Core.Dto;
using System.Threading.Tasks;

namespace MelneTix.Core.ViewModels.Employee.Users
{
    public class UserListViewModel : BaseViewModel
    {
        private string _searchString;
        /// <summary>
        /// Holds the full list from the last successful load; FilterUsers reads from this, not from
        /// Users.
        /// </summary>
        private List<UserDto> _allUsers;
        /// <summary>
        /// Holds the filtered list that the view is bound to.
        /// </summary>
        private List<UserDto> _users;
        private UserStatusFilter _statusFilter;
        private bool _isRefreshing;

        public UserListViewModel()
        {
            Title = "Users";
        }

        public string SearchString
        {
            get
            {
                return _searchString;
            }
            set
            {
                _searchString = value;
                RaisePropertyChanged(() => SearchString);
                FilterUsers();
            }
        }

        public List<UserDto> AllUsers
        {
            get
            {
                return _allUsers;
            }
            set
            {
                _allUsers = value;
                RaisePropertyChanged(() => AllUsers);
            }
        }

        public List<UserDto> Users
        {
            get
            {

                return _users;
            }
            set
            {
                _users = value;
                RaisePropertyChanged(() => Users);
            }
        }

        public UserStatusFilter StatusFilter
        {
            get
            {
                return _statusFilter;
            }
            set
            {
                _statusFilter = value;
                RaisePropertyChanged(() => StatusFilter);
                FilterUsers();
            }
        }

       
        /// <summary>
        /// With StatusFilter Active and SearchString "an", the users Anna (Active), Dan (Inactive)
        /// and Jane (Active) become Anna and Jane.
        /// </summary>
        public void FilterUsers()
        {
            var filteredByStatus = FilterByStatus(AllUsers, StatusFilter);
            var filteredBySearchQuery = FilterBySearchQuery(filteredByStatus, SearchString);
            Users = filteredBySearchQuery;
        }

        /// <summary>
        /// Active and Inactive map to the matching UserStatus, and any other filter value leaves
        /// filterByStatus null and keeps every user; a null list gives an empty one, so filtering
        /// works before the first load.
        /// </summary>
        private List<UserDto> FilterByStatus(List<UserDto> users, UserStatusFilter statusFilter)
        {
            if (users == null) return new List<UserDto>();
            UserStatus? filterByStatus = null;
            if (statusFilter == UserStatusFilter.Active)
            {
                filterByStatus = UserStatus.Active;
            }
            else if (statusFilter == UserStatusFilter.Inactive)
            {
                filterByStatus = UserStatus.Inactive;
            }

            return users.Where(x => (filterByStatus == null || x.Status == filterByStatus.GetValueOrDefault())).ToList();
        }

        /// <summary>
        /// An empty query returns the same list instance rather than a new one; otherwise both
        /// sides are lowercased and Name is tested for a substring, so "JO" finds "John" and
        /// "Marjory".
        /// </summary>
        private List<UserDto> FilterBySearchQuery(List<UserDto> users, string query)
        {
            if (users == null || users.Count == 0) return new List<UserDto>();
            if (string.IsNullOrEmpty(query)) return users;
            return users.Where(x => x.Name.ToLower().Contains(query.ToLower())).ToList();
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { _isRefreshing = value; RaisePropertyChanged(() => IsRefreshing); }
        }

        /// <summary>
        /// A new command is built on every read; it starts DoLoadCommand with showProgress true
        /// through Task.Run and does not await it.
        /// </summary>
        public ICommand ReloadCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    IsRefreshing = true;
                    Task.Run(() =>
                    {
                        DoLoadCommand(true);
                    });
                    IsRefreshing = false;
                });
            }
        }

        private MvxCommand _addNewUserCommand;
        public ICommand AddNewUserCommand
        {
            get
            {
                _addNewUserCommand = _addNewUserCommand ?? new MvxCommand(DoAddNewUserCommand);
                return _addNewUserCommand;
            }
        }

        /// <summary>
        /// The empty parameter dictionary opens the details screen in new-user mode; a non-null
        /// result means that screen closed after a save, so the list is reloaded.
        /// </summary>
        private async void DoAddNewUserCommand()
        {
            var res = await NavigationService.Navigate<UserDetailsViewModel, Dictionary<string, object>, UserDto>(new Dictionary<string, object>());
            if (res != null)
            {
                DoLoadCommand(true);
            }
        }

        private MvxCommand<UserDto> _selectedUserCommand;
        public ICommand SelectedUserCommand
        {
            get
            {
                _selectedUserCommand = _selectedUserCommand ?? new MvxCommand<UserDto>(DoSelectedUserCommand);
                return _selectedUserCommand;
            }
        }

        /// <summary>
        /// The clone goes under the "User" key that UserDetailsViewModel.PrepareImpl reads, so an
        /// already stored user opens for editing.
        /// </summary>
        private async void DoSelectedUserCommand(UserDto user)
        {
            var res = await NavigationService.Navigate<UserDetailsViewModel, Dictionary<string, object>, UserDto>(new Dictionary<string, object>()
            {
                { "User", user.Clone() }
            });
            if (res != null)
            {
                DoLoadCommand(true);
            }
        }

        /// <summary>
        /// The command parameter is passed through as showProgress.
        /// </summary>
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
        /// When showProgress is false, no busy messages are published at all.
        /// </summary>
        public async void DoLoadCommand(bool showProgress = true)
        {
            if (showProgress == true)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });
            }
            try
            {
                // The search is scoped by the signed-in user, the organization and that user's
                // ParentId.
                var dto = new UserSearchDto()
                {
                    UserId = CurrentUserId,
                    OrganizationId = CurrentOrganizationId,
                    ParentId = CurrentUser.ParentId
                };
                var actionResult = await SecurityDelegate.GetAllEmployees(dto);
                if (actionResult.IsValid)
                {
                    // Users briefly holds the unfiltered result, and then FilterUsers replaces it
                    // using the current SearchString and StatusFilter, so active filters survive a
                    // reload; a failed response keeps the previous lists.
                    Users = actionResult.Data;
                    AllUsers = Users;
                    FilterUsers();
                }
                else
                {
                    var errorMessage = MelneTixHelper.GetErrorMessage(actionResult.ErrorMessages);
                    Prompt.Alert(errorMessage, null);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e, TextSource.GetText("msgConnectionError"));
            }

            if (showProgress == true)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
            }
        }
    }
}
