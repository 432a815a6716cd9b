/*
 * Reads the "youtubeId" entry from a string-keyed navigation dictionary and exposes it as the
 * bindable YoutubeId string.
 */
using System.Collections.Generic;
using MvvmCross.Commands;
using Calnetro.Core.CommonBusiness;
using Calnetro.Core.Core;
using Calnetro.Core.ExceptionHandling;

namespace MelneTix.Core.ViewModels.Common
{
    public class YoutubePlayerViewModel : BaseViewModel<Dictionary<string, object>>
    {
        #region PropertyChanged

        #region Member Variable

        private string _youtubeId;

        #endregion

        #region Public Methods

        protected override void PrepareImpl(Dictionary<string, object> parameters)
        {
            object youtubeId;
            // A null dictionary returns early, and a missing "youtubeId" key also leaves YoutubeId
            // unchanged.
            if (parameters == null) return;

            if (parameters.TryGetValue("youtubeId", out youtubeId))
            {
                // Whatever object was stored becomes text through ToString. Assigning through the
                // property notifies any binding of the new id.
                YoutubeId = youtubeId.ToString();
            }
        }
        #endregion

        #region Properties

        public string YoutubeId
        {
            get { return _youtubeId; }
            set
            {
                _youtubeId = value;
                RaisePropertyChanged(() => YoutubeId);
            }
        }
        #endregion
        #endregion
    }
}
