using Android.App;
using MelneTix.Core.ViewModels.Login;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Login
{
    /// <summary>
    /// Password change of a signed-in user: current, new and confirmed password.
    /// </summary>
    [Activity(Label = "")]
    public class UpdatePasswordView : LoadOnceActivity<UpdatePasswordViewModel>
    {
        public UpdatePasswordView() : base(Resource.Layout.update_password_view)
        {
        }
    }
}
