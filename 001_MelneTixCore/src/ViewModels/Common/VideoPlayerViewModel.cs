/*
 * Receives navigation parameters as a string-keyed dictionary and publishes the entry under
 * "videoUrl" as VideoUrl, which a bound view reads.
 */
using System.Collections.Generic;
using MvvmCross.Commands;
using Calnetro.Core.CommonBusiness;
using Calnetro.Core.Core;
using Calnetro.Core.ExceptionHandling;

namespace MelneTix.Core.ViewModels.Common
{
    public class VideoPlayerViewModel : BaseViewModel<Dictionary<string, object>>
    {
        #region PropertyChanged

        #region Member Variable

        private string _videoUrl;

        #endregion

        #region Public Methods

        protected override void PrepareImpl(Dictionary<string, object> parameters)
        {
            object videoUrl;
            // Null parameters leave VideoUrl as it was. An absent "videoUrl" key does the same,
            // since only a found value is assigned.
            if (parameters == null) return;

            if (parameters.TryGetValue("videoUrl", out videoUrl))
            {
                // The stored object is converted with ToString, so a non-string value is also
                // accepted. The property setter raises the change notification.
                VideoUrl = videoUrl.ToString();
            }
        }
        #endregion

        #region Properties

        public string VideoUrl
        {
            get { return _videoUrl; }
            set
            {
                _videoUrl = value;
                RaisePropertyChanged(() => VideoUrl);
            }
        }
        #endregion
        #endregion
    }
}
