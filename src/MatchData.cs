/*
 * Serializable snapshot of a four-seat Ludo match, passed as JSON between the server, the client
 * and preset assets. For each seat it holds pieces, skins, id, name, type and health, and for the
 * match it holds turn, dice list, current die index, state, winner and turn time. Value equality
 * compares every field, with pieces and dice compared element by element, and == and != are
 * overloaded to use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Nakama;
using Nakama.Helpers;

[Serializable]
public class MatchData
{
    [Serializable]
    public class Player
    {
        /// <summary>
        /// Positions use LudoServer's encoding: 0 at home, 1–40 on the track, and above 40 in the
        /// goal cells.
        /// </summary>
        public int[] pieces = new int[4] { 0, 0, 0, 0 };
        public int pieceSkin_ring = 0;
        public int pieceSkin_middle = 0;
        public int diceSkin = 0;
        public string player_id = "";
        public string player_name;
        public PlayerType type = PlayerType.empty_user;
        public int health = 3;
        public bool Equals(Player other)
        {
            // Player does not overload ==, so this is a plain reference null check.
            if (other == null) return false;


            if (!this.pieces.SequenceEqual(other.pieces))
                return false;
            if (this.pieceSkin_ring != other.pieceSkin_ring)
                return false;
            if (this.pieceSkin_middle != other.pieceSkin_middle)
                return false;
            if (this.diceSkin != other.diceSkin)
                return false;
            if (this.player_name != other.player_name)
                return false;
            if (this.player_id != other.player_id)
                return false;
            if (this.type != other.type)
                return false;
            if (this.health != other.health)
                return false;

            return true;
        }
    }

    /// <summary>
    /// Always four seats; the server and client loops hard-code four seats and four pieces.
    /// </summary>
    public Player[] match_players = new Player[4] { new Player(), new Player(), new Player(), new Player() };

    public MatchState match_state = MatchState.rolling;

    /// <summary>
    /// -1 means no die from the current list has been used yet, so the next roll asks for index 0.
    /// </summary>
    public int diceIndex = -1;
    /// <summary>
    /// Dice rolled for the current turn; the list is replaced when the turn passes.
    /// </summary>
    public List<int> dice = new List<int>();

    public int turn = 0; // from 0 to 3

    public int turnCounter = 0;

    /// <summary>
    /// -1 while no one has won; otherwise the winning seat index.
    /// </summary>
    public int winnerIndex = -1;

    public long turnTime = 10;

    public static bool operator ==(MatchData obj1, MatchData obj2)
    {
        // This also covers both sides being null, which counts as equal.
        if (ReferenceEquals(obj1, obj2))
        {
            return true;
        }
        if (ReferenceEquals(obj1, null))
        {
            return false;
        }
        if (ReferenceEquals(obj2, null))
        {
            return false;
        }

        // Overload resolution picks Equals(MatchData) here; object.Equals and GetHashCode keep
        // reference semantics.
        return obj1.Equals(obj2);
    }
    public static bool operator !=(MatchData obj1, MatchData obj2)
    {
        return !(obj1 == obj2);
    }

    public bool Equals(MatchData other)
    {
        // This calls the overloaded ==, which returns false for a non-null other without calling
        // Equals again.
        if (other == null) return false;

        if (this.match_state != other.match_state)
            return false;
        for (int i = 0; i < this.match_players.Length; i++)
        {
            if (!this.match_players[i].Equals(other.match_players[i]))
                return false;
        }
        if (this.diceIndex != other.diceIndex)
            return false;
        if (!this.dice.SequenceEqual(other.dice))
            return false;
        if (this.turn != other.turn)
            return false;
        if (this.turnCounter != other.turnCounter)
            return false;
        if (this.winnerIndex != other.winnerIndex)
            return false;
        if (this.turnTime != other.turnTime)
            return false;

        return true;
    }




    public enum PlayerType
    {
        /// <summary>
        /// NextTurn skips offline and empty_user seats, and the client asks the AI to play robot
        /// seats in local games.
        /// </summary>
        active,
        offline,
        robot,
        empty_user
    }

    public enum MatchState
    {
        rolling, selecting
    }
}
