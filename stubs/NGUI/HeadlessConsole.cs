// Stand-in for the NGUI toolkit: the headless player's console (stand-in screen and touch panel, see DESIGN.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Reads commands, one a line, and plays them on the running game: wait S, show, click NAME|PATH, touch X Y,
/// drag X Y, release, key NAME, type NAME TEXT, menu NAME ITEM, enable NAME COMPONENT, quit. The end of input quits.
/// The NAME of menu and enable may be a path, and is given in quotes when it has spaces ("UI Root").
/// </summary>
public static class HeadlessConsole
{
    static GameObject s_pressed;
    static UIScrollView s_scrollView;
    static Vector2 s_touchPos;
    static bool s_dragged;

    /// <summary>Runs the commands read from input, writing answers to output, until quit or the end of input.</summary>
    public static void Run(TextReader input, TextWriter output)
    {
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string cmd = parts[0].ToLowerInvariant();
            if (cmd == "quit") break;
            try { Execute(cmd, parts, output); }
            catch (Exception e) { output.WriteLine("error: " + e.Message); }
            output.Flush();
        }
    }

    static void Execute(string cmd, string[] p, TextWriter output)
    {
        switch (cmd)
        {
            case "wait": EngineLoop.Run(Arg(p, 1)); break;
            case "show": Show(output); break;
            case "click": output.WriteLine(Click(Rest(p, 1))); break;
            case "touch": Touch(new Vector2(Arg(p, 1), Arg(p, 2))); break;
            case "drag": Drag(new Vector2(Arg(p, 1), Arg(p, 2))); break;
            case "release": Release(); break;
            case "key":
                KeyCode key;
                if (!Enum.TryParse(Rest(p, 1), true, out key)) output.WriteLine("no such key " + Rest(p, 1));
                else Input.SimulateKey(key);
                break;
            case "type": output.WriteLine(Type(p.Length > 1 ? p[1] : "", p.Length > 2 ? p[2] : "")); break;
            case "menu": { string[] n = Named(p); output.WriteLine(Menu(n[0], n[1])); break; }
            case "enable": { string[] n = Named(p); output.WriteLine(Enable(n[0], n[1])); break; }
            default: output.WriteLine("unknown command " + cmd); break;
        }
    }

    static float Arg(string[] p, int i)
    {
        string[] words = Rest(p, 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        return float.Parse(words[i - 1], CultureInfo.InvariantCulture);
    }

    static string Rest(string[] p, int i) { return i >= p.Length ? "" : string.Join(" ", p, i, p.Length - i); }

    /// <summary>A command's NAME (its first word, or the text in quotes) and the rest of its words.</summary>
    static string[] Named(string[] p)
    {
        string text = Rest(p, 1);
        int end = text.StartsWith("\"") ? text.IndexOf('"', 1) : -1;
        if (end > 0) return new[] { text.Substring(1, end - 1), text.Substring(end + 1).Trim() };
        string[] words = text.Split(new[] { ' ' }, 2);
        return new[] { words[0], words.Length > 1 ? words[1] : "" };
    }

    /// <summary>The hierarchy path of an object, "Root/Child/Name".</summary>
    static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

    /// <summary>The active objects named name, or whose path ends with the given path; those with an enabled button first.</summary>
    static List<GameObject> FindObjects(string nameOrPath)
    {
        List<GameObject> found = new List<GameObject>();
        foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
        {
            string path = PathOf(go.transform);
            if (nameOrPath.Contains("/") ? (path == nameOrPath || path.EndsWith("/" + nameOrPath)) : go.name == nameOrPath) found.Add(go);
        }
        found.Sort((a, b) => Rank(b).CompareTo(Rank(a)));
        return found;
    }

    static int Rank(GameObject go)
    {
        UIButton b = NGUITools.Get<UIButton>(go);
        return b != null ? (b.isEnabled ? 2 : 1) : NGUITools.Get<Collider>(go) != null ? 1 : 0;
    }

    // --- show ---

    static readonly Regex s_codes = new Regex(@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[bius]|/?sub|/?sup|/?c|url=[^\]]*|/url)\]");

    /// <summary>Prints each active panel (by depth) with its visible labels' text and its enabled buttons, indented by nesting.</summary>
    static void Show(TextWriter output)
    {
        int shown = 0;
        List<UIPanel> panels = new List<UIPanel>(Object.FindObjectsOfType<UIPanel>());
        panels.RemoveAll(pn => !pn.enabled || !pn.gameObject.activeInHierarchy || pn.finalAlpha <= 0f);
        panels.Sort((a, b) => a.depth != b.depth ? a.depth.CompareTo(b.depth) : string.CompareOrdinal(PathOf(a.transform), PathOf(b.transform)));
        foreach (UIPanel panel in panels)
        {
            StringBuilder sb = new StringBuilder();
            Describe(panel.transform, 1, sb, false);
            if (sb.Length > 0) { output.Write("[" + PathOf(panel.transform) + "]\n" + sb); ++shown; }
        }
        HashSet<Transform> roots = new HashSet<Transform>();
        foreach (UIWidget w in Object.FindObjectsOfType<UIWidget>())
            if (w.panel == null) roots.Add(w.transform.root);
        foreach (Transform root in roots)
        {
            StringBuilder sb = new StringBuilder();
            Describe(root, 1, sb, true);
            if (sb.Length > 0) { output.Write("[" + root.name + "]\n" + sb); ++shown; }
        }
        if (shown == 0) output.WriteLine("(nothing visible)");
    }

    static void Describe(Transform t, int depth, StringBuilder sb, bool self)
    {
        if (self) Item(t, ref depth, sb);
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform c = t.GetChild(i);
            if (!c.gameObject.activeSelf || NGUITools.Get<UIPanel>(c.gameObject) != null) continue;
            Describe(c, depth, sb, true);
        }
    }

    static void Item(Transform t, ref int depth, StringBuilder sb)
    {
        string indent = new string(' ', depth * 2);
        UILabel label = NGUITools.Get<UILabel>(t.gameObject);
        if (label != null && label.enabled && label.finalAlpha > 0f && label.text.Length > 0)
            sb.Append(indent).Append('"').Append(s_codes.Replace(label.text, "").Replace("\n", " | ")).Append("\"\n");
        UIButton button = NGUITools.Get<UIButton>(t.gameObject);
        if (button != null && button.isEnabled)
        {
            sb.Append(indent).Append("<").Append(t.name).Append(">\n");
            ++depth;
        }
    }

    // --- click and touch ---

    /// <summary>Clicks a button as UICamera does: OnPress(true), OnPress(false), OnClick, with the touch state set.</summary>
    static string Click(string nameOrPath)
    {
        List<GameObject> found = FindObjects(nameOrPath);
        if (found.Count == 0 || Rank(found[0]) == 0) return "no such button " + nameOrPath;
        GameObject go = found[0];
        UIButton button = NGUITools.Get<UIButton>(go);
        if (button != null && !button.isEnabled) return "button " + nameOrPath + " is disabled";
        UIWidget w = NGUITools.Get<UIWidget>(go);
        Camera cam = UICamera.currentCamera;
        Vector3 pos = w != null && cam != null ? cam.WorldToScreenPoint(w.worldCenter) : Vector3.zero;
        Begin(go, new Vector2(pos.x, pos.y));
        Notify(go, "OnPress", true);
        Notify(go, "OnPress", false);
        Notify(go, "OnClick", null);
        End();
        return "clicked " + PathOf(go.transform);
    }

    static void Begin(GameObject go, Vector2 pos)
    {
        UICamera.currentTouchID = -1;
        UICamera.currentTouch = new UICamera.MouseOrTouch { pos = pos, pressed = go, current = go };
        UICamera.hoveredObject = go;
    }

    static void End()
    {
        UICamera.currentTouch = null;
        UICamera.hoveredObject = null;
    }

    static void Notify(GameObject go, string message, object arg)
    {
        if (go != null && go.activeInHierarchy) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>The topmost touchable widget (with a button or a collider) under a screen point, or null.</summary>
    static GameObject HitTest(Vector2 screen)
    {
        Camera cam = UICamera.currentCamera;
        if (cam == null) return null;
        GameObject best = null;
        int bestPanel = int.MinValue, bestDepth = int.MinValue;
        foreach (UIWidget w in Object.FindObjectsOfType<UIWidget>())
        {
            if (!w.enabled || (NGUITools.Get<UIButton>(w.gameObject) == null && NGUITools.Get<Collider>(w.gameObject) == null)) continue;
            Vector3[] c = w.worldCorners;
            Vector3 a = cam.WorldToScreenPoint(c[0]), b = cam.WorldToScreenPoint(c[2]);
            if (screen.x < Mathf.Min(a.x, b.x) || screen.x > Mathf.Max(a.x, b.x) || screen.y < Mathf.Min(a.y, b.y) || screen.y > Mathf.Max(a.y, b.y)) continue;
            UIPanel p = w.panel;
            int pd = p != null ? p.depth : 0;
            if (pd > bestPanel || (pd == bestPanel && w.depth > bestDepth)) { best = w.gameObject; bestPanel = pd; bestDepth = w.depth; }
        }
        return best;
    }

    /// <summary>Finger down at a screen point: the input sees it, and the widget under it gets OnPress(true).</summary>
    static void Touch(Vector2 pos)
    {
        Input.SimulateMouse(new Vector3(pos.x, pos.y, 0f), true);
        s_touchPos = pos;
        s_dragged = false;
        s_pressed = HitTest(pos);
        s_scrollView = s_pressed != null ? NGUITools.FindInParents<UIScrollView>(s_pressed) : null;
        if (s_pressed == null) return;
        Begin(s_pressed, pos);
        if (s_scrollView != null) s_scrollView.Press(true);
        Notify(s_pressed, "OnPress", true);
    }

    /// <summary>Finger moved: the input sees it; the pressed widget gets OnDragStart once, then OnDrag(delta).</summary>
    static void Drag(Vector2 pos)
    {
        Input.SimulateMouse(new Vector3(pos.x, pos.y, 0f), true);
        Vector2 delta = pos - s_touchPos;
        s_touchPos = pos;
        if (s_pressed == null) return;
        UICamera.MouseOrTouch touch = UICamera.currentTouch ?? new UICamera.MouseOrTouch { pressed = s_pressed };
        UICamera.currentTouch = touch;
        touch.pos = pos;
        touch.delta = delta;
        touch.totalDelta += delta;
        if (!s_dragged)
        {
            s_dragged = true;
            touch.dragStarted = true;
            Notify(s_pressed, "OnDragStart", null);
        }
        if (s_scrollView != null) s_scrollView.Drag(delta);
        Notify(s_pressed, "OnDrag", delta);
    }

    /// <summary>Finger up: the input sees it; the pressed widget gets OnDragEnd (after a drag), OnPress(false), and OnClick when not dragged.</summary>
    static void Release()
    {
        Input.SimulateMouse(new Vector3(s_touchPos.x, s_touchPos.y, 0f), false);
        GameObject go = s_pressed;
        s_pressed = null;
        if (go == null) return;
        if (s_dragged) Notify(go, "OnDragEnd", null);
        Notify(go, "OnPress", false);
        if (s_scrollView != null) s_scrollView.Press(false);
        if (!s_dragged) Notify(go, "OnClick", null);
        s_scrollView = null;
        End();
    }

    // --- type and menu ---

    static string Type(string nameOrPath, string text)
    {
        foreach (GameObject go in FindObjects(nameOrPath))
        {
            UIInput input = NGUITools.Get<UIInput>(go);
            if (input == null) continue;
            input.value = text;
            input.Submit();
            return "typed into " + PathOf(go.transform);
        }
        return "no such input " + nameOrPath;
    }

    static string Menu(string nameOrPath, string item)
    {
        foreach (GameObject go in FindObjects(nameOrPath))
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    ContextMenu attr = m.GetCustomAttribute<ContextMenu>();
                    if (attr == null || attr.menuItem != item || m.GetParameters().Length > 0) continue;
                    // The item's own exception is reported, not the invocation's wrapper.
                    m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return "ran " + mb.GetType().Name + "." + m.Name + " on " + PathOf(go.transform);
                }
        return "no menu item '" + item + "' on " + nameOrPath;
    }

    /// <summary>Enables a component (a Behaviour) of the named object, as the inspector's tick does.</summary>
    static string Enable(string nameOrPath, string component)
    {
        foreach (GameObject go in FindObjects(nameOrPath))
            foreach (Behaviour b in go.GetComponents<Behaviour>())
            {
                if (b.GetType().Name != component) continue;
                b.enabled = true;
                return "enabled " + component + " on " + PathOf(go.transform);
            }
        return "no component " + component + " on " + nameOrPath;
    }
}
