/*
 * Checks the rules under the jobs: when the best is stored and sent, how often ads run, how
 * registration input is judged, the version reset, the error toast's timing, where strokes stop,
 * and when pausing applies. Each test runs through GameTest's command strings, and the ad count
 * and the database file are read after whole sequences.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void BestIsStoredAndSentOnlyWhenBeaten()
    {
        Account("alice");
        Start();
        // The two leaderboard clicks open and then close the register panel, so the account is
        // signed in before the round is played.
        Do("click LeaderboardButton", "click LeaderboardButton", "press 540 700", "release", "wait 2", "click PauseButton", "click QuitButton");
        Assert.True(Game.progress.highScore > 0);
        Assert.False(File.Exists(Database)); // signed in but not registered: nothing is sent
        Do("wait 1", "click RestartButton");
        Register("Alice", "Sweden");
        Do("press 540 700", "release", "wait 3", "click PauseButton", "click QuitButton");
        long best = Game.game.score;
        Assert.True(best > 0);
        // Once registered, a new best is sent and the stored entry holds this round's score.
        Assert.Equal(best, (long)Leaderboard().Single().Value["score"]);
        Do("wait 1", "click RestartButton", "press 540 700", "release", "wait 0.5", "click PauseButton", "click QuitButton");
        // A shorter round scores less and must change neither the kept best nor the stored entry.
        Assert.True(Game.game.score < best);
        Assert.Equal(best, Game.progress.highScore);
        Assert.Equal(best, (long)Leaderboard().Single().Value["score"]);
    }

    [Fact]
    public void QuittingShowsAnAdOnEveryThirdDeath()
    {
        Start();
        for (int death = 1; death <= 3; death++)
        {
            Do("press 540 700", "release", "wait 0.5", "click PauseButton", "click QuitButton", "wait 0.5", "click RestartButton");
            // Ads counts over all captured output, so it stays 0 after the first and second
            // quit-deaths and reaches 1 after the third.
            Assert.Equal(death == 3 ? 1 : 0, Ads());
        }
    }

    [Fact]
    public void RegisterChecksNicknameAndRegion()
    {
        // Another player already holds the nickname Alice, so it cannot be taken.
        File.WriteAllText(Database, "{\"leaderboard\":{\"other\":{\"nickname\":\"Alice\",\"country\":\"Japan\",\"score\":3}}}");
        Account("bob");
        Start();
        Do("click LeaderboardButton", "click RegisterButton");
        Text nicknameError = Get<Text>("NicknameError"), regionError = Get<Text>("RegionError");
        // An empty nickname and the unchosen region both show their errors on the first Register
        // click.
        Assert.True(nicknameError.enabled && regionError.enabled);
        Do("type NicknameInput Bob", "click RegisterButton");
        Assert.False(nicknameError.enabled);
        Assert.True(regionError.enabled);
        // "type NicknameInput" with no text empties the field, bringing back the nickname error
        // while the chosen region clears its own.
        Do("type NicknameInput", "choose RegionDropdown Japan", "click RegisterButton");
        Assert.Equal("Please enter a nickname", nicknameError.text);
        Assert.True(nicknameError.enabled);
        Assert.False(regionError.enabled);
        Do("type NicknameInput Alice", "click RegisterButton", "wait 0.5");
        Assert.Equal("Alice is used by another player.", nicknameError.text);
        Assert.True(nicknameError.enabled);
        Assert.True(Shown("RegisterPanel"));
        // The rejected registration leaves the panel open and adds no second entry.
        Assert.Single(Leaderboard());
    }

    [Fact]
    public void VersionStampResetsAnOldBestOnce()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        // A progress file without a version stamp: the best is reset to 0 but the death count is
        // kept.
        File.WriteAllText(ProgressFile, "{\"highScore\":50,\"numDeaths\":4}");
        Start();
        Assert.Equal(0, Game.progress.highScore);
        Assert.Equal(4, Game.progress.numDeaths);
        Assert.Equal("1.2.0", SaveLoad.LoadGameProgress().appVersion);
        Do("press 540 700", "release", "wait 3", "click PauseButton", "click QuitButton");
        long best = Game.progress.highScore;
        Start();
        // The stamp written on the first start stops a second reset, so the best earned afterwards
        // survives.
        Assert.Equal(best, Game.progress.highScore);
    }

    [Fact]
    public void FailedSignInShowsTheErrorForSixSecondsFromTheLastError()
    {
        Start();
        Do("click LeaderboardButton");
        Assert.True(Shown("ErrorToast"));
        Assert.False(Shown("RegisterPanel") || Shown("LeaderboardPanel"));
        Do("wait 4", "click LeaderboardButton", "wait 4");
        Assert.True(Shown("ErrorToast"));
        // The toast still shows 4 seconds after the second failed click and is gone 6.1 seconds
        // after it; timed from the first click it would have gone at 6 seconds.
        Do("wait 2.1");
        Assert.False(Shown("ErrorToast"));
    }

    [Fact]
    public void StrokeEndsOnNoDrawAreaOrExistingLine()
    {
        Start();
        Do("press 540 100", "release");
        // The player is made static after the first tap so the later strokes are not cut short by
        // the fall.
        Body.bodyType = RigidbodyType2D.Static;
        Do("wait 0.3");
        Do("press 300 1000", "drag 800 1000", "release");
        // This vertical stroke crosses y 1000, where the previous horizontal line lies.
        Do("press 540 1100", "drag 540 1050", "drag 540 1000", "drag 540 950", "release");
        Do("press 540 1300", "drag 540 1500", "drag 540 1800", "drag 540 1850", "release");
        // Each of the four lines ends with two positions.
        Assert.Equal(new[] { 2, 2, 2, 2 }, Lines().Select(l => l.lineRenderer.positionCount));
    }

    [Fact]
    public void LinesWaitWhilePausedAndVanishOnDeath()
    {
        Start();
        Do("press 540 100", "drag 600 100", "release", "click PauseButton", "wait 3");
        // Three paused seconds exceed the two-second life, yet the line is kept.
        Assert.Single(Lines());
        Do("click ResumeButton", "press 540 300", "drag 600 300", "click PauseButton", "click QuitButton");
        // Quitting with a stroke still open removes every line.
        Assert.Empty(Lines());
    }

    [Fact]
    public void FocusAndBackgroundPauseButNotAfterDeath()
    {
        Start();
        Do("press 540 100", "drag 600 100", "focus off");
        Assert.True(Shown("PausePanel"));
        Assert.True(Get<LineCreator>("LineCreator").activeLine == null);
        Do("click ResumeButton", "background on");
        Assert.True(Shown("PausePanel"));
        // After quitting, the player is dead: neither the pause button nor losing focus brings up
        // the pause panel.
        Do("click QuitButton", "click PauseButton", "focus off");
        Assert.False(Shown("PausePanel"));
    }
}
