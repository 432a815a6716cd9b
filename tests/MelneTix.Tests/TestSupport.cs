using System;
using System.Collections.Generic;
using Calnetro.Core;
using Calnetro.Core.Configuration;
using Calnetro.Core.Core;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Logging;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelneTix.Tests
{
    /// <summary>
    /// A fresh container with the resolver set, as App.Initialize sets it, and the events that
    /// were tracked.
    /// </summary>
    public static class TestSupport
    {
        /// <summary>
        /// Only RecordingEventHandler adds to this list and only NewContainer clears it, so it
        /// builds up over one test.
        /// </summary>
        public static readonly List<string> Tracked = new List<string>();

        public static IMvxIoCProvider NewContainer()
        {
            var ioc = MvxIoCProvider.Initialize();
            Resolver.CurrentResolver = new MvvmCrossDependencyResolver();
            Tracked.Clear();
            CalnetroEventHandler.CurrentHandler = new RecordingEventHandler();
            ioc.RegisterSingleton<IMvxLog>(new MvxConsoleLog());
            return ioc;
        }

        public class Texts : IMvxResourceLoader
        {
            public Dictionary<string, string> Files = new Dictionary<string, string>();

            public string GetTextResource(string resourcePath)
            {
                string text;
                // An unknown path yields null instead of throwing.
                return Files.TryGetValue(resourcePath, out text) ? text : null;
            }
        }

        public class Placeholder : IPropertyPlaceholder
        {
            public Dictionary<string, string> Values = new Dictionary<string, string>();

            public string ProcessProperty(string strVal)
            {
                foreach (var pair in Values)
                {
                    // Each key's "${key}" is replaced by its value. With Values["host"] = "a",
                    // "${host}/b" becomes "a/b". A placeholder with no matching key stays as
                    // written.
                    strVal = strVal.Replace("${" + pair.Key + "}", pair.Value);
                }
                return strVal;
            }
        }

        public class AppConstants : IAppConstants
        {
            public string GeneralNamespace => "MelneTix";
            public string RootFolderForResources => "res/text";
            public string ResourceFileName => "strings";
            public string ConfigLocation => "res/config.xml";
            public string ResourcesFolder => "res";
        }

        private class RecordingEventHandler : ICalnetroEventHandler
        {
            /// <summary>
            /// Each overload records one string: the message, the exception's message, or the name
            /// when a parameter dictionary is passed.
            /// </summary>
            public void Track(string message, CalnetroEventType type = CalnetroEventType.Diagnostic) => Tracked.Add(message);
            public void Track(Exception ex) => Tracked.Add(ex.Message);
            public void Track(Exception ex, object obj) => Tracked.Add(ex.Message);
            public void Track(string name, string message, CalnetroEventType type = CalnetroEventType.Diagnostic) => Tracked.Add(message);
            public void Track(string name, Dictionary<string, string> param, CalnetroEventType type = CalnetroEventType.Diagnostic) => Tracked.Add(name);
            /// <summary>
            /// Identify records nothing.
            /// </summary>
            public void Identify(string uid, Dictionary<string, string> param) { }
        }
    }
}
