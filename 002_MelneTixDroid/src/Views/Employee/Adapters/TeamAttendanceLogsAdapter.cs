/*
 * Shows a manager's view of team attendance logs. OnCreateViewHolder builds a
 * TeamAttendanceLogsViewHolder and hooks its mark-absent button to the view model's
 * MarkAsAbsentCommand. OnBindViewHolder fills each row from its ManagerAttendanceLogDto. Unlike
 * the request adapters, binding the last row loads nothing more.
 */
using Android.App;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.ViewModels.Employee.DailyTask;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Core.ViewModels.Employee.Expense;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using Com.Github.Chrisbanes.PhotoView;
using MelneTix.Core.DailyTask.Dto;
using MelneTix.Core.Expense.Dto;
using MelneTix.Droid.Views.Employee.ViewHolders;

namespace MelneTix.Droid.Views.Employee.Adapters
{
    public class TeamAttendanceLogsAdapter : MvxRecyclerAdapter
    {

        private Activity _activity;
        private TeamAttendanceLogsViewModel _vm;

        public TeamAttendanceLogsAdapter(IMvxAndroidBindingContext bindingcontext, TeamAttendanceLogsViewModel vm, Activity activity)
            : base(bindingcontext)
        {
            _activity = activity;
            _vm = vm;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            // The holder gets only the activity, which it needs for colour lookups; the view model
            // stays with the adapter.
            var viewHolder = new TeamAttendanceLogsViewHolder(InflateViewForHolder(parent, viewType, bindingContext), bindingContext, _activity);

            viewHolder._btnMarkAbsent.Click += (sender, e) =>
            {
                // The position is resolved when tapped, so the log always matches the row
                // currently shown; a row being rebound has none, and its tap does nothing.
                if (viewHolder.AdapterPosition != RecyclerView.NoPosition)
                {
                    // Indexing AttendanceLogs with the adapter position requires that list to
                    // match the adapter's items in count and order.
                    var log = _vm.AttendanceLogs[viewHolder.AdapterPosition];
                    _vm.MarkAsAbsentCommand.Execute(log);
                }
            };
            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);
            var viewHolder = holder as TeamAttendanceLogsViewHolder;
            // GetItem reads the adapter's own item source, and the cast requires every item to be
            // a ManagerAttendanceLogDto.
            var log = (ManagerAttendanceLogDto)GetItem(position);
            viewHolder.DataContext = log;
            // ConfigureViewHolder resets colours and visibilities on each call, which a recycled
            // row depends on.
            viewHolder.ConfigureViewHolder(log);
        }
    }
}
