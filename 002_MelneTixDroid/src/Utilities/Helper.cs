using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using FFImageLoading;
using Plugin.CurrentActivity;
using MelneTix.Droid.Controls.Common;

namespace MelneTix.Droid.Utilities
{
    /// <summary>
    /// Android helpers shared by the views, controls and services.
    /// </summary>
    public static class Helper
    {

        /// <summary>
        /// Set once in Setup; it shows the busy overlay and messages for the whole app.
        /// </summary>
        public static CalnetroProgress Progress { get; set; }

        /// <summary>
        /// There is no licence key for the PDF viewer in this app, so none is registered and the
        /// viewer stays unlicensed.
        /// </summary>
        public static string SyncfusionKey => null;

        /// <summary>
        /// The activity last created or resumed; each activity registers itself (BaseActivity,
        /// IntentFilterActivity). Null until the first one does.
        /// </summary>
        public static Activity CurrentActivity => CrossCurrentActivity.Current.Activity;

        public static int ConvertDpToPx(int dp)
        {
            return (int)(TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, Application.Context.Resources.DisplayMetrics) + 0.5f);
        }

        /// <summary>
        /// Large and extra-large screens count as tablets.
        /// </summary>
        public static bool IsTabletDevice()
        {
            return (Application.Context.Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask) >= ScreenLayout.SizeLarge;
        }

        /// <summary>
        /// Loads a picture by its URL into the view, with the placeholder while it loads or when it
        /// cannot; no URL leaves the view as it is.
        /// </summary>
        public static void LoadImage(Android.Widget.ImageView view, string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                ImageService.Instance.LoadUrl(url).LoadingPlaceholder("ic_placeholder.jpg", FFImageLoading.Work.ImageSource.CompiledResource)
                    .ErrorPlaceholder("ic_placeholder.jpg", FFImageLoading.Work.ImageSource.CompiledResource).Into(view);
            }
        }

        public static Typeface GetCustomBoldFont()
        {
            return Typeface.DefaultBold;
        }

        public static Typeface GetCustomRegularFont()
        {
            return Typeface.Default;
        }
    }
}
