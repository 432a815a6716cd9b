/*
 * Loads the current user's vehicles through the sales delegate. The full set is kept in
 * AllVehicles, and Vehicles holds the copy filtered by SearchString that the view binds to.
 * Messenger subscriptions react to added vehicles by inserting them in place, or by reloading when
 * that cannot be done. Updated vehicles always trigger a reload. Commands open the add screen or a
 * vehicle's details, and both tokens are disposed together.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;
using MelneTix.Core.Messages;
using MelneTix.Core.Sales.Contract;
using MelneTix.Core.Sales.Dto;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
namespace MelneTix.Core.ViewModels.Employee.Sales
{
    public class VehiclesViewModel : BaseViewModel
    {
        #region Variable

        private MvxSubscriptionToken _reloadRequests;
        private MvxSubscriptionToken _reloadVehicleRequests;

        private string _searchString;
        /// <summary>
        /// AllVehicles is the unfiltered result, and Vehicles is derived from it by FilterVehicles.
        /// </summary>
        private List<VehicleDto> _allVehicles;
        private List<VehicleDto> _vehicles;
        private bool _isRefreshing;

        public ISalesDelegate SalesDelegate { get; set; }
        #endregion

        #region Constructors
        public VehiclesViewModel(ISalesDelegate salesDelegate)
        {
            SalesDelegate = salesDelegate;
            Title = "Vehicles";

            // When the message carries a vehicle and a list is already loaded, the vehicle goes to
            // the top of AllVehicles and the filter is re-applied. Otherwise, a full reload runs
            // on a background task without the progress indicator.
            _reloadRequests = Messenger.Subscribe<VehicleAddedMessage>((message) =>
            {
                if (message.NewVehicle != null && Vehicles != null)
                {
                    // Add the new vehicle to the list
                    AllVehicles.Insert(0, message.NewVehicle);
                    FilterVehicles();
                }
                else
                {
                    // refresh if new Vehicle message
                    System.Threading.Tasks.Task.Run(() => DoLoadCommand(false));

                }
                RaisePropertyChanged(() => Vehicles);
            });
            _reloadVehicleRequests = Messenger.Subscribe<VehicleUpdatedMessage>((message) =>
            {
                // refresh when a vehicle is updated
                System.Threading.Tasks.Task.Run(() => DoLoadCommand(true));
            });
        }
        #endregion

        #region Properties
        public string SearchString
        {
            get => _searchString;
            set
            {
                _searchString = value;
                RaisePropertyChanged(() => SearchString);
                // Every change to the search text re-filters at once.
                FilterVehicles();
            }
        }
        public List<VehicleDto> AllVehicles
        {
            get => _allVehicles;
            set
            {
                _allVehicles = value;
                RaisePropertyChanged(() => AllVehicles);
            }
        }
        public List<VehicleDto> Vehicles
        {
            get => _vehicles;
            set
            {
                _vehicles = value;
                RaisePropertyChanged(() => Vehicles);
            }
        }

        /// <summary>
        /// If the list is null or empty, or the search text is empty, Vehicles is set to the same
        /// list object as AllVehicles. Otherwise, a new list keeps vehicles whose RegNumber or
        /// buyer name contains the search text, ignoring case. For example, "ab" matches RegNumber
        /// "XAB12" or buyer "Abel".
        /// </summary>
        public void FilterVehicles()
        {
            if (AllVehicles == null || AllVehicles.Count == 0)
            {
                Vehicles = AllVehicles;
                return;
            }
            if (string.IsNullOrEmpty(SearchString))
            {
                Vehicles = AllVehicles;
                return;
            }
            else
            {
                Vehicles = AllVehicles.Where(x => x.RegNumber.ToLower().Contains(SearchString.ToLower()) || x.Buyer.Name.ToLower().Contains(SearchString.ToLower())).ToList();
                return;
            }
        }


        #endregion

        #region Refresh Logic
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        /// <summary>
        /// A new command is created on each read. It loads with progress on a background task that
        /// is not awaited.
        /// </summary>
        public ICommand ReloadCommand => new MvxCommand(() =>
        {
            IsRefreshing = true;
            System.Threading.Tasks.Task.Run(() => DoLoadCommand(true));
            IsRefreshing = false;
        });
        #endregion

        #region AddVehicleCommand
        MvxCommand _addVehicleCommand;

        public ICommand AddVehicleCommand
        {
            get
            {
                _addVehicleCommand = _addVehicleCommand ?? new MvxCommand(DoAddVehicleCommand);
                return _addVehicleCommand;
            }
        }

        private async void DoAddVehicleCommand()
        {
            // Navigates with no parameters, which opens the add/edit screen in add mode.
            await NavigationService.Navigate<AddNewVehicleViewModel>();
        }
        #endregion

        #region Selected Vehicle
        MvxCommand<VehicleDto> _selectedVehicleCommand;

        public ICommand SelectedVehicleCommand
        {
            get
            {
                _selectedVehicleCommand = _selectedVehicleCommand ?? new MvxCommand<VehicleDto>(DoSelectedVehicleCommand);
                return _selectedVehicleCommand;
            }
        }

        private async void DoSelectedVehicleCommand(VehicleDto vehicle)
        {
            var parameters = new Dictionary<string, object>();
            // The lowercase "vehicle" key matches the one VehicleDetailsViewModel.PrepareImpl
            // looks up.
            parameters.Add("vehicle", vehicle);
            await NavigationService.Navigate<VehicleDetailsViewModel, Dictionary<string, object>>(parameters);
        }
        #endregion

        #region DoLoad

        MvxCommand<bool> _loadCommand;

        public ICommand LoadCommand
        {
            get
            {
                // The bool command parameter from the binding becomes DoLoadCommand's
                // showProgress.
                _loadCommand = _loadCommand ?? new MvxCommand<bool>(DoLoadCommand);
                return _loadCommand;
            }
        }

        public async void DoLoadCommand(bool showProgress = true)
        {
            if (showProgress)
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });
            try
            {
                // The vehicles are requested for the current user and organization.
                var search = new UserSearchDto()
                {
                    UserId = CurrentUserId,
                    OrganizationId = CurrentOrganizationId
                };
                var result = await SalesDelegate.GetVehicles(search);
                
                if (result.IsValid)
                {
                    // Replaces the full list, then re-applies the current SearchString so an
                    // active search survives the reload.
                    AllVehicles = result.Data;
                    Vehicles = AllVehicles;
                    FilterVehicles();
                }
                else
                {
                    // On an invalid result, the errors are alerted and both lists keep their
                    // previous contents.
                    var errorMessage = MelneTixHelper.GetErrorMessage(result.ErrorMessages);
                    Prompt.Alert(errorMessage);
                }
            }
            catch (System.Exception ex)
            {
                ex.HandleException(TextSource.GetText("msgConnectionError"));
            }
            // The indicator is turned off only when this call turned it on. This runs after the
            // try/catch, so it also happens after an exception.
            if (showProgress)
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }

        #endregion
        #region Override Method
        public override void DisposeImpl()
        {
            // Both subscriptions end here, so no messages reach a disposed view model.
            _reloadRequests.Dispose();
            _reloadVehicleRequests.Dispose();
            base.DisposeImpl();
        }
        #endregion
    }
}
