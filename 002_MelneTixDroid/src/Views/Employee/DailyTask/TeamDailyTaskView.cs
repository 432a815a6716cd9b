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
    /// the task done or not done. The date and the filter reload the tasks.
    /// </summary>
    [Activity(Label = "")]
    public class TeamDailyTaskView : LoadOnceActivity<TeamDailyTaskViewModel>
    {
        public TeamDailyTaskView() : base(Resource.Layout.team_daily_task_view, vm => vm.LoadCommand, true)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            FindViewById<MvxRecyclerView>(Resource.Id.rvTasks).Adapter = new TeamDailyTaskAdapter(BindingContext, ViewModel, this);
        }
    }
}
