/*
 * Sets the expenses screen title and offers a command that navigates to the screen for creating an
 * expense request; the command is made on first access and reused afterwards.
 */
using MvvmCross.Commands;
using MelneTix.Core.ViewModels.Common;
using System;
using System.Windows.Input;

namespace MelneTix.Core.ViewModels.Employee.Expense
{
    public class ExpensesMainViewModel : BaseViewModel
    {
        MvxCommand _applyForExpenseCommand;

        public ExpensesMainViewModel()
        {
            Title = "Expenses";
        }

        public ICommand ApplyForExpenseCommand
        {
            get
            {
                _applyForExpenseCommand = _applyForExpenseCommand ?? new MvxCommand(DoApplyForExpenseCommand);
                return _applyForExpenseCommand;
            }
        }
        private async void DoApplyForExpenseCommand()
        {
            await NavigationService.Navigate<CreateExpenseRequestViewModel>();
        }
    }
}
