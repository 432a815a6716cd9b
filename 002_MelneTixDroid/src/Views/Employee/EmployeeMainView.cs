using System.ComponentModel;
using Android.App;
using Android.OS;
using Android.Widget;
using MvvmCross.WeakSubscription;
using MelneTix.Core.ViewModels.Common;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Utilities;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// Employee home: hosts the dashboard (HomeView) and the side menu (NavigationListView) as
    /// fragments, shows the user's picture, and checks the app version once per process.
    /// </summary>
    [Activity(Label = "")]
    public class EmployeeMainView : LoadOnceActivity<EmployeeMainViewModel>
    {
        ImageView _ivProfile;
        MvxNotifyPropertyChangedEventSubscription _token;

        public EmployeeMainView() : base(Resource.Layout.employee_main_view)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _ivProfile = FindViewById<ImageView>(Resource.Id.ivProfile);
            Helper.LoadImage(_ivProfile, ViewModel.CurrentUser?.ProfileImageUrl);
            // CurrentUser is raised again when the profile picture changes; the token is kept in a
            // field so that the weak subscription stays alive.
            _token = ViewModel.WeakSubscribe(ViewModelPropertyChanged);
            // A re-created activity gets its fragments back, so they are shown only on the first create.
            if (bundle == null)
            {
                ViewModel.NavigationService.Navigate<HomeViewModel>();
                ViewModel.NavigationService.Navigate<NavigationListViewModel>();
            }
            if (BaseViewModel.CheckAppVersion)
            {
                ViewModel.CheckAppVersionCommand.Execute(null);
            }
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(EmployeeMainViewModel.CurrentUser))
            {
                Helper.LoadImage(_ivProfile, ViewModel.CurrentUser?.ProfileImageUrl);
            }
        }
    }
}
