/*
 * Holds the match state and the Ludo rules: dice rolls, movement, captures, passing the turn and
 * detecting a win. Piece positions are 0 for home, 1–40 for the shared track (each seat enters at
 * 10 × seat + 1) and 41–56 for goal cells, four per seat. Each change is published as MatchData
 * JSON through onChangeMatchData; its bool is false for a full apply and true for a profile-only
 * update. Offline games build the state here. Online games take the start state from
 * MultiplayerManager, forward the local seat's moves, and take snapshots back through
 * ReciveMatchDataFromServer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Nakama;
using Nakama.Helpers;

[Serializable]
public class MoveMessage
{
    public int diceIndex;
    public int selectedIndex;
    public int playerIndex;

}

public class LudoServer
{
    /// <summary>
    /// Listeners receive the snapshot JSON and the profile-only flag. StartGame invokes it without
    /// a null check, so a handler must be attached first.
    /// </summary>
    public Action<string, bool> onChangeMatchData;


    public MatchData data = new MatchData();

    public List<MatchData> logs = new List<MatchData>();

    bool onlineGame;

    internal int myIndex = 0;


    internal const int turnTimeNormalSecJustInLocal = 20;

    /// <summary>
    /// Cells per quarter of the track. The full loop is 4 × 10 = 40 cells.
    /// </summary>
    public const int RoadLength = 10;

    public void StartGame(bool onlineGame , MatchData.PlayerType[] playerType = null)
    {

        Debug.Log("start game called");
        this.onlineGame = onlineGame;
        if (!onlineGame)
        {
            data = new MatchData();
            // Only seats covered by playerType are filled; any remaining seats keep their
            // empty_user defaults. Every seat gets the local player's dice and ring skins, while
            // robots get middle skin -1 and a numbered name.
            for (int i = 0; i < playerType.Length; i++)
            {
                data.match_players[i].type = playerType[i];

                data.match_players[i].diceSkin = MultiplayerManager.Instance.playerData.active_DiceId;
                data.match_players[i].pieceSkin_ring = MultiplayerManager.Instance.playerData.active_RingId;
                data.match_players[i].pieceSkin_middle = (playerType[i] == MatchData.PlayerType.robot) ? -1 : MultiplayerManager.Instance.playerData.active_MiddleId;

                data.match_players[i].player_name = (playerType[i] == MatchData.PlayerType.robot) ? $"{i} شماره" : MultiplayerManager.Instance.playerData.userName;
            }

            // Seat 0 starts, so its first dice are rolled here.
            ApplyNewDices(0);
            Debug.Log("ofline game started");
        }
        else
        {
            data = MultiplayerManager.Instance.GetInitMatchData();

            bool find = false;

            // The local seat is the one whose player_id matches ours. If none matches, an error is
            // logged and myIndex keeps its earlier value.
            for (int i = 0; i < 4; i++)
            {
                if (data.match_players[i].player_id == MultiplayerManager.Instance.GetPlayerID())
                {
                    myIndex = i;
                    find = true;
                    break;
                }
            }
            if (!find)
                Debug.LogError("Our Id wasn't exist in this match data");
            
            MultiplayerManager.Instance.OnMatchDataRecive += ReciveMatchDataFromServer;
            Debug.Log("Online game started");
        }

        this.onChangeMatchData.Invoke(JsonUtility.ToJson(this.data), false);
    }

    public void ApplyMessage(string message)
    {
        MoveMessage msg = (MoveMessage)JsonUtility.FromJson(message, typeof(MoveMessage));


        // Online, only moves from the local seat are accepted. Each accepted move is sent to the
        // server and is also computed here, so the client reacts at once.
        if (onlineGame && msg.playerIndex != myIndex)
            return;

        if (onlineGame)
        {
            MultiplayerManager.Instance.SendMoveMessage(msg);
        }

        Calcualte(msg);
        onChangeMatchData.Invoke(JsonUtility.ToJson(this.data), false);
    }

    public void ApplyCustomData(string dataJson)
    {
        var givenData = JsonUtility.FromJson<MatchData>(dataJson);


        // Player ids are kept from the current state, so a preset does not change who sits in each
        // seat.
        for (int i = 0; i < 4; i++)
        {
            givenData.match_players[i].player_id = data.match_players[i].player_id;
        }

        // This does not raise onChangeMatchData; the caller pushes the JSON to the client itself.
        data = givenData;

        if (MatchMaker.config.onlineGame)
        {
            MultiplayerManager.Instance.SendCustomData(data);
        }
    }

    public void ReciveMatchDataFromServer(MatchData data)
    {
        // If it is not our turn, the server's snapshot is taken and applied in full.
        if (data.turn != myIndex)
        {
            this.data = data;
            onChangeMatchData.Invoke(JsonUtility.ToJson(data), false);
        }
        else
        {
            // The turn has just passed to us, so the server's snapshot becomes the base state.
            if (this.data.turn != myIndex)
            {
                this.data = data;
                onChangeMatchData.Invoke(JsonUtility.ToJson(data), false);
            }
            else
            {
                // If it was already our turn locally, the local state built from our own moves is
                // kept. Only a snapshot with a winner is applied in full; the rest update profile
                // fields only.
                if (data.winnerIndex >= 0)
                {
                    onChangeMatchData.Invoke(JsonUtility.ToJson(data), false);
                }
                else
                {
                    //just change profile keys
                    onChangeMatchData.Invoke(JsonUtility.ToJson(data), true);
                }
            }
        }
    }

    public MatchData Calcualte(MoveMessage message)
    {
        // Advances the turn at most four times, skipping empty and offline seats. If every other
        // seat is skipped, the turn returns to the same seat. It then resets diceIndex to -1 and
        // rolls fresh dice for the new seat.
        void NextTurn()
        {

            for (int i = 0; i < 4; i++)
            {

                data.turn++;
                if (data.turn > 3)
                    data.turn = 0;
                if (data.match_players[data.turn].type != MatchData.PlayerType.empty_user && data.match_players[data.turn].type != MatchData.PlayerType.offline)
                    break;
            }

            data.diceIndex = -1;
            ApplyNewDices(data.turn);
            data.match_state = MatchData.MatchState.rolling;
        }


        // A message from any seat other than the current turn leaves the state unchanged.
        if (message.playerIndex != data.turn)
        {
            return data;
        }

        int currentDice = data.dice[message.diceIndex];

        data.diceIndex = message.diceIndex;

        // A roll switches to selecting if any piece can move with this die. With no legal move,
        // the turn passes only when this is the last die and not a 6; otherwise it stays rolling
        // and the next roll uses the following die. Example: dice [2,4,1] with all pieces home
        // give no move on 2 or 4 and pass the turn on 1.
        if (message.selectedIndex < 0)//roling
        {
            if (AbleToMove(currentDice, data.turn))
            {
                data.match_state = MatchData.MatchState.selecting;
            }

            else if (currentDice != 6 && data.diceIndex == data.dice.Count - 1)
                NextTurn();
        }

        if (message.selectedIndex >= 0)
        {
            int mode = message.playerIndex * RoadLength;

            int currentPos = data.match_players[message.playerIndex].pieces[message.selectedIndex];


            int newPos = NextPos(currentPos, currentDice, mode);

            Debug.Log("next pos : " + newPos);

            //if pos changed
            if (AbleToMove(currentDice, message.playerIndex, message.selectedIndex))
            {
                Debug.Log("areAbleToMove");
                // Landing on an opponent's piece sends that piece back home to position 0.
                OccupiedWith(newPos, out int occupiedPlayer, out int occupiedPiece);
                //back occupiedPiece to start
                if (occupiedPlayer >= 0)
                {
                    data.match_players[occupiedPlayer].pieces[occupiedPiece] = 0;
                }

                //apply move
                data.match_players[message.playerIndex].pieces[message.selectedIndex] = newPos;








                // A 6 keeps the turn and returns to rolling. RollDice added a die after the
                // trailing 6, so the next roll has a die to use.
                if (currentDice != 6)
                {
                    NextTurn();
                }
                else
                {
                    data.match_state = MatchData.MatchState.rolling;
                }
            }
        }

        data.winnerIndex = CheckWin();

        return data;
    }

    private void ApplyNewDices(int playerIndex)
    {
        // Three dice if every piece of the seat is home, otherwise one.
        int startDices = 1;

        bool allpiecesAreHome = true;
        for (int i = 0; i < 4; i++)
        {
            if (data.match_players[playerIndex].pieces[i] != 0)
            {
                allpiecesAreHome = false;
            }
        }
        if (allpiecesAreHome)
            startDices = 3;


        data.dice.Clear();
        data.dice.AddRange(RollDice(startDices));
    }

    /// <summary>
    /// Rolls the given number of dice, each from 1 to 6. If the last of those dice is a 6, it keeps
    /// adding dice until one is not a 6, with at most RoadLength extra dice. Example: with 1 die
    /// the rolls 6, 6, 3 give [6,6,3].
    /// </summary>
    public List<int> RollDice(int defaultDiceListLength)
    {

        List<int> dices = new List<int>();
        for (int i = 0; i < defaultDiceListLength; i++)
        {

            int dice = UnityEngine.Random.Range(1, 7);
            dices.Add(dice);
            if (i + 1 >= defaultDiceListLength && dice == 6)
            {
                for (int j = 0; j < LudoServer.RoadLength; j++)
                {
                    dice = UnityEngine.Random.Range(1, 7);
                    dices.Add(dice);
                    if (dice != 6)
                    {
                        break;
                    }
                }
            }
        }

        return dices;
    }

    /// <summary>
    /// home is the seat's track offset, 10 × seat, and the result equals currentPos when the die
    /// cannot move the piece. From home, only a 6 enters the track, at cell home + 1. On the track,
    /// nextPosSteps counts the cells left before the piece turns into its goal. If the die fits,
    /// the piece moves and wraps past cell 40. If it overshoots by up to 4, the piece lands in goal
    /// cell 40 + overshoot + 4 × data.turn. Example: seat 1 on cell 10 has 0 steps left, so a roll
    /// of 3 gives 43 + 4 = 47.
    /// </summary>
    public int NextPos(int currentPos, int dice, int home)
    {
        if (currentPos == 0)
            if (dice == 6)
                return home + 1;
            else
                return currentPos;

        if (currentPos < ((LudoServer.RoadLength * 4) + 1))
        {
            int pos = currentPos - 1;
            int nextPosSteps = 0;

            if (pos >= home)
            {
                nextPosSteps += ((LudoServer.RoadLength * 4) - pos);
                nextPosSteps += home - 1;
            }
            else
            {
                nextPosSteps += home - pos - 1;
            }

            if (nextPosSteps >= dice)
            {
                pos += dice;
                if (pos >= ((LudoServer.RoadLength * 4)))
                    pos -= ((LudoServer.RoadLength * 4));

                return pos + 1;
            }
            else
            {
                int endOfDice = dice - nextPosSteps;
                if (endOfDice <= 4)
                {
                    endOfDice = 40 + (endOfDice + data.turn * 4);
                    return endOfDice;
                }
                else
                    return currentPos;
            }
        }
        else
        {

            // Inside the goal, steps is the index 0–3 within the seat's four cells. A move that
            // would pass index 3 is refused.
            int steps = (currentPos - ((LudoServer.RoadLength * 4) + 1));
            steps %= 4;
            steps += dice;
            if (steps < 4)
            {
                return ((LudoServer.RoadLength * 4) + (steps + 1 + data.turn * 4));
            }
            else
                return currentPos;
        }

    }

    /// <summary>
    /// Scans every piece and reports the last one found at the index, or -1 for both outputs when
    /// none is there.
    /// </summary>
    public void OccupiedWith(int index, out int playerIndex, out int pieceIndex)
    {
        playerIndex = -1;
        pieceIndex = -1;
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                if (data.match_players[i].pieces[j] == index)
                {
                    playerIndex = i;
                    pieceIndex = j;
                }
            }
        }
    }
    /// <summary>
    /// A seat wins when all four of its pieces are past cell 40. The lowest winning seat index is
    /// returned, or -1 if there is none.
    /// </summary>
    private int CheckWin()
    {
        for (int i = 0; i < 4; i++)
        {
            bool win = true;
            for (int j = 0; j < 4; j++)
            {
                if (data.match_players[i].pieces[j] <= 40)
                {
                    win = false;
                }
            }
            if (win)
                return i;
        }
        return -1;
    }

    bool AbleToMove(int dice, int playerIndex)
    {
        bool able = false;
        for (int i = 0; i < 4; i++)
        {
            if (AbleToMove(dice, playerIndex, i))
                able = true;
        }
        return able;
    }

    public bool AbleToMove(int dice, int playerIndex, int pieceIndex)
    {
        // Maps the entry cells 1, 11, 21 and 31 to seats 0–3 and every other cell to -1.
        int GetHomeIndexWithHomePos(int pos)
        {
            pos--;
            if (pos <= 30 && pos % RoadLength == 0)
                return pos / RoadLength;
            return -1;
        }

        int currentPos = data.match_players[playerIndex].pieces[pieceIndex];

        int newPos = NextPos(currentPos, dice, playerIndex * LudoServer.RoadLength);

        bool able = false;

        // A move is legal only if the piece actually moves, does not land on its own seat's piece,
        // and does not land on an opponent who is standing on that opponent's own entry cell.
        if (newPos != currentPos)
        {
            OccupiedWith(newPos, out int occupied_playerIndex, out int occupied_pieceIndex);

            if (occupied_playerIndex == playerIndex)
            {
                able = false;
            }
            //check home stop!
            else if (occupied_playerIndex >= 0 && GetHomeIndexWithHomePos(newPos) == occupied_playerIndex)
            {
                able = false;
            }
            else
                able = true;
        }

        return able;
    }

    public void TimesUp()
    {
    }
}
