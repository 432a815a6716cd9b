using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using MvvmCross;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MelneTix.Core.DailyTask.Dto;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Core.ViewModels.Employee.DailyTask;
using MelneTix.Core.ViewModels.Employee.Expense;
using MelneTix.Droid.Helper;
using MelneTix.Droid.Views.Employee.ViewHolders;
using AndroidX.Core.Content;
using System.Drawing;

namespace MelneTix.Droid.Views.Employee.Adapters
{
    /// <summary>
    /// Row view for one team daily task, coloured by status and carrying the checkbox the adapter
    /// listens to.
    /// </summary>
    public class TeamDailyTaskViewHolder : MvxRecyclerViewHolder
    {
        public RelativeLayout _llMain;
        public TextView _txtTitle, _txtDetails, _txtUserName, _txtPendingDays, _txtRemarks, _txtStart, _txtEnd, _txtCreatedDate;
        public CheckBox _checkBox;
        private Android.App.Activity _activity;
        private TeamDailyTaskViewModel _vm;
        public TeamDailyTaskViewHolder(View itemview, IMvxAndroidBindingContext context, TeamDailyTaskViewModel vm, Activity activity) : base(itemview, context)
        {
            _vm = vm;
            _activity = activity;
            _llMain = itemview.FindViewById<RelativeLayout>(Resource.Id.llMain);
            _txtTitle = itemview.FindViewById<TextView>(Resource.Id.txtTitle);
            _txtDetails = itemview.FindViewById<TextView>(Resource.Id.txtDetails);
            _txtUserName = itemview.FindViewById<TextView>(Resource.Id.txtUserName);
            _txtPendingDays = itemview.FindViewById<TextView>(Resource.Id.txtPendingDays);
            _txtRemarks = itemview.FindViewById<TextView>(Resource.Id.txtRemarks);
            _txtStart = itemview.FindViewById<TextView>(Resource.Id.txtStart);
            _txtEnd = itemview.FindViewById<TextView>(Resource.Id.txtEnd);
            _txtCreatedDate = itemview.FindViewById<TextView>(Resource.Id.txtCreatedDate);
            _checkBox = itemview.FindViewById<CheckBox>(Resource.Id.checkBox);
        }

        /// <summary>
        /// Every property is set on each call so a recycled row never keeps values from the task
        /// bound before it.
        /// </summary>
        public void ConfigureViewHolder(DailyTaskDto dailyTask)
        {
            // A null task leaves the row as it was last bound.
            if (dailyTask == null)
                return;
            // Completed tasks are green and checked; every other status is pale yellow and
            // unchecked. Setting Checked here does not raise the Click event the adapter
            // subscribes to, so binding never triggers a status update.
            if (dailyTask.Status == DailyTaskStatus.Completed)
            {
                _llMain.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_activity, Resource.Color.material_green_100)));
                _checkBox.Checked = true;
            }
            else
            {
                _llMain.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_activity, Resource.Color.material_yellow_50)));
                _checkBox.Checked = false;
            }
            _txtTitle.Text = dailyTask.Title;
            _txtDetails.Text = dailyTask.Details;
            _txtUserName.Text = dailyTask.Username;
            _txtRemarks.Text = dailyTask.Remarks;
            // Start, end and creation times all use the same local day-first format, e.g.
            // "05/03/2024 2:30 PM".
            _txtStart.Text = dailyTask.Start.ToLocalTime().ToString("dd/MM/yyyy h:mm tt");
            _txtEnd.Text = dailyTask.End.ToLocalTime().ToString("dd/MM/yyyy h:mm tt");
            _txtCreatedDate.Text = dailyTask.CreatedDate.ToLocalTime().ToString("dd/MM/yyyy h:mm tt");
            // Zero or negative counts read "Work in Progress"; exactly 1 reads "1 day ago"; 2 or
            // more read e.g. "3 days ago". The "n0" format adds group separators, e.g. "1,200 days
            // ago".
            _txtPendingDays.Text = dailyTask.PendingDays <= 0 ? "Work in Progress" : dailyTask.PendingDays < 2 ? dailyTask.PendingDays.ToString("n0") + " day ago" : dailyTask.PendingDays.ToString("n0") + " days ago";
            _txtPendingDays.SetTextColor(Android.Graphics.Color.Gray);
        }
    }
}
