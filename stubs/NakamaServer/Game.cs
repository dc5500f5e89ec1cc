// A stand-in for the game's Nakama server, written for this project: users, the shop and the game's RPCs, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NakamaServer
{
    // Item types: 1 dice, 2 ring, 3 middle.
    public class Item
    {
        public int id;
        public int type;
    }

    public class ShopItem : Item
    {
        public string name;
        public int price;
    }

    public class User
    {
        public string Id, Username, DisplayName;
        public int Coins = Game.StartCoins;
        public List<Item> Owned = new List<Item>();
        public Dictionary<int, int> Equipped = new Dictionary<int, int>();
        public int Wins;
        public long CreateTime, UpdateTime;
    }

    // An RPC error, answered with an HTTP status and a Nakama error code.
    public class RpcException(int status, int code, string message) : Exception(message)
    {
        public readonly int Status = status;
        public readonly int Code = code;
    }

    public class Game
    {
        public const int StartCoins = 1000;
        static readonly string[] TypeNames = { "Dice", "Ring", "Middle" };
        static readonly int[] Prices = { 0, 100, 300 };
        public static readonly List<ShopItem> Shop = (from type in new[] { 1, 2, 3 } from id in new[] { 1, 2, 3 }
            select new ShopItem { id = id, type = type, name = TypeNames[type - 1] + " " + id, price = Prices[id - 1] }).ToList();

        // One lock for all users and matches.
        public readonly object Lock = new object();
        public readonly Matches Matches;
        readonly List<User> users = new List<User>();
        readonly Dictionary<string, User> usersByLogin = new Dictionary<string, User>();

        public Game()
        {
            Matches = new Matches(this);
        }

        // The user for a login ("device:..." or "custom:..."), made on the first sign-in.
        public User SignIn(string login, string username, out bool created)
        {
            lock (Lock)
            {
                created = false;
                if (usersByLogin.TryGetValue(login, out User user)) return user;

                string id = Guid.NewGuid().ToString();
                // If the requested username is taken, this stub gives the new account a generated
                // name. Nakama itself rejects an authentication request whose username is already
                // in use.
                if (string.IsNullOrEmpty(username) || users.Any(u => u.Username == username)) username = "user" + id.Substring(0, 8);
                long now = Now();
                user = new User { Id = id, Username = username, DisplayName = username, CreateTime = now, UpdateTime = now };
                for (int type = 1; type <= 3; type++)
                {
                    user.Owned.Add(new Item { id = 1, type = type });
                    user.Equipped[type] = 1;
                }
                users.Add(user);
                usersByLogin[login] = user;
                created = true;
                return user;
            }
        }

        public User FindUser(string id)
        {
            lock (Lock) return users.Find(u => u.Id == id);
        }

        // Runs an RPC; the payload and the answer are JSON.
        public string Rpc(User user, string id, string payload)
        {
            JObject input = string.IsNullOrWhiteSpace(payload) ? new JObject() : JToken.Parse(payload) as JObject ?? new JObject();
            lock (Lock)
            {
                switch (id)
                {
                    case "get_user_id": return Json(Profile(user));
                    case "get_wallet": return Json(new { coins = user.Coins });
                    case "get_shop_data": return Json(new { data = Shop });
                    case "get_inventory": return Json(user.Owned);
                    case "buy_item": return Json(Buy(user, input));
                    case "equip_item": return Json(Equip(user, input));
                    case "update_display_name": return Json(Rename(user, input));
                    case "get_bucket_records": return Json(Records(input));
                    case "find_match": return Json(new { matchIds = new[] { Matches.Find(user, (int?)input["type"] ?? 0) } });
                    default: throw new RpcException(404, 5, "RPC function not found.");
                }
            }
        }

        object Profile(User user)
        {
            return new
            {
                userId = user.Id,
                username = user.Username,
                displayName = user.DisplayName,
                metadata = new { equipment = user.Equipped.Select(e => new Item { id = e.Value, type = e.Key }) },
                createTime = user.CreateTime,
                updateTime = user.UpdateTime,
                online = true
            };
        }

        // {items: [{itemType, itemId}]}: pays for what is not owned yet, all or nothing.
        object Buy(User user, JObject input)
        {
            var bought = new List<ShopItem>();
            foreach (JToken wanted in input["items"] as JArray ?? new JArray())
            {
                int type = (int?)wanted["itemType"] ?? 0;
                int id = (int?)wanted["itemId"] ?? 0;
                ShopItem item = Shop.Find(s => s.type == type && s.id == id);
                if (item == null) return BuyResult(2, user, new List<ShopItem>());
                if (!Owns(user, type, id) && !bought.Contains(item)) bought.Add(item);
            }
            int cost = bought.Sum(s => s.price);
            if (cost > user.Coins) return BuyResult(1, user, new List<ShopItem>());

            user.Coins -= cost;
            user.Owned.AddRange(bought.Select(s => new Item { id = s.id, type = s.type }));
            user.UpdateTime = Now();
            return BuyResult(0, user, bought);
        }

        static object BuyResult(int resultType, User user, List<ShopItem> bought)
        {
            return new { result_type = resultType, new_coin = user.Coins, items_boughts = bought.Select(s => new { itemType = s.type, itemId = s.id }) };
        }

        // {id, type}: wears an owned item.
        object Equip(User user, JObject input)
        {
            int id = (int?)input["id"] ?? 0;
            int type = (int?)input["type"] ?? 0;
            if (!Owns(user, type, id))
            {
                return new { success = false, equippedItem = (Item)null, error = "Item " + id + " of type " + type + " is not owned." };
            }
            user.Equipped[type] = id;
            user.UpdateTime = Now();
            return new { success = true, equippedItem = new Item { id = id, type = type }, error = "" };
        }

        // {displayName}: answers the new name as a JSON string.
        object Rename(User user, JObject input)
        {
            string name = ((string)input["displayName"] ?? "").Trim();
            if (name.Length == 0) throw new RpcException(400, 3, "A display name is required.");
            user.DisplayName = name;
            user.UpdateTime = Now();
            return name;
        }

        // {ids, bucketSize}: users ranked by wins.
        object Records(JObject input)
        {
            int size = (int?)input["bucketSize"] ?? 10;
            return users.OrderByDescending(u => u.Wins).Take(Math.Max(size, 0))
                .Select((u, i) => new { userId = u.Id, displayName = u.DisplayName, rank = i + 1, score = u.Wins });
        }

        static bool Owns(User user, int type, int id) => user.Owned.Any(o => o.type == type && o.id == id);

        static string Json(object value) => JsonConvert.SerializeObject(value);

        public static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}
