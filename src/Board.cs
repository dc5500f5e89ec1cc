/*
 * Draws and animates the pieces on the board. InitPieces builds four Piece objects for each
 * non-empty seat and keeps a null slot for empty seats, so list positions match player indices.
 * ApplyPos compares an old and a new MatchData piece by piece. Step 0 is the holder, steps 1..40
 * are road[step-1], and steps above 40 are the player's four finish slots. All motion goes into
 * one DOTween sequence, and its completion invokes the callback. Move walks a piece square by
 * square and updates Steps occupancy, and the selection helpers ask LudoClient's server which
 * pieces may move.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Board : MonoBehaviour
{
    public static Board _instance;
    /// <summary>
    /// The first access with _instance unset searches the scene for a Board and caches it.
    /// </summary>
    public static Board instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }

            _instance = FindObjectOfType<Board>();
            return _instance;

        }
    }

    /// <summary>
    /// pieceHolder holds each player's start slots, road holds the shared squares with step n at
    /// road[n-1], and finish holds each player's lane slots.
    /// </summary>
    public TransformList[] pieceHolder;
    public Transform[] road;
    public TransformList[] finish;

    [SerializeField] private float moveSpeed;
    [SerializeField] private Piece piece;
    [SerializeField] private Transform killEffect;
    [SerializeField] private ParticleSystem PlayerTurnEfect;
    [SerializeField] private Colors Colors;
    [SerializeField] private float maxDistanceToSelectPiece;

    public class PlayerList
    {
        public List<Piece> list = new List<Piece>();
    }
    /// <summary>
    /// Indexed by player index, with null entries for empty seats.
    /// </summary>
    List<PlayerList> players = new List<PlayerList>();

    /// <summary>
    /// Appends to players without clearing it, so a second call adds a second set of entries.
    /// </summary>
    public void InitPieces(MatchData data)
    {
        for (int i = 0; i < data.match_players.Length; i++)
        {
            if (data.match_players[i].type == MatchData.PlayerType.empty_user)
            {
                players.Add(null);
                continue;
            }
            players.Add(new PlayerList());
            var obj = new GameObject("piece " + i);
            for (int j = 0; j < 4; j++)
            {
                Piece p = Instantiate(piece, obj.transform);
                players[i].list.Add(p);
                players[i].list[j].Init(i, j, data.match_players[i].pieceSkin_ring, data.match_players[i].pieceSkin_middle);
            }
        }
    }

    /// <summary>
    /// When forced is true, road and finish positions are set directly instead of being animated.
    /// </summary>
    public void ApplyPos(MatchData lastData, MatchData newData, Action onComplated ,bool forced = false)
    {
        Sequence moveSeq = DOTween.Sequence();
        // Holds only the most recent kill tween seen in the loop. It is appended after all moves.
        Tween killSeq = null;

        for (int player = 0; player < newData.match_players.Length; player++)
        {
            if (newData.match_players[player].type != MatchData.PlayerType.empty_user)
            {
                for (int i = 0; i < 4; i++)
                {
                    int lastPieceStep = lastData.match_players[player].pieces[i];
                    int newPieceSteps = newData.match_players[player].pieces[i];
                    Piece piece = players[player].list[i];

                    // Step 0 means the piece belongs in its holder. If it was already there it is
                    // just snapped into place; otherwise it has just been captured and is animated
                    // back.
                    if (newPieceSteps == 0)
                    {
                        if (lastPieceStep == 0)
                        {
                            piece.position = pieceHolder[player].list[i].position;
                            continue;
                        }
                        killSeq = Kill(piece, pieceHolder[player].list[i].position);
                        continue;
                    }

                    if (lastPieceStep == newPieceSteps)
                    {
                        continue;
                    }

                    // Steps 1..40 are road squares, so step 5 is placed at road[4].
                    if (newPieceSteps <= 40)
                    {
                        // A piece leaving its holder (last step 0) jumps straight to its entry
                        // square instead of walking.
                        if (forced || lastPieceStep == 0)
                        {
                            piece.position = road[newPieceSteps - 1].position;
                            piece.location = road[newPieceSteps - 1];
                            continue;
                        }

                        // Inserting at time 0 makes road moves of different pieces run together.
                        // Finish-lane moves below use Append, so they run after them.
                        moveSeq.Insert(0, Move(piece, road, lastPieceStep, newPieceSteps));

                        continue;
                    }

                    if (newPieceSteps > 40)
                    {
                        // Maps finish steps to a slot index: step 41 becomes 0 and step 44 becomes
                        // 3.
                        newPieceSteps = (newPieceSteps - 41) % 4;

                        if (forced)
                        {
                            piece.position = finish[player].list[newPieceSteps].position;
                            continue;
                        }
                        else if (lastPieceStep > 40)
                        {
                            lastPieceStep = (lastPieceStep - 41) % 4;
                            // Move treats end as exclusive, so passing newPieceSteps + 1 makes the
                            // target slot the last one visited.
                            moveSeq.Append(Move(piece, finish[player].list, lastPieceStep, newPieceSteps + 1));
                            continue;
                        }

                        Sequence seq2 = DOTween.Sequence();
                        // Player 0's home is given as 40 instead of 0, so its walk ends at
                        // road[39]. Other players use player * RoadLength.
                        int home = player == 0 ? 40 : player * LudoServer.RoadLength;
                        // Walks the road up to the home square, then enters the finish lane from
                        // slot 0.
                        seq2.Append(Move(piece, road, lastPieceStep, home));

                        seq2.Append(Move(piece, finish[player].list, 0, newPieceSteps + 1));

                        moveSeq.Append(seq2);
                    }

                }
            }
        }

        if (killSeq != null)
        {
            moveSeq.Append(killSeq);
        }

        moveSeq.OnComplete(() =>
        {
            onComplated();
        }).Play();
    }

    /// <summary>
    /// Builds a walk from index start up to but not including end, reducing start modulo
    /// roads.Length. j counts only animated squares, and the walk stops after 41 of them.
    /// </summary>
    private Sequence Move(Piece piece, Transform[] roads, int start, int end)
    {
        Sequence seq = DOTween.Sequence();
        int j = 0;

        while (start != end)
        {
            if (j > 40)
            {
                break;
            }
            start = start % roads.Length;
            Steps lastStep = piece.location == null ? new Steps() : piece.location.GetComponent<Steps>();
            Steps newStep = roads[start].GetComponent<Steps>();
            //اگه بین راه یک بلاک بود روند به مرحله بعد میتونم ***********
            if (newStep.AnyOneInside() && start != end - 1)
            {
                start++;
                continue;
            }

            seq.Append(piece.transform.DOMove(roads[start].position, moveSpeed));
            // The occupancy change and sound happen when playback reaches this point, not while
            // Move builds the sequence. newStep and lastStep are captured separately for each
            // square.
            seq.AppendCallback(() =>
            {
                newStep.StepInside(piece.playerIndex);
                lastStep.StepOutSide();
                BoardSoundEffectManager.PlayeEffect("move");
            });
            // location moves forward while the sequence is being built, so the next iteration
            // treats this square as the one being left.
            piece.location = roads[start];
            start++;
            j++;
        }

        return seq;
    }

    /// <summary>
    /// Slides the piece back to its holder in 0.5 s. When the tween starts, it spawns the kill
    /// effect at the piece's current position, destroys the effect after 2 s, and shakes the
    /// camera.
    /// </summary>
    private Tween Kill(Piece piece, Vector2 place)
    {
        return piece.transform.DOMove(place, 0.5f).OnPlay(() =>
        {
            Destroy(Instantiate(killEffect, piece.transform.position, killEffect.rotation).gameObject, 2f);
            Camera.main.DOShakePosition(.3f, 0.5f, 5, 90, true, ShakeRandomnessMode.Full);
        });
    }

    public void ShowCurrentTurn(int turn, bool isMyTurn)
    {
        // turn -1 stops the turn particle and returns without changing any piece shading.
        if (turn == -1)
        {
            PlayerTurnEfect.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            return;
        }
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i] != null)
            {
                if (i == turn)
                {
                    foreach (var item in players[i].list)
                    {
                        item.ActivePiece();
                    }
                }
                else
                {
                    foreach (Piece item in players[i].list)
                    {
                        item.DeActivrPiece();
                    }
                }
            }
        }
        // The particle colour, particle and sound are used only on the local player's turn.
        // Shading of the pieces is updated for every turn.
        if (isMyTurn)
        {
            PlayerTurnEfect.startColor = Colors.GetNormalColor(turn);
            PlayerTurnEfect.Play();

            BoardSoundEffectManager.PlayeEffect("turn");
        }
    }

    /// <summary>
    /// Returns the index of the piece nearest fingerPos, but only if it is closer than
    /// maxDistanceToSelectPiece; otherwise it returns -1. On a tie the lower index wins.
    /// </summary>
    public int GetNearestPieceIndex(int playerIndex, Vector2 fingerPos)
    {
        int nearPiece = -1;
        float minDistance = maxDistanceToSelectPiece;
        for (int i = 0; i < players[playerIndex].list.Count; i++)
        {
            float dis = Vector2.Distance(players[playerIndex].list[i].position, fingerPos);
            if (dis < minDistance)
            {
                minDistance = dis;
                nearPiece = i;
            }
        }
        return nearPiece;
    }

    public void selectPiece()
    {
        // Converts the mouse position from screen to world space before LudoClient picks a piece.
        var mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        LudoClient.instance.SelectPiece(mousePos);
    }

    /// <summary>
    /// Only pieces the server allows to move get the glow. Pieces that cannot move keep whatever
    /// selectable state they already had.
    /// </summary>
    public void SetForSelectable(int dice, int playerIndex)
    {
        for (int i = 0; i < 4; i++)
        {
            if (LudoClient.instance.server.AbleToMove(dice, playerIndex, i))
            {
                players[playerIndex].list[i].Selectable();
            }
        }
    }

    public void UnSetForSelectable(int playerIndex)
    {
        for (int i = 0; i < 4; i++)
        {
            players[playerIndex].list[i].DeSelectable();
        }
    }

    [System.Serializable]
    public class TransformList
    {
        public Transform[] list;
    }
}
