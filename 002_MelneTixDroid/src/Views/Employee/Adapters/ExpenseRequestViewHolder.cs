/*
 * Shows one expense request as a list row. The constructor looks up the row's text views and
 * attachment panel once. The owning adapter then calls ConfigureViewHolder on each bind to fill
 * them from an ExpenseRequestDto. ConfigureViewHolder writes the texts, calls SetStatusBackground
 * to tint the status label from the activity's colour resources, and toggles the attachment panel
 * and the cancel label. A holder is reused for many rows, so every visibility and tint is set on
 * both branches and nothing from an earlier request stays on screen.
 */
using Android.App;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using MvvmCross;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MelneTix.Core;
using MelneTix.Core.Expense.Dto;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Core.ViewModels.Employee.Expense;

namespace MelneTix.Droid.Views.Employee.Adapters
{
    public class ExpenseRequestViewHolder : MvxRecyclerViewHolder
    {
        private ExpenseRequestsViewModel _vm;
        /// <summary>
        /// These views are public so an adapter can reach them, for example to attach a click
        /// handler to _txtCancel.
        /// </summary>
        public TextView _txtTransactionDate, _txtStatus, _txtCategory, _txtCreatedDate, _txtAppliedFor, _txtNotes, _txtMerchant, _txtCancel, _txtAmount, _txtSupporting;
        LinearLayout _llMain, _llAttachment;
        private Activity _activity;
        public ExpenseRequestViewHolder(View itemview, IMvxAndroidBindingContext context, ExpenseRequestsViewModel vm, Activity activity) : base(itemview, context)
        {
            _vm = vm;
            _activity = activity;
            _txtTransactionDate = itemview.FindViewById<TextView>(Resource.Id.txtTransactionDate);
            _txtStatus = itemview.FindViewById<TextView>(Resource.Id.txtStatus);
            _txtNotes = itemview.FindViewById<TextView>(Resource.Id.txtNotes);
            _txtMerchant = itemview.FindViewById<TextView>(Resource.Id.txtMerchant);
            _txtAmount = itemview.FindViewById<TextView>(Resource.Id.txtAmount);
            _txtCancel = itemview.FindViewById<TextView>(Resource.Id.txtCancel);
            _txtAppliedFor = itemview.FindViewById<TextView>(Resource.Id.txtAppliedFor);
            _txtCreatedDate = itemview.FindViewById<TextView>(Resource.Id.txtCreatedDate);
            _txtSupporting = itemview.FindViewById<TextView>(Resource.Id.txtSupporting);
            _llAttachment = itemview.FindViewById<LinearLayout>(Resource.Id.llAttachment);
        }

        public void ConfigureViewHolder(ExpenseRequestDto request)
        {
            // A null request leaves the row showing whatever was bound to it before.
            if (request == null)
                return;
            _txtTransactionDate.Text = MelneTixHelper.ToLocalDateTimeString(request.TransactionDate);
            _txtNotes.Text = request.Notes;
            _txtMerchant.Text = request.Merchant;
            // The rupee sign is put in front of the amount's default ToString text, which uses the
            // current culture and adds no thousands grouping.
            _txtAmount.Text = "₹" + request.Amount.ToString();
            _txtStatus.Text = request.Status.ToString();
            // The created date is turned to device local time and formatted as a two-digit day,
            // short month name, four-digit year and 12-hour time with the culture's AM/PM
            // designator.
            _txtCreatedDate.Text = request.CreatedDate.ToLocalTime().ToString("dd MMM yyyy, hh:mm tt");
            _txtAppliedFor.Text = request.TypeValue;
            SetStatusBackground(request.Status);

            // Any non-empty attachment URL shows the attachment panel; a null or empty one hides
            // it.
            _llAttachment.Visibility = string.IsNullOrEmpty(request.AttachmentUrl) ? ViewStates.Gone : ViewStates.Visible;
            // Only a pending request shows the cancel label.
            if (request.Status == ExpenseRequestStatus.Pending)
            {
                _txtCancel.Visibility = ViewStates.Visible;
            }
            else
            {
                _txtCancel.Visibility = ViewStates.Gone;
            }
        }

        public void SetStatusBackground(ExpenseRequestStatus status)
        {
            if (status == ExpenseRequestStatus.Approved)
            {
                _txtStatus.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.approved_color);
            }
            else if (status == ExpenseRequestStatus.Pending)
            {
                _txtStatus.BackgroundTintList = ContextCompat.GetColorStateList(_activity, Resource.Color.pending);
            }
            else if (status == ExpenseRequestStatus.Rejected)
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
