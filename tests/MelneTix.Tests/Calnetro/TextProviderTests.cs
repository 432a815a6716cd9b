/*
 * Checks that the text provider builder loads the default strings and then lays a language's file
 * over them, and that loading a file the resource loader lacks throws.
 */
using System.IO;
using Calnetro.Core;
using Calnetro.Core.CommonBusiness;
using Xunit;

namespace MelneTix.Tests.Calnetro
{
    public class TextProviderTests
    {
        [Fact]
        public void TheBuilderLoadsTheDefaultTextsAndThenALanguageOverThem()
        {
            var ioc = TestSupport.NewContainer();
            ioc.RegisterSingleton<IAppConstants>(new TestSupport.AppConstants());
            var texts = new TestSupport.Texts();
            texts.Files["res/text/strings.json"] = "{\"msgOk\":\"OK\",\"msgNo\":\"No\"}";
            // The hi-IN file replaces msgOk, but its empty msgNo must not erase the default one.
            texts.Files["res/text/hi-IN/strings.json"] = "{\"msgOk\":\"ठीक है\",\"msgNo\":\"\"}";
            ioc.RegisterSingleton<MvvmCross.Base.IMvxResourceLoader>(texts);

            // The builder reads the default strings file as soon as it is made, before any
            // language is loaded.
            var builder = new TextProviderBuilder();
            Assert.Equal("OK", builder.TextProvider.GetText("MelneTix", "strings", "msgOk"));

            builder.LoadResources("hi-IN");
            Assert.Equal("ठीक है", builder.TextProvider.GetText("MelneTix", "strings", "msgOk"));
            // An empty text keeps the one loaded before.
            Assert.Equal("No", builder.TextProvider.GetText("MelneTix", "strings", "msgNo"));
        }

        [Fact]
        public void AMissingFileIsReportedByTheProvider()
        {
            var ioc = TestSupport.NewContainer();
            ioc.RegisterSingleton<MvvmCross.Base.IMvxResourceLoader>(new TestSupport.Texts());
            // The loader here has no files, so the missing path surfaces as FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => new TextProvider().LoadJsonFromResource("MelneTix", "strings", "res/text/strings.json"));
        }
    }
}
