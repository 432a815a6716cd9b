// Stand-in for Microsoft.Practices.EnterpriseLibrary.ExceptionHandling (not served here): only the members the code calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    public interface IExceptionHandler
    {
        Exception HandleException(Exception exception, Guid handlingInstanceId);
    }

    public enum PostHandlingAction
    {
        None,
        NotifyRethrow,
        ThrowNewException
    }

    public record ExceptionPolicyEntry(Type ExceptionType, PostHandlingAction PostHandlingAction, IEnumerable<IExceptionHandler> Handlers);

    public record ExceptionPolicyDefinition(string PolicyName, IEnumerable<ExceptionPolicyEntry> Entries);

    public class ExceptionManager
    {
        private readonly Dictionary<string, ExceptionPolicyDefinition> _policies;

        public ExceptionManager(IEnumerable<ExceptionPolicyDefinition> policies)
        {
            _policies = policies.ToDictionary(p => p.PolicyName);
        }

        // True asks the caller to rethrow the original exception.
        public bool HandleException(Exception exception, string policyName)
        {
            if (!_policies.TryGetValue(policyName, out var policy))
            {
                throw new ArgumentException("Unknown exception policy: " + policyName, nameof(policyName));
            }
            ExceptionPolicyEntry entry = null;
            for (var type = exception.GetType(); type != null && entry == null; type = type.BaseType)
            {
                entry = policy.Entries.FirstOrDefault(e => e.ExceptionType == type);
            }
            if (entry == null)
            {
                return true;
            }
            var handlingInstanceId = Guid.NewGuid();
            var result = exception;
            foreach (var handler in entry.Handlers)
            {
                result = handler.HandleException(result, handlingInstanceId);
            }
            switch (entry.PostHandlingAction)
            {
                case PostHandlingAction.NotifyRethrow:
                    return true;
                case PostHandlingAction.ThrowNewException:
                    throw result;
                default:
                    return false;
            }
        }
    }

    public static class ExceptionPolicy
    {
        private static ExceptionManager _manager;

        public static void SetExceptionManager(ExceptionManager exceptionManager, bool throwIfSet = true)
        {
            if (_manager != null && throwIfSet)
            {
                throw new InvalidOperationException("The exception manager is already set.");
            }
            _manager = exceptionManager;
        }

        public static bool HandleException(Exception exceptionToHandle, string policyName)
        {
            return (_manager ?? throw new InvalidOperationException("No exception manager is set.")).HandleException(exceptionToHandle, policyName);
        }

        public static void Reset()
        {
            _manager = null;
        }
    }
}
