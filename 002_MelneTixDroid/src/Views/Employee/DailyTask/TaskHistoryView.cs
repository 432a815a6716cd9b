using Android.App;
using Android.OS;
using MelneTix.Core.ViewModels.Employee.DailyTask;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee.DailyTask
{
    /// <summary>
    /// Completed tasks; the view model loads them itself.
    /// </summary>
    [Activity(Label = "")]
    public class TaskHistoryView : BaseActivity<TaskHistoryViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.task_history_view);
            GetRefs();
        }
    }
}
