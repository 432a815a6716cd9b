using Android.App;
using Android.OS;
using MelneTix.Core.ViewModels.Employee.DailyTask;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee.DailyTask
{
    /// <summary>
    /// A manager's task for a team member (or themself): a new one, or the tapped one to edit or
    /// delete. It shares the task form's layout.
    /// </summary>
    [Activity(Label = "")]
    public class TeamCreateDailyTaskView : BaseActivity<TeamCreateDailyTaskViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.create_task_view);
            GetRefs();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The team members are loaded once, when the screen first shows.
            if (_isFirstLoad)
            {
                _isFirstLoad = false;
                ViewModel.LoadCommand.Execute(true);
            }
        }
    }
}
