/*
 * Shows one sales entry passed under "sales" and offers actions on it: viewing or generating its
 * invoice, opening EditSalesViewModel, and deleting it after confirmation. A SalesUpdatedMessage
 * subscription made in the constructor replaces the shown entry whenever a non-null updated entry
 * is published, by another screen or by this one, and DisposeImpl releases it. Each server action
 * publishes a busy-on BackgroundActivityMessage before the call and a busy-off one after it,
 * showing failures as alerts and passing exceptions to ExceptionHandler.
 */
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MelneTix.Core.Messages;
using MelneTix.Core.Sales.Contract;
using MelneTix.Core.Sales.Dto;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;

namespace MelneTix.Core.ViewModels.Employee.Sales
{
    public class SalesDetailsViewModel : BaseViewModel<Dictionary<string, object>>
    {
        /// <summary>
        /// Holding this token keeps the messenger subscription alive, since MvxMessenger
        /// subscriptions are weak by default; disposing it stops the updates.
        /// </summary>
        private MvxSubscriptionToken _reloadRequests;

        private SalesEntryDto _sales;
        private MvxCommand _viewInvoiceCommand;
        private MvxCommand _createInvoiceCommand;
        private MvxCommand _editSalesCommand;
        private MvxCommand _deleteSalesCommand;

        public ISalesDelegate SalesDelegate { get; set; }

        public SalesDetailsViewModel(ISalesDelegate salesDelegate)
        {
            SalesDelegate = salesDelegate;
            Title = "Sales";

            _reloadRequests = Messenger.Subscribe<SalesUpdatedMessage>((message) =>
            {
                // A message without an entry is ignored, so the current Sales stays shown.
                if (message.NewSales != null)
                {
                    Sales = message.NewSales;
                    RaisePropertyChanged(() => Sales);
                }
            });
        }

        /// <summary>
        /// The commands below all read Sales, so it has to be set here from the "sales" key.
        /// </summary>
        protected override void PrepareImpl(Dictionary<string, object> paramerter)
        {
            if (paramerter != null && paramerter.TryGetValue("sales", out object data))
            {
                Sales = data as SalesEntryDto;
            }
        }

        /// <summary>
        /// Read from CurrentUser on each access; no change notification is raised for it.
        /// </summary>
        public bool IsAdmin { get { return CurrentUser.IsAdmin; } }

        public SalesEntryDto Sales
        {
            get => _sales;
            set { _sales = value; RaisePropertyChanged(() => Sales); }
        }

        public ICommand ViewInvoiceCommand
        {
            get
            {
                _viewInvoiceCommand = _viewInvoiceCommand ?? new MvxCommand(DoViewInvoiceCommand);
                return _viewInvoiceCommand;
            }
        }
        /// <summary>
        /// Looks up the invoice by the entry's Id and opens SalesInvoiceDetailsViewModel with it
        /// under "salesInvoice", without the "FromSales" flag that the edit flow sends.
        /// </summary>
        private async void DoViewInvoiceCommand()
        {
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                SalesSearchDto searchDto = new SalesSearchDto();
                searchDto.SalesEntryId = Sales.Id;
                ActionResultDto<SalesInvoiceDto> invoiceResult = await SalesDelegate.GetSalesInvoiceDetails(searchDto);
                if (invoiceResult.IsValid)
                {
                    Dictionary<string, object> navigationData = new Dictionary<string, object>();
                    navigationData.Add("salesInvoice", invoiceResult.Data);
                    await NavigationService.Navigate<SalesInvoiceDetailsViewModel, Dictionary<string, object>>(navigationData);
                }
                else
                {
                    string errorMessage = MelneTixHelper.GetErrorMessage(invoiceResult.ErrorMessages);
                    Prompt.Alert(errorMessage);
                }
            }
            catch (Exception exp)
            {
                ExceptionHandler.HandleException(exp, TextSource.GetText("msgConnectionError"));
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }

        public ICommand CreateInvoiceCommand
        {
            get
            {
                _createInvoiceCommand = _createInvoiceCommand ?? new MvxCommand(DoCreateInvoiceCommand);
                return _createInvoiceCommand;
            }
        }
        private async void DoCreateInvoiceCommand()
        {
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                // Stamps the creator and organization onto Sales before asking the delegate to
                // generate the invoice.
                Sales.CreatedBy = CurrentUser;
                Sales.OrganizationId = CurrentOrganizationId;
                ActionResultDto<SalesInvoiceDto> invoiceResult = await SalesDelegate.GenerateSalesInvoice(Sales);
                if (invoiceResult.IsValid)
                {
                    // The invoice and flag are set on the existing object, so Sales is raised
                    // explicitly to make bindings re-read them.
                    Sales.Invoice = invoiceResult.Data;
                    Sales.IsInvoiceCreated = true;
                    RaisePropertyChanged(() => Sales);

                    Dictionary<string, object> navigationData = new Dictionary<string, object>();
                    navigationData.Add("salesInvoice", Sales.Invoice);
                    await NavigationService.Navigate<SalesInvoiceDetailsViewModel, Dictionary<string, object>>(navigationData);

                    // Published only after navigation completes, passing this same entry to every
                    // subscriber, this page included.
                    Messenger.Publish(new SalesUpdatedMessage(this, Sales));
                }
                else
                {
                    string errorMessage = MelneTixHelper.GetErrorMessage(invoiceResult.ErrorMessages);
                    Prompt.Alert(errorMessage);
                }
            }
            catch (Exception exp)
            {
                ExceptionHandler.HandleException(exp, TextSource.GetText("msgConnectionError"));
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }

        public ICommand EditSalesCommand
        {
            get
            {
                _editSalesCommand = _editSalesCommand ?? new MvxCommand(DoEditSalesCommand);
                return _editSalesCommand;
            }
        }
        private async void DoEditSalesCommand()
        {
            Dictionary<string, object> navigationData = new Dictionary<string, object>();
            navigationData.Add("sales", Sales);
            await NavigationService.Navigate<EditSalesViewModel, Dictionary<string, object>>(navigationData);
        }

        public ICommand DeleteSalesCommand
        {
            get
            {
                _deleteSalesCommand = _deleteSalesCommand ?? new MvxCommand(DoDeleteSalesCommand);
                return _deleteSalesCommand;
            }
        }
        private async void DoDeleteSalesCommand()
        {
            string alertText = "Are you sure you want to delete this sales entry?";

            // Cancelling returns before any busy state is published.
            if (await Prompt.ConfirmAsync(alertText, TextSource.GetText("msgConfirm"), "Yes", TextSource.GetText("msgCancel")) == false)
            {
                return;
            }
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true, Message = TextSource.GetText("msgLoading") });

            try
            {
                ActionResultDto<SalesEntryDto> result = await SalesDelegate.DeleteSalesEntry(Sales);
                if (result.IsValid)
                {
                    // Other screens learn of the deletion through the same SalesUpdatedMessage
                    // used for edits, and then this page closes.
                    Messenger.Publish(new SalesUpdatedMessage(this, result.Data));
                    Messenger.Publish(new BackgroundActivityMessage(this) { MessageType = MessageType.OK, IsActive = true, Message = "Sales deleted successfully." });

                    await NavigationService.Close(this);
                }
                else
                {
                    string errorMessage = MelneTixHelper.GetErrorMessage(result.ErrorMessages);
                    Prompt.Alert(errorMessage);
                }
            }
            catch (Exception exp)
            {
                ExceptionHandler.HandleException(exp, TextSource.GetText("msgConnectionError"));
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false, Message = TextSource.GetText("msgLoading") });
        }

        /// <summary>
        /// Disposes the subscription before base cleanup so no further updates reach this instance.
        /// </summary>
        public override void DisposeImpl()
        {
            _reloadRequests.Dispose();
            base.DisposeImpl();
        }
    }
}
