using Android.App;
using Android.OS;
using MelneTix.Core.ViewModels.Login;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Login
{
    /// <summary>
    /// Password change of a signed-in user: current, new and confirmed password.
    /// </summary>
    [Activity(Label = "")]
    public class UpdatePasswordView : BaseActivity<UpdatePasswordViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.update_password_view);
            GetRefs();
        }
    }
}
