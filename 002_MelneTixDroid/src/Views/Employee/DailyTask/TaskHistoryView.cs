using Android.App;
using Android.OS;
using MvvmCross.DroidX.RecyclerView;
using MelneTix.Core.ViewModels.Employee.DailyTask;
using MelneTix.Droid.Views.Common;
using MelneTix.Droid.Views.Employee.Adapters;

namespace MelneTix.Droid.Views.Employee.DailyTask
{
    /// <summary>
    /// Completed tasks; the view model loads them itself. A row's box marks the task not done.
    /// </summary>
    [Activity(Label = "")]
    public class TaskHistoryView : LoadOnceActivity<TaskHistoryViewModel>
    {
        public TaskHistoryView() : base(Resource.Layout.task_history_view)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            FindViewById<MvxRecyclerView>(Resource.Id.rvTasks).Adapter = new RowCommandsAdapter(BindingContext, (Resource.Id.checkBox, ViewModel.UpdateStatusCommand));
        }
    }
}
