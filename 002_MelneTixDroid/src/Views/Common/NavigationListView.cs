using MelneTix.Core.ViewModels.Common;
using MelneTix.Core.ViewModels.Employee;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace MelneTix.Droid.Views.Common
{
    /// <summary>
    /// The side menu inside the employee home: one row per navigation option.
    /// </summary>
    [MvxFragmentPresentation(typeof(EmployeeMainViewModel), Resource.Id.navigationFrame)]
    public class NavigationListView : LoadOnceFragment<NavigationListViewModel>
    {
        public NavigationListView() : base(Resource.Layout.navigation_list_view)
        {
        }
    }
}
