using Android.App;
using MelneTix.Core.ViewModels.Employee.DailyTask;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee.DailyTask
{
    /// <summary>
    /// The task popup: a new task, or the tapped one to edit or delete; a manager may put it on a
    /// team member.
    /// </summary>
    [Activity(Label = "")]
    public class CreateTaskView : LoadOnceActivity<CreateTaskViewModel>
    {
        public CreateTaskView() : base(Resource.Layout.create_task_view, vm => vm.LoadCommand, true)
        {
        }
    }
}
