/*
 * Fills one regularization-request row from a RegularizationRequestDto. The constructor finds the
 * text views once. ConfigureViewHolder, called by the adapter on each bind, writes the date, the
 * requested and recorded in/out times, reason, status and created date. SetStatusBackground then
 * tints the status label by status, and the cancel label is shown only while the request is
 * pending.
 */
using MelneTix.Core;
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
    public class RegularizationRequestsViewHolder : MvxRecyclerViewHolder
    {
        /// <summary>
        /// Public so RegularizationRequestAdapter can attach its cancel click handler.
        /// </summary>
        public TextView _txtDate, _txtStatus, _txtRequestedTime, _txtRecordedTime, _txtReason, _txtCancel, _txtCreatedDate;
        public ImageView _btnRegularize;
        LinearLayout _llMain;
        RegularizationRequestViewModel _vm;
        private Activity _activity;
        public RegularizationRequestsViewHolder(View itemview, IMvxAndroidBindingContext context, RegularizationRequestViewModel vm, Activity activity) : base(itemview, context)
        {
            _vm = vm;
            _activity = activity;
            _txtDate = itemview.FindViewById<TextView>(Resource.Id.txtDate);
            _txtStatus = itemview.FindViewById<TextView>(Resource.Id.txtStatus);
            _txtRequestedTime = itemview.FindViewById<TextView>(Resource.Id.txtRequestedTime);
            _txtRecordedTime = itemview.FindViewById<TextView>(Resource.Id.txtRecordedTime);
            _txtReason = itemview.FindViewById<TextView>(Resource.Id.txtReason);
            _txtCancel = itemview.FindViewById<TextView>(Resource.Id.txtCancel);
            _txtCreatedDate = itemview.FindViewById<TextView>(Resource.Id.txtCreatedDate);
        }
        
        public void ConfigureViewHolder(RegularizationRequestDto request)
        {
            if (request == null)
                return;

            _txtDate.Text = MelneTixHelper.ToLocalDateTimeString(request.Date);
            // Both requested times are converted to local time on a zero-padded 12-hour clock, so
            // a request from 9:00 to 18:00 local reads "Requested time 09:00 AM - 06:00 PM" in an
            // English culture.
            _txtRequestedTime.Text = "Requested time " + request.InTime.ToLocalTime().ToString("hh:mm tt") + " - " + request.OutTime.ToLocalTime().ToString("hh:mm tt");

            // A missing recorded time becomes an empty string rather than a placeholder, so a row
            // with only a check-in reads "09:05 AM - " and one with neither reads " - ".
            string inTime = request.RecordedInTime == null ? "" : request.RecordedInTime.Value.ToLocalTime().ToString("hh:mm tt");
            string outTime = request.RecordedOutTime == null ? "" : request.RecordedOutTime.Value.ToLocalTime().ToString("hh:mm tt");

            _txtRecordedTime.Text = inTime + " - " + outTime;
            _txtReason.Text = request.Reason;
            _txtStatus.Text = request.Status.ToString();
            // Unlike the leave and expense rows, the created date here leaves out the time.
            _txtCreatedDate.Text = request.CreatedDate.ToLocalTime().ToString("dd MMM yyyy");
            
            SetStatusBackground(request.Status);
            if (request.Status == RegularizationRequestStatus.Pending)
            {
                _txtCancel.Visibility = ViewStates.Visible;
            }
            else
            {
                _txtCancel.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Each known status gets its own colour and every other value gets grey, so a reused row's
        /// tint is always replaced.
        /// </summary>
        public void SetStatusBackground(RegularizationRequestStatus status)
        {
            if (status == RegularizationRequestStatus.Approved)
            {
                _txtStatus.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.approved_color);
            }
            else if (status == RegularizationRequestStatus.Pending)
            {
                _txtStatus.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.pending);
            }
            else if (status == RegularizationRequestStatus.Rejected)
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
