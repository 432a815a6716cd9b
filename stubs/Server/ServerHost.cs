// Stand-in for the MelneTix backend: starts the in-memory server on a loopback address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelneTix.Server
{
    public static class ServerHost
    {
        /// <summary>
        /// Builds, seeds (from the embedded seed.json) and starts a server on a free loopback port; read it back with BaseUrl.
        /// </summary>
        public static WebApplication Start()
        {
            var store = Store.Load();
            var routes = new Dictionary<string, Func<Call, JObject>>(StringComparer.OrdinalIgnoreCase);
            UserEndpoints.Register(routes);
            AttendanceEndpoints.Register(routes);
            LeaveEndpoints.Register(routes);
            TaskEndpoints.Register(routes);
            ExpenseEndpoints.Register(routes);
            RegularizationEndpoints.Register(routes);
            SalesEndpoints.Register(routes);

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                ApplicationName = typeof(ServerHost).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory
            });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = 200 * 1024 * 1024);
            builder.Services.AddSingleton(store);
            var app = builder.Build();

            app.MapPost("/{area}/{endpoint}", async (HttpContext ctx, string area, string endpoint) =>
            {
                if (!routes.TryGetValue(area + "." + endpoint, out var handler))
                {
                    ctx.Response.StatusCode = 404;
                    return;
                }
                JToken body;
                try
                {
                    var text = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
                    body = string.IsNullOrWhiteSpace(text) ? null : JsonConvert.DeserializeObject<JToken>(text);
                }
                catch (JsonException e)
                {
                    ctx.Response.StatusCode = 400;
                    await ctx.Response.WriteAsync(e.Message);
                    return;
                }
                var call = new Call
                {
                    Store = store,
                    Body = body as JObject ?? new JObject(),
                    BaseUrl = ctx.Request.Scheme + "://" + ctx.Request.Host
                };
                JObject reply;
                lock (store.Lock)
                {
                    reply = handler(call);
                }
                ctx.Response.ContentType = "application/json; charset=utf-8";
                await ctx.Response.WriteAsync(reply.ToString(Formatting.None));
            });

            app.MapGet("/Files/{**name}", (string name) => ServeFile(store, name));

            ExpenseEndpoints.MapBucket(app, store);

            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        /// <summary>The kept file of that name with its content type, or 404.</summary>
        internal static IResult ServeFile(Store store, string name)
        {
            lock (store.Lock)
            {
                return store.Files.TryGetValue(name, out var f) ? Results.Bytes(f.Bytes, f.ContentType) : Results.NotFound();
            }
        }

        /// <summary>The bound base URL, e.g. http://127.0.0.1:51234 (no trailing slash).</summary>
        public static string BaseUrl(WebApplication app)
        {
            return app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/');
        }

        /// <summary>The server's in-memory data, for inspection.</summary>
        public static Store GetStore(WebApplication app)
        {
            return app.Services.GetRequiredService<Store>();
        }

        public static void Stop(WebApplication app)
        {
            app.StopAsync().GetAwaiter().GetResult();
            app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }

    /// <summary>One request: the shared store, the JSON body (an empty object when none) and the server's base URL.</summary>
    public class Call
    {
        public Store Store { get; set; }
        public JObject Body { get; set; }
        public string BaseUrl { get; set; }
    }

    /// <summary>The ActionResultDto envelope: {IsValid, ErrorMessages, Data}.</summary>
    public static class Reply
    {
        public static JObject Ok(object data = null)
        {
            var token = data == null ? JValue.CreateNull() : data is JToken t ? t.DeepClone() : JToken.FromObject(data);
            return new JObject { ["IsValid"] = true, ["ErrorMessages"] = new JArray(), ["Data"] = token };
        }

        public static JObject Fail(string message)
        {
            return new JObject { ["IsValid"] = false, ["ErrorMessages"] = new JArray(message), ["Data"] = null };
        }
    }
}
