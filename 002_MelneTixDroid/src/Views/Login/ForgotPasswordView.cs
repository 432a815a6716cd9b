using Android.App;
using Android.OS;
using MelneTix.Core.ViewModels.Login;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Login
{
    /// <summary>
    /// Asks for the email address to send a password-reset link to; the view model closes it once
    /// the confirmation is dismissed.
    /// </summary>
    [Activity(Label = "")]
    public class ForgotPasswordView : BaseActivity<ForgotPasswordViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.forgot_password_view);
            GetRefs();
        }
    }
}
