/*
 * Renders one team member's attendance log. The constructor looks up the row's views once.
 * ConfigureViewHolder, run on each bind, writes the name and the check-in and check-out times and
 * shades the row by whether a check-out exists. It also shows the check-out date when it falls on
 * another local day, and switches the leave label, time block and mark-absent button by log type.
 */
using Android.App;
using Android.Graphics;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Core.ViewModels.Employee.DailyTask;
using MelneTix.Core.ViewModels.Employee.Expense;
using Android.Content;
using Android.Text;
using Android.Widget;
using AndroidX.AppCompat.App;
using Com.Github.Chrisbanes.PhotoView;
using MelneTix.Core.DailyTask.Dto;
using MelneTix.Core.Expense.Dto;
using MelneTix.Droid.Views.Employee.ViewHolders;

namespace MelneTix.Droid.Views.Employee.Adapters
{
    public class TeamAttendanceLogsViewHolder : MvxRecyclerViewHolder
    {
        /// <summary>
        /// Public so the adapter can attach its click handler to _btnMarkAbsent.
        /// </summary>
        public TextView _txtName, _txtInTime, _txtOutTime, _txtLeave, _txtOutDate;
        LinearLayout _llMain, _llTime, _llButtons;
        public ImageView _btnMarkAbsent;
        private Activity _activity;

        public TeamAttendanceLogsViewHolder(View itemview, IMvxAndroidBindingContext context, Activity activity)
            : base(itemview, context)
        {
            _activity = activity;
            _txtName = itemview.FindViewById<TextView>(Resource.Id.txtName);
            _txtInTime = itemview.FindViewById<TextView>(Resource.Id.txtInTime);
            _txtOutTime = itemview.FindViewById<TextView>(Resource.Id.txtOutTime);
            _txtLeave = itemview.FindViewById<TextView>(Resource.Id.txtLeave);
            _llMain = itemview.FindViewById<LinearLayout>(Resource.Id.llMain);
            _llTime = itemview.FindViewById<LinearLayout>(Resource.Id.llTime);
            _btnMarkAbsent = itemview.FindViewById<ImageView>(Resource.Id.btnMarkAbsent);
            _llButtons = itemview.FindViewById<LinearLayout>(Resource.Id.llButtons);
            _txtOutDate = itemview.FindViewById<TextView>(Resource.Id.txtOutDate);
        }

        public void ConfigureViewHolder(ManagerAttendanceLogDto log)
        {
            if (log == null)
                return;

            _txtName.Text = log.Username;
            // The "h:mm tt" format drops the leading zero, so a check-in at 09:05 local shows as
            // "9:05 AM"; a log with no check-in shows "-".
            if (log.CheckInTime != null && log.CheckInTime.HasValue)
                _txtInTime.Text = log.CheckInTime.Value.ToLocalTime().ToString("h:mm tt");
            else
                _txtInTime.Text = "-";

            // A checked-out row gets the gray_200 background and an open one gets gray_100; both
            // branches set it because the holder is reused.
            if (log.CheckOutTime != null && log.CheckOutTime.HasValue)
            {
                _txtOutTime.Text = log.CheckOutTime.Value.ToLocalTime().ToString("h:mm tt");
                _llMain.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_activity,Resource.Color.material_natural_gray_200)));
            }
            else
            {
                _txtOutTime.Text = "-";
                _llMain.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_activity, Resource.Color.material_natural_gray_100)));
            }

            // The out date appears only when the local calendar days differ, for example a
            // check-in at 10:00 PM and a check-out at 2:00 AM the next day. It is written as
            // day-month-year separated by dashes.
            if (log.CheckOutTime != null && log.CheckOutTime.HasValue && log.CheckOutTime.Value.ToLocalTime().Date != log.CheckInTime.Value.ToLocalTime().Date)
            {
                _txtOutDate.Visibility = ViewStates.Visible;
                _txtOutDate.Text = log.CheckOutTime.Value.ToLocalTime().ToString("dd-MM-yyyy");
            }
            else
                _txtOutDate.Visibility = ViewStates.Gone;
            

            // The leave label shows only for LeaveRequested and OptionalLeave logs.
            _txtLeave.Visibility = log.Type == AttendanceLogType.LeaveRequested || log.Type == AttendanceLogType.OptionalLeave ? ViewStates.Visible : ViewStates.Gone;

            // The time block appears only for Normal logs. The mark-absent button hides for the
            // two leave types and shows for every other type, Normal included.
            _llTime.Visibility = log.Type == AttendanceLogType.Normal ? ViewStates.Visible : ViewStates.Gone;
            _btnMarkAbsent.Visibility = log.Type == AttendanceLogType.LeaveRequested || log.Type == AttendanceLogType.OptionalLeave ? ViewStates.Gone : ViewStates.Visible;
        }
    }
}
