/*
 * View model for a single image that takes its URL from the "imageUrl" navigation parameter and
 * exposes it as a bindable property.
 */
using System.Collections.Generic;
using MvvmCross.ViewModels;

namespace MelneTix.Core.ViewModels.Common
{
    public class ImageViewModel : BaseViewModel<Dictionary<string, object>>
    {
        protected override void PrepareImpl(Dictionary<string, object> parameters)
        {
            // With no parameters or no such key, ImageUrl stays null; any other value is stored as
            // its ToString text.
            if (parameters != null && parameters.TryGetValue("imageUrl", out object imageUrl))
            {
                ImageUrl = imageUrl.ToString();
            }
        }

        private string _imageUrl;
        public string ImageUrl
        {
            get
            {
                return _imageUrl;
            }
            set
            {
                _imageUrl = value;
                RaisePropertyChanged(() => ImageUrl);
            }
        }
        public ImageViewModel()
        {
            
        }


    }
}
