/*
 * Lists the sales invoices for the current user and organization, with a search box that narrows
 * the list and taps that open the invoice details screen. Two lists are kept: AllSalesInvoice
 * holds what the server returned, and SalesInvoice holds what the view shows, which is either the
 * same list or a filtered copy. DoLoadCommand fills both lists, and the search setter rebuilds the
 * shown one. A messenger subscription keeps cached entries in step with status changes made on the
 * details screen, and DisposeImpl ends that subscription.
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
    public class SalesInvoiceListViewModel: BaseViewModel
    {
        public ISalesDelegate SalesDelegate { get; set; }

        public SalesInvoiceListViewModel(ISalesDelegate salesDelegate)
        {
            SalesDelegate = salesDelegate;
            Title = "Invoice List";
            // Status changes are applied in place to the cached entry, which avoids a server round
            // trip. An unknown id, or no list loaded yet, triggers a silent reload, and null
            // payloads are ignored.
            _reloadRequests = Messenger.Subscribe<SalesInvoiceStatusUpdatedMessage>((message) =>
            {
                if (message.SalesInvoice != null)
                {
                    // AllSalesInvoice stays null until the first successful load, so the
                    // null-conditional sends that case to the reload branch.
                    var invoice = AllSalesInvoice?.FirstOrDefault(x => x.Id == message.SalesInvoice.Id);
                    if (invoice != null)
                    {
                        invoice.Status = message.SalesInvoice.Status;
                    }
                    else
                    {
                        DoLoadCommand(false);
                    }
                }
            });
        }
        /// <summary>
        /// Held so DisposeImpl can end the status-change subscription.
        /// </summary>
        private MvxSubscriptionToken _reloadRequests;

        #region Search
        private string _searchString;

        public string SearchString
        {
            get => _searchString;
            set
            {
                _searchString = value;
                RaisePropertyChanged(() => SearchString);
                // Every change re-filters the cached list locally, with no server call.
                FilterSalesInvoice();
            }
        }
        #endregion Search

        private List<SalesInvoiceDto> _allSalesInvoice;

        public List<SalesInvoiceDto> AllSalesInvoice
        {
            get => _allSalesInvoice;
            set
            {
                _allSalesInvoice = value;
                RaisePropertyChanged(() => AllSalesInvoice);
            }
        }

        private List<SalesInvoiceDto> _salesInvoice;

        public List<SalesInvoiceDto> SalesInvoice
        {
            get => _salesInvoice;
            set
            {
                _salesInvoice = value;
                RaisePropertyChanged(() => SalesInvoice);
            }
        }

        /// <summary>
        /// A null or empty cache, or an empty search, shows the cached list itself. Otherwise
        /// matching is a case-insensitive substring test on vehicle number, buyer name and invoice
        /// number. For example, "ab" keeps an invoice numbered "INV-AB7" and one whose vehicle
        /// number is "XAB-12".
        /// </summary>
        public void FilterSalesInvoice()
        {
            if (AllSalesInvoice == null || AllSalesInvoice.Count == 0)
            {
                SalesInvoice = AllSalesInvoice;
                return;
            }
            if (String.IsNullOrEmpty(SearchString))
            {
                SalesInvoice = AllSalesInvoice;
                return;
            }
            SalesInvoice = AllSalesInvoice.Where(x => x.VehicleNumber.ToLower().Contains(SearchString.ToLower()) || x.Buyer.Name.ToLower().Contains(SearchString.ToLower()) || x.InvoiceNumber.ToLower().Contains(SearchString.ToLower())).ToList();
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

        #region SelectedVehicleList
        private MvxCommand<SalesInvoiceDto> _selectedInvoiceSalesCommand;

        public ICommand SelectedInvoiceSalesCommand
        {
            get
            {
                _selectedInvoiceSalesCommand = _selectedInvoiceSalesCommand ?? new MvxCommand<SalesInvoiceDto>(DoSelectedInvoiceSalesCommand);
                return _selectedInvoiceSalesCommand;
            }
        }

        /// <summary>
        /// Passes the tapped invoice under the "salesInvoice" key only, so the details screen
        /// leaves FromSales false and its back command just closes.
        /// </summary>
        private async void DoSelectedInvoiceSalesCommand(SalesInvoiceDto salesInvoice)
        {
            var data = new Dictionary<string, object>();
            data.Add("salesInvoice", salesInvoice);

            await NavigationService.Navigate<SalesInvoiceDetailsViewModel, Dictionary<string, object>>(data);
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
        /// The bound LoadCommand passes its parameter in as showProgress, while the status-change
        /// handler passes false so a background refresh shows no overlay.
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
                var result = await SalesDelegate.GetSalesInvoiceList(search);
                if (result.IsValid)
                {
                    AllSalesInvoice = result.Data;
                    // After a load both properties point at the same list, so the view shows every
                    // invoice until SearchString is next set.
                    SalesInvoice = AllSalesInvoice;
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
            // Ends the status-change subscription before the base class tears down.
            _reloadRequests.Dispose();
            base.DisposeImpl();
        }
        #endregion DisposeImpl
    }
}
