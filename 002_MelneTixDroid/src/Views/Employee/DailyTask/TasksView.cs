using Android.App;
using Android.OS;
using MvvmCross.DroidX.RecyclerView;
using MelneTix.Core.ViewModels.Employee.DailyTask;
using MelneTix.Droid.Views.Common;
using MelneTix.Droid.Views.Employee.Adapters;

namespace MelneTix.Droid.Views.Employee.DailyTask
{
    /// <summary>
    /// The user's tasks; the view model loads them itself. A row's box marks the task done or
    /// not done, and a tap on the row opens it in the task popup.
    /// </summary>
    [Activity(Label = "")]
    public class TasksView : LoadOnceActivity<TasksViewModel>
    {
        public TasksView() : base(Resource.Layout.tasks_view)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            FindViewById<MvxRecyclerView>(Resource.Id.rvTasks).Adapter = new RowCommandsAdapter(BindingContext, (Resource.Id.checkBox, ViewModel.UpdateStatusCommand));
        }
    }
}
