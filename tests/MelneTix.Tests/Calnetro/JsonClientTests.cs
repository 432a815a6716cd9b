/*
 * Drives JsonClient against a local HttpListener that answers one request, checking the route and
 * body it posts, how a reply that is not OK comes back, and how a refused connection is flagged.
 * Exchange starts the request, reads what arrived, writes the reply, and only then awaits the
 * client's result.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Calnetro.Core.Core.Dto;
using Calnetro.Core.Network;
using Xunit;

namespace MelneTix.Tests.Calnetro
{
    public class JsonClientTests
    {
        private static int FreePort()
        {
            // Port 0 lets the system pick a free port; it is read back and released, so it is free
            // only at that moment and not reserved.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Answers one request with the status and text given, and hands back what was asked.
        /// </summary>
        private static async Task<(Result<ActionResultDto<string>> result, string path, string body)> Exchange(HttpStatusCode status, string reply)
        {
            var port = FreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                var client = new JsonClient { BaseUrl = "http://127.0.0.1:" + port + "/" };
                // The request is started but not awaited here: awaiting it before the listener
                // answers would wait forever.
                var request = client.RequestAsync<ActionResultDto<string>>(new { Username = "a@b.c" }, "User.Login");
                var context = await listener.GetContextAsync();
                string body;
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    body = await reader.ReadToEndAsync();
                }
                context.Response.StatusCode = (int)status;
                var bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
                // Closing the response first lets the client's task finish; the path comes back as
                // method and route, e.g. POST /User/Login.
                return (await request, context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath, body);
            }
        }

        [Fact]
        public async Task PostsTheBodyToTheActionRouteAndReadsTheData()
        {
            var (result, path, body) = await Exchange(HttpStatusCode.OK, "{\"IsValid\":true,\"Data\":\"done\"}");
            // The action name User.Login is turned into the route /User/Login, and the anonymous
            // object is sent as its JSON.
            Assert.Equal("POST /User/Login", path);
            Assert.Equal("{\"Username\":\"a@b.c\"}", body);
            Assert.Equal(HttpStatusCode.OK, result.HttpStatusCode);
            Assert.True(result.Data.IsValid);
            Assert.Equal("done", result.Data.Data);
        }

        [Fact]
        public async Task AReplyThatIsNotOkGivesItsStatusAndText()
        {
            var (result, _, _) = await Exchange(HttpStatusCode.InternalServerError, "server down");
            Assert.Equal(HttpStatusCode.InternalServerError, result.HttpStatusCode);
            Assert.Equal("server down", result.TextData);
            Assert.Null(result.Data);
        }

        [Fact]
        public async Task ARefusedConnectionIsMarkedAsANetworkIssue()
        {
            // Nothing listens on a fresh free port, so the connection is refused.
            var client = new JsonClient { BaseUrl = "http://127.0.0.1:" + FreePort() };
            var ex = await Assert.ThrowsAsync<HttpRequestException>(() => client.RequestAsync<ActionResultDto>(null, "User.Login"));
            Assert.Equal(true, ex.Data["NetworkIssue"]);
        }
    }
}
