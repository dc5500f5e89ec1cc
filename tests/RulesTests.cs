// LudoServer's rules, on boards set up for each rule.
using Xunit;

public class RulesTests
{
    /// <summary>
    /// Builds a server with both players active, sets each player's four piece positions directly
    /// and appends the given dice values to the server's dice list.
    /// </summary>
    static LudoServer Rules(int[] green, int[] purple, params int[] dice)
    {
        var rules = new LudoServer();
        rules.data.match_players[0].type = rules.data.match_players[1].type = MatchData.PlayerType.active;
        rules.data.match_players[0].pieces = green;
        rules.data.match_players[1].pieces = purple;
        rules.data.dice.AddRange(dice);
        return rules;
    }

    /// <summary>
    /// Asks for the next die for whoever holds the turn; a selectedIndex of -1 means no piece is
    /// chosen.
    /// </summary>
    static void Roll(LudoServer rules) => rules.Calcualte(new MoveMessage { playerIndex = rules.data.turn, diceIndex = rules.data.diceIndex + 1, selectedIndex = -1 });

    /// <summary>
    /// Keeps the current diceIndex so the chosen piece moves by the die already rolled.
    /// </summary>
    static void Select(LudoServer rules, int piece) => rules.Calcualte(new MoveMessage { playerIndex = rules.data.turn, diceIndex = rules.data.diceIndex, selectedIndex = piece });

    [Fact]
    public void ASixBringsAPieceOutAndRollsAgainWhileOtherDicePassTheTurn()
    {
        // With dice 6 then 2, the six moves piece 0 from 0 to 1 and green keeps the turn. The two
        // then moves it from 1 to 3, and the turn passes to purple.
        var rules = Rules(new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 }, 6, 2);
        Roll(rules);
        Assert.Equal(MatchData.MatchState.selecting, rules.data.match_state);
        Select(rules, 0);
        Assert.Equal(1, rules.data.match_players[0].pieces[0]);
        Assert.Equal(0, rules.data.turn);
        Assert.Equal(MatchData.MatchState.rolling, rules.data.match_state);

        Roll(rules);
        Select(rules, 0);
        Assert.Equal(3, rules.data.match_players[0].pieces[0]);
        Assert.Equal(1, rules.data.turn);
    }

    [Fact]
    public void ThreeDiceWhileAllPiecesAreHomeAndTheTurnPassesAfterTheLastOne()
    {
        // Green has no piece past 0, so it rolls 2, 3 and 4 in a row, and only after the third
        // roll does the turn pass and diceIndex reset to -1.
        var rules = Rules(new[] { 0, 0, 0, 0 }, new[] { 5, 0, 0, 0 }, 2, 3, 4);
        Roll(rules);
        Roll(rules);
        Assert.Equal(0, rules.data.turn);
        Roll(rules);
        Assert.Equal(1, rules.data.turn);
        Assert.Equal(-1, rules.data.diceIndex);
        Assert.True(rules.data.dice.Count == 1 || rules.data.dice[0] == 6);

        // Green already has a piece out at 5.
        var allHome = Rules(new[] { 5, 0, 0, 0 }, new[] { 0, 0, 0, 0 }, 2);
        Roll(allHome);
        Select(allHome, 0);
        Assert.True(allHome.data.dice.Count >= 3);
    }

    [Fact]
    public void LandingOnAnotherPlayersPieceSendsItHome()
    {
        // Green moves from 3 by 2 onto purple's piece at 5, which goes back to 0.
        var rules = Rules(new[] { 3, 0, 0, 0 }, new[] { 5, 0, 0, 0 }, 2);
        Roll(rules);
        Select(rules, 0);
        Assert.Equal(5, rules.data.match_players[0].pieces[0]);
        Assert.Equal(0, rules.data.match_players[1].pieces[0]);
    }

    [Fact]
    public void APieceCantLandOnItsOwnOrOnAGuardedHomeSquare()
    {
        var own = Rules(new[] { 3, 5, 0, 0 }, new[] { 0, 0, 0, 0 }, 2);
        // A 2 would take green's piece from 3 onto its own piece at 5; the piece at 5 can still
        // move.
        Assert.False(own.AbleToMove(2, 0, 0));
        Assert.True(own.AbleToMove(2, 0, 1));

        var guarded = Rules(new[] { 9, 0, 0, 0 }, new[] { 11, 0, 0, 0 }, 2);
        // Purple's piece at 11 blocks a 2 from 9, but a 1 to 10 is allowed.
        Assert.False(guarded.AbleToMove(2, 0, 0));
        Assert.True(guarded.AbleToMove(1, 0, 0));
    }

    [Fact]
    public void AFullFinishWins()
    {
        // A 1 moves the piece at 40 to 41, and green is recorded as the winner.
        var rules = Rules(new[] { 40, 42, 43, 44 }, new[] { 0, 0, 0, 0 }, 1);
        Roll(rules);
        Select(rules, 0);
        Assert.Equal(41, rules.data.match_players[0].pieces[0]);
        Assert.Equal(0, rules.data.winnerIndex);
    }
}
