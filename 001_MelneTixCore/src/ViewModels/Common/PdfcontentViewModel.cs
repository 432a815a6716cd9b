/*
 * Takes navigation parameters as a string-keyed dictionary and exposes the value stored under
 * "pdfUrl" as the bindable Url string.
 */
using System.Collections.Generic;
using MvvmCross.Commands;
using Calnetro.Core.CommonBusiness;
using Calnetro.Core.Core;
using Calnetro.Core.ExceptionHandling;

namespace MelneTix.Core.ViewModels.Common
{
    public class PdfContentViewModel : BaseViewModel<Dictionary<string, object>>
    {
        #region PropertyChanged

        #region Member Variable

        private string _url;

        #endregion

        #region Public Methods

        protected override void PrepareImpl(Dictionary<string, object> parameters)
        {
            object pdfUrl;
            // A null dictionary leaves Url unchanged instead of throwing, and so does a missing
            // key.
            if (parameters == null) return;

            if (parameters.TryGetValue("pdfUrl", out pdfUrl))
            {
                // Any value type is accepted and turned into text with ToString. Setting Url
                // raises its property change.
                Url = pdfUrl.ToString();
            }
        }
        #endregion

        #region Properties

        public string Url
        {
            get { return _url; }
            set
            {
                _url = value;
                RaisePropertyChanged(() => Url);
            }
        }
        #endregion
        #endregion
    }
}
