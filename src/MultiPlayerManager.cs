/*
 * Central online controller: on Nakama connection it hooks match-state events, loads profile,
 * wallet, shop items and inventory, then enters the online main menu. The state property reports
 * each assignment to OnChecngeState, which menu panels use to follow matchmaking. Matchmaking asks
 * the find_match RPC for match ids, joins the first and leaves through CloseMatch; incoming START,
 * UPDATE and Message op codes load the game scene, pass boards to OnMatchDataRecive or show chat.
 * All calls share NakamaManager's socket and session, and the data getters wrap failures in
 * ServerException.
 */
using DG.Tweening.Plugins;
using Nakama;
using Nakama.Helpers;
using Nakama.TinyJson;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TMPro;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;



/// <summary>
/// Shape of the find_match RPC payload; only the first id is joined.
/// </summary>
[System.Serializable]
internal class AvalableMatchResult
{
    public string[] matchIds;
}

public class MultiplayerManager : MonoBehaviour
{
    public static MultiplayerManager Instance;
    [System.Serializable]
    public class MatchState
    {
        public MatchData board;
    }
    /// <summary>
    /// Received op codes are cast to this enum, so a number with no case here falls to the default
    /// branch and is only printed.
    /// </summary>
    public enum OpCode
    {
        START = 1,
        UPDATE = 2,
        Message = 3,
        MOVE = 4,
        REJECTED = 5,
        CUSTOM = 6,
        Leave = 7

    };
    public enum State
    {
        connecting,
        mainMenuOnline,
        tryingToConnectInMainMenu,
        MainMenuOfline,
        lookingForGame,
        Playing
    }
    public enum MatchType
    {
        a = 1, b = 2, c = 3,
    }

    private State _state;
    /// <summary>
    /// Listeners get (old, new) before _state is written, so during the callback state still
    /// returns the old value; a listener exception is logged and the new value is stored anyway.
    /// </summary>
    public State state
    {
        get => _state;
        set

        {
            try
            {
                OnChecngeState?.Invoke(_state, value);
            }
            catch (Exception e)
            {
                Debug.Log("error to change state: " + e);
            }
            _state = value;
        }
    }
    IMatch match;
    MatchState _matchData;
    public PlayerData playerData;
    public Inventory inventory;



    public System.Action<State, State> OnChecngeState;
    public System.Action<MatchData> OnMatchDataRecive;
    /// <summary>
    /// Instance is set in Start, so scripts in the same scene that read it in their Awake find it
    /// unset.
    /// </summary>
    void Start()
    {
        Instance = this;
        NakamaManager.Instance.onConnected += Instance_onConnected;
        NakamaManager.Instance.onDisconnected += Disconnected;
    }
    /// <summary>
    /// The match-state handler is hooked first, then data loads in order; the state becomes
    /// mainMenuOnline and scene 1 loads only if every load succeeds, otherwise an error is shown
    /// and the scene stays.
    /// </summary>
    async void Instance_onConnected()
    {
        try
        {

            print("connected");

            NakamaManager.Instance.Socket.ReceivedMatchState += Socket_ReceivedMatchState;
            await InitGameData();
            state = State.mainMenuOnline;
            SceneManager.LoadScene(1);
        }
        catch (ServerException e) { ErrorHandler.Instance.ShowError(e); }
        catch (Exception e)
        {
            ErrorHandler.Instance.ShowError(new ServerException(ServerException.ErrorCode.OtherError, e.Message));
        }

    }
    public void Disconnected()
    {
        // Reports a ConnectionError and moves to tryingToConnectInMainMenu, which
        // FindingMatchPanel treats as leaving lookingForGame if matchmaking was running.
        ErrorHandler.Instance.ShowError(new ServerException(ServerException.ErrorCode.ConnectionError, "disconected"));
        state = State.tryingToConnectInMainMenu;
    }
    public void TryToReconnect()
    {
    }
    private void Socket_ReceivedMatchState(IMatchState obj)
    {

        try
        {


            string stringResult;
            switch ((OpCode)obj.OpCode)
            {
                // START stores the board for GetInitMatchData, marks the game as online with match
                // length index 2 and loads scene 2.
                case OpCode.START:
                    stringResult = Encoding.UTF8.GetString(obj.State);
                    _matchData = JsonUtility.FromJson<MatchState>(stringResult);
                    print(stringResult);
                    state = State.Playing;
                    MatchMaker.config.onlineGame = true;
                    MatchMaker.config.MatchLenghtIndex = 2;
                    SceneManager.LoadScene(2);

                    break;
                case OpCode.UPDATE:

                    stringResult = Encoding.UTF8.GetString(obj.State);
                    _matchData = JsonUtility.FromJson<MatchState>(stringResult);
                    print(stringResult);

                    // UPDATE replaces the stored board and hands it to the subscriber of
                    // OnMatchDataRecive.
                    OnMatchDataRecive.Invoke(_matchData.board);
                    break;
                case OpCode.Message:
                    stringResult = Encoding.UTF8.GetString(obj.State);
                    print("message : " + stringResult);
                    var result = JsonUtility.FromJson<MessageData>(stringResult);
                    // Chat is shown only when a Chatbox exists and the sender index differs from
                    // this client's own, so a player's own message is not shown twice.
                    if (Chatbox.Instance != null && result.playerIndex != LudoClient.instance.server.myIndex)
                    {
                        Chatbox.ShowMessage(result.playerIndex, result.message);
                    }
                    break;

                default:
                    print(obj.OpCode);
                    break;



            }
        }
        catch
        {
            // Parsing errors are logged and rethrown to the socket's event caller.
            Debug.LogError("Calcualte reciving had a problem");
            throw;
        }

    }
    [Serializable]
    public class Metadata
    {
        public List<Equipment> equipment;

    }
    [Serializable]
    public class Equipment
    {
        public int id;
        public NakamaShopManager.ItemType type;
    }
    [Serializable]
    public class Wallet
    {
        public int coins;

    }
    [Serializable]
    public class Profile
    {
        public string avatarUrl;
        public string timezone;
        public string userId;
        public string displayName;
        public int createTime;
        public Metadata metadata;
        public string langTag;
        public bool online;
        public int updateTime;
        public string username;
        public string location;
        public int edgeCount;
    }

    /// <summary>
    /// Sends the match type as JSON to find_match, sets lookingForGame once the reply arrives, then
    /// joins the first returned id; a join failure resets the state to mainMenuOnline and reports
    /// MakeOrJoinMatchError.
    /// </summary>
    public async void MakeOrJoinMatch(MatchType matchType)
    {
        print("match making...");
        var jsonRequest = JsonConvert.SerializeObject(new FindMatchRequest(matchType));

        var request = await NakamaManager.Instance.SendRPC("find_match", jsonRequest);
        state = State.lookingForGame;
        print(request.Payload);
        var avalableMatches = JsonConvert.DeserializeObject<AvalableMatchResult>(request.Payload);
        print(avalableMatches.matchIds.Length);
        print(avalableMatches.matchIds[0]);
        try
        {
            match = await NakamaManager.Instance.Socket.JoinMatchAsync(avalableMatches.matchIds[0]);
            print(match.Label);
            // A cancel during the join sets state back to mainMenuOnline through CloseMatch, so a
            // match whose join completes afterwards is left at once.
            if (state == State.mainMenuOnline)
                await CloseMatch();
        }
        catch (System.Exception e)
        {
            print("Join match rejected : " + e.Message);
            state = State.mainMenuOnline;
            ErrorHandler.Instance.ShowError(new ServerException(ServerException.ErrorCode.MakeOrJoinMatchError, e.Message));
        }
    }

    public async void CancleMakeOrJoinMatch()
    {
        CloseMatch();
    }
    public struct FindMatchRequest
    {
        public MatchType type;
        public FindMatchRequest(MatchType type)
        {
            this.type = type;
        }
    }

    #region Custom Data

    public async void SendCustomData(MatchData custom)
    {
        await SendMatchMessage(JsonUtility.ToJson(custom), OpCode.CUSTOM);
    }

    #endregion

    #region  Match Message
    /// <summary>
    /// When a match is joined, sends the Leave op code with an empty body before leaving through
    /// the socket; in every case match is cleared and state returns to mainMenuOnline, which hides
    /// the loading panel.
    /// </summary>
    public async Task CloseMatch()
    {
        if (match != null)
        {
            await SendLeaveMessage();
            await NakamaManager.Instance.Socket.LeaveMatchAsync(match.Id);
        }
        Debug.Log("Successfully left the match.");
        match = null;
        state = State.mainMenuOnline;
    }
  
    #endregion

    #region Getters Setters
    public MatchData GetInitMatchData()
    {
        // Returns the board from the last START or UPDATE; _matchData stays null until one
        // arrives.
        return _matchData.board;
    }
    public string GetPlayerID()
    {
        return NakamaManager.Instance.Session.UserId;
    }

    #endregion

    #region Player Data

    public async void SendMoveMessage(MoveMessage message)
    {
        await SendMatchMessage(JsonUtility.ToJson(message), OpCode.MOVE);


    }
    [System.Serializable]
    public class MessageData
    {
        public int playerIndex;
        public int message;
    }
    public async Task SendLeaveMessage()
    {
        await SendMatchMessage("", OpCode.Leave);
    }

    /// <summary>
    /// All outgoing match traffic goes through here using the current match id, so it needs a
    /// joined match; custom data, moves and leave differ only in op code and JSON body.
    /// </summary>
    public async Task SendMatchMessage(string message, OpCode opCode)
    {
        await NakamaManager.Instance.Socket.SendMatchStateAsync(match.Id, (long)opCode, message);

    }
    #endregion

    #region InitPlayerData

    /// <summary>
    /// Profile and wallet feed playerData.init first, then shop items fill GameManager's skins and
    /// the inventory fills inventory; each step awaits the previous, so a failure stops the rest.
    /// </summary>
    public async Task InitGameData()
    {
        try
        {
            var profile = await GetProfile();
            var wallet = await GetWallet();
            playerData.init(profile, wallet.coins);
            await GetItems();
            await GetInventory();
        }
        catch (ServerException e)
        {
            throw e;
        }


    }

    /// <summary>
    /// Each getter below wraps any RPC or parsing failure in a ServerException with its own error
    /// code, so callers catch only ServerException.
    /// </summary>
    public async Task<Profile> GetProfile()
    {
        try
        {
            var getUserRequest = await NakamaManager.Instance.SendRPC("get_user_id", "{}");
            var profile = JsonParser.FromJson<Profile>(getUserRequest.Payload);
            return profile;
        }
        catch (Exception e) { throw new ServerException(ServerException.ErrorCode.GetProfileError, e.Message); }

    }
    public async Task<Wallet> GetWallet()
    {


        try
        {
            var getWalletRequest = await NakamaManager.Instance.SendRPC("get_wallet", "{}");
            var wallet = JsonParser.FromJson<Wallet>(getWalletRequest.Payload);
            return wallet;
        }
        catch (Exception e)
        {
            throw new ServerException(ServerException.ErrorCode.GetWalletError, e.Message);
        }
    }
    public async Task GetItems()
    {
        try
        {

            var request = await NakamaManager.Instance.SendRPC("get_shop_data", "{}");
            var shopData = JsonUtility.FromJson<NakamaShopManager.GetShopResult>(request.Payload);
            GameManager.Instance.skins.InsertData(shopData);
        }
        catch (Exception e)
        {
            throw new ServerException(ServerException.ErrorCode.GetShopItemsError, e.Message);
        }

        #endregion

    }
    public async Task GetInventory()
    {
        try
        {

            var request = await NakamaManager.Instance.SendRPC("get_inventory", "{}");
            // Json.NET is used because the payload is a top-level JSON array, which JsonUtility
            // does not parse.
            var inventoryData = JsonConvert.DeserializeObject<List<NakamaShopManager.GetInventoryResult>>(request.Payload);
            inventory.InsertData(inventoryData);
        }
        catch (Exception e)
        {
            throw new ServerException(ServerException.ErrorCode.GetInventoryError, e.Message);
        }

    }

    public async Task<List<LeaderboardItemData>> GetLeaderboard(LeaderboardRequest request)
    {
        try
        {


            var requestString = JsonConvert.SerializeObject(request);
            var getRecordsRequest = await NakamaManager.Instance.SendRPC("get_bucket_records", requestString);
            var result = JsonConvert.DeserializeObject<List<LeaderboardItemData>>(getRecordsRequest.Payload);
            return result;
        }
        catch (Exception e) { throw new ServerException(ServerException.ErrorCode.GetLeaderbord, e.Message); }
    }
    public async Task UpdateDisplayName(UpdateNameRequest data)
    {
        try
        {

            var jsonData = JsonConvert.SerializeObject(data);
            var updateNameRequest = await NakamaManager.Instance.SendRPC("update_display_name", jsonData);
            // The RPC returns the new name as a JSON string, so surrounding double quotes are
            // trimmed, e.g. "Player1" with quotes is stored as Player1.
            playerData.displayName = updateNameRequest.Payload.Trim('\"');
        }
        catch (Exception e) { throw new ServerException(ServerException.ErrorCode.UpdateDisplayNameError, e.Message); }
    }
}
