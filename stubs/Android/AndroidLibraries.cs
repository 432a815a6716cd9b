// Stand-in for the small Android libraries (FFImageLoading, AndroidHUD, Syncfusion, Xamarin.MP4Transcoder, ImageViews, PhotoView, CircleImageView, VAlertDialogDroid): only the members MelneTix calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using FFImageLoading.Cache;
using FFImageLoading.Work;

namespace FFImageLoading
{
    public class ImageService
    {
        static readonly HttpClient Http = new HttpClient();
        readonly ConcurrentDictionary<string, byte[]> cache = new ConcurrentDictionary<string, byte[]>();

        public static ImageService Instance { get; } = new ImageService();

        public TaskParameter LoadUrl(string url) => new TaskParameter(url);

        public Task InvalidateCacheEntryAsync(string key, CacheType cacheType, bool removeSimilar = false)
        {
            foreach (var entry in cache.Keys.Where(k => k == key || (removeSimilar && k.StartsWith(key))))
            {
                cache.TryRemove(entry, out _);
            }
            return Task.CompletedTask;
        }

        internal async Task<byte[]> Fetch(string url) => cache.TryGetValue(url, out var bytes) ? bytes
            : cache[url] = File.Exists(url) ? File.ReadAllBytes(url) : await Http.GetByteArrayAsync(url);
    }

    public static class TaskParameterExtensions
    {
        public static TaskParameter Into(this TaskParameter parameters, ImageView imageView)
        {
            parameters.Work = parameters.Run(imageView);
            return parameters;
        }
    }
}

namespace FFImageLoading.Work
{
    public enum ImageSource
    {
        Filepath, Url, ApplicationBundle, CompiledResource
    }

    public class TaskParameter(string url)
    {
        public string Url { get; } = url;
        public string LoadingPlaceholderPath { get; private set; }
        public string ErrorPlaceholderPath { get; private set; }
        public int RetryCount { get; private set; }
        public int RetryDelayInMs { get; private set; }
        public Task Work { get; internal set; }

        public TaskParameter LoadingPlaceholder(string path, ImageSource source) => this.With(() => LoadingPlaceholderPath = path);

        public TaskParameter ErrorPlaceholder(string path, ImageSource source) => this.With(() => ErrorPlaceholderPath = path);

        /// <summary>
        /// Both sizes are ignored and the full image is kept; FFImageLoading scales the decoded
        /// image down.
        /// </summary>
        public TaskParameter DownSample(int width = 0, int height = 0) => this;

        public TaskParameter Retry(int retryCount, int millisecondDelay) => this.With(() => (RetryCount, RetryDelayInMs) = (retryCount, millisecondDelay));

        internal async Task Run(ImageView view)
        {
            Placeholder(view, LoadingPlaceholderPath);
            for (var attempt = 0; attempt <= RetryCount; attempt++)
            {
                try
                {
                    var bytes = await ImageService.Instance.Fetch(Url);
                    view.SetImageBitmap(BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length));
                    return;
                }
                catch (Exception e) when (e is HttpRequestException || e is IOException || e is ArgumentException || e is InvalidOperationException)
                {
                    await Task.Delay(attempt < RetryCount ? RetryDelayInMs : 0);
                }
            }
            Placeholder(view, ErrorPlaceholderPath);
        }

        static void Placeholder(ImageView view, string path)
        {
            if (path != null)
            {
                // The ImageSource argument was dropped, so every placeholder is looked up as a
                // drawable resource named after the file, without its extension.
                view.SetImageResource(ResourceIdManager.GetId("drawable", System.IO.Path.GetFileNameWithoutExtension(path)));
            }
        }
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory, Disk, All
    }
}


namespace AndroidHUD
{
    public enum MaskType
    {
        None = 1, Clear = 2, Black = 3
    }

    public class AndHUD
    {
        public static AndHUD Shared { get; } = new AndHUD();
        public bool IsShowing { get; private set; }
        public string CurrentStatus { get; private set; }
        public List<string> History { get; } = new List<string>();

        /// <summary>
        /// Only the status is recorded, and the progress, mask and timeout are ignored. A null
        /// status counts as not showing, though AndHUD shows a spinner for it and hides it once the
        /// timeout ends.
        /// </summary>
        public void Show(Context context, string status = null, int progress = -1, MaskType maskType = MaskType.Black, TimeSpan? timeout = null) => Record(status);

        public void ShowSuccessWithStatus(Context context, string status, MaskType maskType = MaskType.Black, TimeSpan? timeout = null) => Record(status);

        public void ShowToast(Context context, string status, MaskType maskType = MaskType.Black, TimeSpan? timeout = null) => Record(status);

        public void Dismiss(Context context = null) => Record(null);

        void Record(string status)
        {
            lock (History)
            {
                (IsShowing, CurrentStatus) = (status != null, status);
                if (status != null)
                {
                    History.Add(status);
                }
            }
        }
    }
}

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static string RegisteredKey { get; private set; }

        // No licence key exists for this product here, so no key can be validated.
        public static bool IsLicenseValid => false;

        public static void RegisterLicense(string licenseKey) => RegisteredKey = licenseKey;
    }
}

namespace Syncfusion.SfPdfViewer.Android
{
    public class SfPdfViewer(Context context, IAttributeSet attrs = null) : FrameLayout(context, attrs)
    {
        public byte[] Document { get; private set; }
        public bool ShowsUnlicensedBanner { get; private set; }
        public string BannerText => ShowsUnlicensedBanner ? "Unlicensed PDF viewer: no valid licence is registered." : null;

        public void LoadDocument(Stream stream)
        {
            using var copy = new MemoryStream();
            stream.CopyTo(copy);
            Document = copy.ToArray();
            // The bytes are kept and nothing is rendered.
            ShowsUnlicensedBanner = !Syncfusion.Licensing.SyncfusionLicenseProvider.IsLicenseValid;
        }
    }
}

namespace Xamarin.MP4Transcoder
{
    public class Transcoder
    {
        public int Height { get; private set; }

        public static Transcoder For720pFormat() => new Transcoder { Height = 720 };

        // The stand-in device has no video codec: the output is a copy of the input.
        public Task ConvertAsync(Java.IO.File source, Java.IO.File destination) => Task.Run(() => File.Copy(source.Path, destination.Path, true));
    }
}

namespace ImageViews.Photo
{
    public class PhotoView(Context context, IAttributeSet attrs = null) : ImageView(context, attrs);
}


namespace Com.Github.Chrisbanes.PhotoView
{
    public class PhotoView(Context context, IAttributeSet attrs = null) : ImageView(context, attrs);
}

namespace Refractored.Controls
{
    public class CircleImageView(Context context, IAttributeSet attrs = null) : ImageView(context, attrs);
}

