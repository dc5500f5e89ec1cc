// A stand-in for the game's Nakama server, written for this project: the realtime socket at /ws (JSON envelopes).
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NakamaServer
{
    // One open socket. Sends go through a queue that a single writer drains, so one write runs at a time.
    public class Connection
    {
        public readonly string SessionId = Guid.NewGuid().ToString();
        public readonly User User;
        readonly WebSocket socket;
        readonly Channel<string> outbox = Channel.CreateUnbounded<string>();

        public Connection(User user, WebSocket socket)
        {
            User = user;
            this.socket = socket;
        }

        public void Send(JObject envelope) => outbox.Writer.TryWrite(envelope.ToString(Formatting.None));

        public void Close() => outbox.Writer.TryComplete();

        public async Task WriteAll()
        {
            try
            {
                await foreach (string text in outbox.Reader.ReadAllAsync())
                {
                    await socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
                }
            }
            catch (Exception)
            {
                // The socket went away; the reader loop cleans up.
            }
        }

        public JObject Presence() => new JObject
        {
            ["user_id"] = User.Id,
            ["session_id"] = SessionId,
            ["username"] = User.Username
        };
    }

    public static class Realtime
    {
        // Realtime error codes from Nakama's API documentation.
        public const int UnrecognizedPayload = 1;
        public const int BadInput = 3;
        public const int MatchNotFound = 4;
        public const int MatchJoinRejected = 5;

        public static async Task Run(HttpContext context, Game game, CancellationToken stopping)
        {
            User user = Tokens.Read(game, context.Request.Query["token"]);
            if (!context.WebSockets.IsWebSocketRequest || user == null)
            {
                context.Response.StatusCode = user == null ? 401 : 400;
                return;
            }
            using WebSocket socket = await context.WebSockets.AcceptWebSocketAsync();
            var connection = new Connection(user, socket);
            Task writer = connection.WriteAll();
            try
            {
                string text;
                while ((text = await Receive(socket, stopping)) != null)
                {
                    try
                    {
                        Handle(game, connection, JObject.Parse(text));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Nakama stand-in: message failed: " + e.Message);
                    }
                }
            }
            catch (Exception)
            {
                // A dropped socket or a stopping server ends the loop.
            }
            game.Matches.Disconnected(connection);
            connection.Close();
            await writer;
            if (socket.State == WebSocketState.Open || socket.State == WebSocketState.CloseReceived)
            {
                try
                {
                    await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                }
                catch (Exception)
                {
                }
            }
        }

        // One whole text message, or null when the client closes.
        static async Task<string> Receive(WebSocket socket, CancellationToken stopping)
        {
            var buffer = new byte[8192];
            var text = new StringBuilder();
            var decoder = Encoding.UTF8.GetDecoder();
            var chars = new char[8192];
            while (true)
            {
                WebSocketReceiveResult result = await socket.ReceiveAsync(buffer, stopping);
                if (result.MessageType == WebSocketMessageType.Close) return null;
                int count = decoder.GetChars(buffer, 0, result.Count, chars, 0, result.EndOfMessage);
                text.Append(chars, 0, count);
                if (result.EndOfMessage) return text.ToString();
            }
        }

        static void Handle(Game game, Connection connection, JObject envelope)
        {
            string cid = (string)envelope["cid"];
            if (envelope["match_join"] is JObject join)
            {
                game.Matches.Join(connection, (string)join["match_id"], cid);
            }
            else if (envelope["match_leave"] is JObject leave)
            {
                game.Matches.Leave(connection, (string)leave["match_id"]);
                connection.Send(new JObject { ["cid"] = cid });
            }
            else if (envelope["match_data_send"] is JObject send)
            {
                string data = (string)send["data"];
                string text = Encoding.UTF8.GetString(Convert.FromBase64String(data ?? ""));
                game.Matches.Receive(connection, (string)send["match_id"], (long)send["op_code"], text);
            }
            else if (envelope["rpc"] is JObject rpc)
            {
                string id = (string)rpc["id"];
                try
                {
                    string payload = game.Rpc(connection.User, id, (string)rpc["payload"]);
                    connection.Send(new JObject { ["cid"] = cid, ["rpc"] = new JObject { ["id"] = id, ["payload"] = payload } });
                }
                catch (Exception e)
                {
                    connection.Send(Error(cid, BadInput, e.Message));
                }
            }
            else if (cid != null)
            {
                connection.Send(Error(cid, UnrecognizedPayload, "Unrecognized message."));
            }
        }

        public static JObject Error(string cid, int code, string message) => new JObject
        {
            ["cid"] = cid,
            ["error"] = new JObject { ["code"] = code, ["message"] = message }
        };

        // A match_data push; presence is the sender's when a player's message is passed on, none from the server.
        public static JObject MatchDataPush(string matchId, long opCode, string data, Connection from)
        {
            var matchData = new JObject
            {
                ["match_id"] = matchId,
                ["op_code"] = opCode.ToString(),
                ["data"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(data)),
                ["reliable"] = true
            };
            if (from != null) matchData["presence"] = from.Presence();
            return new JObject { ["match_data"] = matchData };
        }
    }
}
