// The Unity player's stand-in for the mouse, keyboard and screen (--script FILE): it runs the
// actions of a script, one a line, between frames. Pointer events go through the event system
// stand-in as an input module sends them, keys through the Input stand-in, typing into the input
// fields, file-dialog answers to the StandaloneFileBrowser stand-in; dump and scene print what is
// active. The actions are listed in the README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TriLibCore.SFB;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Script
{
    static readonly List<string> s_Log = new List<string>();
    /// <summary>wait-for looks at the log lines after the one the last wait-for found.</summary>
    static int s_Seen;

    /// <summary>Starts keeping the log lines, from before the program's first frame.</summary>
    public static void Listen() => Application.logMessageReceived += (text, stack, type) => { lock (s_Log) s_Log.Add(text); };

    /// <summary>Runs the script; frame runs one frame and is false once the run stops.</summary>
    public static bool Run(string[] lines, Func<bool> frame)
    {
        foreach (var raw in lines)
        {
            var line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("[script] > " + line);
            var sp = line.IndexOf(' ');
            var action = sp < 0 ? line : line.Substring(0, sp);
            var rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            if (!Do(action, rest, frame)) return false;
        }
        return true;
    }

    static bool Do(string action, string rest, Func<bool> frame)
    {
        var words = Words(rest);
        switch (action)
        {
            case "wait":
                for (var i = int.Parse(rest); i > 0; i--) if (!frame()) return false;
                return true;
            case "wait-for":
                {
                    var limit = 20000;
                    if (words.Count > 1 && int.TryParse(words[words.Count - 1], out var n)) { limit = n; rest = rest.Substring(0, rest.LastIndexOf(' ')).Trim(); }
                    rest = Unquote(rest);
                    for (var i = 0; ; i++)
                    {
                        lock (s_Log)
                        {
                            var at = s_Log.FindIndex(s_Seen, l => l.Contains(rest));
                            if (at >= 0) { s_Seen = at + 1; return true; }
                        }
                        if (i >= limit) { Console.WriteLine("[script] timed out: " + rest); return true; }
                        if (!frame()) return false;
                    }
                }
            case "wait-for-object":
            case "wait-for-no-object":
                {
                    var limit = 20000;
                    if (words.Count > 1 && int.TryParse(words[words.Count - 1], out var n)) limit = n;
                    var path = words.FirstOrDefault() ?? "";
                    for (var i = 0; (Find(path) != null) != (action == "wait-for-object"); i++)
                    {
                        if (i >= limit) { Console.WriteLine("[script] timed out: " + path); return true; }
                        if (!frame()) return false;
                    }
                    return true;
                }
            case "click": return With(Unquote(rest), frame, go => Click(go, PointerEventData.InputButton.Left, 1, frame));
            case "double-click": return With(Unquote(rest), frame, go => Click(go, PointerEventData.InputButton.Left, 2, frame));
            case "right-click": return With(Unquote(rest), frame, go => Click(go, PointerEventData.InputButton.Right, 1, frame));
            case "drag":
            case "right-drag":
                if (words.Count < 3) { Console.WriteLine("[script] drag takes PATH DX DY"); return true; }
                return With(words[0], frame, go => Drag(go, float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), frame,
                    action == "drag" ? PointerEventData.InputButton.Left : PointerEventData.InputButton.Right));
            case "type":
                {
                    var text = rest.Substring(Math.Min(rest.Length, rest.StartsWith("\"") ? rest.IndexOf('"', 1) + 1 : rest.IndexOf(' ') < 0 ? rest.Length : rest.IndexOf(' '))).TrimStart();
                    return With(words.FirstOrDefault() ?? "", null, go => Type(words[0], go, text, frame));
                }
            case "key": return Key(rest, frame);
            case "answer":
                StandaloneFileBrowser.Answers.Enqueue(words.ToArray());
                return true;
            case "dump":
                if (words.Count == 0)
                {
                    foreach (var t in Active().Where(t => t.GetComponent<Canvas>() is Canvas c && c.isRootCanvas)) Dump(t, 0);
                    return true;
                }
                return With(Unquote(rest), null, go => { Dump(go.transform, 0); return true; });
            case "scene":
                if (words.Count == 0)
                {
                    foreach (var t in Roots()) Scene(t, 0);
                    return true;
                }
                return With(Unquote(rest), null, go => { Scene(go.transform, 0); return true; });
            case "quit":
                Application.Quit();
                return false;
            default:
                Console.WriteLine("[script] unknown action: " + action);
                return true;
        }
    }

    /// <summary>Words split at spaces; a word in double quotes may hold spaces.</summary>
    static List<string> Words(string s)
    {
        var list = new List<string>();
        for (var i = 0; i < s.Length;)
        {
            if (s[i] == ' ') { i++; continue; }
            var quoted = s[i] == '"';
            var end = quoted ? s.IndexOf('"', i + 1) : s.IndexOf(' ', i);
            if (end < 0) end = s.Length;
            list.Add(quoted ? s.Substring(i + 1, end - i - 1) : s.Substring(i, end - i));
            i = end + 1;
        }
        return list;
    }

    static string Unquote(string s) => s.Length > 1 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;

    /// <summary>Acts on the object of the path; with frame, the pointer goes to it.</summary>
    static bool With(string path, Func<bool> frame, Func<GameObject, bool> act)
    {
        var go = frame != null ? Reach(path, frame) : Find(path);
        if (go == null) { Console.WriteLine("[script] not found: " + path); return true; }
        return act(go);
    }

    static IEnumerable<Transform> Roots() => UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null);
    static IEnumerable<Transform> Children(Transform t, bool hidden = false) => t.Cast<Transform>().Where(c => hidden || c.gameObject.activeSelf);
    static IEnumerable<Transform> Below(Transform t, bool hidden = false) => new[] { t }.Concat(Children(t, hidden).SelectMany(c => Below(c, hidden)));
    /// <summary>The active objects in hierarchy order (with hidden, the inactive ones below them too).</summary>
    static IEnumerable<Transform> Active(bool hidden = false) => Roots().SelectMany(t => Below(t, hidden));

    /// <summary>
    /// A path of names from a root object down (or from the first active object of the first name),
    /// or one name; NAME#N is the N-th active object of that name there.
    /// </summary>
    static GameObject Find(string path, bool hidden = false)
    {
        var names = path.Split('/');
        for (var j = 1; j <= names.Length; j++)
            foreach (var start in Named(Active(hidden).OrderBy(t => t.parent == null ? 0 : 1), string.Join("/", names, 0, j)))
            {
                var t = Down(start, names, j, hidden);
                if (t != null) return t.gameObject;
            }
        return null;
    }

    /// <summary>The object below t down the names from i on; a name may hold a '/' (a view named after its resource path).</summary>
    static Transform Down(Transform t, string[] names, int i, bool hidden)
    {
        if (i == names.Length) return t;
        for (var j = i + 1; j <= names.Length; j++)
        {
            var child = Named(Children(t, hidden), string.Join("/", names, i, j - i)).FirstOrDefault();
            var found = child == null ? null : Down(child, names, j, hidden);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>
    /// What the pointer goes to: an active object, or a hidden one that shows once the pointer is
    /// over its nearest active parent (as a button that shows on hover).
    /// </summary>
    static GameObject Reach(string path, Func<bool> frame)
    {
        var go = Find(path);
        if (go != null) return go;
        go = Find(path, true);
        if (go == null) return null;
        var over = go.transform;
        while (!over.gameObject.activeInHierarchy) over = over.parent;
        Pointer(over.gameObject, PointerEventData.InputButton.Left);
        frame();
        return go.activeInHierarchy ? go : null;
    }

    static IEnumerable<Transform> Named(IEnumerable<Transform> list, string name)
    {
        var hash = name.LastIndexOf('#');
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out var n))
            return list.Where(t => t.name == name.Substring(0, hash)).Skip(n - 1).Take(1);
        return list.Where(t => t.name == name);
    }

    static Vector2 ScreenPoint(GameObject go) =>
        go.transform is RectTransform rt ? (Vector2)rt.TransformPoint(rt.rect.center) : (Vector2)go.transform.position;

    static PointerEventData Pointer(GameObject go, PointerEventData.InputButton button)
    {
        var p = ScreenPoint(go);
        Input.mousePosition = p;
        var data = new PointerEventData(EventSystem.current) { position = p, pressPosition = p, button = button, pointerEnter = go };
        for (var t = go.transform; t != null; t = t.parent) ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
        return data;
    }

    /// <summary>Down, sent in the next frame, whose Input shows the press: what is selected changes as the input module changes it, and the pressed object is the down or click handler.</summary>
    static void Press(GameObject go, PointerEventData data)
    {
        Input.SetMouseButton((int)data.button, true);
        PlayerLoop.PostEvent(() =>
        {
            var system = EventSystem.current;
            if (system != null && ExecuteEvents.GetEventHandler<ISelectHandler>(go) != system.currentSelectedGameObject) system.SetSelectedGameObject(null);
            data.pressPosition = data.position;
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
        });
    }

    static void Release(GameObject go, PointerEventData data, bool click)
    {
        Input.SetMouseButton((int)data.button, false);
        ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
        var clicked = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
        if (click && clicked != null && clicked == data.pointerPress) ExecuteEvents.Execute(clicked, data, ExecuteEvents.pointerClickHandler);
        data.pointerPress = null;
    }

    static void Exit(GameObject go, PointerEventData data)
    {
        for (var t = go.transform; t != null; t = t.parent) ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
    }

    static bool Click(GameObject go, PointerEventData.InputButton button, int clicks, Func<bool> frame)
    {
        var data = Pointer(go, button);
        for (var n = 1; n <= clicks; n++)
        {
            data.clickCount = n;
            // the right (or middle) button is down a frame before its press is handled, as code reads it through Input there
            if (button != PointerEventData.InputButton.Left) { Input.SetMouseButton((int)button, true); if (!frame()) return false; }
            Press(go, data);
            if (!frame()) return false;
            Release(go, data, true);
            if (!frame()) return false;
        }
        Exit(go, data);
        return true;
    }

    const int DragSteps = 10;

    static bool Drag(GameObject go, float dx, float dy, Func<bool> frame, PointerEventData.InputButton button)
    {
        var data = Pointer(go, button);
        data.clickCount = 1;
        Press(go, data);
        if (!frame()) return false;
        var dragged = ExecuteEvents.GetEventHandler<IDragHandler>(go);
        data.dragging = true;
        ExecuteEvents.Execute(dragged, data, ExecuteEvents.beginDragHandler);
        var step = new Vector2(dx, dy) / DragSteps;
        for (var i = 0; i < DragSteps; i++)
        {
            data.delta = step;
            data.position += step;
            Input.mousePosition = data.position;
            ExecuteEvents.Execute(dragged, data, ExecuteEvents.dragHandler);
            if (!frame()) return false;
        }
        Release(go, data, false);
        ExecuteEvents.Execute(dragged, data, ExecuteEvents.endDragHandler);
        data.dragging = false;
        // the pointer leaves a frame after the release, as Input shows the button up from the next frame
        if (!frame()) return false;
        Exit(go, data);
        return true;
    }

    /// <summary>The field's text is replaced by the text typed one character a frame, then its edit ends.</summary>
    static bool Type(string path, GameObject go, string text, Func<bool> frame)
    {
        var field = go.GetComponent<InputField>() ?? go.GetComponentInChildren<InputField>();
        var tmp = go.GetComponent<TMPro.TMP_InputField>() ?? go.GetComponentInChildren<TMPro.TMP_InputField>();
        var selectable = (Selectable)field ?? tmp;
        if (selectable == null) { Console.WriteLine("[script] not an input field: " + path); return true; }
        if (!selectable.IsInteractable()) { Console.WriteLine("[script] not interactable: " + path); return true; }
        EventSystem.current?.SetSelectedGameObject(selectable.gameObject);
        if (field != null) { field.ActivateInputField(); field.text = ""; } else { tmp.ActivateInputField(); tmp.text = ""; }
        foreach (var c in text.Replace("\\n", "\n"))
        {
            if (field != null) field.text += c; else tmp.text += c;
            if (!frame()) return false;
        }
        if (field != null) field.DeactivateInputField();
        else { tmp.onSubmit.Invoke(tmp.text); tmp.DeactivateInputField(); }
        return frame();
    }

    static bool Key(string spec, Func<bool> frame)
    {
        var keys = new List<KeyCode>();
        foreach (var part in spec.Split('+'))
        {
            var name = part.Trim().ToLowerInvariant();
            var key = name == "ctrl" ? KeyCode.LeftControl : name == "shift" ? KeyCode.LeftShift : name == "alt" ? KeyCode.LeftAlt : KeyCode.None;
            if (key == KeyCode.None && !Enum.TryParse(part.Trim(), true, out key)) { Console.WriteLine("[script] unknown key: " + part); return true; }
            keys.Add(key);
        }
        foreach (var k in keys) Input.SetKey(k, true);
        if (!frame()) return false;
        foreach (var k in keys) Input.SetKey(k, false);
        return frame();
    }

    static string Quote(string s) => "\"" + (s ?? "").Replace("\n", "\\n") + "\"";

    static void Dump(Transform t, int depth)
    {
        var line = new StringBuilder(new string(' ', depth * 2)).Append(t.name);
        foreach (var c in t.GetComponents<Component>())
        {
            switch (c)
            {
                case Text x: line.Append(" text=").Append(Quote(x.text)); break;
                case TMPro.TMP_Text x:
                    line.Append(" text=").Append(Quote(x.text));
                    if (x.color != Color.white) line.Append(" color=").Append(ColorUtility.ToHtmlStringRGB(x.color));
                    break;
                case InputField x: line.Append(" input=").Append(Quote(x.text)); break;
                case TMPro.TMP_InputField x: line.Append(" input=").Append(Quote(x.text)); break;
                case Toggle x: line.Append(" on=").Append(x.isOn); break;
                case Slider x: line.Append(" value=").Append(x.value.ToString(CultureInfo.InvariantCulture)); break;
                case Scrollbar x: line.Append(" value=").Append(x.value.ToString(CultureInfo.InvariantCulture)); break;
                case Dropdown x: line.Append(" choice=").Append(Quote(x.value < x.options.Count ? x.options[x.value].text ?? "" : "")); break;
            }
            if (c is Selectable s) line.Append(" interactable=").Append(s.IsInteractable());
        }
        Console.WriteLine(line);
        foreach (var child in Children(t)) Dump(child, depth + 1);
    }

    static string Vector(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###}, {2:0.###})", v.x, v.y, v.z);

    /// <summary>The objects that are not UI: a rect transform and what is under it are left out.</summary>
    static void Scene(Transform t, int depth)
    {
        if (t is RectTransform) return;
        var names = t.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name);
        Console.WriteLine($"{new string(' ', depth * 2)}{t.name} position={Vector(t.position)} rotation={Vector(t.eulerAngles)} scale={Vector(t.localScale)} [{string.Join(", ", names)}]");
        foreach (var child in Children(t)) Scene(child, depth + 1);
    }
}
