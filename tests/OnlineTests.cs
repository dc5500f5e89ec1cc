// The online jobs on the stand-in server, with a second, plain Nakama client.
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Nakama;
using Nakama.Helpers;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static NakamaShopManager;

/// <summary>
/// The tests sign the game in to a server started by Play on its port. Extra Nakama clients on the
/// same port act as other players, joining matches and sending match state by opcode.
/// </summary>
public class OnlineTests
{
    /// <summary>
    /// Runs frames until the task ends, then GetResult rethrows any failure of the task.
    /// </summary>
    static void Wait(Play play, Task task) { play.Until(() => task.IsCompleted); task.GetAwaiter().GetResult(); }
    /// <summary>
    /// A plain HTTP client to loopback on Play's port, using "defaultkey" as the server key.
    /// </summary>
    static Client NewClient(Play play) => new Client("http", "127.0.0.1", play.Port, "defaultkey");
    static MultiplayerManager Mm => MultiplayerManager.Instance;

    [Fact]
    public void SignInLoadsTheAccountShopAndInventoryAndTheDeviceKeepsItsUser()
    {
        using var play = new Play();
        var player = Mm.playerData;
        // A new account has 1000 coins and item 1 equipped in each of the three kinds.
        Assert.Equal((1000, 1, 1, 1), (player.coin, player.active_DiceId, player.active_RingId, player.active_MiddleId));
        Assert.False(string.IsNullOrEmpty(player.displayName));
        var skins = GameManager.Instance.skins;
        Assert.Equal((100, "Dice 2", 300, "Middle 3"), (skins.dices[1].price, skins.dices[1].name, skins.middles[2].price, skins.middles[2].name));
        var owned = Mm.inventory;
        // Each owned list holds only id 1.
        Assert.All(new[] { owned.dices, owned.rings, owned.middles }, list => Assert.Equal(new[] { 1 }, list));

        // The old session and menu object are kept, to tell them apart from those made by signing
        // in again.
        var (nakama, menu) = (NakamaManager.Instance, Commands.Find("FirstMenu"));
        var first = nakama.Session;
        nakama.LoginWithUdid();
        // Waits for both a new session and a new FirstMenu object. Signing in again from the same
        // device must still give the same user id.
        play.Until(() => nakama.Session != first && Commands.Find("FirstMenu") is { } again && again != menu);
        Assert.Equal(first.UserId, nakama.Session.UserId);
    }

    [Fact]
    public void ATypedIdSignsInAsItsOwnUserAndClearSettingsEmptiesThePrefs()
    {
        using var play = new Play(signIn: false);
        play.Frames(0.05f); // starts the device's sign-in, which the typed id overtakes
        play.Do("type CustomId someone");
        play.Do("click Connect");
        PlayerPrefs.SetInt("someSetting", 7);
        // ClearSettings removes every pref, including a key the game never wrote.
        play.Do("click ClearSettings");
        Assert.Equal(-1, PlayerPrefs.GetInt("someSetting", -1));
        play.Until(() => Engine.ActiveSceneIndex == 1 && play.Shown("FirstMenu"));
        var user = NakamaManager.Instance.Session.UserId;
        // Another client signing in with the custom id "someone" gets the game's user, while the
        // device id gives a different one.
        Assert.Equal(play.Await(NewClient(play).AuthenticateCustomAsync("someone")).UserId, user);
        Assert.NotEqual(play.Await(NewClient(play).AuthenticateDeviceAsync(SystemInfo.deviceUniqueIdentifier)).UserId, user);
    }

    [Fact]
    public void AFailedSignInShowsTheErrorAndRetryTriesAgain()
    {
        // With no server, the first sign-in fails and shows the error panel.
        using var play = new Play(signIn: false, withServer: false);
        play.Until(() => play.Shown("ErrorPanel"));
        Assert.False(string.IsNullOrEmpty(play.Text("ErrorText")));
        // The text is emptied so the wait after Retry can only pass once a new error has been
        // written.
        Commands.Find("ErrorText").GetComponent<TMP_Text>().text = "";
        play.Do("click Retry");
        play.Until(() => play.Shown("ErrorPanel") && play.Text("ErrorText") != "");
    }

    [Fact]
    public void ALostConnectionShowsTheErrorInTheMainMenu()
    {
        using var play = new Play();
        // The test closes the game's socket itself.
        Wait(play, NakamaManager.Instance.Socket.CloseAsync());
        play.Until(() => play.Shown("MenuErrorPanel"));
        Assert.False(string.IsNullOrEmpty(play.Text("MenuErrorText")));
        // The manager goes into the state that tries to connect again from the main menu.
        Assert.Equal(MultiplayerManager.State.tryingToConnectInMainMenu, Mm.state);
    }

    [Fact]
    public void AnEditedDisplayNameGoesToTheServerOnlyWhenValid()
    {
        using var play = new Play();
        play.Do("click ProfileButton");
        play.Do("click EditName");
        // The first EditName click opens the field and the second saves what was typed.
        play.Do("type NameField Sam");
        play.Do("click EditName");
        play.Until(() => Mm.playerData.displayName == "Sam");
        // Reads the name back from the server, not from the local player data.
        string SavedName() => play.Await(Mm.GetProfile()).displayName;
        Assert.Equal("Sam", SavedName());

        play.Do("click EditName");
        var field = Commands.Find("NameField").GetComponent<TMP_InputField>();
        // "  ab  " is refused: the field stays editable and the server still holds "Sam".
        field.text = "  ab  ";
        play.Do("click EditName");
        Assert.True(field.interactable);
        Assert.Equal("Sam", SavedName());
    }

    [Fact]
    public void TheWeeklyAndSeasonTabsListRanksNamesAndScores()
    {
        using var play = new Play();
        // A second user signs in first, so each board has two rows.
        play.Await(NewClient(play).AuthenticateCustomAsync("rival"));
        play.Do("click LeaderboardButton");
        // Gives each row of a page as "Rank UserName Score", counting only cloned items. A page
        // that is not found yields an empty array.
        string[] Rows(string page) => Commands.Find(page)?.GetComponentsInChildren<LeaderboardItem>().Where(i => i.name == "LeaderboardItem(Clone)")
            .Select(i => string.Join(" ", new[] { "Rank", "UserName", "Score" }.Select(n => i.transform.Find(n).GetComponent<TMP_Text>().text))).ToArray() ?? new string[0];
        play.Until(() => Rows("WeeklyPage").Length == 2);
        Assert.Equal($"1 {Mm.playerData.displayName} 0", Rows("WeeklyPage")[0]);
        // The other user's name starts with "user", and both scores are 0.
        Assert.Matches("^2 user.+ 0$", Rows("WeeklyPage")[1]);
        play.Do("click SeasonTab");
        play.Until(() => Rows("SeasonPage").Length == 2);
        Assert.False(play.Shown("WeeklyPage"));
    }

    // The shop selects its dice tab once its catalogue and inventory have come.
    static void OpenShop(Play play)
    {
        play.Do("click ShopButton");
        // The "?." covers a tab that has no sprite yet.
        play.Until(() => Commands.Find("DiceTabBackground").GetComponent<Image>().sprite?.name == "tabActive");
    }

    /// <summary>
    /// The name the click command uses for the Apply button whose parent entry has this dice id.
    /// First throws if there is none.
    /// </summary>
    static string ApplyOfDice(int id) =>
        Commands.Named().First(n => n.go.name == "Apply" && n.go.transform.parent.GetComponent<Dice_Content>().id == id).name;

    [Fact]
    public void TheDiceShopBuysEquipsAndRefusesWhatIsTooDearOrNotOwned()
    {
        using var play = new Play();
        var player = Mm.playerData;
        OpenShop(play);
        // Buying dice 2 costs 100 and equips it: 1000 − 100 = 900 coins, shown in the header too.
        play.Do("click " + ApplyOfDice(2));
        play.Until(() => player.active_DiceId == 2);
        Assert.Equal((900, "900"), (player.coin, play.Text("Coins")));
        Assert.Contains(2, Mm.inventory.dices);

        var shop = NakamaShopManager.Instance;
        // One purchase of three items leaves 200 coins, so 900 − 200 = 700 is spent on them.
        var spent = play.Await(shop.Buy(new(new() { new(ItemType.PieceRing, 3), new(ItemType.PieceMiddle, 3), new(ItemType.PieceRing, 2) })));
        Assert.Equal((BuyResultType.Ok, 200), (spent.result_type, spent.new_coin));
        // Dice 3 is refused with 200 coins left.
        Assert.Equal(BuyResultType.CoinNotEnough, play.Await(shop.Buy(new(new() { new(ItemType.Dice, 3) }))).result_type);
        // Ring 3 was bought and can be equipped; middle 2 was not bought and cannot.
        Assert.True(play.Await(shop.Equip(new EquipItem { id = 3, type = ItemType.PieceRing })).success);
        Assert.False(play.Await(shop.Equip(new EquipItem { id = 2, type = ItemType.PieceMiddle })).success);

        var inspected = Commands.Named().First(n => n.go.name == "Inspect").go.transform.parent.GetComponent<Dice_Content>();
        // Inspect toggles: the first click turns the entry, the second stops it, and the third
        // turns it again.
        play.Do("click Inspect");
        play.Frames(0.5f);
        Assert.NotEqual(inspected.OriginalContentRotate, inspected.Content.transform.rotation);
        play.Do("click Inspect"); // stops it
        var stopped = inspected.Content.transform.rotation;
        play.Do("click Inspect");
        play.Frames(0.5f);
        Assert.NotEqual(stopped, inspected.Content.transform.rotation);

        // The balance is fetched from the server first, so the menu knows the 200 coins. Applying
        // dice 3 then shows NotEnoughCoin instead of buying.
        Wait(play, MainMenuManager.Instance.balance.UpdateBalance());
        play.Do("click " + ApplyOfDice(3));
        Assert.Contains(Commands.Named(), n => n.go.name == "NotEnoughCoin(Clone)");
    }

    [Fact]
    public void ScrollingTheDiceListShrinksTheEntriesNearItsEdges()
    {
        using var play = new Play();
        OpenShop(play);
        var dice = Commands.Find("DiceContent(Clone)").GetComponent<Dice_Content>().Content.transform;
        // An entry away from the edges has scale 1200.
        Assert.Equal(1200, dice.localScale.x);
        play.Do("scroll DiceScroll 350"); // 150 below the top edge
        // Both expected scales are three times the distance to the edge: 150 gives 450, and 200
        // gives 600.
        Assert.Equal(450, dice.localScale.x, 3);
        play.Do("scroll DiceScroll -650"); // 200 above the bottom edge
        Assert.Equal(600, dice.localScale.x, 3);
    }

    [Fact]
    public void ThePiecesShopBuysAndEquipsTheNextRing()
    {
        using var play = new Play();
        var player = Mm.playerData;
        OpenShop(play);
        play.Do("click PiecesTab");
        play.Do("click RingRight");
        // Waits until the button shows the next ring's price of 100.
        play.Until(() => play.Text("ApplyPiecesText") == "خرید با 100");
        // Run skips the frame that Do adds, so RingLeft is clicked before the server can answer.
        Commands.Run("click ApplyPieces", System.IO.TextWriter.Null);
        play.Do("click RingLeft"); // before the server's answer: the pair bought is still the one equipped
        play.Until(() => player.active_RingId == 2);
        // Only the ring changes: 1000 − 100 = 900 coins, and middle 1 stays equipped.
        Assert.Equal((900, 1), (player.coin, player.active_MiddleId));
        Assert.Contains(2, Mm.inventory.rings);

        // Back in the menu the header shows the new ring; opened again, the shop shows its first tab.
        play.Do("click ShopBack");
        // The header shows ring2 as soon as the shop is left.
        Assert.Equal("ring2", Commands.Find("ProfileRing").GetComponent<Image>().sprite.name);
        play.Do("click ShopButton");
        Assert.True(play.Shown("DicePage") && !play.Shown("PiecesPage"));
    }

    // The second player: a plain Nakama client; its match data is collected off its socket thread.
    sealed class Opponent
    {
        public Client Client; public ISession Session; public ISocket Socket; public IMatch Match;
        /// <summary>
        /// The socket handler adds messages from its own thread, so a concurrent queue holds them.
        /// </summary>
        public readonly ConcurrentQueue<(long op, string json)> Received = new();
        public int Count(long op) => Received.Count(m => m.op == op);
        public Task Send(long op, string json) => Socket.SendMatchStateAsync(Match.Id, op, json);
        /// <summary>
        /// The board of the last message with an opcode of 2 or less, or null if none has come yet.
        /// </summary>
        public MatchData Board => Received.Where(m => m.op <= 2).Select(m => JsonUtility.FromJson<MultiplayerManager.MatchState>(m.json).board).LastOrDefault();
    }

    static void FindMatch(Play play)
    {
        play.Do("click OnlineButton");
        // FindMatcha is the online panel's find button as named in the scene.
        play.Do("click FindMatcha");
        play.Until(() => play.Shown("FindingMatch"));
    }

    static Opponent Connect(Play play, string id)
    {
        var o = new Opponent { Client = NewClient(play) };
        o.Session = play.Await(o.Client.AuthenticateCustomAsync(id));
        o.Socket = Socket.From(o.Client);
        // The handler is added before ConnectAsync, so no message that arrives right after
        // connecting is missed.
        o.Socket.ReceivedMatchState += s => o.Received.Enqueue((s.OpCode, Encoding.UTF8.GetString(s.State)));
        Wait(play, o.Socket.ConnectAsync(o.Session));
        return o;
    }

    // The match that find_match gives this player in the cheapest tier.
    static string Find(Play play, Opponent o) =>
        (string)JObject.Parse(play.Await(o.Client.RpcAsync(o.Session, "find_match", "{\"type\":1}")).Payload)["matchIds"][0];

    // The game looks for a match of the cheapest tier; the opponent joins it, and START opens the game scene.
    static Opponent StartOnlineMatch(Play play)
    {
        FindMatch(play);
        var o = Connect(play, "opponent");
        o.Match = play.Await(o.Socket.JoinMatchAsync(Find(play, o)));
        // Waits for one opcode 1 message at the opponent, and for the game in scene 2 waiting for
        // a roll.
        play.Until(() => o.Count(1) == 1 && Engine.ActiveSceneIndex == 2 && LudoClient.instance?.state == LudoClient.State.roling);
        return o;
    }

    [Fact]
    public void CancelFindingClosesTheFindingPanel()
    {
        using var play = new Play();
        FindMatch(play);
        var later = System.DateTime.Now.AddSeconds(0.5);
        // Frames run for half a second of wall time before the cancel.
        play.Until(() => System.DateTime.Now > later); // a player's click comes after the join has gone through
        play.Do("click CancelFinding");
        play.Until(() => !play.Shown("FindingMatch") && play.Shown("OnlineMenu"));
        Assert.Equal(MultiplayerManager.State.mainMenuOnline, Mm.state);

        // A click while the join is still on its way: once in, the game leaves, so the next player finds the match empty.
        int changes = 0;
        // Counts every state change from here on.
        Mm.OnChecngeState += (_, _) => changes++;
        Commands.Run("click FindMatcha", System.IO.TextWriter.Null);
        play.Until(() => play.Shown("FindingMatch"));
        Commands.Run("click CancelFinding", System.IO.TextWriter.Null); // no frame since the join went out
        // Cancelling in the same frame gives mainMenuOnline right away, after two changes.
        Assert.Equal((MultiplayerManager.State.mainMenuOnline, 2), (Mm.state, changes));
        // A third change comes when the join returns and the game leaves the match.
        play.Until(() => changes == 3); // the join is back and the game has left
        var o = Connect(play, "opponent");
        o.Match = play.Await(o.Socket.JoinMatchAsync(Find(play, o)));
        // The opponent joins the same match and finds no one else in it.
        Assert.Empty(o.Match.Presences);
    }

    [Fact]
    public void AMatchThatFillsBeforeTheJoinShowsTheErrorAndTheOnlineMenu()
    {
        using var play = new Play();
        // a joins the match and b's find_match still returns it, so one seat is left.
        var (a, b) = (Connect(play, "a"), Connect(play, "b"));
        var match = Find(play, a);
        a.Match = play.Await(a.Socket.JoinMatchAsync(match));
        Assert.Equal(match, Find(play, b));
        // The handler runs when the state changes and blocks until b's join has finished, so the
        // match is full before the game's own join.
        Mm.OnChecngeState += (_, now) => // the other player takes the last seat between the game's find_match and its join
        {
            if (now != MultiplayerManager.State.lookingForGame) return;
            var full = Task.Run(() => b.Socket.JoinMatchAsync(match));
            System.Threading.SpinWait.SpinUntil(() => full.IsCompleted);
        };
        play.Do("click OnlineButton");
        play.Do("click FindMatcha");
        play.Until(() => play.Shown("MenuErrorPanel"));
        // The server's message is shown as it is, and the manager goes back to the online menu
        // state.
        Assert.Equal("Match is full.", play.Text("MenuErrorText"));
        Assert.True(play.Shown("OnlineMenu") && !play.Shown("FindingMatch"));
        Assert.Equal(MultiplayerManager.State.mainMenuOnline, Mm.state);
    }

    [Fact]
    public void AFoundMatchIsPlayedBothWaysUntilTheGameLeaves()
    {
        using var play = new Play();
        var o = StartOnlineMatch(play);
        var game = LudoClient.instance;
        // The two seats are 0 and 1, so the other seat is 1 − me.
        int me = game.server.myIndex, other = 1 - me;
        Assert.Equal(o.Session.UserId, game.data.match_players[other].player_id);

        // The opponent takes the turn with a 1 to roll, which moves nothing and passes the turn to the game.
        var board = o.Board;
        (board.turn, board.dice, board.diceIndex) = (other, new() { 1 }, -1);
        // Opcode 6 carries the whole board. The game's answer arrives as the first opcode 2
        // message.
        Wait(play, o.Send(6, JsonUtility.ToJson(board)));
        play.Until(() => o.Count(2) == 1);
        // Opcode 4 is a move; selectedIndex −1 moves no piece.
        Wait(play, o.Send(4, JsonUtility.ToJson(new MoveMessage { playerIndex = other, diceIndex = 0, selectedIndex = -1 })));
        // The second update must match the game's own data, with the game waiting for a roll.
        play.Until(() => o.Count(2) == 2 && game.data == o.Board && game.state == LudoClient.State.roling);
        Assert.Equal(me, game.data.turn);

        play.Do("click Roll");
        play.Until(() => o.Count(2) == 3);
        // After Roll, the third update still has the turn at me, with diceIndex 0.
        Assert.Equal((me, 0), (o.Board.turn, o.Board.diceIndex));

        // The opponent leaves: its seat is shown as gone.
        Assert.False(play.Shown("LeftText" + other));
        Wait(play, o.Socket.LeaveMatchAsync(o.Match));
        // The seat's label shows its left text once the opponent has left.
        play.Until(() => play.Text("LeftText" + other) == "از بازی رفت");

        play.CloseGame();

        // An offline game after it starts offline.
        play.Do("click OfflineButton");
        play.Do("click StartOffline");
        play.Until(() => Engine.ActiveSceneIndex == 2 && LudoClient.instance?.state == LudoClient.State.roling);
        // After an online match, the offline start gives a local game.
        Assert.True(LudoClient.instance.isLocalGame);
    }

    [Fact]
    public void ASecondMatchAfterTheFirstIsClosedGetsTheOtherPlayersMoves()
    {
        using var play = new Play();
        var first = StartOnlineMatch(play);
        int me = LudoClient.instance.server.myIndex;
        play.CloseGame();
        // Waits until the first opponent sees my seat empty, then closes its socket so it plays no
        // further part.
        play.Until(() => first.Board.match_players[me].type == MatchData.PlayerType.empty_user);
        Wait(play, first.Socket.CloseAsync());

        var o = StartOnlineMatch(play);
        var game = LudoClient.instance;
        var board = o.Board;
        (board.turn, board.dice, board.diceIndex) = (1 - game.server.myIndex, new() { 1 }, -1);
        Wait(play, o.Send(6, JsonUtility.ToJson(board)));
        // The second opponent's board reaches the new game, which answers with its first opcode 2
        // message.
        play.Until(() => o.Count(2) == 1 && game.data == o.Board);
    }

    [Fact]
    public void AChatMessageShowsInTheOwnBubbleAndInTheOtherPlayers()
    {
        using var play = new Play();
        var o = StartOnlineMatch(play);
        int me = LudoClient.instance.server.myIndex, other = 1 - me;
        // Reads the bubble text even while its object is inactive.
        string Bubble(int seat) => Commands.Find("Bubble" + seat).GetComponentInChildren<TMP_Text>(true).text;
        play.Do("click ChatButton");
        // The button addressed as #2 sends message number 1, shown as "Good luck".
        play.Do("click MessageBtn(Clone)#2");
        Assert.Equal("Good luck", Bubble(me));
        Assert.True(play.Shown("BubblePanel" + me) && !play.Shown("ChatPanel"));
        play.Until(() => o.Count(3) == 1);
        var sent = JObject.Parse(o.Received.Single(m => m.op == 3).json);
        // Opcode 3 carries the seat and the message number.
        Assert.Equal((me, 1), ((int)sent["playerIndex"], (int)sent["message"]));

        // Message number 2 from the other seat shows as "Nice move".
        Wait(play, o.Send(3, $"{{\"playerIndex\":{other},\"message\":2}}"));
        play.Until(() => Bubble(other) == "Nice move");
    }

    [Fact]
    public void APresetAppliedInAnOnlineMatchGoesToTheServer()
    {
        using var play = new Play();
        var o = StartOnlineMatch(play);
        // Updates seen so far, so the wait below needs a new one.
        int updates = o.Count(2);
        play.Do("type Password pass");
        play.Do("click CustomDataOpen");
        play.Do("click CustomDataButton(Clone)");
        play.Until(() => o.Count(2) > updates);
        // The server's board gets the preset for player 0, and the game then shows 40 for its
        // first piece.
        Assert.Equal(new[] { 40, 42, 43, 44 }, o.Board.match_players[0].pieces);
        play.Until(() => LudoClient.instance.data.match_players[0].pieces[0] == 40);
    }
}
