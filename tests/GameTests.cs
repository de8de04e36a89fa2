/*
 * Drives the game through text commands and checks what it shows, plays and saves. xUnit builds a
 * fresh instance for each test: the constructor points the console at a buffer and boots the game
 * on a new temporary prefs file, and Dispose puts the console back and deletes that file. Game.Run
 * takes commands such as clicks, key holds, waits and slider moves and returns the screen as text,
 * and Heard drains the printed output. The Jobs tests play whole flows scene by scene, while the
 * Rules tests pin single behaviours with chosen numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using Xunit;

// The engine is static, as Unity's is: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs of DESIGN.md, played through the scenes that host/ builds, then the rules they rest on.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// A new temporary file per test, so no saved level or volume leaks from one test into the
    /// next.
    /// </summary>
    private readonly string _prefs = Path.GetTempFileName();
    private readonly TextWriter _console = Console.Out;
    private readonly StringWriter _heard = new StringWriter();

    public GameTests()
    {
        // The console is redirected before Boot, so the Steam start line printed during boot is
        // still in the buffer for the test that checks it.
        Console.SetOut(_heard);
        Game.Boot(_prefs);
    }

    public void Dispose()
    {
        Console.SetOut(_console);
        // Runs after every test, including failed ones, so the next test's console output is not
        // lost to this test's buffer.
        File.Delete(_prefs);
    }

    // What was printed (sounds, Steam, the log) since the last call.
    private string Heard()
    {
        string heard = _heard.ToString();
        // Clearing the buffer makes each call return only the output produced since the previous
        // call.
        _heard.GetStringBuilder().Clear();
        return heard;
    }

    private static void Shows(string screen, params string[] parts)
    {
        // Each part must appear somewhere in the screen, in any order.
        foreach (string part in parts) Assert.Contains(part, screen);
    }

    // A save left by an earlier run of the program.
    private void BootWithSave(int level)
    {
        // The path is set before SetInt so the level is written to this test's file, which the
        // next Boot then reads.
        PlayerPrefs.Path = _prefs;
        PlayerPrefs.SetInt("Level", level);
        Game.Boot(_prefs);
    }

    // A serialized or private field, as the inspector or the debugger sees it.
    private static FieldInfo Private<T>(string name) => typeof(T).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);

    #region Jobs

    /// <summary>
    /// Continue is refused with no save, New Game writes level 1, and a save of 2 lets Continue
    /// load scene 2.
    /// </summary>
    [Fact]
    public void MainMenuStartsSavesContinuesAndExits()
    {
        Assert.Equal("Continue is disabled", Game.Run("click Continue"));
        Assert.Contains("== scene 1,", Game.Run("click New Game"));
        Assert.Equal(1, PlayerPrefs.GetInt("Level"));

        BootWithSave(2);
        // Ending the match at the newline means nothing may follow the button label, unlike the
        // disabled case.
        Assert.Contains("Continue: [button]\n", Game.Screen());
        Assert.Contains("== scene 2,", Game.Run("click Continue"));

        Game.Run("key esc");
        Game.Run("click Main Menu");
        // Drains earlier output so the shutdown line below can only come from Exit.
        Heard();
        Game.Run("click Exit");
        Assert.True(Engine.quit);
        Assert.Contains("steam: shut down", Heard());
    }

    /// <summary>
    /// Checks that one core object outlives scene changes and that a second Boot on the same prefs
    /// file restores the volume and the save.
    /// </summary>
    [Fact]
    public void ProgressAndSoundSurviveARestartAndOneCoreSurvivesSceneLoads()
    {
        CoreController core = CoreController.Instance;
        Game.Run("click New Game");
        Game.Run("key esc");
        Game.Run("slider 0.5");
        Assert.Same(core, CoreController.Instance);
        Assert.Contains("== scene 0,", Game.Run("click Main Menu"));
        // After returning to the menu exactly one core object exists, and it is the one taken
        // before play.
        Assert.Same(core, Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(CoreController))));

        Game.Boot(_prefs);
        Assert.Contains("Volume: slider 0.50", Game.Screen());
        Assert.Contains("Continue: [button]\n", Game.Screen());
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("Sound"));
    }

    /// <summary>
    /// One tap scores 10, and two more bring the total to 40 with 20 per tap and multiplier X2,
    /// which also moves the bar and the animation tracks.
    /// </summary>
    [Fact]
    public void TappingInBedScoresByTierWithSoundTextsBarAndAnimation()
    {
        Assert.Contains("Score: 0", Game.Run("click New Game"));
        Heard();
        Assert.Contains("Score: 10", Game.Run("click Tap"));
        Assert.Contains("sound: tap at volume 1.00", Heard());
        Shows(Game.Run("click Tap 2"), "Score: 40", "Per Tap: 20", "Multiplier: X2", "Progress: bar 4%",
            "tracks bed idle | face 2 | right hand | blanket");
    }

    [Fact]
    public void IdleScoreFallsAfterASecondByTheTierAmountAndTheTierFallsWithIt()
    {
        Game.Run("click New Game");
        Game.Run("click Tap 3");
        // At 0.9 s after the taps the score of 40 is untouched; by 1.1 s it has fallen by 20 and
        // the tier has dropped to X1.
        Assert.Contains("Score: 40", Game.Run("wait 0.9"));
        Shows(Game.Run("wait 0.2"), "Score: 20", "Multiplier: X1");
        Assert.Contains("Score: 0", Game.Run("wait 1"));
    }

    [Fact]
    public void MoreThanFiftyTapsInASecondShowTheWarningForTwoSeconds()
    {
        Game.Run("click New Game");
        // Raising the winning score keeps 51 taps from ending the level before the warning can be
        // seen.
        GameController.Instance.LevelCompleteScore = 100000;
        Assert.Contains("Warning: Too fast! Slow down.", Game.Run("click Tap 51 0.01"));
        // The warning is still up 1.5 s later but gone after 2.5 s.
        Assert.Contains("Warning: Too fast! Slow down.", Game.Run("wait 1.5"));
        Assert.DoesNotContain("Warning", Game.Run("wait 1"));
    }

    [Fact]
    public void WinningStopsPlayAndNextSavesAndLoadsTheNextLevel()
    {
        Game.Run("click New Game");
        Heard();
        // Thirty taps reach 1000 points, which wins; the later wait shows the score no longer
        // decays once play has stopped.
        Shows(Game.Run("click Tap 30"), "Menu: You win!", "Score: 1000", "Progress: bar 100%");
        Assert.Contains("sound: win", Heard());
        Assert.Contains("Score: 1000", Game.Run("wait 3"));

        Assert.Contains("== scene 2,", Game.Run("click Next"));
        Assert.Equal(2, PlayerPrefs.GetInt("Level"));
    }

    [Fact]
    public void TappingWhileTheDoorEnemyWatchesLosesWithoutScoringAndRestartReloads()
    {
        Game.Run("click New Game");
        // Ten seconds into the level the door enemy is watching, so the next tap loses instead of
        // scoring.
        Assert.Contains("Enemy at the Door", Game.Run("wait 10"));
        Heard();
        Shows(Game.Run("click Tap"), "Menu: You lose!", "Score: 0");
        Shows(Heard(), "sound: caught", "sound: lose");

        string screen = Game.Run("click Restart");
        // A level time of 0.02 s shows that Restart reloaded scene 1 rather than only hiding the
        // menu.
        Assert.Contains("== scene 1, 0.02 s", screen);
        Assert.DoesNotContain("You lose!", screen);
    }

    [Fact]
    public void EnemiesComeAfterStepsAndLeaveOrAreChasedAway()
    {
        Game.Run("click New Game");
        Game.Run("key esc");
        Game.Run("slider 0.5");
        Game.Run("key esc");
        Heard();

        // Taps while the steps are heard are not punished.
        Assert.DoesNotContain("Open Door", Game.Run("wait 7"));
        Assert.Contains("sound: steps at volume 0.50", Heard());
        Assert.Contains("Score: 10", Game.Run("click Tap"));

        Shows(Game.Run("wait 3"), "Open Door", "Enemy at the Door");
        Assert.Contains("sound: door enemy enters at volume 0.50", Heard());
        // Four seconds after arriving, the door enemy leaves by itself.
        string screen = Game.Run("wait 4");
        Assert.DoesNotContain("Open Door", screen);
        Assert.DoesNotContain("Enemy at the Door", screen);

        Assert.Contains("Walker in the Room", Game.Run("wait 12"));
        Assert.Contains("sound: walker enters at volume 0.50", Heard());
        // With the walker in the room a tap adds nothing.
        Assert.Contains("Score: 0", Game.Run("click Tap"));

        // Walking right and down chases the walker away; walking left and up and then left returns
        // the player to bed, where tapping scores again.
        screen = Game.Run("key d+s 0.5");
        Assert.DoesNotContain("Walker in the Room", screen);
        Assert.DoesNotContain("Open Door", screen);
        Game.Run("key a+w 0.4");
        Assert.Contains("tracks bed idle", Game.Run("key a 0.2"));
        Assert.Contains("Score: 10", Game.Run("click Tap"));
    }

    [Fact]
    public void TheKeysGetThePlayerUpAndWalkRunIdleAndBackToBed()
    {
        Game.Run("click New Game");
        // Going right over one second moves x from -1.70 to 1.30, 3.00 units a second; moving up
        // also shrinks the scale from 1.00 to 0.81.
        Assert.Contains("Player: at (-1.70, -1.00) scale -1.00, tracks walk | walk | walk | walk", Game.Run("key d"));
        Assert.Contains("Player: at (1.30, -1.00)", Game.Run("key d 1"));
        Assert.Contains("Player: at (2.60, 0.92) scale -0.81", Game.Run("key d+w 0.5"));
        Assert.Contains("tracks idle | idle | idle | idle", Game.Run("wait 0.1"));
        // Running left for 0.25 s moves x from 2.60 to 0.66, about 7.8 units a second, and the
        // positive scale faces the other way.
        Assert.Contains("Player: at (0.66, 0.92) scale 0.81, tracks run | run | run | run", Game.Run("key a+shift 0.25"));
        Game.Run("key a+s 0.5");
        Assert.Contains("Player: at (-4.50, -1.00) scale 1.00, tracks bed idle", Game.Run("key a 0.4"));
    }

    [Fact]
    public void EscapeOrResumeTogglesThePauseMenuAndFreezesPlay()
    {
        Game.Run("click New Game");
        Game.Run("key esc");
        Game.Run("click Main Menu");
        Game.Run("click New Game");
        string screen = Game.Run("key esc");
        Assert.Contains("Menu: Paused", screen);
        // The header line, which holds the scene and its level time, is unchanged after two paused
        // seconds, so time is frozen.
        Assert.StartsWith(screen.Substring(0, screen.IndexOf('\n')), Game.Run("wait 2"));
        screen = Game.Run("click Resume");
        Assert.DoesNotContain("Paused", screen);
        // Level time reads 1.0 after one unpaused second because the two paused seconds did not
        // count.
        Assert.Contains("== scene 1, 1.0", Game.Run("wait 1"));
        Assert.Contains("Menu: Paused", Game.Run("key esc"));
        Assert.DoesNotContain("Paused", Game.Run("key esc"));
    }

    [Fact]
    public void TheRivalTapsOnAChangingRhythmAndItsFullBarLoses()
    {
        BootWithSave(2);
        Game.Run("click Continue");
        // The rival's private fields are read each frame to see its rhythm and its restarts.
        var boss = (BossFightController)UnityEngine.Object.FindObjectsOfType(typeof(BossFightController))[0];
        var rhythms = new HashSet<float>();
        int restarts = 0, count = 0;
        string screen = Game.Screen();
        // Steps one frame of about 1/60 s until the player loses or 30 s of level time pass.
        while (!screen.Contains("You lose!") && Time.timeSinceLevelLoad < 30)
        {
            screen = Game.Run("wait 0.0167");
            int now = (int)Private<BossFightController>("_tapCount").GetValue(boss);
            // The tap count falling back to zero after rising counts as one restart of the rival's
            // run.
            if (now == 0 && count > 0) restarts++;
            count = now;
            rhythms.Add((float)Private<BossFightController>("bossTap_timer").GetValue(boss));
        }
        Assert.Contains("Rival Progress: bar 100%", screen);
        Assert.Contains("sound: lose", Heard());
        Assert.True(rhythms.Count > 1);
        // More than one rhythm value and more than one restart prove the timing varies between
        // runs.
        Assert.True(restarts > 1);
        Assert.Contains("== scene 0,", Game.Run("click Main Menu"));
    }

    [Fact]
    public void TheSliderSetsSavesAndScalesTheSoundsInEveryLevel()
    {
        Game.Run("click New Game");
        Game.Run("key esc");
        // The slider value is saved at once, before leaving the menu.
        Assert.Contains("Volume: slider 0.50", Game.Run("slider 0.5"));
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("Sound"));
        Game.Run("click Resume");
        Heard();
        Game.Run("click Tap");
        Assert.Contains("sound: tap at volume 0.50", Heard());

        Game.Run("key esc");
        Game.Run("click Main Menu");
        // Continue loads a new scene, so the 0.5 volume must come from the saved setting.
        Game.Run("click Continue");
        Game.Run("click Tap");
        Assert.Contains("sound: tap at volume 0.50", Heard());
    }

    [Fact]
    public void LevelsFadeInAndTheEndingWaitsFadesToBlackAndLoadsTheMenu()
    {
        // Level one opens almost fully black and has faded in within a second.
        Assert.Contains("Fade: alpha 0.97", Game.Run("click New Game"));
        Assert.DoesNotContain("Fade", Game.Run("wait 1"));

        BootWithSave(3);
        Shows(Game.Run("click Continue"), "The End", "Fade: alpha 0.97");
        Assert.DoesNotContain("Fade", Game.Run("wait 7.5"));
        // At 8.1 s into the ending the fade is back while scene 3 is still loaded; half a second
        // later the menu scene is loaded.
        Shows(Game.Run("wait 0.6"), "== scene 3,", "Fade: alpha 0.");
        Assert.Contains("== scene 0,", Game.Run("wait 0.5"));
    }

    [Fact]
    public void TheWardrobeSortsInFrontOfOrBehindThePlayerByHeight()
    {
        Game.Run("click New Game");
        string screen = Game.Run("key w 1");
        // Higher up the wardrobe sorts in front (1 against -1); lower down both share order 0.
        Assert.Contains("Wardrobe: sprite wardrobe, order 1", screen);
        Assert.Matches(@"Player: .*, order -1", screen);
        screen = Game.Run("key s 1");
        Assert.Contains("Wardrobe: sprite wardrobe, order 0", screen);
        Assert.Matches(@"Player: .*, order 0", screen);
    }

    [Fact]
    public void SteamStartsOnceWithTheNameAndUnlocksAnAchievement()
    {
        Assert.Contains("steam: started for app 480", Heard());
        Game.Run("click New Game");
        Game.Run("key esc");
        Game.Run("click Main Menu");
        // Scene loads do not start Steam again.
        Assert.DoesNotContain("steam: started", Heard());
        Assert.Equal(Environment.UserName, Steamworks.SteamClient.Name);

        CoreController.Instance.SteamIntegration.GiveAchievement(1);
        Assert.Contains("steam: achievement BOSS_BEATEN unlocked", Heard());
    }

    [Fact]
    public void TheCloudShowsAnEnemyAtAScaleAndTheSkeletonTakesASpeed()
    {
        Game.Run("click New Game");
        PlayerController.Instance.PlayerEnemyCloud(true, new Sprite("walker"), 0.5f);
        Shows(Game.Run("show"), "Cloud: sprite cloud", "Cloud Enemy: sprite walker scale (0.50, 0.50)");
        PlayerController.Instance.PlayerEnemyCloud(false, null, 1);
        Assert.DoesNotContain("Cloud", Game.Run("show"));

        PlayerController.Instance.GetComponentInChildren<AnimationController>().AnimationTimeScale(0.5f);
        Assert.Equal(0.5f, PlayerController.Instance.GetComponentInChildren<SkeletonAnimation>().timeScale);
    }

    #endregion

    #region Rules

    /// <summary>
    /// With taps spaced by zero time, 2 taps give X1, 3 give X2, and 9 or 105 give the top tier X5,
    /// which alone shows fire.
    /// </summary>
    [Theory]
    [InlineData(2, "X1", false)]
    [InlineData(3, "X2", false)]
    [InlineData(9, "X5", true)]
    [InlineData(105, "X5", true)]
    public void TheTierIsTheFirstWhoseMaximumExceedsTheRateAndTheTopTierShowsFire(int taps, string multiplier, bool fire)
    {
        Game.Run("click New Game");
        GameController.Instance.LevelCompleteScore = 100000;
        string screen = Game.Run($"click Tap {taps} 0");
        Assert.Contains("Multiplier: " + multiplier, screen);
        Assert.Equal(fire, screen.Contains("Fire Effect(Clone)"));
    }

    [Fact]
    public void FireCopiesUseEverySpotAndAreNeverUpsideDown()
    {
        Game.Run("click New Game");
        GameController.Instance.LevelCompleteScore = 100000;
        var spots = new HashSet<float>();
        string screen = null;
        for (int i = 0; i < 30; i++)
        {
            screen = Game.Run("click Tap");
            // Only active copies are counted, and across 30 taps their x positions must cover all
            // three spots.
            foreach (GameObject copy in Engine.objects.Where(g => g.name == "Fire Effect(Clone)" && g.activeSelf))
            {
                spots.Add(copy.transform.position.x);
                Assert.True(copy.transform.localScale.y > 0);
            }
        }
        Assert.Equal(new[] { -0.5f, 0, 0.5f }, spots.OrderBy(x => x));
        // The copies show x scale -1 and y scale 1, mirrored sideways but never flipped
        // vertically.
        Assert.Contains("Fire Effect(Clone): sprite Fire Effect scale (-1.00, 1.00), order 0 x5", screen);
    }

    [Fact]
    public void IdleDecayNeverTakesTheScoreBelowZero()
    {
        Game.Run("click New Game");
        // Setting 15 directly, one decay step takes it to 5 and the next stops at 0 instead of -5.
        Private<GameController>("_currentScore").SetValue(GameController.Instance, 15);
        Assert.Contains("Score: 5", Game.Run("wait 1.1"));
        Assert.Contains("Score: 0", Game.Run("wait 0.5"));
    }

    [Theory]
    [InlineData(500, "Score: 500", "bar 50%")]
    [InlineData(10000, "Score: 10000", "bar 100%")]
    [InlineData(12345, "Score: 12K", "bar 100%")]
    public void TheScoreTextShortensPastTenThousandAndTheBarStopsFull(int score, string text, string bar)
    {
        Game.Run("click New Game");
        // The expected 50% for 500 implies a winning score of 1000; 10000 still prints whole,
        // 12345 prints as 12K, and both fill the bar to 100%.
        UIController.Instance.SmartPhone.SetProgressFillAmount(score, GameController.Instance.LevelCompleteScore);
        Shows(Game.Screen(), text + "\n", "Progress: " + bar);
    }

    [Theory]
    [InlineData(1, 2, 2)]
    [InlineData(3, 0, 3)]
    public void LevelCompleteAdvancesUntilTheLastLevelAndThenReturnsToTheMenu(int saved, int scene, int savedAfter)
    {
        BootWithSave(saved);
        CoreController.Instance.LevelComplete();
        // A save of 1 loads scene 2 and stores 2; a save of 3 loads the menu and leaves 3 stored.
        Assert.Contains($"== scene {scene},", Game.Run("wait 0.0167"));
        Assert.Equal(savedAfter, PlayerPrefs.GetInt("Level"));
    }

    [Fact]
    public void AnAchievementOutOfRangeThrowsAndASteamFailureIsOnlyLogged()
    {
        SteamIntegration steam = CoreController.Instance.SteamIntegration;
        // Index 1 unlocks an achievement while index 2 is past the end of the list.
        Assert.Throws<IndexOutOfRangeException>(() => steam.GiveAchievement(2));

        // A zero app id makes Init log a message instead of starting, and play continues.
        Private<SteamIntegration>("_steamID").SetValue(steam, 0u);
        Heard();
        steam.Init();
        Assert.Contains("Steam: no app id", Heard());
        Assert.Contains("== scene 1,", Game.Run("click New Game"));
    }

    #endregion
}
