using Android.OS;
using Android.Views;
using MelneTix.Core.ViewModels.Employee;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// The dashboard inside the employee home. It loads on its first resume and is visible to its
    /// view model (which runs the worked-time counter) only while resumed.
    /// </summary>
    [MvxFragmentPresentation(typeof(EmployeeMainViewModel), Resource.Id.homeFrame)]
    public class HomeView : MvxFragment<HomeViewModel>
    {
        bool _isFirstLoad = true;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.home_view, null);
        }

        public override void OnResume()
        {
            base.OnResume();
            ViewModel.IsVisible = true;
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
