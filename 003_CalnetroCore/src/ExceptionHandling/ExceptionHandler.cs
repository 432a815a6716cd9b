using System;
using Calnetro.Core.Core;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using MvvmCross.Plugin.Messenger;

namespace Calnetro.Core.ExceptionHandling
{
    /// <summary>
    /// Entry point of exception handling: the message and whether to show it are kept for the
    /// handler, then the exception goes through the "ExceptionPolicy" policy.
    /// </summary>
    public abstract class ExceptionHandler : IExceptionHandler
    {
        public const string PolicyName = "ExceptionPolicy";
        private const string ShownKey = "MessageShown";

        [ThreadStatic]
        private static string _message;
        [ThreadStatic]
        private static bool _showMessage;
        [ThreadStatic]
        private static Exception _exception;

        public static void HandleException(Exception ex, string message = null, bool showMessage = true)
        {
            _message = message;
            _showMessage = showMessage;
            _exception = ex;
            try
            {
                // The policy's NotifyRethrow answer is not acted on: the caller has caught it.
                ExceptionPolicy.HandleException(ex, PolicyName);
            }
            catch (Exception policyException)
            {
                CalnetroEventHandler.CurrentHandler?.Track(policyException);
            }
            finally
            {
                _message = null;
                _exception = null;
            }
        }

        public Exception HandleException(Exception exception, Guid handlingInstanceId)
        {
            return Handle(exception, _message);
        }

        public abstract Exception Handle(Exception exception, string message);

        /// <summary>
        /// Silent when the caller asked for no message, or when this exception was shown already.
        /// </summary>
        protected bool IsSilent()
        {
            return !_showMessage || (_exception != null && _exception.Data[ShownKey] is bool shown && shown);
        }

        protected void SetShown()
        {
            if (_exception != null)
            {
                _exception.Data[ShownKey] = true;
            }
        }

        protected IMvxMessenger Messenger
        {
            get
            {
                return Resolver.CurrentResolver.Resolve<IMvxMessenger>();
            }
        }
    }

    public static class ExceptionHandlerExtensions
    {
        public static void HandleException(this Exception ex, string message)
        {
            ExceptionHandler.HandleException(ex, message);
        }
    }
}
