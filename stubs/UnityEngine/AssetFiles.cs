// Stand-in for Unity's serialized assets: the plain files that Resources.Load and asset bundles read.
//   .prefab                      a GameObject tree in the text form below
//   .asset                       a ScriptableObject: its type's name, then its fields, in the same form
//   .txt .json .bytes .xml .csv  a TextAsset
//   .png .jpg                    a Texture2D (a Sprite over the whole texture when a Sprite is asked for)
//   .wav                         an AudioClip
//   .ttf .otf                    a blank Font named after the file (a TMP font asset made from it when one is asked for)
//   .mat                         a Material over the shader its first line names, then its properties as key=value lines
//   .shader                      the Shader of the name it declares (Shader "Name" { ... }), as Shader.Find gives it
// A prefab file has one object per line, nested by indentation:
//   GameObject "Name" active=false layer=5 tag="Player"
//     RectTransform anchorMin=(0,0) anchorMax=(1,1) sizeDelta=(0,0)
//     UnityEngine.UI.Image color=(1,1,1,0.5) sprite=res:"Sprites/Blank"
//     PeldaRel.SomeBehaviour label=@Child:Text items=[1, 2, 3] mode=Fast
//     GameObject "Child"
//       UnityEngine.UI.Text text="hello" fontSize=14
// A component line names its type (full or short name) and sets fields (public or [SerializeField])
// or settable properties. Values: numbers, true/false, "strings", enum names (A|B for flags), null,
// (x,y[,z[,w]]) for vectors, colours, rects and RectOffset (left,right,top,bottom), [a, b] for arrays
// and lists, @path[:Type] for an object of the prefab by its child path ("." is the root), and
// res:"Path" for another Resources asset (in a bundle, first another asset of that bundle), {key=value, ...} for a
// [Serializable] class or struct, or an object of settable properties (an animator controller with its clips).
// Lines starting with # are comments. An .asset file reads like one component line, which may go
// on over more lines (they are read as one):
//   QualaDex.Serializable.ColorProfile
//     colors=[{name="bg", color=(0,0,0,1)}, {name="fg", color=(1,1,1,1)}]
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class AssetFiles
    {
        static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".yaml", ".html", ".htm" };

        internal static Object Read(string name, string extension, byte[] data, Type wanted)
        {
            extension = extension.ToLowerInvariant();
            Object asset;
            if (extension == ".prefab") asset = ReadPrefab(name, Encoding.UTF8.GetString(data));
            else if (extension == ".asset") asset = ReadScriptable(Encoding.UTF8.GetString(data));
            else if (s_TextExtensions.Contains(extension)) asset = new TextAsset(Encoding.UTF8.GetString(data));
            else if (extension == ".png" || extension == ".jpg" || extension == ".jpeg")
            {
                var tex = new Texture2D(1, 1);
                asset = tex.LoadImage(data) ? tex : null;
            }
            else if (extension == ".wav") asset = AudioClip.FromWav(data);
            else if (extension == ".ttf" || extension == ".otf") asset = new Font(name);
            else if (extension == ".mat") asset = ReadMaterial(Encoding.UTF8.GetString(data));
            else if (extension == ".shader")
                return Convert(Shader.Find(System.Text.RegularExpressions.Regex.Match(Encoding.UTF8.GetString(data), "Shader\\s+\"([^\"]*)\"").Groups[1].Value), wanted);
            else asset = null;
            if (asset == null) return null;
            asset.name = name;
            return Convert(asset, wanted);
        }

        /// <summary>The asset as the type asked for: itself, a sprite over a texture, or null.</summary>
        internal static Object Convert(Object asset, Type wanted)
        {
            if (asset == null || wanted.IsInstanceOfType(asset)) return asset;
            // Any texture gives a sprite here; Unity gives a Sprite only for a texture imported as
            // one.
            if (wanted == typeof(Sprite) && asset is Texture2D tex)
            {
                var sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                sprite.name = tex.name;
                return sprite;
            }
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(wanted)) return go.GetComponent(wanted);
            // Unity gives null for a font file asked for as a TMP font asset, since the file holds
            // no such asset.
            if (wanted == typeof(TMPro.TMP_FontAsset) && asset is Font font) return TMPro.TMP_FontAsset.CreateFontAsset(font);
            return null;
        }

        sealed class Node
        {
            public int Indent, Line;
            public string Head;
            public List<(string key, string value)> Members = new List<(string, string)>();
            public List<Node> Children = new List<Node>();
        }

        static GameObject ReadPrefab(string name, string text)
        {
            var roots = new List<Node>();
            var stack = new Stack<Node>();
            var lineNo = 0;
            foreach (var raw in text.Replace("\r", "").Split('\n'))
            {
                lineNo++;
                var trimmed = raw.Trim();
                if (trimmed.Length == 0 || trimmed.StartsWith("#")) continue;
                var tokens = Tokenize(trimmed, lineNo);
                var node = new Node { Indent = raw.Length - raw.TrimStart().Length, Line = lineNo, Head = tokens[0] };
                var i = 1;
                if (node.Head == "GameObject" && tokens.Count > 1 && tokens[1].StartsWith("\"")) node.Members.Add(("name", tokens[i++]));
                for (; i < tokens.Count; i++)
                {
                    var eq = tokens[i].IndexOf('=');
                    if (eq <= 0) throw new FormatException($"line {lineNo}: expected key=value, got {tokens[i]}");
                    node.Members.Add((tokens[i].Substring(0, eq), tokens[i].Substring(eq + 1)));
                }
                while (stack.Count > 0 && stack.Peek().Indent >= node.Indent) stack.Pop();
                if (stack.Count == 0)
                {
                    if (node.Head != "GameObject") throw new FormatException($"line {lineNo}: a prefab starts with a GameObject");
                    roots.Add(node);
                }
                else stack.Peek().Children.Add(node);
                stack.Push(node);
            }
            if (roots.Count != 1) throw new FormatException($"prefab {name}: one root GameObject expected, found {roots.Count}");

            var pending = new List<Action<GameObject>>();
            var root = Build(roots[0], null, pending);
            foreach (var p in pending) p(root);
            foreach (var t in root.GetComponentsInChildren<Transform>(true)) PlayerLoop.Unregister(t.gameObject);
            return root;
        }

        /// <summary>While a bundle is read: its asset of a name and type, for the res: references of its other assets.</summary>
        [ThreadStatic] internal static Func<string, Type, Object> BundleAsset;

        static Material ReadMaterial(string text)
        {
            var lines = text.Replace("\r", "").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).ToList();
            var material = new Material(Shader.Find(lines.Count > 0 ? lines[0] : ""));
            foreach (var token in lines.Skip(1).SelectMany(l => Tokenize(l, 1)))
            {
                var eq = token.IndexOf('=');
                if (eq <= 0) throw new FormatException($"expected key=value, got {token}");
                Assign(material, token.Substring(0, eq), token.Substring(eq + 1), null, 1);
            }
            return material;
        }

        static ScriptableObject ReadScriptable(string text)
        {
            var lines = text.Replace("\r", "").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).ToList();
            if (lines.Count == 0) throw new FormatException("an .asset file starts with its type");
            var tokens = Tokenize(string.Join(" ", lines), 1);
            var type = FindType(tokens[0], typeof(ScriptableObject)) ?? throw new FormatException($"unknown ScriptableObject type {tokens[0]}");
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            foreach (var token in tokens.Skip(1))
            {
                var eq = token.IndexOf('=');
                if (eq <= 0) throw new FormatException($"expected key=value, got {token}");
                Assign(so, token.Substring(0, eq), token.Substring(eq + 1), null, 1);
            }
            PlayerLoop.Invoke(so, "Awake", null);
            PlayerLoop.Invoke(so, "OnEnable", null);
            return so;
        }

        static GameObject Build(Node node, Transform parent, List<Action<GameObject>> pending)
        {
            var isRect = node.Children.Any(c => c.Head == "RectTransform" || c.Head == "UnityEngine.RectTransform");
            var go = new GameObject("GameObject", isRect ? new[] { typeof(RectTransform) } : new Type[0]);
            go.m_ActiveSelf = parent != null;
            foreach (var (key, value) in node.Members)
            {
                switch (key)
                {
                    case "name": go.name = (string)Parse(value, typeof(string), null, null); break;
                    case "active": if (parent != null) go.m_ActiveSelf = bool.Parse(value); else go.m_AssetActive = bool.Parse(value); break;
                    case "layer": go.layer = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "tag": go.tag = (string)Parse(value, typeof(string), null, null); break;
                    default: throw new FormatException($"line {node.Line}: unknown GameObject key {key}");
                }
            }
            var activeAsAsset = go.m_AssetActive;
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var child in node.Children)
            {
                if (child.Head == "GameObject") { Build(child, go.transform, pending); continue; }
                var type = FindType(child.Head, typeof(Component)) ?? throw new FormatException($"line {child.Line}: unknown component type {child.Head}");
                var component = type == typeof(Transform) || type == typeof(RectTransform) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type);
                FillSerializedLists(component);
                foreach (var (key, value) in child.Members)
                {
                    var target = component; var line = child.Line;
                    if (value.StartsWith("@") || (value.StartsWith("[") && value.Contains("@"))) pending.Add(root => Assign(target, key, value, root, line));
                    else Assign(target, key, value, null, line);
                }
            }
            if (parent == null) go.m_AssetActive = activeAsAsset ?? true;
            return go;
        }

        /// <summary>As Unity's serializer: a serialized list or array of a component is never null.</summary>
        static void FillSerializedLists(Component component)
        {
            // Only null array and List fields of components are filled; Unity's serializer also
            // creates null fields of [Serializable] classes and fills ScriptableObject fields the
            // same way, which ReadScriptable leaves as they are.
            for (var t = component.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.GetValue(component) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    if (f.FieldType.IsArray) f.SetValue(component, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(component, Activator.CreateInstance(f.FieldType));
                }
        }

        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static Type FindType(string name, Type baseType)
        {
            lock (s_Types)
            {
                if (s_Types.TryGetValue(baseType.Name + ":" + name, out var t)) return t;
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                    t = types.FirstOrDefault(x => baseType.IsAssignableFrom(x) && (x.FullName == name || x.Name == name));
                    if (t != null) break;
                }
                return s_Types[baseType.Name + ":" + name] = t;
            }
        }

        static void Assign(object target, string key, string value, GameObject root, int line)
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(key, any | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, Parse(value, f.FieldType, root, target)); return; }
                var p = t.GetProperty(key, any | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) { p.SetValue(target, Parse(value, p.PropertyType, root, target)); return; }
            }
            throw new FormatException($"line {line}: {target.GetType().Name} has no member {key}");
        }

        static object Parse(string v, Type type, GameObject root, object from)
        {
            if (v == "null") return null;
            if (v.StartsWith("@"))
            {
                var spec = v.Substring(1);
                var colon = spec.IndexOf(':');
                var path = colon < 0 ? spec : spec.Substring(0, colon);
                var t = path == "." ? root.transform : root.transform.Find(path);
                if (t == null) throw new FormatException($"no object at {path} in the prefab");
                if (type == typeof(GameObject)) return t.gameObject;
                var componentType = colon < 0 ? type : FindType(spec.Substring(colon + 1), typeof(Component));
                return t.gameObject.GetComponent(componentType);
            }
            if (v.StartsWith("res:"))
            {
                var resPath = (string)Parse(v.Substring(4), typeof(string), root, from);
                return BundleAsset?.Invoke(resPath, type) ?? Resources.Load(resPath, type);
            }
            if (type == typeof(string)) return v.StartsWith("\"") ? Unquote(v) : v;
            if (type == typeof(bool)) return bool.Parse(v);
            if (type.IsEnum) return Enum.Parse(type, v.Replace("|", ","));
            if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(double.Parse(v, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            if (v.StartsWith("("))
            {
                var n = Split(v.Substring(1, v.Length - 2)).Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                float At(int i, float d = 0) => i < n.Length ? n[i] : d;
                if (type == typeof(Vector2)) return new Vector2(At(0), At(1));
                if (type == typeof(Vector3)) return new Vector3(At(0), At(1), At(2));
                if (type == typeof(Vector4)) return new Vector4(At(0), At(1), At(2), At(3));
                if (type == typeof(Vector2Int)) return new Vector2Int((int)At(0), (int)At(1));
                if (type == typeof(Color)) return new Color(At(0), At(1), At(2), At(3, 1));
                if (type == typeof(Color32)) return new Color32((byte)At(0), (byte)At(1), (byte)At(2), (byte)At(3, 255));
                if (type == typeof(Rect)) return new Rect(At(0), At(1), At(2), At(3));
                if (type == typeof(Quaternion)) return Quaternion.Euler(At(0), At(1), At(2));
                if (type == typeof(RectOffset)) return new RectOffset((int)At(0), (int)At(1), (int)At(2), (int)At(3));
            }
            if (v.StartsWith("{"))
            {
                var obj = Activator.CreateInstance(type, true);
                foreach (var part in Split(v.Substring(1, v.Length - 2)))
                {
                    var eq = part.IndexOf('=');
                    if (eq <= 0) throw new FormatException($"expected key=value in {v}");
                    Assign(obj, part.Substring(0, eq).Trim(), part.Substring(eq + 1).Trim(), root, 0);
                }
                return obj;
            }
            if (v.StartsWith("["))
            {
                var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments().FirstOrDefault() ?? typeof(object);
                var items = Split(v.Substring(1, v.Length - 2)).Select(x => Parse(x, elementType, root, from)).ToArray();
                if (type.IsArray)
                {
                    var arr = Array.CreateInstance(elementType, items.Length);
                    for (int i = 0; i < items.Length; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items) list.Add(item);
                return list;
            }
            throw new FormatException($"cannot read {v} as {type.Name}");
        }

        static string Unquote(string v)
        {
            var sb = new StringBuilder();
            for (int i = 1; i < v.Length - 1; i++)
            {
                if (v[i] == '\\' && i + 1 < v.Length - 1)
                {
                    i++;
                    sb.Append(v[i] == 'n' ? '\n' : v[i] == 't' ? '\t' : v[i]);
                }
                else sb.Append(v[i]);
            }
            return sb.ToString();
        }

        /// <summary>Splits at spaces outside quotes, parentheses and brackets.</summary>
        static List<string> Tokenize(string line, int lineNo)
        {
            var tokens = new List<string>();
            var sb = new StringBuilder();
            int depth = 0; bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                var c = line[i];
                if (quoted) { sb.Append(c); if (c == '\\' && i + 1 < line.Length) sb.Append(line[++i]); else if (c == '"') quoted = false; continue; }
                if (c == '"') quoted = true;
                else if (c == '(' || c == '[' || c == '{') depth++;
                else if (c == ')' || c == ']' || c == '}') depth--;
                else if (char.IsWhiteSpace(c) && depth == 0) { if (sb.Length > 0) { tokens.Add(sb.ToString()); sb.Clear(); } continue; }
                sb.Append(c);
            }
            if (quoted || depth != 0) throw new FormatException($"line {lineNo}: unbalanced quotes or brackets");
            if (sb.Length > 0) tokens.Add(sb.ToString());
            return tokens;
        }

        /// <summary>Splits a list at commas outside quotes, parentheses and brackets.</summary>
        static List<string> Split(string inner)
        {
            var parts = new List<string>();
            var sb = new StringBuilder();
            int depth = 0; bool quoted = false;
            for (int i = 0; i < inner.Length; i++)
            {
                var c = inner[i];
                if (quoted) { sb.Append(c); if (c == '\\' && i + 1 < inner.Length) sb.Append(inner[++i]); else if (c == '"') quoted = false; continue; }
                if (c == '"') quoted = true;
                else if (c == '(' || c == '[' || c == '{') depth++;
                else if (c == ')' || c == ']' || c == '}') depth--;
                else if (c == ',' && depth == 0) { parts.Add(sb.ToString().Trim()); sb.Clear(); continue; }
                sb.Append(c);
            }
            if (sb.ToString().Trim().Length > 0) parts.Add(sb.ToString().Trim());
            return parts;
        }
    }
}
