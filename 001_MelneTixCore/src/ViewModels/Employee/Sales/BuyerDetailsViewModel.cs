/*
 * Shows one buyer received through navigation under the key "buyer". Text fields are exposed with
 * "-" standing in for empty values. A BuyerUpdatedMessage carrying the same Id replaces the shown
 * buyer and re-raises every derived property. Commands open the buyer editor with the current
 * buyer, or the vehicles and sales screens without parameters. The message subscription lives as
 * long as its token and is released in DisposeImpl.
 */
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MelneTix.Core.Messages;
using MelneTix.Core.Sales.Contract;
using MelneTix.Core.Sales.Dto;
using MelneTix.Core.ViewModels.Common;
using MelneTix.Core.ViewModels.Employee.Sales;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Calnetro.Core.ExceptionHandling;

namespace MelneTix.Core.ViewModels.Employee.Sales
{
    public class BuyerDetailsViewModel: BaseViewModel<Dictionary<string, object>>
    {
        /// <summary>
        /// MvvmCross keeps a subscription alive only while its token is referenced, so this field
        /// is what keeps update handling working.
        /// </summary>
        MvxSubscriptionToken _reloadRequests;
        BuyerDto _buyer;

        public BuyerDetailsViewModel()
        {
            Title = "Buyer details";

            // An update of the shown buyer replaces it, as long as one is already loaded.
            _reloadRequests = Messenger.Subscribe<BuyerUpdatedMessage>((BuyerUpdatedMessage message) =>
            {
                if (message.Buyer != null && Buyer != null && message.Buyer.Id == Buyer.Id)
                {
                    Buyer = message.Buyer;

                    // The derived properties have no setters and the Buyer setter raises only
                    // Buyer, so each one must be raised here for bindings to re-read it.
                    RaisePropertyChanged(() => Note);
                    RaisePropertyChanged(() => Designation);
                    RaisePropertyChanged(() => MobileNumber);
                    RaisePropertyChanged(() => Address);
                    RaisePropertyChanged(() => DepositDetails);
                }
            });
        }

        /// <summary>
        /// Dictionary keys are case-sensitive, so only the lower-case key "buyer" is read. A value
        /// that is not a BuyerDto leaves Buyer null.
        /// </summary>
        protected override void PrepareImpl(Dictionary<string, object> paramerter)
        {
            if (paramerter != null)
            {
                if (paramerter.TryGetValue("buyer", out object buyer))
                {
                    Buyer = buyer as BuyerDto;

                }
            }
        }

        public BuyerDto Buyer
        {
            get
            {
                return _buyer;
            }
            set
            {
                _buyer = value;
                RaisePropertyChanged(() => Buyer);
            }
        }

        /// <summary>
        /// This and the following getters read Buyer without a null check, so Buyer must be set
        /// before any of them is read.
        /// </summary>
        public string Note
        {
            get
            {
                return string.IsNullOrEmpty(Buyer.Note) ? "-" : Buyer.Note;
            }
        }

        public string Designation
        {
            get
            {
                return string.IsNullOrEmpty(Buyer.Designation) ? "-" : Buyer.Designation;
            }
        }

        public string MobileNumber
        {
            get
            {
                return string.IsNullOrEmpty(Buyer.PhoneNumber) ? "-" : Buyer.PhoneNumber;
            }
        }

        public string Address
        {
            get
            {
                return string.IsNullOrEmpty(Buyer.Address) ? "-" : Buyer.Address;
            }
        }

        public string DepositDetails
        {
            get
            {
                return string.IsNullOrEmpty(Buyer.DepositDetails) ? "-" : Buyer.DepositDetails;
            }
        }

        #region EditBuyer Command

        MvxCommand _editBuyerCommand;
        public ICommand EditBuyerCommand
        {
            get
            {
                _editBuyerCommand = _editBuyerCommand ?? new MvxCommand(DoEditBuyerCommand);
                return _editBuyerCommand;
            }
        }

        /// <summary>
        /// The editor is sent the key "Buyer" (capitalised, unlike the key this screen reads)
        /// together with EditBuyer set to true.
        /// </summary>
        async void DoEditBuyerCommand()
        {
            var paramers = new Dictionary<string, object>();
            paramers.Add("Buyer", Buyer);
            paramers.Add("EditBuyer", true);
            await NavigationService.Navigate<AddNewBuyerViewModel, Dictionary<string, object>>(paramers);
        }

        #endregion

        #region Manage Vehicles Commnad

        MvxCommand _manageVehiclesCommnd;
        public ICommand ManageVehiclesCommnd
        {
            get
            {
                _manageVehiclesCommnd = _manageVehiclesCommnd ?? new MvxCommand(DoManageVehiclesCommnd);
                return _manageVehiclesCommnd;
            }
        }

        /// <summary>
        /// No buyer is passed, so the vehicles screen gets nothing from this screen.
        /// </summary>
        async void DoManageVehiclesCommnd()
        {
            await NavigationService.Navigate<VehiclesViewModel>();
        }

        #endregion

        #region View Sales Command

        MvxCommand _viewSalesCommand;
        public ICommand ViewSalesCommand
        {
            get
            {
                _viewSalesCommand = _viewSalesCommand ?? new MvxCommand(DoViewSalesCommand);
                return _viewSalesCommand;
            }
        }

        /// <summary>
        /// No buyer is passed, so the sales screen gets nothing from this screen.
        /// </summary>
        async void DoViewSalesCommand()
        {
            await NavigationService.Navigate<SalesViewModel>();
        }

        #endregion
        
        /// <summary>
        /// The token is disposed before the base cleanup, so no buyer update reaches this instance
        /// afterwards.
        /// </summary>
        public override void DisposeImpl()
        {
            _reloadRequests.Dispose();
            base.DisposeImpl();
        }
    }
}
