using Android.App;
using Android.OS;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// Leaves section: the balance and the user's own requests as tabs, and the button that applies
    /// for a leave.
    /// </summary>
    [Activity(Label = "")]
    public class LeavesMainView : LoadOnceActivity<LeavesMainViewModel>
    {
        public LeavesMainView() : base(Resource.Layout.leaves_main_view)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            ShowTabs(bundle,
                (Resource.Id.btnTabSummary, () => ViewModel.NavigationService.Navigate<LeavesSummaryViewModel>()),
                (Resource.Id.btnTabRequests, () => ViewModel.NavigationService.Navigate<LeavesRequestViewModel>()));
        }
    }
}
