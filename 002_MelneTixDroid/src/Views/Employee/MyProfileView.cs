using System.ComponentModel;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using MvvmCross.WeakSubscription;
using MelneTix.Core.ViewModels.Employee;
using MelneTix.Droid.Utilities;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Employee
{
    /// <summary>
    /// The signed-in user's profile: name, email, phone and picture.
    /// </summary>
    [Activity(Label = "")]
    public class MyProfileView : LoadOnceActivity<MyProfileViewModel>
    {
        ImageView _ivProfile;
        MvxNotifyPropertyChangedEventSubscription _token;

        public MyProfileView() : base(Resource.Layout.my_profile_view)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _ivProfile = FindViewById<ImageView>(Resource.Id.ivProfile);
            Helper.LoadImage(_ivProfile, ViewModel.ProfileImageUrl);
            // The token is kept in a field so that the weak subscription stays alive.
            _token = ViewModel.WeakSubscribe(ViewModelPropertyChanged);
        }

        /// <summary>
        /// A picked picture shows until it is saved; then the saved one is loaded from its URL.
        /// </summary>
        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MyProfileViewModel.Image) && ViewModel.Image?.Bytes != null)
            {
                _ivProfile.SetImageBitmap(BitmapFactory.DecodeByteArray(ViewModel.Image.Bytes, 0, ViewModel.Image.Bytes.Length));
            }
            else if (e.PropertyName == nameof(MyProfileViewModel.ProfileImageUrl))
            {
                Helper.LoadImage(_ivProfile, ViewModel.ProfileImageUrl);
            }
        }
    }
}
