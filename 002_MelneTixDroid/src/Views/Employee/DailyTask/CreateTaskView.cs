using Android.App;
using Android.OS;
using MelneTix.Core.ViewModels.Employee.DailyTask;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee.DailyTask
{
    /// <summary>
    /// The task popup: a new task, or the tapped one to edit or delete; a manager may put it on a
    /// team member.
    /// </summary>
    [Activity(Label = "")]
    public class CreateTaskView : BaseActivity<CreateTaskViewModel>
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
