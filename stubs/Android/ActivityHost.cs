// Stand-in for the Android OS's activity manager (no Android workload here): starts activities from intents and runs their lifecycle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public static class ActivityHost
    {
        static readonly object Gate = new object();
        static readonly object ManifestGate = new object();
        static readonly List<Activity> stack = new List<Activity>();
        static int depth;
        static Application application;
        static (string Path, XElement Root) manifest;

        public static string ManifestPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
        public static IDictionary<string, string> MetaDataOverrides { get; } = new Dictionary<string, string>();
        public static string DataDirectory { get; set; } = Path.Combine(AppContext.BaseDirectory, "device-data");
        public static List<Intent> ExternalIntents { get; } = new List<Intent>();

        public static Application Application
        {
            get => application ??= new Application();
            set => application = value;
        }

        public static Activity Current
        {
            get
            {
                lock (stack)
                {
                    return stack.LastOrDefault(a => !a.IsFinishing);
                }
            }
        }

        public static IReadOnlyList<Activity> Stack
        {
            get
            {
                lock (stack)
                {
                    return stack.ToArray();
                }
            }
        }

        // Read once per path, as the installed app's manifest does not change.
        static XElement Manifest
        {
            get
            {
                lock (ManifestGate)
                {
                    if (manifest.Path != ManifestPath)
                    {
                        manifest = (ManifestPath, File.Exists(ManifestPath) ? XDocument.Load(ManifestPath).Root : null);
                    }
                    return manifest.Root;
                }
            }
        }

        public static string PackageName => (string)Manifest?.Attribute("package") ?? Assembly.GetEntryAssembly()?.GetName().Name?.ToLowerInvariant() ?? "app";

        public static T Start<T>(Intent intent = null) where T : Activity => (T)Start(typeof(T), intent);

        /// <summary>
        /// In this stub, Start runs create, start and resume before it returns, while Android's
        /// startActivity only queues the launch and the callbacks come later on the main thread.
        /// </summary>
        public static Activity Start(Type activityType, Intent intent = null)
        {
            intent ??= new Intent();
            intent.ComponentType = activityType;
            return Launch(intent);
        }

        public static void StartActivity(Context from, Intent intent)
        {
            if (from != null && !(from is Activity) && !intent.Flags.HasFlag(ActivityFlags.NewTask))
            {
                throw new InvalidOperationException("Calling StartActivity from outside of an activity needs the NewTask flag.");
            }
            Launch(intent);
        }

        public static void Back() => Current?.OnBackPressed();

        /// <summary>
        /// A finger on the first shown text of the dialog on top, or else of the screen on top: the
        /// nearest view around it that handles clicks gets the click. False when no such text or view is there.
        /// </summary>
        public static bool Tap(string text) => Tap(TopDialogView, text) || Tap(Current?.ContentView, text);

        /// <summary>The last shown dialog that is still showing, else null.</summary>
        public static AndroidX.AppCompat.App.AlertDialog TopDialog
        {
            get
            {
                lock (Dialog.Shown)
                {
                    return Dialog.Shown.OfType<AndroidX.AppCompat.App.AlertDialog>().LastOrDefault(d => d.IsShowing);
                }
            }
        }

        /// <summary>The view of the last shown dialog that is still showing and has one, else null.</summary>
        public static View TopDialogView
        {
            get
            {
                lock (Dialog.Shown)
                {
                    return Dialog.Shown.OfType<AndroidX.AppCompat.App.AlertDialog>().LastOrDefault(d => d.IsShowing && d.View != null)?.View;
                }
            }
        }

        static bool Tap(View view, string text)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                return false;
            }
            if ((view as TextView)?.Text == text)
            {
                for (var target = view; target != null; target = target.Parent as View)
                {
                    if (target.PerformClick())
                    {
                        return true;
                    }
                }
            }
            var group = view as ViewGroup;
            return Enumerable.Range(0, group?.ChildCount ?? 0).Any(i => Tap(group.GetChildAt(i), text));
        }

        public static void Reset()
        {
            lock (Gate)
            {
                lock (stack)
                {
                    stack.Clear();
                }
                ExternalIntents.Clear();
                depth = 0;
            }
            lock (Dialog.Shown)
            {
                Dialog.Shown.Clear();
            }
            NotificationManager.Shared.Clear();
            lock (PendingIntent.Held)
            {
                PendingIntent.Held.Clear();
            }
        }

        public static Bundle ReadApplicationMetaData()
        {
            var bundle = new Bundle();
            foreach (var item in Manifest?.Element("application")?.Elements("meta-data") ?? Enumerable.Empty<XElement>())
            {
                // Every value is put as a string here, whereas Android stores a meta-data value
                // that reads as a boolean, integer or float under that type.
                bundle.PutString((string)item.Attribute(ResourceIdManager.AndroidNs + "name"), (string)item.Attribute(ResourceIdManager.AndroidNs + "value"));
            }
            foreach (var pair in MetaDataOverrides)
            {
                bundle.PutString(pair.Key, pair.Value);
            }
            return bundle;
        }

        internal static void Finish(Activity activity)
        {
            lock (Gate)
            {
                activity.IsFinishing = true;
                Settle();
            }
        }

        static Activity Launch(Intent intent)
        {
            lock (Gate)
            {
                var type = intent.ComponentType ?? FindByAction(intent.Action);
                if (type == null)
                {
                    // An intent that no activity of the app answers is only recorded, and null
                    // comes back; Android would hand it to another app or throw
                    // ActivityNotFoundException.
                    ExternalIntents.Add(intent);
                    return null;
                }
                var flags = intent.Flags;
                if (flags.HasFlag(ActivityFlags.NewTask) && flags.HasFlag(ActivityFlags.ClearTask))
                {
                    stack.ForEach(a => a.IsFinishing = true);
                }
                else if (flags.HasFlag(ActivityFlags.ClearTop) || flags.HasFlag(ActivityFlags.SingleTop))
                {
                    var index = stack.FindLastIndex(a => a.GetType() == type && !a.IsFinishing);
                    if (index >= 0 && (flags.HasFlag(ActivityFlags.ClearTop) || stack.Skip(index + 1).All(a => a.IsFinishing)))
                    {
                        stack.Skip(index + 1).ToList().ForEach(a => a.IsFinishing = true);
                        if (flags.HasFlag(ActivityFlags.SingleTop))
                        {
                            // The activity gets OnNewIntent in whatever state it is in, even
                            // resumed, whereas Android pauses it first and resumes it afterwards.
                            Call(stack[index], "OnNewIntent", intent);
                            Settle();
                            return stack[index];
                        }
                        stack[index].IsFinishing = true;
                    }
                }
                var activity = (Activity)Activator.CreateInstance(type);
                activity.Intent = intent;
                activity.NoHistory = flags.HasFlag(ActivityFlags.NoHistory) || type.GetCustomAttribute<ActivityAttribute>()?.NoHistory == true;
                depth++;
                try
                {
                    stack.Where(a => a.State == LifecycleState.Resumed).ToList().ForEach(a => Do(a, LifecycleState.Paused));
                    lock (stack)
                    {
                        stack.Add(activity);
                    }
                    Do(activity, LifecycleState.Created);
                }
                finally
                {
                    depth--;
                }
                Settle();
                return activity;
            }
        }

        // The app's activity (or, given a base type, its service) whose intent filter names the action.
        internal static Type FindByAction(string action, Type baseType = null) => action == null ? null : Views.LayoutInflater.AppAssemblies()
            .Where(a => a != typeof(Activity).Assembly)
            .SelectMany(Views.LayoutInflater.Types)
            .FirstOrDefault(t => (baseType ?? typeof(Activity)).IsAssignableFrom(t) && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)));

        static void Settle()
        {
            if (depth > 0)
            {
                return;
            }
            while (Step())
            {
            }
        }

        static bool Step()
        {
            var top = Current;
            return Do(stack.FirstOrDefault(a => a != top && a.State == LifecycleState.Resumed), LifecycleState.Paused)
                || Do(top?.State == LifecycleState.Resumed ? null : top, top?.State is LifecycleState.Created or LifecycleState.Stopped ? LifecycleState.Started : LifecycleState.Resumed)
                || Do(stack.FirstOrDefault(a => a != top && a.State is LifecycleState.Started or LifecycleState.Paused), LifecycleState.Stopped)
                || Do(stack.FirstOrDefault(a => a != top && (a.IsFinishing || a.NoHistory)), LifecycleState.Destroyed);
        }

        static bool Do(Activity activity, LifecycleState state)
        {
            if (activity == null)
            {
                return false;
            }
            var from = activity.State;
            activity.State = state;
            if (state == LifecycleState.Started && from == LifecycleState.Stopped)
            {
                Call(activity, "OnRestart");
            }
            if (state == LifecycleState.Destroyed)
            {
                activity.IsFinishing = true;
                lock (stack)
                {
                    stack.Remove(activity);
                }
            }
            Call(activity, "On" + (state == LifecycleState.Created ? "Create" : state == LifecycleState.Started ? "Start" : state == LifecycleState.Resumed ? "Resume"
                : state == LifecycleState.Paused ? "Pause" : state == LifecycleState.Stopped ? "Stop" : "Destroy"));
            return true;
        }

        static void Call(Activity activity, string stage, Intent intent = null)
        {
            depth++;
            try
            {
                activity.Stage(stage, intent)();
            }
            finally
            {
                depth--;
            }
        }
    }
}
