/*
 * Displays a team's attendance regularization requests in a RecyclerView, in the same way as the
 * leave-request list. The adapter creates a TeamRegularizationRequestViewHolder per row and
 * attaches the approve and reject handlers once. On each bind, it sets the DataContext and calls
 * ConfigureViewHolder. The handlers send the PendingRequests entry at the row's current position
 * to ApproveCommand or RejectCommand. ConfigureViewHolder shows the user, the date, the recorded
 * and requested in/out times, the reason, the creation time, and a status badge whose color
 * follows the status.
 */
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
    /// Keeps the view model for the commands and the activity for resolving colors.
    /// </summary>
    public class TeamRegularizationRequestsAdapter : MvxRecyclerAdapter
    {
        TeamRegularizationRequestsViewModel _vm;
        Activity _activity;

        public TeamRegularizationRequestsAdapter(IMvxAndroidBindingContext bindingcontext, TeamRegularizationRequestsViewModel vm, Activity activity) : base(bindingcontext)
        {
            _vm = vm;
            _activity = activity;
        }

        /// <summary>
        /// Handlers are attached once per holder at creation, so rebinding a recycled holder does
        /// not stack handlers.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            TeamRegularizationRequestViewHolder viewHolder = new TeamRegularizationRequestViewHolder(InflateViewForHolder(parent, viewType, bindingContext), bindingContext, _vm, _activity);

            viewHolder.BtnApprove.Click += (s, e) => {
                // The request comes from PendingRequests by adapter position, so that list must
                // match the order of the bound items. A row being removed has no position, and its
                // tap does nothing.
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

            return viewHolder;
        }

        /// <summary>
        /// The base bind runs before the manual fill. The cast requires the bound items to be
        /// RegularizationRequestDto.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);

            TeamRegularizationRequestViewHolder vh = (TeamRegularizationRequestViewHolder)holder;
            RegularizationRequestDto item = (RegularizationRequestDto)GetItem(position);
            vh.DataContext = item;
            vh.ConfigureViewHolder(item);
        }
    }

    /// <summary>
    /// Only the two buttons are public, for the adapter's click wiring.
    /// </summary>
    public class TeamRegularizationRequestViewHolder : MvxRecyclerViewHolder
    {
        TeamRegularizationRequestsViewModel _vm;
        Activity _activity;
        TextView _txtUsername, _txtForDate, _txtRequestedTime, _txtRecordedTime, _txtReason, _txtStatus, _txtCreatedDate;
        LinearLayout _llMain, _llHeader, _llFooter;
        public Button BtnApprove, BtnReject;

        public TeamRegularizationRequestViewHolder(View itemview, IMvxAndroidBindingContext context, TeamRegularizationRequestsViewModel vm, Activity activity) : base(itemview, context)
        {
            _vm = vm;
            _activity = activity;
            _txtForDate = itemview.FindViewById<TextView>(Resource.Id.txtForDate);
            _txtUsername = itemview.FindViewById<TextView>(Resource.Id.txtUsername);
            _txtRequestedTime = itemview.FindViewById<TextView>(Resource.Id.txtRequestedTime);
            _txtRecordedTime = itemview.FindViewById<TextView>(Resource.Id.txtRecordedTime);
            _txtReason = itemview.FindViewById<TextView>(Resource.Id.txtReason);
            _txtStatus = itemview.FindViewById<TextView>(Resource.Id.txtStatus);
            BtnApprove = itemview.FindViewById<Button>(Resource.Id.btnApprove);
            BtnReject = itemview.FindViewById<Button>(Resource.Id.btnReject);
            _llFooter = itemview.FindViewById<LinearLayout>(Resource.Id.llFooter);
            _llMain = itemview.FindViewById<LinearLayout>(Resource.Id.llMain);
            // The creation date is shown in the view with the txtAppliedOn id.
            _txtCreatedDate = itemview.FindViewById<TextView>(Resource.Id.txtAppliedOn);
        }

        /// <summary>
        /// A null item returns early, so a recycled row keeps its previous texts.
        /// </summary>
        public void ConfigureViewHolder(RegularizationRequestDto request)
        {
            if (request == null)
                return;

            _txtUsername.Text = request.User.Name;
            _txtForDate.Text = request.Date.ToLocalDateTimeString();
            // Either recorded time may be missing and then shows as empty. With only an in time,
            // the text is like "9:05 AM - ". The "h:mm tt" format has no leading zero on the hour.
            var inTime = request.RecordedInTime != null ? request.RecordedInTime.Value.ToLocalTime().ToString("h:mm tt") : "";
            var outTime = request.RecordedOutTime != null ? request.RecordedOutTime.Value.ToLocalTime().ToString("h:mm tt") : "";
            _txtRecordedTime.Text = $"{inTime} - {outTime}";
            // The requested in and out times are always present and use the same local "h:mm tt"
            // format.
            _txtRequestedTime.Text = $"{request.InTime.ToLocalTime().ToString("h:mm tt")} - {request.OutTime.ToLocalTime().ToString("h:mm tt")}";
            _txtReason.Text = request.Reason;
            _txtCreatedDate.Text = request.CreatedDate.ToLocalTime().ToString("dd MMM yyyy, hh:mm tt");

            // Only pending requests show the footer.
            if (request.Status == RegularizationRequestStatus.Pending)
                _llFooter.Visibility = ViewStates.Visible;
            else
                _llFooter.Visibility = ViewStates.Gone;

            var status = request.Status;
            _txtStatus.Text = status.ToString();

            // Green for approved, orange for pending, red for rejected, and gray for any other
            // status.
            if (status == RegularizationRequestStatus.Approved)
                _txtStatus.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.colorGreen);
            else if (status == RegularizationRequestStatus.Pending)
                _txtStatus.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.colorOrange);
            else if (status == RegularizationRequestStatus.Rejected)
                _txtStatus.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.colorRed);
            else
                _txtStatus.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.colorGray);
        }
    }
}
