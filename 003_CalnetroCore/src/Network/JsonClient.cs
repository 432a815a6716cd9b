using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Calnetro.Core.Network
{
    /// <summary>
    /// Sends a body as JSON to {BaseUrl}/{Area}/{Endpoint}, where the action "Area.Endpoint"
    /// names the route, and reads the JSON reply.
    /// </summary>
    public class JsonClient
    {
        public string BaseUrl { get; set; }

        /// <summary>
        /// The timeout is in seconds. A reply that is not HTTP OK comes back with its status and
        /// text and no data. A failure to connect is thrown with Data["NetworkIssue"] set.
        /// </summary>
        public async Task<Result<T>> RequestAsync<T>(object body, string action, Method method = Method.POST, int timeout = 60)
        {
            var url = BaseUrl.TrimEnd('/') + "/" + action.Replace('.', '/');
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            try
            {
                using (var client = BaseNetworkScopeFactory.Factory.CreateClient(TimeSpan.FromSeconds(timeout)))
                using (var request = new HttpRequestMessage(new HttpMethod(method.ToString()), url) { Content = content })
                using (var response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    var result = new Result<T>
                    {
                        HttpStatusCode = response.StatusCode,
                        TextData = await response.Content.ReadAsStringAsync().ConfigureAwait(false)
                    };
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        result.Data = JsonConvert.DeserializeObject<T>(result.TextData);
                    }
                    return result;
                }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                ex.Data["NetworkIssue"] = true;
                throw;
            }
        }
    }
}
