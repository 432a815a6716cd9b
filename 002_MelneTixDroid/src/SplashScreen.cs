/*
 * Defines the launcher activity, shown with the splash theme and layout while MvvmCross's splash
 * base starts the app. NoHistory keeps it out of the back stack.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using MelneTix.Core;
using MvvmCross;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Android.Util;

namespace MelneTix.Droid
{
    [Activity(
           Theme = "@style/Theme.Splash",
           MainLauncher = true,
           NoHistory = true
       )]
    [MvxActivityPresentation]
    public class SplashScreen : MvxSplashScreenActivity
    {
        public SplashScreen()
            : base(Resource.Layout.activity_splashscreen)
        {
        }
    }

}
