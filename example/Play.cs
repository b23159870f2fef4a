/*
 * Plays the scene built by GameScene from text commands. Start loads the scene and runs one
 * 0.02-second frame; Execute splits each line into words, turns a command into engine calls such
 * as pointer input, frames, button clicks, application messages or screen changes, and advances
 * one frame after pointer and click input. Shown finds a visible component by name for click, type
 * and choose, and Show prints what a player would see. The last pointer position persists between
 * commands, so release acts where the last press or drag was.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the scene from typed commands, one per line: the player's pointer, clicks, typing and
/// choices, the application's focus and pause, the screen, and `show` for what a player would see.
/// </summary>
public sealed class Play
{
    /// <summary>The fixed frame step, in seconds of game time.</summary>
    public const float Step = 0.02f;

    readonly TextWriter output;
    /// <summary>
    /// The last press or drag position, reused by release.
    /// </summary>
    Vector2 pointer;

    public Play(TextWriter output)
    {
        this.output = output;
    }

    /// <summary>Loads the scene and runs its first frame, where the scripts Start.</summary>
    public void Start()
    {
        Engine.Load(GameScene.Build);
        Engine.Frame(Step);
    }

    /// <summary>Runs one command; false once the game has quit.</summary>
    public bool Execute(string line)
    {
        // Empty entries are dropped, so repeated spaces are harmless; "type NicknameInput red
        // fox" leaves rest as "red fox".
        string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        string rest = string.Join(" ", words.Skip(2));
        try
        {
            switch (words[0])
            {
                case "wait":
                    // The half-step margin keeps rounding in the summed steps from adding a frame:
                    // wait 0.1 loops while waited < 0.09, at 0, 0.02, 0.04, 0.06 and 0.08, so five
                    // frames.
                    for (float waited = 0; waited < Number(words[1]) - Step / 2; waited += Step) Engine.Frame(Step);
                    break;
                case "press":
                case "drag":
                    // Press and drag do the same: the pointer goes down at the new point and one
                    // frame runs.
                    pointer = new Vector2(Number(words[1]), Number(words[2]));
                    Engine.Pointer(true, pointer);
                    Engine.Frame(Step);
                    break;
                case "release":
                    Engine.Pointer(false, pointer);
                    Engine.Frame(Step);
                    break;
                case "click":
                    Button button = Shown<Button>(words[1], "button");
                    if (button == null) break;
                    // The button must be shown; its click runs through Engine.Run, then one frame
                    // lets scripts react.
                    Engine.Run(button.onClick.Invoke);
                    Engine.Frame(Step);
                    break;
                case "type":
                    Text input = Shown<Text>(words[1], "input");
                    // Typing sets the text at once and runs no frame.
                    if (input != null) input.text = rest;
                    break;
                case "choose":
                    Dropdown dropdown = Shown<Dropdown>(words[1], "dropdown");
                    if (dropdown == null) break;
                    // The option must match the rest of the line exactly; choosing runs no frame
                    // either.
                    int option = dropdown.options.FindIndex(o => o.text == rest);
                    if (option < 0) output.WriteLine("no option " + rest + " in " + words[1]);
                    else dropdown.value = option;
                    break;
                case "focus":
                    // Only the word "on" sends true; any other word sends false.
                    Engine.SendMessage("OnApplicationFocus", words[1] == "on");
                    break;
                case "background":
                    Engine.SendMessage("OnApplicationPause", words[1] == "on");
                    break;
                case "screen":
                    // The words are width, height, then the safe area's x, y, width and height.
                    Screen.width = (int)Number(words[1]);
                    Screen.height = (int)Number(words[2]);
                    Screen.safeArea = new Rect(Number(words[3]), Number(words[4]), Number(words[5]), Number(words[6]));
                    break;
                case "show":
                    Show();
                    break;
                case "quit":
                    // Returning false makes Program stop reading input.
                    Engine.SendMessage("OnApplicationQuit");
                    return false;
                default:
                    output.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
        catch (System.Exception e) when (e is System.FormatException || e is System.IndexOutOfRangeException)
        {
            // A missing word or a non-number ends here, as in "press 1" with no y; other
            // exceptions pass on.
            output.WriteLine("cannot read: " + line);
        }
        return true;
    }

    static float Number(string word)
    {
        // Invariant culture reads "0.5" the same on every system locale.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    /// <summary>Active, and not inside a panel whose Animator is closed.</summary>
    public static bool IsShown(GameObject target)
    {
        // The walk starts at the object itself, so a panel's own closed Animator hides it as well
        // as everything inside it.
        if (target == null || !target.activeInHierarchy) return false;
        for (Transform t = target.transform; t != null; t = t.parent)
        {
            Animator animator = t.GetComponent<Animator>();
            if (animator != null && !animator.GetBool("open")) return false;
        }
        return true;
    }

    T Shown<T>(string name, string kind) where T : Component
    {
        // When several shown components share the name, the first one found is used.
        T found = Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name && IsShown(c.gameObject));
        if (found == null) output.WriteLine("no shown " + kind + " named " + name);
        return found;
    }

    void Show()
    {
        output.WriteLine("panels: " + string.Join(", ", GameScene.Panels.Where(name => IsShown(GameObject.Find(name)))));
        output.WriteLine("buttons: " + string.Join(", ", Object.FindObjectsOfType<Button>().Where(b => IsShown(b.gameObject)).Select(b => b.name)));
        foreach (Text text in Object.FindObjectsOfType<Text>())
        {
            // Texts inside a row's Contents are left to the row lines below.
            if (text.enabled && IsShown(text.gameObject) && text.transform.parent.name != "Contents") output.WriteLine(text.name + ": " + text.text);
        }
        // Only the List's direct children, the rows, are printed, each as rank | nickname |
        // country | score.
        foreach (Transform cell in GameObject.Find("List").transform)
        {
            IEnumerable<string> texts = cell.gameObject.GetComponentsInChildren<Text>().Select(t => t.text);
            if (IsShown(cell.gameObject)) output.WriteLine("row: " + string.Join(" | ", texts) + (cell.name == "SelfCell" ? " (you)" : ""));
        }
        foreach (Line line in Object.FindObjectsOfType<Line>())
        {
            LineRenderer points = line.lineRenderer;
            // Lines with no points are skipped; endpoints print as 2D positions.
            if (points.positionCount > 0) output.WriteLine("line: " + points.positionCount + " points from " + (Vector2)points.GetPosition(0) + " to " + (Vector2)points.GetPosition(points.positionCount - 1));
        }
        output.WriteLine("obstacles: " + string.Join(" ", Object.FindObjectsOfType<Transform>().Where(t => t.name == "Obstacle").Select(t => (Vector2)t.position)));
        Rigidbody2D body = GameObject.Find("Player").GetComponent<Rigidbody2D>();
        output.WriteLine("player: at " + (Vector2)body.transform.position + ", velocity " + body.velocity + ", " + body.bodyType);
        output.WriteLine("camera: at " + (Vector2)Camera.main.transform.position);
    }
}
