// A stand-in for the game's Nakama server, written for this project: start-up, sign-in and the HTTP RPC route.
using System;
using System.IO;
using System.Linq;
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

    // Command line: --port N (or NAKAMA_PORT) and --host H (or NAKAMA_HOST).
    public static void Main(string[] args)
    {
        string host = Environment.GetEnvironmentVariable("NAKAMA_HOST") ?? DefaultHost;
        string port = Environment.GetEnvironmentVariable("NAKAMA_PORT") ?? DefaultPort.ToString();
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--port") port = args[i + 1];
            if (args[i] == "--host") host = args[i + 1];
        }
        Start(int.Parse(port), host).WaitForShutdown();
    }

    // Starts a server with its own empty data and returns once it listens; stop it with StopAsync.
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

    // Body {"id": ...}, query username (optional); answers {token, refresh_token, created}.
    static async Task Authenticate(HttpContext context, Game game, string kind)
    {
        // This stub accepts any non-empty id. Nakama requires a device id of 10 to 128 bytes,
        // checks the server key sent with Basic auth, and answers not found when the create
        // parameter is false and the account does not exist. This stub does none of those checks.
        string id = (string)((await ReadBody(context)) as JObject)?["id"];
        if (string.IsNullOrEmpty(id))
        {
            await WriteError(context, 400, 3, "An id is required.");
            return;
        }
        User user = game.SignIn(kind + ":" + id, context.Request.Query["username"], out bool created);
        await WriteJson(context, 200, new JObject
        {
            ["token"] = MakeToken(user, 24 * 3600),
            ["refresh_token"] = MakeToken(user, 7 * 24 * 3600),
            ["created"] = created
        });
    }

    // Bearer token; the body is the payload as a JSON string. Answers {id, payload}.
    static async Task Rpc(HttpContext context, Game game)
    {
        string authorization = context.Request.Headers.Authorization.ToString();
        User user = authorization.StartsWith("Bearer ") ? UserOf(game, authorization.Substring(7)) : null;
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
            await WriteJson(context, 200, new JObject { ["id"] = id, ["payload"] = game.Rpc(user, id, payload) });
        }
        catch (Exception e)
        {
            var error = e as RpcException ?? new RpcException(400, 3, e.Message);
            await WriteError(context, error.Status, error.Code, error.Message);
        }
    }

    static async Task<JToken> ReadBody(HttpContext context)
    {
        string text = await new StreamReader(context.Request.Body).ReadToEndAsync();
        return string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text);
    }

    static Task WriteJson(HttpContext context, int status, JObject json)
    {
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        return context.Response.WriteAsync(json.ToString(Formatting.None));
    }

    // Nakama's error shape, which the client raises as an ApiResponseException.
    static Task WriteError(HttpContext context, int status, int code, string message)
    {
        return WriteJson(context, status, new JObject { ["error"] = message, ["message"] = message, ["code"] = code });
    }

    // JWT-shaped session tokens: the client reads uid, usn and exp from the payload. There is no real signature.
    static string MakeToken(User user, int lifetimeSeconds)
    {
        long now = Game.Now();
        string payload = new JObject
        {
            ["tid"] = Guid.NewGuid().ToString(),
            ["uid"] = user.Id,
            ["usn"] = user.Username,
            ["vrs"] = new JObject(),
            ["exp"] = now + lifetimeSeconds,
            ["iat"] = now
        }.ToString(Formatting.None);
        return Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Base64Url(payload) + ".stand-in";
    }

    static string Base64Url(string text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }

    // The user a token belongs to, or null.
    internal static User UserOf(Game game, string token)
    {
        try
        {
            string text = token.Split('.')[1].Replace('-', '+').Replace('_', '/');
            text = text.PadRight((text.Length + 3) / 4 * 4, '=');
            return game.FindUser((string)JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(text)))["uid"]);
        }
        catch (Exception)
        {
            return null;
        }
    }
}
