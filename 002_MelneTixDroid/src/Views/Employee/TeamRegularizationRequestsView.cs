using Android.App;
using Android.OS;
using MvvmCross.DroidX.RecyclerView;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;
using MelneTix.Droid.Views.Employee.Adapters;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// The manager's pending team regularization requests, each to approve or reject.
    /// </summary>
    [Activity(Label = "")]
    public class TeamRegularizationRequestsView : LoadOnceActivity<TeamRegularizationRequestsViewModel>
    {
        public TeamRegularizationRequestsView() : base(Resource.Layout.team_regularization_requests_view, vm => vm.LoadCommand)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The adapter wires each row's approve and reject buttons to the view model.
            FindViewById<MvxRecyclerView>(Resource.Id.rvRequests).Adapter = new TeamRegularizationRequestsAdapter(BindingContext, ViewModel, this);
        }
    }
}
