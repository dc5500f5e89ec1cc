// The loading scene's choices, the main menu's header, navigation and settings, and what every
// scene shows.
using Nakama.Helpers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UPersian.Components;
using Xunit;

public class MenuTests
{
    [Fact]
    public void AnotherServerConnectionIsUsedForTheNextSignIn()
    {
        // With signIn false the constructor returns right after loading scene 0, so the server
        // choice is clicked before any sign-in has reached the menu.
        using var play = new Play(signIn: false);
        // At the default step of 0.05 s this runs two frames, for t = 0 and t = 0.05, and stops at
        // 0.1.
        play.Frames(0.1f);
        play.Do("click Server2");
        // The click changes both the shown label and the host NakamaManager connects to, which the
        // next line checks.
        Assert.Equal("Local server by name", Commands.Find("ServerName").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("localhost", NakamaManager.Instance.connectionData.host);
        // Sign-in is started directly, not from a button. The test passes only if it reaches scene
        // 1 with the main menu, and Until throws a TimeoutException after 15 s of wall time.
        NakamaManager.Instance.LoginWithUdid();
        play.Until(() => Engine.ActiveSceneIndex == 1 && play.Shown("FirstMenu"));
    }

    [Fact]
    public void TheHeaderShowsCoinsNameAndEquippedPiecesWithMusicAndButtonSounds()
    {
        using var play = new Play();
        var player = MultiplayerManager.Instance.playerData;
        // A fresh account shows 1000 coins, the same figure the sign-in test in OnlineTests
        // expects.
        Assert.Equal("1000", play.Text("Coins"));
        Assert.Equal(player.displayName, play.Text("DisplayName"));
        // Equipped ring id 1 shows sprite "ring1"; the pieces shop test later expects "ring2"
        // after ring 2 is equipped.
        Assert.Equal("ring1", Commands.Find("ProfileRing").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Equal("middle1", Commands.Find("ProfileMiddle").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.True(Commands.Find("MenuMusic").GetComponent<AudioSource>().isPlaying);
        // Do runs one frame after the click, so the click sound is already playing when it is
        // checked.
        play.Do("click ProfileButton");
        Assert.True(Commands.Find("ClickSound").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void EachButtonOpensItsPanelAndBackOrEscapeReturnsToTheMenu()
    {
        using var play = new Play();
        // Each tuple gives a button, the panel it opens and how to leave it. A back value starting
        // with "key" is run as a command as it is; the others are clicked.
        foreach (var (button, panel, back) in new[]
        {
            ("ShopButton", "Shop", "ShopBack"), ("OfflineButton", "OfflineMenu", "OfflineBack"), ("OnlineButton", "OnlineMenu", "OnlineBack"),
            ("ProfileButton", "Profile", "ProfileBack"), ("LeaderboardButton", "Leaderboard", "key escape"), ("SettingButton", "Setting", "SettingBack"),
        })
        {
            play.Do("click " + button);
            Assert.True(play.Shown(panel), panel);
            play.Do(back.StartsWith("key") ? back : "click " + back);
            // The panel is checked only after two more frames of 0.05 s.
            play.Frames(0.1f);
            Assert.False(play.Shown(panel), panel);
            // The menu must be back before the next button is clicked, so every pass starts from
            // the main menu.
            Assert.True(play.Shown("FirstMenu"), panel);
        }
        // Exit is clicked last, after the loop has visited every panel.
        play.Do("click ExitButton");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void SoundSettingIsSavedAppliedAndAppliedAgainOnTheNextStart()
    {
        using var play = new Play();
        play.Do("click SettingButton");
        play.Frames(0.2f);
        // "[x]" in the show output marks the toggle as on before it is clicked.
        Assert.Contains("SoundToggle: [x]", play.Show());
        play.Do("click SoundToggle");
        play.Do("click LanguageToggle");
        play.Do("click ApplySetting");
        // Nothing changes until ApplySetting: then the volume is 0 and the language key is stored
        // as 0, where 1 is the default when it is missing.
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal(0, PlayerPrefs.GetInt(Setting.language_Key, 1));

        // The volume is put back by hand, so the check after the restart proves that the saved
        // setting is applied at start.
        AudioListener.volume = 1;
        // A restart inside the same Play: engine reset, prefs read again from the same file, scene
        // 0 loaded.
        Engine.Reset();
        PlayerPrefs.Reload();
        SceneManager.LoadScene(0);
        play.Frames(0.1f);
        Assert.Equal(0, AudioListener.volume);

        play.Until(() => play.Shown("SoundButton"));
        // The menu's sound button turns the volume back to 1 and sets its icon to "soundOn".
        play.Do("click SoundButton");
        Assert.Equal(1, AudioListener.volume);
        Assert.Equal("soundOn", Commands.Find("SoundIcon").GetComponent<UnityEngine.UI.Image>().sprite.name);
    }

    [Fact]
    public void TheCameraFitsTheBoardAndTheFrameRateIsShown()
    {
        using var play = new Play();
        play.Do("click OfflineButton");
        play.Do("click StartOffline");
        play.Until(() => Engine.ActiveSceneIndex == 2 && play.Shown("Board"));
        play.Frames(0.5f);
        var camera = Camera.main;
        // Visible width is orthographicSize * 2 * aspect and must reach 12.99 units; for example,
        // size 5 at aspect 1.3 gives 13.
        Assert.True(camera.orthographicSize * 2 * camera.aspect >= 12.99f);
        // The label holds only digits followed by "FPS", such as "60FPS".
        Assert.Matches("^[0-9]+FPS$", Commands.Find("FPS").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void TheRightToLeftExampleShowsItsTextFixed()
    {
        // With neither sign-in nor server, the check runs in the first scene after one frame of
        // 0.05 s.
        using var play = new Play(signIn: false, withServer: false);
        play.Frames(0.05f);
        var text = Commands.Find("PersianText").GetComponent<RtlText>();
        Assert.Equal("سلام بدون نیاز به تغییر متن!", text.BaseText);
        // The shown text must equal RtlFix of BaseText, so the component applies the fix to what
        // it shows.
        Assert.Equal(UPersian.Utils.UPersianUtils.RtlFix(text.BaseText), text.text);
    }
}
