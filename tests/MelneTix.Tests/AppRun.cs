using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Calnetro.Core.Network;
using Calnetro.Core.Session;
using MelneTix.Core.CommonBusiness;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Core.ViewModels.Common;
using MelneTix.Droid;
using MelneTix.Droid.Views.Employee;
using MelneTix.Droid.Views.Login;
using MelneTix.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using MvvmCross.Platforms.Android.Core;
using Newtonsoft.Json.Linq;
using Realms;

namespace MelneTix.Tests
{
    /// <summary>
    /// Starts a fresh backend stand-in and the app by its MainLauncher activity, as the launcher
    /// does, with an empty store on the device.
    /// </summary>
    public sealed class AppRun : IDisposable
    {
        public WebApplication Server { get; }

        public AppRun()
        {
            Server = ServerHost.Start();
            StandIn.Device.Reset();
            RealmConfiguration.DefaultDirectory = Path.Combine(Path.GetTempPath(), "melnetix-tests", Guid.NewGuid().ToString());
            ActivityHost.MetaDataOverrides["BaseUrl"] = ServerHost.BaseUrl(Server);
            Restart();
        }

        /// <summary>
        /// A new process of the app: what it kept in memory is gone, what it stored stays.
        /// </summary>
        public void Restart()
        {
            ActivityHost.Reset();
            MvxAndroidSetupSingleton.Reset();
            ExceptionPolicy.Reset();
            BaseAppSession.Current.Clear();
            BaseViewModel.CheckAppVersion = true;
            Realm.Reset();
            // The overlay and its count live in the process's memory too.
            typeof(MelneTix.Droid.Controls.Common.CalnetroProgress).GetField("ShowCount", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0);
            AndroidHUD.AndHUD.Shared.Dismiss();
            lock (AndroidHUD.AndHUD.Shared.History)
            {
                AndroidHUD.AndHUD.Shared.History.Clear();
            }
        }

        /// <summary>
        /// The server's in-memory data.
        /// </summary>
        public Store Store => ServerHost.GetStore(Server);

        public JObject ServerUser(string email)
        {
            return Store.Table("Users").First(u => (string)u["Email"] == email);
        }

        /// <summary>
        /// The seeded user with that email, as the server hands it out.
        /// </summary>
        public UserDto SeededUser(string email)
        {
            return Store.UserOut(ServerUser(email)).ToObject<UserDto>();
        }

        /// <summary>
        /// The last notification of that type the server recorded for the user, or null.
        /// </summary>
        public JObject Notification(string email, int type)
        {
            return Store.Table("Notifications").LastOrDefault(n => n.Guid("UserId") == ServerUser(email).Guid("Id") && n.Num("ObjectType") == type);
        }

        public void StoreOnDevice(string key, object value)
        {
            new KeyDataService().Save(key, value);
        }

        /// <summary>
        /// Starts the app with that seeded user stored as signed in.
        /// </summary>
        public Task<Activity> StartSignedIn(string email)
        {
            StoreOnDevice("CurrentUser", SeededUser(email));
            return Start();
        }

        public async Task<Activity> Start()
        {
            var splash = ActivityHost.Start<SplashScreen>();
            await splash.AppStartTask;
            return ActivityHost.Current;
        }

        /// <summary>
        /// Starts the app signed in as the seeded employee, past the password change and the face, on the home screen.
        /// </summary>
        public async Task StartEmployee()
        {
            var employee = ServerUser("employee@melnetix.test");
            employee["HasChangedPassword"] = employee["HasAddedFace"] = true;
            await StartSignedIn("employee@melnetix.test");
            await Screen<EmployeeMainView>();
        }

        /// <summary>
        /// Starts the app signed in as the seeded manager and opens the team hub's screen behind that button.
        /// </summary>
        public async Task OpenTeamScreen<T>(int button) where T : Activity
        {
            await StartSignedIn("admin@melnetix.test");
            await Screen<EmployeeMainView>();
            await Tap("Team");
            await Screen<TeamRequestsView>();
            Click(button);
            await Screen<T>();
        }

        /// <summary>
        /// Types the user and password on the login screen and taps Login.
        /// </summary>
        public static async Task LogIn(string user, string password)
        {
            await Screen<LoginView>();
            Type(Resource.Id.txtUsername, user);
            Type(Resource.Id.txtPassword, password);
            Click(Resource.Id.btnLogin);
        }

        /// <summary>
        /// Waits for the screen of that type to be on top.
        /// </summary>
        public static async Task<T> Screen<T>(int seconds = 10) where T : Activity
        {
            await Until(() => ActivityHost.Current is T screen && screen.IsResumed, seconds);
            return (T)ActivityHost.Current;
        }

        public static T View<T>(int id) where T : Android.Views.View
        {
            return ActivityHost.Current.FindViewById<T>(id);
        }

        /// <summary>
        /// Every shown view with that id on the screen, as list rows and grids repeat their ids.
        /// </summary>
        public static List<T> Views<T>(int id) where T : Android.Views.View
        {
            var found = new List<T>();
            void Walk(Android.Views.View view)
            {
                if (view == null || view.Visibility != Android.Views.ViewStates.Visible)
                {
                    return;
                }
                if (view.Id == id && view is T match)
                {
                    found.Add(match);
                }
                for (var i = 0; view is Android.Views.ViewGroup group && i < group.ChildCount; i++)
                {
                    Walk(group.GetChildAt(i));
                }
            }
            Walk(ActivityHost.Current?.ContentView);
            return found;
        }

        /// <summary>
        /// Taps the text once it shows, as a user taps a module button or a list row.
        /// </summary>
        public static Task Tap(string text)
        {
            var tapped = false;
            return Until(() => tapped = tapped || ActivityHost.Tap(text));
        }

        /// <summary>
        /// The texts of every shown view with that id, e.g. a column of a list.
        /// </summary>
        public static List<string> Texts(int id) => Views<Android.Widget.TextView>(id).Select(v => v.Text).ToList();

        public static void Type(int id, string text)
        {
            View<Android.Widget.EditText>(id).Text = text;
        }

        public static void Click(int id)
        {
            View<Android.Views.View>(id).PerformClick();
        }

        /// <summary>
        /// Presses the positive button of the alert on top.
        /// </summary>
        public static void Ok() => Press(Android.Content.DialogButtonType.Positive);

        /// <summary>
        /// Presses the negative button of the alert on top.
        /// </summary>
        public static void Cancel() => Press(Android.Content.DialogButtonType.Negative);

        /// <summary>
        /// Waits for the alert asking that question, then answers it yes or no.
        /// </summary>
        public static async Task Confirm(string question, bool yes = true)
        {
            await Until(() => LastAlert() == question);
            if (yes)
            {
                Ok();
            }
            else
            {
                Cancel();
            }
        }

        private static void Press(Android.Content.DialogButtonType button)
        {
            ActivityHost.TopDialog.GetButton((int)button).PerformClick();
        }

        /// <summary>
        /// Waits until the condition holds, as a screen does after a call to the server.
        /// </summary>
        public static async Task Until(Func<bool> condition, int seconds = 10)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(seconds))
            {
                await Task.Delay(20);
            }
            if (!condition())
            {
                throw new Xunit.Sdk.XunitException("not in time; on " + ActivityHost.Current?.GetType().Name);
            }
        }

        /// <summary>
        /// A text of the app in its default language, or in hi-IN.
        /// </summary>
        public static string Text(string key, string language = "")
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Assets", "MelneTixAppRes", "text", language, "strings.json");
            return (string)JObject.Parse(File.ReadAllText(path))[key];
        }

        /// <summary>
        /// The message of the last alert the app showed.
        /// </summary>
        public static string LastAlert()
        {
            lock (Dialog.Shown)
            {
                return (Dialog.Shown.LastOrDefault() as AndroidX.AppCompat.App.AlertDialog)?.Message;
            }
        }

        /// <summary>
        /// The phone's network, on which each call to one of those endpoints fails to connect; set
        /// once the app has started, it holds until the run ends.
        /// </summary>
        internal class Unreachable(params string[] endpoints) : BaseNetworkScopeFactory
        {
            protected override HttpMessageHandler CreateHandler() => new Failing(endpoints) { InnerHandler = base.CreateHandler() };

            private class Failing(string[] endpoints) : DelegatingHandler
            {
                protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token) =>
                    endpoints.Any(request.RequestUri.AbsolutePath.EndsWith) ? throw new HttpRequestException("unreachable") : base.SendAsync(request, token);
            }
        }

        /// <summary>
        /// The server goes first, so no reply can reach the app after this run; the screens' last
        /// replies are given a moment to land before the next run lays a new store. A network that a
        /// test made fail is whole again for the next run.
        /// </summary>
        public void Dispose()
        {
            ServerHost.Stop(Server);
            System.Threading.Thread.Sleep(500);
            ActivityHost.Reset();
            BaseNetworkScopeFactory.Factory = new BaseNetworkScopeFactory();
        }
    }
}
