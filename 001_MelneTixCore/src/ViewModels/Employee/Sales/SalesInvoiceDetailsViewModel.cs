/*
 * Shows one sales invoice passed in through navigation parameters and lets the user mark it paid,
 * open its document URL in the browser, delete it, or go back. PrepareImpl has to run first,
 * because every command reads SalesInvoice and only PrepareImpl fills it from the parameter
 * dictionary. Mark-paid and delete both call ISalesDelegate and report failures through Prompt. On
 * success they publish SalesInvoiceStatusUpdatedMessage so the invoice list can patch or reload
 * its entries. Back either returns to the sales screen or closes this one, depending on the
 * FromSales flag.
 */
using MelneTix.Core.Messages;
using MelneTix.Core.Sales.Contract;
using MelneTix.Core.Sales.Dto;
using MelneTix.Core.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;
using Xamarin.Essentials;
using Plugin.DeviceInfo;
using Plugin.Media.Abstractions;
using Calnetro.Core.Core.Dto;
using MvvmCross.Plugin.Messenger;

namespace MelneTix.Core.ViewModels.Employee.Sales
{
    public class SalesInvoiceDetailsViewModel : BaseViewModel<Dictionary<string, object>>
    {

        public ISalesDelegate SalesDelegate { get; set; }

        public SalesInvoiceDetailsViewModel(ISalesDelegate salesDelegate)
        {
            SalesDelegate = salesDelegate;
            Title = "Invoice";
        }

        public bool FromSales { get; set; }

        /// <summary>
        /// Reads the optional "salesInvoice" and "FromSales" keys, and a missing key leaves its
        /// property unchanged. A "salesInvoice" value of another type becomes null through the as
        /// cast, while a non-bool "FromSales" value throws on the cast. The invoice list passes
        /// only "salesInvoice", so FromSales stays false when opened from there.
        /// </summary>
        protected override void PrepareImpl(Dictionary<string, object> paramerter)
        {
            if (paramerter != null)
            {
                if (paramerter.TryGetValue("salesInvoice", out object salesInvoiceObject))
                    SalesInvoice = salesInvoiceObject as SalesInvoiceDto;

                if(paramerter.TryGetValue("FromSales", out object FromSalesObject))
                    FromSales = (bool)FromSalesObject;
            }
        }

        private SalesInvoiceDto _salesInvoice;

        public SalesInvoiceDto SalesInvoice
        {
            get => _salesInvoice;
            set
            {
                _salesInvoice = value;
                RaisePropertyChanged(() => SalesInvoice);
            }
        }

        public bool IsAdmin => CurrentUser.IsAdmin;

        #region MarkAsPaid
        private MvxCommand _markAsPaidCommand;

        public ICommand MarkAsPaidCommand
        {
            get
            {
                // The command is built on first access and the same instance is returned
                // afterwards, so every binding shares one object; the other commands below follow
                // the same pattern.
                _markAsPaidCommand = _markAsPaidCommand ?? new MvxCommand(DoMarkAsPaidCommand);
                return _markAsPaidCommand;
            }
        }

        /// <summary>
        /// Sends a fresh DTO holding only the Id, the Paid status and the updating user instead of
        /// the whole invoice. The busy overlay is raised before the call and cleared after the
        /// try/catch, so it is cleared on success, on validation failure and after an exception
        /// alike.
        /// </summary>
        private async void DoMarkAsPaidCommand()
        {
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                var invoice = new SalesInvoiceDto() { Id = SalesInvoice.Id, Status = SalesInvoiceStatus.Paid, UpdatedBy = CurrentUserId };
                var result = await SalesDelegate.UpdateSalesInvoiceStatus(invoice);
                if (result.IsValid)
                {
                    await Prompt.AlertAsync($"Invoice: {SalesInvoice.InvoiceNumber} has been marked as paid", "", "OK");
                    // The server's copy replaces the local invoice only after the alert is
                    // dismissed, and that updated copy is the one broadcast to listeners.
                    SalesInvoice = result.Data;
                    
                    Messenger.Publish(new SalesInvoiceStatusUpdatedMessage(this,SalesInvoice));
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

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }
        #endregion

        #region ViewInvoice
        private MvxCommand _viewInvoiceCommand;

        public ICommand ViewInvoiceCommand
        {
            get
            {
                _viewInvoiceCommand = _viewInvoiceCommand ?? new MvxCommand(DoViewInvoiceCommand);
                return _viewInvoiceCommand;
            }
        }

        /// <summary>
        /// Does nothing when the invoice has no URL; otherwise the URL goes to the system browser,
        /// and a failure to open it is passed to the shared exception handler.
        /// </summary>
        private async void DoViewInvoiceCommand()
        {
            if (String.IsNullOrEmpty(SalesInvoice.InvoiceUrl))
            {
                return;
            }

            try
            {
                var url = SalesInvoice.InvoiceUrl;
                await Browser.OpenAsync(url);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }
        }

        #endregion

        #region DeleteInvoice
        private MvxCommand _deleteInvoiceCommand;

        public ICommand DeleteInvoiceCommand
        {
            get
            {
                _deleteInvoiceCommand = _deleteInvoiceCommand ?? new MvxCommand(DoDeleteInvoiceCommand);
                return _deleteInvoiceCommand;
            }
        }

        /// <summary>
        /// Asks for confirmation first, and declining returns before any overlay or server call.
        /// </summary>
        private async void DoDeleteInvoiceCommand()
        {
            var message = "Are you sure you want to delete this invoice?";

            var delete = await Prompt.ConfirmAsync(message, TextSource.GetText("msgConfirm"), "Yes", TextSource.GetText("msgCancel"));
            if (!delete)
            {
                return;
            }
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true, Message = TextSource.GetText("msgLoading") });

            try
            {
                var deleteResult = await SalesDelegate.DeleteSalesInvoice(SalesInvoice);
                if (deleteResult.IsValid)
                {
                    // The invoice list looks up deleteResult.Data by Id. A matching cached entry
                    // gets its status copied, an unknown Id triggers a silent reload, and a null
                    // Data is ignored.
                    Messenger.Publish(new SalesInvoiceStatusUpdatedMessage(this, deleteResult.Data));
                    Messenger.Publish(new BackgroundActivityMessage(this) { MessageType = MessageType.ToastSuccess, IsActive = true, Message = "Sales deleted successfully." }); ;
                    // Closes only on success; on failure the screen stays open and still shows the
                    // invoice.
                    await NavigationService.Close(this);
                }
                else
                {
                    var errorMessage = MelneTixHelper.GetErrorMessage(deleteResult.ErrorMessages);
                    Prompt.Alert(errorMessage, null, "", "OK");
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false, Message = TextSource.GetText("msgLoading") });
        }
        #endregion DeleteInvoice

        #region BackCommand
        private MvxCommand _backCommand;
        public override ICommand BackCommand
        {
            get
            {
                _backCommand = _backCommand ?? new MvxCommand(DoBackCommand);
                return _backCommand;
            }
        }

        /// <summary>
        /// With FromSales set, it navigates to SalesViewModel instead of popping this screen;
        /// otherwise it closes like a normal back.
        /// </summary>
        private async void DoBackCommand()
        {
            if (FromSales)
            {
                await NavigationService.Navigate<SalesViewModel>();
            }
            else
            {
                await NavigationService.Close(this);
            }
        }
        #endregion BackCommand

    }
}
