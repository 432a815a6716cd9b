/*
 * Network status interface that declares no members of its own.
 */
namespace Calnetro.Core.Network
{
    public interface INetworkStatus
    {
    }
}
