/*
 * Shows the screen for adding images to a contract worker: a list of images, a large preview, and
 * a proceed button. OnCreate inflates the layout, looks up the views, sets up the toolbar and
 * list, wires the click handlers, and then subscribes weakly to the view model's property changes.
 * Later changes to Images refresh the list adapter, and changes to CurrentPreviewImage redraw the
 * preview. Tapping the preview plays the view model's video when it has a local file path.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using MvvmCross;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.WeakSubscription;
using MelneTix.Core.Home.Dto;
using MelneTix.Core.ViewModels.Contractor;
using MelneTix.Droid.Utilities;
using MelneTix.Droid.Views.Common;
using MelneTix.Droid.Views.Contractor.Adapters;
using File = Java.IO.File;

namespace MelneTix.Droid.Views.Contractor
{
    [Activity(Label = "")]
    public class AddContractWorkerImagesView : BaseActivity<AddContractWorkerImagesViewModel>
    {
        LinearLayout _llProceed;
        TextView _toolbarTitle;
        TextView _txtProceed;
        MvxRecyclerView _rvImages;
        ImageView _ivPerson;

        /// <summary>
        /// Holds the weak property-changed subscription from OnCreate so it stays alive with the
        /// activity.
        /// </summary>
        MvxNotifyPropertyChangedEventSubscription _token;

        /// <summary>
        /// The steps run in this order because FindViewById needs the content view to be set, and
        /// the setup methods use the fields that GetRefs fills. The subscription is made last, so
        /// handlers never run against views that have not been looked up.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.contract_worker_add_images_view);

            GetRefs();
            SetUpToolbar();
            SetUpRecyclerView();
            CreateUi();

            _token=ViewModel.WeakSubscribe(ViewModelPropertyChanged);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The flag is only cleared on the first resume; nothing else happens here.
            if (_isFirstLoad)
            {
                _isFirstLoad = false;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Calls the base lookup first, and then fills this activity's own view fields from the
        /// inflated layout.
        /// </summary>
        private void GetRefs()
        {
            base.GetRefs();
            _toolbarTitle = FindViewById<TextView>(Resource.Id.toolbarTitle);
            _llProceed = FindViewById<LinearLayout>(Resource.Id.llProceed);
            _rvImages = FindViewById<MvxRecyclerView>(Resource.Id.rvImages);
            _ivPerson = FindViewById<ImageView>(Resource.Id.ivPerson);
            _txtProceed = FindViewById<TextView>(Resource.Id.txtProceed);
        }

        /// <summary>
        /// Uses _toolbar as the support action bar and sets the localized title, so GetRefs must
        /// have run first.
        /// </summary>
        void SetUpToolbar()
        {
            SetSupportActionBar(_toolbar);
            _toolbarTitle.Text = ViewModel.TextSource.GetText("msgAddNewProfile");
        }

        /// <summary>
        /// The adapter gets the binding context, the view model and this activity. The list is set
        /// up only if the layout contains rvImages.
        /// </summary>
        void SetUpRecyclerView()
        {
            if (_rvImages != null)
            {
                _rvImages.HasFixedSize = true;
                var mLayoutManager = new LinearLayoutManager(this);
                _rvImages.SetLayoutManager(mLayoutManager);
                _rvImages.Adapter = new AddContractWorkerImagesAdapter(BindingContext, ViewModel, this);
                _rvImages.SetItemAnimator(new DefaultItemAnimator());
            }
        }

        void CreateUi()
        {
            // Proceed only runs the view model command, with no argument.
            _llProceed.Click += (sender, e) =>
            {
                ViewModel.ProceedCommand.Execute(null);
            };

            _ivPerson.Click += (sender, e) =>
            {
                // A missing video or an empty path makes the tap do nothing.
                if (ViewModel.Video == null || string.IsNullOrEmpty(ViewModel.Video.LocalFilePath))
                    return;

                var filePath = ViewModel.Video.LocalFilePath;
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(filePath));
                // SetDataAndType sets the same URI again together with the "video/mp4" type, so a
                // video player can be chosen to open the file.
                intent.SetDataAndType(Android.Net.Uri.Parse(filePath), "video/mp4");
                StartActivity(intent);

            };

            // Shows the add-image placeholder until the view model publishes a preview.
            _ivPerson.SetImageResource(Resource.Drawable.add_image);
            _txtProceed.Text = ViewModel.TextSource.GetText("msgProceed");
        }

        /// <summary>
        /// Runs for every property change on the view model, but only two property names are acted
        /// on.
        /// </summary>
        private void ViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(AddContractWorkerImagesViewModel.Images))
            {
                // A null or empty Images list does not notify the adapter.
                if ( ViewModel.Images != null && ViewModel.Images.Count > 0)
                    ((MvxRecyclerAdapter)_rvImages.Adapter).NotifyDataSetChanged();
            }

            if(e.PropertyName == nameof(AddContractWorkerImagesViewModel.CurrentPreviewImage))
            {
                var currentImageDto = ViewModel.CurrentPreviewImage;
                // A missing preview, or one with no bytes, returns the view to the add-image
                // placeholder.
                if (currentImageDto == null || currentImageDto.Bytes == null)
                {
                    _ivPerson.SetImageResource(Resource.Drawable.add_image);
                }
                else
                {
                    Android.Graphics.BitmapFactory.Options options = new Android.Graphics.BitmapFactory.Options();
                    // A sample size of 2 decodes at half the width and height, so a quarter of the
                    // pixels: 4000x3000 bytes become a 2000x1500 bitmap.
                    options.InSampleSize = 2;
                    Bitmap bitmap = BitmapFactory.DecodeByteArray(currentImageDto.Bytes, 0, currentImageDto.Bytes.Length, options);
                    _ivPerson.SetImageBitmap(bitmap);
                }
            }
        }
    }
}
