using Android.App;
using Android.Content.PM;
using Android.OS;
using Calnetro.Core.Configuration;

namespace Calnetro.Core.Droid.Configuration.Droid
{
    /// <summary>
    /// Reads a value from the application's manifest meta-data; null when the key is not there.
    /// </summary>
    public class BundlePropertyReader : IPropertyReader
    {
        public string GetProperty(string strVal)
        {
            return ReadMetaData()?.GetString(strVal);
        }

        internal static Bundle ReadMetaData()
        {
            var context = Application.Context;
            return context.PackageManager.GetApplicationInfo(context.PackageName, PackageInfoFlags.MetaData).MetaData;
        }
    }
}
