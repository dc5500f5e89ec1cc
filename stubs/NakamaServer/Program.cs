// A stand-in for the game's Nakama server, written for this project: start-up, sign-in and the HTTP RPC route.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NakamaServer;

public static class NakamaStandIn
{
    public const string DefaultHost = "127.0.0.1";
    public const int DefaultPort = 7350;

    // Command line: --port N (or NAKAMA_PORT), --host H (or NAKAMA_HOST).
    public static void Main(string[] args)
    {
        string host = Environment.GetEnvironmentVariable("NAKAMA_HOST") ?? DefaultHost;
        string portText = Environment.GetEnvironmentVariable("NAKAMA_PORT");
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--port") portText = args[i + 1];
            if (args[i] == "--host") host = args[i + 1];
        }
        int port = string.IsNullOrEmpty(portText) ? DefaultPort : int.Parse(portText);

        WebApplication app = Start(port, host);
        app.WaitForShutdown();
    }

    // Starts a server with its own empty data; stop it with StopAsync or DisposeAsync.
    public static WebApplication Start(int port, string host = DefaultHost)
    {
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.UseUrls("http://" + host + ":" + port);
        WebApplication app = builder.Build();

        var game = new Game();
        app.UseWebSockets();
        app.MapPost("/v2/account/authenticate/device", context => Authenticate(context, game, "device"));
        app.MapPost("/v2/account/authenticate/custom", context => Authenticate(context, game, "custom"));
        app.MapPost("/v2/rpc/{id}", context => Rpc(context, game));
        app.Map("/ws", context => Realtime.Run(context, game, app.Lifetime.ApplicationStopping));

        app.Start();
        Console.WriteLine("Nakama stand-in listening on " + app.Urls.First());
        return app;
    }

    // Body {"id": ...}; query create and username. Answers {token, refresh_token, created}.
    static async Task Authenticate(HttpContext context, Game game, string kind)
    {
        JObject body = await ReadBody(context) as JObject;
        string id = (string)body?["id"];
        if (string.IsNullOrEmpty(id))
        {
            await WriteError(context, 400, 3, "An id is required.");
            return;
        }
        bool create = context.Request.Query["create"] != "false";
        User user = game.SignIn(kind + ":" + id, context.Request.Query["username"], create, out bool created);
        if (user == null)
        {
            await WriteError(context, 404, 5, "User account not found.");
            return;
        }
        await WriteJson(context, 200, new JObject
        {
            ["token"] = Tokens.Make(user, 24 * 3600),
            ["refresh_token"] = Tokens.Make(user, 7 * 24 * 3600),
            ["created"] = created
        });
    }

    // Bearer token; the body is the payload as a JSON string. Answers {id, payload}.
    static async Task Rpc(HttpContext context, Game game)
    {
        string authorization = context.Request.Headers.Authorization.ToString();
        User user = authorization.StartsWith("Bearer ") ? Tokens.Read(game, authorization.Substring(7)) : null;
        if (user == null)
        {
            await WriteError(context, 401, 16, "Auth token invalid.");
            return;
        }
        string id = (string)context.Request.RouteValues["id"];
        JToken body = await ReadBody(context);
        string payload = body == null ? "" : body.Type == JTokenType.String ? (string)body : body.ToString(Formatting.None);
        try
        {
            string result = game.Rpc(user, id, payload);
            await WriteJson(context, 200, new JObject { ["id"] = id, ["payload"] = result });
        }
        catch (RpcException e)
        {
            await WriteError(context, e.Status, e.Code, e.Message);
        }
        catch (Exception e)
        {
            await WriteError(context, 400, 13, e.Message);
        }
    }

    static async Task<JToken> ReadBody(HttpContext context)
    {
        string text = await new StreamReader(context.Request.Body).ReadToEndAsync();
        try
        {
            return string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text);
        }
        catch (JsonException)
        {
            return new JValue(text);
        }
    }

    static Task WriteJson(HttpContext context, int status, JObject json)
    {
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        return context.Response.WriteAsync(json.ToString(Formatting.None));
    }

    // Nakama's error shape, which the client turns into an ApiResponseException.
    static Task WriteError(HttpContext context, int status, int code, string message)
    {
        return WriteJson(context, status, new JObject { ["error"] = message, ["message"] = message, ["code"] = code });
    }
}

namespace NakamaServer
{
    // JWT-shaped session tokens: the client reads uid, usn and exp from the payload. The signature is not checked.
    public static class Tokens
    {
        static readonly byte[] Key = Encoding.UTF8.GetBytes("nakama-stand-in");

        public static string Make(User user, int lifetimeSeconds)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string header = Encode(new JObject { ["alg"] = "HS256", ["typ"] = "JWT" });
            string payload = Encode(new JObject
            {
                ["tid"] = Guid.NewGuid().ToString(),
                ["uid"] = user.Id,
                ["usn"] = user.Username,
                ["vrs"] = new JObject(),
                ["exp"] = now + lifetimeSeconds,
                ["iat"] = now
            });
            using var hmac = new HMACSHA256(Key);
            string signature = Base64Url(hmac.ComputeHash(Encoding.UTF8.GetBytes(header + "." + payload)));
            return header + "." + payload + "." + signature;
        }

        // The user the token belongs to, or null.
        public static User Read(Game game, string token)
        {
            string[] parts = (token ?? "").Split('.');
            if (parts.Length != 3) return null;
            try
            {
                string text = parts[1].Replace('-', '+').Replace('_', '/');
                text = text.PadRight((text.Length + 3) / 4 * 4, '=');
                JObject payload = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(text)));
                return game.FindUser((string)payload["uid"]);
            }
            catch (Exception)
            {
                return null;
            }
        }

        static string Encode(JObject json) => Base64Url(Encoding.UTF8.GetBytes(json.ToString(Formatting.None)));

        static string Base64Url(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
