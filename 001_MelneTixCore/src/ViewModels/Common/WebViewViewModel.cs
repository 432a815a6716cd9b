/*
 * Holds the URL a web view shows. Init copies its argument into Url, whose setter raises a
 * property change so that a bound view picks up the value.
 */
using MvvmCross.Commands;
using Calnetro.Core.CommonBusiness;
using Calnetro.Core.Core;
using Calnetro.Core.ExceptionHandling;

namespace MelneTix.Core.ViewModels.Common
{
    public class WebViewViewModel : BaseViewModel
    {
        #region PropertyChanged

        #region Member Variable

        private string _url;

        #endregion

        #region Public Methods

        public void Init(string url)
        {
            Url = url;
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
