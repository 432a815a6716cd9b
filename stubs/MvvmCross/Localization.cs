// Stand-in for MvvmCross localization and the JsonLocalization plugin (not served here): only the members MelneTix calls.
using System;
using System.Collections.Generic;
using MvvmCross.Localization;

namespace MvvmCross.Localization
{
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
    }

    public interface IMvxLanguageBinder
    {
        string GetText(string entryKey);
    }

    public class MvxLanguageBinder : IMvxLanguageBinder
    {
        private readonly string _namespaceName;
        private readonly string _typeName;

        public MvxLanguageBinder(string namespaceName, string typeName)
        {
            _namespaceName = namespaceName;
            _typeName = typeName;
        }

        public string GetText(string entryKey)
        {
            return Mvx.IoCProvider.TryResolve<IMvxTextProvider>(out var provider) ? provider.GetText(_namespaceName, _typeName, entryKey) : entryKey;
        }
    }
}

namespace MvvmCross.Plugin.JsonLocalization
{
    public interface IMvxTextProviderBuilder
    {
        IMvxTextProvider TextProvider { get; }
        void LoadResources(string whichLocalizationFolder);
    }

    public abstract class MvxTextProviderBuilder : IMvxTextProviderBuilder
    {
        private readonly string _generalNamespace;
        private readonly string _rootFolder;
        private readonly MvxJsonDictionaryTextProvider _textProvider;

        protected MvxTextProviderBuilder(string generalNamespace, string rootFolder, MvxJsonDictionaryTextProvider textProvider)
        {
            _generalNamespace = generalNamespace;
            _rootFolder = rootFolder;
            _textProvider = textProvider;
        }

        protected abstract IDictionary<string, string> ResourceFiles { get; }

        public IMvxTextProvider TextProvider => _textProvider;

        public void LoadResources(string whichLocalizationFolder)
        {
            foreach (var file in ResourceFiles)
            {
                var path = string.IsNullOrEmpty(whichLocalizationFolder)
                    ? _rootFolder + "/" + file.Value + ".json"
                    : _rootFolder + "/" + whichLocalizationFolder + "/" + file.Value + ".json";
                try
                {
                    _textProvider.LoadJsonFromResource(_generalNamespace, file.Key, path);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Warning: texts not loaded from " + path + ": " + ex.Message);
                }
            }
        }
    }

    /// <summary>
    /// Abstract in this stub, so a subclass must load the texts; the JsonLocalization plugin's
    /// class reads the resource through the resource loader and parses the JSON itself.
    /// </summary>
    public abstract class MvxJsonDictionaryTextProvider : IMvxTextProvider
    {
        private readonly bool _maskErrors;
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        protected MvxJsonDictionaryTextProvider(bool maskErrors = true)
        {
            _maskErrors = maskErrors;
        }

        public abstract void LoadJsonFromResource(string namespaceKey, string typeKey, string resourcePath);

        protected void AddOrReplace(string namespaceKey, string typeKey, string name, string value)
        {
            lock (_texts)
            {
                _texts[namespaceKey + "|" + typeKey + "|" + name] = value;
            }
        }

        public string GetText(string namespaceKey, string typeKey, string name)
        {
            lock (_texts)
            {
                if (_texts.TryGetValue(namespaceKey + "|" + typeKey + "|" + name, out var text))
                {
                    return text;
                }
            }
            if (_maskErrors)
            {
                return name;
            }
            throw new KeyNotFoundException("No text for " + namespaceKey + "|" + typeKey + "|" + name);
        }
    }
}
