using Android.OS;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;

namespace MelneTix.Droid.Views.Common
{
    /// <summary>
    /// A tab of a section's host screen: its layout is bound to its view model, which loads on the
    /// tab's first resume.
    /// </summary>
    public abstract class TabFragment<TViewModel> : MvxFragment<TViewModel> where TViewModel : class, IMvxViewModel
    {
        bool _isFirstLoad = true;

        protected abstract int LayoutId { get; }

        protected abstract void Load();

        /// <summary>
        /// Where a tab gives its list the first commit's adapter.
        /// </summary>
        protected virtual void GetRefs(View view)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(LayoutId, null);
            GetRefs(view);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            if (_isFirstLoad)
            {
                _isFirstLoad = false;
                Load();
            }
        }
    }
}
