/*
 * Turns the view model's notifications into NotificationViewHolder rows, filling each on bind and
 * running the view model's LoadCommand whenever the last row is bound.
 */
using Android.App;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MelneTix.Core.Notification.Contract.Dto;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Employee.ViewHolders;
using Android.Content;
using Android.Graphics;
using AndroidX.CardView.Widget;

namespace MelneTix.Droid.Views.Employee.Adapters
{
    public class NotificationAdapter : MvxRecyclerAdapter
    {
        Activity _activity;
        NotificationViewModel _vm; 
        public NotificationAdapter(IMvxAndroidBindingContext bindingcontext, NotificationViewModel vm) : base(bindingcontext)
        {
            _vm = vm;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            // Unlike the request adapters, this one attaches no click handler; the holder gets
            // only the inflated view and the binding context.
            return new NotificationViewHolder(InflateViewForHolder(parent, viewType, bindingContext), bindingContext);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);
            var notificationHolder = holder as NotificationViewHolder;
            var notification = (NotificationDto)GetItem(position);
            notificationHolder.DataContext = notification;
            notificationHolder.ConfigureViewHolder(notification);

            // The check uses Notifications.Count, so it matches the last row only while that list
            // is as long as the adapter's items; with 10 notifications, binding position 9 runs
            // LoadCommand.
            if (_vm != null && _vm.Notifications.Count - 1 == position)
            {
                _vm.LoadCommand.Execute(null);
            }
        }
    }
}
