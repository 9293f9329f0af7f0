/*
 * Runs text commands against a GameScene and reports what its screen shows. Execute splits each
 * line into a command word and the rest. It acts on active UI components found through
 * Host.Objects(true), or sets Input values, and then advances one frame with Host.Frame. `frames
 * N` and `show` run no extra frame: the first runs N frames and the second writes the text Show
 * builds from the scene and the active objects. Every failure goes through Error, which writes an
 * "error:" line and returns false, so no frame follows it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's command line, one command a line, against a GameScene. Every command
/// but `show` and `frames N` is followed by one frame; a command that fails prints an error line
/// and runs no frame.
/// </summary>
public class Commands
{
    public GameScene scene;
    public TextWriter output;
    /// <summary>Whether each command is echoed as "&gt; line" before it runs.</summary>
    public bool echo = true;

    public Commands(GameScene scene, TextWriter output)
    {
        this.scene = scene;
        this.output = output;
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses and prints with a dot whatever the machine's locale is.
    /// </summary>
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>Runs one command line; false when it was not understood or found nothing.</summary>
    public bool Execute(string line)
    {
        // A null line counts as empty. Blank lines and lines starting with # succeed with no echo
        // and no frame.
        line = (line ?? "").Trim();
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return true;
        }
        if (echo)
        {
            output.WriteLine("> " + line);
        }
        // The command word runs up to the first space and the rest is trimmed: "click Yes 2" gives
        // cmd "click" and rest "Yes 2".
        int sp = line.IndexOf(' ');
        string cmd = sp < 0 ? line : line.Substring(0, sp);
        string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
        string name;
        float value;
        switch (cmd)
        {
            case "click":
                {
                    int n = 1;
                    string label = rest;
                    // A trailing integer word is taken as the ordinal: "click Yes 2" looks for the
                    // second "Yes". Because k must be above 0, a lone "2" stays the label.
                    int k = rest.LastIndexOf(' ');
                    if (k > 0 && int.TryParse(rest.Substring(k + 1), NumberStyles.Integer, Inv, out int m))
                    {
                        label = rest.Substring(0, k).Trim();
                        n = m;
                    }
                    Selectable s = FindSelectable(label, n);
                    if (s == null)
                    {
                        return Error("no active button '" + label + "'" + (n > 1 ? " #" + n : ""));
                    }
                    // A disabled control is still clicked; only a note is printed.
                    if (!s.IsInteractable())
                    {
                        output.WriteLine("note: '" + label + "' is not interactable");
                    }
                    Host.Click(s);
                    break;
                }
            case "slide":
                {
                    if (!NameValue(rest, out name, out value))
                    {
                        return Error("usage: slide NAME VALUE");
                    }
                    Slider s = Active<Slider>().FirstOrDefault(x => x.name == name);
                    if (s == null)
                    {
                        return Error("no active slider '" + name + "'");
                    }
                    s.value = value;
                    break;
                }
            case "type":
                {
                    // The first word names the field and everything after the first space becomes
                    // its text, spaces included. The field can be matched by its object name or by
                    // its current text.
                    int k = rest.IndexOf(' ');
                    name = k < 0 ? rest : rest.Substring(0, k);
                    string text = k < 0 ? "" : rest.Substring(k + 1);
                    InputField f = Active<InputField>().FirstOrDefault(x => x.name == name || x.text == name);
                    // The empty-name check comes first in effect: a bare "type" is rejected even
                    // if some field's text is empty and would match "".
                    if (name.Length == 0 || f == null)
                    {
                        return Error("no active input field '" + name + "'");
                    }
                    f.text = text;
                    break;
                }
            case "mouse":
                {
                    // Repeated spaces are dropped, so "mouse  10   20" still gives exactly two
                    // parts.
                    string[] p = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (p.Length != 2 || !float.TryParse(p[0], NumberStyles.Float, Inv, out float x) || !float.TryParse(p[1], NumberStyles.Float, Inv, out float y))
                    {
                        return Error("usage: mouse X Y");
                    }
                    Input.mousePosition = new Vector3(x, y, 0);
                    break;
                }
            case "press":
            case "release":
                // Only the exact strings 0, 1 and 2 pass, so rest[0] - '0' is always the button
                // index.
                if (rest != "0" && rest != "1" && rest != "2")
                {
                    return Error("usage: " + cmd + " B (0 left, 1 right, 2 middle)");
                }
                Input.SetMouseButton(rest[0] - '0', cmd == "press");
                break;
            case "axis":
                {
                    if (!NameValue(rest, out name, out value))
                    {
                        return Error("usage: axis NAME VALUE");
                    }
                    Input.SetAxis(name, value);
                    break;
                }
            case "frames":
                {
                    // N may be 0, which runs no frame; negative values are rejected.
                    if (!int.TryParse(rest, NumberStyles.Integer, Inv, out int n) || n < 0)
                    {
                        return Error("usage: frames N");
                    }
                    Host.Frames(n);
                    return true;
                }
            // Show only reads, and returning here keeps the scene untouched by inspection.
            case "show":
                output.Write(Show());
                return true;
            default:
                return Error("unknown command '" + cmd + "'");
        }
        // Reached only by the action commands: each one runs exactly one frame after its effect.
        Host.Frame();
        return true;
    }

    bool Error(string message)
    {
        output.WriteLine("error: " + message);
        return false;
    }

    /// <summary>"Mouse ScrollWheel 0.1": the name is everything before the last word.</summary>
    static bool NameValue(string rest, out string name, out float value)
    {
        // "Mouse ScrollWheel 0.1" gives name "Mouse ScrollWheel" and value 0.1. A bare "0.1" has
        // no space, so k is -1 and the call fails; value is set to 0 before that check.
        int k = rest.LastIndexOf(' ');
        name = k < 0 ? "" : rest.Substring(0, k).Trim();
        value = 0;
        return k > 0 && float.TryParse(rest.Substring(k + 1), NumberStyles.Float, Inv, out value);
    }

    static IEnumerable<T> Active<T>() where T : Component
    {
        // Covers only the objects Host.Objects(true) yields, and at most one T per object, since
        // GetComponent returns a single component.
        return Host.Objects(true).Select(go => go.GetComponent<T>()).Where(c => c != null);
    }

    /// <summary>
    /// The Nth active Button or Toggle whose object name, or one of whose Texts or InputFields (its
    /// own or its children's), reads label.
    /// </summary>
    public static Selectable FindSelectable(string label, int n = 1)
    {
        foreach (GameObject go in Host.Objects(true))
        {
            // The cast gives both operands of ?? the type Selectable. If an object has both, its
            // Button is chosen.
            Selectable s = (Selectable)go.GetComponent<Button>() ?? go.GetComponent<Toggle>();
            if (s == null)
            {
                continue;
            }
            // The label can be the object's name, or the text of any Text or InputField on it or
            // below it. The order Host.Objects yields decides which match is the Nth.
            if (go.name == label || go.GetComponentsInChildren<Text>().Any(t => t.text == label)
                || go.GetComponentsInChildren<InputField>().Any(f => f.text == label))
            {
                // n counts down through the matches: with n 2, the first match drops it to 1 and
                // the second returns.
                if (--n == 0)
                {
                    return s;
                }
            }
        }
        return null;
    }

    static string F(float f)
    {
        // Negative zero equals 0, so it is swapped for 0f and never prints as "-0". "0.##" keeps
        // at most two decimals: 8.45f prints "8.45" and 2f prints "2".
        return (f == 0 ? 0f : f).ToString("0.##", Inv);
    }

    static string F(Vector3 v)
    {
        return "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")";
    }

    static string F(Color c)
    {
        return "rgba(" + F(c.r) + ", " + F(c.g) + ", " + F(c.b) + ", " + F(c.a) + ")";
    }

    /// <summary>A button's name, with its first text where that differs.</summary>
    static string LabelOf(GameObject go)
    {
        Text t = go.GetComponentInChildren<Text>();
        // An object "Entry" whose first Text reads "Cube" lists as "Entry [Cube]". A matching or
        // empty text leaves just the name.
        return t != null && t.text != go.name && t.text.Length > 0 ? go.name + " [" + t.text + "]" : go.name;
    }

    /// <summary>Whether t is ancestor or lies beneath it.</summary>
    public static bool Under(Transform t, Transform ancestor)
    {
        // Walks up the parents. It is true when t is the ancestor itself, and false once the root
        // is passed; a null ancestor therefore always gives false.
        while (t != null && t != ancestor)
        {
            t = t.parent;
        }
        return t != null;
    }

    static void List(StringBuilder sb, string head, IEnumerable<string> items)
    {
        // Writes "head: a; b;" on one line, or just "head:" when there are no items.
        sb.Append(head).Append(':');
        foreach (string item in items)
        {
            sb.Append(' ').Append(item).Append(';');
        }
        sb.AppendLine();
    }

    /// <summary>
    /// What the screen would show: the active objects in hierarchy order (pieces with their main
    /// camera screen point, a point that clicks them, and their colour), the stock entries, the
    /// other texts, the buttons on and off, sliders, panel alphas, the open panels and more.
    /// </summary>
    public string Show()
    {
        var sb = new StringBuilder();
        Camera cam = Camera.main;
        sb.AppendLine("objects:");
        foreach (GameObject go in Host.Objects(true))
        {
            // Counts the parents plus one, so a root object is indented two spaces and each level
            // below adds two more.
            int depth = 1;
            for (Transform p = go.transform.parent; p != null; p = p.parent)
            {
                depth++;
            }
            sb.Append(new string(' ', 2 * depth)).Append(go.name).Append(' ').Append(F(go.transform.position));
            // Only Object3D-tagged pieces get rotation, screen point, click point and colour, and
            // only while a main camera exists.
            if (go.tag == "Object3D" && cam != null)
            {
                Vector3 click = scene.ClickPoint(go);
                sb.Append(" rot ").Append(F(go.transform.eulerAngles)).Append(" screen ").Append(F(cam.WorldToScreenPoint(go.transform.position)));
                sb.Append(" click (").Append(F(click.x)).Append(", ").Append(F(click.y)).Append(") ").Append(F(GameScene.PieceColor(go)));
            }
            sb.AppendLine();
        }
        var selectables = Active<Selectable>().Where(x => x is Button || x is Toggle).ToList();
        // Lists the direct children of Content that are themselves active, whatever their parents'
        // state. Each must carry a Button for its on/off state.
        List(sb, "stock", scene.content.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t =>
            string.Join(" ", t.GetComponentsInChildren<Text>().Select(x => x.text)) + (t.GetComponent<Button>().IsInteractable() ? " on" : " off")));
        // Skips texts that repeat their parent's name, which is how button captions read, and
        // every text inside the stock list. Each text needs a parent.
        List(sb, "texts", Active<Text>().Where(t => t.transform.parent.name != t.text && !Under(t.transform, scene.content.transform))
            .Select(t => t.transform.parent.name + "/" + t.name + " \"" + t.text + "\""));
        List(sb, "fields", Active<InputField>().Select(f => f.name + " \"" + f.text + "\""));
        List(sb, "buttons on", selectables.Where(x => x.IsInteractable()).Select(x => LabelOf(x.gameObject) + (x is Toggle t ? (t.isOn ? " (on)" : " (off)") : "")));
        List(sb, "buttons off", selectables.Where(x => !x.IsInteractable()).Select(x => LabelOf(x.gameObject)));
        List(sb, "sliders", Active<Slider>().Select(x => x.name + " " + F(x.value) + " (" + F(x.minValue) + ".." + F(x.maxValue) + ")"));
        List(sb, "alphas", Active<CanvasGroup>().Select(g => g.name + " " + F(g.alpha)));
        // A panel counts as open when it is active in the hierarchy and has either no CanvasGroup
        // or an alpha above 0.
        List(sb, "open", scene.panels.Where(p => p.activeInHierarchy && (p.GetComponent<CanvasGroup>() == null || p.GetComponent<CanvasGroup>().alpha > 0)).Select(p => p.name));
        GameObject selected = scene.sc.selectedObject;
        sb.AppendLine("selected: " + (selected != null ? selected.name : "none"));
        sb.AppendLine("camera: " + (cam != null ? F(cam.transform.position) + " rot " + F(cam.transform.eulerAngles) + " fov " + F(cam.fieldOfView) : "none"));
        // Printed only when the index is 0 or more.
        if (SceneManager.loadedSceneIndex >= 0)
        {
            sb.AppendLine("scene asked for: " + SceneManager.loadedSceneIndex);
        }
        List(sb, "inventory", scene.inventory.items.Select(x => x.name + " x" + x.quantity));
        return sb.ToString();
    }
}
