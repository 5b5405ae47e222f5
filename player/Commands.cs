/*
 * Parses one typed command, turns it into simulated input (a button click, mouse messages, a touch
 * delta or a scroll offset) or a printout of the object tree, advances the engine, and returns
 * everything written to Console during the call. Run wraps Execute in Capture, so printed output
 * and any exception both end up in the returned string. Execute reports whether it already handled
 * time itself, and Run adds exactly one frame when it did not. Tap, drag and show locate objects
 * through Find, which walks the segments produced by Named one level at a time from the scene
 * roots. Once Quitted is set, every later Run only prints a notice.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the typed commands of the start: each command, then one frame, returning what was printed
/// (the stand-in's sounds included, in order).
/// Paths are object names joined by "/" from a root; the second, third… sibling of the same name
/// is NAME#2, NAME#3… (inactive siblings count too, so numbers stay put).
/// </summary>
public class Commands
{
    /// <summary>
    /// Length of every frame that Run and swipe advance: one thirtieth of a second.
    /// </summary>
    public const float FrameTime = 1f / 30f;
    /// <summary>
    /// Longest single frame that wait may run. For example, wait 0.25 runs frames of 0.1, 0.1 and
    /// about 0.05.
    /// </summary>
    private const float MaxWaitStep = 0.1f;
    /// <summary>
    /// Parsing and printing use the invariant culture, so "0.5" reads and prints the same on any
    /// machine locale.
    /// </summary>
    private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>
    /// Only the quit command sets this, and nothing clears it, so the instance stays quit.
    /// </summary>
    public bool Quitted { get; private set; }

    public const string Help =
        "commands: tap PATH | drag PATH X Y | swipe DX DY | scroll DX | wait SECONDS | show [PATH] | quit";

    /// <summary>Executes one command line, then one frame (wait and swipe run their own frames).</summary>
    public string Run(string line)
    {
        return Capture(() =>
        {
            // This check runs inside Capture, so the notice becomes part of the returned string.
            if (Quitted)
            {
                Console.WriteLine("the game has quit");
                return;
            }
            // False means the command did not advance time, so one frame runs and its effects take
            // place. Usage errors, unknown commands, quit, wait and swipe return true and skip
            // this frame.
            if (!Execute(line.Trim()))
                Engine.Frame(FrameTime);
        });
    }

    /// <summary>Runs the action with Console.Out captured; an exception is printed with its stack.</summary>
    public static string Capture(Action action)
    {
        // Console.Out is global. The finally restores the previous writer even when the action
        // throws.
        var old = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            action();
        }
        catch (Exception e)
        {
            // The exception text is appended after whatever the action printed before it threw.
            // The exception is not rethrown, so a failing command still returns output.
            writer.WriteLine("exception: " + e);
        }
        finally
        {
            Console.SetOut(old);
        }
        return writer.ToString();
    }

    /// <summary>Returns true when the command ran its own frames (or must not run one).</summary>
    private bool Execute(string line)
    {
        // Empty entries are dropped, so repeated spaces never produce empty words. A blank line
        // gives no words and an empty command.
        var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        var command = words.Length > 0 ? words[0].ToLowerInvariant() : "";
        // The line is already trimmed, so the first space ends the command word. rest keeps the
        // original spacing after it, so tap and show receive paths that contain spaces.
        var rest = words.Length > 1 ? line.Substring(line.IndexOf(' ')).Trim() : "";
        float a, b;
        switch (command)
        {
            case "tap":
                Tap(rest);
                return false;
            case "drag":
                // The last two words are the coordinates, and the words between the command and
                // them form the path, rejoined with single spaces. For example, "drag A B 1 2"
                // drags path "A B" to (1, 2).
                if (words.Length < 4 || !Number(words[words.Length - 2], out a) || !Number(words[words.Length - 1], out b))
                    return Usage("drag PATH X Y");
                Drag(string.Join(" ", words.Skip(1).Take(words.Length - 3)), a, b);
                return false;
            case "swipe":
                if (words.Length != 3 || !Number(words[1], out a) || !Number(words[2], out b))
                    return Usage("swipe DX DY");
                // Exactly one Moved touch with this delta is visible during one frame. The finally
                // clears touches even if the frame throws, so later frames never see a stale
                // touch.
                Input.touches = new[] { new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(a, b) } };
                try
                {
                    Engine.Frame(FrameTime);
                }
                finally
                {
                    Input.touches = new Touch[0];
                }
                return true;
            case "scroll":
                if (words.Length != 2 || !Number(words[1], out a))
                    return Usage("scroll DX");
                Scroll(a);
                return false;
            case "wait":
                // Negative times are rejected. A time of zero is accepted but runs no frame.
                if (words.Length != 2 || !Number(words[1], out a) || a < 0)
                    return Usage("wait SECONDS");
                // Each pass subtracts one step. A remainder of 1e-5 or less runs no frame, so
                // float rounding cannot add a near-zero extra frame.
                for (var left = a; left > 1e-5f; left -= MaxWaitStep)
                    Engine.Frame(Math.Min(MaxWaitStep, left));
                return true;
            case "show":
                Show(rest);
                return false;
            case "quit":
                Quitted = true;
                // Returns true, so no frame runs after quitting.
                Engine.Quit();
                return true;
            default:
                // An empty line prints the help text alone. Any other unknown command is echoed
                // back in lowercase before the help text.
                Console.WriteLine(line.Length == 0 ? Help : "unknown command: " + command + "; " + Help);
                return true;
        }
    }

    /// <summary>
    /// Always returns true, so a malformed command skips the frame in Run.
    /// </summary>
    private static bool Usage(string usage)
    {
        Console.WriteLine("usage: " + usage);
        return true;
    }

    private static bool Number(string text, out float value)
    {
        // NumberStyles.Float accepts a sign, a decimal point and an exponent, but not thousands
        // separators.
        return float.TryParse(text, NumberStyles.Float, Inv, out value);
    }

    // ---------------------------------------------------------------- tap, drag, scroll

    private static void Tap(string path)
    {
        // Resolve has already printed the reason when it returns null.
        var go = Resolve(path);
        if (go == null) return;
        var why = WhyNotTappable(go);
        if (why != null)
        {
            Console.WriteLine("cannot tap " + path + ": " + why);
            return;
        }
        // WhyNotTappable has guaranteed that the object has either a usable Button or an enabled
        // Collider2D. A Button takes precedence; otherwise the object gets mouse messages.
        var button = go.GetComponent<Button>();
        if (button != null)
        {
            button.onClick.Invoke();
            return;
        }
        // Down followed by up, with no OnMouseDrag in between.
        Engine.SendMessage(go, "OnMouseDown");
        Engine.SendMessage(go, "OnMouseUp");
    }

    private static void Drag(string path, float x, float y)
    {
        var go = Resolve(path);
        if (go == null) return;
        var collider = go.GetComponent<Collider2D>();
        // Drag only needs an active object with an enabled Collider2D; a Button is ignored. The
        // message reports the first failing check, in the order shown.
        if (!go.activeInHierarchy || collider == null || !collider.enabled)
        {
            Console.WriteLine("cannot drag " + path + ": " +
                              (!go.activeInHierarchy ? "inactive" : collider == null ? "no Collider2D" : "collider disabled"));
            return;
        }
        // The target position is set after OnMouseDown, so that handler still sees the old mouse
        // position, while OnMouseDrag reads the new one.
        Engine.SendMessage(go, "OnMouseDown");
        Input.mousePosition = new Vector3(x, y, 0);
        Engine.SendMessage(go, "OnMouseDrag");
        Engine.SendMessage(go, "OnMouseUp");
    }

    private static void Scroll(float dx)
    {
        var ui = UiManagerScript.Instance;
        // Scrolling is allowed only while the build panel is active in the hierarchy.
        if (ui == null || ui.BuildUiPanel == null || !ui.BuildUiPanel.activeInHierarchy)
        {
            Console.WriteLine("cannot scroll: the build list is not open");
            return;
        }
        // The first ScrollRect under the panel is used. Its content moves horizontally by dx in
        // local units, and the change event is then invoked directly so its listeners see the new
        // position.
        var scroll = ui.BuildUiPanel.GetComponentInChildren<ScrollRect>();
        var position = scroll.content.localPosition;
        position.x += dx;
        scroll.content.localPosition = position;
        scroll.onValueChanged.Invoke();
    }

    /// <summary>Null when tap accepts the object, else the reason.</summary>
    private static string WhyNotTappable(GameObject go)
    {
        // The order of the checks decides which reason is reported: inactive first, then the
        // button's own state, then any disabled Canvas.
        if (!go.activeInHierarchy) return "inactive";
        var button = go.GetComponent<Button>();
        if (button != null)
        {
            if (!button.enabled) return "button disabled";
            if (!button.interactable) return "not interactable";
            // Walks from the object up to its root. A disabled Canvas on the object or any
            // ancestor hides the button.
            for (var t = go.transform; t != null; t = t.parent)
            {
                var canvas = t.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled) return "canvas hidden";
            }
            return null;
        }
        // Without a Button, an enabled Collider2D is enough, and canvases are not checked on this
        // path.
        var collider = go.GetComponent<Collider2D>();
        if (collider != null) return collider.enabled ? null : "collider disabled";
        return "no Button and no Collider2D";
    }

    // ---------------------------------------------------------------- paths

    private static List<GameObject> Children(GameObject go)
    {
        // A null parent stands for the scene level, so the list is Engine.Roots.
        var list = new List<GameObject>();
        if (go == null)
        {
            list.AddRange(Engine.Roots);
            return list;
        }
        for (var i = 0; i < go.transform.childCount; i++)
            list.Add(go.transform.GetChild(i).gameObject);
        return list;
    }

    /// <summary>Children (roots for null) with their path segments: NAME, NAME#2, …</summary>
    private static IEnumerable<KeyValuePair<string, GameObject>> Named(GameObject parent)
    {
        // Names are counted in sibling order, inactive children included. With children A, B, A, A
        // the segments are A, B, A#2 and A#3.
        var counts = new Dictionary<string, int>();
        foreach (var child in Children(parent))
        {
            int n;
            counts.TryGetValue(child.name, out n);
            counts[child.name] = ++n;
            yield return new KeyValuePair<string, GameObject>(n == 1 ? child.name : child.name + "#" + n, child);
        }
    }

    public static GameObject Find(string path)
    {
        GameObject current = null;
        foreach (var segment in path.Split('/'))
        {
            // Scans one level at a time and takes the first sibling whose segment matches. Any
            // segment without a match ends the search with null.
            var next = Named(current).FirstOrDefault(p => p.Key == segment).Value;
            if (next == null) return null;
            current = next;
        }
        return current;
    }

    private static GameObject Resolve(string path)
    {
        if (path.Length == 0)
        {
            Console.WriteLine("a path is needed, e.g. Canvas/BottomPanel/BuildButton");
            return null;
        }
        var go = Find(path);
        if (go == null) Console.WriteLine("no object at " + path);
        return go;
    }

    // ---------------------------------------------------------------- show

    private static void Show(string path)
    {
        // Without a path, every root tree is printed, each under its own segment name.
        if (path.Length == 0)
        {
            foreach (var root in Named(null))
                ShowTree(root.Value, root.Key);
            return;
        }
        var go = Resolve(path);
        if (go == null) return;
        if (!go.activeInHierarchy)
            Console.WriteLine(path + " is inactive");
        else
            ShowTree(go, path);
    }

    private static void ShowTree(GameObject go, string path)
    {
        // Only the object's own flag is checked, because ShowTree is reached only through active
        // parents. Inactive children are skipped silently but still count toward the #N numbering.
        if (!go.activeSelf) return;
        // An object with GridScript reports only how many tile children it has; the tiles are not
        // listed.
        if (go.GetComponent<GridScript>() != null)
        {
            Console.WriteLine(path + Describe(go) + "  (" + go.transform.childCount + " tiles, not listed)");
            return;
        }
        Console.WriteLine(path + Describe(go));
        foreach (var child in Named(go))
            ShowTree(child.Value, path + "/" + child.Key);
    }

    private static string Describe(GameObject go)
    {
        var s = new StringBuilder();
        var text = go.GetComponent<Text>();
        // Newlines are escaped, so each object stays on one output line.
        if (text != null) s.Append(" text=\"" + (text.text ?? "").Replace("\n", "\\n") + "\"");
        var slider = go.GetComponent<Slider>();
        if (slider != null)
            s.Append(" slider=" + F(slider.value) + (slider.maxValue != 1 ? "/" + F(slider.maxValue) : ""));
        var image = go.GetComponent<Image>();
        if (image != null)
        {
            s.Append(" image=" + SpriteName(image.sprite) + ColorText(image.color));
            // Fill is shown only when it is partial.
            if (image.fillAmount < 1) s.Append(" fill=" + F(image.fillAmount));
        }
        var renderer = go.GetComponent<SpriteRenderer>();
        if (renderer != null) s.Append(" sprite=" + SpriteName(renderer.sprite) + " order=" + renderer.sortingOrder);
        var camera = go.GetComponent<Camera>();
        if (camera != null) s.Append(" camera size=" + F(camera.orthographicSize));
        var collider = go.GetComponent<Collider2D>();
        // World position is printed only for objects with a renderer, a camera or a collider.
        // UI-only objects omit it.
        if (renderer != null || camera != null || collider != null)
        {
            var p = go.transform.position;
            s.Append(" pos=(" + F(p.x) + "," + F(p.y) + ")");
        }
        var scale = go.transform.localScale;
        // Scale is shown when x or y differs from 1. Equal axes print one number, for example
        // scale=0.68; unequal axes print both, for example scale=2x1.
        if (scale.x != 1 || scale.y != 1) s.Append(" scale=" + F(scale.x) + (scale.y != scale.x ? "x" + F(scale.y) : ""));
        var canvas = go.GetComponent<Canvas>();
        if (canvas != null && !canvas.enabled) s.Append(" (canvas hidden)");
        // Anything tap could target shows its tap status, computed with the same checks Tap uses.
        if (go.GetComponent<Button>() != null || collider != null)
        {
            var why = WhyNotTappable(go);
            s.Append(why == null ? " [tap]" : " [" + why + "]");
        }
        return s.ToString();
    }

    private static string SpriteName(Sprite sprite)
    {
        return sprite == null ? "none" : sprite.name;
    }

    private static string ColorText(Color c)
    {
        // Opaque white prints nothing, opaque pure red prints a name, and any other colour prints
        // all four components.
        if (c.r == 1 && c.g == 1 && c.b == 1 && c.a == 1) return "";
        if (c.r == 1 && c.g == 0 && c.b == 0 && c.a == 1) return " color=red";
        return " color=(" + F(c.r) + "," + F(c.g) + "," + F(c.b) + "," + F(c.a) + ")";
    }

    private static string F(float value)
    {
        // Rounds to two decimals and drops trailing zeros: 0.6789 prints "0.68", 2.0 prints "2",
        // and 1.50 prints "1.5".
        return Math.Round(value, 2).ToString("0.##", Inv);
    }
}
