/*
 * Holds the current user's expense totals for the current cycle, fetched through the expense
 * delegate, and keeps them in step with other screens without a refetch. Added-request messages
 * add the request's amount to the requested and pending totals, and cancelled-request messages
 * subtract it. A load replaces the whole summary from the server, dropping those local
 * adjustments.
 */
using MvvmCross.Commands;
using MvvmCross.Plugin.JsonLocalization;
using MvvmCross.Plugin.Messenger;
using MelneTix.Core.Expense.Contract;
using MelneTix.Core.Expense.Dto;
using MelneTix.Core.Messages;
using MelneTix.Core.ViewModels.Common;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.ExceptionHandling;
using Calnetro.Core.Messages;

namespace MelneTix.Core.ViewModels.Employee.Expense
{
    public class ExpensesSummaryViewModel : BaseViewModel
    {
        /// <summary>
        /// Both tokens are kept in fields so the weak subscriptions stay alive until DisposeImpl
        /// disposes them.
        /// </summary>
        MvxSubscriptionToken _expenseRequestAddedToken;
        MvxSubscriptionToken _expenseRequestCancelledToken;

        /// <summary>
        /// Set once in the constructor and used for every summary fetch.
        /// </summary>
        IExpenseDelegate _expenseDelegate { get; set; }

        public ExpensesSummaryViewModel(IExpenseDelegate expenseDelegate)
        {
            _expenseDelegate = expenseDelegate;

            _expenseRequestAddedToken = Messenger.Subscribe<ExpenseRequestAddedMessage>(message =>
            {
                // With no summary loaded yet the message is ignored, and the totals come only from
                // a later load. Example: requested 100 and pending 40, plus a new request of 25,
                // give 125 and 65.
                if (message.NewRequest != null && Summary != null)
                {
                    var amount = message.NewRequest.Amount;

                    Summary.RequestedAmount += amount;
                    Summary.PendingAmount += amount;

                    // The totals change inside the same object, so Summary is raised by hand for
                    // bindings to reread them.
                    RaisePropertyChanged(() 
                        => Summary);
                }
            }, MvxReference.Weak);

            // Undoes an addition: with requested 125 and pending 65, cancelling a request of 25
            // gives 100 and 40.
            _expenseRequestCancelledToken = Messenger.Subscribe<ExpenseRequestCancelledMessage>(message =>
            {
                if (message.Request != null && Summary != null)
                {
                    var amount = message.Request.Amount;

                    Summary.RequestedAmount -= amount;
                    Summary.PendingAmount -= amount;

                    RaisePropertyChanged(()
                        => Summary);
                }
            }, MvxReference.Weak);
        }

        private ExpenseSummaryDto _summary;
        public ExpenseSummaryDto Summary
        {
            get { return _summary; }
            set
            {
                _summary = value;
                RaisePropertyChanged(()
                    => Summary);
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
        /// Each get builds a new command that runs DoLoadCommand on a pool thread; IsRefreshing
        /// returns to false as soon as that load is queued.
        /// </summary>
        public ICommand ReloadCommand
        {
            get
            {
                return new MvvmCross.Commands.MvxCommand(()
                    =>
                {
                    IsRefreshing = true;
                    Task.Run(() => DoLoadCommand());

                    IsRefreshing = false;
                });
            }
        }

        MvxCommand _loadCommand;
        public ICommand LoadCommand
        {
            get
            {
                _loadCommand = _loadCommand ?? new MvxCommand(DoLoadCommand);
                return _loadCommand;
            }
        }
        /// <summary>
        /// Shows progress on every load; an invalid result keeps the previous Summary.
        /// </summary>
        public async void DoLoadCommand()
        {
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = true });

            try
            {
                ExpenseSearchDto search = new ExpenseSearchDto
                {
                    UserId = CurrentUserId,
                    CycleId = CurrentCycleId
                };

                ActionResultDto<ExpenseSummaryDto> result = await _expenseDelegate.GetExpenseSummary(search);
                
                if (result.IsValid)
                {
                    // Replaces the whole object through the setter, which notifies bindings.
                    Summary = result.Data;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, TextSource.GetText("msgConnectionError"));
            }

            // Runs after the catch too, so the indicator is hidden even when the fetch throws.
            Messenger.Publish(new BackgroundActivityMessage(this) { IsActive = false });
        }

        public override void DisposeImpl()
        {
            // Ends both subscriptions so messages no longer change this view model's totals.
            _expenseRequestAddedToken.Dispose();
            _expenseRequestCancelledToken.Dispose();

            base.DisposeImpl();
        }
    }
}
