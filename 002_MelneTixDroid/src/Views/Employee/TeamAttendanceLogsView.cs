using Android.App;
using Android.OS;
using MvvmCross.DroidX.RecyclerView;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;
using MelneTix.Droid.Views.Employee.Adapters;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// The manager's team on a chosen day, each member's row with the mark-absent action.
    /// </summary>
    [Activity(Label = "")]
    public class TeamAttendanceLogsView : LoadOnceActivity<TeamAttendanceLogsViewModel>
    {
        public TeamAttendanceLogsView() : base(Resource.Layout.team_attendance_logs_view, vm => vm.LoadCommand, true)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The adapter wires each row's mark-absent button to the view model.
            FindViewById<MvxRecyclerView>(Resource.Id.rvLogs).Adapter = new TeamAttendanceLogsAdapter(BindingContext, ViewModel, this);
        }
    }
}
