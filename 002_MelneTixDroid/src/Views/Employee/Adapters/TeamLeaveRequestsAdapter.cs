/*
 * Displays a team's leave requests in a RecyclerView. Each row is bound to a LeaveRequestDto. The
 * adapter creates a TeamLeaveRequestViewHolder per row and attaches its click handlers once. On
 * each bind, it sets the holder's DataContext to the item and calls ConfigureViewHolder to fill
 * the texts, the footer visibility and the status color. Approve and reject send the view model's
 * PendingRequests entry at the row's current position to the matching command. A header tap sends
 * the holder's stored LeaveRequest to SelectedUserLeavesCommand.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MelneTix.Core;
using MelneTix.Core.Attendance.Dto;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Utilities;

namespace MelneTix.Droid.Views.Employee.Adapters
{
    /// <summary>
    /// Keeps the view model for its commands and the activity for resolving colors in the holders.
    /// </summary>
    class TeamLeaveRequestsAdapter : MvxRecyclerAdapter
    {
        TeamLeaveRequestsViewModel _vm;
        Activity _activity;

        public TeamLeaveRequestsAdapter(IMvxAndroidBindingContext bindingcontext, TeamLeaveRequestsViewModel vm, Activity activity) : base(bindingcontext)
        {
            _vm = vm;
            _activity = activity;
        }

        /// <summary>
        /// Handlers are attached here, not in OnBindViewHolder, so a recycled holder gets exactly
        /// one handler per button. Each handler reads the position or request only when it is
        /// tapped.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            TeamLeaveRequestViewHolder viewHolder = new TeamLeaveRequestViewHolder(InflateViewForHolder(parent, viewType, bindingContext), bindingContext, _vm, _activity);

            viewHolder.BtnApprove.Click += (s, e) => {
                // The request is taken from the view model's PendingRequests by adapter position,
                // so that list must be in the same order as the bound items. A row being removed
                // has no position, and its tap does nothing.
                if (viewHolder.AdapterPosition != RecyclerView.NoPosition)
                {
                    _vm.ApproveCommand.Execute(_vm.PendingRequests[viewHolder.AdapterPosition]);
                }
            };
            // Same position rule as approve, sent to RejectCommand.
            viewHolder.BtnReject.Click += (s, e) => {
                if (viewHolder.AdapterPosition != RecyclerView.NoPosition)
                {
                    _vm.RejectCommand.Execute(_vm.PendingRequests[viewHolder.AdapterPosition]);
                }
            };
            // Uses the request stored by the last ConfigureViewHolder instead of a position, so it
            // has no position check. If the bound item was null, the command gets null.
            viewHolder._llHeader.Click += (s, e) => {
                _vm.SelectedUserLeavesCommand.Execute(viewHolder.LeaveRequest);
            };
            return viewHolder;
        }

        /// <summary>
        /// The base bind runs first, and then the item is set as the DataContext and the fields are
        /// filled by hand. The cast throws if the bound items are not LeaveRequestDto.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);

            TeamLeaveRequestViewHolder vh = (TeamLeaveRequestViewHolder)holder;
            LeaveRequestDto item = (LeaveRequestDto)GetItem(position);
            vh.DataContext = item;
            vh.ConfigureViewHolder(item);
        }
    }

    /// <summary>
    /// Its buttons and layouts are public so the adapter can attach click handlers to them.
    /// </summary>
    public class TeamLeaveRequestViewHolder : MvxRecyclerViewHolder
    {
        TeamLeaveRequestsViewModel _vm;
        Activity _activity;
        TextView _txtUsername, _txtAppliedOn, _txtFrom, _txtTo, _txtReason, _txtAppliedFor, _txtStatus;
        public LinearLayout _llMain, _llHeader, _llFooter;
        public Button BtnApprove, BtnReject;
        /// <summary>
        /// Set on every bind, including to null, and read by the header click handler.
        /// </summary>
        public LeaveRequestDto LeaveRequest;

        public TeamLeaveRequestViewHolder(View itemview, IMvxAndroidBindingContext context, TeamLeaveRequestsViewModel vm, Activity activity) : base(itemview, context)
        {
            _vm = vm;
            _activity = activity;
            _txtAppliedOn = itemview.FindViewById<TextView>(Resource.Id.txtAppliedOn);
            _txtAppliedFor = itemview.FindViewById<TextView>(Resource.Id.txtAppliedFor);
            _txtUsername = itemview.FindViewById<TextView>(Resource.Id.txtUsername);
            _txtFrom = itemview.FindViewById<TextView>(Resource.Id.txtFrom);
            _txtTo = itemview.FindViewById<TextView>(Resource.Id.txtTo);
            _txtReason = itemview.FindViewById<TextView>(Resource.Id.txtReason);
            _txtStatus = itemview.FindViewById<TextView>(Resource.Id.txtStatus);
            BtnApprove = itemview.FindViewById<Button>(Resource.Id.btnApprove);
            BtnReject = itemview.FindViewById<Button>(Resource.Id.btnReject);
            _llFooter = itemview.FindViewById<LinearLayout>(Resource.Id.llFooter);
            _llHeader = itemview.FindViewById<LinearLayout>(Resource.Id.llHeader);
            _llMain = itemview.FindViewById<LinearLayout>(Resource.Id.llMain);
        }

        /// <summary>
        /// LeaveRequest is stored before the null check, so a null item clears it. The text views,
        /// however, keep whatever the previous row showed.
        /// </summary>
        public void ConfigureViewHolder(LeaveRequestDto request)
        {
            LeaveRequest = request;
            if (request == null)
                return;

            _txtUsername.Text = request.User.Name;
            // Local time as a two-digit day, short month name, four-digit year, then 12-hour time
            // with AM/PM.
            _txtAppliedOn.Text = request.CreatedDate.ToLocalTime().ToString("dd MMM yyyy, hh:mm tt");
            _txtReason.Text = request.Reason;
            _txtFrom.Text = request.StartDate.ToLocalDateTimeString();
            _txtTo.Text = request.EndDate.ToLocalDateTimeString();

            // Optional leave shows the holiday name and ignores the duration. Any other type shows
            // its enum name with "Half day" or "Full day", for example "{type} - Half day".
            if(request.LeaveType == LeaveType.Optional)
                _txtAppliedFor.Text = $"Optional - {request.HolidayName}";
            else if (request.DurationType == DurationType.HalfDay)
                _txtAppliedFor.Text = $"{request.LeaveType.ToString()} - Half day";
            else
                _txtAppliedFor.Text = $"{request.LeaveType.ToString()} - Full day";

            // The footer is shown only for pending requests, and hidden for every other status.
            if (request.Status == LeaveRequestStatus.Pending)
                _llFooter.Visibility = ViewStates.Visible;
            else
                _llFooter.Visibility = ViewStates.Gone;

            var status = request.Status;
            _txtStatus.Text = status.ToString();

            // Approved is green, pending is orange, rejected is red, and any other status falls
            // back to gray.
            if (status == LeaveRequestStatus.Approved)
                _txtStatus.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.colorGreen);
            else if (status == LeaveRequestStatus.Pending)
                _txtStatus.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.colorOrange);
            else if (status == LeaveRequestStatus.Rejected)
                _txtStatus.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.colorRed);
            else
                _txtStatus.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.colorGray);
        }
    }
}
