using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MelneTix.Core.Notification.Contract.Dto;

namespace MelneTix.Droid.Views.Employee.ViewHolders
{
    /// <summary>
    /// Row view for one notification: title, message and time, with unseen rows highlighted.
    /// </summary>
    public class NotificationViewHolder : MvxRecyclerViewHolder
    {
        public TextView _txtTitle, _txtDescription, _txtCreatedDate;
        LinearLayout _llMain;

        public NotificationViewHolder(View itemview, IMvxAndroidBindingContext context) : base(itemview, context)
        {
            _llMain = itemview.FindViewById<LinearLayout>(Resource.Id.llMain);
            _txtTitle = itemview.FindViewById<TextView>(Resource.Id.txtTitle);
            _txtDescription = itemview.FindViewById<TextView>(Resource.Id.txtDescription);
            _txtCreatedDate = itemview.FindViewById<TextView>(Resource.Id.txtCreatedDate);
        }

        /// <summary>
        /// A null notification leaves the row as it was last bound.
        /// </summary>
        public void ConfigureViewHolder(NotificationDto notification)
        {
            if (notification == null)
                return;
            _txtTitle.Text = notification.Title;
            _txtDescription.Text = notification.Message;
            _txtCreatedDate.Text = notification.CreatedDate.ToLocalTime().ToString("dd MMM yyyy, hh:mm tt");
            // Both states are set on every bind, because rows are recycled.
            var color = notification.Status == NotificationStatus.UnSeen ? Resource.Color.material_yellow_50 : Resource.Color.material_natural_gray_100;
            _llMain.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(ItemView.Context, color)));
        }
    }
}
