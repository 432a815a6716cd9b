using System.ComponentModel;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using MvvmCross.WeakSubscription;
using MelneTix.Core.ViewModels.Login;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Login
{
    /// <summary>
    /// Face registration by photo or video; the accepted face is previewed and opens full screen
    /// when tapped.
    /// </summary>
    [Activity(Label = "")]
    public class AddUserFaceView : LoadOnceActivity<AddUserFaceViewModel>
    {
        ImageView _ivFace;
        MvxNotifyPropertyChangedEventSubscription _token;

        public AddUserFaceView() : base(Resource.Layout.add_user_face_view)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _ivFace = FindViewById<ImageView>(Resource.Id.ivFace);
            // The token is kept in a field so that the weak subscription stays alive.
            _token = ViewModel.WeakSubscribe(ViewModelPropertyChanged);
        }

        /// <summary>
        /// Back goes through the view model: to login, or for HR to a confirmation.
        /// </summary>
        public override void OnBackPressed()
        {
            ViewModel.BackCommand.Execute(null);
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(AddUserFaceViewModel.CurrentPreviewImage))
            {
                return;
            }
            var image = ViewModel.CurrentPreviewImage;
            // With no preview or no bytes, the placeholder is shown again.
            if (image?.Bytes == null)
            {
                _ivFace.SetImageResource(Resource.Drawable.add_image);
            }
            else
            {
                _ivFace.SetImageBitmap(BitmapFactory.DecodeByteArray(image.Bytes, 0, image.Bytes.Length, new BitmapFactory.Options { InSampleSize = 2 }));
            }
        }
    }
}
