/*
 * Picks a computer player's move after a short delay. AICalculate starts the AITimer coroutine,
 * waits aiAnswerDelay seconds, then reads the match state and hands one MoveMessage to the
 * callback. In the rolling state it only passes on a dice choice. In the selecting state it asks
 * the server which of the four pieces can move with the current die, and it picks the one
 * MoveScore rates highest. MoveScore rewards distance already travelled, landing on another
 * player's piece, entering the finish lane and landing on the player's home square.
 */
using System.Collections;
using UnityEngine;

public class AIplayer : MonoBehaviour
{
    [SerializeField] public float aiAnswerDelay = 0.7f;

    public void AICalculate(MatchData data, int playerIndex, System.Action<MoveMessage> resultAction)
    {
        StartCoroutine(AITimer(aiAnswerDelay, () =>
        {
            // The lambda reads data's fields when the delay ends, not when AICalculate is called.
            switch (data.match_state)
            {
                case MatchData.MatchState.rolling:
                    //خب سرور اعداد 1 تا 6 را برای انتخاب تاس در نظر گرفته ایندکس تاس ما برای عملیات بکند 0 تا 5 است          
                    resultAction(new MoveMessage
                    {
                        diceIndex = data.diceIndex + 1,
                        playerIndex = playerIndex,
                        selectedIndex = -1
                    });
                    break;
                case MatchData.MatchState.selecting:
                    // Starting at -1 lets any movable piece win, even one that scores 0. If no
                    // piece can move, selectedIndex stays -1.
                    int maxMove = -1;
                    int dice = data.dice[data.diceIndex];
                    int pieceMove = -1;

                    for (int i = 0; i < 4; i++)
                    {
                        if (LudoClient.instance.server.AbleToMove(dice, playerIndex, i))
                        {
                            int score = MoveScore(data, playerIndex, i, dice);
                            // The strict greater-than keeps the lower piece index when two scores
                            // tie.
                            if (score > maxMove)
                            {
                                maxMove = score;
                                pieceMove = i;
                            }
                        }
                    }

                    resultAction(new MoveMessage
                    {
                        diceIndex = data.diceIndex,
                        playerIndex = playerIndex,
                        selectedIndex = pieceMove
                    });
                    break;
            }
        }));
    }

    public IEnumerator AITimer(float delay, System.Action onComplated)
    {
        yield return new WaitForSeconds(delay);
        onComplated();
    }

    public int MoveScore(MatchData data, int playerIndex, int selectedIndex, int dice)
    {
        int score = 0;
        int correntPose = data.match_players[playerIndex].pieces[selectedIndex];
        int home = playerIndex * LudoServer.RoadLength;

        // Converts the absolute square into steps counted from home. With home 10, square 15 gives
        // 5, square 3 gives 3 + (40 - 10) = 33, and square 10 gives 0.
        int getLocalPos()
        {
            int pos = 0;
            if (correntPose > home)
            {
                pos += correntPose - home;
            }
            else if (correntPose < home)
            {
                pos += correntPose + (40 - home);
            }
            return pos;
        }

        int nextPos = LudoClient.instance.server.NextPos(correntPose, dice, home);

        // Only squares on the 40-square road add progress. Values above 40 are finish-lane
        // positions and add nothing here.
        if (correntPose <= 40)
        {
            score += getLocalPos();
        }

        LudoClient.instance.server.OccupiedWith(nextPos, out int ownerIndex, out int opponentIndex);
        // A negative ownerIndex means the target square is empty. Landing on another player's
        // piece adds 35.
        if (ownerIndex >= 0 && ownerIndex != playerIndex)
        {
            score += 35;
        }
        if (nextPos > 40)
        {
            score += 10;
        }
        // Landing exactly on the home square adds 45, the largest single bonus.
        if (nextPos == home)
        {
            score += 45;
        }


        return score;
    }
}
