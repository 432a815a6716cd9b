using Android.OS;
using Android.Views;
using MelneTix.Core.ViewModels.Common;
using MelneTix.Core.ViewModels.Employee;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;

namespace MelneTix.Droid.Views.Common
{
    /// <summary>
    /// The side menu inside the employee home: one row per navigation option.
    /// </summary>
    [MvxFragmentPresentation(typeof(EmployeeMainViewModel), Resource.Id.navigationFrame)]
    public class NavigationListView : MvxFragment<NavigationListViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.navigation_list_view, null);
        }
    }
}
