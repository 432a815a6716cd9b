// Stand-in for Android.App (no Android workload here): activities, application, services, dialogs, notifications, attributes; only the members MelneTix calls.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        public static Context Context => ActivityHost.Application;
    }

    public class Activity : ContextWrapper
    {
        LayoutInflater inflater;

        internal LifecycleState State { get; set; }
        public bool IsResumed => State == LifecycleState.Resumed;
        internal bool NoHistory { get; set; }
        public Intent Intent { get; set; }
        public string Title { get; set; }
        public bool IsFinishing { get; internal set; }
        public bool IsDestroyed => State == LifecycleState.Destroyed;
        public Application Application => ActivityHost.Application;
        public View ContentView { get; private set; }
        public virtual LayoutInflater LayoutInflater => inflater ??= LayoutInflater.From(this);

        public virtual void SetContentView(int layoutResId) => SetContentView(LayoutInflater.Inflate(layoutResId, null));

        public virtual void SetContentView(View view) => ContentView = view;

        public virtual T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);

        public virtual View FindViewById(int id) => ContentView?.FindViewById(id);

        /// <summary>
        /// The action runs at once on the calling thread, whichever it is; Android runs it at once
        /// only when called on the UI thread and otherwise posts it to the UI thread to run later.
        /// </summary>
        public void RunOnUiThread(Action action) => action();

        public virtual void Finish() => ActivityHost.Finish(this);

        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// An override that never calls base.OnCreate goes unnoticed here; Android throws
        /// SuperNotCalledException after OnCreate returns when the base call was skipped.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        internal virtual Action Stage(string stage, Intent intent) => stage switch
        {
            "OnCreate" => () => OnCreate(null),
            "OnStart" => OnStart,
            "OnRestart" => OnRestart,
            "OnResume" => OnResume,
            "OnPause" => OnPause,
            "OnStop" => OnStop,
            "OnDestroy" => OnDestroy,
            _ => () => OnNewIntent(intent)
        };
    }

    internal enum LifecycleState
    {
        New, Created, Started, Resumed, Paused, Stopped, Destroyed
    }

    public class Service : ContextWrapper
    {
    }

    public class Dialog(Context context) : Java.Lang.Object
    {
        public static List<Dialog> Shown { get; } = new List<Dialog>();
        public Context Context { get; } = context;
        public bool IsShowing { get; private set; }
        public event EventHandler DismissEvent;

        public void Show()
        {
            IsShowing = true;
            lock (Shown)
            {
                Shown.Add(this);
            }
        }

        public void Dismiss()
        {
            if (IsShowing)
            {
                IsShowing = false;
                // The handler runs inside Dismiss, before it returns; Android posts the dismiss
                // callback through a handler, so there it runs later on the UI thread.
                DismissEvent?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Immutable = 0x4000000, UpdateCurrent = 0x8000000, CancelCurrent = 0x10000000, OneShot = 0x40000000
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        // The activity pending intents the system still holds; a one-shot one leaves once sent.
        internal static readonly List<PendingIntent> Held = new List<PendingIntent>();
        bool sent;

        internal PendingIntent(int requestCode, Intent intent, PendingIntentFlags flags) => (RequestCode, Intent, Flags) = (requestCode, intent, flags);

        public int RequestCode { get; }
        public Intent Intent { get; }
        public PendingIntentFlags Flags { get; }

        /// <summary>
        /// As the system does, the same request code and an intent that differs only in its extras give
        /// the pending intent already held, with its first extras unless UpdateCurrent puts in the new ones.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (Held)
            {
                var held = Held.Find(p => p.RequestCode == requestCode && p.Intent.FilterEquals(intent));
                if (held == null)
                {
                    // The CancelCurrent flag is ignored here, so a match is handed back; on
                    // Android, CancelCurrent cancels the held pending intent and makes a new one.
                    Held.Add(held = new PendingIntent(requestCode, intent, flags));
                }
                else if (flags.HasFlag(PendingIntentFlags.UpdateCurrent))
                {
                    held.Intent.Extras = intent.Extras;
                }
                return held;
            }
        }

        public void Send()
        {
            if (sent && Flags.HasFlag(PendingIntentFlags.OneShot))
            {
                // Android throws PendingIntent.CanceledException when a cancelled or already-used
                // one-shot pending intent is sent, not InvalidOperationException.
                throw new InvalidOperationException("This one-shot PendingIntent was already sent.");
            }
            sent = true;
            if (Flags.HasFlag(PendingIntentFlags.OneShot))
            {
                lock (Held)
                {
                    Held.Remove(this);
                }
            }
            ActivityHost.StartActivity(null, Intent);
        }
    }

    public class TaskStackBuilder : Java.Lang.Object
    {
        readonly List<Intent> intents = new List<Intent>();

        public static TaskStackBuilder Create(Context context) => new TaskStackBuilder();

        public TaskStackBuilder AddNextIntent(Intent intent)
        {
            intents.Add(intent);
            return this;
        }

        /// <summary>
        /// Only the last intent is kept and the result is not put in Held; Android's pending intent
        /// starts the whole stack. With no intents added, this throws ArgumentOutOfRangeException,
        /// where Android throws IllegalStateException.
        /// </summary>
        public PendingIntent GetPendingIntent(int requestCode, PendingIntentFlags flags) => new PendingIntent(requestCode, intents[intents.Count - 1], flags);
    }

    public enum NotificationImportance
    {
        None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5
    }

    public class NotificationChannel(string id, string name, NotificationImportance importance) : Java.Lang.Object
    {
        public string Id { get; } = id;
        public string Name { get; } = name;
        public NotificationImportance Importance { get; } = importance;
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public int SmallIcon { get; set; }
        public bool AutoCancel { get; set; }
        public Android.Net.Uri Sound { get; set; }
        public PendingIntent ContentIntent { get; set; }

        internal Notification Copy() => (Notification)MemberwiseClone();
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Shared = new NotificationManager();

        public static NotificationManager FromContext(Context context) => Shared;

        public Dictionary<string, NotificationChannel> Channels { get; } = new Dictionary<string, NotificationChannel>();
        public Dictionary<int, Notification> Posted { get; } = new Dictionary<int, Notification>();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (this)
            {
                // A second channel with an Id already present is dropped whole; Android keeps the
                // existing channel but updates its name and description.
                Channels.TryAdd(channel.Id, channel);
            }
        }

        public void Notify(int id, Notification notification)
        {
            lock (this)
            {
                if (Build.VERSION.SdkInt < BuildVersionCodes.O || Channels.ContainsKey(notification.ChannelId ?? ""))
                {
                    // The caller's own object is stored, so later changes to it show in Posted;
                    // Android hands a parcelled copy to the system.
                    Posted[id] = notification;
                }
            }
        }

        internal void Clear()
        {
            lock (this)
            {
                Channels.Clear();
                Posted.Clear();
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; } = ScreenOrientation.Unspecified;
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute(string[] actions) : Attribute
    {
        public string[] Actions { get; } = actions;
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true, Inherited = false)]
    public sealed class MetaDataAttribute(string name) : Attribute
    {
        public string Name { get; } = name;
        public string Value { get; set; }
    }
}
