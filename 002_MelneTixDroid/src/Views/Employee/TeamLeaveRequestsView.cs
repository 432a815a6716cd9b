using Android.App;
using Android.OS;
using MvvmCross.DroidX.RecyclerView;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;
using MelneTix.Droid.Views.Employee.Adapters;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// The manager's team leave requests: the pending ones to approve or reject, then the approved,
    /// rejected and cancelled ones.
    /// </summary>
    [Activity(Label = "")]
    public class TeamLeaveRequestsView : BaseActivity<TeamLeaveRequestsViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.team_leave_requests_view);
            GetRefs();
            // The adapter wires each row's approve and reject buttons to the view model (only pending
            // rows show them), and its header to the member's leave history.
            foreach (var id in new[] { Resource.Id.rvRequests, Resource.Id.rvApprovedRequests, Resource.Id.rvRejectedRequests })
            {
                FindViewById<MvxRecyclerView>(id).Adapter = new TeamLeaveRequestsAdapter(BindingContext, ViewModel, this);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The requests are loaded once, when the screen first shows.
            if (_isFirstLoad)
            {
                _isFirstLoad = false;
                ViewModel.LoadCommand.Execute(null);
            }
        }
    }
}
