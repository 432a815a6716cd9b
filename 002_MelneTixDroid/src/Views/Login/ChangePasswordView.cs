using Android.App;
using MelneTix.Core.ViewModels.Login;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Login
{
    /// <summary>
    /// The forced first password change: new password and its confirmation.
    /// </summary>
    [Activity(Label = "")]
    public class ChangePasswordView : LoadOnceActivity<ChangePasswordViewModel>
    {
        public ChangePasswordView() : base(Resource.Layout.change_password_view)
        {
        }
    }
}
