using Android.App;
using Android.OS;
using MelneTix.Core.ViewModels.Common;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// Employee home: hosts the dashboard (HomeView) and the side menu (NavigationListView) as
    /// fragments, and checks the app version once per process.
    /// </summary>
    [Activity(Label = "")]
    public class EmployeeMainView : BaseActivity<EmployeeMainViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.employee_main_view);
            GetRefs();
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
    }
}
