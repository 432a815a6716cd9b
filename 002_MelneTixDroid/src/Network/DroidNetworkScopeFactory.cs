using Calnetro.Core.Network;

namespace Calnetro.Core.Droid.Network
{
    /// <summary>
    /// Android's network scope for JsonClient; the platform's default HTTP handler serves it, so
    /// it keeps the base behaviour.
    /// </summary>
    public class DroidNetworkScopeFactory : BaseNetworkScopeFactory
    {
    }
}
