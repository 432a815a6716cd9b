using Android.App;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MelneTix.Core.DailyTask.Dto;
using MelneTix.Core.ViewModels.Employee.DailyTask;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Core.ViewModels.Employee.Expense;
using Android.Content;
using Android.Text;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using Com.Github.Chrisbanes.PhotoView;
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.Expense.Dto;
using MelneTix.Droid.Views.Employee.ViewHolders;

namespace MelneTix.Droid.Views.Employee.Adapters
{
    /// <summary>
    /// Recycler adapter for the team's daily tasks; a tick on a row's checkbox is handed to the
    /// view model's status command.
    /// </summary>
    public class TeamDailyTaskAdapter : MvxRecyclerAdapter
    {

        private Activity _activity;
        private TeamDailyTaskViewModel _vm;

        public TeamDailyTaskAdapter(IMvxAndroidBindingContext bindingcontext, TeamDailyTaskViewModel vm, Activity activity)
            : base(bindingcontext)
        {
            _activity = activity;
            _vm = vm;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Each holder gets its own binding context built on the parent's inflater, so bindings
            // on one row never share state with another.
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            var viewHolder = new TeamDailyTaskViewHolder(InflateViewForHolder(parent, viewType, bindingContext), bindingContext, _vm, _activity);

            // Subscribed once per holder, not per bind, so recycling a row never stacks duplicate
            // handlers.
            viewHolder._checkBox.Click += (s, e) => {
                // The position is read at click time, not captured at creation, because a recycled
                // holder shows a different task later. The item comes from the view model's list,
                // so that list must stay in step with the adapter's items. A row being removed or
                // rebound has no position, and its tap does nothing.
                if (viewHolder.BindingAdapterPosition != RecyclerView.NoPosition)
                {
                    _vm.UpdateStatusCommand.Execute(_vm.DailyTasks[viewHolder.BindingAdapterPosition]);
                }
            };

            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);
            var dailyTaskViewHolder = holder as TeamDailyTaskViewHolder;
            // The cast assumes the bound source holds only DailyTaskDto items; any other type
            // throws here.
            var dailyTask = (DailyTaskDto)GetItem(position);
            dailyTaskViewHolder.DataContext = dailyTask;
            dailyTaskViewHolder.ConfigureViewHolder(dailyTask);
        }

    }
}
