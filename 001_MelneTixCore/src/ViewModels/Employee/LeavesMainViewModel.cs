/*
 * Backs the leaves landing page: it sets the page title and offers a command that opens the leave
 * request form.
 */
using MvvmCross.Commands;
using System;
using System.Windows.Input;
using MelneTix.Core.ViewModels.Common;

namespace MelneTix.Core.ViewModels.Employee
{
    public class LeavesMainViewModel : BaseViewModel
    {
        private MvxCommand _applyForLeaveCommand;
        public LeavesMainViewModel()
        {
            Title = "Leaves";
        }

        public ICommand ApplyForLeaveCommand
        {
            get
            {
                _applyForLeaveCommand = _applyForLeaveCommand ?? new MvxCommand(DoApplyForLeaveCommand);
                return _applyForLeaveCommand;
            }
        }


        /// <summary>
        /// Opens CreateLeaveRequestViewModel through the navigation service.
        /// </summary>
        async void DoApplyForLeaveCommand()
        {
            await NavigationService.Navigate<CreateLeaveRequestViewModel>();
        }
    }
}
