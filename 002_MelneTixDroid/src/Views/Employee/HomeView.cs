using System.ComponentModel;
using Android.OS;
using Android.Views;
using Android.Widget;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Controls.Common;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.WeakSubscription;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// The dashboard inside the employee home. It loads on its first resume and is visible to its
    /// view model (which runs the worked-time counter) only while resumed. The module grid is built
    /// from the loaded module permissions, and the team badge is asked for on every resume.
    /// </summary>
    [MvxFragmentPresentation(typeof(EmployeeMainViewModel), Resource.Id.homeFrame)]
    public class HomeView : MvxFragment<HomeViewModel>
    {
        bool _isFirstLoad = true;
        FrameLayout _flModules;
        HomeModuleButtonsControl _modules;
        MvxNotifyPropertyChangedEventSubscription _token;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.home_view, null);
            _flModules = view.FindViewById<FrameLayout>(Resource.Id.flModules);
            // The token is kept in a field so that the weak subscription stays alive.
            _token = ViewModel.WeakSubscribe(ViewModelPropertyChanged);
            return view;
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(HomeViewModel.ModulePermissions))
            {
                _flModules.RemoveAllViews();
                _modules = new HomeModuleButtonsControl(Activity, ViewModel.ModulePermissions, ViewModel);
                _flModules.AddView(_modules);
            }
            // Only a manager's grid has the team button and its badge.
            if (_modules?.TeamButtonCount != null && (e.PropertyName == nameof(HomeViewModel.ModulePermissions) || e.PropertyName == nameof(HomeViewModel.RequestCount)))
            {
                _modules.TeamButtonCount.Text = ViewModel.RequestCount.ToString();
                _modules.TeamButtonCount.Visibility = ViewModel.RequestCount == 0 ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            ViewModel.IsVisible = true;
            ViewModel.GetRequestCommand.Execute(null);
            if (_isFirstLoad)
            {
                _isFirstLoad = false;
                ViewModel.LoadCommand.Execute(false);
            }
        }

        public override void OnPause()
        {
            base.OnPause();
            ViewModel.IsVisible = false;
        }
    }
}
