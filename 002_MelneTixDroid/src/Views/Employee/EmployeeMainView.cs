using Android.App;
using Android.OS;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// Employee home: the signed-in user, with profile and logout.
    /// </summary>
    [Activity(Label = "")]
    public class EmployeeMainView : BaseActivity<EmployeeMainViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.employee_main_view);
            GetRefs();
        }
    }
}
