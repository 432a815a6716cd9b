/*
 * Shows one daily-task row with a title, an optional description and a completion checkbox, filled
 * by ConfigureViewHolder on each bind; TeamDailyTaskAdapter handles the checkbox click.
 */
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
using MelneTix.Droid.Views.Employee.ViewHolders;
using AndroidX.Core.Content;
using System.Drawing;

namespace MelneTix.Droid.Views.Employee.Adapters
{
    public class TeamDailyTaskViewHolder : MvxRecyclerViewHolder
    {
        private Activity _activity;
        public TextView _txtTitle;
        public TextView _txtDescription;
        /// <summary>
        /// Public so the adapter can subscribe to the checkbox's Click event.
        /// </summary>
        public CheckBox _checkBox;
        public TeamDailyTaskViewHolder(View itemview, IMvxAndroidBindingContext context, TeamDailyTaskViewModel vm, Activity activity) : base(itemview, context)
        {
            _activity = activity;
            _txtTitle = itemview.FindViewById<TextView>(Resource.Id.txtTitle);
            _txtDescription = itemview.FindViewById<TextView>(Resource.Id.txtDescription);
            _checkBox = itemview.FindViewById<CheckBox>(Resource.Id.checkBox);
        }

        /// <summary>
        /// A null task returns early, so the recycled row keeps whatever it showed last.
        /// </summary>
        public void ConfigureViewHolder(DailyTaskDto task)
        {
            if (task == null)
                return;

            _txtTitle.Text = task.Title;
            _txtDescription.Text = task.Description;
            // A null or empty description hides the view, so the row closes up instead of leaving
            // a blank line.
            _txtDescription.Visibility = string.IsNullOrEmpty(task.Description) ? ViewStates.Gone : ViewStates.Visible;
            // Checked is true only for Completed. Setting Checked from code does not raise Click,
            // so binding a row never runs the adapter's UpdateStatusCommand handler.
            _checkBox.Checked = task.Status == DailyTaskStatus.Completed;
        }
    }
}
