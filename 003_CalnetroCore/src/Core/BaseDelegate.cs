using Calnetro.Core.Configuration;
using Calnetro.Core.Network;

namespace Calnetro.Core.Core
{
    /// <summary>
    /// Base of the REST delegates. The JsonClient is configured from the &lt;objects&gt; section of
    /// the configuration file (its BaseUrl), on first use.
    /// </summary>
    public abstract class BaseDelegate
    {
        private JsonClient _jsonClient;

        protected JsonClient JsonClient
        {
            get
            {
                if (_jsonClient == null)
                {
                    var client = new JsonClient();
                    Resolver.CurrentResolver.Resolve<IConfigurator>().Configure(client);
                    _jsonClient = client;
                }
                return _jsonClient;
            }
        }
    }
}
