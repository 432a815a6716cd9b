/*
 * Keeps a paged list of the current user's expense requests for the current cycle, fetching each
 * page through the expense delegate with the creation date of the last loaded request as the
 * cursor. DoLoadCommand appends pages, and LoadFromStart resets the list, cursor and stop flag
 * under the same semaphore before loading again, so a reset never interleaves with a page load.
 * Messenger messages tie it to other screens: an added request is inserted at the top, and a
 * cancellation made here is published so the summary view model can adjust its totals. Attachments
 * open as an image or PDF screen, or else in a browser, chosen by file extension.
 */
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Plugin.JsonLocalization;
using MvvmCross.Plugin.Messenger;
using MelneTix.Core.Expense.Contract;
using MelneTix.Core.Expense.Dto;
using MelneTix.Core.Messages;
using MelneTix.Core.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;

namespace MelneTix.Core.ViewModels.Employee.Expense
{
    public class ExpenseRequestsViewModel : BaseViewModel
    {
        /// <summary>
        /// Holding the token in a field keeps the weak subscription alive for the life of the view
        /// model; DisposeImpl disposes it to end the subscription.
        /// </summary>
        MvxSubscriptionToken _reloadRequests;

        public ExpenseRequestsViewModel(IExpenseDelegate expenseDelegate)
        {
            ExpenseDelegate = expenseDelegate;

            // A new request goes to the top of the list so it shows without a reload; with no
            // request or no list, the list is fetched again from the first page in the background.
            _reloadRequests = Messenger.Subscribe<ExpenseRequestAddedMessage>(message =>
            {
                if (message.NewRequest != null && Requests != null)
                {
                    Requests.Insert(0, message.NewRequest);
                }
                else
                {
                    Task.Run(() => LoadFromStart(false));
                }

                // Insert on a plain List raises no change event, so Requests is raised by hand to
                // make bindings reread the list.
                RaisePropertyChanged(()
                    => Requests);
            }, MvxReference.Weak);
        }


        public IExpenseDelegate ExpenseDelegate { get; set; }

        /// <summary>
        /// Starts as an empty list rather than null, so AddRange in DoLoadCommand works before any
        /// reset has run.
        /// </summary>
        private List<ExpenseRequestDto> _requests = new List<ExpenseRequestDto>();
        public List<ExpenseRequestDto> Requests
        {
            get { return _requests; }
            set
            {
                _requests = value;
                RaisePropertyChanged(()
                    => Requests);
            }
        }


        /// <summary>
        /// Set once a page comes back empty; after that DoLoadCommand returns at once until
        /// LoadFromStart sets it back to false.
        /// </summary>
        public bool StopLoading { get; set; }

        /// <summary>
        /// Lets one load run at a time, so each one reads the cursor the one before it left.
        /// </summary>
        readonly SemaphoreSlim _loading = new SemaphoreSlim(1, 1);

        private DateTime? _lastRequestDate;
        /// <summary>
        /// Paging cursor passed as LastDate in each search: null asks for the first page, and each
        /// non-empty page moves it to the CreatedDate of that page's last item.
        /// </summary>
        public DateTime? LastRequestDate
        {
            get
            {
                return _lastRequestDate;
            }
            set
            {
                _lastRequestDate = value;
            }
        }



        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(()
                    => IsRefreshing);
            }
        }

        /// <summary>
        /// Each get builds a new command that starts LoadFromStart with progress on a pool thread;
        /// IsRefreshing goes back to false as soon as that load is queued, without waiting for it.
        /// </summary>
        public ICommand ReloadCommand
        {
            get
            {
                return new MvvmCross.Commands.MvxCommand(()
                    =>
                {
                    IsRefreshing = true;
                    Task.Run(() => LoadFromStart(true));

                    IsRefreshing = false;
                });
            }
        }

        private MvxCommand<ExpenseRequestDto> _viewAttachment;
        public ICommand ViewAttachmentCommand
        {
            get
            {
                // Created on first access; later gets return the same instance.
                _viewAttachment = _viewAttachment ?? new MvxCommand<ExpenseRequestDto>(DoViewAttachmentCommand);
                return _viewAttachment;
            }
        }
        /// <summary>
        /// Chooses a viewer from the extension of AttachmentUrl; a null or empty URL does nothing.
        /// </summary>
        private async void DoViewAttachmentCommand(ExpenseRequestDto request)
        {
            if (!string.IsNullOrEmpty(request.AttachmentUrl))
            {
                string extension = MelneTixHelper.GetExtension(request.AttachmentUrl);

                if (MelneTixHelper.IsImage(extension))
                {
                    await NavigationService.Navigate<ImageFullScreenViewModel,
                        Dictionary<string, object>>(new Dictionary<string, object>() {
                            { "imageUrl" , request.AttachmentUrl }
                        });
                }
                else if (MelneTixHelper.IsPdf(extension))
                {
                    await NavigationService.Navigate<PdfContentViewModel,
                        Dictionary<string, object>>(new Dictionary<string, object>() {
                            { "pdfUrl" , request.AttachmentUrl }
                        });
                }
                else
                {
                    // Any extension that is neither an image nor a PDF opens in the browser, with
                    // the Safari view controller turned off.
                    await Plugin.Share.CrossShare.Current.OpenBrowser(request.AttachmentUrl, new Plugin.Share.Abstractions.BrowserOptions
                    {
                        UseSafariWebViewController = false,
                        SafariBarTintColor = new Plugin.Share.Abstractions.ShareColor(255, 255, 255),
                        SafariControlTintColor = new Plugin.Share.Abstractions.ShareColor(10, 10, 8)
                    });
                }
            }
        }

        private MvxCommand<ExpenseRequestDto> _cancelRequestCommand;
        public ICommand CancelRequestCommand
        {
            get
            {
                _cancelRequestCommand = _cancelRequestCommand ?? new MvxCommand<ExpenseRequestDto>(DoCancelRequestCommand);
                return _cancelRequestCommand;
            }
        }
        /// <summary>
        /// Asks for confirmation, sends an update that sets the request to Cancelled, and on
        /// success marks the listed item cancelled in place rather than removing it.
        /// </summary>
        private async void DoCancelRequestCommand(ExpenseRequestDto req)
        {
            
			if (await Prompt.ConfirmAsync("Are you sure you want to cancel this expense request?", TextSource.GetText("msgConfirm"),
				"Yes", TextSource.GetText("msgCancel")) == false)
				return;

            // Declining the prompt returns before this point, so no progress indicator is shown
            // then; once shown, it is hidden after the try/catch on success, rejection and
            // exception alike.
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                // A fresh DTO carrying only Id, User and Status is sent instead of the listed
                // item.
                ExpenseRequestDto model = new ExpenseRequestDto();
                model.Id = req.Id;
                model.User = CurrentUser;
                model.Status = ExpenseRequestStatus.Cancelled;

                ActionResultDto result = await ExpenseDelegate.UpdateExpenseRequest(model);

                if (result.IsValid)
                {
                    // The same object stays in Requests, so changing its status and raising
                    // Requests is enough for the list to show it as cancelled.
                    req.Status = ExpenseRequestStatus.Cancelled;
                    await RaisePropertyChanged(()
                        => Requests);

                    // The message carries this item, whose Amount the summary subtracts from its
                    // totals.
                    Messenger.Publish(new ExpenseRequestCancelledMessage(this, req));
                    Messenger.Publish(new BackgroundActivityMessage(this) { MessageType = MessageType.Success, IsActive = true, Message = "Request cancelled successfully." });
                }
                else
                {
                    string errorMessage = MelneTixHelper.GetErrorMessage(result.ErrorMessages);
                    Prompt.Alert(errorMessage, null, "", "OK");

                    // On rejection, the list is loaded again from the first page to show server
                    // state.
                    Task.Run(() => LoadFromStart(true));
                }
            }
            catch (Exception ex)
            {
                // An exception leaves the list unchanged; only a rejected result triggers the
                // reload from the first page.
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }

            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }

        /// <summary>
        /// The bool parameter is passed to DoLoadCommand as showProgress.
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
        /// Loads the next page after LastRequestDate and appends it. An empty page ends paging. An
        /// invalid or null result changes nothing, so the same page can be asked for again.
        /// </summary>
        public async void DoLoadCommand(bool showProgress = true)
        {
            // Checked before the semaphore, so once paging has ended a call returns without
            // waiting.
            if (StopLoading)
                return;

            await _loading.WaitAsync();

            if (showProgress)
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                ExpenseSearchDto search = new ExpenseSearchDto();
                search.UserId = CurrentUserId;
                search.CycleId = CurrentCycleId;
                search.LastDate = LastRequestDate;

                ActionResultDto<List<ExpenseRequestDto>> result = await ExpenseDelegate.GetUserExpenseRequests(search);

                // A null or invalid result leaves the list, the cursor and StopLoading untouched.
                if (result != null && result.IsValid)
                {
                    if (result.Data != null && result.Data.Count > 0)
                    {
                        Requests.AddRange(result.Data);
                        // If a page holds A, B and C in that order, the cursor becomes C's
                        // CreatedDate, and the next search starts from there.
                        LastRequestDate = result.Data.Last().CreatedDate;
                    }
                    else
                    {
                        // Null or empty Data ends paging until LoadFromStart clears the flag.
                        StopLoading = true;
                    }

                    // AddRange raises no change event, so Requests is raised by hand.
                    await RaisePropertyChanged(()
                        => Requests);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }

            if (showProgress)
                Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });

            // Reached after the catch as well, so a failed page still frees the semaphore for the
            // next load.
            _loading.Release();
        }

        /// <summary>
        /// Empties the list and loads it again from the first page, once a load under way has
        /// ended.
        /// </summary>
        async void LoadFromStart(bool showProgress)
        {
            // Waits for any load under way, so the reset cannot land in the middle of its AddRange
            // or cursor update; the Requests setter swaps in a new list and notifies.
            await _loading.WaitAsync();
            Requests = new List<ExpenseRequestDto>();
            LastRequestDate = null;
            StopLoading = false;
            // Released before calling DoLoadCommand, because it takes the same semaphore itself
            // and SemaphoreSlim is not reentrant, so holding it here would block that load
            // forever.
            _loading.Release();

            DoLoadCommand(showProgress);
        }

        public override void DisposeImpl()
        {
            // Ends the added-request subscription so messages no longer reach this view model.
            _reloadRequests.Dispose();
            base.DisposeImpl();
        }
    }
}
