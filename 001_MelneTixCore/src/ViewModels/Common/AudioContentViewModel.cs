/*
 * Exposes one bindable audio address taken from navigation parameters: PrepareImpl copies the
 * "audioUrl" entry into AudioUrl, and the setter raises a change notification so a bound view
 * picks up the new value.
 */
using System.Collections.Generic;
using MelneTix.Core.ViewModels.Common;

namespace MelneTix.Core.ViewModels.Common
{
    public class AudioContentViewModel : BaseViewModel<Dictionary<string, object>>
    {
        #region Contructors

        public AudioContentViewModel() : base()
        {

        }
        #endregion
        #region Overrides

        protected override void PrepareImpl(Dictionary<string, object> parameters)
        {
            if (parameters != null)
            {
              // When the key is absent, AudioUrl keeps whatever value it already had; a present
              // entry is turned into text with ToString.
              if (parameters.TryGetValue("audioUrl", out object obAudioUrl))
                {
                    AudioUrl = obAudioUrl.ToString();
                }

            }
        }

        #endregion

        #region Properties

        private string _audioUrl;
        public string AudioUrl
        {
            get
            {
                return _audioUrl;
            }
            set
            {
                _audioUrl = value;
                RaisePropertyChanged(() => AudioUrl);
            }
        }

        #endregion
    }
}
