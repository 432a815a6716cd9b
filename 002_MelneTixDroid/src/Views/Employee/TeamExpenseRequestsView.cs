using Android.App;
using Android.OS;
using MvvmCross.DroidX.RecyclerView;
using MelneTix.Core.ViewModels.Employee.Expense;
using MelneTix.Droid.Views.Common;
using MelneTix.Droid.Views.Employee.Adapters;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// The manager's pending team expense requests, each to approve or reject; a tap on a row
    /// opens its attachment.
    /// </summary>
    [Activity(Label = "")]
    public class TeamExpenseRequestsView : LoadOnceActivity<TeamExpenseRequestsViewModel>
    {
        public TeamExpenseRequestsView() : base(Resource.Layout.team_expense_requests_view, vm => vm.LoadCommand)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            FindViewById<MvxRecyclerView>(Resource.Id.rvRequests).Adapter = new RowCommandsAdapter(BindingContext,
                (Resource.Id.btnApprove, ViewModel.ApproveCommand), (Resource.Id.btnReject, ViewModel.RejectCommand));
        }
    }
}
