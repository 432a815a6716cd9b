using System.Collections.Generic;
using Calnetro.Core.Configuration;

namespace Calnetro.Core.Droid.Configuration.Droid
{
    /// <summary>
    /// Replaces ${Key} in configuration values with the value of the registered key in the
    /// application's manifest meta-data. A key with no meta-data value is left as written.
    /// </summary>
    public class BundlePropertyPlaceholder : IPropertyPlaceholder
    {
        private readonly List<string> _keys = new List<string>();

        public void Register(string key)
        {
            if (!_keys.Contains(key))
            {
                _keys.Add(key);
            }
        }

        public string ProcessProperty(string strVal)
        {
            if (string.IsNullOrEmpty(strVal) || !strVal.Contains("${"))
            {
                return strVal;
            }
            // Read on each call, so a meta-data value changed after start-up is seen.
            var metaData = BundlePropertyReader.ReadMetaData();
            foreach (var key in _keys)
            {
                var value = metaData?.GetString(key);
                if (value != null)
                {
                    strVal = strVal.Replace("${" + key + "}", value);
                }
            }
            return strVal;
        }
    }
}
