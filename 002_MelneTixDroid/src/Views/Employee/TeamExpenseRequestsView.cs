using Android.App;
using Android.OS;
using MelneTix.Core.ViewModels.Employee.Expense;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// The manager's pending team expense requests.
    /// </summary>
    [Activity(Label = "")]
    public class TeamExpenseRequestsView : BaseActivity<TeamExpenseRequestsViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.team_expense_requests_view);
            GetRefs();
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
