/*
 * Shows the current user's contract workers, with a local cache and a name search. DoLoadCommand
 * first shows any list cached under ContractWorkersKey, then runs Load on a background task. Load
 * fetches workers for the current user and organization, replaces AllWorkers, reapplies the filter
 * and saves the list back to the cache. AllWorkers holds the full list, while Workers holds what
 * the view shows after FilterUsers. A messenger subscription merges a worker carried by
 * ContractWorkerAddedMessage, or reloads from the server when the message has no user; its token
 * is disposed in DisposeImpl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MelneTix.Core.Contractor.Contract;
using MelneTix.Core.Messages;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using MelneTix.Core.ViewModels.Login;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;

namespace MelneTix.Core.ViewModels.Contractor
{
    public class ContractWorkersListViewModel : BaseViewModel<Dictionary<string, object>, object>
    {
        #region Constructors

        public ContractWorkersListViewModel(IContractorDelegate contractorDelegate)
        {
            ContractorDelegate = contractorDelegate;

            // The token is kept in a field so the subscription stays alive until DisposeImpl
            // disposes it.
            _workerAddedToken = Messenger.Subscribe<ContractWorkerAddedMessage>((message) =>
            {
                if (message.NewUser != null)
                {
                    if (AllWorkers == null)
                    {
                        AllWorkers = new List<UserDto>();
                    }

                    // Replaces by Id: any entry with the same Id is removed before the add, so an
                    // updated worker appears only once.
                    var existingWorker = AllWorkers.FirstOrDefault(x => x.Id == message.NewUser.Id);
                    if (existingWorker != null)
                    {
                        AllWorkers.Remove(existingWorker);
                    }

                    AllWorkers.Add(message.NewUser);
                    // Re-sorts by Name and assigns a new list so the change notification fires;
                    // for example, Ann and Cid plus a new Bob gives Ann, Bob, Cid.
                    AllWorkers = AllWorkers.OrderBy(x => x.Name).ToList();
                    FilterUsers();
                }
                else
                {                    
                    // A message without a user, as published by ReviewContractWorkerViewModel,
                    // triggers a quiet reload with no busy indicator.
                    System.Threading.Tasks.Task.Run(() => { Load(false); });
                }
            });
        }

		#endregion
        
		#region Overrides

        protected override void PrepareImpl(Dictionary<string, object> parameters)
        {
        }

        #endregion

        #region Properties

        public IContractorDelegate ContractorDelegate { get; set; }

        #endregion

        #region Fields

        List<UserDto> _allWorkers = new List<UserDto>();

        List<UserDto> _workers = new List<UserDto>();

        MvxSubscriptionToken _workerAddedToken;

        bool _isRefreshing;

        #endregion

        #region Binding
        public List<UserDto> AllWorkers
        {
            get
            {
                return _allWorkers;
            }
            set
            {
                _allWorkers = value;
                RaisePropertyChanged(() => AllWorkers);
            }
        }

        public List<UserDto> Workers
        {
            get
            {
                return _workers;
            }
            set
            {
                _workers = value;
                RaisePropertyChanged(() => Workers);
            }
        }

        /// <summary>
        /// Raises no notification and does not refilter when set; the search only takes effect the
        /// next time FilterUsers runs.
        /// </summary>
        public string SearchString { get; set; }

        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }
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
                // Builds a new command on each get. Task.Run returns as soon as Load is scheduled,
                // so IsRefreshing goes back to false without waiting for the reply, while
                // Load(true) shows the busy indicator itself.
                return new MvxCommand(() =>
                {
                    IsRefreshing = true;                    
					System.Threading.Tasks.Task.Run(() => { Load(true); });
					IsRefreshing = false;
                });
            }
        }

        public ICommand AddNewCWCommand
        {
            get
            {
                _addNewCWCommand = _addNewCWCommand ?? new MvxCommand(DoAddNewCWCommand);
                return _addNewCWCommand;
            }
        }

        MvxCommand _addNewCWCommand;

        /// <summary>
        /// Clicked on Add new CW.
        /// </summary>
        public async void DoAddNewCWCommand()
        {
            var navParams = new Dictionary<string, object>();
            // Passes an empty dictionary; the form's PrepareImpl does not read any parameters.
            await NavigationService.Navigate<ContractWorkerFormViewModel, Dictionary<string, object>, object>(navParams);
        }

        public MvxCommand<UserDto> SelectedWorkerCommand => _selectedWorkerCommand ?? (_selectedWorkerCommand = new MvxCommand<UserDto>(DoSelectedWorkerCommand));

        MvxCommand<UserDto> _selectedWorkerCommand;

        async void DoSelectedWorkerCommand(UserDto worker)
        {
            var navParams = new Dictionary<string, object>();

            // Opens the review screen for the tapped worker in view-only mode.
            navParams.Add("contractWorker", worker);
            navParams.Add("isViewOnly", true);

            await NavigationService.Navigate<ReviewContractWorkerViewModel, Dictionary<string, object>, object>(navParams);

        }

        public ICommand LoadCommand
        {
            get
            {
                _loadCommand = _loadCommand ?? new MvxCommand(DoLoadCommand);
                return _loadCommand;
            }
        }

        MvxCommand _loadCommand;

        /// <summary>
        /// Loaded.
        /// </summary>
        public void DoLoadCommand()
        {
           
           // Shows the cached list at once; a missing or empty cache leaves both lists unchanged.
           var localUsers = this.KeyDataService.Find<List<UserDto>>(BaseViewModel.ContractWorkersKey);
            if (localUsers != null && localUsers.Count > 0)
            {
                AllWorkers = localUsers;
                // Workers becomes the same list object as AllWorkers, so no search filter is
                // applied until FilterUsers runs.
                Workers = this.AllWorkers;
            }

            // Shows the busy indicator only when nothing is on screen yet; with a cached list, the
            // refresh runs silently.
            bool showLoading = this.Workers == null || this.Workers.Count == 0;

            System.Threading.Tasks.Task.Run(() => { Load(showLoading); });
        }

        /// <summary>
        /// Errors are caught and reported here, and a null or invalid response leaves the current
        /// lists untouched.
        /// </summary>
        async void Load(bool showLoading = true)
        {
            if (showLoading)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });
            }

            try
            {
                var search = new UserSearchDto();
                search.ParentId = CurrentUser.Id;
                search.OrganizationId = CurrentOrganizationId;
                
                var response = await SecurityDelegate.GetContractWorkers(search);
                if (response != null && response.IsValid)
                {
                    AllWorkers = response.Data;
                    this.FilterUsers();
                    // Saves the list so the next DoLoadCommand can show it before the server
                    // answers.
                    this.KeyDataService.Save(BaseViewModel.ContractWorkersKey, AllWorkers);
                }
            }
            catch(Exception e)
            {
                ExceptionHandler.HandleException(e, TextSource.GetText("msgConnectionError"), false);
            }

            if (showLoading)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
            }
        }

        /// <summary>
        /// A null or empty AllWorkers, or an empty search, is passed through to Workers unchanged.
        /// Otherwise names are matched by a case-insensitive substring test; for example, "an"
        /// matches "Ann" and "Dan".
        /// </summary>
        public void FilterUsers()
        {
            if (AllWorkers == null || AllWorkers.Count == 0)
            {
                Workers = AllWorkers;
                return;
            }

            if (string.IsNullOrEmpty(SearchString))
            {
                Workers = AllWorkers;
                return;
            }

            Workers = AllWorkers.Where(x => x.Name.ToLower().Contains(SearchString.ToLower())).ToList();
        }

        public override void DisposeImpl()
        {

            // Disposing the token ends the subscription, so this view model stops reacting to
            // added-worker messages.
            if(_workerAddedToken != null)
            {
                _workerAddedToken.Dispose();
            }
            base.DisposeImpl();
        }
        #endregion
    }
}
