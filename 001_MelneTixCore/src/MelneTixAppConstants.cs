/*
 * Supplies fixed names and paths through IAppConstants: the text namespace and resource file name,
 * the text resource folder, and the config XML location. It is registered as the IAppConstants
 * singleton at app start.
 */
using Calnetro.Core;

namespace MelneTix.Core
{
    public class MelneTixAppConstants : IAppConstants
    {
       public string GeneralNamespace
        {
            get { return "MelneTix"; }
        }

        public string RootFolderForResources
        {
            get { return "MelneTixAppRes/text"; }
        }

        public string ResourceFileName
        {
            get { return "strings"; }
        }

        public string ConfigLocation
        {
            get { return "MelneTixAppRes/config.dev.xml"; }
        }

        public string ResourcesFolder
        {
            get { return "MelneTix"; }
        }
    }
}
