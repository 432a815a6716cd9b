using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MelneTix.Core.Home.Dto;
using MelneTix.Core.ViewModels.Contractor;

namespace MelneTix.Droid.Views.Contractor.Adapters
{
    /// <summary>
    /// Recycler adapter over the view model's Images; tapping a row makes that image the preview.
    /// </summary>
    public class AddContractWorkerImagesAdapter : MvxRecyclerAdapter
    {
        AddContractWorkerImagesViewModel _vm;

        public AddContractWorkerImagesAdapter(IMvxAndroidBindingContext bindingcontext, AddContractWorkerImagesViewModel vm, Activity activity) : base(bindingcontext)
        {
            _vm = vm;
        }

        // The list is read from the view model each time, so a replaced Images list shows after
        // NotifyDataSetChanged.
        public override int ItemCount => _vm.Images?.Count ?? 0;

        public override object GetItem(int viewPosition)
        {
            return _vm.Images[viewPosition];
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            var viewHolder = new AddContractWorkerImageViewHolder(InflateViewForHolder(parent, viewType, bindingContext), bindingContext);

            // The position is read at tap time, so a recycled row previews the image it shows now.
            viewHolder.ItemView.Click += (s, e) =>
            {
                // A row being removed or rebound has no position, and its tap does nothing.
                if (viewHolder.AdapterPosition != RecyclerView.NoPosition)
                {
                    _vm.PreviewImageCommand.Execute(_vm.Images[viewHolder.AdapterPosition]);
                }
            };
            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);
            var imageViewHolder = holder as AddContractWorkerImageViewHolder;
            var image = (ImageDto)GetItem(position);
            imageViewHolder.ConfigureViewHolder(image);
        }
    }

    public class AddContractWorkerImageViewHolder : MvxRecyclerViewHolder
    {
        ImageView _ivImage;

        public AddContractWorkerImageViewHolder(View itemview, IMvxAndroidBindingContext context) : base(itemview, context)
        {
            _ivImage = itemview.FindViewById<ImageView>(Resource.Id.ivImage);
        }

        /// <summary>
        /// An image without bytes shows the add-image placeholder.
        /// </summary>
        public void ConfigureViewHolder(ImageDto image)
        {
            if (image == null || image.Bytes == null)
            {
                _ivImage.SetImageResource(Resource.Drawable.add_image);
                return;
            }
            // A sample size of 2 decodes at half width and half height, as the preview does.
            var options = new BitmapFactory.Options { InSampleSize = 2 };
            _ivImage.SetImageBitmap(BitmapFactory.DecodeByteArray(image.Bytes, 0, image.Bytes.Length, options));
        }
    }
}
