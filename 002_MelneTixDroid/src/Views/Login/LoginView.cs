using Android.App;
using Android.OS;
using Calnetro.Core.Localization;
using MvvmCross.Commands;
using MvvmCross.DroidX.RecyclerView;
using MelneTix.Core.ViewModels.Login;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Login
{
    /// <summary>
    /// Sign-in screen; the fields and buttons are bound in its layout.
    /// </summary>
    [Activity(Label = "")]
    public class LoginView : BaseActivity<LoginViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.login_view);
            // Tapping a language makes it the view model's language, which reloads the texts.
            FindViewById<MvxRecyclerView>(Resource.Id.rvLanguages).ItemClick = new MvxCommand<Language>(language => ViewModel.Language = language);
        }
    }
}
