// A stand-in for the game's Nakama server, written for this project: the realtime socket at /ws (JSON envelopes).
using System;
using System.IO;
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
    // One open socket. Sends go into a queue that a single writer drains, so one write runs at a time.
    public class Connection(User user, WebSocket socket)
    {
        public readonly string SessionId = Guid.NewGuid().ToString();
        public readonly User User = user;
        readonly Channel<string> outbox = Channel.CreateUnbounded<string>();

        public void Send(JObject envelope) => outbox.Writer.TryWrite(envelope.ToString(Formatting.None));

        public JObject Presence() => new JObject { ["user_id"] = User.Id, ["session_id"] = SessionId, ["username"] = User.Username };

        // Writes until Close, then closes the socket.
        public async Task WriteAll()
        {
            try
            {
                await foreach (string text in outbox.Reader.ReadAllAsync())
                {
                    await socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
                }
                await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            }
            catch (Exception)
            {
                // The socket is already gone.
            }
        }

        public void Close() => outbox.Writer.TryComplete();
    }

    public static class Realtime
    {
        // Realtime error codes, as Nakama's API documentation lists them.
        public const int UnrecognizedPayload = 1, MatchNotFound = 4, MatchJoinRejected = 5;

        public static async Task Run(HttpContext context, Game game, CancellationToken stopping)
        {
            User user = NakamaStandIn.UserOf(game, context.Request.Query["token"]);
            if (user == null || !context.WebSockets.IsWebSocketRequest)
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
                        JObject envelope = JObject.Parse(text);
                        lock (game.Lock) Handle(game, connection, envelope);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Nakama stand-in: a message failed: " + e.Message);
                    }
                }
            }
            catch (Exception)
            {
                // A dropped socket or a stopping server.
            }
            lock (game.Lock) game.Matches.Leave(connection, null);
            connection.Close();
            await writer;
        }

        // One whole text message, or null when the client closes.
        static async Task<string> Receive(WebSocket socket, CancellationToken stopping)
        {
            var buffer = new byte[8192];
            var message = new MemoryStream();
            WebSocketReceiveResult result;
            do
            {
                result = await socket.ReceiveAsync(buffer, stopping);
                if (result.MessageType == WebSocketMessageType.Close) return null;
                message.Write(buffer, 0, result.Count);
            }
            while (!result.EndOfMessage);
            return Encoding.UTF8.GetString(message.ToArray());
        }

        /// <summary>
        /// Only match_join, match_leave and match_data_send are handled here; any other message
        /// that carries a cid, such as ping or rpc, gets an UnrecognizedPayload error, where Nakama
        /// would answer it.
        /// </summary>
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
                string data = Encoding.UTF8.GetString(Convert.FromBase64String((string)send["data"] ?? ""));
                // The presences and reliable fields of match_data_send are not passed on here,
                // unlike Nakama, where presences can limit which players receive the data.
                game.Matches.Receive(connection, (string)send["match_id"], (long)send["op_code"], data);
            }
            else if (cid != null)
            {
                connection.Send(Error(cid, UnrecognizedPayload, "Unrecognized message."));
            }
        }

        public static JObject Error(string cid, int code, string message)
        {
            return new JObject { ["cid"] = cid, ["error"] = new JObject { ["code"] = code, ["message"] = message } };
        }

        // A match_data push; presence is the sender when a player's message is passed on, none for the server's own.
        public static JObject MatchDataPush(string matchId, long opCode, string data, Connection from)
        {
            var push = new JObject
            {
                ["match_id"] = matchId,
                ["op_code"] = opCode.ToString(),
                ["data"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(data)),
                ["reliable"] = true
            };
            if (from != null) push["presence"] = from.Presence();
            return new JObject { ["match_data"] = push };
        }
    }
}
