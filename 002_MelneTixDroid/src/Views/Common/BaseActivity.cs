using System;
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
    /// on their first resume, and wires a section's tab buttons.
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

        /// <summary>
        /// Wires each tab button to show its tab, and shows the first tab on the first create only,
        /// as a re-created activity gets its tab back.
        /// </summary>
        protected void ShowTabs(Bundle bundle, params (int ButtonId, Action Show)[] tabs)
        {
            foreach (var tab in tabs)
            {
                FindViewById<View>(tab.ButtonId).Click += (s, e) => tab.Show();
            }
            if (bundle == null)
            {
                tabs[0].Show();
            }
        }
    }
}
