using Android.App;
using MelneTix.Core.ViewModels.Login;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Login
{
    /// <summary>
    /// Asks for the email address to send a password-reset link to; the view model closes it once
    /// the confirmation is dismissed.
    /// </summary>
    [Activity(Label = "")]
    public class ForgotPasswordView : LoadOnceActivity<ForgotPasswordViewModel>
    {
        public ForgotPasswordView() : base(Resource.Layout.forgot_password_view)
        {
        }
    }
}
