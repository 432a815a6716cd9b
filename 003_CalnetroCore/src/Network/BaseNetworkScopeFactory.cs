using System;
using System.Net.Http;

namespace Calnetro.Core.Network
{
    /// <summary>
    /// Makes the HTTP client that JsonClient sends with; a platform sets its own Factory.
    /// </summary>
    public class BaseNetworkScopeFactory
    {
        public static BaseNetworkScopeFactory Factory { get; set; } = new BaseNetworkScopeFactory();

        public virtual HttpClient CreateClient(TimeSpan timeout)
        {
            return new HttpClient(CreateHandler()) { Timeout = timeout };
        }

        protected virtual HttpMessageHandler CreateHandler()
        {
            return new HttpClientHandler();
        }
    }
}
