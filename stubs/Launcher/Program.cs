// Stand-in for the host's part: starts the backend stand-in and the app's MainLauncher activity, as
// Android would (on a tablet with --tablet), and prints the screen that comes up; lines typed on its
// input then tap and type on the screen as a user would, and each prints the screen again, with the toasts,
// overlays, browser pages and the backend's outgoing messages (an OTP, a reset code) shown meanwhile. --app-version sets the phone's app version. Firebase
// gives the app its token once it is up, and "push" sends it a message as Firebase would.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MelneTix.Droid;
using MelneTix.Server;
using MvvmCross.Platforms.Android.Binding.Views;

namespace MelneTix.Launcher
{
    public static class Program
    {
        // How many toasts, overlays, browser visits and outgoing messages were printed already.
        private static int _toasts, _overlays, _urls, _messages;
        private static Store _store;

        public static int Main(string[] args)
        {
            StandIn.Device.Idiom = args.Contains("--tablet") ? "Tablet" : "Phone";
            var version = Array.IndexOf(args, "--app-version");
            StandIn.Device.AppVersion = version >= 0 && version + 1 < args.Length ? args[version + 1] : StandIn.Device.AppVersion;
            var server = ServerHost.Start();
            _store = ServerHost.GetStore(server);
            ActivityHost.MetaDataOverrides["BaseUrl"] = ServerHost.BaseUrl(server);
            // The app's store lives with the device's data, so removing that folder starts the phone afresh.
            Realms.RealmConfiguration.DefaultDirectory = Path.Combine(ActivityHost.DataDirectory, "realm");
            var splash = ActivityHost.Start<SplashScreen>();
            var watch = Stopwatch.StartNew();
            while (ActivityHost.Current == splash && watch.Elapsed < TimeSpan.FromSeconds(30))
            {
                Thread.Sleep(50);
            }
            var screen = ActivityHost.Current;
            if (screen != null && screen != splash)
            {
                Firebase.Messaging.CloudMessaging.IssueToken("launcher-device-token");
            }
            // The first screen's own loads are let land before it is shown.
            Thread.Sleep(1000);
            PrintScreen();
            // What a user does on the screen, one line each: click <id>, tap <text>, type <id> <text>, row <id> <n> [<view id>], ok, cancel, back;
            // push <click_action> (Firebase delivers a message), notification <id> (a tap on it).
            string line;
            while (screen != null && screen != splash && (line = Console.ReadLine()) != null && line != "quit")
            {
                var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    Stock();
                    Act(words);
                }
                catch (Exception e) when (e is IndexOutOfRangeException or NullReferenceException or FormatException or ArgumentException or System.Collections.Generic.KeyNotFoundException)
                {
                    Console.WriteLine("? click <id> | tap <text> | type <id> <text> | row <id> <n> [<view id>] | ok | cancel | back | push <click_action> | notification <id> | quit");
                }
                Thread.Sleep(1000);
                PrintScreen();
            }
            ServerHost.Stop(server);
            return screen == null || screen == splash ? 1 : 0;
        }

        private static void Act(string[] words)
        {
            // Only click, type and row act on a view of the screen; the others work with no screen up too.
            View view() => ActivityHost.Current.FindViewById<View>(ResourceIdManager.GetId("id", words[1]));
            switch (words[0])
            {
                case "click": view().PerformClick(); break;
                case "type": ((EditText)view()).Text = words.Length > 2 ? words[2] : ""; break;
                case "row":
                    // row <id> <n> taps row n itself; row <id> <n> <view id> taps that view inside row n.
                    var target = words[2].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    var row = ((ViewGroup)view()).GetChildAt(int.Parse(target[0]));
                    (target.Length > 1 ? row.FindViewById<View>(ResourceIdManager.GetId("id", target[1])) : row).PerformClick();
                    break;
                case "ok": case "cancel": ActivityHost.TopDialog.GetButton((int)(words[0] == "ok" ? DialogButtonType.Positive : DialogButtonType.Negative)).PerformClick(); break;
                case "tap": ActivityHost.Tap(string.Join(" ", words.Skip(1))); break;
                case "back": ActivityHost.Back(); break;
                case "push": Firebase.Messaging.CloudMessaging.Send(Push(words[1])); break;
                case "notification": TapNotification(int.Parse(words[1])); break;
                default: throw new ArgumentException(words[0]);
            }
        }

        /// <summary>
        /// A message as the backend sends it: a notification naming its click_action, and data.
        /// </summary>
        private static Firebase.Messaging.RemoteMessage Push(string clickAction) => new Firebase.Messaging.RemoteMessage(
            new System.Collections.Generic.Dictionary<string, string> { ["ObjectId"] = Guid.NewGuid().ToString(), ["TenantId"] = "melnetix", ["click_action"] = clickAction },
            new Firebase.Messaging.RemoteMessage.Notification { Title = "MelneTix", Body = clickAction, ClickAction = clickAction });

        /// <summary>
        /// A tap on a shown notification sends its intent; an auto-cancel one leaves the tray.
        /// </summary>
        private static void TapNotification(int id)
        {
            var posted = NotificationManager.FromContext(null).Posted;
            var notification = posted[id];
            if (notification.AutoCancel)
            {
                posted.Remove(id);
            }
            notification.ContentIntent.Send();
        }

        // The phone's camera and files always have a picture and a PDF to give (e.g. an expense's supporting document).
        private static void Stock()
        {
            var folder = Directory.CreateDirectory(Path.Combine(ActivityHost.DataDirectory, "media")).FullName;
            if (StandIn.Device.Photos.IsEmpty)
            {
                File.WriteAllBytes(Path.Combine(folder, "receipt.jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 0x10, 0x4A, 0x46, 0x49, 0x46, 0, 0xFF, 0xD9 });
                StandIn.Device.Photos.Enqueue(new StandIn.MediaItem(Path.Combine(folder, "receipt.jpg"), null));
            }
            if (StandIn.Device.Files.IsEmpty)
            {
                File.WriteAllText(Path.Combine(folder, "bill.pdf"), "%PDF-1.4\n1 0 obj << /Type /Page >> endobj\n%%EOF\n");
                StandIn.Device.Files.Enqueue(new StandIn.MediaItem(Path.Combine(folder, "bill.pdf"), null));
            }
        }

        private static void PrintScreen()
        {
            var screen = ActivityHost.Current;
            Console.WriteLine("Screen: " + screen?.GetType().Name);
            Print(screen?.ContentView, "  ");
            var dialog = ActivityHost.TopDialog;
            if (dialog != null)
            {
                Console.WriteLine("Dialog: " + dialog.Title + " " + dialog.Message);
                Print(dialog.View, "  ");
            }
            foreach (var posted in NotificationManager.FromContext(null).Posted)
            {
                Console.WriteLine("Notification " + posted.Key + ": " + posted.Value.Title + " " + posted.Value.Text);
            }
            // What came and went since the last printout: toasts, overlays (the one still up, if none came) and pages opened in the browser.
            var hud = AndroidHUD.AndHUD.Shared;
            PrintNew("Toast: ", ((Acr.UserDialogs.RecordingUserDialogs)Acr.UserDialogs.UserDialogs.Instance).Toasts, ref _toasts);
            if (!PrintNew("Overlay: ", hud.History, ref _overlays) && hud.IsShowing)
            {
                Console.WriteLine("Overlay: " + hud.CurrentStatus);
            }
            PrintNew("Browser: ", StandIn.Device.OpenedUrls, ref _urls);
            lock (_store.Lock)
            {
                PrintNew("Message to ", _store.Table("Outbox").Select(m => m["To"] + ": " + m["Body"]).ToList(), ref _messages);
            }
        }

        private static bool PrintNew(string label, System.Collections.Generic.List<string> shown, ref int printed)
        {
            lock (shown)
            {
                var fresh = shown.Skip(printed).ToList();
                fresh.ForEach(text => Console.WriteLine(label + text));
                printed = shown.Count;
                return fresh.Count > 0;
            }
        }

        private static void Print(View view, string indent, bool chosen = false)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
            {
                return;
            }
            var text = (view as TextView)?.Text;
            text = string.IsNullOrEmpty(text) && view is EditText field ? "(" + field.Hint + ")" : text;
            var name = view.Id != 0 ? ResourceIdManager.GetName(view.Id) : null;
            if (!string.IsNullOrEmpty(text) || name != null)
            {
                var state = view is CheckBox box ? (box.Checked ? " [x]" : " [ ]") : view.Parent is MvxSpinner ? (chosen ? " [x]" : " [ ]") : "";
                Console.WriteLine(indent + view.GetType().Name + (name != null ? " " + name : "") + state + (string.IsNullOrEmpty(text) ? "" : ": " + text));
            }
            // A spinner's chosen item is marked as a check box's state is.
            var group = view as ViewGroup;
            var choice = view is MvxSpinner { ItemsSource: not null } spinner ? spinner.ItemsSource.Cast<object>().ToList().IndexOf(spinner.SelectedItem) : -1;
            for (var i = 0; group != null && i < group.ChildCount; i++)
            {
                Print(group.GetChildAt(i), indent + "  ", i == choice);
            }
        }
    }
}
