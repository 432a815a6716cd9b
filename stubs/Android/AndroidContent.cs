// Stand-in for Android.Content / .Res / .PM (no Android workload here): contexts, intents, resources, assets, package manager; only the members MelneTix calls.
using System;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string NotificationService = "notification";
        public const string LocationService = "location";

        public virtual Context ApplicationContext => Application.Context;
        public virtual AssetManager Assets => AssetManager.Shared;
        public virtual Resources Resources => Resources.Shared;
        public virtual string PackageName => ActivityHost.PackageName;
        public virtual PackageManager PackageManager => PackageManager.Shared;
        public virtual Java.IO.File FilesDir => Dir("files");
        public virtual Java.IO.File CacheDir => Dir("cache");

        public virtual Java.IO.File GetExternalFilesDir(string type) => Dir(System.IO.Path.Combine("external", "files", type ?? ""));

        public string GetString(int resId) => Resources.GetString(resId);

        public virtual Java.Lang.Object GetSystemService(string name) => name switch
        {
            LayoutInflaterService => LayoutInflater.From(this),
            NotificationService => NotificationManager.FromContext(this),
            LocationService => LocationManager.FromContext(this),
            _ => null
        };

        public virtual void StartActivity(Intent intent) => ActivityHost.StartActivity(this, intent);

        static Java.IO.File Dir(string relative) => new Java.IO.File(Directory.CreateDirectory(System.IO.Path.Combine(ActivityHost.DataDirectory, relative)).FullName);
    }

    public class ContextWrapper : Context
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTask = 0x8000, ClearTop = 0x4000000, NewTask = 0x10000000, SingleTop = 0x20000000, NoHistory = 0x40000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent()
        {
        }

        public Intent(Context packageContext, System.Type type) => ComponentType = type;

        public Intent(string action, Android.Net.Uri uri = null) => (Action, Data) = (action, uri);

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public System.Type ComponentType { get; set; }
        /// <summary>
        /// The getter returns the held bundle itself, so changes to it reach the intent; Android's
        /// getExtras returns a copy.
        /// </summary>
        public Bundle Extras { get; internal set; }

        public Intent AddFlags(ActivityFlags flags) => this.With(() => Flags |= flags);

        public Intent SetDataAndType(Android.Net.Uri data, string type) => this.With(() => (Data, Type) = (data, type));

        public Intent PutExtra(string name, string value) => this.With(() => (Extras ??= new Bundle()).PutString(name, value));

        public Intent PutExtra(string name, bool value) => this.With(() => (Extras ??= new Bundle()).PutBoolean(name, value));

        public string GetStringExtra(string name) => Extras?.GetString(name);

        /// <summary>
        /// Android also compares package, categories, identifier and, for the data, the full Uri;
        /// here only action, data text, type and component class count.
        /// </summary>
        public bool FilterEquals(Intent other) => other != null && (Action, Data?.ToString(), Type, ComponentType) == (other.Action, other.Data?.ToString(), other.Type, other.ComponentType);

        public override string ToString() => $"Intent {{ act={Action} dat={Data} typ={Type} cmp={ComponentType?.FullName} flg={Flags} {Extras} }}";
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public enum DialogButtonType
    {
        Neutral = -3, Negative = -2, Positive = -1
    }

    public class DialogClickEventArgs(int which) : EventArgs
    {
        public int Which { get; } = which;
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Shared = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
        public Configuration Configuration { get; } = new Configuration();

        public string GetString(int resId) => ResourceIdManager.GetValue(ResourceIdManager.GetKind(resId), ResourceIdManager.GetName(resId)) ?? throw new NotFoundException(resId);

        public Color GetColor(int resId) => ResourceIdManager.GetColor(resId) ?? throw new NotFoundException(resId);

        public ColorStateList GetColorStateList(int resId) => ColorStateList.ValueOf(GetColor(resId));

        /// <summary>
        /// Only the id and name are recorded and no image is decoded; Android returns a drawable
        /// loaded from the resource.
        /// </summary>
        public Drawable GetDrawable(int resId) => ResourceIdManager.GetName(resId) is string name ? new Drawable { ResourceId = resId, Name = name } : throw new NotFoundException(resId);

        public class NotFoundException(int resId) : Exception($"Resource ID #0x{resId:x} not found.");
    }

    [Flags]
    public enum ScreenLayout
    {
        SizeSmall = 1, SizeNormal = 2, SizeLarge = 3, SizeXlarge = 4, SizeMask = 15
    }

    public class Configuration : Java.Lang.Object
    {
        public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeNormal;
        public int SmallestScreenWidthDp { get; set; } = 360;
    }

    public class ColorStateList : Java.Lang.Object
    {
        public int DefaultColor { get; private set; }

        public static ColorStateList ValueOf(Color color) => new ColorStateList { DefaultColor = color.ToArgb() };
    }

    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Shared = new AssetManager();

        public static string Root { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets");

        public Stream Open(string fileName) => File.OpenRead(System.IO.Path.Combine(Root, fileName));
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1, MetaData = 128
    }

    public enum ScreenOrientation
    {
        Unspecified = -1, Landscape = 0, Portrait = 1, Sensor = 4
    }

    public enum LaunchMode
    {
        Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3
    }

    [Flags]
    public enum ConfigChanges
    {
        KeyboardHidden = 32, Orientation = 128, ScreenSize = 1024
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public Bundle MetaData { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Shared = new PackageManager();

        /// <summary>
        /// Any package name is accepted; Android throws PackageManager.NameNotFoundException for a
        /// package that is not installed.
        /// </summary>
        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags) => new ApplicationInfo
        {
            PackageName = packageName,
            MetaData = flags.HasFlag(PackageInfoFlags.MetaData) ? ActivityHost.ReadApplicationMetaData() : null
        };
    }
}
