using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using MvvmCross.Platforms.Android.Views.AppCompat;
using MvvmCross.ViewModels;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Utilities;
using Plugin.CurrentActivity;

namespace MelneTix.Droid.Views.Common
{
    /// <summary>
    /// Base of the app's activities: holds the toolbar and a first-load flag that subclasses clear
    /// on their first resume.
    /// </summary>
    public class BaseActivity<TViewModel> : MvxAppCompatActivity<TViewModel> where TViewModel : class, IMvxViewModel
    {
        protected Toolbar _toolbar;
        protected bool _isFirstLoad = true;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            CrossCurrentActivity.Current.Activity = this;
        }

        protected override void OnResume()
        {
            base.OnResume();
            CrossCurrentActivity.Current.Activity = this;
            // A busy overlay still running for this screen's work is shown again on return.
            Helper.Progress?.RestoreDialog();
        }

        /// <summary>
        /// Finds the toolbar of the layout, when it has one, and makes it the action bar; the
        /// employee's screens below the home show its home button.
        /// </summary>
        protected virtual void GetRefs()
        {
            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            if (_toolbar != null)
            {
                SetSupportActionBar(_toolbar);
                // A layout with a toolbar of its own, not the shared one, has no home button.
                var home = typeof(EmployeeMainViewModel);
                var belowHome = typeof(TViewModel) != home && typeof(TViewModel).Namespace.StartsWith(home.Namespace);
                if (_toolbar.FindViewById(Resource.Id.btnHome) is View button)
                {
                    button.Visibility = belowHome ? ViewStates.Visible : ViewStates.Gone;
                }
            }
        }
    }
}
