/*
 * Configure is meant to run once at startup, before any exception is handled through the policy
 * named by ExceptionHandler.PolicyName.
 */
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using System;
using System.Collections.Generic;
using Calnetro.Core.ExceptionHandling;

namespace MelneTix.Core.ExceptionHandling
{
    /// <summary>
    /// Sets up the Enterprise Library policy that sends every exception type to
    /// AlneliaExceptionHandler.
    /// </summary>
    public class Configuration
    {
        public static void Configure()
        {
            List<ExceptionPolicyDefinition> policies = new List<ExceptionPolicyDefinition>();
            IExceptionHandler[] handlers = { new AlneliaExceptionHandler() };
            var allPolicyEntries = new List<ExceptionPolicyEntry>()
                {
                    new ExceptionPolicyEntry(typeof(Exception), PostHandlingAction.NotifyRethrow, handlers)
                };
            policies.Add(new ExceptionPolicyDefinition(ExceptionHandler.PolicyName, allPolicyEntries));
            

            var exceptionManager = new ExceptionManager(policies);
            // Passing true makes the call throw if a manager is already set, so a second Configure
            // call fails.
            ExceptionPolicy.SetExceptionManager(exceptionManager, true);

        }
    }
}
