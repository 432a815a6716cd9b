using Android.App;
using Android.OS;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// Leaves section, from which a leave request is applied for.
    /// </summary>
    [Activity(Label = "")]
    public class LeavesMainView : BaseActivity<LeavesMainViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.leaves_main_view);
            GetRefs();
        }
    }
}
