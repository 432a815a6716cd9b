// Stand-in for MvvmCross.Platforms.Android.Core (not served here): the Android setup, its once-per-process singleton, and the view <-> view model lookup.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using MvvmCross.Base;
using MvvmCross.Binding;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.AppCompat;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android
{
    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }

    internal class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        public Activity Activity => ActivityHost.Current;
    }
}

namespace MvvmCross.Platforms.Android.Core
{
    public abstract class MvxAndroidSetup
    {
        protected virtual MvxBindingBuilder CreateBindingBuilder() => new MvxBindingBuilder();

        protected virtual IMvxAndroidViewPresenter CreateViewPresenter() => new MvxAndroidViewPresenter(GetViewAssemblies());

        protected virtual void InitializeFirstChance()
        {
        }

        protected virtual void InitializeLastChance()
        {
        }

        public virtual MvxLogProviderType GetDefaultLogProviderType() => MvxLogProviderType.Console;

        public virtual IEnumerable<Assembly> GetViewAssemblies() => new[] { GetType().Assembly };

        protected abstract Type ApplicationType { get; }

        internal void Run()
        {
            var ioc = MvxIoCProvider.Initialize();
            ioc.RegisterSingleton<IMvxLog>(GetDefaultLogProviderType() == MvxLogProviderType.None ? new MvxSilentLog() : new MvxConsoleLog());
            ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            ioc.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(new MvxInlineMainThreadAsyncDispatcher());
            ioc.RegisterSingleton<IMvxResourceLoader>(new MvxAndroidResourceLoader());
            ioc.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new MvxAndroidCurrentTopActivity());
            ioc.RegisterSingleton<IMvxViewModelTypeFinder>(new MvxViewModelViewTypeFinder());
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());
            CreateBindingBuilder();
            InitializeFirstChance();
            var app = (IMvxApplication)ioc.IoCConstruct(ApplicationType);
            ioc.RegisterSingleton(app);
            app.Initialize();
            var presenter = CreateViewPresenter();
            ioc.RegisterSingleton<IMvxViewPresenter>(presenter);
            InitializeLastChance();
            var assemblies = GetViewAssemblies().Append(ApplicationType.Assembly).Distinct().ToList();
            MvxViewLookup.Build(assemblies);
            MvxConverters.Register(assemblies);
        }

        sealed class MvxSilentLog : IMvxLog
        {
            public void Trace(string message)
            {
            }

            public void Trace(string format, params object[] args)
            {
            }
        }
    }

    public class MvxAndroidSetup<TApplication> : MvxAndroidSetup where TApplication : class, IMvxApplication
    {
        protected override Type ApplicationType => typeof(TApplication);
    }

    public class MvxAndroidSetupSingleton
    {
        static readonly object Gate = new object();
        static MvxAndroidSetupSingleton instance;
        bool initialized, running;

        MvxAndroidSetupSingleton(MvxAndroidSetup setup) => PlatformSetup = setup;

        public MvxAndroidSetup PlatformSetup { get; }

        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
        {
            lock (Gate)
            {
                if (instance == null)
                {
                    var type = new[] { applicationContext?.GetType().Assembly, Assembly.GetEntryAssembly() }.Where(a => a != null).Concat(MvxViewLookup.AppAssemblies())
                        .SelectMany(MvxViewLookup.Types)
                        .FirstOrDefault(t => typeof(MvxAndroidSetup).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructor(Type.EmptyTypes) != null)
                        ?? throw new InvalidOperationException("No subclass of MvxAndroidSetup<TApplication> with a public parameterless constructor was found.");
                    instance = new MvxAndroidSetupSingleton((MvxAndroidSetup)Activator.CreateInstance(type));
                }
                return instance;
            }
        }

        // Runs the setup once per process (until Reset); a call made while it runs returns at once.
        public void EnsureInitialized()
        {
            lock (Gate)
            {
                if (initialized || running)
                {
                    return;
                }
                running = true;
                try
                {
                    PlatformSetup.Run();
                    initialized = true;
                }
                finally
                {
                    running = false;
                }
            }
        }

        // For tests: forgets the setup, the view lookup, the converters and the pending view model requests.
        public static void Reset()
        {
            lock (Gate)
            {
                instance = null;
                MvxViewLookup.Reset();
                MvxConverters.Reset();
                MvxAndroidViewPresenter.ClearPendingRequests();
            }
        }
    }

    // Reads Android assets (Assets/<path> next to the app); a missing file throws FileNotFoundException.
    internal class MvxAndroidResourceLoader : IMvxResourceLoader
    {
        public string GetTextResource(string resourcePath)
        {
            using var reader = new StreamReader(Application.Context.Assets.Open(resourcePath));
            return reader.ReadToEnd();
        }
    }

    internal class MvxViewModelViewTypeFinder : IMvxViewModelTypeFinder
    {
        public Type FindTypeOrNull(Type candidateType) => MvxViewLookup.ViewModelTypeOf(candidateType);
    }

    internal static class MvxViewLookup
    {
        static readonly object Gate = new object();
        static Dictionary<Type, Type> viewByViewModel = new Dictionary<Type, Type>();
        static List<Type> viewModelTypes;

        public static void Build(IEnumerable<Assembly> viewAssemblies)
        {
            var found = new Dictionary<Type, Type>();
            foreach (var view in viewAssemblies.SelectMany(Types))
            {
                var viewModel = ViewModelTypeOf(view);
                if (viewModel != null)
                {
                    found.TryAdd(viewModel, view);
                }
            }
            lock (Gate)
            {
                viewByViewModel = found;
            }
        }

        public static Type ViewTypeOf(Type viewModelType)
        {
            lock (Gate)
            {
                return viewByViewModel.GetValueOrDefault(viewModelType);
            }
        }

        // The T of MvxActivity<T> / MvxAppCompatActivity<T> / MvxFragment<T>, else XViewModel for a view named XView.
        public static Type ViewModelTypeOf(Type view)
        {
            if (view.IsAbstract || view.ContainsGenericParameters || !typeof(IMvxAndroidView).IsAssignableFrom(view))
            {
                return null;
            }
            for (var type = view; type != null; type = type.BaseType)
            {
                if (type.IsGenericType && new[] { typeof(MvxActivity<>), typeof(MvxAppCompatActivity<>), typeof(MvxFragment<>) }.Contains(type.GetGenericTypeDefinition()))
                {
                    return type.GetGenericArguments()[0];
                }
            }
            // Only names ending in "View" are matched, so a FooActivity or FooFragment finds no
            // view model this way; MvvmCross's name mapping also strips those suffixes.
            if (!view.Name.EndsWith("View"))
            {
                return null;
            }
            lock (Gate)
            {
                viewModelTypes ??= AppAssemblies().SelectMany(Types).Where(t => typeof(IMvxViewModel).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface).ToList();
                return viewModelTypes.FirstOrDefault(t => t.Name == view.Name + "Model");
            }
        }

        public static void Reset()
        {
            lock (Gate)
            {
                (viewByViewModel, viewModelTypes) = (new Dictionary<Type, Type>(), null);
            }
        }

        public static IEnumerable<Assembly> AppAssemblies() => AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => !a.IsDynamic && !new[] { "System", "Microsoft", "mscorlib", "netstandard", "xunit", "Mono.Android", "MvvmCross" }.Any(a.GetName().Name.StartsWith)).ToList();

        public static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
