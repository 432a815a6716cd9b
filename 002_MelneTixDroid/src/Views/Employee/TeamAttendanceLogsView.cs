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
    public class TeamAttendanceLogsView : BaseActivity<TeamAttendanceLogsViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.team_attendance_logs_view);
            GetRefs();
            // The adapter wires each row's mark-absent button to the view model.
            FindViewById<MvxRecyclerView>(Resource.Id.rvLogs).Adapter = new TeamAttendanceLogsAdapter(BindingContext, ViewModel, this);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The day is loaded once here; choosing another date loads that day.
            if (_isFirstLoad)
            {
                _isFirstLoad = false;
                ViewModel.LoadCommand.Execute(true);
            }
        }
    }
}
