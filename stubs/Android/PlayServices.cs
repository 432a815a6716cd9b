// Stand-in for Google Play Services location settings and Firebase Messaging (no Android workload here): only the members MelneTix calls,
// and CloudMessaging, Firebase's delivery of a token or a message to this device, which a test or the launcher sends through.
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Locations;
using Android.Runtime;

namespace Android.Gms.Common.Apis
{
    public class Api : Java.Lang.Object
    {
    }

    public class GoogleApiClient(Context context) : Java.Lang.Object
    {
        public Context Context { get; } = context;
        public IList<Api> Apis { get; } = new List<Api>();
        public bool IsConnected { get; private set; }

        /// <summary>
        /// Connects at once here; Play Services connects asynchronously and reports through
        /// connection callbacks.
        /// </summary>
        public void Connect() => IsConnected = true;

        public void Disconnect() => IsConnected = false;

        public class Builder(Context context) : Java.Lang.Object
        {
            readonly GoogleApiClient client = new GoogleApiClient(context);

            public Builder AddApi(Api api)
            {
                client.Apis.Add(api);
                return this;
            }

            public GoogleApiClient Build() => client;
        }
    }

    public class Statuses(int statusCode) : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ResolutionRequired = 6;

        public int StatusCode { get; } = statusCode;

        /// <summary>
        /// Does nothing here; Play Services shows the settings dialog and returns its result to the
        /// activity's OnActivityResult.
        /// </summary>
        public void StartResolutionForResult(Activity activity, int requestCode)
        {
        }
    }
}

namespace Android.Gms.Location
{
    public class LocationRequest : Java.Lang.Object
    {
        public int Priority { get; private set; }
        public long Interval { get; private set; }
        public long FastestInterval { get; private set; }

        /// <summary>
        /// Priority and intervals start at zero here, where Play Services defaults to
        /// balanced-power priority and a one-hour interval.
        /// </summary>
        public static LocationRequest Create() => new LocationRequest();

        public LocationRequest SetPriority(int priority) => this.With(() => Priority = priority);

        public LocationRequest SetInterval(long millis) => this.With(() => Interval = millis);

        public LocationRequest SetFastestInterval(long millis) => this.With(() => FastestInterval = millis);
    }

    public class LocationSettingsRequest : Java.Lang.Object
    {
        public IList<LocationRequest> Requests { get; } = new List<LocationRequest>();
        public bool AlwaysShow { get; private set; }

        public class Builder : Java.Lang.Object
        {
            readonly LocationSettingsRequest request = new LocationSettingsRequest();

            public Builder AddLocationRequest(LocationRequest locationRequest)
            {
                request.Requests.Add(locationRequest);
                return this;
            }

            public Builder SetAlwaysShow(bool show)
            {
                request.AlwaysShow = show;
                return this;
            }

            public LocationSettingsRequest Build() => request;
        }
    }

    public class LocationSettingsResult(Statuses status) : Java.Lang.Object
    {
        public Statuses Status { get; } = status;
    }

    public interface ISettingsApi
    {
        Task<LocationSettingsResult> CheckLocationSettingsAsync(GoogleApiClient client, LocationSettingsRequest request);
    }

    public static class LocationServices
    {
        public static Api API { get; } = new Api();
        public static ISettingsApi SettingsApi { get; } = new Settings();

        class Settings : ISettingsApi
        {
            /// <summary>
            /// Only whether the GPS provider is on decides the result and the request is ignored,
            /// while Play Services checks the settings each request needs.
            /// </summary>
            public Task<LocationSettingsResult> CheckLocationSettingsAsync(GoogleApiClient client, LocationSettingsRequest request) =>
                Task.FromResult(new LocationSettingsResult(new Statuses(LocationManager.FromContext(client.Context).IsProviderEnabled(LocationManager.GpsProvider) ? Statuses.Success : Statuses.ResolutionRequired)));
        }
    }
}

namespace Firebase.Messaging
{
    /// <summary>
    /// Firebase Cloud Messaging's part on the device: a token goes to the app's messaging service. A
    /// message goes to that service while the app is in the foreground (and always when it has no
    /// notification); otherwise Firebase shows its notification in the tray itself, and a tap on it
    /// starts the activity whose intent filter names its click_action, with the message data as extras.
    /// </summary>
    public static class CloudMessaging
    {
        public const string TrayChannelId = "fcm_fallback_notification_channel";
        public const int TrayId = 0;

        // Firebase gives each tray notification's pending intent a request code of its own.
        static int requestCodes;

        public static void IssueToken(string token) => Service().OnNewToken(token);

        public static void Send(RemoteMessage message)
        {
            var notification = message.GetNotification();
            if (notification == null || ActivityHost.Current?.IsResumed == true)
            {
                Service().OnMessageReceived(message);
                return;
            }
            var intent = new Intent(notification.ClickAction);
            foreach (var pair in message.Data)
            {
                intent.PutExtra(pair.Key, pair.Value);
            }
            var manager = NotificationManager.FromContext(null);
            manager.CreateNotificationChannel(new NotificationChannel(TrayChannelId, "Miscellaneous", NotificationImportance.Default));
            // Every tray notification here takes the id 0 with no tag, so a new one replaces the
            // last; Firebase gives each its own tag, so they stack.
            manager.Notify(TrayId, new Notification
            {
                ChannelId = TrayChannelId, Title = notification.Title, Text = notification.Body, AutoCancel = true,
                ContentIntent = PendingIntent.GetActivity(null, System.Threading.Interlocked.Increment(ref requestCodes), intent, PendingIntentFlags.OneShot)
            });
        }

        static FirebaseMessagingService Service() =>
            (FirebaseMessagingService)System.Activator.CreateInstance(ActivityHost.FindByAction("com.google.firebase.MESSAGING_EVENT", typeof(FirebaseMessagingService))
                ?? throw new System.InvalidOperationException("The app has no FirebaseMessagingService with the MESSAGING_EVENT intent filter."));
    }

    public class FirebaseMessagingService : Service
    {
        public virtual void OnNewToken(string token)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    public class RemoteMessage(IDictionary<string, string> data, RemoteMessage.Notification notification = null) : Java.Lang.Object
    {
        public IDictionary<string, string> Data { get; } = data ?? new Dictionary<string, string>();

        public Notification GetNotification() => notification;

        public class Notification : Java.Lang.Object
        {
            public string Title { get; set; }
            public string Body { get; set; }
            public string ClickAction { get; set; }
            public string Sound { get; set; }
            public string Color { get; set; }
            public string Icon { get; set; }
        }
    }
}
