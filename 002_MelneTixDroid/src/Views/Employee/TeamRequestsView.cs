using Android.App;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// The manager's team hub: pending counts, with links to the team's requests, attendance logs
    /// and daily tasks.
    /// </summary>
    [Activity(Label = "")]
    public class TeamRequestsView : LoadOnceActivity<TeamRequestsViewModel>
    {
        public TeamRequestsView() : base(Resource.Layout.team_requests_view)
        {
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The counts are asked for on every return, as requests may have been handled meanwhile.
            ViewModel.LoadCommand.Execute(null);
        }
    }
}
