// A stand-in for the game's Nakama server, written for this project: authoritative Ludo matches, run with the game's own rules.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NakamaServer
{
    public class Match
    {
        public string Id;
        public int Type;
        public bool Started;
        public bool WinCounted;
        public MatchData Board;
        // Seat i is board.match_players[i]; null when free or left.
        public Connection[] Seats = new Connection[Matches.PlayersPerMatch];
    }

    // The callers hold game.Lock.
    public class Matches(Game game)
    {
        public const int PlayersPerMatch = 2;
        public const int TurnSeconds = 20;

        // Match data op codes.
        public const long OpStart = 1, OpUpdate = 2, OpMessage = 3, OpMove = 4, OpCustom = 6, OpLeave = 7;

        readonly List<Match> matches = new List<Match>();

        // An open match of this type that has not started, is not full and does not hold the user; else a new one.
        public string Find(User user, int type)
        {
            Match match = matches.Find(m => m.Type == type && !m.Started && m.Seats.Contains(null)
                && !m.Seats.Any(s => s != null && s.User == user));
            if (match == null)
            {
                match = new Match { Id = Guid.NewGuid() + ".nakama", Type = type };
                matches.Add(match);
            }
            return match.Id;
        }

        public void Join(Connection connection, string matchId, string cid)
        {
            Match match = matches.Find(m => m.Id == matchId);
            if (match == null)
            {
                connection.Send(Realtime.Error(cid, Realtime.MatchNotFound, "Match not found."));
                return;
            }
            if (!match.Seats.Contains(connection))
            {
                int seat = Array.IndexOf(match.Seats, null);
                if (match.Started || seat < 0)
                {
                    connection.Send(Realtime.Error(cid, Realtime.MatchJoinRejected, "Match is full."));
                    return;
                }
                match.Seats[seat] = connection;
            }
            connection.Send(new JObject
            {
                ["cid"] = cid,
                ["match"] = new JObject
                {
                    ["match_id"] = match.Id,
                    ["authoritative"] = true,
                    ["label"] = new JObject { ["type"] = match.Type }.ToString(Formatting.None),
                    ["size"] = match.Seats.Count(s => s != null),
                    ["presences"] = new JArray(match.Seats.Where(s => s != null && s != connection).Select(s => s.Presence())),
                    ["self"] = connection.Presence()
                }
            });
            if (!match.Started && !match.Seats.Contains(null)) StartMatch(match);
        }

        // match_leave, or with no match id (a closed socket) every match the connection sits in.
        public void Leave(Connection connection, string matchId)
        {
            foreach (Match match in matches.Where(m => (matchId == null || m.Id == matchId) && m.Seats.Contains(connection)).ToList())
            {
                LeaveSeat(match, connection);
            }
        }

        // match_data_send from a player.
        public void Receive(Connection connection, string matchId, long opCode, string data)
        {
            Match match = matches.Find(m => m.Id == matchId);
            int seat = match == null ? -1 : Array.IndexOf(match.Seats, connection);
            if (seat < 0) return;

            if (opCode == OpMessage)
            {
                foreach (Connection other in match.Seats.Where(s => s != null && s != connection))
                {
                    other.Send(Realtime.MatchDataPush(match.Id, OpMessage, data, connection));
                }
            }
            else if (opCode == OpMove && match.Started)
            {
                MakeMove(match, seat, JsonConvert.DeserializeObject<MoveMessage>(data));
            }
            else if (opCode == OpCustom && match.Started)
            {
                MatchData board = JsonConvert.DeserializeObject<MatchData>(data);
                for (int i = 0; i < board.match_players.Length; i++)
                {
                    board.match_players[i].player_id = match.Board.match_players[i].player_id;
                }
                match.Board = board;
                SendBoard(match, OpUpdate);
            }
            else if (opCode == OpLeave)
            {
                LeaveSeat(match, connection);
            }
        }

        void StartMatch(Match match)
        {
            var board = new MatchData();
            for (int i = 0; i < match.Seats.Length; i++)
            {
                User user = match.Seats[i].User;
                MatchData.Player player = board.match_players[i];
                player.player_id = user.Id;
                player.player_name = user.DisplayName;
                player.type = MatchData.PlayerType.active;
                player.diceSkin = user.Equipped[1];
                player.pieceSkin_ring = user.Equipped[2];
                player.pieceSkin_middle = user.Equipped[3];
            }
            board.dice = new LudoServer().RollDice(3);
            board.diceIndex = -1;
            board.match_state = MatchData.MatchState.rolling;
            board.turn = 0;
            board.turnTime = Game.Now() + TurnSeconds;
            match.Board = board;
            match.Started = true;
            SendBoard(match, OpStart);
        }

        void MakeMove(Match match, int seat, MoveMessage move)
        {
            if (move == null || move.playerIndex != seat) return;
            int turn = match.Board.turn;
            var rules = new LudoServer();
            rules.data = match.Board;
            match.Board = rules.Calcualte(move);
            if (match.Board.turn != turn) match.Board.turnTime = Game.Now() + TurnSeconds;

            int winner = match.Board.winnerIndex;
            if (winner >= 0 && !match.WinCounted)
            {
                match.WinCounted = true;
                User user = game.FindUser(match.Board.match_players[winner].player_id);
                if (user != null) user.Wins++;
            }
            SendBoard(match, OpUpdate);
        }

        // Leave op, match_leave or a closed socket. Before the start the seat is freed; after it the seat is left empty (empty_user).
        void LeaveSeat(Match match, Connection connection)
        {
            int seat = Array.IndexOf(match.Seats, connection);
            if (seat < 0) return;
            match.Seats[seat] = null;
            if (match.Seats.All(s => s == null))
            {
                matches.Remove(match);
                return;
            }
            if (!match.Started) return;

            MatchData board = match.Board;
            board.match_players[seat].type = MatchData.PlayerType.empty_user;
            if (board.turn == seat) PassTurn(board);
            SendBoard(match, OpUpdate);
        }

        static void PassTurn(MatchData board)
        {
            for (int i = 0; i < 4; i++)
            {
                board.turn = (board.turn + 1) % 4;
                MatchData.PlayerType type = board.match_players[board.turn].type;
                if (type != MatchData.PlayerType.empty_user && type != MatchData.PlayerType.offline) break;
            }
            bool allHome = board.match_players[board.turn].pieces.All(p => p == 0);
            board.diceIndex = -1;
            board.dice = new LudoServer().RollDice(allHome ? 3 : 1);
            board.match_state = MatchData.MatchState.rolling;
            board.turnTime = Game.Now() + TurnSeconds;
        }

        // START or UPDATE with {"board": MatchData} to every player still in the match.
        void SendBoard(Match match, long opCode)
        {
            string data = JsonConvert.SerializeObject(new { board = match.Board });
            foreach (Connection connection in match.Seats.Where(s => s != null))
            {
                connection.Send(Realtime.MatchDataPush(match.Id, opCode, data, null));
            }
        }
    }
}
