/*
 * Configures how the MvvmCross Android app starts up. It picks a screen presenter by device type.
 * During first-chance initialization it registers shared services in the IoC container, including
 * a property placeholder for "BaseUrl". During last-chance initialization it reads that property
 * back through a property reader, starts App Center crash and analytics reporting, and sets up the
 * progress helper and the Syncfusion license. The placeholder registration must run before the
 * reader is queried.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using MvvmCross;
using MvvmCross.Binding;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android;
using MelneTix.Core;
using MelneTix.Droid.Utilities;
using Acr.UserDialogs;
using Calnetro.Core.Configuration;
using Plugin.Media;
using Calnetro.Core.Network;
using Calnetro.Core.Droid.Network;
using System;
using MvvmCross.Platforms.Android.Views;
using MelneTix.Droid.Controls.Common;
using Microsoft.AppCenter;
using MelneTix.Core.CommonBusiness;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Calnetro.Core.Droid.Configuration.Droid;

namespace MelneTix.Droid
{
    public class Setup : MvxAndroidSetup<App>
    {
        public Setup() : base()
        {

        }

        protected override MvxBindingBuilder CreateBindingBuilder()
        {
            return base.CreateBindingBuilder();
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            // Tablets get PadPresenter and every other device gets PhonePresenter, and both
            // receive the same view assemblies.
            if (Helper.IsTabletDevice())
                return new PadPresenter(this.GetViewAssemblies());
            else
                return new PhonePresenter(this.GetViewAssemblies());
        }

        protected override void InitializeFirstChance()
        {
            base.InitializeFirstChance();

            BaseNetworkScopeFactory.Factory = new DroidNetworkScopeFactory();
            Mvx.IoCProvider.RegisterSingleton(() => UserDialogs.Instance);
            Mvx.IoCProvider.RegisterSingleton<IKeyDataService>(new KeyDataService());

            Mvx.IoCProvider.RegisterSingleton<IPropertyPlaceholder>(new BundlePropertyPlaceholder());
            var propertyPlaceholder = Mvx.IoCProvider.Resolve<IPropertyPlaceholder>() as BundlePropertyPlaceholder;
            // Registering "BaseUrl" here is what lets the property reader return it in
            // InitializeLastChance.
            propertyPlaceholder.Register("BaseUrl");

            // XmlConfigurator is only constructed on the first resolve of IConfigurator.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IConfigurator, XmlConfigurator>();
        }

        protected override void InitializeLastChance()
        {
            // The lambda runs each time a dialog needs an activity, so dialogs attach to whichever
            // activity is on top at that moment.
            UserDialogs.Init(() => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity);

            Mvx.IoCProvider.RegisterSingleton<IPropertyReader>(new BundlePropertyReader());
            IPropertyReader reader = Mvx.IoCProvider.Resolve<IPropertyReader>();
            // The URL is read once here and captured by the crash attachment callback below.
            string apiUrl = reader.GetProperty("BaseUrl");

            AppCenter.Start("APPCENTER_APP_SECRET", typeof(Microsoft.AppCenter.Crashes.Crashes), typeof(Microsoft.AppCenter.Analytics.Analytics));
            // Each crash report gets a single text attachment holding the device info plus the API
            // URL, serialized as JSON.
            Crashes.GetErrorAttachments = (report) =>
            {
                var info = MelneTixHelper.GetDeviceInfo();
                info.ApiUrl = apiUrl;
                string text = JsonConvert.SerializeObject(info);
                return new[]
                {
                    ErrorAttachmentLog.AttachmentWithText(text, "Crash Report.txt"),
                };
            };

            // IoCConstruct fills the constructor's dependencies from the container.
            Helper.Progress = Mvx.IoCProvider.IoCConstruct<CalnetroProgress>();

            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense(Helper.SyncfusionKey);

            base.InitializeLastChance();
        }

        public override MvxLogProviderType GetDefaultLogProviderType()
        {
            // With None, MvvmCross writes no log output.
            return MvxLogProviderType.None;
        }
    }
}
