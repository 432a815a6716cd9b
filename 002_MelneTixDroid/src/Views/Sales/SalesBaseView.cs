using System;
using System.Windows.Input;
using Android.OS;
using MvvmCross.ViewModels;
using MelneTix.Droid.Views.Common;

namespace MelneTix.Droid.Views.Sales
{
    /// <summary>
    /// A sales screen: its layout, and the view model's load command, when it has one, run on the
    /// first resume.
    /// </summary>
    public class SalesBaseView<TViewModel> : BaseActivity<TViewModel> where TViewModel : class, IMvxViewModel
    {
        readonly int _layout;
        readonly Func<TViewModel, ICommand> _load;

        public SalesBaseView(int layout, Func<TViewModel, ICommand> load = null)
        {
            _layout = layout;
            _load = load;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(_layout);
            GetRefs();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_isFirstLoad)
            {
                _isFirstLoad = false;
                _load?.Invoke(ViewModel).Execute(null);
            }
        }
    }
}
