// Stand-in for MvvmCross core IoC (not served here): only the members MelneTix calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Exceptions;
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        private static readonly object Gate = new object();
        private static IMvxIoCProvider _ioCProvider;

        public static IMvxIoCProvider IoCProvider
        {
            get
            {
                lock (Gate)
                {
                    // This stub makes a provider on first read; in MvvmCross, IoCProvider stays
                    // null until a provider has been initialized.
                    return _ioCProvider ??= new MvxIoCProvider();
                }
            }
            internal set
            {
                lock (Gate)
                {
                    _ioCProvider = value;
                }
            }
        }
    }
}

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        bool TryResolve<T>(out T resolved) where T : class;
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
        void RegisterSingleton(Type tInterface, Func<object> theConstructor);
        void RegisterType(Type tFrom, Type tTo);
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);
    }

    public class MvxIoCProvider : IMvxIoCProvider
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();

        public static IMvxIoCProvider Initialize()
        {
            var provider = new MvxIoCProvider();
            Mvx.IoCProvider = provider;
            return provider;
        }

        public bool CanResolve<T>() where T : class
        {
            return CanResolve(typeof(T));
        }

        public bool CanResolve(Type type)
        {
            return TryGetFactory(type, out _);
        }

        public T Resolve<T>() where T : class
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type type)
        {
            if (!TryGetFactory(type, out var factory))
            {
                throw new MvxException("Failed to resolve type " + type.FullName + ": nothing is registered for it");
            }
            return factory();
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            resolved = TryGetFactory(typeof(T), out var factory) ? (T)factory() : null;
            return resolved != null;
        }

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
        {
            Put(typeof(TInterface), () => theObject);
        }

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
        {
            RegisterSingleton(typeof(TInterface), () => theConstructor());
        }

        public void RegisterSingleton(Type tInterface, Func<object> theConstructor)
        {
            var gate = new object();
            object instance = null;
            Put(tInterface, () =>
            {
                lock (gate)
                {
                    return instance ??= theConstructor();
                }
            });
        }

        public void RegisterType(Type tFrom, Type tTo)
        {
            Put(tFrom, () => IoCConstruct(tTo));
        }

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
        {
            RegisterSingleton(typeof(TInterface), () => IoCConstruct(typeof(TType)));
        }

        public T IoCConstruct<T>() where T : class
        {
            return (T)IoCConstruct(typeof(T));
        }

        public object IoCConstruct(Type type)
        {
            var ctors = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).ToList();
            var ctor = ctors.FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)));
            if (ctor == null)
            {
                var missing = ctors.Count == 0
                    ? "it has no public constructor"
                    : "cannot resolve " + string.Join(", ", ctors[0].GetParameters().Where(p => !CanResolve(p.ParameterType)).Select(p => p.ParameterType.FullName));
                throw new MvxException("Failed to construct " + type.FullName + ": " + missing);
            }
            var args = ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        private bool TryGetFactory(Type type, out Func<object> factory)
        {
            lock (_lock)
            {
                return _factories.TryGetValue(type, out factory);
            }
        }

        private void Put(Type type, Func<object> factory)
        {
            lock (_lock)
            {
                _factories[type] = factory;
            }
        }
    }
}
