/*
 * Loads localized texts from JSON into the MvvmCross JSON dictionary text provider. A resource is
 * read as text through the resolved IMvxResourceLoader and parsed as a flat string-to-string
 * object. Each non-empty value is added under the namespace, type and item key, replacing any
 * earlier entry. Empty values are only traced to the resolved log. The loader and the log are
 * resolved on first use and then cached in their fields.
 */
using System.IO;
using MvvmCross.Plugin.JsonLocalization;
using MvvmCross.Base;
using MvvmCross.Logging;
using Newtonsoft.Json;

namespace Calnetro.Core.CommonBusiness
{
    public class TextProvider : MvxJsonDictionaryTextProvider
    {
        private IMvxResourceLoader _resourceLoader;
		private IMvxLog _mvxLog;

        protected IMvxResourceLoader ResourceLoader
        {
            get
            {
                _resourceLoader = _resourceLoader ?? Core.Resolver.CurrentResolver.Resolve<IMvxResourceLoader>();
                return _resourceLoader;
            }
        }
		protected IMvxLog MvxLog
		{
			get
			{
				_mvxLog = _mvxLog ?? Core.Resolver.CurrentResolver.Resolve<IMvxLog>();
				return _mvxLog;
			}
		}
		
		public TextProvider(bool maskErrors = true) : base(maskErrors) 
        { 
        }

        public override void LoadJsonFromResource(string namespaceKey, string typeKey, string resourcePath)
        {
            var text = ResourceLoader.GetTextResource(resourcePath);
            if (string.IsNullOrEmpty(text))
            {
                // A missing or empty resource throws here instead of silently loading no texts, so
                // a wrong path fails at load time.
                throw new FileNotFoundException("Unable to find resource file " + resourcePath);
            }
            LoadJsonFromText(namespaceKey, typeKey, text);
        }

        public void LoadJsonFromText(string namespaceKey, string typeKey, string rawJson)
        {
            var dictionary = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(rawJson);
            foreach (var item in dictionary)
            {
                if (!string.IsNullOrEmpty(item.Value))
                {
                    AddOrReplace(namespaceKey, typeKey, item.Key, item.Value);	
                }
                else
                {
					MvxLog.Trace("Empty resource: {0}", item.Key);
                }
            }
        }
    }
}
