using Android.App;
using Android.OS;
using MvvmCross.DroidX.RecyclerView;
using MelneTix.Core.ViewModels.Employee.DailyTask;
using MelneTix.Droid.Views.Common;
using MelneTix.Droid.Views.Employee.Adapters;

namespace MelneTix.Droid.Views.Employee.DailyTask
{
    /// <summary>
    /// The team's tasks of a date, for all employees or the manager's own reports; a row's box marks
    /// the task done or not done.
    /// </summary>
    [Activity(Label = "")]
    public class TeamDailyTaskView : BaseActivity<TeamDailyTaskViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.team_daily_task_view);
            GetRefs();
            FindViewById<MvxRecyclerView>(Resource.Id.rvTasks).Adapter = new TeamDailyTaskAdapter(BindingContext, ViewModel, this);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The tasks are loaded once, when the screen first shows; the date and the filter
            // reload them.
            if (_isFirstLoad)
            {
                _isFirstLoad = false;
                ViewModel.LoadCommand.Execute(true);
            }
        }
    }
}
