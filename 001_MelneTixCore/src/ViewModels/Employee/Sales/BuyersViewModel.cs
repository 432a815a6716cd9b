/*
 * Lists the buyers of the current user and organization, with a live text filter. The full result
 * is kept in AllBuyers, and Buyers holds the filtered view. FilterBuyers rebuilds Buyers whenever
 * SearchString changes or a load completes, so the search survives reloads. Messenger
 * subscriptions keep the list current. A new buyer is inserted locally when a list is already
 * shown; otherwise a full reload runs. Any buyer update always triggers a reload. ReloadCommand
 * sets IsRefreshing, and every load clears it, whatever its outcome.
 */
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MelneTix.Core.Messages;
using MelneTix.Core.Sales.Contract;
using MelneTix.Core.Sales.Dto;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;

namespace MelneTix.Core.ViewModels.Employee.Sales
{
    public class BuyersViewModel : BaseViewModel
    {
        MvxSubscriptionToken _buyerAddedToken;
        MvxSubscriptionToken _buyerUpdatedToken;

        string _searchString;
        List<BuyerDto> _allBuyers;
        List<BuyerDto> _buyers;
        bool _isRefreshing;


        public ISalesDelegate SalesDelegate { get; set; }
        public BuyersViewModel(ISalesDelegate salesDelegate)
        {
            SalesDelegate = salesDelegate;

            Title = "Buyers";
            _buyerAddedToken = Messenger.Subscribe<BuyerAddedMessage>((BuyerAddedMessage message) =>
            {
                // A non-null Buyers means a list is on screen. The new buyer then goes to the top
                // of AllBuyers, and the filter is reapplied so it shows only if it matches the
                // search.
                if (message.NewBuyer != null && Buyers != null)
                {
                    AllBuyers.Insert(0,message.NewBuyer);
                    FilterBuyers();
                }
                else
                {
                    // The reload is started without waiting and without the progress indicator.
                    Task.Run(() =>
                    {
                        DoLoadCommand(false);
                    });
                }
                // In the reload branch this fires before the fetch finishes, so it reports the
                // list as it is now.
                RaisePropertyChanged(() => Buyers);
            });

            _buyerUpdatedToken = Messenger.Subscribe<BuyerUpdatedMessage>((BuyerUpdatedMessage message) =>
            {
                Task.Run(() =>
                {
                    DoLoadCommand(true);
                });
            });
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
                // Every change to the text, such as each keystroke, refilters the whole AllBuyers
                // list right away.
                FilterBuyers();
            }
        }

        public List<BuyerDto> AllBuyers
        {
            get
            {
                return _allBuyers;
            }
            set
            {
                _allBuyers = value;
                RaisePropertyChanged(() => AllBuyers);
            }
        }
        public List<BuyerDto> Buyers
        {
            get
            {
                return _buyers;
            }
            set
            {
                _buyers = value;
                RaisePropertyChanged(() => Buyers);
            }
        }

        /// <summary>
        /// A null or empty AllBuyers, or an empty search, makes Buyers the same list object as
        /// AllBuyers. Otherwise a new filtered list is built. For example, searching "55" keeps a
        /// buyer whose PhoneNumber is "0755123" even if the name does not match.
        /// </summary>
        public void FilterBuyers()
        {
            if (AllBuyers == null || AllBuyers.Count == 0)
            {
                Buyers = AllBuyers;
                return;
            }

            if (string.IsNullOrEmpty(SearchString))
            {
                Buyers = AllBuyers;
                return;
            }
            // The search is a case-insensitive substring match on name, contact person or phone; a
            // missing contact person or phone matches nothing.
            Buyers = AllBuyers.Where(x => x.Name.ToLower().Contains(SearchString.ToLower())
                                            || (x.ContactPerson ?? "").ToLower().Contains(SearchString.ToLower())
                                            || (x.PhoneNumber ?? "").ToLower().Contains(SearchString.ToLower())
                                        ).ToList();
        }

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

        /// <summary>
        /// Unlike the other commands, a new MvxCommand is built on each read of this property.
        /// </summary>
        public ICommand ReloadCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // The load is started without waiting; it sets IsRefreshing back to false
                    // when it ends.
                    IsRefreshing = true;
                    Task.Run(() =>
                    {
                        DoLoadCommand(true);
                    });
                });
            }
        }

        #region Add Buyer Command

        MvxCommand _addBuyerCommand;
        public ICommand AddBuyerCommand
        {
            get
            {
                _addBuyerCommand = _addBuyerCommand ?? new MvxCommand(DoAddBuyerCommand);
                return _addBuyerCommand;
            }
        }

        async void DoAddBuyerCommand()
        {
            await NavigationService.Navigate<AddNewBuyerViewModel>();
        }

        #endregion

        #region Selecte Buyer Command

        MvxCommand<BuyerDto> _selectedBuyerCommand;
        public ICommand SelectedBuyerCommand
        {
            get
            {
                _selectedBuyerCommand = _selectedBuyerCommand ?? new MvxCommand<BuyerDto>(DoSelectedBuyerCommand);
                return _selectedBuyerCommand;
            }
        }

        /// <summary>
        /// The lower-case key "buyer" is the one BuyerDetailsViewModel reads in PrepareImpl.
        /// </summary>
        async void DoSelectedBuyerCommand(BuyerDto buyer)
        {
            var paramers = new Dictionary<string, object>();
            paramers.Add("buyer", buyer);
            await NavigationService.Navigate<BuyerDetailsViewModel, Dictionary<string, object>>(paramers);
        }

        #endregion

        #region Load command
        MvxCommand<bool> _loadCommand;
        public ICommand LoadCommand
        {
            get
            {
                _loadCommand = _loadCommand ?? new MvxCommand<bool>(DoLoadCommand);
                return _loadCommand;
            }
        }
        /// <summary>
        /// The request carries both the current user and the organization. On success AllBuyers is
        /// replaced and FilterBuyers reapplies the current search. A null Data leaves both lists
        /// null. Because the catch does not rethrow, IsRefreshing is reset on success, on a
        /// rejected result and on an exception alike.
        /// </summary>
        public async void DoLoadCommand(bool showProgress = true)
        {
            if (showProgress)
            {
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });
            }
            try
            {

                UserSearchDto req = new UserSearchDto()
                {
                    UserId = CurrentUserId,
                    OrganizationId = CurrentOrganizationId
                };

                var result = await SalesDelegate.GetBuyers(req);

                if (result.IsValid)
                {
                    AllBuyers = result.Data;
                    Buyers = AllBuyers;
                    FilterBuyers();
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
            IsRefreshing = false;
        }
        #endregion

        /// <summary>
        /// Both subscriptions are released before the base cleanup, so messages no longer trigger
        /// reloads on a disposed instance.
        /// </summary>
        public override void DisposeImpl()
        {
            _buyerUpdatedToken.Dispose();
            _buyerAddedToken.Dispose();

            base.DisposeImpl();
        }
    }
}
