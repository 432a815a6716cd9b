using System;
using System.Windows.Input;
using Android.OS;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;

namespace MelneTix.Droid.Views.Common
{
    /// <summary>
    /// A tab that shows its layout and runs its view model's load command, when it has one, once,
    /// on its first resume, with the given parameter.
    /// </summary>
    public class LoadOnceFragment<TViewModel> : MvxFragment<TViewModel> where TViewModel : class, IMvxViewModel
    {
        readonly int _layoutId;
        readonly Func<TViewModel, ICommand> _load;
        readonly object _parameter;
        bool _isFirstLoad = true;

        protected LoadOnceFragment(int layoutId, Func<TViewModel, ICommand> load = null, object parameter = null)
        {
            _layoutId = layoutId;
            _load = load;
            _parameter = parameter;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(_layoutId, null);
        }

        public override void OnResume()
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
