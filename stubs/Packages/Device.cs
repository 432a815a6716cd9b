// Stand-in for the phone behind the package stand-ins (Plugin.*, Xamarin.Essentials): only a test or the launcher sets it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Plugin.Permissions.Abstractions;

namespace StandIn
{
    public record MediaItem(string Path, byte[] Bytes);

    public static class Device
    {
        private static bool _isConnected = true;
        private static string _idiom = "Phone";

        public static double Latitude { get; set; }
        public static double Longitude { get; set; }

        // The one switch of GPS, which the Android location manager's provider follows too.
        public static bool GpsEnabled
        {
            get => Android.Locations.LocationManager.FromContext(null).IsProviderEnabled(Android.Locations.LocationManager.GpsProvider);
            set => Android.Locations.LocationManager.FromContext(null).SetTestProviderEnabled(Android.Locations.LocationManager.GpsProvider, value);
        }
        public static DateTimeOffset? LastFix { get; set; }
        public static Dictionary<Permission, PermissionStatus> Permissions { get; } = new Dictionary<Permission, PermissionStatus>();
        public static ConcurrentQueue<MediaItem> Photos { get; } = new ConcurrentQueue<MediaItem>();
        public static ConcurrentQueue<MediaItem> Videos { get; } = new ConcurrentQueue<MediaItem>();
        public static ConcurrentQueue<MediaItem> Files { get; } = new ConcurrentQueue<MediaItem>();
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static string AppVersion { get; set; } = "1.0";
        public static string Platform { get; set; } = "Android";
        public static string Model { get; set; } = "StandIn";
        public static string Manufacturer { get; set; } = "StandIn";
        public static string OsVersion { get; set; } = "10";

        /// <summary>
        /// A "Tablet" also has a large screen in the Android configuration, a "Phone" a normal one.
        /// </summary>
        public static string Idiom
        {
            get { return _idiom; }
            set
            {
                _idiom = value;
                Android.App.Application.Context.Resources.Configuration.ScreenLayout =
                    value == "Tablet" ? Android.Content.Res.ScreenLayout.SizeLarge : Android.Content.Res.ScreenLayout.SizeNormal;
            }
        }

        public static bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                var changed = _isConnected != value;
                _isConnected = value;
                if (changed)
                {
                    Plugin.Connectivity.CrossConnectivity.Current.Raise(value);
                }
            }
        }

        /// <summary>
        /// A fresh fix: LastFix becomes now, and the position is made with that time.
        /// </summary>
        public static T Fix<T>(Func<double, double, DateTimeOffset, T> position)
        {
            LastFix = DateTimeOffset.UtcNow;
            return position(Latitude, Longitude, LastFix.Value);
        }

        public static PermissionStatus StatusOf(Permission permission)
        {
            lock (Permissions)
            {
                return Permissions.TryGetValue(permission, out var status) ? status : PermissionStatus.Granted;
            }
        }

        public static void OpenUrl(string url)
        {
            lock (OpenedUrls)
            {
                OpenedUrls.Add(url);
            }
        }

        public static void Reset()
        {
            Latitude = Longitude = 0;
            GpsEnabled = true;
            LastFix = null;
            Permissions.Clear();
            Photos.Clear();
            Videos.Clear();
            Files.Clear();
            OpenedUrls.Clear();
            AppVersion = "1.0";
            Platform = "Android";
            Idiom = "Phone";
            IsConnected = true;
        }
    }
}
