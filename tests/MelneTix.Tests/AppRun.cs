using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Calnetro.Core.Session;
using MelneTix.Core.CommonBusiness;
using MelneTix.Core.Security.Contract.Dto;
using MelneTix.Droid;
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
            ActivityHost.Reset();
            MvxAndroidSetupSingleton.Reset();
            ExceptionPolicy.Reset();
            BaseAppSession.Current.Clear();
            StandIn.Device.Reset();
            Realm.Reset();
            RealmConfiguration.DefaultDirectory = Path.Combine(Path.GetTempPath(), "melnetix-tests", Guid.NewGuid().ToString());
            ActivityHost.MetaDataOverrides["BaseUrl"] = ServerHost.BaseUrl(Server);
        }

        /// <summary>
        /// The seeded user with that email, as the server hands it out.
        /// </summary>
        public UserDto SeededUser(string email)
        {
            var row = ServerHost.GetStore(Server).Table("Users").First(u => (string)u["Email"] == email);
            return ServerHost.GetStore(Server).UserOut(row).ToObject<UserDto>();
        }

        public void StoreOnDevice(string key, object value)
        {
            new KeyDataService().Save(key, value);
        }

        public async Task<Activity> Start()
        {
            var splash = ActivityHost.Start<SplashScreen>();
            await splash.AppStartTask;
            return ActivityHost.Current;
        }

        /// <summary>
        /// Waits for the screen of that type to be on top.
        /// </summary>
        public static async Task<T> Screen<T>(int seconds = 10) where T : Activity
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!(ActivityHost.Current is T) && watch.Elapsed < TimeSpan.FromSeconds(seconds))
            {
                await Task.Delay(20);
            }
            Assert(ActivityHost.Current is T, "expected " + typeof(T).Name + ", on " + ActivityHost.Current?.GetType().Name);
            return (T)ActivityHost.Current;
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

        private static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                throw new Xunit.Sdk.XunitException(message);
            }
        }

        public void Dispose()
        {
            ActivityHost.Reset();
            ServerHost.Stop(Server);
        }
    }
}
