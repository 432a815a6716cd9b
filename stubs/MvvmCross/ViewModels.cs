// Stand-in for MvvmCross view models, application and presenter contract (not served here): only the members MelneTix calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    public interface IMvxViewModel
    {
        void Prepare();
        Task Initialize();
        void ViewDestroy(bool viewFinishing = true);
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public interface IMvxViewModelResult<TResult> : IMvxViewModel
    {
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    public interface IMvxViewModel<TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
    {
    }

    public abstract class MvxViewModel : IMvxViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void Prepare()
        {
        }

        public virtual Task Initialize()
        {
            return Task.CompletedTask;
        }

        public virtual void ViewDestroy(bool viewFinishing = true)
        {
        }

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            if (!(body is MemberExpression member) || !(member.Member is PropertyInfo))
            {
                throw new ArgumentException("Expected a property access expression", nameof(property));
            }
            return RaisePropertyChanged(member.Member.Name);
        }

        public Task RaisePropertyChanged(string propertyName)
        {
            // The event fires at once on the calling thread, whereas MvvmCross by default sends
            // property changes to the UI thread.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return Task.CompletedTask;
        }
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    public class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        protected void RegisterCustomAppStart<TAppStart>() where TAppStart : class, IMvxAppStart
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart, TAppStart>();
        }
    }

    public interface IMvxAppStart
    {
        Task StartAsync(object hint = null);
    }

    public abstract class MvxAppStart : IMvxAppStart
    {
        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        protected IMvxNavigationService NavigationService { get; }

        public Task StartAsync(object hint = null)
        {
            // The application passed to the constructor is never used, so its startup step does
            // not run here, whereas MvvmCross runs the application's startup before the first
            // navigation.
            return NavigateToFirstViewModel(hint);
        }

        protected abstract Task NavigateToFirstViewModel(object hint = null);
    }

    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle() : this(null)
        {
        }

        public MvxBundle(IDictionary<string, string> data)
        {
            Data = new Dictionary<string, string>(data ?? new Dictionary<string, string>());
        }

        public IDictionary<string, string> Data { get; }
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType, IMvxBundle presentationBundle = null)
        {
            ViewModelType = viewModelType;
            PresentationValues = presentationBundle?.Data;
        }

        public Type ViewModelType { get; set; }

        public IDictionary<string, string> PresentationValues { get; set; }

        public IMvxViewModel ViewModelInstance { get; set; }
    }

    public interface IMvxTypeToTypeLookupBuilder
    {
        IDictionary<Type, Type> Build(IEnumerable<Assembly> sourceAssemblies);
    }

    public interface IMvxViewModelTypeFinder
    {
        Type FindTypeOrNull(Type candidateType);
    }
}

namespace MvvmCross.Presenters
{
    using MvvmCross.ViewModels;

    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);
        Task<bool> Close(IMvxViewModel viewModel);
    }
}
