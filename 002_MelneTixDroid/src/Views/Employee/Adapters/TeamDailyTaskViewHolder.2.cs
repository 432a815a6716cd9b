using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using MvvmCross.Converters;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MelneTix.Core.Config;
using MelneTix.Core.DailyTask.Dto;
using MelneTix.Core.Home.Dto;
using MelneTix.Core.ViewModels.Employee.DailyTask;
using MelneTix.Core.ViewModels.Employee.DailyTask.Dto;
using MelneTix.Core.ViewModels.Manager.Dto;
using MelneTix.Droid.Utilities;

namespace MelneTix.Droid.Views.Employee.Adapters
{
    /// <summary>
    /// Row holder for a team daily task. The constructor looks up only the title, description and
    /// checkbox views.
    /// </summary>
    public class TeamDailyTaskViewHolder : MvxRecyclerViewHolder
    {
        private Activity _activity;
        public TextView _txtDate;
        public TextView _txtStatus;
        public TextView _txtTitle;
        public TextView _txtDescription;
        public TextView _txtDuration;
        public TextView _txtCreatedBy;
        LinearLayout _llTimeSpent;
        public CheckBox _checkBox;
        public TeamDailyTaskViewHolder(View itemview, IMvxAndroidBindingContext context, TeamDailyTaskViewModel vm, Activity activity) : base(itemview, context)
        {
            _activity = activity;
            _txtTitle = itemview.FindViewById<TextView>(Resource.Id.txtTitle);
            _txtDescription = itemview.FindViewById<TextView>(Resource.Id.txtDescription);
            _checkBox = itemview.FindViewById<CheckBox>(Resource.Id.checkBox);
        }

        /// <summary>
        /// A null log returns early, so the recycled row keeps whatever it showed last.
        /// </summary>
        public void ConfigureViewHolder(DailyTaskDto log)
        {
            if (log == null)
                return;

            _txtTitle.Text = log.Title;
            _txtDescription.Text = log.Description;
            // A null or empty description collapses the line, so the row shrinks instead of
            // leaving a blank gap.
            _txtDescription.Visibility = string.IsNullOrEmpty(log.Description) ? ViewStates.Gone : ViewStates.Visible;
            // Only Completed ticks the box. Every other status clears it, so a recycled row never
            // keeps an old tick.
            _checkBox.Checked = log.Status == DailyTaskStatus.Completed;
        }

        /// <summary>
        /// Maps status to tint: InProgress is orange, Completed green, Overdue red and anything
        /// else gray.
        /// </summary>
        public void SetStatusBackground(DailyTaskStatus status)
        {
            if (status == DailyTaskStatus.InProgress)
                _txtStatus.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.colorOrange);
            else if (status == DailyTaskStatus.Completed)
                _txtStatus.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.colorGreen);
            else if (status == DailyTaskStatus.Overdue)
                _txtStatus.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.colorRed);
            else
                _txtStatus.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.colorGray);
        }
    }
}
