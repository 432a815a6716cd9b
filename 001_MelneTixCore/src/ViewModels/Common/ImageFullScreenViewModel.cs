/*
 * View model for a full-screen picture, taking it from the navigation dictionary as raw bytes
 * under "bytes" or as a URL under "imageUrl", and exposing both as bindable properties.
 */
using System.Collections.Generic;
using MvvmCross.ViewModels;

namespace MelneTix.Core.ViewModels.Common
{
    public class ImageFullScreenViewModel : BaseViewModel<Dictionary<string, object>>
    {
        public ImageFullScreenViewModel()
        {
        }

        /// <summary>
        /// Either key may be missing and both may be set; a "bytes" value that is not a byte array
        /// throws InvalidCastException here, and a null "imageUrl" value throws on ToString.
        /// </summary>
        protected override void PrepareImpl(Dictionary<string, object> parameters)
        {
            if (parameters != null)
            {
                if (parameters.TryGetValue("bytes", out object picBytes))
                {
                    PictureBytes = (byte[])picBytes;
                }

                if (parameters.TryGetValue("imageUrl", out object imageUrl))
                {
                    PictureUrl = imageUrl.ToString();

                }

            }

        }

        private byte[] _pictureBytes;
        public byte[] PictureBytes
        {
            get { return _pictureBytes; }
            set
            {
                _pictureBytes = value;
                RaisePropertyChanged(() => PictureBytes);
            }
        }

        private string _pictureUrl;
        public string PictureUrl
        {
            get { return _pictureUrl; }
            set
            {
                _pictureUrl = value;
                RaisePropertyChanged(() => PictureUrl);
            }
        }
    }
}
