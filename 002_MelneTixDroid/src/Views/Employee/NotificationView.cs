using Android.App;
using Android.OS;
using MvvmCross.DroidX.RecyclerView;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;
using MelneTix.Droid.Views.Employee.Adapters;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// The signed-in user's notifications, newest first; the next page loads when the last row shows.
    /// </summary>
    [Activity(Label = "")]
    public class NotificationView : LoadOnceActivity<NotificationViewModel>
    {
        public NotificationView() : base(Resource.Layout.notification_view, vm => vm.LoadCommand, true)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            FindViewById<MvxRecyclerView>(Resource.Id.rvNotifications).Adapter = new NotificationAdapter(BindingContext, ViewModel);
        }
    }
}
