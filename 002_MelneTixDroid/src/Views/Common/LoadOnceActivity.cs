using System;
using System.Windows.Input;
using Android.OS;
using MvvmCross.ViewModels;

namespace MelneTix.Droid.Views.Common
{
    /// <summary>
    /// A screen that shows its layout and runs its view model's load command, when it has one, once,
    /// on its first resume, with the given parameter.
    /// </summary>
    public class LoadOnceActivity<TViewModel> : BaseActivity<TViewModel> where TViewModel : class, IMvxViewModel
    {
        readonly int _layoutId;
        readonly Func<TViewModel, ICommand> _load;
        readonly object _parameter;

        protected LoadOnceActivity(int layoutId, Func<TViewModel, ICommand> load = null, object parameter = null)
        {
            _layoutId = layoutId;
            _load = load;
            _parameter = parameter;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(_layoutId);
            GetRefs();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_isFirstLoad)
            {
                _isFirstLoad = false;
                _load?.Invoke(ViewModel).Execute(_parameter);
            }
        }
    }
}
