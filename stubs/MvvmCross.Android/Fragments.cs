// Stand-in for MvvmCross.Platforms.Android.Views.Fragments (not served here): fragments whose inflated layouts bind to their view models.
using Android.Views;
using AndroidX.Fragment.App;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Views.Fragments
{
    // The presenter gives it its view model before OnCreate; its bindings go with its view, and its view model hears ViewDestroy with it.
    public class MvxFragment : Fragment, IMvxAndroidView
    {
        public MvxFragment() => BindingContext = new MvxAndroidBindingContext(null, this);

        public IMvxAndroidBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            set => DataContext = value;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            BindingContext.ClearAllBindings();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel?.ViewDestroy(Activity?.IsFinishing ?? true);
        }
    }

    public class MvxFragment<TViewModel> : MvxFragment where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => base.ViewModel as TViewModel;
            set => base.ViewModel = value;
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    public static class MvxBindingContextOwnerExtensions
    {
        // Inflates the layout bound to the view's view model; the view is not attached to viewGroup (a fragment's host adds it to its container).
        public static View BindingInflate(this IMvxAndroidView view, int resourceId, ViewGroup viewGroup) => view.BindingContext.BindingInflate(resourceId, viewGroup, false);
    }
}
