using Android.App;
using Android.OS;
using MelneTix.Core.ViewModels.Employee.DailyTask;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee.DailyTask
{
    /// <summary>
    /// The user's tasks; the view model loads them itself.
    /// </summary>
    [Activity(Label = "")]
    public class TasksView : BaseActivity<TasksViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.tasks_view);
            GetRefs();
        }
    }
}
