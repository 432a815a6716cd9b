using Android.App;
using Android.OS;
using MelneTix.Core.ViewModels.Login;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Login
{
    /// <summary>
    /// The forced first password change: new password and its confirmation.
    /// </summary>
    [Activity(Label = "")]
    public class ChangePasswordView : BaseActivity<ChangePasswordViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.change_password_view);
            GetRefs();
        }
    }
}
