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
    public class TeamLeaveRequestsView : LoadOnceActivity<TeamLeaveRequestsViewModel>
    {
        public TeamLeaveRequestsView() : base(Resource.Layout.team_leave_requests_view, vm => vm.LoadCommand)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The adapter wires each row's approve and reject buttons to the view model (only pending
            // rows show them), and its header to the member's leave history.
            foreach (var id in new[] { Resource.Id.rvRequests, Resource.Id.rvApprovedRequests, Resource.Id.rvRejectedRequests })
            {
                FindViewById<MvxRecyclerView>(id).Adapter = new TeamLeaveRequestsAdapter(BindingContext, ViewModel, this);
            }
        }
    }
}
