/*
 * HTTP verb for JsonClient, whose member name is sent as the method.
 */
namespace Calnetro.Core.Network
{
    public enum Method
    {
        POST
    }
}
