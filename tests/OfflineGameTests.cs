// The offline game, from the main menu's offline panel, played by tapping the board.
using System.Linq;
using UnityEngine;
using Xunit;

public class OfflineGameTests
{
    /// <summary>
    /// Opens the offline panel and clicks each choice in the given order. It then starts the game
    /// and waits for scene 2 with the client waiting for a roll.
    /// </summary>
    static void StartOffline(Play play, params string[] choices)
    {
        play.Do("click OfflineButton");
        foreach (var choice in choices)
            play.Do("click " + choice);
        play.Do("click StartOffline");
        play.Until(() => Engine.ActiveSceneIndex == 2 && LudoClient.instance != null && LudoClient.instance.state == LudoClient.State.roling);
    }

    /// <summary>
    /// Finds the one Piece among named objects with this player and piece index. Single throws if
    /// none or several match.
    /// </summary>
    static Vector2 PieceAt(int player, int piece) =>
        Commands.Named().Select(n => n.go.GetComponent<Piece>()).Single(p => p != null && p.playerIndex == player && p.pieceIndex == piece).position;

    [Fact]
    public void TwoPlayersRollAndTapAPieceToMoveIt()
    {
        using var play = new Play();
        StartOffline(play);
        var server = LudoClient.instance.server;
        // With no choices clicked, seat 2 is empty.
        Assert.Equal(MatchData.PlayerType.empty_user, server.data.match_players[2].type);
        // The test writes the game's data directly so that the dice are known. With 6 and 3,
        // tapping the piece at home leaves its progress at 1, drawn on road[0].
        server.data.dice = new System.Collections.Generic.List<int> { 6, 3 };

        play.Do("click Roll");
        play.Until(() => LudoClient.instance.state == LudoClient.State.selecting);
        var home = PieceAt(0, 0);
        // The tap command takes the piece's world x and y.
        play.Do($"tap {home.x} {home.y}");
        play.Until(() => LudoClient.instance.state == LudoClient.State.roling);
        Assert.Equal(1, server.data.match_players[0].pieces[0]);
        Assert.Equal(Board.instance.road[0].position, (Vector3)PieceAt(0, 0));
        Assert.Contains("Roll: button", play.Show());

        // A piece steps onto a square while the last one's light there still fades out: it stays lit.
        var step = Board.instance.road[0].GetComponent<Steps>();
        // Out and in happen in the same frame. The light is checked after 1.5 s of frames.
        step.StepOutSide();
        step.StepInside(0);
        play.Frames(1.5f);
        Assert.True(step.GetComponentInChildren<SpriteRenderer>().enabled);
    }

    [Fact]
    public void RobotsTakeTheirTurnsByThemselves()
    {
        using var play = new Play();
        StartOffline(play, "Robots");
        var server = LudoClient.instance.server;
        // Clicking Robots makes seat 1 a robot.
        Assert.Equal(MatchData.PlayerType.robot, server.data.match_players[1].type);
        server.data.dice = new System.Collections.Generic.List<int> { 2 };

        play.Do("click Roll");
        // After the player's roll of 2 the turn moves to the robot first.
        play.Until(() => server.data.turn == 1);
        // Nothing but the robot's own rolls brings the turn back to the player.
        play.Until(() => server.data.turn == 0 && LudoClient.instance.state == LudoClient.State.roling, 30);

        // The next game without robots has none.
        play.CloseGame();
        // The choice is not kept: a plain start gives seat 1 back as an active player.
        StartOffline(play);
        Assert.Equal(MatchData.PlayerType.active, LudoClient.instance.server.data.match_players[1].type);
    }

    [Fact]
    public void AGamePlayedToItsEndOpensTheGameOverPanelWithTheWinner()
    {
        using var play = new Play();
        StartOffline(play);
        // The password is typed before the preset list is opened. The preset puts player 0's first
        // piece at 40, which the wait below checks.
        play.Do("type Password pass");
        play.Do("click CustomDataOpen");
        play.Do("click CustomDataButton(Clone)");
        play.Until(() => LudoClient.instance.state == LudoClient.State.roling && LudoClient.instance.data.match_players[0].pieces[0] == 40);

        play.Do("click Roll");
        play.Until(() => LudoClient.instance.state == LudoClient.State.selecting);
        var piece = PieceAt(0, 0);
        // Tapping the piece after this roll ends the game, so GameOver must appear.
        play.Do($"tap {piece.x} {piece.y}");
        play.Until(() => play.Shown("GameOver"));
        // The winner label is compared as it is, and LosePanel is shown along with it.
        Assert.Equal("سبز برنده شد", play.Text("Winner"));
        Assert.True(play.Shown("LosePanel"));

        play.Do("click GameOverClose");
        // Closing the game over panel returns to scene 1 and the main menu.
        play.Until(() => Engine.ActiveSceneIndex == 1 && play.Shown("FirstMenu"));
    }

    [Fact]
    public void TheRobotPrefersAKillToAPlainMove()
    {
        using var play = new Play();
        StartOffline(play);
        var data = LudoClient.instance.server.data;
        // Player 0 has pieces at 3 and 20, player 1 one piece at 5, a single die of 2, and the
        // match is waiting for a selection.
        data.match_players[0].pieces = new[] { 3, 20, 0, 0 };
        data.match_players[1].pieces = new[] { 5, 0, 0, 0 };
        data.dice = new System.Collections.Generic.List<int> { 2 };
        data.diceIndex = 0;
        data.match_state = MatchData.MatchState.selecting;

        MoveMessage chosen = null;
        // The robot logic is called directly for seat 0. The expected choice is piece 0, which
        // moves from 3 by 2, rather than piece 1 at 20.
        LudoClient.instance.ai.AICalculate(data, 0, m => chosen = m);
        // The callback can come in a later frame, so frames run until it sets chosen.
        play.Until(() => chosen != null);
        Assert.Equal(0, chosen.selectedIndex);
    }
}
