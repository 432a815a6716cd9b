using Android.App;
using Android.OS;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// The signed-in user's profile: name, email, phone and picture.
    /// </summary>
    [Activity(Label = "")]
    public class MyProfileView : BaseActivity<MyProfileViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.my_profile_view);
            GetRefs();
        }
    }
}
