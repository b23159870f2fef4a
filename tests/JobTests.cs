/*
 * Plays each job through the command strings of GameTest and checks the scene, the progress file
 * and the database file afterwards. Every test calls Start before any command, and tests that need
 * several starts rewrite the progress file or switch account and data folder in between. Timings
 * come from "wait" commands, so most assertions bracket a moment from both sides, one wait before
 * and one after.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each job of shared/JOBS.md, in its order.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void FirstPressHidesTutorialAndDropsThePlayer()
    {
        Start();
        Assert.True(Shown("WizardPanel") && Shown("HintPanel"));
        // A press and release with no drag; the wait lets physics run so the player has moved
        // below y 0.
        Do("press 540 700", "release", "wait 0.1");
        Assert.False(Shown("WizardPanel") || Shown("HintPanel"));
        Assert.True(Game.game.hasPlayerStarted);
        Assert.Equal(RigidbodyType2D.Dynamic, Body.bodyType);
        Assert.True(Body.transform.position.y < 0);
    }

    [Fact]
    public void StrokeBecomesLineThatLastsTwoSeconds()
    {
        Start();
        // Four points go in, the press and three drags, yet three positions are expected, so one
        // is left out; the only two close together are 600,650 and 612,650, twelve apart.
        Do("press 540 700", "drag 600 650", "drag 612 650", "drag 700 600", "release");
        Line line = Lines().Single();
        Assert.Equal(3, line.lineRenderer.positionCount);
        Assert.Equal(3, line.edgeCol.points.Length);
        // The collider and the renderer must hold the same points, so what is drawn is what the
        // player hits.
        Assert.Equal(line.edgeCol.points[2], (Vector2)line.lineRenderer.GetPosition(2));
        // Present at 1.9 seconds and gone by 2.1 brackets the two-second life from both sides.
        Do("wait 1.9");
        Assert.Single(Lines());
        Do("wait 0.2");
        Assert.Empty(Lines());
    }

    [Fact]
    public void CameraFollowsThePlayerDown()
    {
        Start();
        Do("press 540 700", "release", "wait 2");
        Vector3 camera = Camera.main.transform.position, player = Body.transform.position;
        Assert.True(player.y < -15);
        Assert.Equal(0, camera.x);
        Assert.Equal(-10, camera.z);
        // The camera is expected two units above the player, within half a unit of lag, with x and
        // z fixed.
        Assert.InRange(camera.y - (player.y - 2), -0.5f, 0.5f);
    }

    [Fact]
    public void ObstaclesArePlacedBelowTheViewAndReused()
    {
        Start();
        Do("press 540 700", "release", "wait 8");
        Vector3 camera = Camera.main.transform.position;
        Transform[] obstacles = Object.FindObjectsOfType<Transform>().Where(t => t.name == "Obstacle").ToArray();
        Assert.InRange(obstacles.Length, 2, 10);
        // Both bounds are checked on every obstacle still in the scene after eight seconds of
        // falling, not only on new ones.
        Assert.All(obstacles, o => Assert.InRange(o.position.x, -2.82f, 2.82f));
        Assert.All(obstacles, o => Assert.InRange(o.position.y, camera.y - 8.01f, camera.y + 5));
        // More obstacles passed than the pool holds: reused ones got their triggers back.
        Assert.True(Game.game.score > 10);
    }

    [Fact]
    public void PassingAnObstacleScoresOnce()
    {
        Start();
        Do("press 540 700", "release", "wait 3");
        Assert.True(Game.game.score > 0);
        Assert.Equal(Game.game.score.ToString(), TextOf("ScoreText"));
        float y = Body.transform.position.y;
        foreach (Transform obstacle in Object.FindObjectsOfType<Transform>().Where(t => t.name == "Obstacle"))
        {
            bool triggerActive = obstacle.GetChild(0).gameObject.activeSelf;
            // Child 0 is the trigger: obstacles more than half a unit above the player have had it
            // switched off and ones further below still have it on; those within the half-unit
            // band are not checked.
            if (obstacle.position.y > y + 0.5f) Assert.False(triggerActive);
            if (obstacle.position.y < y - 0.5f) Assert.True(triggerActive);
        }
    }

    [Fact]
    public void HorizontalSpeedIsHeldWithin50()
    {
        Start();
        Do("press 540 700", "release");
        // The velocity is set directly on the body, and one short wait must clamp x to exactly 50
        // either way while y is left to physics.
        Body.velocity = new Vector2(80, -1);
        Do("wait 0.02");
        Assert.Equal(50, Body.velocity.x);
        Body.velocity = new Vector2(-80, -1);
        Do("wait 0.02");
        Assert.Equal(-50, Body.velocity.x);
    }

    [Fact]
    public void ClockRunsOutAndThePlayerDies()
    {
        Start();
        Assert.Equal("01:00", TextOf("TimerText"));
        Do("press 540 700", "release", "wait 30.5");
        // The clock starts at 01:00 and shows 00:29 after 30.5 seconds, that is 29.5 seconds left
        // shown rounded down.
        Assert.Equal("00:29", TextOf("TimerText"));
        while (!Game.game.isPlayerDead) Do("wait 0.02");
        long score = Game.game.score;
        Assert.Equal(RigidbodyType2D.Static, Body.bodyType);
        Assert.Equal("Dead", Body.GetComponent<SpriteRenderer>().material.name);
        Assert.True(Shown("Lightning"));
        // Dying to the clock requests one interstitial here, while the quit test below expects
        // none on a first death.
        Assert.Equal(1, Ads());
        Do("wait 0.2");
        Assert.False(Shown("Lightning") || Shown("GameOverPanel"));
        Do("wait 0.4");
        Assert.True(Shown("GameOverPanel"));
        // Six tenths of a second after death the shown score is still counting up, strictly
        // between 1 and the final score; 1.5 seconds later it has reached it.
        Assert.InRange(long.Parse(TextOf("ScoreNum")), 1, score - 1);
        Do("wait 1.5");
        Assert.Equal(score.ToString(), TextOf("ScoreNum"));
        Assert.Equal(score.ToString(), TextOf("HighScoreNum"));
        GameProgress saved = SaveLoad.LoadGameProgress();
        Assert.Equal(score, saved.highScore);
        Assert.Equal(1, saved.numDeaths);
    }

    [Fact]
    public void PauseFreezesThePlayerAndResumeGivesItsVelocityBack()
    {
        Start();
        // The second press and drag leave a stroke open when Pause is clicked, which is why the
        // active line must be null afterwards.
        Do("press 540 700", "release", "wait 1", "press 540 700", "drag 600 650");
        Vector2 velocity = Body.velocity;
        Do("click PauseButton");
        Assert.True(Shown("PausePanel"));
        Assert.Equal(RigidbodyType2D.Static, Body.bodyType);
        Assert.Equal(0, Body.velocity.y);
        Assert.True(Get<LineCreator>("LineCreator").activeLine == null);
        string clock = TextOf("TimerText");
        Do("release", "wait 2");
        // The clock must not move during the two seconds spent paused.
        Assert.Equal(clock, TextOf("TimerText"));
        Do("click ResumeButton");
        Assert.False(Shown("PausePanel"));
        Assert.Equal(RigidbodyType2D.Dynamic, Body.bodyType);
        // The expected value is the saved velocity less one Play.Step of 9.81 gravity, so resume
        // must give back the kept velocity and then exactly one step runs before the check.
        Assert.Equal(velocity.y - 9.81f * Play.Step, Body.velocity.y, 3);
    }

    [Fact]
    public void RestartResetsTheRoundAndQuitEndsIt()
    {
        Start();
        Do("press 540 700", "release", "wait 1", "click PauseButton", "click QuitButton");
        Assert.True(Game.game.isPlayerDead);
        // Quitting counts as a death, but neither the pause panel nor the lightning is left
        // showing.
        Assert.False(Shown("PausePanel") || Shown("Lightning"));
        Do("wait 0.5");
        Assert.True(Shown("GameOverPanel"));
        Assert.Equal(1, Game.progress.numDeaths);
        Assert.Equal(0, Ads());

        Do("click RestartButton");
        Assert.False(Shown("GameOverPanel"));
        Assert.False(Game.game.isPlayerDead || Game.game.hasPlayerStarted);
        Assert.Equal(0, Game.game.score);
        Assert.Equal("0", TextOf("ScoreText"));
        Assert.Equal("01:00", TextOf("TimerText"));
        Assert.Equal(0, Body.transform.position.y);
        Assert.Equal(RigidbodyType2D.Static, Body.bodyType);
        Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "Obstacle");
        Do("press 540 700", "release", "wait 0.9");
        // After restart the clock runs again from 01:00: 0.9 seconds in, 59.1 seconds left shows
        // as 00:59.
        Assert.Equal("00:59", TextOf("TimerText"));
    }

    [Fact]
    public void ProgressIsKeptBetweenStarts()
    {
        Start();
        // The first start already writes the version stamp into a new progress file.
        Assert.Equal("1.2.0", SaveLoad.LoadGameProgress().appVersion);
        // "quit" ends that run; the next Start reads the best and the death count back from the
        // same folder.
        Do("press 540 700", "release", "wait 3", "click PauseButton", "click QuitButton", "quit");
        long best = Game.progress.highScore;
        Assert.True(best > 0);
        Start();
        Assert.Equal(best, Game.progress.highScore);
        Assert.Equal(1, Game.progress.numDeaths);
        GameManager first = Game;
        // A second GameManager spawned into a running scene must leave the first one as Instance
        // after a step.
        Engine.Run(() => new GameObject("GameManager", typeof(GameManager)));
        Do("wait 0.02");
        Assert.Same(first, Game);
    }

    [Fact]
    public void LeaderboardButtonOpensRegisterOrLeaderboard()
    {
        Account("alice");
        Start();
        Do("click LeaderboardButton");
        Assert.True(Shown("RegisterPanel"));
        Assert.False(Shown("LeaderboardPanel"));
        Do("click LeaderboardButton");
        // A second click closes the open register panel instead of opening another.
        Assert.False(Shown("RegisterPanel") || Shown("LeaderboardPanel"));
        Do("click LeaderboardButton", "type NicknameInput Alice", "choose RegionDropdown Sweden", "click RegisterButton", "wait 0.5");

        // Signed in at start from the kept session, then with a login on another device.
        foreach (string device in new[] { "device", "second device" })
        {
            Folder(device);
            Start();
            Do("click LeaderboardButton");
            Assert.True(Shown("LeaderboardPanel") && !Shown("RegisterPanel"));
            Assert.Equal("Alice", Game.progress.nickName);
        }
        // Time scale must be back at 1 after the panels have been opened and closed.
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void RegisteringWritesTheEntryAndOpensTheLeaderboard()
    {
        Account("alice");
        Start();
        Register("Alice", "Sweden");
        Assert.True(Shown("LeaderboardPanel"));
        Assert.False(Shown("RegisterPanel"));
        Assert.Equal("Alice", TextOf("NameText"));
        Assert.Equal("Sweden", TextOf("RegionText"));
        var entry = Leaderboard().Single();
        // The entry has exactly these three fields in this order, with score 0 since no round was
        // played; its key is the user id saved in progress.
        Assert.Equal("{\"nickname\":\"Alice\",\"country\":\"Sweden\",\"score\":0}", entry.Value.ToJsonString());
        GameProgress saved = SaveLoad.LoadGameProgress();
        Assert.Equal(entry.Key, saved.userId);
        Assert.Equal("Alice", saved.nickName);
        Assert.Equal("Sweden", saved.region);
    }

    [Fact]
    public void ListsShowTopFiftyHighestFirstGloballyAndByRegion()
    {
        // Ghost has no score field; the 120 others score 0 to 119, even indexes in Sweden and odd
        // ones in Japan.
        var players = new JsonObject { ["ghost"] = new JsonObject { ["nickname"] = "Ghost", ["country"] = "Sweden" } };
        for (int i = 0; i < 120; i++)
        {
            players["u" + i] = new JsonObject { ["nickname"] = "P" + i, ["country"] = i % 2 == 0 ? "Sweden" : "Japan", ["score"] = i };
        }
        File.WriteAllText(Database, new JsonObject { ["leaderboard"] = players }.ToJsonString());
        Directory.CreateDirectory(Application.persistentDataPath);
        // A local best of 200 tops every seeded score, so the registering player must be row 0.
        File.WriteAllText(ProgressFile, "{\"highScore\":200,\"appVersion\":\"1.2.0\"}");
        Account("alice");
        Start();
        Register("Alice", "Sweden");

        string[][] rows = Rows();
        Assert.Equal(50, rows.Length);
        Assert.Equal(new[] { "1", "Alice", "Sweden", "200" }, rows[0]);
        Assert.Equal("SelfCell", GameObject.Find("List").transform.GetChild(0).name);
        Assert.Equal(new[] { "2", "P119", "Japan", "119" }, rows[1]);
        // Ranks run 1 to 50 with no gaps, and the score column is checked to be in descending
        // order.
        Assert.Equal(Enumerable.Range(1, 50).Select(r => r.ToString()), rows.Select(r => r[0]));
        Assert.Equal(rows.Select(r => long.Parse(r[3])).OrderByDescending(s => s), rows.Select(r => long.Parse(r[3])));

        Do("click LocalTab");
        rows = Rows();
        Assert.Equal(50, rows.Length);
        Assert.All(rows, r => Assert.Equal("Sweden", r[2]));
        // The local list keeps only Sweden: Alice with 200 first, then P118, the highest even
        // index.
        Assert.Equal(new[] { "2", "P118", "Sweden", "118" }, rows[1]);
        // Ghost, with no score, appears in neither check's rows.
        Assert.DoesNotContain(rows, r => r[1] == "Ghost");
        Assert.Equal(new Color(0, 0, 0, 1), Get<Text>("LocalText").color);
        // The chosen tab's text is black and the other one gets the colour (168, 114, 0) out of
        // 255.
        Assert.Equal(new Color(168f / 255, 114f / 255, 0, 1), Get<Text>("GlobalText").color);
        // While Local is chosen GlobalBg shows and LocalBg is hidden; the Global tab inverts this.
        Assert.True(Shown("GlobalBg") && !Shown("LocalBg"));

        Do("click GlobalTab");
        Assert.Equal("P119", Rows()[1][1]);
        Assert.True(Shown("LocalBg") && !Shown("GlobalBg"));
    }

    [Fact]
    public void RegionDropdownOffersChooseRegionThenTheRegions()
    {
        Start();
        Dropdown dropdown = Get<Dropdown>("RegionDropdown");
        Assert.Equal("Choose region", dropdown.options[0].text);
        // The caption follows option 0 because the dropdown's value is set on the options being
        // filled.
        Assert.Equal("Choose region", TextOf("RegionCaption"));
        Assert.Contains(dropdown.options, o => o.text == "Zimbabwe");
    }

    [Fact]
    public void NameAndRegionComeFromProgressElsePlaceholders()
    {
        Start();
        Assert.Equal("<Nickname>", TextOf("NameText"));
        Assert.Equal("<Your Region>", TextOf("RegionText"));
        File.WriteAllText(ProgressFile, "{\"nickName\":\"Alice\",\"region\":\"Sweden\",\"appVersion\":\"1.2.0\"}");
        Start();
        Assert.Equal("Alice", TextOf("NameText"));
        Assert.Equal("Sweden", TextOf("RegionText"));
        File.WriteAllText(ProgressFile, "{\"region\":\"Sweden\",\"appVersion\":\"1.2.0\"}");
        Start();
        // A region without a nickname is not enough: both texts fall back to their placeholders.
        Assert.Equal("<Nickname>", TextOf("NameText"));
        Assert.Equal("<Your Region>", TextOf("RegionText"));
    }

    [Fact]
    public void PanelFitsTheSafeArea()
    {
        Start();
        // A 1000 by 2000 screen with a safe area at y 100, 1800 high, gives anchor y from 100 /
        // 2000 = 0.05 to 1900 / 2000 = 0.95, and x to 1000 / 1000 = 1.
        Do("screen 1000 2000 0 100 1000 1800", "wait 0.02");
        RectTransform panel = Get<RectTransform>("SafeArea");
        Assert.Equal(0.05f, panel.anchorMin.y, 4);
        Assert.Equal(0.95f, panel.anchorMax.y, 4);
        Assert.Equal(1, panel.anchorMax.x);
    }

    [Fact]
    public void ExistingFacebookSessionSignsInSilently()
    {
        Account("alice");
        Start();
        Register("Alice", "Sweden");
        JsonObject board = Leaderboard();
        // Only the stored score is changed to 42, so the best can only have come from the
        // database.
        board.Single().Value["score"] = 42;
        File.WriteAllText(Database, new JsonObject { ["leaderboard"] = board.DeepClone() }.ToJsonString());
        // With the progress file gone and no account set, nickname, region and best must all come
        // back from the database on the next start.
        File.Delete(ProgressFile);
        Account(null);
        Start();
        Assert.Equal("Alice", Game.progress.nickName);
        Assert.Equal("Sweden", Game.progress.region);
        Assert.Equal(42, Game.progress.highScore);
        Assert.Equal("Alice", TextOf("NameText"));
    }
}
