/*
 * Lists the current user's sales entries with local search, and opens either a sale's details or
 * the new-sale screen. Two messenger subscriptions keep the list current. AllSales caches the
 * server result, and Sales is what the view shows: either the same list or a filtered copy
 * produced by FilterSales. A SalesUpdatedMessage triggers a silent background reload, while a
 * SalesAddedMessage inserts the new entry locally. DisposeImpl disposes both subscription tokens.
 */
using MelneTix.Core.Messages;
using MelneTix.Core.Sales.Contract;
using MelneTix.Core.Sales.Dto;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;

namespace MelneTix.Core.ViewModels.Employee.Sales
{
    public class SalesViewModel: BaseViewModel
    {
        public ISalesDelegate SalesDelegate { get; set; }

        public SalesViewModel(ISalesDelegate salesDelegate)
        {
            SalesDelegate = salesDelegate;
            Title = "Sales";
            // Reloads silently only when a list is already shown and the message carries data. A
            // null payload, or a screen that has not loaded yet, is ignored and the first load is
            // left to LoadCommand.
            _reloadSalesUpdateMessage = Messenger.Subscribe<SalesUpdatedMessage>((message) =>
            {
                if(message.NewSales != null && Sales != null)
                {
                    Task.Run(() => { DoLoadCommand(false); });
                }
            });
            // A new sale is put at the top of the full list without a reload, and the search is
            // applied again. When nothing is loaded yet, or the payload is null, it reloads instead.
            _reloadRequests = Messenger.Subscribe<SalesAddedMessage>((message) =>
            {
                if (message.NewSales != null && Sales != null)
                {
                    // A non-null Sales means a load has set AllSales, since Sales is only ever
                    // assigned from AllSales or filtered from it. Inserting at index 0 puts the
                    // newest sale first. FilterSales then rebuilds Sales, so the new entry appears
                    // only if it matches the current search.
                    AllSales.Insert(0, message.NewSales);
                    FilterSales();
                }
                else
                {
                    Task.Run(() => { DoLoadCommand(false); });
                }
                RaisePropertyChanged(() => Sales);
            });
        }
        /// <summary>
        /// Tokens for the SalesAddedMessage and SalesUpdatedMessage subscriptions, held until
        /// DisposeImpl.
        /// </summary>
        private MvxSubscriptionToken _reloadRequests, _reloadSalesUpdateMessage;

        #region Search
        private string _searchString;

        public string SearchString
        {
            get => _searchString;
            set
            {
                _searchString = value;
                RaisePropertyChanged(() => SearchString);
                FilterSales();
            }
        }
        #endregion Search

        private List<SalesEntryDto> _allSales;

        public List<SalesEntryDto> AllSales
        {
            get => _allSales;
            set
            {
                _allSales = value;
                RaisePropertyChanged(() => AllSales);
            }
        }

        private List<SalesEntryDto> _sales;

        public List<SalesEntryDto> Sales
        {
            get => _sales;
            set
            {
                _sales = value;
                RaisePropertyChanged(() => Sales);
            }
        }

        /// <summary>
        /// Matching is a case-insensitive substring test on the vehicle registration number and the
        /// buyer name; for example, "12" keeps a vehicle registered "KA-12-X". An empty cache or an
        /// empty search shows the cache unfiltered.
        /// </summary>
        public void FilterSales()
        {
            if(AllSales == null || AllSales.Count == 0)
            {
                Sales = AllSales;
                return;
            }
            if (String.IsNullOrEmpty(SearchString))
            {
                Sales = AllSales;
                return;
            }
            Sales = AllSales.Where(x => x.Vehicle.RegNumber.ToLower().Contains(SearchString.ToLower()) || x.Buyer.Name.ToLower().Contains(SearchString.ToLower())).ToList();
        }

        private bool _isRefreshing;

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        public ICommand ReloadCommand => new MvxCommand(() =>
        {
            IsRefreshing = true;
            Task.Run(() => { DoLoadCommand(); });
            IsRefreshing = false;
        });

        private MvxCommand _createSalesCommand;

        public ICommand CreateSalesCommand
        {
            get
            {
                _createSalesCommand = _createSalesCommand ?? new MvxCommand(DoCreateSalesCommand);
                return _createSalesCommand;
            }
        }

        private async void DoCreateSalesCommand()
        {
            await NavigationService.Navigate<AddNewSalesViewModel>();
        }

        #region SelectedVehicleList
        private MvxCommand<SalesEntryDto> _selectedSalesCommand;

        public ICommand SelectedSalesCommand
        {
            get
            {
                _selectedSalesCommand = _selectedSalesCommand ?? new MvxCommand<SalesEntryDto>(DoSelectedSalesCommand);
                return _selectedSalesCommand;
            }
        }

        /// <summary>
        /// Passes the tapped entry to SalesDetailsViewModel under the "sales" key.
        /// </summary>
        private async void DoSelectedSalesCommand(SalesEntryDto sales)
        {
            var data = new Dictionary<string, object>();
            data.Add("sales", sales);

            await NavigationService.Navigate<SalesDetailsViewModel, Dictionary<string, object>>(data);
        }
        #endregion SelectedVehicleList

        #region Load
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
        /// The bound LoadCommand's parameter becomes showProgress, while message-driven reloads
        /// pass false so no busy overlay appears.
        /// </summary>
        public async void DoLoadCommand(bool showProgress = true)
        {
            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });
            }

            try
            {
                var search = new UserSearchDto() { UserId = CurrentUserId, OrganizationId = CurrentOrganizationId };
                var result = await SalesDelegate.GetSalesList(search);
                if (result.IsValid)
                {
                    AllSales = result.Data;
                    Sales = AllSales;
                    // FilterSales runs after the assignment so that a reload keeps the current
                    // search applied instead of showing every entry.
                    FilterSales();
                }
                else
                {
                    var errorMessage = MelneTixHelper.GetErrorMessage(result.ErrorMessages);
                    Prompt.Alert(errorMessage, null, "", "OK");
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
        #endregion Load

        #region DisposeImpl
        public override void DisposeImpl()
        {
            // Each token covers one message type, so both must be disposed to end both
            // subscriptions.
            _reloadRequests.Dispose();
            _reloadSalesUpdateMessage.Dispose();
            base.DisposeImpl();
        }
        #endregion DisposeImpl
    }
}
