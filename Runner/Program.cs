// The start: does the Unity player's part. It creates the first scene's MainSpawner object, steps frames and turns
// typed commands into engine input (touches, clicks, keys, pause). It does none of the game's work itself.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Main reads a script from standard input, one command per line, and exits with 0 once input ends
/// or a quit is seen; every engine frame is stepped from here.
/// </summary>
public static class Program
{
    /// <summary>
    /// Each stepped frame advances the engine by this fixed time, and "wait" turns seconds into
    /// frames with it, rounding up, so any fraction of a frame costs a whole frame.
    /// </summary>
    const float FrameTime = 1f / 30f;

    public static int Main(string[] args)
    {
        RuntimePlatform platform = RuntimePlatform.Android;
        string data = Path.Combine(Directory.GetCurrentDirectory(), "PlayerData");
        // A flag needs a following value, so a flag given as the last argument is ignored; unknown
        // arguments are skipped. Enum.Parse matches case-sensitively, and a bad platform name
        // throws outside the command loop's catch.
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--platform")
            {
                platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[++i]);
            }
            else if (args[i] == "--data")
            {
                data = Path.GetFullPath(args[++i]);
            }
        }
        // The data folder is created before it becomes the persistent data path, so code that
        // writes there finds it.
        Directory.CreateDirectory(data);
        Application.SetPlatform(platform);
        Application.SetPersistentDataPath(data);

        new GameObject("MainSpawner").AddComponent<MainSpawner>();
        // One frame runs before any command is read, so the spawner gets its first update first.
        Frames(1);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // The line splits into at most two parts, the command and the rest, so "drop a b"
            // gives "drop" and "a b". A first word starting with # marks a comment line.
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            string arg = words.Length > 1 ? words[1].Trim() : "";
            // Each command is echoed with "> " and each error with "! ", so the transcript shows
            // which output belongs to which command.
            Console.WriteLine("> " + line.Trim());
            try
            {
                // The loop stops only when Run returns false, which only quit does, or when the
                // engine has asked to quit. A bad argument, such as "frames x", throws; the
                // exception is printed and reading goes on.
                if (!Run(words[0], arg) || Application.QuitRequested)
                {
                    break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e);
            }
        }
        return 0;
    }

    static bool Run(string command, string arg)
    {
        switch (command)
        {
            case "frames":
                // An empty or non-numeric count throws here and is reported by Main; zero or a
                // negative count steps nothing.
                Frames(int.Parse(arg));
                break;
            case "wait":
                Frames((int)Math.Ceiling(float.Parse(arg, CultureInfo.InvariantCulture) / FrameTime));
                break;
            case "click":
                GameObject target = Find(arg);
                if (target == null)
                {
                    Console.WriteLine("! no active object " + arg);
                    break;
                }
                UICamera.SimulateClick(target);
                Frames(1);
                break;
            case "drop":
                string[] pair = arg.Split(' ');
                // A single name leaves pair with one element, and pair[1] throws. A frame is
                // stepped even when the drop fails.
                if (Find(pair[0]) == null || Find(pair[1]) == null || !UICamera.SimulateDrop(Find(pair[0]), Find(pair[1])))
                {
                    Console.WriteLine("! no active object " + arg);
                }
                Frames(1);
                break;
            case "swipe":
                Swipe(arg);
                break;
            case "tap":
                // With no movement and no hold, a tap is three frames: touch began, touch ended,
                // no touches.
                Touch(new Vector2(Screen.width / 2f, Screen.height / 2f), new Vector2[0], 0f);
                break;
            case "hold":
                Touch(new Vector2(Screen.width / 2f, Screen.height / 2f), new Vector2[0],
                    float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "mouse":
                string[] xy = arg.Split(' ');
                Vector3 at = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0f);
                // The button is held for one frame and released on the next, so a click takes two
                // frames.
                Input.SetMouse(at, true);
                Frames(1);
                Input.SetMouse(at, false);
                Frames(1);
                break;
            case "drag":
                string[] d = arg.Split(' ');
                // The drag stays at height y0; only x moves. With x0 = 0 and x1 = 80, k from 0 to
                // 8 gives nine pressed frames at x = 0, 10, ..., 80, then a release frame at 80.
                float x0 = float.Parse(d[0], CultureInfo.InvariantCulture), y0 = float.Parse(d[1], CultureInfo.InvariantCulture);
                float x1 = float.Parse(d[2], CultureInfo.InvariantCulture);
                for (int k = 0; k <= 8; k++)
                {
                    Input.SetMouse(new Vector3(x0 + (x1 - x0) * k / 8f, y0, 0f), true);
                    Frames(1);
                }
                Input.SetMouse(new Vector3(x1, y0, 0f), false);
                Frames(1);
                break;
            case "key":
                // The key name is matched ignoring case, so "escape" and "Escape" are the same
                // key.
                Input.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                Frames(1);
                break;
            case "screen":
                Console.Write(UIScreenPrinter.Print());
                AJavaTools.UI.Alert alert = AJavaTools.UI.PendingAlert;
                if (alert != null)
                {
                    Console.WriteLine("alert \"{0}\" \"{1}\" [{2}|{3}|{4}]", alert.Title, alert.Message, alert.Positive, alert.Negative, alert.Neutral);
                }
                break;
            case "alert":
                // a button of the pending native alert: yes, no or neutral (AndroidUtils.ButtonCodes)
                AndroidUtils.ButtonCodes button = arg == "yes" ? AndroidUtils.ButtonCodes.BUTTON_POSITIVE
                    : arg == "no" ? AndroidUtils.ButtonCodes.BUTTON_NEGATIVE : AndroidUtils.ButtonCodes.BUTTON_NEUTRAL;
                // Any argument other than yes or no, including none, answers with the neutral
                // button.
                AJavaTools.UI.AnswerAlert((int)button);
                Frames(1);
                break;
            case "pause":
                Application.SimulatePause(true);
                Frames(1);
                break;
            case "resume":
                Application.SimulatePause(false);
                Frames(1);
                break;
            case "quit":
                // Returning false is what ends Main's loop; commands after quit are never read.
                Application.SimulateQuit();
                return false;
            default:
                // An unknown command is reported, and the script goes on.
                Console.WriteLine("! unknown command " + command);
                break;
        }
        return true;
    }

    // NAME or PATH is GameObject.Find's; NAME#N is the Nth active object (from 1) whose name or path ends with NAME.
    static GameObject Find(string arg)
    {
        // The last # splits, so "a#b#2" looks for the second match of "a#b".
        int hash = arg.LastIndexOf('#');
        if (hash < 0)
        {
            return GameObject.Find(arg);
        }
        string name = arg.Substring(0, hash);
        // The part after # must be an integer, or int.Parse throws. With #0 or a negative number
        // the count never reaches zero, and the result is null.
        int count = int.Parse(arg.Substring(hash + 1));
        foreach (GameObject go in (GameObject[])UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
        {
            string path = go.name;
            // The full path from the root is built so a name can match a whole path or its tail
            // after any slash.
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                path = t.name + "/" + path;
            }
            // Only active matches count down, so #1 is the first match in the order
            // FindObjectsOfType returns.
            if (go.activeInHierarchy && (path == name || path.EndsWith("/" + name)) && --count == 0)
            {
                return go;
            }
        }
        return null;
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Every frame gets the same delta, so runs are repeatable whatever the real elapsed
            // time.
            EngineLoop.Step(FrameTime);
        }
    }

    // A swipe of a third of the screen's height in a compass direction (up, upright, right, ... or ne, e, ...), or one
    // stroke through several directions in turn ("up,down" for a combo pattern).
    static void Swipe(string directions)
    {
        // Each leg is a unit direction times a third of the height. On a 480-pixel-high screen,
        // "up,right" gives legs (0,160) and (160,0), drawn one after the other by a single finger.
        Vector2[] legs = Array.ConvertAll(directions.Split(','), d => Direction(d.Trim()) * (Screen.height / 3f));
        Touch(new Vector2(Screen.width / 2f, Screen.height / 2f), legs, 0f);
    }

    static Vector2 Direction(string direction)
    {
        Vector2 delta = Vector2.zero;
        // Dropping hyphens lets "up-right" read like "upright".
        string d = direction.ToLowerInvariant().Replace("-", "");
        if (d.Contains("up") || d.StartsWith("n")) delta.y += 1f;
        if (d.Contains("down") || d.StartsWith("s")) delta.y -= 1f;
        // The checks add up: "ne" starts with n and ends with e, so it gives (1,1). "e" gives
        // (1,0). A word that matches nothing gives zero, and Touch skips it.
        if (d.Contains("right") || d.EndsWith("e")) delta.x += 1f;
        if (d.Contains("left") || d.EndsWith("w")) delta.x -= 1f;
        // Normalising keeps diagonals the same length as straight legs: (1,1) becomes about
        // (0.707, 0.707).
        return delta.normalized;
    }

    // One finger: down at start, moved by each delta over four frames, held for the given seconds, then lifted.
    static void Touch(Vector2 start, Vector2[] deltas, float hold)
    {
        // Finger id 0 is used throughout, so the whole gesture reads as one continuous touch.
        Input.SetTouches(new Touch(0, start, Vector2.zero, TouchPhase.Began));
        Frames(1);
        const int steps = 4;
        Vector2 position = start;
        foreach (Vector2 delta in deltas)
        {
            // A zero leg is skipped without using a frame.
            for (int i = 0; i < steps && delta != Vector2.zero; i++)
            {
                // A 160-pixel leg moves 40 pixels per frame over four frames, and each Moved touch
                // reports that 40-pixel step as its delta.
                Vector2 step = delta / steps;
                position += step;
                Input.SetTouches(new Touch(0, position, step, TouchPhase.Moved));
                Frames(1);
            }
        }
        // A hold of h seconds gives about h × 30 stationary frames; the float sum can add one
        // more. A hold of 0 gives none.
        for (float t = 0f; t < hold; t += FrameTime)
        {
            Input.SetTouches(new Touch(0, position, Vector2.zero, TouchPhase.Stationary));
            Frames(1);
        }
        Input.SetTouches(new Touch(0, position, Vector2.zero, TouchPhase.Ended));
        Frames(1);
        // After the Ended frame, one frame with no touches follows, so the lift is seen before the
        // finger disappears.
        Input.SetTouches();
        Frames(1);
    }
}
