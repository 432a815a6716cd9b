using Android.App;
using MelneTix.Core.ViewModels.Employee.DailyTask;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee.DailyTask
{
    /// <summary>
    /// A manager's task for a team member (or themself): a new one, or the tapped one to edit or
    /// delete. It shares the task form's layout.
    /// </summary>
    [Activity(Label = "")]
    public class TeamCreateDailyTaskView : LoadOnceActivity<TeamCreateDailyTaskViewModel>
    {
        public TeamCreateDailyTaskView() : base(Resource.Layout.create_task_view, vm => vm.LoadCommand, true)
        {
        }
    }
}
