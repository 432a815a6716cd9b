using Calnetro.Core.Core;

namespace Calnetro.Core
{
    /// <summary>
    /// Gives the app's constants, as registered in the container under IAppConstants.
    /// </summary>
    public static class Constants
    {
        public static IAppConstants Instance
        {
            get
            {
                return Resolver.CurrentResolver.Resolve<IAppConstants>();
            }
        }
    }
}
