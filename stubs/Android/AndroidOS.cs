// Stand-in for Android.OS / Util / Net / Provider / Media / Locations / Animation (no Android workload here): only the members MelneTix calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Java.Lang.Object Get(string key) => Java.Lang.Object.From(values.GetValueOrDefault(key));

        public void PutString(string key, string value) => values[key] = value;

        public string GetString(string key, string defaultValue = null) => values.GetValueOrDefault(key) as string ?? defaultValue;

        public void PutBoolean(string key, bool value) => values[key] = value;

        public override string ToString() => "Bundle[{" + string.Join(", ", values.Select(p => p.Key + "=" + Java.Lang.Object.From(p.Value))) + "}]";
    }

    public enum BuildVersionCodes
    {
        Kitkat = 19, Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33
    }

    public static class Build
    {
        public static string Manufacturer { get; set; } = "Android stand-in";
        public static string Model { get; set; } = "Stand-in device";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
            public static string Release { get; set; } = "13";
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
        public const string DirectoryPictures = "Pictures";
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
        int AttributeCount { get; }
    }

    public class XmlAttributeSet(IDictionary<string, string> attributes) : Java.Lang.Object, IAttributeSet
    {
        public IDictionary<string, string> Attributes { get; } = attributes;
        public int AttributeCount => Attributes.Count;
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2f;
        public float ScaledDensity { get; set; } = 2f;
        public int DensityDpi { get; set; } = 320;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }

    public enum ComplexUnitType
    {
        Px = 0, Dip = 1, Sp = 2
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) =>
            unit == ComplexUnitType.Dip ? value * metrics.Density : unit == ComplexUnitType.Sp ? value * metrics.ScaledDensity : value;
    }

    public static class Log
    {
        public static int Debug(string tag, string message)
        {
            // Returns 0; Android's Log.d returns the number of bytes written.
            Trace.WriteLine($"D/{tag}: {message}");
            return 0;
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text) => this.text = text;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme => text.Contains(':') ? text.Substring(0, text.IndexOf(':')) : null;

        public override string ToString() => text;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Ringtone = 1, Notification = 2, Alarm = 4, All = 7
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) =>
            Android.Net.Uri.Parse("content://settings/system/" + (type == RingtoneType.Notification ? "notification_sound" : type == RingtoneType.Alarm ? "alarm_alert" : "ringtone"));
    }

    public enum ThumbnailKind
    {
        MiniKind = 1, FullScreenKind = 2, MicroKind = 3
    }

    public static class ThumbnailUtils
    {
        // The stand-in device has no video decoder, so no frame can be extracted.
        public static Android.Graphics.Bitmap CreateVideoThumbnail(string filePath, ThumbnailKind kind) => null;
    }
}

namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        static readonly LocationManager Shared = new LocationManager();
        readonly ConcurrentDictionary<string, bool> enabled = new ConcurrentDictionary<string, bool>();

        public static LocationManager FromContext(Android.Content.Context context) => Shared;

        /// <summary>
        /// A provider counts as on until SetTestProviderEnabled turns it off; on a device the
        /// location settings decide, and setting a test provider there needs one to be added first.
        /// </summary>
        public bool IsProviderEnabled(string provider) => enabled.GetValueOrDefault(provider, true);

        public void SetTestProviderEnabled(string provider, bool on) => enabled[provider] = on;
    }
}

namespace Android.Animation
{
    public interface ITimeInterpolator
    {
        float GetInterpolation(float input);
    }
}

namespace Android.Views.Animations
{
    public interface IInterpolator : Android.Animation.ITimeInterpolator
    {
    }

    public class DecelerateInterpolator(float factor = 1f) : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => 1f - (float)Math.Pow(1f - input, 2 * factor);
    }

    public class AccelerateInterpolator(float factor = 1f) : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => (float)Math.Pow(input, 2 * factor);
    }
}

