/*
 * Checks that XmlConfigurator reads res/config.xml to bind services in the container and to fill
 * object properties, with ${...} placeholders resolved from the registered property placeholder,
 * and that one binding to an unknown type is skipped without stopping the rest.
 */
using Calnetro.Core;
using Calnetro.Core.Configuration;
using Calnetro.Core.Localization;
using Calnetro.Core.Network;
using Calnetro.Core.Security;
using MvvmCross.Base;
using Xunit;

namespace MelneTix.Tests.Calnetro
{
    public class XmlConfiguratorTests
    {
        /// <summary>
        /// Builds a configurator whose resource loader serves the given xml as res/config.xml, with
        /// BaseUrl set on the placeholder for the xml to use.
        /// </summary>
        private static XmlConfigurator Configurator(string xml)
        {
            var ioc = TestSupport.NewContainer();
            ioc.RegisterSingleton<IAppConstants>(new TestSupport.AppConstants());
            var placeholder = new TestSupport.Placeholder();
            placeholder.Values["BaseUrl"] = "http://127.0.0.1:5000";
            ioc.RegisterSingleton<IPropertyPlaceholder>(placeholder);
            var texts = new TestSupport.Texts();
            texts.Files["res/config.xml"] = xml;
            return new XmlConfigurator(texts);
        }

        [Fact]
        public void BindsServicesAndFillsObjectsFromTheXml()
        {
            var configurator = Configurator(@"<config>
  <bindings>
    <bind service=""Calnetro.Core.Security.ICryptoProvider"" to=""Calnetro.Core.Security.Sha256CryptoProvider"" singleton=""true""/>
    <bind service=""Calnetro.Core.Localization.ILanguageProvider"" to=""Calnetro.Core.Localization.LanguageProvider""/>
  </bindings>
  <objects>
    <Calnetro.Core.Network.JsonClient>
      <property name=""BaseUrl""><value>${BaseUrl}/api</value></property>
    </Calnetro.Core.Network.JsonClient>
  </objects>
</config>");
            configurator.ConfigureBindings();
            var ioc = MvvmCross.Mvx.IoCProvider;
            // singleton="true" gives one shared instance; the binding without it gives a new
            // instance on each resolve.
            Assert.Same(ioc.Resolve<ICryptoProvider>(), ioc.Resolve<ICryptoProvider>());
            Assert.NotSame(ioc.Resolve<ILanguageProvider>(), ioc.Resolve<ILanguageProvider>());

            var client = new JsonClient();
            configurator.Configure(client);
            Assert.Equal("http://127.0.0.1:5000/api", client.BaseUrl);
        }

        [Fact]
        public void AnUnknownTypeSkipsOnlyItsOwnBinding()
        {
            var configurator = Configurator(@"<config><bindings>
    <bind service=""Calnetro.Core.Security.ICryptoProvider"" to=""No.Such.Provider""/>
    <bind service=""Calnetro.Core.Localization.ILanguageProvider"" to=""Calnetro.Core.Localization.LanguageProvider""/>
  </bindings></config>");
            configurator.ConfigureBindings();
            Assert.True(MvvmCross.Mvx.IoCProvider.CanResolve<ILanguageProvider>());
            // The bad binding is reported through TestSupport.Tracked rather than thrown, so the
            // ILanguageProvider binding after it still registers.
            Assert.Contains(TestSupport.Tracked, t => t.Contains("Unable to load type"));
        }
    }
}
