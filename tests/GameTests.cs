/*
 * Plays the built game end to end: each test clears the engine through Launch, builds the scene,
 * sends text commands to Scene.Command and checks what was printed, Scene.Status, the scene's
 * objects or the PlayerPrefs file. Printing is caught by pointing Console at a fresh StringWriter
 * for each Capture, so an assertion sees only that call's lines. Tests that change Engine.Offline
 * or the Resources data file put them back, and Launch deletes the PlayerPrefs file unless fresh
 * is false.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Each test launches the program as example/ builds it and plays it through Scene.Command.
public class GameTests
{
    /// <summary>
    /// Level 1 has four balls (clip 4), so four taps a second apart place them all and win.
    /// </summary>
    static readonly string[] Win = { "start", "wait 1", "tap", "wait 1", "tap", "wait 1", "tap", "wait 1", "tap", "wait 2" };
    /// <summary>
    /// At level 1 the spinner turns 90 degrees a second, so 3.98 s after the first shot it has
    /// turned 358.2 degrees and the first ball is almost back where it landed, which is where the
    /// second ball arrives.
    /// </summary>
    static readonly string[] Lose = { "start", "wait 1", "tap", "wait 3.98", "tap", "wait 2" };
    /// <summary>
    /// Five Lose runs in a row, 30 commands and five game ends.
    /// </summary>
    static readonly string[] FiveLosses = Enumerable.Repeat(Lose, 5).SelectMany(commands => commands).ToArray();

    static string Launch(bool fresh = true)
    {
        Engine.Quit();
        // Quit saves PlayerPrefs, so the file is deleted only after it, or the previous values
        // would be written back; fresh false keeps them, as a restart of the app would.
        if (fresh) File.Delete(PlayerPrefs.file);
        return Capture(Scene.Build);
    }

    /// <summary>
    /// Each call swaps the console writer and leaves it in place, so later printing goes to this
    /// writer until the next capture.
    /// </summary>
    static string Capture(Action action)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        action();
        return output.ToString();
    }

    // What the program prints for these commands.
    static string Play(params string[] commands)
    {
        // Each command's reply is printed after the lines the command itself caused, which makes
        // the reply to the last command the last line.
        return Capture(() => Array.ForEach(commands, command => Console.WriteLine(Scene.Command(command))));
    }

    static string LastLine(string output) { return output.Trim().Split('\n').Last(); }

    [Fact]
    public void LaunchShowsTheMenuWithTheBanner()
    {
        Assert.Contains("[ad] banner ca-app-pub-0000000000000000/0000000001 shown at the bottom", Launch());
        Assert.StartsWith("camera menu | panel none | level 1", Scene.Status());
    }

    [Fact]
    public void StartLoadsLevelOneAndMovesToTheGame()
    {
        Launch();
        Assert.Equal("camera moving | panel none | level 1 | tutorial \"tap screen to shoot a ball\" | clip 4 | spinner 0", LastLine(Play("start")));
        Assert.StartsWith("camera game", Play("wait 1"));
    }

    [Fact]
    public void ShotBallSticksToTheSpinnerAndTurnsWithIt()
    {
        Launch();
        string heard = Play("start", "wait 1", "tap", "wait 0.5");
        Assert.Contains("[sound] SFX: pin", heard);
        Assert.EndsWith("clip 3 | spinner 1", LastLine(heard));
        Transform ball = Game.Instance().ACentralSpinner.transform.Cast<Transform>().Single();
        Vector3 before = ball.position;
        Play("wait 1");
        // At 90 degrees a second, one second turns the ball a quarter circle, a chord of about
        // 1.41 times its distance from the origin, while that distance stays the same to three
        // decimal places.
        Assert.True((ball.position - before).magnitude > 2);
        Assert.Equal(before.magnitude, ball.position.magnitude, 3);
    }

    [Fact]
    public void PlacingEveryBallWinsAndSavesTheNextLevel()
    {
        Launch();
        string shown = Play(Win);
        Assert.Contains("[anim] Game: SuccessAnimation", shown);
        Assert.Contains("[Play Games] score 1 reported to leaderboard_levels", shown);
        Assert.StartsWith("camera menu | panel victory | level 1", LastLine(shown));
        // The saved level index is 1, which is shown as level 2.
        Assert.Equal(new[] { "LEVEL_KEY=1", "LastScore=1" }, File.ReadAllLines(PlayerPrefs.file));
        Assert.EndsWith("level 2 | tutorial \"try to avoid other balls\" | clip 4 | spinner 1", LastLine(Play("start")));
    }

    [Fact]
    public void TouchingAnotherBallLoses()
    {
        Launch();
        string shown = Play(Lose);
        Assert.Contains("[anim] Game: FailureAnimation", shown);
        Assert.StartsWith("camera menu | panel OMG | level 1", LastLine(shown));
        Assert.Equal(0, PlayerPrefs.GetInt("LEVEL_KEY", 0));
        Assert.Contains("level 1", Play("start"));
    }

    [Fact]
    public void NothingIsShotBeforeStartOrDuringThePause()
    {
        Launch();
        Assert.Contains("clip 4", Play("tap"));
        Assert.Contains("clip 4", LastLine(Play("start", "tap", "e")));
        Assert.Contains("clip 3", LastLine(Play("wait 1", "e")));
    }

    // Below 5, from 5 on, and the speed switches of every third level.
    [Theory]
    [InlineData(0, -90, 0, 4, null, null)]
    [InlineData(4, 90, 4, 5, null, null)]
    [InlineData(5, 90, 7, 7, null, null)]
    [InlineData(6, -93, 5, 9, new[] { -93, -37 }, new[] { 3f, 1f })]
    [InlineData(9, 102, 5, 11, new[] { 102, -32 }, new[] { 3f, 2f })]
    public void LevelsGrowHarder(int saved, float speed, int satellites, int balls, int[] speeds, float[] times)
    {
        Launch();
        PlayerPrefs.SetInt("LEVEL_KEY", saved);
        Game.Instance().LoadLastLevel();
        CentralSpinner spinner = Game.Instance().ACentralSpinner.GetComponent<CentralSpinner>();
        Assert.Equal((speed, satellites, balls), (spinner.Speed, spinner.NumOfSatellites, Game.Instance().PlayerSatellitesCount));
        Assert.Equal(speeds, spinner.Speeds);
        Assert.Equal(times, spinner.TimeIntervals);
    }

    [Fact]
    public void SpinnerSwitchesItsSpeedOverTime()
    {
        Launch();
        PlayerPrefs.SetInt("LEVEL_KEY", 6);
        // With key 6 the spinner turns at -93 for 3 s, then -37 for 1 s: at 2.9 s it is still -93,
        // at 3.1 s it is -37, and at 4.1 s the 4 s cycle has brought it back to -93.
        Play("start", "wait 2.9");
        CentralSpinner spinner = Game.Instance().ACentralSpinner.GetComponent<CentralSpinner>();
        Assert.Equal(-93, spinner.Speed);
        Play("wait 0.2");
        Assert.Equal(-37, spinner.Speed);
        Play("wait 1");
        Assert.Equal(-93, spinner.Speed);
    }

    [Fact]
    public void AdsReadTheirIdsAndLoadAnotherInterstitialAfterOneFailsToLoad()
    {
        string data = Path.Combine(AppContext.BaseDirectory, "Resources", "Game-era.data.json");
        string settings = File.ReadAllText(data);
        // Blanking the interstitial id makes its load fail for want of an ad unit id; finally puts
        // the shared data file back even if an assertion fails.
        File.WriteAllText(data, settings.Replace("ca-app-pub-0000000000000000/0000000002", ""));
        try
        {
            string shown = Launch();
            Assert.Contains("[ad] banner ca-app-pub-0000000000000000/0000000001 shown at the bottom", shown);
            Assert.Contains("[ad] interstitial failed to load", shown);
            Assert.DoesNotContain("[ad] interstitial shown", Play(FiveLosses));
        }
        finally
        {
            File.WriteAllText(data, settings);
        }

        Engine.Offline = true;
        Assert.Contains("[ad] interstitial failed to load: no network", Launch());
        Engine.Offline = false;
        // Back online after a failed load, ten more game ends show an interstitial, so another
        // load was made after the failure.
        Assert.Contains("[ad] interstitial shown full screen", Play(FiveLosses.Concat(FiveLosses).ToArray()));
    }

    [Fact]
    public void EveryFifthEndShowsAnInterstitialAndLoadsAnother()
    {
        Launch();
        // Skipping one Lose leaves four ends; the win is the fifth, which shows the ad.
        Assert.DoesNotContain("[ad] interstitial shown", Play(FiveLosses.Skip(Lose.Length).ToArray()));
        string shown = Play(Win);
        Assert.Contains("[ad] interstitial shown full screen", shown);
        // The replacement is loaded after the shown one is closed.
        Assert.Contains("[ad] interstitial ca-app-pub-0000000000000000/0000000002 loaded", shown.Substring(shown.IndexOf("closed by the player")));
    }

    [Fact]
    public void RemovedAdsStayRemovedAfterARestart()
    {
        Launch();
        // RemoveAd is called directly, not through a command, and hides the banner at once.
        Assert.Contains("[ad] banner hidden", Capture(AdManager.RemoveAd));
        // fresh false keeps the saved removal across the restart.
        string shown = Launch(fresh: false) + Play(FiveLosses);
        Assert.DoesNotContain("[ad] banner", shown);
        Assert.DoesNotContain("[ad] interstitial shown", shown);
    }

    [Fact]
    public void PlayGamesSignsInAndShowsTheLeaderboard()
    {
        Assert.Contains("[Play Games] signed in", Launch());
        string shown = Play(Win.Concat(new[] { "leaderboard", "achievements" }).ToArray());
        Assert.Contains("[Play Games] leaderboards: leaderboard_levels best 1", shown);
        Assert.Contains("[Play Games] achievements: none unlocked", shown);

        Engine.Offline = true;
        Assert.Contains("[Play Games] sign-in failed", Launch());
        // Offline, sign-in fails and a win reports no score.
        Assert.DoesNotContain("reported", Play(Win));
        Engine.Offline = false;
        // Once online, the leaderboard command is enough to report the earlier win's score.
        Assert.Contains("[Play Games] score 1 reported to leaderboard_levels", Play("leaderboard"));
    }

    [Fact]
    public void LinksOpenAndShareStartsTheIntent()
    {
        Launch();
        string shown = Play("rate", "more", "share");
        Assert.Contains("[phone] opens market://details?id=com.gameera.spinner", shown);
        Assert.Contains("[phone] opens https://play.google.com/store/apps/developer?id=Game-era", shown);
        Assert.Contains("[phone] startActivity android.content.Intent setAction(android.content.Intent.ACTION_SEND) setType(text/plain) putExtra(android.content.Intent.EXTRA_SUBJECT, Try new game)", shown);
        Assert.Contains("It's called Spinner and can be downloaded for free.\nhttps://play.google.com/store/apps/details?id=com.gameera.spinner)", shown);
    }

    [Fact]
    public void SoundTurnsOffAndOn()
    {
        Assert.Contains("[sound] Music: plays", Launch());
        Assert.DoesNotContain("[sound]", Play("sound", "start", "wait 1", "tap", "wait 1"));
        Assert.Equal(0, PlayerPrefs.GetInt("SoundEnabled", 1));
        string heard = Play("sound");
        Assert.Contains("[sound] Music: plays", heard);
        Assert.Contains("[sound] CharacterSFX: birdcheck", heard);
    }

    [Fact]
    public void SoundOffIsKeptAtTheNextLaunch()
    {
        Launch();
        Play("sound");
        Assert.DoesNotContain("[sound]", Launch(fresh: false) + Play("start", "wait 1", "tap", "wait 1"));
    }
}
