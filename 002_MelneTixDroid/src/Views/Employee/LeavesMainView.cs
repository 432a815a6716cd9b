using Android.App;
using Android.OS;
using Android.Widget;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// Leaves section: the balance and the user's own requests as tabs, and the button that applies
    /// for a leave.
    /// </summary>
    [Activity(Label = "")]
    public class LeavesMainView : BaseActivity<LeavesMainViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.leaves_main_view);
            GetRefs();
            FindViewById<Button>(Resource.Id.btnTabSummary).Click += (s, e) => ViewModel.NavigationService.Navigate<LeavesSummaryViewModel>();
            FindViewById<Button>(Resource.Id.btnTabRequests).Click += (s, e) => ViewModel.NavigationService.Navigate<LeavesRequestViewModel>();
            // A re-created activity gets its tab back, so the first tab is shown only on the first create.
            if (bundle == null)
            {
                ViewModel.NavigationService.Navigate<LeavesSummaryViewModel>();
            }
        }
    }
}
