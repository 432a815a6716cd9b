/*
 * Fills one leave-request row. The constructor finds the row's text views once, and the adapter
 * calls ConfigureViewHolder on every bind with a LeaveRequestDto. ConfigureViewHolder sets the
 * date or date range, reason, status, created time and an applied-for label. It then calls
 * SetStatusBackground to tint the status from the activity's colours and shows the cancel label
 * only for pending requests.
 */
using MelneTix.Core;
using System;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.ViewModels.Employee;

namespace MelneTix.Droid.Views.Employee.Adapters
{
    public class LeavesRequestsViewHolder : MvxRecyclerViewHolder
    {
        /// <summary>
        /// Public so LeavesRequestAdapter can attach its click handler to _txtCancel.
        /// </summary>
        public TextView _txtDate, _txtStatus, _txtCreatedDate, _txtAppliedFor, _txtWhichHalf, _txtReason, _txtCancel;
        public ImageView _btnRegularize;
        LinearLayout _llMain;
        LeavesRequestViewModel _vm;
        private Activity _activity;
        public LeavesRequestsViewHolder(View itemview, IMvxAndroidBindingContext context, LeavesRequestViewModel vm, Activity activity) : base(itemview, context)
        {
            _vm = vm;
            _activity = activity;
            _txtDate = itemview.FindViewById<TextView>(Resource.Id.txtDate);
            _txtStatus = itemview.FindViewById<TextView>(Resource.Id.txtStatus);
            _txtReason = itemview.FindViewById<TextView>(Resource.Id.txtReason);
            _txtCancel = itemview.FindViewById<TextView>(Resource.Id.txtCancel);
            _txtAppliedFor = itemview.FindViewById<TextView>(Resource.Id.txtAppliedFor);
            _txtCreatedDate = itemview.FindViewById<TextView>(Resource.Id.txtCreatedDate);
        }
        
        public void ConfigureViewHolder(LeaveRequestDto request)
        {
            if (request == null)
                return;
            // Equal start and end values show one date; otherwise both go through the same helper
            // and are joined by " - ".
            if (request.StartDate == request.EndDate)
            {
                _txtDate.Text = MelneTixHelper.ToLocalDateTimeString(request.StartDate);
            }
            else
            {
                _txtDate.Text = MelneTixHelper.ToLocalDateTimeString(request.StartDate) + " - " + MelneTixHelper.ToLocalDateTimeString(request.EndDate);
            }
            _txtReason.Text = request.Reason;
            _txtStatus.Text = request.Status.ToString();
            // Local time as a two-digit day, short month, four-digit year and 12-hour clock with
            // AM/PM.
            _txtCreatedDate.Text = request.CreatedDate.ToLocalTime().ToString("dd MMM yyyy, hh:mm tt");

            // Optional leave is checked first, so it shows "Optional - " plus the holiday name
            // whatever its duration type. Any other type shows its enum name plus " - Half day" or
            // " - Full day", and every duration other than HalfDay counts as a full day.
            if (request.LeaveType == LeaveType.Optional)
            {
                _txtAppliedFor.Text = "Optional - " + request.HolidayName;
            }
            else if (request.DurationType == DurationType.HalfDay)
            {
                _txtAppliedFor.Text = request.LeaveType.ToString() + " - Half day";
            }
            else
            {
                _txtAppliedFor.Text = request.LeaveType.ToString() + " - Full day";
            }

            SetStatusBackground(request.Status);
            if(request.Status == LeaveRequestStatus.Pending)
            {
                _txtCancel.Visibility = ViewStates.Visible;
            }
            else
            {
                _txtCancel.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Approved, Pending and Rejected each get their own colour resource, and any other status
        /// value falls back to grey, so a recycled row never keeps an older tint.
        /// </summary>
        public void SetStatusBackground(LeaveRequestStatus status)
        {
            if(status == LeaveRequestStatus.Approved)
            {
                _txtStatus.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.approved_color);
            }
            else if(status == LeaveRequestStatus.Pending)
            {
                _txtStatus.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.pending);
            }
            else if (status == LeaveRequestStatus.Rejected)
            {
                _txtStatus.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.rejected);
            }
            else
            {
                _txtStatus.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.grey);
            }
        }
    }
}
