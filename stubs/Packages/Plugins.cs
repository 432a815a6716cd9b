// Stand-in for the Xamarin Plugin.* packages (not served here): only the members MelneTix calls, answered from StandIn.Device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;
using Plugin.FilePicker.Abstractions;
using Plugin.Geolocator.Abstractions;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using Plugin.Share.Abstractions;
using StandIn;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Full,
        MaxWidthHeight
    }

    public enum CameraDevice
    {
        Rear,
        Front
    }

    public class PickMediaOptions
    {
        public int CompressionQuality { get; set; } = 100;
        public int MaxWidthHeight { get; set; }
        public PhotoSize PhotoSize { get; set; }
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
        public bool SaveMetaData { get; set; } = true;
        public CameraDevice DefaultCamera { get; set; }
    }

    public class StoreVideoOptions
    {
        public bool SaveToAlbum { get; set; }
        public TimeSpan DesiredLength { get; set; }
        public CameraDevice DefaultCamera { get; set; }
    }

    public class MediaFile
    {
        private readonly byte[] _bytes;

        public MediaFile(string path, byte[] bytes)
        {
            Path = path;
            _bytes = bytes;
        }

        public string Path { get; }

        public Stream GetStream() => new MemoryStream(_bytes ?? File.ReadAllBytes(Path));
    }
}

namespace Plugin.Media
{
    public class CrossMedia
    {
        public static CrossMedia Current { get; } = new CrossMedia();

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Next(Device.Photos);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Next(Device.Photos);

        public Task<MediaFile> PickVideoAsync() => Next(Device.Videos);

        public Task<MediaFile> TakeVideoAsync(StoreVideoOptions options) => Next(Device.Videos);

        /// <summary>
        /// The options are ignored, so no camera or picker opens and nothing is resized or
        /// compressed; the next queued item is returned, or null when the queue is empty, as the
        /// plugin gives when the user cancels.
        /// </summary>
        private static Task<MediaFile> Next(System.Collections.Concurrent.ConcurrentQueue<MediaItem> queue)
        {
            return Task.FromResult(queue.TryDequeue(out var item) ? new MediaFile(item.Path, item.Bytes) : null);
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
        Camera,
        Location,
        Microphone,
        Storage
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }
}

namespace Plugin.Permissions
{
    public class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(Device.StatusOf(permission));

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            // No prompt is shown: each distinct permission is answered with its current status.
            return Task.FromResult(permissions.Distinct().ToDictionary(p => p, Device.StatusOf));
        }

        // The stand-in user has ticked "never ask again": a refused permission gets no rationale.
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);
    }
}

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform
    {
        Unknown,
        Android,
        iOS
    }
}

namespace Plugin.DeviceInfo
{
    public class CrossDeviceInfo
    {
        public static CrossDeviceInfo Current { get; } = new CrossDeviceInfo();

        public Abstractions.Platform Platform => Enum.TryParse(Device.Platform, true, out Abstractions.Platform p) ? p : Abstractions.Platform.Unknown;
    }
}

namespace Plugin.Share.Abstractions
{
    public record ShareColor(int R, int G, int B);

    public class BrowserOptions
    {
        public bool UseSafariWebViewController { get; set; }
        public ShareColor SafariBarTintColor { get; set; }
        public ShareColor SafariControlTintColor { get; set; }
    }
}

namespace Plugin.Share
{
    public class CrossShare
    {
        public static CrossShare Current { get; } = new CrossShare();

        public Task<bool> OpenBrowser(string url, BrowserOptions options = null)
        {
            // The URL is only recorded and the options are ignored, and no browser opens.
            Device.OpenUrl(url);
            return Task.FromResult(true);
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public record Position(double Latitude, double Longitude, DateTimeOffset Timestamp);
}

namespace Plugin.Geolocator
{
    public class CrossGeolocator
    {
        public static CrossGeolocator Current { get; } = new CrossGeolocator();

        public bool IsGeolocationEnabled => Device.GpsEnabled;

        public double DesiredAccuracy { get; set; } = 100;

        public Task<Position> GetPositionAsync(TimeSpan? timeout = null)
        {
            if (!Device.GpsEnabled)
            {
                throw new InvalidOperationException("Location services are turned off.");
            }
            // The timeout and DesiredAccuracy are ignored, and a fix comes back at once.
            return Task.FromResult(Device.Fix((latitude, longitude, time) => new Position(latitude, longitude, time)));
        }
    }
}

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string filePath, byte[] dataArray)
        {
            FilePath = filePath;
            FileName = Path.GetFileName(filePath);
            DataArray = dataArray ?? File.ReadAllBytes(filePath);
        }

        public byte[] DataArray { get; }
        public string FileName { get; }
        public string FilePath { get; }
    }
}

namespace Plugin.FilePicker
{
    public class CrossFilePicker
    {
        public static CrossFilePicker Current { get; } = new CrossFilePicker();

        public Task<FileData> PickFile(string[] allowedTypes = null)
        {
            // No picker opens and allowedTypes is ignored; an empty queue gives null.
            return Task.FromResult(Device.Files.TryDequeue(out var item) ? new FileData(item.Path, item.Bytes) : null);
        }
    }
}

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);
}

namespace Plugin.Connectivity
{
    public class CrossConnectivity
    {
        public static CrossConnectivity Current { get; } = new CrossConnectivity();

        public bool IsConnected => Device.IsConnected;

        public event ConnectivityChangedEventHandler ConnectivityChanged;

        internal void Raise(bool isConnected)
        {
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = isConnected });
        }
    }
}

namespace Plugin.VersionTracking
{
    public class CrossVersionTracking
    {
        public static CrossVersionTracking Current { get; } = new CrossVersionTracking();

        public string CurrentVersion => Device.AppVersion;

        /// <summary>
        /// This records nothing, unlike the plugin, which keeps a version history.
        /// </summary>
        public void Track()
        {
        }
    }
}

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        /// <summary>
        /// This holds only what is assigned, whereas the plugin tracks the current activity by
        /// itself once it is initialized.
        /// </summary>
        public Android.App.Activity Activity { get; set; }
    }
}
