// Stand-in for MvvmCross base services, logging, File plugin, weak subscriptions, exceptions and binding builder (not served here): only the members MelneTix calls.
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace MvvmCross.Base
{
    public interface IMvxResourceLoader
    {
        string GetTextResource(string resourcePath);
    }

    public interface IMvxMainThreadAsyncDispatcher
    {
        Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true);
        Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true);
    }

    // Runs the work on the calling thread. The Func<Task> form always hands faults to the awaiting caller.
    public class MvxInlineMainThreadAsyncDispatcher : IMvxMainThreadAsyncDispatcher
    {
        public Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true)
        {
            try
            {
                action();
            }
            catch (Exception ex) when (maskExceptions)
            {
                Console.Error.WriteLine("Exception masked on main thread: " + ex);
            }
            return Task.CompletedTask;
        }

        public Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true)
        {
            return action();
        }
    }
}

namespace MvvmCross.Logging
{
    public enum MvxLogProviderType
    {
        None,
        Console
    }

    public interface IMvxLog
    {
        void Trace(string message);
        void Trace(string format, params object[] args);
    }

    public class MvxConsoleLog : IMvxLog
    {
        public void Trace(string message)
        {
            System.Console.Out.WriteLine("mvx:Trace: " + message);
        }

        public void Trace(string format, params object[] args)
        {
            Trace(string.Format(format, args));
        }
    }
}

namespace MvvmCross.Plugin.File
{
    public interface IMvxFileStore
    {
        string PathCombine(string items0, string items1);
        bool Exists(string path);
        bool FolderExists(string folderPath);
        void EnsureFolderExists(string folderPath);
        void WriteFile(string path, byte[] contents);
        bool TryReadBinaryFile(string path, out byte[] contents);
        void DeleteFile(string path);
        void DeleteFolder(string folderPath, bool recursive);
        System.Collections.Generic.IEnumerable<string> GetFilesIn(string folderPath);
        bool TryCopy(string from, string to, bool overwrite);
        bool TryMove(string from, string to, bool overwrite);
    }
}

namespace MvvmCross.WeakSubscription
{
    // Holds the handler until disposed.
    public class MvxNotifyPropertyChangedEventSubscription : IDisposable
    {
        private INotifyPropertyChanged _source;
        private readonly PropertyChangedEventHandler _handler;

        public MvxNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> targetEventHandler)
        {
            _source = source;
            _handler = (sender, args) => targetEventHandler(sender, args);
            source.PropertyChanged += _handler;
        }

        public void Dispose()
        {
            var source = Interlocked.Exchange(ref _source, null);
            if (source != null)
            {
                source.PropertyChanged -= _handler;
            }
        }
    }

    public static class MvxWeakSubscriptionExtensions
    {
        /// <summary>
        /// Despite the name, this stub keeps the handler's target alive; MvvmCross's WeakSubscribe
        /// keeps only a weak reference to it.
        /// </summary>
        public static MvxNotifyPropertyChangedEventSubscription WeakSubscribe(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> eventHandler)
        {
            return new MvxNotifyPropertyChangedEventSubscription(source, eventHandler);
        }
    }
}

namespace MvvmCross.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException(string message) : base(message)
        {
        }

        public MvxException(Exception innerException, string message) : base(message, innerException)
        {
        }
    }

    public static class MvxExceptionExtensions
    {
        public static Exception MvxWrap(this Exception exception, string message)
        {
            return new MvxException(exception, message);
        }

        public static Exception MvxWrap(this Exception exception, string messageFormat, params object[] formatArguments)
        {
            return new MvxException(exception, string.Format(messageFormat, formatArguments));
        }
    }
}

namespace MvvmCross.Binding
{
    /// <summary>
    /// Empty in this stub; MvvmCross's binding builder registers the binding services when its
    /// DoRegistration runs.
    /// </summary>
    public class MvxBindingBuilder
    {
    }
}
