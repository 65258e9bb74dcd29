// The start: registers the scenes, loads TitleScene, then reads one command a line from standard input
// and runs frames, as the engine would for a player.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Each command is split on spaces, so no argument, a path included, may contain a space.
    /// </summary>
    const string Help = "commands: click PATH [N] | key NAME | joystick X Y | mouse down|drag|up X Y | touch began|moved|ended X Y | wait SECONDS | pause | resume | show";

    public static void Main()
    {
        Engine.Reset();
        Engine.PrefsPath = Path.Combine(AppContext.BaseDirectory, "prefs.txt");
        Scenes.Register();
        SceneManager.LoadScene(0);
        Engine.Frame();
        Engine.Frame();
        Console.WriteLine(Help);
        string line;
        // The loop ends at the end of standard input or once Engine.Quitting turns true.
        while (!Engine.Quitting && (line = Console.ReadLine()) != null)
        {
            // Any failure in a command, such as a missing argument (index out of range), a bad
            // number or an unknown key name, is printed as an error and the next line is read.
            try { Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same under every locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Run(string[] args)
    {
        if (args.Length == 0) return;
        switch (args[0])
        {
            case "click":
                // With N, this picks the Nth active object at that path, counting from 1: "click
                // Menu/BtnStart 2" takes the second. N of 0 or past the count gives null. Without
                // N, Find returns whatever Transform.Find returns first, active or not.
                GameObject target = args.Length > 2 ? Active(args[1]).ElementAtOrDefault(int.Parse(args[2]) - 1) : Find(args[1]);
                if (target == null || !target.activeInHierarchy) { Console.WriteLine("no active object " + args[1]); return; }
                // A toggle is always set on, never flipped. An object with neither a Toggle nor a
                // Button throws, and Main reports it.
                if (target.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = true;
                else target.GetComponent<Button>().onClick.Invoke();
                break;
            case "key": Engine.Keys.Add(Enum.Parse<KeyCode>(args[1])); break;
            case "joystick": UnityEngine.Object.FindObjectOfType<MMTouchJoystick>().JoystickValue.Invoke(new Vector2(F(args[1]), F(args[2]))); break;
            case "mouse":
                // "down" and "drag" both hold the button; only "up" releases it.
                Engine.IsMobile = false;
                Engine.MousePosition = new Vector3(F(args[2]), F(args[3]));
                Engine.MouseDown = args[1] != "up";
                break;
            case "touch":
                Engine.IsMobile = true;
                // Any word other than "began" or "moved" counts as ended.
                var phase = args[1] == "began" ? TouchPhase.Began : args[1] == "moved" ? TouchPhase.Moved : TouchPhase.Ended;
                Engine.Touches.Add(new Touch { fingerId = 0, phase = phase, position = new Vector2(F(args[2]), F(args[3])) });
                break;
            // These return before the frame at the end: wait runs its own time, and show only
            // prints.
            case "wait": Engine.Run(F(args[1])); return;
            case "pause": Engine.Pause(true); return;
            case "resume": Engine.Pause(false); return;
            case "show": foreach (var root in Engine.Roots) Show(root, ""); return;
            default: Console.WriteLine(Help); return;
        }
        // Each input command is followed by one frame, so the game sees the input.
        Engine.Frame();
    }

    /// <summary>An object by its path, the first part naming a root.</summary>
    public static GameObject Find(string path)
    {
        // A count of 2 keeps the rest whole: "StartView/Menu/BtnStart" gives the root "StartView"
        // and "Menu/BtnStart", which Transform.Find walks level by level.
        string[] parts = path.Split('/', 2);
        GameObject root = Engine.Roots.FirstOrDefault(r => r.name == parts[0]);
        if (root == null || parts.Length == 1) return root;
        return root.transform.Find(parts[1])?.gameObject;
    }

    /// <summary>The active objects at a path: it and its siblings that share its last name.</summary>
    static IEnumerable<GameObject> Active(string path)
    {
        int cut = path.LastIndexOf('/');
        // Without a slash the candidates are the roots. A parent path that finds nothing gives no
        // candidates.
        IEnumerable<GameObject> siblings = cut < 0 ? Engine.Roots : Children(Find(path.Substring(0, cut)));
        return siblings.Where(go => go.name == path.Substring(cut + 1) && go.activeInHierarchy);
    }

    /// <summary>
    /// GetComponentsInChildren(true) returns inactive objects and all descendants, so the parent
    /// filter keeps only direct children.
    /// </summary>
    static IEnumerable<GameObject> Children(GameObject go) =>
        go == null ? Enumerable.Empty<GameObject>() : go.GetComponentsInChildren<Transform>(true).Where(t => t.parent == go.transform).Select(t => t.gameObject);

    static void Show(GameObject go, string parent)
    {
        // An inactive object hides its whole subtree from the listing.
        if (!go.activeInHierarchy) return;
        string path = parent + go.name;
        string text = go.GetComponent<TMP_Text>()?.text;
        // Each line shows the path and world position, then any non-empty text in quotes, then "
        // on" for a toggle that is on.
        Console.WriteLine(path + " " + go.transform.position + (string.IsNullOrEmpty(text) ? "" : " \"" + text + "\"") + (go.GetComponent<Toggle>()?.isOn == true ? " on" : ""));
        foreach (var child in Children(go)) Show(child, path + "/");
    }
}
