/*
 * Client-side match controller. It creates a LudoServer, receives that server's state snapshots as
 * JSON, queues them, and plays each one on the board, dice, timer and stats before it accepts
 * input. Snapshots are applied one at a time: ApplyNextData animates the head of dataQueue through
 * ApplyData and calls itself again from the completion callback until the queue is empty, then
 * sets state to rolling or selecting. Player input from RequestRoll and SelectPiece becomes
 * MoveMessages sent through the server, and in local games AIplayer works out the robot turns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LudoClient : MonoBehaviour
{


    public static LudoClient _instance;
    public static LudoClient instance
    {
        get
        {
            // The instance is found lazily in the scene, and found again if the cached one was
            // destroyed.
            if (!_instance)
                return _instance = FindObjectOfType<LudoClient>();
            return _instance;
        }
    }

    internal bool isLocalGame = true;



    [SerializeField]
    private bool enablePrintLog = true;
    public MatchData data;
    /// <summary>
    /// state gates input: it is wating while snapshots are animating, and only roling or selecting
    /// lets RequestRoll or SelectPiece act.
    /// </summary>
    internal State state = State.wating;
    bool gameStarted = false;
    /// <summary>
    /// This is true while the queue is being drained; snapshots that arrive meanwhile are only
    /// queued.
    /// </summary>
    bool applingResult = false;
    public enum State { wating, roling, selecting }






    public AIplayer ai;



    public LudoServer server;


    public MatchMaker Match;

    [SerializeField]
    private Text LOG;


    void Start()
    {
        StartGame();
    }

    public void StartGame()
    {
        // isLocalGame comes from the menu's MatchMaker.config and replaces the default true.
        isLocalGame = !MatchMaker.config.onlineGame;
        server = new LudoServer();
        // The handler is subscribed before server.StartGame because the server publishes its first
        // snapshot from inside that call.
        server.onChangeMatchData += ReciveData;
        // The seat layout is cloned, so forcing robot seats below does not change the MatchMaker
        // asset's array.
        var config = (MatchData.PlayerType[])Match.matchMake[MatchMaker.config.MatchLenghtIndex].matchLenght.Clone();
        if (MatchMaker.config.robotGame)
        {
            // Seat 0 keeps its configured type and every later seat becomes a robot.
            for (int i = 1; i < config.Length; i++)
            {
                config[i] = MatchData.PlayerType.robot;
            }
        }
        server.StartGame(!isLocalGame, config);
    }

    public void SendMessage(MoveMessage msg)
    {
        var messageJson = JsonUtility.ToJson(msg);
        print(messageJson);
        server.ApplyMessage(messageJson);
    }

    /// <summary>
    /// With limitedApply_onlyProfile set to true, only names, seat types and turn time are copied
    /// into the current and queued snapshots, then the timer and stats refresh without animation.
    /// With false, the snapshot is queued for a full animated apply.
    /// </summary>
    public void ReciveData(string dataJson, bool limitedApply_onlyProfile)
    {
        // The first snapshot sets up stats, piece positions and per-seat dice skins. Empty seats
        // get dice skin -1.
        if (!gameStarted)
        {
            var matchData = JsonUtility.FromJson<MatchData>(dataJson);
            MonoBehaviour.print(matchData);

            PlayerStats.Instance.init(matchData);
            Board.instance.InitPieces(matchData);

            var dices = new List<int>();
            foreach (var item in matchData.match_players)
            {
                if (item.type != MatchData.PlayerType.empty_user)
                    dices.Add(item.diceSkin);
                else
                    dices.Add(-1);
            }

            Dice.instance.InitDice(dices);

            gameStarted = true;
        }
        if (limitedApply_onlyProfile)
        {
            var matchData = JsonUtility.FromJson<MatchData>(dataJson);

            ApplyLimited(matchData, data);
            foreach (var item in dataQueue)
            {
                ApplyLimited(matchData, item);
            }

            Timer.Instance.StartTimer(matchData.turnTime, matchData.turn);

            PlayerStats.Instance.UpdateStats(matchData.match_players);

            // The game-over check reads the snapshot currently shown, not the incoming one.
            if (data.winnerIndex != -1)
            {
                print("GameOver");
                GameSceneUi.instance.GameOver(data.winnerIndex);
            }
        }
        else
        {
            // The JSON is parsed twice, so the server log and the queue hold separate objects.
            server.logs.Add(JsonUtility.FromJson<MatchData>(dataJson));
            dataQueue.Add(JsonUtility.FromJson<MatchData>(dataJson));
            print(dataJson);

            // If a chain is already animating, it will pick this snapshot up when it reaches the
            // end of the queue.
            if (!applingResult)
                ApplyNextData();
        }

    }
    List<MatchData> dataQueue = new List<MatchData>();
    void ApplyNextData()
    {
        // Nothing is applied until the first snapshot has initialized the scene; the queue keeps
        // what arrived.
        if (!gameStarted)
            return;// wait for match data
        applingResult = true;
        state = State.wating;

        ApplyData(() =>
        {


            print("StartApplyingData");
            // data becomes the head snapshot only after its animation ends, so ApplyData compares
            // the new snapshot against the one shown before it.
            data = dataQueue[0];

            // -1 clears the turn highlight while the snapshot is being processed.
            Board.instance.ShowCurrentTurn(-1 , false);

            if (data.winnerIndex != -1)
            {
                print("GameOver");
                GameSceneUi.instance.GameOver(data.winnerIndex);
            }

            PlayerStats.Instance.UpdateStats(data.match_players);

            Dice.instance.UpdateDice(data.turn);

            // The head is removed only after it is applied, so ApplyData always reads the snapshot
            // being shown at index 0.
            dataQueue.RemoveAt(0);

            if (dataQueue.Count > 0)
            {
                // This recursion runs through each animation's callback, so the queue drains one
                // snapshot per finished animation.
                ApplyNextData();
            }
            else
            {
                applingResult = false;
                // Input opens again only once the queue is empty, and the snapshot's match state
                // decides whether rolling or piece selection is allowed.
                state = (data.match_state == MatchData.MatchState.rolling) ? State.roling : State.selecting;

                if (state == State.roling)
                {
                    Board.instance.ShowCurrentTurn(data.turn , IsMyTurn());
                    if (IsMyTurn())
                        Dice.instance.EnableButton();
                    Dice.instance.WaitForRollState();
                }
                else if (state == State.selecting)
                {
                    Dice.instance.DisableButton();
                    Dice.instance.SelectingState();
                    if (IsMyTurn())
                        Board.instance.SetForSelectable(data.dice[data.diceIndex] , data.turn);

                }

                print("Finish ApplyingData");

                // In a local game, a robot's move is sent like a player's. The server's reply then
                // queues the next snapshot, which keeps play going without input.
                if (isLocalGame && data.match_players[data.turn].type == MatchData.PlayerType.robot)
                {
                    ai.AICalculate(data, data.turn, (m) =>
                    {
                        SendMessage(m);
                    });
                }
            }
        } , false);
    }


    private void RoleDiceVisual(int dice , Action onComplated , bool fourced)
    {
        Dice.instance.DoRoll(dice , onComplated , fourced);
    }









    /// <summary>
    /// A roll asks for die diceIndex + 1. When a turn starts diceIndex is -1, so the first roll
    /// asks for die 0, and each extra roll moves one step along the list.
    /// </summary>
    public void RequestRoll()
    {
        if (state == State.roling && IsMyTurn())
        {
            print("roll request accepted");
            MoveMessage msg = new MoveMessage();
            msg.playerIndex = data.turn;
            msg.diceIndex = data.diceIndex + 1;
            // -1 marks the message as a roll rather than a piece choice.
            msg.selectedIndex = -1;
            SendMessage(msg);
        }
        else
        {
            print("roll request rejected");
        }
    }

    public void SelectPiece(Vector2 touch)
    {
        if (state != State.selecting)
            return;

        MoveMessage msg = new MoveMessage();
        msg.playerIndex = data.turn;

        // -1 from the board means no piece was close enough to the touch, and nothing is sent.
        msg.selectedIndex = Board.instance.GetNearestPieceIndex(data.turn, touch);

        msg.diceIndex = data.diceIndex;

        // The move is checked locally before it is sent, and the selectable marks are cleared only
        // once a valid move goes out.
        if (msg.selectedIndex != -1 && server.AbleToMove(data.dice[data.diceIndex], data.turn, msg.selectedIndex))
        {
            SendMessage(msg);
            // player is sure
            Board.instance.UnSetForSelectable(data.turn);
        }
    }

    /// <summary>
    /// In a local game without robots every turn belongs to the local player. Otherwise only the
    /// seat that matches server.myIndex does.
    /// </summary>
    public bool IsMyTurn()
    {
        bool myTurn = false;
        if (data.turn == server.myIndex)
            myTurn = true;
        if (isLocalGame && !MatchMaker.config.robotGame)
            myTurn = true;

        return myTurn;
    }





    /// <summary>
    /// Picks the animation for the head of the queue by comparing it with the snapshot shown now,
    /// and calls onComplated when that animation ends. On an empty queue it logs and returns
    /// without calling onComplated.
    /// </summary>
    private void ApplyData(Action onComplated, bool forced = false)
    {
        if (dataQueue.Count == 0)
        {
            Debug.LogError("queue is empty");
            return;
        }
        MatchData oldData = data;
        var newData = dataQueue[0];
        Debug.Log("new data = " + newData.turn + "_last data = " + oldData?.turn);

        Timer.Instance.StartTimer(newData.turnTime, newData.turn);

        print("board appling");
        // On the first snapshot there is nothing to compare with, so pieces are placed straight
        // from it, forced.
        if (oldData == null)
        {
            Board.instance.ApplyPos(newData, newData, onComplated, true);
        }
        else
        {


            // Any changed position in the fixed 4×4 grid of pieces counts as a move. The checks
            // below run in order, so a move takes priority over a dice change.
            bool haveAmove = false;
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    if (oldData.match_players[i].pieces[j] != newData.match_players[i].pieces[j])
                    {
                        haveAmove = true;
                    }
                }
            }

            if (haveAmove)
            {
                print("have A move");
                Board.instance.ApplyPos(oldData, newData, onComplated, forced);
            }
            else if (newData.diceIndex != oldData.diceIndex && newData.turn == oldData.turn)
            {
                // Same turn with a new die index means only a roll happened, so the rolled value
                // is animated.
                print("rolling dice");
                RoleDiceVisual(newData.dice[newData.diceIndex], onComplated, forced);
            }
            else if (newData.turn != oldData.turn
                && newData.match_state == MatchData.MatchState.rolling && oldData.match_state == MatchData.MatchState.rolling)
            {
                // The turn changed while both snapshots are in rolling state, which means the
                // previous player rolled without a legal move. Their last die is shown.
                print("false rolling");
                RoleDiceVisual(oldData.dice[oldData.dice.Count - 1], onComplated, forced);
            }

            else
            {
                print("anything else");
                Board.instance.ApplyPos(oldData, newData, onComplated, forced);
            }
        }
    }

    /// <summary>
    /// Copies names and seat types for all four seats, plus the turn time. Pieces, dice and turn in
    /// the target stay as they are.
    /// </summary>
    private void ApplyLimited(MatchData input, MatchData targetData)
    {
        for (int i = 0; i < 4; i++)
        {
            targetData.match_players[i].player_name = input.match_players[i].player_name;
            targetData.match_players[i].type = input.match_players[i].type;
        }
        targetData.turnTime = input.turnTime;
    }


    /// <summary>
    /// For an online match, it closes the match on the server and unsubscribes the server's receive
    /// handler, which needs server to still be set. Then it clears the local state and runs the
    /// loading door before it loads scene 1.
    /// </summary>
    public async void CloseMatch()
    {
        if(!isLocalGame)
        {
            await MultiplayerManager.Instance.CloseMatch();
            MultiplayerManager.Instance.OnMatchDataRecive -= server.ReciveMatchDataFromServer;
        }
        server = null;
        data = null;
        state = State.wating;
        gameStarted = false;
        Door.mainLoading.CloseDoor(()=> {
            SceneManager.LoadSceneAsync(1);
        });
    }










    /// <summary>
    /// This hides MonoBehaviour.print within the class, so most logging goes to Debug.Log only when
    /// enablePrintLog is set. The explicit MonoBehaviour.print call bypasses this switch.
    /// </summary>
    void print(string text)
    {
        if (enablePrintLog)
            Debug.Log(text);
    }

}
