/*
 * Sets the app up at startup by filling the MvvmCross IoC container with the app constants, a
 * lazily built configurator, a global event handler, localization text services and dialogs. With
 * those in place it runs the configurator's bindings and exception configuration, starts version
 * tracking, and makes AppStart the object that picks the first screen.
 */
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Plugin.JsonLocalization;
using MvvmCross.ViewModels;
using Calnetro.Core;
using Calnetro.Core.CommonBusiness;
using Calnetro.Core.Configuration;
using Calnetro.Core.Core;
using Calnetro.Core.ExceptionHandling;
using MelneTix.Core.ExceptionHandling;
using Acr.UserDialogs;
using Plugin.VersionTracking;

namespace MelneTix.Core
{
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            // Set first because the configurator lookup below and AppStart both resolve through
            // Resolver.CurrentResolver.
            Resolver.CurrentResolver = new MvvmCrossDependencyResolver();

            Mvx.IoCProvider.RegisterSingleton<IAppConstants>(new MelneTixAppConstants());

            // Lazy registration: XmlConfigurator is built only when first resolved, which the
            // configurator lookup below does.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IConfigurator, XmlConfigurator>();

            Mvx.IoCProvider.RegisterSingleton<ICalnetroEventHandler>(new AppCenterExceptionLogger());
            // The same registered instance is also exposed statically through
            // CalnetroEventHandler.CurrentHandler.
            CalnetroEventHandler.CurrentHandler = Mvx.IoCProvider.Resolve<ICalnetroEventHandler>();



            var configurator = Resolver.CurrentResolver.Resolve<IConfigurator>();
            configurator.ConfigureBindings();

            MelneTix.Core.ExceptionHandling.Configuration.Configure();

            InitializeLanguage();

            Mvx.IoCProvider.RegisterSingleton<IUserDialogs>(() => UserDialogs.Instance);

            CrossVersionTracking.Current.Track();

            RegisterCustomAppStart<AppStart>();
        }

        private void InitializeLanguage()
        {
            var builder = new TextProviderBuilder();

            Mvx.IoCProvider.RegisterSingleton<IMvxTextProviderBuilder>(builder);
            // Both interfaces map to one builder, so AppStart's LoadResources call on the resolved
            // builder acts on this instance.
            Mvx.IoCProvider.RegisterSingleton<IMvxTextProvider>(builder.TextProvider);
        }
    }
}
