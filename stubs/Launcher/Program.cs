// Stand-in for the host's part: starts the backend stand-in and the app's MainLauncher activity, as
// Android would, and prints the screen that comes up.
using System;
using System.Diagnostics;
using System.Threading;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MelneTix.Droid;
using MelneTix.Server;

namespace MelneTix.Launcher
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var server = ServerHost.Start();
            ActivityHost.MetaDataOverrides["BaseUrl"] = ServerHost.BaseUrl(server);
            var splash = ActivityHost.Start<SplashScreen>();
            var watch = Stopwatch.StartNew();
            while (ActivityHost.Current == splash && watch.Elapsed < TimeSpan.FromSeconds(30))
            {
                Thread.Sleep(50);
            }
            var screen = ActivityHost.Current;
            Console.WriteLine("Screen: " + screen?.GetType().Name);
            Print(screen?.ContentView, "  ");
            ServerHost.Stop(server);
            return screen == null || screen == splash ? 1 : 0;
        }

        private static void Print(View view, string indent)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                return;
            }
            var text = (view as TextView)?.Text;
            var name = view.Id != 0 ? ResourceIdManager.GetName(view.Id) : null;
            if (!string.IsNullOrEmpty(text) || name != null)
            {
                Console.WriteLine(indent + view.GetType().Name + (name != null ? " " + name : "") + (string.IsNullOrEmpty(text) ? "" : ": " + text));
            }
            var group = view as ViewGroup;
            for (var i = 0; group != null && i < group.ChildCount; i++)
            {
                Print(group.GetChildAt(i), indent + "  ");
            }
        }
    }
}
