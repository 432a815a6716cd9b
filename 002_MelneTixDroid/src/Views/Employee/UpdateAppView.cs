using Android.App;
using Android.OS;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// Tells that a newer version exists and opens the store page for it.
    /// </summary>
    [Activity(Label = "")]
    public class UpdateAppView : BaseActivity<UpdateAppViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.update_app_view);
        }
    }
}
