/*
 * Shows the leave balance as a fragment in the leaves section's tab frame, handing its layout and
 * the view model's load command to the shared fragment base.
 */
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// The balance tab of the leaves section.
    /// </summary>
    [MvxFragmentPresentation(typeof(LeavesMainViewModel), Resource.Id.tabFrame)]
    public class LeavesSummaryView : LoadOnceFragment<LeavesSummaryViewModel>
    {
        public LeavesSummaryView() : base(Resource.Layout.leaves_summary_view, vm => vm.LoadCommand)
        {
        }
    }
}
