/*
 * Base for the test classes: the constructor points the console, account, database URL and data
 * folder at per-test places through environment variables, and Start then builds a Play over the
 * captured output, so these variables must be set before each Start they should affect. Do sends
 * commands to that Play, and the helpers read the live scene by object name, so they only work
 * after Start. Dispose restores the console, unloads the engine and deletes the temporary tree.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays its own scenes, built by the start's code, with its own data folders and its
/// own database file; the console (logs and `show`) is caught in output.
/// </summary>
public abstract class GameTest : System.IDisposable
{
    /// <summary>
    /// A new uniquely named folder for each test instance; the data folders and the database file
    /// all live under it, and Dispose deletes it with its contents.
    /// </summary>
    readonly string root = Directory.CreateTempSubdirectory("game-test").FullName;
    readonly TextWriter console = System.Console.Out;
    protected readonly StringWriter output = new StringWriter();
    /// <summary>
    /// Null until Start, so Do called before Start throws a NullReferenceException.
    /// </summary>
    Play play;

    protected GameTest()
    {
        System.Console.SetOut(output);
        Account(null);
        // The database file is not created here; a test can check that nothing was written by
        // testing whether it exists.
        System.Environment.SetEnvironmentVariable("FIREBASE_DATABASE_URL", "file://" + Database);
        Folder("device");
    }

    public void Dispose()
    {
        System.Console.SetOut(console);
        Engine.Unload();
        Directory.Delete(root, true);
    }

    protected string Database { get { return Path.Combine(root, "database.json"); } }
    protected string ProgressFile { get { return Path.Combine(Application.persistentDataPath, "gameProgress.json"); } }
    protected static GameManager Game { get { return GameManager.Instance; } }
    protected static Rigidbody2D Body { get { return GameObject.Find("Player").GetComponent<Rigidbody2D>(); } }

    /// <summary>The persistent data folder of the next start.</summary>
    protected void Folder(string name)
    {
        System.Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(root, name));
    }

    protected static void Account(string facebookUser)
    {
        System.Environment.SetEnvironmentVariable("FACEBOOK_USER", facebookUser);
    }

    /// <summary>
    /// Each call makes a fresh Play over the same output writer, so captured text, and with it Ads,
    /// builds up across starts within one test.
    /// </summary>
    protected void Start()
    {
        play = new Play(output);
        play.Start();
    }

    protected void Do(params string[] commands)
    {
        foreach (string command in commands) play.Execute(command);
    }

    protected void Register(string nickname, string region)
    {
        Do("click LeaderboardButton", "type NicknameInput " + nickname, "choose RegionDropdown " + region, "click RegisterButton", "wait 0.5");
    }

    protected static bool Shown(string name) { return Play.IsShown(GameObject.Find(name)); }
    protected static T Get<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }
    protected static string TextOf(string name) { return Get<Text>(name).text; }
    protected static Line[] Lines() { return Object.FindObjectsOfType<Line>(); }

    /// <summary>
    /// Each child of List is one row, and its Text components in child order are the cells, as
    /// rank, name, region and score in the leaderboard tests.
    /// </summary>
    protected static string[][] Rows()
    {
        return GameObject.Find("List").transform.Cast<Transform>()
            .Select(cell => cell.gameObject.GetComponentsInChildren<Text>().Select(t => t.text).ToArray()).ToArray();
    }

    protected JsonObject Leaderboard()
    {
        return (JsonObject)JsonNode.Parse(File.ReadAllText(Database))["leaderboard"];
    }

    protected int Ads()
    {
        // Split gives one more piece than there are matches: two requests give three pieces, so 2.
        return output.ToString().Split("interstitial requested").Length - 1;
    }
}
