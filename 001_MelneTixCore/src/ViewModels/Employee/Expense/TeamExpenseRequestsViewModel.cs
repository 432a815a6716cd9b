/*
 * Shows a manager the expense requests of their team, split into pending, approved and rejected
 * lists. It lets the manager view an attachment, approve or reject one request, or approve all
 * pending ones. DoLoadCommand fetches the manager's requests through ExpenseDelegate and assigns
 * AllRequests, whose setter rebuilds the three lists the view binds to. Approve, reject and
 * approve-all send the change to the server and, on success, edit the status on the cached objects
 * and refilter instead of reloading; a failed single update triggers a background reload. Each
 * server call is bracketed by BackgroundActivityMessage publishes that switch a busy indicator on
 * and off.
 */
using MelneTix.Core.Expense.Contract;
using MelneTix.Core.Expense.Dto;
using MelneTix.Core.ViewModels.Common;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;
using System;
using MelneTix.Core.Security.Contract.Dto;
using System.Windows.Input;
using MelneTix.Core.Utils;
using Plugin.Share;
using System.Collections.Generic;
using Plugin.Share.Abstractions;
using System.Linq;
using MvvmCross.Commands;
namespace MelneTix.Core.ViewModels.Employee.Expense
{
    public class TeamExpenseRequestsViewModel : BaseViewModel
    {
        /// <summary>
        /// Full set of requests from the last load. The three tab lists are derived from it, so
        /// status changes are applied to these same objects before refiltering.
        /// </summary>
        private List<ExpenseRequestDto> _allRequests;
        public List<ExpenseRequestDto> AllRequests
        {
            get => _allRequests;
            set
            {
                // Assigning this rebuilds the three tab lists right away and raises no change
                // notification of its own; only the derived lists notify. A null value would make
                // the Where calls in FilterRequests throw, so DoLoadCommand assigns only when the
                // server returned data.
                _allRequests = value;
                FilterRequests();
            }
        }
        

        /// <summary>
        /// Requests still awaiting a decision, newest first. This is also the set that approve-all
        /// marks as approved after a successful bulk call.
        /// </summary>
        private List<ExpenseRequestDto> _pendingRequests;
        public List<ExpenseRequestDto> PendingRequests
        {
            get => _pendingRequests;
            set
            {
                _pendingRequests = value;
                RaisePropertyChanged(() => PendingRequests);
            }
        }

        private List<ExpenseRequestDto> _approvedRequests;
        public List<ExpenseRequestDto> ApprovedRequests
        {
            get => _approvedRequests;
            set
            {
                _approvedRequests = value;
                RaisePropertyChanged(() => ApprovedRequests);
            }
        }

        private List<ExpenseRequestDto> _rejectedRequests;
        public List<ExpenseRequestDto> RejectedRequests
        {
            get => _rejectedRequests;
            set
            {
                _rejectedRequests = value;
                RaisePropertyChanged(() => RejectedRequests);
            }
        }

        #region Private
        /// <summary>
        /// Service behind each server call here: loading, single status updates and bulk approval.
        /// </summary>
        private IExpenseDelegate ExpenseDelegate { get; set; }
        #endregion

        #region Constructor
        public TeamExpenseRequestsViewModel(IExpenseDelegate expenseDelegate)
        {
            Title = "Expense Requests";
            ExpenseDelegate = expenseDelegate;
        }
        #endregion


        #region Methods

        /// <summary>
        /// Splits AllRequests by status into new lists sorted by CreatedDate descending, and
        /// assigns each one so its setter raises a change notification. For example, pending items
        /// created on the 1st, 5th and 3rd come out as 5th, 3rd, 1st. A request whose status is
        /// none of the four matched here appears in no list.
        /// </summary>
        private void FilterRequests()
        {
            PendingRequests = AllRequests.Where(x => x.Status == ExpenseRequestStatus.Pending).OrderByDescending(x => x.CreatedDate).ToList();
            ApprovedRequests = AllRequests.Where(x => x.Status == ExpenseRequestStatus.Approved).OrderByDescending(x => x.CreatedDate).ToList();
            // The rejected list also takes cancelled requests, so both ways a request closes
            // without approval share one tab.
            RejectedRequests = AllRequests.Where(x => x.Status == ExpenseRequestStatus.Rejected || x.Status == ExpenseRequestStatus.Cancelled).OrderByDescending(x => x.CreatedDate).ToList();
        }
        #endregion

        #region Commands

         #region ViewAttachmentCommand

        private MvxCommand<ExpenseRequestDto> _viewAttachment;
        public ICommand ViewAttachmentCommand
        {
            get
            {
                // Created on first read and cached, so every read returns the same command
                // instance.
                _viewAttachment = _viewAttachment ?? new MvxCommand<ExpenseRequestDto>(DoViewAttachmentCommand);
                return _viewAttachment;
            }
        }

        /// <summary>
        /// Picks a viewer by the attachment's extension: images open full screen, PDFs open in the
        /// PDF view, and anything else opens in the browser through CrossShare. A request with a
        /// null or empty AttachmentUrl does nothing.
        /// </summary>
        private async void DoViewAttachmentCommand(ExpenseRequestDto request)
        {
            if (!string.IsNullOrEmpty(request.AttachmentUrl))
            {
                var extension = MelneTixHelper.GetExtension(request.AttachmentUrl);
                if (MelneTixHelper.IsImage(extension))
                {
                    var imageUrl = request.AttachmentUrl;
                    // The URL travels in the navigation dictionary under the key imageUrl; the PDF
                    // branch uses pdfUrl instead.
                    await NavigationService.Navigate<ImageFullScreenViewModel, Dictionary<string, object>>(new Dictionary<string, object> { { "imageUrl", imageUrl } });
                }
                else if (MelneTixHelper.IsPdf(extension))
                {
                    var pdfUrl = request.AttachmentUrl;
                    await NavigationService.Navigate<PdfContentViewModel, Dictionary<string, object>>(new Dictionary<string, object> { { "pdfUrl", pdfUrl } });
                }
                else
                {
                    var url = request.AttachmentUrl;
                    // Fallback for file types with no in-app viewer. The Safari view controller is
                    // turned off, and the tint colours are given as RGB components.
                    await CrossShare.Current.OpenBrowser(url, new BrowserOptions
                    {
                        UseSafariWebViewController = false,
                        SafariBarTintColor = new ShareColor(255, 255, 255),
                        SafariControlTintColor = new ShareColor(10, 10, 8)
                    });
                }

            }
        }

        #endregion
        
        #region ApproveAllCommand    
        private MvxCommand _approveAllCommand;
        public ICommand ApproveAllCommand
        {
            get
            {
                _approveAllCommand = _approveAllCommand ?? new MvxCommand(DoApproveAllCommand);
                return _approveAllCommand;
            }
        }

        /// <summary>
        /// Approves every pending request with a single server call keyed only by the current
        /// manager's id, then mirrors the result locally.
        /// </summary>
        private async void DoApproveAllCommand()
        {
            if(PendingRequests.IsNullOrEmpty()) {
                Prompt.Alert("You have no pending requests", null, "", "OK");
                return;
            }

            // Declining returns before the busy indicator is shown, so no matching hide message is
            // needed.
            var confirmed = await Prompt.ConfirmAsync("Are you sure you want to approve all the requests?", TextSource.GetText("msgConfirm"), "Yes", "No");
            if (!confirmed) return;

            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = true,
            });

            try
            {
                ExpenseSearchDto searchDto = new ExpenseSearchDto();
                searchDto.ManagerId = CurrentUserId;
                ActionResultDto actionResult = await ExpenseDelegate.ApproveAllExpenseRequests(searchDto);

                if (actionResult.IsValid)
                {
                    // Only the pending requests are marked approved; rejected and cancelled ones
                    // keep their status.
                    foreach(ExpenseRequestDto request in PendingRequests)
                    {
                        request.Status = ExpenseRequestStatus.Approved;
                    }
                    // Runs after the loop, so PendingRequests is not replaced while it is being
                    // enumerated. The approved items then move to the approved list without a
                    // reload.
                    FilterRequests();
                    // Success is shown as a toast, sent through the same message type that drives
                    // the busy indicator.
                    Messenger.Publish(new BackgroundActivityMessage(this)
                    {
                        MessageType = MessageType.ToastMessage,
                        IsActive = true,
                        Message = "All requests have been approved.",

                    });
                } 
                else 
                {
                    string errorMessage = MelneTixHelper.GetErrorMessage(actionResult.ErrorMessages);
                    Prompt.Alert(errorMessage, null, "", "OK");
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
            }

            // Sits outside the try block, so the indicator is hidden after a success, a
            // server-side error or a caught exception alike.
            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = false
            });
        }
        #endregion

        #region ApproveCommand

        private MvxCommand<ExpenseRequestDto> _approveCommand;

        public ICommand ApproveCommand
        {
            get
            {
                _approveCommand = _approveCommand ?? new MvxCommand<ExpenseRequestDto>(DoApproveCommand);
                return _approveCommand;
            }
        }

        /// <summary>
        /// Sends an approval for one request and, on success, moves it between lists locally.
        /// </summary>
        public async void DoApproveCommand(ExpenseRequestDto request)
        {
            var confirmed = await Prompt.ConfirmAsync("Are you sure you want to approve this expense request?", TextSource.GetText("msgConfirm"), "Yes", TextSource.GetText("msgCancel"));
            if (!confirmed) return;

            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = true,
            });

            try
            {
                // The update carries only the request id, the owner's user id, the acting
                // manager's id and the new status. request.User must be set, because its Id is
                // read here.
                ExpenseRequestDto updateRequest = new ExpenseRequestDto();
                updateRequest.Id = request.Id;
                updateRequest.User = new UserDto { Id = request.User.Id };
                updateRequest.Manager = new UserDto { Id = CurrentUserId };
                updateRequest.Status = ExpenseRequestStatus.Approved;

                ActionResultDto actionResult = await ExpenseDelegate.UpdateExpenseRequest(updateRequest);

                if (actionResult.IsValid)
                {
                    // Changing the status on the shared object and then refiltering moves it from
                    // pending to approved without a server round trip.
                    request.Status = ExpenseRequestStatus.Approved;
                    FilterRequests();
                }
                else
                {
                    string errorMessage = MelneTixHelper.GetErrorMessage(actionResult.ErrorMessages);
                    Prompt.Alert(errorMessage, null, "", "OK");
                    // After a failed update the local lists may not match the server, so a fresh
                    // load is started in the background and not awaited.
                    _ = System.Threading.Tasks.Task.Run(() =>
                    {
                        DoLoadCommand();
                    });
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
            }

            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = false
            });
        }
        #endregion

         #region RejectCommand

        private MvxCommand<ExpenseRequestDto> _rejectCommand;

        public ICommand RejectCommand
        {
            get
            {
                _rejectCommand = _rejectCommand ?? new MvxCommand<ExpenseRequestDto>(DoRejectCommand);
                return _rejectCommand;
            }
        }

        /// <summary>
        /// Follows DoApproveCommand step for step, with Rejected as the status sent and applied
        /// locally.
        /// </summary>
        public async void DoRejectCommand(ExpenseRequestDto request)
        {
            var confirmed = await Prompt.ConfirmAsync("Are you sure you want to reject this expense request?", TextSource.GetText("msgConfirm"), "Yes", TextSource.GetText("msgCancel"));
            if (!confirmed) return;

            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = true,
            });

            try
            {
                ExpenseRequestDto updateRequest = new ExpenseRequestDto();
                updateRequest.Id = request.Id;
                updateRequest.User = new UserDto { Id = request.User.Id };
                updateRequest.Manager = new UserDto { Id = CurrentUserId };
                updateRequest.Status = ExpenseRequestStatus.Rejected;

                ActionResultDto actionResult = await ExpenseDelegate.UpdateExpenseRequest(updateRequest);

                if (actionResult.IsValid)
                {
                    request.Status = ExpenseRequestStatus.Rejected;
                    FilterRequests();
                }
                else
                {
                    string errorMessage = MelneTixHelper.GetErrorMessage(actionResult.ErrorMessages);
                    Prompt.Alert(errorMessage, null, "", "OK");
                    _ = System.Threading.Tasks.Task.Run(() =>
                    {
                        DoLoadCommand();
                    });
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
            }

            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = false
            });
        }
        #endregion

        

        #region Reload Commmand
        private bool _isRefreshing = false;
        public bool IsRefreshing
        {
            get => _isRefreshing;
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
                // A new command object is built on every read of this property, unlike the cached
                // commands above. The flag is set back to false as soon as the load task has been
                // started, not when the load completes.
                return new MvxCommand(() =>
                {
                    IsRefreshing = true;
                    _ = System.Threading.Tasks.Task.Run(() =>
                    {
                        DoLoadCommand();
                    });
                    IsRefreshing = false;
                });
            }
        }
        #endregion  
#region LoadCommand

        private MvxCommand _loadCommand;

        public ICommand LoadCommand
        {
            get
            {
                _loadCommand = _loadCommand ?? new MvxCommand(DoLoadCommand);
                return _loadCommand;
            }
        }

        /// <summary>
        /// Loads all requests for which the current user is the manager and hands them to
        /// AllRequests, which refilters. If the call succeeds but Data is null, the previous lists
        /// stay as they were. Server-side errors are shown as an alert, and exceptions go to the
        /// shared handler with the connection-error text.
        /// </summary>
        public async void DoLoadCommand()
        {
            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = true,
            });

            try
            {
                ExpenseSearchDto searchDto = new ExpenseSearchDto
                {
                    ManagerId = CurrentUserId,
                };

                ActionResultDto<List<ExpenseRequestDto>> actionResult = await ExpenseDelegate.GetManagerExpenseRequests(searchDto);

                if (actionResult.IsValid)
                {
                    if (actionResult.Data != null)
                    {
                        AllRequests = actionResult.Data;
                    }
                }
                else
                {
                    string errorMessage = MelneTixHelper.GetErrorMessage(actionResult.ErrorMessages);
                    Prompt.Alert(errorMessage, null, "", "OK");

                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"), false);
            }

            Messenger.Publish(new BackgroundActivityMessage(this)
            {
                IsActive = false
            });
        }
        #endregion
        #endregion
    }
}
