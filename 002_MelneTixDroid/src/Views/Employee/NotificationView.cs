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
    public class NotificationView : BaseActivity<NotificationViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.notification_view);
            GetRefs();
            FindViewById<MvxRecyclerView>(Resource.Id.rvNotifications).Adapter = new NotificationAdapter(BindingContext, ViewModel);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The first page is loaded once, when the screen first shows.
            if (_isFirstLoad)
            {
                _isFirstLoad = false;
                ViewModel.LoadCommand.Execute(true);
            }
        }
    }
}
