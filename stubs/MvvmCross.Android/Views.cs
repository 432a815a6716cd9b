// Stand-in for MvvmCross.Platforms.Android.Views (not served here): activities that get their view model on create and bind their layouts to it.
using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Views
{
    public interface IMvxAndroidView : IMvxLayoutInflaterHolder
    {
        IMvxViewModel ViewModel { get; set; }
        IMvxAndroidBindingContext BindingContext { get; }
    }

    internal static class MvxActivityViews
    {
        // Runs the setup if needed, then gives the activity the view model its request carried, or a new one of the view's type.
        public static void Create(Activity activity, IMvxAndroidView view)
        {
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(activity).EnsureInitialized();
            if (view.ViewModel != null)
            {
                return;
            }
            var request = MvxAndroidViewPresenter.TakeRequest(activity.Intent);
            var viewModel = request?.ViewModelInstance;
            var type = request?.ViewModelType ?? MvxViewLookup.ViewModelTypeOf(activity.GetType());
            if (viewModel == null && type != null && !type.IsAbstract && !type.IsInterface)
            {
                viewModel = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(type);
                viewModel.Prepare();
                viewModel.Initialize().ContinueWith(t => Console.Error.WriteLine(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
            }
            view.ViewModel = viewModel;
        }

        public static void Destroy(Activity activity, IMvxAndroidView view)
        {
            view.ViewModel?.ViewDestroy(activity.IsFinishing);
            view.BindingContext.ClearAllBindings();
        }
    }

    public class MvxActivity : Activity, IMvxAndroidView
    {
        public MvxActivity() => BindingContext = new MvxAndroidBindingContext(this, this);

        public IMvxAndroidBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            // This stub only sets the binding context; MvvmCross's activity also calls its
            // OnViewModelSet hook after a view model is set.
            set => DataContext = value;
        }

        public override void SetContentView(int layoutResId) => SetContentView(BindingContext.BindingInflate(layoutResId, null));

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            MvxActivityViews.Create(this, this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            MvxActivityViews.Destroy(this, this);
        }
    }

    public class MvxActivity<TViewModel> : MvxActivity where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => base.ViewModel as TViewModel;
            set => base.ViewModel = value;
        }
    }

    // Runs the setup (through MvxActivity's create), sets its layout, then the app start (which shows the first view). AppStartTask lets a caller wait for that.
    public abstract class MvxSplashScreenActivity : MvxActivity
    {
        readonly int resourceId;

        protected MvxSplashScreenActivity(int resourceId = 0) => this.resourceId = resourceId;

        public Task AppStartTask { get; private set; } = Task.CompletedTask;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            if (resourceId != 0)
            {
                SetContentView(resourceId);
            }
            AppStartTask = RunAppStartAsync(bundle);
            AppStartTask.ContinueWith(t => Console.Error.WriteLine(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        protected virtual async Task RunAppStartAsync(Bundle bundle)
        {
            if (Mvx.IoCProvider.TryResolve<IMvxAppStart>(out var start))
            {
                await start.StartAsync();
            }
        }
    }
}

namespace MvvmCross.Platforms.Android.Views.AppCompat
{
    public class MvxAppCompatActivity : AppCompatActivity, IMvxAndroidView
    {
        public MvxAppCompatActivity() => BindingContext = new MvxAndroidBindingContext(this, this);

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

        public override void SetContentView(int layoutResId) => SetContentView(BindingContext.BindingInflate(layoutResId, null));

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            MvxActivityViews.Create(this, this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            MvxActivityViews.Destroy(this, this);
        }
    }

    public class MvxAppCompatActivity<TViewModel> : MvxAppCompatActivity where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => base.ViewModel as TViewModel;
            set => base.ViewModel = value;
        }
    }
}
